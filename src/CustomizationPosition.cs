using System;

/// <summary>
/// 自定义的位置.
/// </summary>
[Flags]
public enum CustomizationPosition
{
    /// <summary>
    /// Each position is its own bit, so slots can be OR-combined, for example PetLeft | PetRight =
    /// 0x60.
    /// </summary>
    Body                = 0x00000001,        //身体

    Head                = 0x00000002,        //头部

    Foot                = 0x00000004,        //脚部

    Back                = 0x00000008,        //背部

    Weapon              = 0x00000010,        //武器

    PetLeft             = 0x00000020,        //左宠物

    PetRight            = 0x00000040,        //右宠物

    Hat                 = 0x00000080,        //帽子

}
