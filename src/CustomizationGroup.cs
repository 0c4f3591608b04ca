using System;

/// <summary>
/// 自定义组.
/// </summary>
[Flags]
public enum CustomizationGroup
{
    /// <summary>
    /// 拥有更改权限的视图.(所有界面都拥有该权限)
    /// </summary>
    All                 = 0x00000000,

    /// <summary>
    /// 武器面板.
    /// </summary>
    WeaponPanel         = 0x00000001,        

    /// <summary>
    /// 宠物面板.
    /// </summary>
    PetPanel            = 0x00000002,        

    /// <summary>
    /// 武器进化面板.
    /// </summary>
    WeaponEvolve        = 0x00000003,        

    /// <summary>
    /// 角色面板.
    /// </summary>
    RolePanel           = 0x00000004,

    /// <summary>
    /// 饰品面板.
    /// </summary>
    AccessoryPanel      = 0x00000005,

    /// <summary>
    /// 图鉴面板.
    /// </summary>
    CollectionPanel     = 0x00000006,
}
