/// <summary>
/// 收集物的类型.
/// </summary>
public enum CollectableGPEType
{
    /// <summary>
    /// Values are implicit from zero, so stored numbers depend on this declaration order.
    /// </summary>
    CoinIron,

    CoinSilver,

    CoinGold,

    Energy,

    CoinBigGold,

    CoinFly,

    Diamond,

    ScoreSmall1,

    ScoreSmall2,

    ScoreSmall3,

    ScoreSmall4,

    ScoreMedium1,

    ScoreMedium2,

    ScoreMedium3,

    ScoreMedium4,

    ScoreFly,

    CoinDoll,

    /// <summary>
    /// With seven coins, energy and diamond and eight score entries ahead, ItemHP is value 17.
    /// </summary>
    ItemHP,

    ItemMagnet,

    ItemRevert,

    ItemDef,

    ItemRush,

    ItemDouble,

    ItemChange,

    ItemGold,

    ItemStamp,

    Treasure,

    FlyKey,

    ItemGaint,

    ItemDriving,
}
