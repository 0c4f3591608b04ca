namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes the possible orientation modes for control points
    /// </summary>
    public enum CurvyOrientation
    {
        /// <summary>
        /// No orientation, use Interpolators to create desired orientation
        /// </summary>
        None,
        /// <summary>
        /// Dynamically calculate orientation by creating a tangent system from the surrounding control points.
        /// </summary>
        Dynamic,
        /// <summary>
        /// Static control point orientation
        /// </summary>
        Static
    }
}
