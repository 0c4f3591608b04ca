// One ladder group: its name, its promotion mission and the rank reward for each best score.
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class LadderGroupData
    {
        [DisplayName("段位")]
        public LadderTournamentGroup Group;

        [DisplayName("段位名")]
        public string Name;

        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("晋级任务ID")]
        public int MissionID;

        /// <summary>
        /// LadderRewardData names by best score: each range starts at its lowest score.
        /// </summary>
        [DisplayName("排名奖励")]
        public DataColumn<string> RankRewardColumn;
    }
}
