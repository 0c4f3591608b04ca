/// <summary>
/// 可以跳跃的游戏元素.
/// </summary>
public interface IJumpOverElement
{
    /// <summary>
    /// 可以跳过.
    /// </summary>
    bool CanJumpOver { get; }
}
