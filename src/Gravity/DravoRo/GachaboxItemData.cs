/*
 * Defines a draw configuration, a weighted draw entry, and the Gachabox that picks entries from
 * two pools, a normal one and a special one. The constructor writes each entry's running weight
 * sum into the entry itself and keeps a total for each pool. DrawItem sends the caller's number to
 * the pool chosen by isSpecial and returns the first entry whose running sum exceeds it. The
 * caller must draw that number from [0, TotalWeight) or [0, SpecialTotalWeight) to match the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExcelSerializer;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class GachaboxConfig
    {
        [DisplayName("抽奖类型")]
        public GachaboxType Type;

        [DisplayName("单次花费")]
        public Payment OncePrice;

        [DisplayName("多次花费")]
        public Payment MultiplePrice;

        [DisplayName("连抽计数")]
        public int MultipleCount;

        [DisplayName("必中抽奖累计次数")]
        public int SpecialCount;

        [DisplayName("免费抽奖间隔")]
        public TimeSpan FreeInterval;

        [DisplayName("固定产出")]
        public Reward FixedReward;
    }

    /// <summary>
    /// 转盘物品
    /// </summary>
    public class GachaboxEntry
    {
        [DisplayName("抽奖权重")]
        public int Weight;

        public ItemType ItemType;

        public string ItemID;

        public int Amount;

        /// <summary>
        /// Running weight sum within the pool this entry was last summed into, set by the Gachabox
        /// constructor.
        /// </summary>
        internal int TotalWeight;
    }

    /// <summary>
    /// 抽奖盒子
    /// </summary>
    public class Gachabox
    {
        List<GachaboxEntry> entryList;
        int totalWeight;

        GachaboxConfig config;


        List<GachaboxEntry> specialEntryList;
        int specialTotalWeight;

        /// <summary>
        /// The normal pool is summed before the special one, so an entry object present in both
        /// lists keeps its special running sum. Both lists must be non-null, since each is
        /// iterated.
        /// </summary>
        public Gachabox(List<GachaboxEntry> list, List<GachaboxEntry> specialList, GachaboxConfig config)
        {
            entryList = list;
            this.config = config;
            specialEntryList = specialList;

            totalWeight = 0;

            foreach (var item in entryList)
            {
                totalWeight += item.Weight;
                item.TotalWeight = totalWeight;
            }

            specialTotalWeight = 0;

            foreach (var item in specialEntryList)
            {
                specialTotalWeight += item.Weight;
                item.TotalWeight = specialTotalWeight;
            }
        }

        public List<GachaboxEntry> EntryList
        {
            get
            {
                return entryList;
            }
        }

        public GachaboxConfig Config
        {
            get
            {
                return config;
            }
        }

        public int TotalWeight => totalWeight;

        public List<GachaboxEntry> SpecialEntryList => specialEntryList;

        public int SpecialTotalWeight => specialTotalWeight;

        /// <summary>
        /// The two pools have separate totals, so frequency must lie in the chosen pool's range.
        /// </summary>
        public GachaboxEntry DrawItem(int frequency, bool isSpecial)
        {
            if (isSpecial)
            {
                return DrawSpecialItem(frequency);
            }
            else
            {
                return DrawNormalItem(frequency);
            }
        }

        /// <summary>
        /// 抽取出货物品
        /// </summary>
        /// <param name="frequency">传入取值范围[0,TotalWeight)的随机取值</param>
        private GachaboxEntry DrawNormalItem(int frequency)
        {
            // Weights 60, 30, 10 give sums 60, 90, 100. Frequency 0..59 returns the first entry,
            // 60..89 the second and 90..99 the third. A value of 100 or more, or an empty pool,
            // returns null.
            foreach (var item in entryList)
            {
                if (frequency < item.TotalWeight)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as the normal draw, over the special pool and its own running sums.
        /// </summary>
        private GachaboxEntry DrawSpecialItem(int frequency)
        {
            foreach (var item in specialEntryList)
            {
                if (frequency < item.TotalWeight)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
