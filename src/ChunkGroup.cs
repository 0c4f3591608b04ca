/// <summary>
/// Fourteen chunk group categories, valued from zero in declaration order, GroupElude first.
/// </summary>
public enum ChunkGroup
{
    GroupElude,

    GroupFight,

    GroupMixture,

    GroupCollect,

    GroupChest,

    GroupFever,

    GroupSceneChange,

    GroupEnemy,

    GroupBoss,

    GroupBossChunk,

    GroupWater,

    GroupUpDown,

    GroupShow,

    GroupStone,
}
