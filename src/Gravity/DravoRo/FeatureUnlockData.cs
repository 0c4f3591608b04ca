/*
 * Two plain rows. The first is an IItemData item carrying a FeatureUnlockFlag. The second is a
 * mission that ties a mission ID and KPI type to a target value for unlocking a feature.
 */
using UnityEngine;
using System;
using Gravity.ExcelSerializer;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class FeatureUnlockItemData : IItemData
    {
        public ItemType ItemType { get; set; }

        public string ItemID { get; set; }

        public FeatureUnlockFlag FeatureUnlockFlag { get; set; }
    }

    public class FeatureUnlockMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("解锁功能")]
        public FeatureUnlockFlag Feature;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;
    }
}
