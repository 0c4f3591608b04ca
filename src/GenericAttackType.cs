/// <summary>
/// 攻击类型.
/// </summary>
public enum GenericAttackType
{
    /// <summary>
    /// None is 0, and player attacks follow as 1 to 7. Values are implicit, so inserting an entry
    /// renumbers the enemy, GPE and slice entries after it.
    /// </summary>
    None,

    /// <summary>
    /// 主角滑行状态下的攻击.
    /// </summary>
    PlayerSlide,

    /// <summary>
    /// 主角空中攻击状态下的攻击.
    /// </summary>
    PlayerAirAttack,

    /// <summary>
    /// 主角技能攻击.
    /// </summary>
    PlayerSkill,

    /// <summary>
    /// 主角必杀攻击.
    /// </summary>
    PlayerSpecialSkill,

    /// <summary>
    /// 主角狂信状态下的子弹攻击.
    /// </summary>
    PlayerImpact,

    /// <summary>
    /// PlayerQTE is 6 and PlayerBoost is 7.
    /// </summary>
    PlayerQTE,

    PlayerBoost,

    /// <summary>
    /// 敌人碰撞攻击.
    /// </summary>
    EnemyCollideAttack,

    /// <summary>
    /// 炸弹爆炸.
    /// </summary>
    GPEBombAttack,

    /// <summary>
    /// GeneratedBlockAttack一般的GPE碰撞攻击.
    /// </summary>
    GPENormalAttack,

    /// <summary>
    /// 敌人跳跃攻击.
    /// </summary>
    EnemyJumpAttack,

    /// <summary>
    /// Boss攻击
    /// </summary>
    BossBullet,

    /// <summary>
    /// 追捕车.
    /// </summary>
    HuntingCar,

    /// <summary>
    /// 左侧攻击区域的碰撞,作用于敌人.
    /// </summary>
    LeftSliceAttack,

    /// <summary>
    /// 右侧攻击区域的碰撞,作用于敌人.
    /// </summary>
    RightSliceAttack,

    /// <summary>
    /// 反击区的碰撞,作用于敌人.伤害值计算为Enemy.HP跟GPE.Score.
    /// </summary>
    AccelerationAttack,

    /// <summary>
    /// 敌人的反击.
    /// </summary>
    EnemyCounter,

    /// <summary>
    /// 敌人的炸弹爆炸.
    /// </summary>
    EnemyBombAttack,
}
