// A star mission: a one-time target with its rewards.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class StarMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
}
