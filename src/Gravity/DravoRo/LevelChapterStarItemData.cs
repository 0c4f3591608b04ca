// A star treasure of a chapter: the rewards for reaching a star total in it.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class LevelChapterStarItemData
    {
        [DisplayName("宝箱ID")]
        public int MissionID;

        [DisplayName("章节ID")]
        public int ChapterID;

        [DisplayName("领取档位")]
        public ClaimLevelChapterRewardFlag ClaimLevel;

        [DisplayName("目标星数")]
        public int TargetStarNumber;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
}
