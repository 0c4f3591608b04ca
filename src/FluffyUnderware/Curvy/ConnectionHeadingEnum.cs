namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes the possible connection headings
    /// </summary>
    public enum ConnectionHeadingEnum
    {
        /// <summary>
        /// Minus and Plus carry the signs -1 and 1. Auto is 2, outside that sign range.
        /// </summary>
        Minus = -1,
        Sharp = 0,
        Plus = 1,
        Auto = 2
    }
}
