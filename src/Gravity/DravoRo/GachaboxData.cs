/*
 * Holds the top-level draw tables. The timed container has one config per TimeGachaboxType and
 * eight entry lists, paired as normal and special. The pet container has a config list and five
 * pet entry lists.
 */
using System.Collections.Generic;
using UnityEngine;
using ExcelSerializer;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class TimeGachaboxContainer
    {
        /// <summary>
        /// A dictionary key can appear only once, so each timed draw type has at most one config.
        /// </summary>
        public Dictionary<TimeGachaboxType, TimeGachaboxConfig> TimeGachaboxConfig;
        public List<TimeGachaboxEntry> FreeGachabox;
        public List<TimeGachaboxEntry> SpecialFreeGachabox;
        public List<TimeGachaboxEntry> CollectGachabox;
        public List<TimeGachaboxEntry> SpecialCollectGachabox;
        public List<TimeGachaboxEntry> PurchaseGachaboxA;
        public List<TimeGachaboxEntry> SpecialPurchaseGachaboxA;
        public List<TimeGachaboxEntry> PurchaseGachaboxB;
        public List<TimeGachaboxEntry> SpecialPurchaseGachaboxB;
    }
    public class GachaboxContainer
    {
        public List<GachaboxConfig> Configs;
        /// <summary>
        /// These GachaboxEntry lists have the shape Gachabox takes for its normal and special
        /// pools.
        /// </summary>
        public List<GachaboxEntry> AdvancePet;
        public List<GachaboxEntry> NormalPet;
        public List<GachaboxEntry> SpecialNormalPet;
        public List<GachaboxEntry> SpecialAdvancePet;
        public List<GachaboxEntry> TutorialPet;
    }
}
