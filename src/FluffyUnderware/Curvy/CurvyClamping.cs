namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes the clamping behaviours
    /// </summary>
    public enum CurvyClamping
    {
        /// <summary>
        /// At Start (distance 0) or End (distance maximum) vector3.zero is returned 
        /// </summary>
        Clamp,
        /// <summary>
        /// At Start (distance 0) or End (distance maximum) a loop is done
        /// </summary>
        Loop,
        /// <summary>
        /// PingPong (back and forth)
        /// </summary>
        PingPong
    }
}
