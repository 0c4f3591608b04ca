/// <summary>
/// 视图功能测试的处理器接口.
/// </summary>
public interface IViewTestHandler
{
    /// <summary>
    /// Init and Release form a pair for setting up and tearing down.
    /// </summary>
    void Init();

    void Release();
}
