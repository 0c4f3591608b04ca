/*
 * Carries a list of fixed rewards, created empty by the constructor so it starts out non-null.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class LevelEndReplyMessage
    {
        public List<Reward> FixedRewards;

        public LevelEndReplyMessage()
        {
            FixedRewards = new List<Reward>();
        }
    }
}
