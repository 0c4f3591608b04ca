/// <summary>
/// 可受伤的.
/// </summary>
public interface IDamageable
{
    /// <summary>
    /// 受到伤害.
    /// </summary>
    bool Damage(DamageArgs args);
}
