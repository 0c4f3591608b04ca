/// <summary>
/// 状态效果.
/// </summary>
public enum StateEffectType
{
    /// <summary>
    /// None is 0, and DeadBoost comes last at 8.
    /// </summary>
    None,

    Invincible,     //无敌状态.

    Boost,          //加速(加速状态下本身做了无敌)

    Perfect,        //完美(必中)

    Gaint,          //巨人

    Driving,        //战车出现.

    Flying,         //飞行

    Spring,         //弹簧

    DeadBoost       //死亡增幅(有效时长内持续,出现后跟随主角.)(该状态下做了无敌).

}
