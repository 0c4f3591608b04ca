// The promotion mission of a ladder group, with the rewards for being promoted.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class LadderMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;

        [DisplayName("任务描述")]
        public string Description;

        [DisplayName("任务格式化描述")]
        public string TypeFormatDescription;

        [DisplayName("任务图标名")]
        public string TypeIconName;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
}
