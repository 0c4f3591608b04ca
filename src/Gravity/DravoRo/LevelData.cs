// One story level of the level table: its chapter, star task, cost and rewards.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class LevelData
    {
        [DisplayName("关卡ID")]
        public int LevelID;

        [DisplayName("章节ID")]
        public int ChapterID;

        [DisplayName("关卡类型")]
        public LevelCategory levelCategory;

        [DisplayName("场景名")]
        public string SceneName;

        [DisplayName("每日挑战次数")]
        public int ChallengeCount;

        [DisplayName("消耗体力")]
        public int HeartCount;

        [DisplayName("推荐攻击力")]
        public int adviceAttack;

        /// <summary>
        /// Scales the enemies' HP and shields in this level (1 keeps them as configured).
        /// </summary>
        [DisplayName("敌人强度系数")]
        public float attackFactor;

        /// <summary>
        /// One KPI for the three stars; one star at TargetValueA, two at B, three at C.
        /// </summary>
        [DisplayName("星级任务类型")]
        public KPIType TaskType;

        [DisplayName("一星目标")]
        public int TargetValueA;

        [DisplayName("二星目标")]
        public int TargetValueB;

        [DisplayName("三星目标")]
        public int TargetValueC;

        [DisplayName("任务格式化描述")]
        public string TaskTypeDescription;

        [DisplayName("任务图标名")]
        public string TaskTypeIconName;

        [DisplayName("固定奖励")]
        public List<Reward> FixedRewards;

        [DisplayName("首次通关奖励")]
        public List<Reward> FirstClearRewards;

        /// <summary>
        /// A threshold drawn from ThresholdRange grants every random reward whose Threshold is at
        /// or above it.
        /// </summary>
        [DisplayName("随机奖励阈值范围")]
        public Range ThresholdRange;

        [DisplayName("随机奖励")]
        public List<RandomReward> RandomRewards;

        public class Range
        {
            public int MinValue;
            public int MaxValue;
        }

        public class RandomReward
        {
            public ItemReferenceData ItemRef;
            public int Threshold;
            public int MinAmount;
            public int MaxAmount;
        }
    }
}
