/*
 * Defines character data rows and a weighted phrase picker. The rows cover item, upgrade, attack
 * and phrase records. CharacterPhraseItem takes a list of phrase rows and writes a running weight
 * sum into each row when it is constructed. DrawItem then walks that list and returns the first
 * row whose running sum exceeds a number the caller supplies. The caller must draw that number
 * from [0, TotalWeight) itself. The other classes are plain fields.
 */
using UnityEngine;
using Gravity.ExcelSerializer;
using System.Collections.Generic;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class FactionItemData
    {
        public string IconName;

        public string Name;
    }

    /// <summary>
    /// 角色物品数据
    /// </summary>
    public class CharacterItemData : IItemData
    {
        public CharacterEnum Character;

        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("是否为女性角色")]
        public bool IsFemale;

        public string DefaultWeaponID;

        [DisplayName("默认时装ID")]
        public string DefaultFashionID;

        [DisplayName("头部默认资源名")]
        public string HeadAssetName;

        [DisplayName("脚部默认资源名")]
        public string ShoesAssetName;

        [DisplayName("角色名")]
        public string Name;

        [DisplayName("口头禅")]
        public string Phrase;

        [DisplayName("描述")]
        public string Description;

        [DisplayName("背包描述")]
        public string BagDescription;

        [DisplayName("初始等级")]
        public int InitLevel;

        [DisplayName("阶级")]
        public WeaponSlot Grade;

        [DisplayName("购买方式")]
        public List<Payment> Payments;

        [DisplayName("技能ID")]
        public string SkillID;

        [DisplayName("攻击方式")]
        public string AttackID;

        [DisplayName("被动技能ID")]
        public ModifyDataType PassivityID;

        [DisplayName("被动技能值")]
        public float PassivityValue;

        public ItemType ItemType { get; set; }
        public string ItemID { get; set; }
    }

    public class CharacterItemUpgradeData
    {
        public string ItemID { get; set; }
        
        [DisplayName("最大等级")]
        public int MaxLevel;

        [DisplayName("最大血量")]
        public int MaxHP;

        [DisplayName("血量成长值")]
        public ListDataColumn<int> HP;

        [DisplayName("最大道具成长值")]
        public float MaxPowerUpDuration;

        [DisplayName("道具属性ID")]
        public string AbilityID;

        [DisplayName("道具成长值")]
        public ListDataColumn<float> PowerUpDuration;

        [DisplayName("最大战力值")]
        public int MaxFightingCapacity;

        [DisplayName("战斗力成长值")]
        public ListDataColumn<int> FightingCapacity;

        [DisplayName("升级花费")]
        public ObjectListDataColumn<Payment> Payments;

        [DisplayName("通用一键满级花费")]
        public Payment GeneralFinalUpgradePayment;

        [DisplayName("IOS终极进阶花费")]
        public Payment IOSFinalEvolvePayment;

        /// <summary>
        /// Internal callers get the iOS evolve payment here. GeneralFinalUpgradePayment is not read
        /// by this property.
        /// </summary>
        internal Payment FinalUpgradePayment => IOSFinalEvolvePayment;
    }

    public class AttackData
    {
        public string Title;
        public string Description;
        public string IconName;
    }

    public class CharacterPhraseItemData
    {
        public string ItemID;
        public int Weight;
        public string Phrase;
        public CharacterEnum CharacterType;

        /// <summary>
        /// Running sum of Weight up to and including this row, written by the CharacterPhraseItem
        /// constructor. A row shared by two pickers keeps whichever sum was written last.
        /// </summary>
        internal int TotalWeight;
    }

    /// <summary>
    /// 角色语料库集合
    /// </summary>
    public class CharacterPhraseItem
    {
        List<CharacterPhraseItemData> phraseList;

        int totalWeight;

        CharacterEnum characterType;

        /// <summary>
        /// Builds the cumulative table in list order: weights 5, 3, 2 give row sums 5, 8, 10 and
        /// totalWeight 10. The list is held by reference, so rows added or reweighted later are not
        /// re-summed.
        /// </summary>
        public CharacterPhraseItem(List<CharacterPhraseItemData> list, CharacterEnum characterType)
        {
            phraseList = list;
            this.characterType = characterType;
            totalWeight = 0;

            foreach (var item in phraseList)
            {
                totalWeight += item.Weight;
                item.TotalWeight = totalWeight;
            }
        }

        public CharacterEnum CharacterType
        {
            get
            {
                return characterType;
            }
        }

        public int TotalWeight
        {
            get
            {
                return totalWeight;
            }
        }

        public List<CharacterPhraseItemData> PhraseList
        {
            get
            {
                return phraseList;
            }
        }

        /// <summary>
        /// Returns the first row whose running sum is greater than frequency. With sums 5, 8, 10,
        /// frequency 0..4 picks the first row, 5..7 the second and 8..9 the third. A value of 10 or
        /// more, or an empty list, gives null. A zero-weight row is never picked for a non-negative
        /// frequency.
        /// </summary>
        public CharacterPhraseItemData DrawItem(int frequency)
        {
            foreach (var item in phraseList)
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
