/*
 * Enumerates the KPI types that IObjective.ReceiveEvent takes with an int value; every member
 * except None and EndlessLevelEndBegin carries an EnumDescription text. No member sets a value, so
 * each takes its declaration position: BuyRubleCount is 0, None 64, BuyPackageCount 167 and
 * EndlessLevelEndBegin 168. Blank lines split off the blocks 146 to 153 and 154 to 167.
 */
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Numbering is positional, so inserting, removing or moving a member renumbers every member
    /// after it. Any KPIType already held as a plain number would then read back as another type.
    /// </summary>
    [IgnoreEnumValidation]
    public enum KPIType
    {
        /// <summary>
        /// Value 0, so default(KPIType) and any KPIType field never assigned read as BuyRubleCount.
        /// Its description text is the same as that of BuyRubleTime, value 17.
        /// </summary>
        [EnumDescription("购买铂金币次数")]
        BuyRubleCount,
        [EnumDescription("关卡星级")]
        LevelStarCount,
        [EnumDescription("加速地带")]
        AcclerationZoneTimes,
        [EnumDescription("扫荡次数")]
        AddMopUpLimit,
        /// <summary>
        /// Pairs such as AnyPetUpgradeCount (4) and AnyPetUpgradeTo (5) differ in their
        /// descriptions as a number of upgrades versus a level reached. No comparison or update
        /// rule is encoded in this enum.
        /// </summary>
        [EnumDescription("善恶传说强化次数")]
        AnyPetUpgradeCount,
        [EnumDescription("善恶传说强化至")]
        AnyPetUpgradeTo,
        [EnumDescription("角色任意强化次数")]
        AnyRoleUpgradeCount,
        [EnumDescription("角色任意强化至")]
        AnyRoleUpgradeTo,
        [EnumDescription("任意升星次数")]
        AnyRoleUpStarCount,
        [EnumDescription("任意升星至")]
        AnyRoleUpStarTo,
        [EnumDescription("保护狂热箱次数")]
        AutoBrokenCrate,
        [EnumDescription("超越无限模式最高处")]
        BeyondEndlessBestScore,
        /// <summary>
        /// Boost types hold 12 to 16 and their cumulative counterparts 87 to 91, a gap of 75, but
        /// the gap is not constant. BrokenCrate 18 pairs with AccumulativeBrokenCrate 92 (gap 74)
        /// and Distance 29 with AccumulativeDistance 107 (gap 78), so find a counterpart by name,
        /// never by adding an offset.
        /// </summary>
        [EnumDescription("冲刺箱子次数")]
        BoostBrokenCrate,
        [EnumDescription("冲刺破坏障碍次数")]
        BoostBrokenObstacle,
        [EnumDescription("冲刺距离")]
        BoostDistance,
        [EnumDescription("冲刺持续时间")]
        BoostDuration,
        [EnumDescription("冲刺击杀敌人")]
        BoostKillEnemy,
        [EnumDescription("购买铂金币次数")]
        BuyRubleTime,
        [EnumDescription("破坏箱子次数")]
        BrokenCrate,
        [EnumDescription("破坏障碍次数")]
        BrokenObstacle,
        [EnumDescription("砸弹簧次数")]
        BumperTimes,
        [EnumDescription("获得任意道具")]
        BuyAnyShopConsumeProp,
        [EnumDescription("购买一次体力")]
        BuyStaminaOnce,
        [EnumDescription("购买行动力次数")]
        BuyHeartCount,
        [EnumDescription("收集金币")]
        Coin,
        [EnumDescription("金币bonus持续时间")]
        CoinFeverTime,
        [EnumDescription("收取")]
        CollectCoin,
        [EnumDescription("收集记忆石")]
        CollectRunes,
        [EnumDescription("Combo数")]
        ComboNumber,
        [EnumDescription("跑动距离")]
        Distance,
        [EnumDescription("获得狗粮")]
        DogFood,
        [EnumDescription("完成指定成就任务数")]
        DoneAchievementTaskCount,
        [EnumDescription("完成指定无限模式次数")]
        DoneEndlessLevelCount,
        [EnumDescription("完成任意关卡")]
        DoneSomeOneStoryLevel,
        [EnumDescription("完成指定剧情关卡次数")]
        DoneStoryLevelCount,
        [EnumDescription("完成几个3星的关卡")]
        DoneThreeStarCount,
        [EnumDescription("无限模式单局")]
        EndlessGetScore,
        [EnumDescription("无限模式获取钻石")]
        EndlessGetDiamond,
        [EnumDescription("进入fever次数")]
        EnterFeverTimes,
        [EnumDescription("使用任意装备")]
        EquipOneEquipment,
        [EnumDescription("好友数量")]
        FriendCountTo,
        [EnumDescription("累计获得武器")]
        GetWeaponCount,
        [EnumDescription("获得赠送的体力达N")]
        GetFriendGiveStaminaCount,
        [EnumDescription("领取好友赠送的钻石数")]
        GetFriendRewardCount,
        [EnumDescription("获得宠物碎片")]
        GetPetFragmentCount,
        [EnumDescription("获得武器达N种")]
        GetRoleCount,
        [EnumDescription("获得角色碎片")]
        GetRoleUpStarFragment,
        [EnumDescription("无限模式获取铜币数")]
        GetSomeCountCoinInEndless,
        [EnumDescription("赠送体力")]
        GiveFriendStaminaCount,
        [EnumDescription("达终点")]
        GoalZone,
        [EnumDescription("购买道具")]
        GoToShopBuyAnyItem,
        [EnumDescription("邀请好友")]
        InviteFriendSuccessCount,
        [EnumDescription("跳跃次数")]
        JumpOverObstacle,
        /// <summary>
        /// Kill types hold 53 to 60, with KillRushEnemy_S among them at 55. RemoteKillDefender and
        /// RemoteKillNormalEnemy sit apart at 85 and 86, and the cumulative kill types begin at
        /// 114.
        /// </summary>
        [EnumDescription("杀死大boss")]
        KillBossEnemy,
        [EnumDescription("杀死打手")]
        KillDefender,
        [EnumDescription("杀死冲进怪")]
        KillRushEnemy_S,
        [EnumDescription("杀死精英怪")]
        KillEliteEnemy,
        [EnumDescription("杀死敌怪数")]
        KillEnemy,
        [EnumDescription("杀死飞行怪次数")]
        KillFlyingEnemy,
        [EnumDescription("杀死导航敌怪数")]
        KillNavagationEnemy,
        [EnumDescription("杀死普通敌人")]
        KillNormalEnemy,
        /// <summary>
        /// LotteryOneEquipment (61) and LotteryOnePet (62) stand apart from the Open*Lottery types
        /// after None, 65 to 68, whose descriptions split them by tier.
        /// </summary>
        [EnumDescription("抽装备次数")]
        LotteryOneEquipment,
        [EnumDescription("抽宠物次数")]
        LotteryOnePet,
        [EnumDescription("吸铁石持续时")]
        MagnetDuration,
        /// <summary>
        /// None has no description and sits at 64, not 0. A zeroed or default KPIType is
        /// BuyRubleCount, so comparing against KPIType.None does not detect a value that was never
        /// assigned.
        /// </summary>
        None,
        [EnumDescription("使用高级扭蛋次数")]
        OpenAdvancedLottery,
        [EnumDescription("使用扭蛋次数")]
        OpenAnyLottery,
        [EnumDescription("使用中级扭蛋次数")]
        OpenMiddleLottery,
        [EnumDescription("使用低级扭蛋次数")]
        OpenNormalLottery,
        [EnumDescription("无敌吸取次数")]
        PerfectCollection,
        [EnumDescription("无敌击杀次数")]
        PerfectComboKillEnemy,
        [EnumDescription("无敌状态击杀单个怪物为普通等级")]
        PerfectKillEnemy,
        [EnumDescription("玩家等级")]
        PlayerLevelTo,
        [EnumDescription("拥铜币数量")]
        PlayerCoinCount,
        [EnumDescription("单局最高分")]
        Score,
        [EnumDescription("分数bonus持续时间")]
        ScoreFeverTime,
        [EnumDescription("护盾持续时间")]
        ShiledDuration,
        [EnumDescription("侧向翻滚次数")]
        SideOverObstacle,
        [EnumDescription("触发剧情关卡")]
        StoryLevelTo,
        [EnumDescription("存在时长")]
        TimeTicks,
        [EnumDescription("使用吸铁石效果")]
        UseMagnetEffect,
        [EnumDescription("使用原地复活")]
        UseReviveEffect,
        [EnumDescription("使用保护罩")]
        UseShieldEffect,
        /// <summary>
        /// Activity is 83 and AchievementActivity 84, while MissionType.Activity is 4. Casting
        /// MissionType.Activity to KPIType gives AnyPetUpgradeCount, so map mission and KPI types
        /// by name, not by number.
        /// </summary>
        [EnumDescription("指定活动任务")]
        Activity,
        [EnumDescription("指定成就活动任务")]
        AchievementActivity,
        [EnumDescription("远程杀死守卫(累积)")]
        RemoteKillDefender,
        [EnumDescription("远程杀死普通敌人(累积)")]
        RemoteKillNormalEnemy,
        /// <summary>
        /// The cumulative block runs unbroken from AccumulativeBoostBrokenCrate (87) to
        /// AccumulativeWallRunTimes (136). AccumulativeUseSkillTimes lies outside it at 149, so a
        /// range test of 87 to 136 misses it.
        /// </summary>
        [EnumDescription("累计冲刺箱子次数")]
        AccumulativeBoostBrokenCrate,
        [EnumDescription("累计冲刺破坏障碍次数")]
        AccumulativeBoostBrokenObstacle,
        [EnumDescription("累计冲刺距离")]
        AccumulativeBoostDistance,
        [EnumDescription("累计冲刺持续时间")]
        AccumulativeBoostDuration,
        [EnumDescription("累计冲刺击杀敌人")]
        AccumulativeBoostKillEnemy,
        [EnumDescription("累计破坏箱子次数")]
        AccumulativeBrokenCrate,
        [EnumDescription("累计破坏障碍次数")]
        AccumulativeBrokenObstacle,
        [EnumDescription("累计砸弹簧次数")]
        AccumulativeBumperTimes,
        [EnumDescription("累计收集金币")]
        AccumulativeCoin,
        [EnumDescription("累计金币bonus持续时间")]
        AccumulativeCoinFeverTime,
        [EnumDescription("累计大铜币")]
        AccumulativeCollectBigCoin,
        [EnumDescription("累计收集铜币")]
        AccumulativeCollectCoin,
        [EnumDescription("累计铜币磁铁")]
        AccumulativeCollectCoinMagnet,
        [EnumDescription("累计拾取物效果")]
        AccumulativeCollectEffect,
        [EnumDescription("累计金币")]
        AccumulativeCollectGoldCoin,
        [EnumDescription("累计收集分数")]
        AccumulativeCollectScore,
        [EnumDescription("累计分数bonus持续时间")]
        AccumulativeCollectScoreFeverTime,
        [EnumDescription("累计分数磁铁")]
        AccumulativeCollectScoreMagnet,
        [EnumDescription("累计收集记忆石")]
        AccumulativeCollectTreasure,
        [EnumDescription("累计Combo数")]
        AccumulativeComboNumber,
        [EnumDescription("累计跑动距离")]
        AccumulativeDistance,
        [EnumDescription("累计进入fever次数")]
        AccumulativeEnterFeverTimes,
        [EnumDescription("累计巨人破坏箱子数")]
        AccumulativeGiantBrokenCrate,
        [EnumDescription("累计巨人破坏障碍次数")]
        AccumulativeGiantBrokenObstacle,
        [EnumDescription("累计巨人击杀敌人")]
        AccumulativeGiantKillEnemy,
        [EnumDescription("累计滑铲次数")]
        AccumulativeGlideGroundTimes,
        [EnumDescription("累计跳跃越过障碍次数")]
        AccumulativeJumpOverObstacle,
        [EnumDescription("累计击败大boss")]
        AccumulativeKillBossEnemy,
        [EnumDescription("杀死打手数")]
        AccumulativeKillDefender,
        [EnumDescription("累计击杀精英")]
        AccumulativeKillEliteEnemy,
        [EnumDescription("累计击杀敌怪数")]
        AccumulativeKillEnemy,
        [EnumDescription("杀死飞行怪数")]
        AccumulativeKillFlyingEnemy,
        [EnumDescription("累计杀死导航敌怪数")]
        AccumulativeKillNavagationEnemy,
        [EnumDescription("累计杀死敌怪数")]
        AccumulativeKillNormalEnemy,
        [EnumDescription("远程杀死打手数")]
        AccumulativeRemoteKillDefender,
        [EnumDescription("远程杀死敌怪数")]
        AccumulativeRemoteKillNormalEnemy,
        [EnumDescription("累计无敌吸取次数")]
        AccumulativePerfectCollection,
        [EnumDescription("累计无敌击杀次数")]
        AccumulativePerfectComboKillEnemy,
        [EnumDescription("无敌状态击杀怪物次数")]
        AccumulativePerfectKillEnemy,
        /// <summary>
        /// From AccumulativeScore (126) to AccumulativeWallRunTimes (136), every description starts
        /// with an upper-limit prefix except that of AccumulativeUseGaintEffect at 131.
        /// </summary>
        [EnumDescription("上限累计单局最高分")]
        AccumulativeScore,
        [EnumDescription("上限累计分数bonus持续时间")]
        AccumulativeScoreFeverTime,
        [EnumDescription("上限累计护盾持续时间")]
        AccumulativeShiledDuration,
        [EnumDescription("上限累计翻滚障碍次数")]
        AccumulativeSideOverObstacle,
        [EnumDescription("上限累计单局存在时长")]
        AccumulativeTimeTicks,
        [EnumDescription("累计巨大化效果")]
        AccumulativeUseGaintEffect,
        [EnumDescription("上限累计吸铁石效果")]
        AccumulativeUseMagnetEffect,
        [EnumDescription("上限累计使用复活次数")]
        AccumulativeUseReviveEffect,
        [EnumDescription("上限累计保护罩效果")]
        AccumulativeUseShieldEffect,
        [EnumDescription("上限累计使用弹簧效果")]
        AccumulativeUseSpringEffect,
        [EnumDescription("上限累计墙面滑行次数")]
        AccumulativeWallRunTimes,
        [EnumDescription("完成指定任务数")]
        DoneAnyMissionCount,
        [EnumDescription("完成剧情关卡任务数")]
        DoneStoryLineMissionCount,
        [EnumDescription("完成每日任务指定数量")]
        DoneDailyMissionCount,
        /// <summary>
        /// GetPetCount (140) and GetSGradePetCount (142) have the same description text, so a
        /// lookup from description back to member finds two matches and must be settled by name or
        /// value.
        /// </summary>
        [EnumDescription("获得宠物数量")]
        GetPetCount,
        [EnumDescription("获得指定数量的装备")]
        GetAccessoryCount,
        [EnumDescription("获得宠物数量")]
        GetSGradePetCount,
        [EnumDescription("使用指定数量的碎片兑换宠物")]
        FragmentExchangePetCount,
        [EnumDescription("装备任意宠物")]    
        EquipOnePet,
        [EnumDescription("打开任意")]
        BuySomeShopPackage,

        [EnumDescription("达到指定无限模式排名")]
        ReachEndlessRank,
        [EnumDescription("超越无限模式指定排名")]
        BeyondEndlessRankCount,
        [EnumDescription("使用技能")]
        UseSkillTimes,
        [EnumDescription("累计使用技能")]
        AccumulativeUseSkillTimes,
        [EnumDescription("购买能力增强药剂")]
        BuyBoostPowerUpItemCount,
        [EnumDescription("无限模式中开启扭蛋机")]
        OpenEndlessGachaboxCount,
        [EnumDescription("修改昵称任务")]
        ChangeUserNameCount,
        [EnumDescription("钻石扭蛋抽取次数")]
        DailyDiamonDrawTimes,

        /// <summary>
        /// The per-weapon level types UpgradeZGLLevel to UpgradeYQHLevel hold 154 to 158. The
        /// AnyWeapon types that follow, 159 to 162, are described as applying to a specified weapon
        /// type.
        /// </summary>
        [EnumDescription("战锤控制狼牙棒等级")]
        UpgradeZGLLevel,
        [EnumDescription("疾风魔控制战戟等级")]
        UpgradeZWJLevel,
        [EnumDescription("丝雨魔控制双刃武努等级")]
        UpgradeSTLevel,
        [EnumDescription("闪血刃等级")]
        UpgradeSXBLevel,
        [EnumDescription("御清虎控制青龙偃月刀等级")]
        UpgradeYQHLevel,
        [EnumDescription("使用指定类型的武器等级强化至")]
        AnyWeaponUpgradeLevelTo,
        [EnumDescription("使用指定类型的武器等级强化次数")]
        AnyWeaponUpgradeLevelCount,
        [EnumDescription("使用指定类型的武器星级强化至")]
        AnyWeaponEvolveTo,
        [EnumDescription("使用指定类型的武器星级强化次数")]
        AnyWeaponEvolveCount,
        /// <summary>
        /// GetFashionCount to GetBackpackCount (163 to 166) use description templates with {0} and
        /// {2} but no {1}. Passed to string.Format, they need at least three arguments, or a
        /// FormatException is thrown.
        /// </summary>
        [EnumDescription("获得{0}个{2}级别时装")]
        GetFashionCount,
        [EnumDescription("获得{0}个{2}级别帽子")]
        GetHatCount,
        [EnumDescription("获得{0}个{2}级别鞋子")]
        GetShoesCount,
        [EnumDescription("获得{0}个{2}级别背包")]
        GetBackpackCount,
        /// <summary>
        /// BuyPackageCount (167) is the last member before EndlessLevelEndBegin (168). A member
        /// inserted above this line raises the marker to 169, while one added below the marker
        /// falls past where that iteration stops.
        /// </summary>
        [EnumDescription("购买指定额度的钻石礼包")]
        BuyPackageCount,
        /// <summary>
        /// Not a KPI: the end of the types an endless run reports; EndlessStatisticViewModel stops there.
        /// </summary>
        EndlessLevelEndBegin,
    }
}
