public enum AdditionalEffect
{
    /// <summary>
    /// Explicit values pin each effect code regardless of member order.
    /// </summary>
    None = 0,

    PerfectAttack = 1,     //必中

    DropCoinAttack = 2,    //掉落金币

    DizzyAttack = 3,       //眩晕

    BackCrash = 4,         //后坐力
}
