// Utils.MathUtility: the MathUtility the gameplay code reaches through the Utils namespace, with Remap.
namespace Utils
{
    public static class MathUtility
    {
        public static bool Approximately(float a, float b)
        {
            return global::MathUtility.Approximately(a, b);
        }

        /// <summary>
        /// Maps value linearly from inMin..inMax to outMin..outMax, without clamping: with 0..10 to
        /// 4..0, 5 gives 2.
        /// </summary>
        public static float Remap(float value, float inMin, float inMax, float outMin, float outMax)
        {
            return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
        }
    }
}
