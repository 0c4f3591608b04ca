/// <summary>
/// Boss攻击逻辑.
/// </summary>
public enum BossAttackPattern
{
    /// <summary>
    /// 投掷长枪
    /// </summary>
    ThrowSpear,

    /// <summary>
    /// 长枪如雨.
    /// </summary>
    FallingSpear,

    /// <summary>
    /// 召唤
    /// </summary>
    Summon,

    //NEW-Boss Pattern
    BladeAttack,

    /// <summary>
    /// SpikeAttack is 4 and HackAttack is 5, so appending keeps earlier values stable.
    /// </summary>
    SpikeAttack,

    HackAttack,
}
