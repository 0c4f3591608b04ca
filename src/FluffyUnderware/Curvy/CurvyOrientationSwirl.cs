namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes the Orientation Swirl mode
    /// </summary>
    public enum CurvyOrientationSwirl
    {
        /// <summary>
        /// No swirl post-effect
        /// </summary>
        None,
        /// <summary>
        /// Distribute 360 swirls across the entire segment (C1-->C2)
        /// </summary>
        Segment,
        /// <summary>
        /// Distribute 360 swirls across an anchor group (O--C--I)
        /// </summary>
        AnchorGroup,
        /// <summary>
        /// Distribute 360 swirls across an anchor group (O--C--I) but preserve orientation of first and last CP
        /// </summary>
        AnchorGroupAbs
    }

}
