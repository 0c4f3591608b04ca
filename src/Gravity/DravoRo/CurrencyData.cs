/*
 * Defines a currency-and-price pair, in int and float variants, and the accessory item row that
 * uses it for purchase and currency conversion. ExtraInfo pairs an item ID with a float value for
 * the accessory's attribute list. All are plain field containers with no logic.
 */
using UnityEngine;
using System;
using Gravity.ExcelSerializer;
using System.Collections.Generic;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class Payment
    {
        public CurrencyType Currency;

        public int Price;
    }

    public class FloatPayment
    {
        public CurrencyType Currency;
        public float Price;
    }

    public class AccessoryItemData : IItemData
    {
        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("资源名")]
        public string AssetName;

        [DisplayName("女性资源名")]
        public string FemaleAsset;

        [DisplayName("所属角色ID")]
        public string OwnerItemID;

        [DisplayName("不可佩戴角色ID")]
        public List<string> IgnoreItemID;

        [DisplayName("挂件名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("背包描述")]
        public string BagDescription;

        [DisplayName("阶级")]
        public WeaponSlot Grade;

        [DisplayName("战斗力")]
        public int FightingCapacity;

        /// <summary>
        /// Per its column label, leaving this empty means the accessory is not bought directly but
        /// obtained by draws.
        /// </summary>
        [DisplayName("购买方式(不填表示抽奖)")]
        public Payment Payment;

        [DisplayName("换算货币")]
        public Payment ConvertCurrencyData;

        [DisplayName("属性列表")]
        public List<ExtraInfo> ExtraList;

        [DisplayName("出售价格")]
        public int SellPrice;

        /// <summary>
        /// Internal and without a DisplayName label, unlike the fields around it.
        /// </summary>
        internal AccessoryType Type;

        public ItemType ItemType { get; set; }
        public string ItemID { get; set; }
    }

    public class ExtraInfo
    {
        public string ItemID;
        public float ExtraValue;
    }
}
