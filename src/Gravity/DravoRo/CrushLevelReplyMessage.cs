/*
 * Maps integer keys to reward lists; the constructor creates the dictionary, so it starts empty,
 * not null.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class CrushLevelReplyMessage
    {
        public Dictionary<int, List<Reward>> RewardDic;

        public CrushLevelReplyMessage()
        {
            RewardDic = new Dictionary<int, List<Reward>>();
        }
    }
}
