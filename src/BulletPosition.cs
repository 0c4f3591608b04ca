/// <summary>
/// 表示子弹的位置.
/// </summary>
public enum BulletPosition
{
    /// <summary>
    /// Values run 0 to 2 from left to right, with Center at 1.
    /// </summary>
    Left   = 0x00000000,

    Center = 0x00000001,

    Right  = 0x00000002,
}
