/// <summary>
/// 强化视图模型接口.
/// </summary>
public interface IGrowthViewModel
{
    /// <summary>
    /// Init and Clear form a pair for setting up and tearing down.
    /// </summary>
    void InitViewModelSetting();

    void ClearViewModelSetting();
}
