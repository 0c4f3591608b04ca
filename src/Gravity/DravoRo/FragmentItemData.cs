/*
 * Fragment item rows and the rows describing where fragments can be collected. A fragment carries
 * its grade and display text, a sell price, an exchange rate into another fragment, experience it
 * provides at a price, and a list of way strings. A CollectWayItemData names a panel and page to
 * open plus a level chapter and level ID. None of these types holds logic.
 */
using UnityEngine;
using System;
using Gravity.ExcelSerializer;
using System.Collections.Generic;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class ExchangeRate
    {
        public string FragmentID;
        public float Rate;
    }

    public class ExpProvideData
    {
        public int Exp;
        public int Price;
    }

    public class CollectWayItemData
    {
        public string ItemID;

        [DisplayName("名称")]
        public string Title;

        [DisplayName("描述")]
        public string Description;

        public string PanelName;

        public OpenPageType PageName;

        [DisplayName("推图章节")]
        public int LevelChapter;

        [DisplayName("推图关卡ID")]
        public int LevelID;
    }

    public class FragmentItemData : IItemData
    {
        [DisplayName("碎片类型")]
        public FragmentType Type;

        [DisplayName("碎片阶级")]
        public WeaponSlot Grade;

        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("图标背景名")]
        public string IconBGName;

        [DisplayName("碎片名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("背包描述")]
        public string BagDesc;

        [DisplayName("出售单价")]
        public int SellPrice;

        /// <summary>
        /// FragmentID names the fragment converted into and Rate the float ratio. How the ratio is
        /// applied is not decided by these types.
        /// </summary>
        [DisplayName("碎片汇率")]
        public ExchangeRate FragmentExchangeRate;

        /// <summary>
        /// Pairs an experience amount with an int price.
        /// </summary>
        [DisplayName("提供经验值")]
        public ExpProvideData ExpProvideData;

        public List<string> Ways;

        public ItemType ItemType { get; set; }
        public string ItemID { get; set; }
    }
}
