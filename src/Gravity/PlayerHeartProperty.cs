namespace Gravity
{
    /// <summary>
    /// Property ids of PlayerHeart, the bits that PlayerHeartMessage gives the same fields.
    /// </summary>
    public enum PlayerHeartProperty
    {
        HeartAmount = 0,
        HeartCapacity = 1,
    }
}
