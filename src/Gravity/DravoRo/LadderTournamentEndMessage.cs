/*
 * Pairs a string token with per-KPIType integer values; the constructor makes the dictionary empty
 * rather than null.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class LadderTournamentEndMessage
    {
        public string token;
        public Dictionary<KPIType, int> valueDictionary;
        public LadderTournamentEndMessage()
        {
            valueDictionary = new Dictionary<KPIType, int>();
        }
    }
}
