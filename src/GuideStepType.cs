/// <summary>
/// 引导步骤类型.
/// </summary>
public enum GuideStepType
{
    /// <summary>
    /// None is 0, the value of an unset step.
    /// </summary>
    None,

    /// <summary>
    /// 英雄前往开始冒险的路上进行引导
    /// </summary>
    PlayIntroduce,

    /// <summary>
    /// 英雄指向冒险的按钮.
    /// </summary>
    ChallengeButton,

    /// <summary>
    /// 指向关卡节点.快速挑战.
    /// </summary>
    LevelNode,

    /// <summary>
    /// 指向关卡面板.
    /// </summary>
    LevelNodePanel,

    /// <summary>
    /// 指向开始挑战.
    /// </summary>
    ContinueChallenge,

    /// <summary>
    /// 指向角色按钮.
    /// </summary>
    CharacterButton,

    /// <summary>
    /// 查看角色.
    /// </summary>
    PreviewRole,

    /// <summary>
    /// 指向角色升级按钮.
    /// </summary>
    LevelUpButton,

    /// <summary>
    /// 指向关闭角色界面
    /// </summary>
    ExitCharacterPanel,

    /// <summary>
    /// 指向武器按钮.
    /// </summary>
    WeaponButton,

    /// <summary>
    /// 查看武器.
    /// </summary>
    PreviewWeapon,

    /// <summary>
    /// 指向强化武器按钮.
    /// </summary>
    WeaponUpgradeButton,

    /// <summary>
    /// 退出武器界面.
    /// </summary>
    ExitWeaponPanel,

    /// <summary>
    /// 指向时间宝箱面板
    /// </summary>
    OpenTimeBox,

    /// <summary>
    /// 领取时间宝箱奖励
    /// </summary>
    TimeBoxRewardHint,

    /// <summary>
    /// 指向宠物解锁按钮.
    /// </summary>
    UnlockPet,

    /// <summary>
    /// 进入宠物面板进行引导.
    /// </summary>
    EnterPetPanel,

    /// <summary>
    /// 引导购买宠物.
    /// </summary>
    BuyPet,

    /// <summary>
    /// 点击获取宠物.
    /// </summary>
    GetPet,

    /// <summary>
    /// 引导装备宠物.
    /// </summary>
    EquipPetPanel,

    /// <summary>
    /// 引导装备进化按钮.
    /// </summary>
    UnlockEvolve,

    /// <summary>
    /// 指向进化按钮.
    /// </summary>
    EvolveButton,

    /// <summary>
    ///  进入进化面板.
    /// </summary>
    EvolvePanel,

    /// <summary>
    /// 退出武器进化面板
    /// </summary>
    ExitEvolve,

    /// <summary>
    /// 装备宠物.
    /// </summary>
    EquipPetAction,

    /// <summary>
    /// 退出装备宠物面板.
    /// </summary>
    ExitEquipPetPanel,

    /// <summary>
    /// 指向时间宝箱中的自由宝箱.
    /// </summary>
    SelectPetPosition,

    /// <summary>
    /// Obsolete
    /// </summary>
    ObsoleteB,

    /// <summary>
    /// 获得了时间宝箱.
    /// </summary>
    GetTimeBox,

    /// <summary>
    /// 进入了时间宝箱面板
    /// </summary>
    TimeBoxPanel,

    /// <summary>
    /// 预览时间宝箱
    /// </summary>
    PreviewTimeBox,

    /// <summary>
    /// 打开了无尽模式的宝箱.
    /// </summary>
    OpenEndlessBox,

    /// <summary>
    /// 装备宠物.
    /// </summary>
    EquipPet,

    /// <summary>
    /// 进入无尽模式.
    /// </summary>
    EndlessButton,

    /// <summary>
    /// 开始无尽模式引导.
    /// </summary>
    StartEndless,

    /// <summary>
    /// 去无尽模式.
    /// </summary>
    GoToEndless,

    /// <summary>
    /// 挑战关卡 2
    /// </summary>
    ChallengeLevel2,

    /// <summary>
    /// 确认获得宠物.
    /// </summary>
    ConfirmGotPet,

    /// <summary>
    /// 领取VIP奖励
    /// </summary>
    ClaimVIPReward,

    /// <summary>
    /// 显示VIP相关内容(购买VIP)
    /// </summary>
    VIPPackage,

    /// <summary>
    /// 弹出礼包界面
    /// </summary>
    PopBenefitsBundle,

    /// <summary>
    /// 预览下一个攻击
    /// </summary>
    PreviewNextAttack,

    /// <summary>
    /// 关闭预览攻击
    /// </summary>
    ClosePreviewAttack,

    /// <summary>
    /// 前往进化
    /// </summary>
    GoToEvolveWay,

    /// <summary>
    /// 前往符文
    /// </summary>
    GoToRunesWay,

    /// <summary>
    /// Kept last, its value of 46 equals the number of steps above it, including ObsoleteB.
    /// Removing ObsoleteB would shift every later step down by one. GuideStageType.ChallengeLevel2
    /// has the value 4 while this ChallengeLevel2 is 37, so the two share a name but not a value.
    /// </summary>
    MaxCount,
}
