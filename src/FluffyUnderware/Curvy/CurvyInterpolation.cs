namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes the possible curve interpolation methods
    /// </summary>
    public enum CurvyInterpolation
    {
        /// <summary>
        /// Straight, no interpolation
        /// </summary>
        Linear = 0,
        /// <summary>
        /// Interpolates each point using a cubic formula. The resulting curve between points passes though both.
        /// </summary>
        CatmullRom = 1,
        /// <summary>
        /// Interpolates each point using a cubic formula. The resulting curve between points passes though both.
        /// </summary>
        TCB = 2,
        /// <summary>
        /// Bezier, calculated with the control points
        /// </summary>
        Bezier = 3
    }
}
