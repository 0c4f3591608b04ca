namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Bezier Control Point Modes to use with CurvySpline
    /// </summary>
    public enum CurvyBezierModeEnum
    {
        /// <summary>
        /// Free adjustment to the connected CPs
        /// </summary>
        None = 0,
        /// <summary>
        /// Constrain direction by rotating the connected CP - length ratio is preserved
        /// </summary>
        Direction = 1,
        /// <summary>
        /// Constrain direction by rotating the connected CP - length is preserved
        /// </summary>
        Length = 2,
        /// <summary>
        /// Manipulate CPs connected to this CP in the same group
        /// </summary>
        Connections = 4,
    }
}
