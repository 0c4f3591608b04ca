/// <summary>
/// 输入方向类.
/// </summary>
public enum InputDirectionType
{
    /// <summary>
    /// 向左.
    /// </summary>
    Left,

    /// <summary>
    /// 向右.
    /// </summary>
    Right,

    /// <summary>
    /// 向上.
    /// </summary>
    Jump,

    /// <summary>
    /// 向下.
    /// </summary>
    Down,
}
