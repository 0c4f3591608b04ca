/// <summary>
/// 符文附加效果的状态
/// </summary>
public enum RunesEffectState
{
    /// <summary>
    /// 当前所拥有的效果.
    /// </summary>
    CurrentOwn,

    /// <summary>
    /// 下一个效果.
    /// </summary>
    NextEffect,

    /// <summary>
    /// 已锁定.
    /// </summary>
    Locked,
}
