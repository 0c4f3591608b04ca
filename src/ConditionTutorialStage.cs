using System;

/// <summary>
/// 条件制新手引导类型.
/// </summary>
[Flags]
public enum ConditionTutorialStage
{
    /// <summary>
    /// Each stage is its own bit, so stages combine with |, for example Pet | Evolve = 0x0C. None
    /// is 0, so HasFlag(None) is always true. The 17 bits run from 0x1 to 0x10000, well below the
    /// int sign bit.
    /// </summary>
    None             = 0x00000000,

    /// <summary>
    /// 首次播放剧情.
    /// </summary>
    PlayCartoon      = 0x00000001,

    /// <summary>
    /// 首次开自由时间宝箱.
    /// </summary>
    OpenFreeTimeBox  = 0x00000002,

    /// <summary>
    /// 宠物面板.
    /// </summary>
    Pet              = 0x00000004,

    /// <summary>
    /// 武器进化.
    /// </summary>
    Evolve           = 0x00000008,

    /// <summary>
    /// 武器符文.
    /// </summary>
    Runes            = 0x00000010,

    /// <summary>
    /// 获得无尽模式宝箱.
    /// </summary>
    EndlessTimeBox   = 0x00000020,

    /// <summary>
    /// 进入无尽模式.
    /// </summary>
    EndlessMode      = 0x00000040,

    /// <summary>
    /// 领取无尽模式宝箱.
    /// </summary>
    GetEndlessBox    = 0x00000080,

    /// <summary>
    /// 解锁宠物.
    /// </summary>
    UnlockPet         = 0x00000100,

    /// <summary>
    /// 解锁宠物动画.
    /// </summary>
    UnlockPetAnimation = 0x00000200,

    /// <summary>
    /// 解锁无尽模式功能.
    /// </summary>
    UnlockEndlessMode = 0x00000400,

    /// <summary>
    /// 去无尽.
    /// </summary>
    GoToEndless      = 0x00000800,

    /// <summary>
    /// VIP
    /// </summary>
    VIPPanel         = 0x00001000,

    /// <summary>
    /// 首次进入无尽.
    /// </summary>
    FirstPlayEndless = 0x00002000,

    /// <summary>
    /// 解锁天际幻境.
    /// </summary>
    UnlockChaper2    = 0x00004000,

    /// <summary>
    /// 解锁冰雪秘境.
    /// </summary>
    UnlockChaper3    = 0x00008000,

    /// <summary>
    /// 解锁地下秘境.
    /// </summary>
    UnlockChaper4    = 0x00010000
}
