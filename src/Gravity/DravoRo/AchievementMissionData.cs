// An achievement: a chain of MaxLevel targets on one KPI, each level with its score and reward.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class AchievementMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("成就名")]
        public string AchievmentName;

        /// <summary>
        /// Format string; {0} is the target of the current level.
        /// </summary>
        [DisplayName("任务描述")]
        public string Description;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("最大等级")]
        public int MaxLevel;

        [DisplayName("任务初始值")]
        public int InitialValue;

        [DisplayName("目标数值")]
        public ListDataColumn<int> TargetValues;

        [DisplayName("成就积分")]
        public ListDataColumn<int> ActivityScores;

        /// <summary>
        /// AchievementRewardData IDs, one per level.
        /// </summary>
        [DisplayName("奖励ID列表")]
        public List<string> RewardIDList;

        public string GotoWayItemID;
    }
}
