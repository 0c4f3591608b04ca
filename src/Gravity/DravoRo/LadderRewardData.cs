// A ladder rank reward, named by a group's RankRewardColumn.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class LadderRewardData
    {
        [DisplayName("奖励名")]
        public string RewardName;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
}
