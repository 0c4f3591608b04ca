/// <summary>
/// 效果显示类型.
/// </summary>
public enum EffectDisplayType
{
    /// <summary>
    /// Zero marks no display state and is the enum's default value.
    /// </summary>
    None                             = 0x00000000,      

    Collected                        = 0x00000001,        //已被收录
   
    Bought                           = 0x00000002,        //已被购买(扭蛋抽中[铜币购买])
}
