using Gravity.DravoRo;
using Gravity.ExcelSerializer;

/// <summary>
/// 效果的类型.
/// </summary>
[IgnoreEnumValidation]
public enum EffectType
{
    /// <summary>
    /// 磁铁效果.
    /// </summary>
    MagnetEffect,

    /// <summary>
    /// 危险转换效果.
    /// </summary>
    DangerConvertEffect,

    /// <summary>
    /// 金币升级效果.
    /// </summary>
    CoinUpgradeEffect,

    /// <summary>
    /// PlayerStateEffect.作用于玩家主角.
    /// </summary>
    PlayerStateEffect,

    /// <summary>
    /// 分数倍率变化效果.
    /// </summary>
    ScoreScaleModifyEffect,

    /// <summary>
    /// BootPlayerStateEffect.作用于玩家主角.
    /// </summary>
    BoostPlayerStateEffect,

    /// <summary>
    /// PerfectPlayerStateEffect.作用于玩家主角.
    /// </summary>
    PerfectPlayerStateEffect,

    /// <summary>
    /// InvinciblePlayerStateEffect.作用于玩家主角.
    /// </summary>
    InvinciblePlayerStateEffect,

    /// <summary>
    /// 护盾效果.
    /// </summary>
    ShieldEffect,

    /// <summary>
    /// HP变化效果.
    /// </summary>
    HPModifyEffect,

    /// <summary>
    /// 金币收集倍率变化效果.
    /// </summary>
    CoinScaleModifyEffect,

    /// <summary>
    /// 小怪难度衰减效果.
    /// </summary>
    DecreaseMinionDifficultyEffect,

    /// <summary>
    /// 狂信攻击.
    /// </summary>
    FuryAttackEffect,

    /// <summary>
    /// GaintPlayerStateEffect.作用于玩家主角.
    /// </summary>
    GaintPlayerStateEffect,

    /// <summary>
    /// DrivingPlayerStateEffect.作用于玩家主角.
    /// </summary>
    DrivingPlayerStateEffect,

    /// <summary>
    /// FlyingPlayerStateEffect作用于玩家主角.
    /// </summary>
    FlyingPlayerStateEffect,

    /// <summary>
    /// SpringPlayerStateEffect.
    /// </summary>
    SpringPlayerStateEffect,

    /// <summary>
    /// 攻击力变化效果.
    /// </summary>
    AttackPointModifyEffect,

    /// <summary>
    /// Random is 18 and DeadBoostPlayerStateEffect is 19. The explicit 20 on DoubleScoreEffect
    /// matches the next implicit value, so DoubleCoinEffect is 21. A member inserted above this
    /// point would push DeadBoostPlayerStateEffect to 20, which C# allows without error even though
    /// it then shares a value with DoubleScoreEffect.
    /// </summary>
    Random,

    /// <summary>
    /// 死亡增幅效果.不适用于结束增幅.
    /// </summary>
    DeadBoostPlayerStateEffect,

    /// <summary>
    /// 双倍分数效果.适用于结束增幅.
    /// </summary>
    DoubleScoreEffect = 20,

    /// <summary>
    /// 双倍金币效果.适用于结束增幅.
    /// </summary>
    DoubleCoinEffect,
}
