/*
 * Flags whether the level was cleared and carries per-KPIType integer values; the dictionary
 * starts empty.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class StoryLevelEndMessage
    {
        public bool isClearLevel;
        public Dictionary<KPIType, int> valueDictionary;

        public StoryLevelEndMessage()
        {
            valueDictionary = new Dictionary<KPIType, int>();
        }
    }
}
