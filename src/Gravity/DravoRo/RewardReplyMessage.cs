/*
 * Carries a list of rewards, created empty by the constructor rather than left null.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class RewardReplyMessage
    {
        public List<Reward> Rewards;

        public RewardReplyMessage()
        {
            Rewards = new List<Reward>();
        }
    }
}
