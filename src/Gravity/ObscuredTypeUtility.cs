/*
 * Supplies random 32-bit and 64-bit keys, both drawn from Utility.GenerateRandomInt32.
 */
namespace Gravity
{
    /// <summary>
    /// Random keys for the Obscured* types.
    /// </summary>
    public static class ObscuredTypeUtility
    {
        public static int GetRandomKeyInt32()
        {
            return Utility.GenerateRandomInt32();
        }

        public static long GetRandomKeyInt64()
        {
            // The first draw fills the high half. The second is cast to uint so a negative draw
            // such as -1 fills only the low 32 bits, instead of sign-extending to all ones and
            // overwriting the high half.
            return ((long)Utility.GenerateRandomInt32() << 32) | (uint)Utility.GenerateRandomInt32();
        }
    }
}
