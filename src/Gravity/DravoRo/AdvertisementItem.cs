/*
 * Plain data rows for ad-reward entries and for ad-removal payment targets. The types carry
 * ExcelSerializer DisplayName labels on some fields and hold no logic.
 */
using System;
using System.Collections.Generic;
using ExcelSerializer;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
	public class AdvertisementItem
	{
		public string ItemID;
		public AdCategory Category;
		public string IconName;
		public string Title;

        [DisplayName("是否启用每日次数限制")]
        public bool EnableDailyCount;

        [DisplayName("每天可用次数")]
        public int DailyCount;

        [DisplayName("是否启用时间间隔")]
        public bool EnableInterval;
        /// <summary>
        /// Cooldown duration stored next to the EnableInterval flag. No code here checks one
        /// against the other.
        /// </summary>
        public TimeSpan CDTime;
        
        public string Desc;

        [DisplayName("奖励物品")]
        public List<Reward> RewardItems;
		public string AdsUnitId;
	}

    public class RemoveAdsItem
    {
        public string itemID;

        public int TargetPayment;
	}
}
