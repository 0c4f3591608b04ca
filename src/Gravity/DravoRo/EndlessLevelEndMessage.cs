/*
 * Bundles a treasure-box count with per-KPIType integer values; the dictionary starts empty rather
 * than null.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class EndlessLevelEndMessage
    {
        public int treasureboxCount;
        public Dictionary<KPIType, int> valueDictionary;

        public EndlessLevelEndMessage()
        {
            valueDictionary = new Dictionary<KPIType, int>();
        }
    }
}
