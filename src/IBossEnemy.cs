/// <summary>
/// Lets an enemy be set up as a boss from a BossEnemyConfig.
/// </summary>
public interface IBossEnemy
{
    void SetupBossEnemy(BossEnemyConfig config);
}
