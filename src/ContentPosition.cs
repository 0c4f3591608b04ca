/// <summary>
/// 显示位置类型.
/// </summary>
public enum ContentPosition
{
    /// <summary>
    /// 下方.
    /// </summary>
    Buttom,

    /// <summary>
    /// 中间.
    /// </summary>
    Center,

    /// <summary>
    /// 扭蛋界面.
    /// </summary>
    Gacha
}
