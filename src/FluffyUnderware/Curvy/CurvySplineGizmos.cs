using System;

namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes which gizmos of a spline are drawn
    /// </summary>
    [Flags]
    public enum CurvySplineGizmos
    {
        None = 0,
        Curve = 2,
        Approximation = 4,
        Tangents = 8,
        Orientation = 16,
        Labels = 32,
        [Obsolete("Use Metadata instead")]
        UserValues = 64,
        /// <summary>
        /// UserValues and Metadata share bit 64, so testing either name hits the same flag.
        /// </summary>
        Metadata = 64,
        Bounds = 128,
        All = 65535
    }
}
