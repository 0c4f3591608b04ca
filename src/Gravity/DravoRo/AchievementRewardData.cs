// The reward of one achievement level, named by the achievement's RewardIDList.
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class AchievementRewardData
    {
        [DisplayName("奖励ID")]
        public string RewardID;

        [DisplayName("奖励")]
        public Reward RewardData;
    }
}
