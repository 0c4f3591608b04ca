// One chapter of the story levels: its levels and what unlocks it.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class LevelChapterData
    {
        [DisplayName("章节ID")]
        public int ChapterID;

        [DisplayName("章节名")]
        public string ChapterName;

        [DisplayName("标题图标名")]
        public string TitleIconName;

        [DisplayName("关卡ID列表")]
        public List<int> levelIDs;

        [DisplayName("前置章节ID")]
        public int ConditionChapterID;

        [DisplayName("解锁所需星数")]
        public int UnlockStarNumber;

        /// <summary>
        /// Price of each missing star when the chapter is unlocked by paying.
        /// </summary>
        [DisplayName("解锁花费(每颗星)")]
        public Payment UnlockPayment;
    }
}
