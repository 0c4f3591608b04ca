namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes possible  position modes
    /// </summary>
    public enum CurvyPositionMode
    {
        /// <summary>
        /// Values are distributed between 0 and the number of control points. 0.5 is half way between the first and second control point.
        /// </summary>
        Relative,
        /// <summary>
        /// Values are distributed between 0 and the length of the spline. 50 represents 50 unity units from the start of the spline. 
        /// </summary>
        WorldUnits
    }
}
