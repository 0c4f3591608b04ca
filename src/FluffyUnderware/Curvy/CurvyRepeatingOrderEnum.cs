using System;

namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes the order in which repeating items are taken
    /// </summary>
    public enum CurvyRepeatingOrderEnum
    {
        /// <summary>
        /// Values are explicit, so serialized choices survive reordering of members.
        /// </summary>
        Random = 0,
        Row = 1
    }
}
