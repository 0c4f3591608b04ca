/// <summary>
/// 敌人攻击状态.
/// </summary>
public enum EnemyAttackState
{
    /// <summary>
    /// CanAttack is 0, the default value of this enum.
    /// </summary>
    CanAttack,

    AttackCooling,
}
