/*
 * Holds configuration records for items, upgrades, skills, missions and rewards, and two weighted
 * random draw tables. Most classes are field-only records, with DisplayName labels from
 * Gravity.ExcelSerializer attached to their columns. ItemReferenceData is an immutable key that
 * pairs an ItemType with an ItemID and compares by value, and Reward converts to and from it.
 * QuestionGachabox and TimeGachabox write running weight totals into their entries when
 * constructed, and DrawItem then maps a caller-supplied roll to the first entry whose running
 * total exceeds it. Several classes expose internal properties that pick one of their two platform
 * price or payment fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo{

	/// <summary>
	/// Meets IItemData through settable auto-properties, so ItemType and ItemID can be assigned
	/// after construction. ItemReferenceData, by contrast, fixes both values in its constructor.
	/// </summary>
	public class HeartItemData: IItemData
	{
		/// <summary>
		/// Unlike the other fields of this class, Amount carries no DisplayName label.
		/// </summary>
		public int Amount;
        [DisplayName("额外赠送")]
        public string Extra;

        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("物品名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;
        
        #region IItemData implementation

        public ItemType ItemType { get; set; }

        public string ItemID { get; set; }

        #endregion
    }

    /// <summary>
    /// HintTextItemData, SceneLoadTipsItemData and PlayerAvaterItemData each wrap a single string
    /// and have no behaviour.
    /// </summary>
    public class HintTextItemData
    {
        public  string ItemText;
    }

    public class SceneLoadTipsItemData
    {
        public string tipsText;
    }

    public class PlayerAvaterItemData
    {
        public string iconName;
    }

    #region Item Type 

    /// <summary>
    /// A value key for an item. Two instances with the same ItemType and ItemID are equal under
    /// Equals, == and !=, and they produce the same hash. That lets a freshly built instance, such
    /// as one from Reward.GetItemRef, find an existing dictionary entry.
    /// </summary>
    public class ItemReferenceData : IItemData, IEquatable<ItemReferenceData>
    {
        private ItemType itemType;

        private string itemID;

        /// <summary>
        /// itemID must not be null. Equals and GetHashCode both call methods on it, so a null ID
        /// throws NullReferenceException as soon as the instance is compared or hashed.
        /// </summary>
        public ItemReferenceData(ItemType itemType, string itemID)
        {
            this.itemType = itemType;
            this.itemID = itemID;
        }


        #region IItemData implementation

        public ItemType ItemType
        {
            get { return itemType; }
        }

        public string ItemID
        {
            get { return itemID; }
        }

        #endregion

        #region IEquatable implementation

        /// <summary>
        /// The ID check uses string.Equals, which is ordinal and case-sensitive, so "sword01" and
        /// "Sword01" are different references.
        /// </summary>
        public bool Equals(ItemReferenceData other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.itemType.Equals(other.itemType) && this.itemID.Equals(other.itemID))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The 'as' cast lets any object that is not an ItemReferenceData, such as a Reward with
        /// the same type and ID, compare unequal instead of throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ItemReferenceData data = obj as ItemReferenceData;
            if (data == null)
            {
                return false;
            }

            return this.Equals(data);
        }

        /// <summary>
        /// XOR keeps the hash consistent with Equals, because equal type and ID give equal
        /// component hashes. Unequal references may still collide, so hashed collections fall back
        /// to Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (itemType.GetHashCode() ^ itemID.GetHashCode());
        }

        /// <summary>
        /// The casts to object stop the null checks from calling this operator again, which would
        /// recurse. With a null side, object.Equals returns true only when both are null. For
        /// example, null == null is true and x == null is false.
        /// </summary>
        public static bool operator ==(ItemReferenceData lhs, ItemReferenceData rhs)
        {
            if ((object)lhs == null || (object)rhs == null)
            {
                return object.Equals(lhs, rhs);
            }

            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Mirrors operator == exactly, so x != y is always the negation of x == y, including the
        /// null cases.
        /// </summary>
        public static bool operator !=(ItemReferenceData lhs, ItemReferenceData rhs)
        {
            if ((object)lhs == null || (object)rhs == null)
            {
                return !object.Equals(lhs, rhs);
            }

            return !lhs.Equals(rhs);
        }

        /// <summary>
        /// For a type value T and ID "abc", this yields "[ItemReferenceData: ItemType=T,
        /// ItemID=abc]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[ItemReferenceData: ItemType={0}, ItemID={1}]", itemType, itemID);
        }

        #endregion
    }

    /// <summary>
    /// A purchasable bundle whose contents are listed in Data as Reward entries. The category, VIP
    /// and ability fields carry settings alongside that list.
    /// </summary>
    public class PackageItemData : IItemData
    {
		[DisplayName("分类")]
		public PackageCategoryFlag ItemCategory;

        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("物品名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("是否可重复购买")]
        public bool IsRepeatBuy;

        [DisplayName("是否拥有VIP特权")]
        public bool EnableVIPConfig;

        [DisplayName("额外能力类型")]
        public ModifyDataType AbilityType;

        [DisplayName("能力提升值")]
        public float Addtion;

        [DisplayName("奖励显示起始索引")]
        public int DataStartIndex;

        [DisplayName("额外赠送索引数组")]
        public List<int> GiveFlagIndexs;

        public List<Reward> Data;
       
        #region IItemData implementation

        public ItemType ItemType { get; set; }

        public string ItemID { get; set; }

        #endregion
    }

    #endregion

    #region Weapon

    /// <summary>
    /// Pairs an item reference with an integer price. PetItemData uses it for its fragment-based
    /// purchase option.
    /// </summary>
    public class Exchange
    {
        public ItemType ItemType;
        public string ItemID;
        public int Prices;
    }


    /// <summary>
    /// Offers two purchase routes: Payments holds one or more regular payment options, and
    /// FragmentPayment holds an Exchange. ConvertFragmentID and ConvertFragmentAmount name a
    /// fragment item and a count.
    /// </summary>
    public class PetItemData : IItemData
    {
        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("资源名")]
        public string AssetName;

        [DisplayName("名字资源")]
        public string Name;

        [DisplayName("名字")]
        public string NameDesc;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("背包描述")]
        public string BagDescription;

        [DisplayName("阶级")]
        public WeaponSlot Grade;

        public FactionItemData FactionItem;

        [DisplayName("购买方式")]
        public List<Payment> Payments;

        [DisplayName("碎片购买")]
        public Exchange FragmentPayment;

        [DisplayName("换算碎片ID")]
        public string ConvertFragmentID;

        [DisplayName("碎片数量")]
        public int ConvertFragmentAmount;

        [DisplayName("宠物技能ID")]
        public string SkillID;

        #region IItemData implementation
        public ItemType ItemType
        {
            get;
            set;
        }

        #endregion
        #region IItemData implementation

        public string ItemID { get; set; }

        #endregion
    }

    /// <summary>
    /// Per-level growth is stored in ListDataColumn fields, with separate maximum values kept next
    /// to them. The two Payment fields hold the one-step full upgrade cost per platform.
    /// </summary>
    public class PetItemUpgradeData
    {
        [DisplayName("最大等级")]
        public int MaxLevel;

        //宠物累计经验部分
        [DisplayName("累计经验值")]
        public int MaxExp;

        [DisplayName("升级所需经验值")]
        public ListDataColumn<int> ExpColumn;

        [DisplayName("分数加成")]
        public ListDataColumn<float> ScoreScaleColumn;

        [DisplayName("金币加成")]
        public ListDataColumn<float> CoinScaleColumn;

        [DisplayName("最大战力值")]
        public int MaxFightingCapacity;

        [DisplayName("战斗力成长值")]
        public ListDataColumn<int> FightingCapacity;

        //终极升级花费部分
        [DisplayName("通用一键满级花费")]
        public Payment GeneralFinalUpgradePayment;

        [DisplayName("IOS终极进阶花费")]
        public Payment IOSFinalEvolvePayment;

        public string ItemID { get; set; }

        /// <summary>
        /// Resolves to IOSFinalEvolvePayment, and GeneralFinalUpgradePayment is not consulted.
        /// Changing the field returned here changes the cost every internal reader of this property
        /// sees.
        /// </summary>
        internal Payment FinalUpgradePayment {
            get{ return IOSFinalEvolvePayment;}
        }
    }

    public class UpgradeProductData
    {
        public int ItemRefID;

        [DisplayName("ItemID")]
        public string ItemID;

        [DisplayName("一键满级ProductID")]
        public string FinalUpgradeProductID;
    }

    /// <summary>
    /// Star upgrades take a currency cost (CurrencyColumn with CostColumn) and a fragment cost
    /// (FragmentID with FragmentCostColumn) as separate columns.
    /// </summary>
    public class PetItemStarUpgradeData
    {
        [DisplayName("最大星级")]
        public int MaxStarLevel;

        [DisplayName("升星消耗货币类型")]
        public DataColumn<CurrencyType> CurrencyColumn;

        [DisplayName("升星消耗货币数量")]
        public ListDataColumn<int> CostColumn;

        [DisplayName("碎片ID")]
        public string FragmentID;

        [DisplayName("碎片数量")]
        public ListDataColumn<int> FragmentCostColumn;

        public string ItemID { get; set; }
    }
    #endregion

    #region PickUpItem

    public class PickUpItemData : IItemData
    {
        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("物品名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("背包描述")]
        public string BagDescription;

        [DisplayName("道具能力类型")]
        public string AbilityType;
        #region IItemData implementation

        public ItemType ItemType { get; set; }

        public string ItemID { get; set; }

        #endregion
    }

    /// <summary>
    /// ValueColumn and CostColumn are parallel per-level columns, and FragmentID names the item
    /// spent on upgrades.
    /// </summary>
    public class PickUpItemUpgradeData
    {
        [DisplayName("最大等级")]
        public int MaxLevel;

        [DisplayName("道具提升值")]
        public ListDataColumn<float> ValueColumn;

        [DisplayName("碎片ID")]
        public string FragmentID;

        [DisplayName("升级成本")]
        public ListDataColumn<int> CostColumn;

        public string ItemID { get; set; }
    }
    #endregion


    #region Level --Player


    /// <summary>
    /// One row per player level, holding the experience requirement, the score and coin
    /// multipliers, and the rewards granted at that level.
    /// </summary>
    public class PlayerLevelData
    {
        [DisplayName("等级")]
        public int Level;

        [DisplayName("升级所需经验值")]
        public int Experience;

        [DisplayName("分数加成")]
        public float ScoreScale;

        [DisplayName("金币加成")]
        public float CoinScale;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }

    #endregion

    #region PowerUp

    /// <summary>
    /// AbilityType is free text rather than an enum, so values are matched as strings wherever they
    /// are consumed.
    /// </summary>
    public class PowerUpItemData : IItemData
    {
        [DisplayName("图标名")]
        public string IconName;

        public PowerUpItemCategory Category;

        [DisplayName("物品名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("背包描述")]
        public string BagDescription;

        [DisplayName("出售价格")]
        public int SellPrice;//出售价格

        [DisplayName("道具能力类型")]
        public string AbilityType; //道具能力类型

        [DisplayName("开局或者结束使用")]
        public EffectOpportunity effectOpportunity; //开局或者结束使用

        [DisplayName("手动或者自动使用")]
        public UseMode useMode; //手动或者自动使用

        [DisplayName("死亡后是否取消")]
        public bool isDeadRemove;//死亡后是否取消

        /// <summary>
        /// Despite its name, value is the duration setting, as the existing inline note states.
        /// </summary>
        [DisplayName("持续时间")]
        public float value;//持续时间

        [DisplayName("获取方式")]
        public List<string> Ways;

        #region IItemData implementation

        public ItemType ItemType { get; set; }

        public string ItemID { get; set; }

        #endregion
    }
    #endregion

    #region Question

    /// <summary>
    /// One quiz entry: a question, the correct Answer flag, the candidate answers and the rewards
    /// for answering. Weight sets how likely this entry is to be drawn by QuestionGachabox.
    /// </summary>
    public class QuestionItemData
    {
        public string ItemID;

        public int Weight;

        public Payment GetAllPayment;

        public string QuestionDescription;

        public Answer RightAnswer;

        public List<QuestionItemData.AnswerItemData> AnswerItems;

        public List<Reward> RewardItems;

        /// <summary>
        /// Running weight total written by the QuestionGachabox constructor. It stays 0 until an
        /// entry is placed in a gachabox. If the same entry object is put in two gachaboxes, the
        /// later one overwrites the value.
        /// </summary>
        internal int TotalWeight;

        #region Internal class(s)
        public class AnswerItemData
        {
            public Answer ItemFlag;

            public string Text;

            internal Answer SortFlag; //处理完后决定位置的标记
        }
        #endregion
    }

    /// <summary>
    /// A weighted random picker over quiz entries. The caller generates the random number and
    /// passes it to DrawItem.
    /// </summary>
    public class QuestionGachabox
    {
        private List<QuestionItemData> entryList;
        private int totalWeight;

        /// <summary>
        /// The list is kept by reference and each entry's TotalWeight is written in list order.
        /// With weights 5, 3 and 2, the entries get 5, 8 and 10, and totalWeight is 10. Entries
        /// added to the list afterwards have no running total, and a null list throws on the
        /// foreach.
        /// </summary>
        public QuestionGachabox(List<QuestionItemData> list)
        {
            this.entryList = list;

            totalWeight = 0;
            foreach (var entry in entryList)
            {
                totalWeight += entry.Weight;
                entry.TotalWeight = totalWeight;
            }
        }

        public List<QuestionItemData> EntryList {
            get { return entryList; }}

        public int TotalWeight { 
            get { return totalWeight; } }

        /// <summary>
        /// Expects frequency in 0..TotalWeight-1 and scans the entries in order. With running
        /// totals 5, 8 and 10, rolls 0-4 give the first entry, 5-7 the second and 8-9 the third. A
        /// roll of 10 or more returns null, and a negative roll returns the first entry. An entry
        /// with weight 0 shares its running total with the entry before it, so it can never be
        /// drawn.
        /// </summary>
        public QuestionItemData DrawItem(int frequency)
        {
            foreach (var entry in entryList)
            {
                if (frequency < entry.TotalWeight)
                {
                    return entry;
                }
            }

            return null;
        }
    }
    #endregion


    #region ReviveItem
    /// <summary>
    /// Unlike most records here, ItemID is an int, not a string.
    /// </summary>
    public class ReviveItemData
    {
        public int ItemID;

        [DisplayName("通用消耗货币")]
        public Payment GeneralItemPayment;

        [DisplayName("IOS消耗货币")]
        public Payment IOSItemPayment;

        public string ProductID;

        /// <summary>
        /// Resolves to GeneralItemPayment, and IOSItemPayment is not read through this property.
        /// </summary>
        internal Payment ItemPayment {
            get{ return GeneralItemPayment;}
        }
    }
    #endregion

    /// <summary>
    /// A granted item and its quantity. Reward lists in packages, levels, missions and daily
    /// rewards use it.
    /// </summary>
    public class Reward
    {
        public ItemType ItemType;
        public string ItemID;
        public int Amount;

        /// <summary>
        /// Leaves ItemID null and Amount 0, so GetItemRef on such an instance builds a reference
        /// that throws when compared or hashed.
        /// </summary>
        public Reward()
        {
        }

        public Reward(ItemType itemType, string itemID, int amount)
        {
            ItemType = itemType;
            ItemID = itemID;
            Amount = amount;
        }

        /// <summary>
        /// Copies the type and ID out of itemRef, so a later change to this Reward does not affect
        /// the reference. A null itemRef throws NullReferenceException.
        /// </summary>
        public Reward(ItemReferenceData itemRef, int amount)
        {
            ItemType = itemRef.ItemType;
            ItemID = itemRef.ItemID;
            Amount = amount;
        }

        /// <summary>
        /// Builds a new instance on every call. Compare the result with == or Equals, which check
        /// by value, never by reference identity.
        /// </summary>
        public ItemReferenceData GetItemRef()
        {
            return new ItemReferenceData(ItemType, ItemID);
        }
    }

    #region Shop
    /// <summary>
    /// Holds a general price and an iOS price as decimals. The internal properties below expose one
    /// of them to other code in the assembly.
    /// </summary>
    public class ShopItemData
    {
        [DisplayName("商品分类")]
        public ShopCategory Category;

        [DisplayName("类型")]
        public ShopType Type;

        [DisplayName("货币类型")]
        public CurrencyType Currency;

        [DisplayName("通用售价")]
        public decimal GeneralPrice;

        [DisplayName("IOS售价")]
        public decimal IosPrice;

        [DisplayName("物品引用")]
        public ItemReferenceData ItemRef;

        public string ProductID;

        /// <summary>
        /// Resolves to GeneralPrice, and IosPrice is not read through this property.
        /// </summary>
        internal decimal Price {
            get{ return GeneralPrice;}
        }

        /// <summary>
        /// The explicit decimal-to-int cast truncates toward zero, so 9.99 becomes 9 and -1.5
        /// becomes -1. A price beyond the int range throws OverflowException.
        /// </summary>
        internal int IntPrice {
            get{ return (int)Price;}
        }
    }
    #endregion


    #region Skill
    /// <summary>
    /// Skill growth uses ListDataColumn values alongside a MAX value, the same pattern as the
    /// upgrade records. ActiveSkillUnlockLevel sets the level at which the skill becomes available.
    /// </summary>
    public class ActiveSkillItemData
    {
        [DisplayName("主动技能类型")]
        public SkillType ActiveSkillType;

        [DisplayName("初始点")]
        public int InitUIPointCount;

        [DisplayName("主动技能值(MAX)")]
        public float SkillMaxValue;

        [DisplayName("主动技能解锁等级")]
        public int ActiveSkillUnlockLevel;

        [DisplayName("升级技能成长值")]
        public ListDataColumn<float> StarUpValueColumn;

        [DisplayName("附加属性(MAX)")]
        public float ExtraMaxValue;

        [DisplayName("技能附加属性成长")]
        public ListDataColumn<float> ExtraValueColumn;

        public string ItemID { get; set; }
    }

    /// <summary>
    /// Growth uses FloatDataColumn, not ListDataColumn. GrowthFormatDescription is a text template,
    /// and its values are filled in wherever the text is shown.
    /// </summary>
    public class PassivitySkillItemData
    {
        [DisplayName("类型")]
        public ModifyDataType SuitSkillType;

        [DisplayName("激活描述")]
        public string ActivateDescription;

        [DisplayName("成长格式化描述")]
        public string GrowthFormatDescription;

        [DisplayName("激活初始值")]
        public float OriginalValue;

        [DisplayName("技能成长值")]
        public FloatDataColumn GrowthValueColumn;

        public string ItemID { get; set; }
    }

    public class ActiveSkillInfoItemData
    {
        public SkillType SkillType;

        [DisplayName("辅助属性值")]
        public float ExtraValue;

        [DisplayName("技能名字")]
        public string SkillDescName;

        [DisplayName("技能格式化描述")]
        public string SkillDescInfo;

        [DisplayName("技能IconName")]
        public string SkillIconName;

        [DisplayName("基础描述")]
        public string BasicDesc;
    }

    /// <summary>
    /// CoolDownColumn and MaxCoolDown share a label that also covers the revive health value.
    /// IsReviveSkill sets which meaning applies.
    /// </summary>
    public class PetSkillData
    {
        public string SkillID;

        [DisplayName("技能名字")]
        public string SkillDescName;

        [DisplayName("技能格式化描述")]
        public string SkillDescInfo;

        [DisplayName("技能IconName")]
        public string SkillIconName;

        [DisplayName("冷却时间成长/复活血量(Max)")]
        public float MaxCoolDown;

        [DisplayName("冷却时间成长/复活血量")]
        public ListDataColumn<float> CoolDownColumn;

        [DisplayName("技能数值(Max)")]
        public float MaxPara;

        [DisplayName("技能数值")]
        public ListDataColumn<float> SkillParaColumn;

        [DisplayName("产生道具名称")]
        public List<string> EffectNames;

        [DisplayName("是否使用龙印效果")]
        public bool IsApplyDragonRunes;

        [DisplayName("是否为复活技能")]
        public bool IsReviveSkill;

        [DisplayName("属性TitleA")]
        public string TitleA;

        [DisplayName("属性TitleB")]
        public string TitleB;

        [DisplayName("冷却时间格式化")]
        public string SkillCoolDownFormat;  //冷却时间格式化说明

        [DisplayName("技能数值格式化")]
        public string SkillParaFormat;  //技能点效果格式化说明
    }

    /// <summary>
    /// Parallels ActiveSkillInfoItemData but is keyed by ModifyDataType, and adds ValueFormat for
    /// rendering the skill value.
    /// </summary>
    public class AbilitySkillInfoItemData
    {
        public ModifyDataType SkillType;

        [DisplayName("辅助属性值")]
        public float ExtraValue;

        [DisplayName("技能名字")]
        public string SkillDescName;

        [DisplayName("技能值格式化")]
        public string ValueFormat;

        [DisplayName("技能格式化描述")]
        public string SkillDescInfo;

        [DisplayName("技能IconName")]
        public string SkillIconName;

        [DisplayName("基础描述")]
        public string BasicDesc;
    }
    #endregion


    #region Special
    public class SpecialItemData : IItemData
    {
        public Category ItemCategory;
        /// <summary>
        /// TimeGachabox is the first member and therefore the enum's default. An ItemCategory left
        /// unset reads as TimeGachabox, not Other.
        /// </summary>
        public enum Category
        {
            TimeGachabox,
            DoubleDailyReward,
            GoldOnSaleDiscount,
            HeartOnSaleDiscount,
            Other
        }

        public string IconName;

        [DisplayName("名字")]
        public string Name;

        [DisplayName("背包描述")]
        public string BagDescription;

        [DisplayName("描述")]
        public string Description;

        /// <summary>
        /// Carries both an int and a float slot, and each category decides which of the two it
        /// reads.
        /// </summary>
        [DisplayName("附加信息")]
        public ExtraValue ExtraInfo;

        #region IItemData implementation

        public ItemType ItemType { get; set; }

        public string ItemID { get; set; }

        #endregion
    }

    public class ExtraValue
    {
        public int IntValue;
        public float FloatValue;
    }

    /// <summary>
    /// Settings for one timed gachabox type. normalRandom and specialRandom are counts for the
    /// normal and special pools of TimeGachabox.
    /// </summary>
    public class TimeGachaboxConfig
    {
        [DisplayName("类型")]
        public TimeGachaboxType type;

        [DisplayName("是否启用倒计时")]
        public bool isCountDown;

        [DisplayName("开启时间")]
        public TimeSpan countDown;

        [DisplayName("开启单位时间(分钟)花费")]
        public FloatPayment unitPayment;

        [DisplayName("直接开启花费")]
        public Payment payment;

        [DisplayName("普通产出数量")]
        public int normalRandom;

        [DisplayName("特殊产出数量")]
        public int specialRandom;
    }

    public class TimeGachaboxEntry
    {
        [DisplayName("抽奖权重")]
        public int Weight;

        [DisplayName("奖励物品类型")]
        public ItemType ItemType;

        [DisplayName("奖励物品ID")]
        public string ItemID;

        [DisplayName("奖励物品数量")]
        public int Amount;

        /// <summary>
        /// Running weight total written by the TimeGachabox constructor. An entry object placed in
        /// both the normal and special lists keeps the special list's total, because that loop runs
        /// second.
        /// </summary>
        internal int TotalWeight;
    }

    /// <summary>
    /// Holds two separate weighted pools, normal and special, each with its own running totals and
    /// sum. Rolls must be made against the total that matches the pool being drawn from.
    /// </summary>
    public class TimeGachabox
    {
        private List<TimeGachaboxEntry> entryList;
        private int totalWeight;
        private TimeGachaboxConfig config;
        private List<TimeGachaboxEntry> specialEntryList;
        private int specialTotalWeight;

        /// <summary>
        /// The two running sums are independent. Normal weights 4 and 6 give totals 4 and 10, while
        /// special weights 1 and 1 give 1 and 2. A null list or specialList throws on its foreach,
        /// and a null config is stored without a check.
        /// </summary>
        public TimeGachabox(List<TimeGachaboxEntry> list, List<TimeGachaboxEntry> specialList, TimeGachaboxConfig config)
        {
            this.entryList = list;
            this.config = config;
            this.specialEntryList = specialList;

            totalWeight = 0;
            foreach (var entry in entryList)
            {
                totalWeight += entry.Weight;
                entry.TotalWeight = totalWeight;
            }

            specialTotalWeight = 0;
            foreach (var entry in specialEntryList)
            {
                specialTotalWeight += entry.Weight;
                entry.TotalWeight = specialTotalWeight;
            }
        }

        public List<TimeGachaboxEntry> EntryList { 
            get { return entryList; }}

        public TimeGachaboxConfig Config {get { return config; }}

        public int TotalWeight { 
            get { return totalWeight; } }

        public List<TimeGachaboxEntry> SpecialEntryList {
            get { return specialEntryList; } }

        public int SpecialTotalWeight { 
            get { return specialTotalWeight; } }

        /// <summary>
        /// For a valid result, frequency should come from 0..SpecialTotalWeight-1 when isSpecial is
        /// true, and from 0..TotalWeight-1 otherwise. A roll scaled to the wrong pool can return
        /// null or favour the early entries.
        /// </summary>
        public TimeGachaboxEntry DrawItem(int frequency,  bool isSpecial)
        {
            if(isSpecial)
            {
                return DrawSpecialItem(frequency);
            }
            else
            {
                return DrawNormalItem(frequency);
            }
        }

        /// <summary>
        /// This is the same first-running-total-above-the-roll scan as QuestionGachabox.DrawItem.
        /// With totals 4 and 10, rolls 0-3 pick the first entry and 4-9 the second, and 10 or more
        /// returns null.
        /// </summary>
        private TimeGachaboxEntry DrawNormalItem(int frequency)
        {
            foreach (var entry in entryList)
            {
                if (frequency < entry.TotalWeight)
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans only the special list, so with special totals 1 and 2, roll 0 picks the first
        /// entry, roll 1 the second, and any roll of 2 or more returns null.
        /// </summary>
        private TimeGachaboxEntry DrawSpecialItem(int frequency)
        {
            foreach (var entry in specialEntryList)
            {
                if (frequency < entry.TotalWeight)
                {
                    return entry;
                }
            }

            return null;
        }
    }
    #endregion

    #region Tutorial
    public class TutorialItemData
    {
        public string hintDesc;
    }

    public class LevelTutorialData
    {
        public int index;
        public string hintDesc;
    }

    /// <summary>
    /// Tutorial missions start from InitialValue instead of zero and finish at TargetValue for the
    /// given KPI type.
    /// </summary>
    public class TutorialMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;

        [DisplayName("任务初始值")]
        public int InitialValue;
    }

    #endregion


    #region Weapon
    /// <summary>
    /// Payments may list several purchase routes. Grade and CharacterItem tie the weapon to a slot
    /// and a character.
    /// </summary>
    public class WeaponItemData : IItemData
    {
        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("武器名")]
        public string Name;

        [DisplayName("专属角色")]
        public CharacterEnum CharacterItem;

        [DisplayName("专属角色Icon")]
        public string RoleIconName;

        [DisplayName("进阶解锁等级")]
        public int UnlockEvoleLevel;

        [DisplayName("是否双手持有")]
        public bool IsDoubleHand;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("背包描述")]
        public string BagDescription;

        [DisplayName("初始等级")]
        public int InitLevel;

        [DisplayName("初始进化等级")]
        public int InitStarLevel;

        [DisplayName("阶级")]
        public WeaponSlot Grade;

        [DisplayName("购买方式")]
        public List<Payment> Payments;

        #region IItemData implementation

        public ItemType ItemType{ get; set; }

        public string ItemID{ get; set; }

        #endregion
    }

    /// <summary>
    /// Upgrade stats follow the same pattern as the other upgrade records, with a max value plus a
    /// growth column. CurrencyColumn is an ObjectListDataColumn of full Payment objects, so each
    /// level can name its own currency.
    /// </summary>
    public class WeaponItemUpgradeData
    {
        [DisplayName("最大等级")]
        public int MaxLevel;

        [DisplayName("最大攻击力")]
        public int MaxAttack;

        [DisplayName("攻击力成长值")]
        public ListDataColumn<float> Attack;

        [DisplayName("最大战力值")]
        public int MaxFightingCapacity;

        [DisplayName("战斗力成长值")]
        public ListDataColumn<int> FightingCapacity;

        [DisplayName("最大攻击速度值")]
        public int MaxAttackSpeed;

        [DisplayName("攻击速度成长值")]
        public ListDataColumn<float> AttackSpeed;

        //升级消耗部分
        [DisplayName("升级消耗类型")]
        public ObjectListDataColumn<Payment> CurrencyColumn;

        [DisplayName("通用一键满级花费")]
        public Payment GeneralFinalUpgradePayment;

        [DisplayName("IOS一键满级花费")]
        public Payment IOSFinalUpgradePayment;

        public string ItemID { get; set; }

        /// <summary>
        /// Resolves to IOSFinalUpgradePayment, and GeneralFinalUpgradePayment is not read through
        /// this property.
        /// </summary>
        internal Payment FinalUpgradePayment {
            get{ return IOSFinalUpgradePayment;}
        }
    }

    public class WeaponEvolveUpgradeData
    {
        [DisplayName("最大进阶等级")]
        public int MaxStarLevel;

        //升级消耗部分
        [DisplayName("通用终极进阶花费")]
        public Payment GeneralFinalEvolvePayment;

        [DisplayName("IOS终极进阶花费")]
        public Payment IOSFinalEvolvePayment;

        //进阶过程数值部分
        [DisplayName("攻击方式ID")]
        public List<string> AttackIDs;

        [DisplayName("武器进阶资源")]
        public List<string> AssetData;

        [DisplayName("最大攻击力")]
        public int MaxAttack;

        [DisplayName("攻击力成长值")]
        public ListDataColumn<float> Attack;

        [DisplayName("最大战力值")]
        public int MaxFightingCapacity;

        [DisplayName("战斗力成长值")]
        public ListDataColumn<int> FightingCapacity;


        //进阶消耗部分
        [DisplayName("进阶消耗货币")]
        public List<Payment> CostColumn;

        /// <summary>
        /// Each WeaponEvolveCosts entry holds a list of fragments, so a single evolve step can
        /// require several fragment kinds at once.
        /// </summary>
        [DisplayName("进阶碎片消耗")]
        public List<WeaponEvolveCosts> CostFramentColumn;

        public string ItemID { get; set; }

        /// <summary>
        /// Resolves to IOSFinalEvolvePayment, and GeneralFinalEvolvePayment is not read through
        /// this property.
        /// </summary>
        internal Payment FinalEvolvePayment 
        {
            get{ return IOSFinalEvolvePayment;}
        }
    }

    public class WeaponEvolveCosts
    {
        public List<WeaponFragment> Costs;

    }

    /// <summary>
    /// Price here is a fragment count, paired with the fragment's ItemID.
    /// </summary>
    public class WeaponFragment
    {
        public string ItemID;
        public int Price;
    }


    /// <summary>
    /// Links a weapon's ItemID to store product identifiers for final evolve and full upgrade.
    /// ItemRefID is an int with no DisplayName label.
    /// </summary>
    public class WeaponProductData
    {
        public int  ItemRefID;

        [DisplayName("武器ItemID")]
        public string ItemID;

        [DisplayName("终极进化ProductID")]
        public string FinalEvolveProductID;

        [DisplayName("一键满级ProductID")]
        public string FinalUpgradeProductID;
    }
    #endregion


    #region ActivityMission
    /// <summary>
    /// ActivityMissionData and AchievementActivityMissionData have identical fields: an ID, a KPI
    /// type, a target and rewards.
    /// </summary>
    public class ActivityMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
    #endregion

    #region Achevement
    public class AchievementActivityMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
    #endregion

    #region DailyMission
    /// <summary>
    /// Besides rewards, each daily mission adds ActivityScore when completed. GotoWayItemID has no
    /// DisplayName label.
    /// </summary>
    public class DailyMissionData
    {
        [DisplayName("任务ID")]
        public int MissionID;

        [DisplayName("每日任务类型")]
        public DailyMissionType MissionType;

        [DisplayName("任务描述")]
        public string Description;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;

        [DisplayName("活跃度积分")]
        public int ActivityScore;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;


        public string GotoWayItemID;

    }
    #endregion


    #region DailyReward
    /// <summary>
    /// DoubleRewards and MinVipLevel together set when the reward list is doubled for VIP players.
    /// Day and Title have no DisplayName labels.
    /// </summary>
    public class DailyRewardData
    {
        [DisplayName("类型")]
        public DailyRewardType type;

        public int Day;

        public string Title;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("VIP双倍奖励")]
        public bool DoubleRewards;

        [DisplayName("VIP等级要求")]
        public int MinVipLevel;

        [DisplayName("奖励列表")]
        public List<Reward> Rewards;
    }
    #endregion
}
