/// <summary>
/// 表示反击的输入类型.
/// </summary>
public enum CounterInputType
{
    /// <summary>
    /// Slide is 0, the value of an unset input type.
    /// </summary>
    Slide,

    Click,

    /// <summary>
    /// 离开区域后反击.
    /// </summary>
    ClickAndCounterZone,

    /// <summary>
    /// 多点触控.
    /// </summary>
    MultipleTouch
}
