// MathUtility: float comparison with a tolerance.
using UnityEngine;

public static class MathUtility
{
    /// <summary>
    /// Equal within Unity's float precision.
    /// </summary>
    public static bool Approximately(float a, float b)
    {
        return Mathf.Approximately(a, b);
    }

    /// <summary>
    /// Equal when they differ by no more than tolerance.
    /// </summary>
    public static bool Approximately(float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }
}
