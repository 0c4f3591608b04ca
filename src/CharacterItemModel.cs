/*
 * View models that wrap static game table rows for a playable character and its skills, and expose
 * level-dependent stats, costs and display strings as bindable properties. CharacterItemModel
 * looks up its upgrade row, active skill, attack data and passive skill from GameDataSet when it
 * is built, and starts with a locally created CharacterItem message at level 1. Once
 * SetCharacterItemModelMsg hands it the player's message, it listens to that message and raises
 * notifications for the derived properties whenever Level or IsNew change. It keeps its
 * ActiveSkillModel's Level equal to its own, so the skill's per-level columns are read at the same
 * index as the character's. ActiveSkillModel and PetSkillModel read per-level columns and clamp
 * next-level reads to MaxLevel, AbilitySkillModel formats a value set by callers, and
 * RunesEffectModel colors that text by effect state.
 */
using UnityEngine;
using System;
using Gravity.DravoRo;
using System.Collections;
using System.Collections.Generic;
using Gravity.DataBinding;
using Poly2Tri;

/// <summary>
/// Joins three sources: the character's table row, its upgrade row and the player's message. Most
/// stat getters index a per-level column with Level, so their values change only when the message's
/// Level changes. Bindings learn of that through the handler attached in SetCharacterItemModelMsg.
/// </summary>
public class CharacterItemModel : BindableObject, IComparable, IGrowthUpItemModel, IDataModifier, IActiveSkillOwner, IShowItem,ICollectionViewItem
{
    /// <summary>
    /// Static row passed to the constructor. Its ItemID, SkillID, AttackID and PassivityID are the
    /// keys for every other table lookup in this class.
    /// </summary>
    private CharacterItemData nestCharacterItemData;

    private CharacterItemUpgradeData nestCharacterItemUpgradeData;

    private ActiveSkillItemData nestActiveSkillItemData;

    /// <summary>
    /// Replaced by SetCharacterItemModelMsg. Until then it is a message created in the constructor
    /// with Level set to 1, and Level, IsNew, IsOwnItem and SelectedFashion are read from it.
    /// </summary>
    private CharacterItem nestCharacterItemMsg;

    private ActiveSkillModel nestSkillModel;

    private AttackData nestAttackData;

    private AbilitySkillInfoItemData passivitySkillData;

    /// <summary>
    /// Filled on the first read of NestPickUpItemModel and cached after that.
    /// </summary>
    private GamePickUpItemModel nestPickUpItemModel;

    private int maxHpUpgradeTimes = 1;
    private int maxReloadSpeedUpgradeTimes = 1;
    private int maxAmmoCountUpgradeTimes = 1;

    private int curHpUpgradeTimes = 1;
    private int nextHpUpgradeTimes = 1;
    private int curReloadSpeedUpgradeTimes = 1;
    private int nextReloadSpeedUpgradeTimes = 1;
    private int curAmmoCountUpgradeTimes = 1;
    private int nextAmmoCountUpgradeTimes = 1;

    private bool showRedPoint;

    private bool enableSecondSelect;

    public CharacterItemModel(CharacterItemData characterItemData)
    {
        nestCharacterItemData = characterItemData;
        // The upgrade row is keyed by the character's ItemID. MaxLevel, per-level HP, fighting
        // capacity, costs and power-up duration all come from it.
        nestCharacterItemUpgradeData = GameDataSet.Instance.GetCharacterItemUpgradeData(nestCharacterItemData.ItemID);
        nestCharacterItemMsg = new CharacterItem();
        nestCharacterItemMsg.Level = 1;
        // The skill item row must be loaded first, because the skill info row on the next line is
        // keyed by its ActiveSkillType.
        nestActiveSkillItemData = GameDataSet.Instance.GetActiveSkillItemData(nestCharacterItemData.SkillID);
        ActiveSkillInfoItemData skillInfo = GameDataSet.Instance.GetActiveSkillInfoItemData(nestActiveSkillItemData.ActiveSkillType);
        nestSkillModel = new ActiveSkillModel(skillInfo, nestActiveSkillItemData);
        // MaxLevel reads nestCharacterItemUpgradeData, so this line has to run after that field is
        // assigned. It caps the skill's next-level reads at the character's max level.
        nestSkillModel.MaxLevel = MaxLevel;
        nestAttackData = GameDataSet.Instance.GetAttackData(nestCharacterItemData.AttackID);
        passivitySkillData = GameDataSet.Instance.GetAbilitySkillInfoItemData(nestCharacterItemData.PassivityID);
    }

    public ActiveSkillModel ActiveSkill
    {
        get
        {
            return nestSkillModel;
        }
    }

    public GamePickUpItemModel NestPickUpItemModel
    {
        get
        {
            // The lookup uses the upgrade row's AbilityID. While the field is null, every read
            // retries the dictionary.
            if(nestPickUpItemModel == null)
            {
                nestPickUpItemModel = BagManager.Instance.ShopPickUpItemDic[nestCharacterItemUpgradeData.AbilityID];
            }

            return nestPickUpItemModel;
        }
    }

    public CharacterItemData NestCharacterItemData
    {
        get { return nestCharacterItemData; }
    }

    public CharacterItemUpgradeData NestCharacterItemUpgradeData
    {
        get { return nestCharacterItemUpgradeData; }
    }

    public ActiveSkillItemData NestActiveSkillItemData
    {
        get { return nestActiveSkillItemData; }
    }

    public CharacterItem NestCharacterItemMsg
    {
        get { return nestCharacterItemMsg; }
    }

    public AttackData NestAttackData
    {
        get { return nestAttackData; }
    }

    public bool ShowRedPoint
    {
        get
        {
            return showRedPoint;
        }
        set
        {
            SetProperty(ref showRedPoint, value, "ShowRedPoint");
        }
    }

    public bool EnableSecondSelect
    {
        get
        {
            return enableSecondSelect;
        }
        set
        {
            SetProperty(ref enableSecondSelect, value, "EnableSecondSelect");
        }
    }

    /// <summary>
    /// Always empty; this model has no icon background.
    /// </summary>
    public string IconBgName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Grade and GradeImageName return the same grade icon name.
    /// </summary>
    public string Grade
    {
        get
        {
            return PlayerCharacter.GetGradeIconName(nestCharacterItemData.Grade);
        }
    }

    public string GradeImageName
    {
        get
        {
            return PlayerCharacter.GetGradeIconName(nestCharacterItemData.Grade);
        }
    }

    public string GradeItemImageName
    {
        get
        {
            return PlayerCharacter.GetItemGradeIconName(nestCharacterItemData.Grade);
        }
    }

    /// <summary>
    /// Always 0 for characters.
    /// </summary>
    public int StarLevel
    {
        get
        {
            return 0;
        }
    }

    // 最大升级次数.
    public int MaxHpUpgradeTimes
    {
        get
        {
            return maxHpUpgradeTimes;
        }
    }

    public int MaxReloadSpeedUpgradeTimes
    {
        get
        {
            return maxReloadSpeedUpgradeTimes;
        }
    }

    public int MaxAmmoCountUpgradeTimes
    {
        get
        {
            return maxAmmoCountUpgradeTimes;
        }
    }

    public int CurHpUpgradeTimes
    {
        get
        {
            return curHpUpgradeTimes;
        }
    }

    public int NextHpUpgradeTimes
    {
        get
        {
            return nextHpUpgradeTimes;
        }
    }

    public int CurReloadSpeedUpgradeTimes
    {
        get
        {
            return curReloadSpeedUpgradeTimes;
        }
    }

    public int NextReloadSpeedUpgradeTimes
    {
        get
        {
            return nextReloadSpeedUpgradeTimes;
        }
    }

    public int CurAmmoCountUpgradeTimes
    {
        get
        {
            return curAmmoCountUpgradeTimes;
        }
    }

    public int NextAmmoCountUpgradeTimes
    {
        get
        {
            return nextAmmoCountUpgradeTimes;
        }
    }


    public bool IsNew
    {
        get
        {
            return nestCharacterItemMsg.IsNew;
        }
    }

    public int Level
    {
        get
        {
            return nestCharacterItemMsg.Level;
        }
    }

    public int MaxLevel
    {
        get
        {
            return nestCharacterItemUpgradeData.MaxLevel;
        }
    }

    /// <summary>
    /// True only when Level equals MaxLevel exactly.
    /// </summary>
    public bool IsLevelMax
    {
        get
        {
            return Level == MaxLevel;
        }
    }

    public int FightingCapacity
    {
        get
        {
            // Per-level column read at the current Level.
            return nestCharacterItemUpgradeData.FightingCapacity.GetValue(Level);
        }
    }

    //* 各项数值计算. */
    public int HP
    {
        get
        {
            return nestCharacterItemUpgradeData.HP.GetValue(Level);
        }
    }

    public int MaxHP
    {
        get
        {
            return nestCharacterItemUpgradeData.MaxHP;
        }
    }

    /// <summary>
    /// Compares HP with the table's MaxHP, not Level with MaxLevel, so it can become true before
    /// max level if the HP column reaches MaxHP early.
    /// </summary>
    public bool IsHPMax
    {
        get
        {
            return HP == MaxHP;
        }
    }

    /// <summary>
    /// At MaxHP the getter previews the current level's HP, so no gain is shown. Example: at level
    /// 5, if HP equals MaxHP it reads HP at 5; otherwise it reads HP at 6.
    /// </summary>
    public int NextHP
    {
        get
        {
            int nextLevel = Level + 1;
            if (IsHPMax)
            {
                return nestCharacterItemUpgradeData.HP.GetValue(Level);
            }

            return nestCharacterItemUpgradeData.HP.GetValue(nextLevel);
        }
    }

    //* 各项数值计算. */
    public float PowerUpDuration
    {
        get
        {
            float value = nestCharacterItemUpgradeData.PowerUpDuration.GetValue(Level);
            return value;
        }
    }

    public float MaxPowerUpDuration
    {
        get
        {
            return nestCharacterItemUpgradeData.MaxPowerUpDuration;
        }
    }

    public bool IsPowerUpDurationMax
    {
        get
        {
            // Durations are floats, so they are compared with a tolerance of 0.001 rather than
            // with ==.
            return MathUtility.Approximately(PowerUpDuration, MaxPowerUpDuration, 0.001f);
        }
    }

    /// <summary>
    /// Same capping rule as NextHP: once the duration is at its maximum, the preview repeats the
    /// current level's value instead of reading level+1.
    /// </summary>
    public float NextPowerUpDuration
    {
        get
        {
            int nextLevel = Level + 1;

            if (IsPowerUpDurationMax)
            {
                return nestCharacterItemUpgradeData.PowerUpDuration.GetValue(Level);
            }

            return nestCharacterItemUpgradeData.PowerUpDuration.GetValue(nextLevel);
        }
    }

    public string Name
    {
        get
        {
            return nestCharacterItemData.Name;
        }
    }

    public string IconName
    {
        get
        {
            return nestCharacterItemData.IconName;
        }
    }

    public string SkillType
    {
        get
        {
            return nestCharacterItemData.SkillID;
        }
    }

    public string SkillIconName
    {
        get
        {
            return nestSkillModel.SkillIconName;
        }
    }

    public string SkillName
    {
        get
        {
            return nestSkillModel.SkillDescName;
        }
    }

    public string SkillBasicDesc
    {
        get
        {
            return nestSkillModel.BasicSkillDesc;
        }
    }

    public string SkillDesc
    {
        get
        {
            return nestSkillModel.SkillDescInfo;
        }
    }

    public string Phrase
    {
        get
        {
            return nestCharacterItemData.Phrase;
        }
    }

    public string AbilityName
    {
        get
        {
            return NestPickUpItemModel.Name;
        }
    }

    /// <summary>
    /// Unowned characters show their default fashion, and owned ones use the fashion selected in
    /// the message. The accessory row found for that id supplies the asset name.
    /// </summary>
    public string AssetName
    {
        get
        {
            string fashionId = nestCharacterItemData.DefaultFashionID;
            if (IsOwnItem)
            {
                fashionId = nestCharacterItemMsg.SelectedFashion;
            }

            AccessoryItemData AccessoryData = GameDataSet.Instance.GetAccessoryData(fashionId);  
            return AccessoryData.AssetName;
        }
    }

    //* 角色数据*/
    public ItemType ModelItemType
    {
        get
        {
            return nestCharacterItemData.ItemType;
        }
    }

    public string ItemID
    {
        get
        {
            return nestCharacterItemData.ItemID;
        }
    }

    public CharacterEnum CharacterType
    {
        get
        {
            return nestCharacterItemData.Character;
        }
    }

    public ItemType ItemType
    {
        get
        {
            return nestCharacterItemData.ItemType;
        }
    }

    /// <summary>
    /// Ownership is taken from the message's ItemID being non-empty. IsLock and AssetName depend on
    /// it.
    /// </summary>
    public bool IsOwnItem
    {
        get
        {
            return !string.IsNullOrEmpty(nestCharacterItemMsg.ItemID);
        }
    }

    public string PassivityName
    {
        get
        {
            return passivitySkillData.SkillDescName;
        }
    }

    public string PassivityIconName
    {
        get
        {
            return passivitySkillData.SkillIconName;
        }
    }

    public float PassivityValue
    {
        get
        {
            return nestCharacterItemData.PassivityValue;
        }
    }

    public string PassivityBaseDesc
    {
        get
        {
            return passivitySkillData.BasicDesc;
        }
    }

    /// <summary>
    /// The passive skill's description is a format string, and its {0} is filled with
    /// PassivityValue from the character row.
    /// </summary>
    public string PassivityDesc
    {
        get
        {
            string descColumn = passivitySkillData.SkillDescInfo;
            return string.Format(descColumn, PassivityValue);
        }
    }

    //* 花费金额的类型 */
    public CurrencyType BuyCharacterCostType
    {
        get
        {
            return nestCharacterItemData.Payments[0].Currency;
        }
    }

    public string BuyCharacterIconName
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(BuyCharacterCostType);
        }
    }

    public int BuyCostPrice
    {
        get
        {
            return nestCharacterItemData.Payments[0].Price;
        }
    }

    /// <summary>
    /// Payment entry for the current Level. UpgradeLevelCost reads its price from the same entry,
    /// so currency and price always match.
    /// </summary>
    public CurrencyType UpgradeCostType
    {
        get
        {
            return nestCharacterItemUpgradeData.Payments.GetValue(Level).Currency;
        }
    }

    public string UpgradeLevelCostIconName
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(UpgradeCostType);
        }
    }

    public int UpgradeLevelCost
    {
        get
        {
            return nestCharacterItemUpgradeData.Payments.GetValue(Level).Price;
        }
    }

    //*终极技能显示. */
    public int FinalUpgradePrice
    {
        get
        {
            return nestCharacterItemUpgradeData.FinalUpgradePayment.Price;
        }
    }

    public string FinalUpgradeIconName
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(nestCharacterItemUpgradeData.FinalUpgradePayment.Currency);
        }
    }

    /// <summary>
    /// The character's attack scale is the active skill's ExtraValue column, and its cool-down is
    /// the skill's Value column. Both are read at the skill's Level, which is kept equal to this
    /// model's Level.
    /// </summary>
    public float SkillAttackScale
    {
        get
        {
            return ActiveSkill.ExtraValue;
        }
    }

    public float NextSkillAttackScale
    {
        get
        {
            return ActiveSkill.NextExtraValue;
        }
    }

    public float CoolDownTime
    {
        get
        {
            return ActiveSkill.Value;
        }
    }

    public float NextCoolDownTime
    {
        get
        {
            return ActiveSkill.NextValue;
        }
    }

    public string PowerUpIconName
    {
        get
        {
            return NestPickUpItemModel.IconName;
        }
    }

    public float CurrentValue
    {
        get
        {
            return NestPickUpItemModel.CurrentValue;
        }
    }

    public float SelectValue
    {
        get
        {
            return NestPickUpItemModel.SelectValue;
        }
    }

    /// <summary>
    /// Maps to the skill's ExtraValue reaching ExtraMaxValue.
    /// </summary>
    public bool IsSkillAttackScaleMax
    {
        get
        {
            return ActiveSkill.IsParaMax;
        }
    }

    public bool IsCoolDownTimeMax
    {
        get
        {
            return ActiveSkill.IsCoolDownTimeMax;
        }
    }

    public bool IsSelect
    {
        get
        {
            return isSelect;
        }
        set
        {
            SetProperty(ref isSelect, value, "IsSelect");
        }
    }

    public bool IsEquiped
    {
        get { return isEquiped; }
        set { SetProperty(ref isEquiped, value, "IsEquiped"); }
    }

    public bool IsRelay
    {
        get { return isRelay; }
        set { SetProperty(ref isRelay, value, "IsRelay"); }
    }

    /// <summary>
    /// Locked exactly when the character is not owned.
    /// </summary>
    public bool IsLock
    {
        get
        {
            return !IsOwnItem;
        }
    }


    public ICommand SelectCommand
    {
        get { return selectCommand; }
        set { SetProperty(ref selectCommand, value, "SelectCommand"); }
    }

    public ICommand RelayCommand
    {
        get { return relayCommand; }
        set { SetProperty(ref relayCommand, value, "RelayCommand"); }
    }

    public int Index
    { get; set; }
    
    bool isSelect = false; 
    bool isEquiped = false;
    bool isRelay = false;
    
    /// <summary>
    ///   角色点选命令. </summary>
    ICommand selectCommand;
    
    ICommand relayCommand;

    /// <summary>
    /// With second-select enabled, returns false only for the character whose ItemID matches the
    /// player's SecondSelectedCharacter. In every other case it returns true.
    /// </summary>
    public bool CanSelectItem()
    {
        if(EnableSecondSelect)
        {
            return nestCharacterItemData.ItemID != PlayerCharacter.Instance.PlayerMsg.SecondSelectedCharacter;

        }

        return true;
    }

    public void SetCharacterItemModelMsg(CharacterItem msg)
    {
        // A null message is ignored, and the current message and its bindings stay as they were.
        if(msg == null) return;

        nestCharacterItemMsg = msg;
        NotifyPropertyChanged("IsLock");
        NotifyPropertyChanged("IsNew");
        // From this point on, Level and IsNew changes on the message are forwarded through
        // nestCharacterItemMsg_PropertyChanged.
        nestCharacterItemMsg.PropertyChanged += nestCharacterItemMsg_PropertyChanged;

        // The skill level is synced before the notifications below, so bindings that re-read skill
        // values see the new level.
        ActiveSkill.Level = msg.Level;
        NotifyPropertyChanged("Level");
        NotifyPropertyChanged("IsLevelMax");
        NotifyPropertyChanged("HP");
        NotifyPropertyChanged("IsHPMax");
        NotifyPropertyChanged("NextHP");
        NotifyPropertyChanged("FightingCapacity");
        NotifyPropertyChanged("UpgradeCostType");
        NotifyPropertyChanged("UpgradeLevelCost");
        NotifyPropertyChanged("AssetName");
        NotifyPropertyChanged("IsOwnItem");
        NotifyPropertyChanged("PowerUpDuration");
        NotifyPropertyChanged("IsPowerUpDurationMax");
        NotifyPropertyChanged("NextPowerUpDuration");
        NotifyPropertyChanged("SkillAttackScale");
        NotifyPropertyChanged("NextSkillAttackScale");
        NotifyPropertyChanged("IsSkillAttackScaleMax");
        NotifyPropertyChanged("CoolDownTime");
        NotifyPropertyChanged("NextCoolDownTime");
        NotifyPropertyChanged("IsCoolDownTimeMax");
    }

    /// <summary>
    /// Reacts only to "Level" and "IsNew". On a level change it syncs the skill, re-raises every
    /// level-dependent property, refreshes the pick-up values, and asks GameDataManager to refresh.
    /// Changes to other property names are ignored.
    /// </summary>
    void nestCharacterItemMsg_PropertyChanged(object obj, string propertyName)
    {
        if(propertyName == "Level")
        {
            // Must come before the notifications, because SkillAttackScale, CoolDownTime and their
            // Next and Max variants read the skill's own level.
            ActiveSkill.Level = Level;
            NotifyPropertyChanged("Level");
            NotifyPropertyChanged("IsLevelMax");
            NotifyPropertyChanged("Attack");
            NotifyPropertyChanged("IsAttackMax");
            NotifyPropertyChanged("NextAttack");
            NotifyPropertyChanged("HP");
            NotifyPropertyChanged("IsHPMax");
            NotifyPropertyChanged("NextHP");
            NotifyPropertyChanged("FightingCapacity");
            NotifyPropertyChanged("UpgradeCostType");
            NotifyPropertyChanged("UpgradeLevelCost");
            NotifyPropertyChanged("PowerUpDuration");
            NotifyPropertyChanged("IsPowerUpDurationMax");
            NotifyPropertyChanged("NextPowerUpDuration");
            NotifyPropertyChanged("SkillAttackScale");
            NotifyPropertyChanged("NextSkillAttackScale");
            NotifyPropertyChanged("IsSkillAttackScaleMax");
            NotifyPropertyChanged("CoolDownTime");
            NotifyPropertyChanged("NextCoolDownTime");
            NotifyPropertyChanged("IsCoolDownTimeMax");
            UpdatePropValue();

            // Refresh is called only when an instance is available.
            if(GameDataManager.GetInstance())
            {
                GameDataManager.GetInstance().Refresh();
            }
            
        }
        else if(propertyName == "IsNew")
        {
            NotifyPropertyChanged("IsNew");
        }
    }

    /// <summary>
    /// Reading NestPickUpItemModel here triggers its first lookup if it has not happened yet.
    /// CurrentValue and SelectValue are re-raised only when a pick-up model is found.
    /// </summary>
    public void UpdatePropValue()
    {
        if(NestPickUpItemModel != null)
        {
            NotifyPropertyChanged("CurrentValue");
            NotifyPropertyChanged("SelectValue");
        }
    }

    /// <summary>
    /// Returns a new list holding zero or one entries: the active skill, when one exists.
    /// </summary>
    public IList<ISkillModel> GetSkillItemList()
    {
        List<ISkillModel> result = new List<ISkillModel>();
        if(nestSkillModel != null)
        {
            result.Add(nestSkillModel);
        }

        return result;
    }

    /// <summary>
    /// Adds this character's contributions to the parameters already gathered in sourceModel, using
    /// read, add and write for each. Each call adds again, so calling it twice doubles the
    /// contribution. Example: an Hp parameter of 100 and a character HP of 250 becomes 350.
    /// </summary>
    public void Modify(GameDataSourceModel sourceModel)
    {
        //* 角色血量 */                
        float paraHP = sourceModel.GetFloatParameter(ModifyDataType.Hp);
        sourceModel.SetFloatParameter(paraHP + HP, ModifyDataType.Hp);

        //* 角色主动技能伤害增幅 */                       
        paraHP = sourceModel.GetFloatParameter(ModifyDataType.SkillAttackScale);
        sourceModel.SetFloatParameter(paraHP + ActiveSkill.ExtraValue, ModifyDataType.SkillAttackScale);

        //* 角色被动技能effect */                       
        paraHP = sourceModel.GetFloatParameter(passivitySkillData.SkillType);
        sourceModel.SetFloatParameter(paraHP + passivitySkillData.ExtraValue, passivitySkillData.SkillType);
    }

    /// <summary>
    /// Owned characters sort before unowned ones, then a higher Grade comes first. Equal ownership
    /// and grade return 0. Example: two owned characters with grades 2 and 3 return 1 from the
    /// grade-2 side, so the grade-3 character comes first.
    /// </summary>
    public int CompareTo(object obj)
    {
        try
        {
            // If obj is not a CharacterItemModel, nextCharacter is null. The next ownership check
            // then throws, and the catch below turns that into a plain Exception.
            CharacterItemModel nextCharacter = obj as CharacterItemModel;

            if (IsOwnItem && !nextCharacter.IsOwnItem)
            {
                return -1;

            }

            if (!IsOwnItem && nextCharacter.IsOwnItem)
            {
                return 1;
            }

            if (nestCharacterItemData.Grade < nextCharacter.nestCharacterItemData.Grade) { return 1; }

            if (nestCharacterItemData.Grade > nextCharacter.nestCharacterItemData.Grade) { return -1; }

            return 0;
        }
        catch (System.Exception e)
        {
            // Only the message is carried over; the original exception type and stack trace are
            // not passed on.
            throw new System.Exception(e.Message);
        }
    }
}

/// <summary>
/// Bindable holder of skill display fields. SkillID is stored without a change notification, while
/// the other setters go through SetProperty.
/// </summary>
public class SkillItemInfo : BindableObject
{
    private int skillID;

    private string skillName;

    private string skillIconName;

    private string skillDesc;

    private ICommand clickDetailCommond;

    public SkillItemInfo()
    {

    }

    public int SkillID
    {
        get
        {
            return skillID;
        }
        set
        {
            skillID = value;
        }
    }

    public string SkillName
    {
        get
        {
            return skillName;
        }
        set
        {
            SetProperty(ref skillName, value, "SkillName");
        }
    }

    public string SkillIconName
    {
        get
        {
            return skillIconName;
        }
        set
        {
            SetProperty(ref skillIconName, value, "SkillIconName");
        }
    }

    public string SkillDesc
    {
        get
        {
            return skillDesc;
        }
        set
        {
            SetProperty(ref skillDesc, value, "SkillDesc");
        }
    }

    public ICommand ClickDetailCommond
    {
        get
        {
            return clickDetailCommond;
        }
        set
        {
            SetProperty(ref clickDetailCommond, value, "ClickDetailCommond"); 
        }
    }
}

/// <summary>
/// Reads per-level columns of one skill row at Level. MaxLevel is a public field set by the owner,
/// and it caps the Next* reads.
/// </summary>
public class ActiveSkillModel:BindableObject,ISkillModel
{
    public int MaxLevel;

    private ActiveSkillInfoItemData nestActiveSkillInfoItemData;

    private ActiveSkillItemData nestSkillData;

    private bool isLocked;

    private int level;

    public ActiveSkillModel(ActiveSkillInfoItemData data, ActiveSkillItemData skillData)
    {
        // A null info row is only logged, and construction goes on. Later getters that read
        // nestActiveSkillInfoItemData would then throw NullReferenceException.
        if (data == null)
        {
            Debug.LogError("data is null.");
        }

        nestActiveSkillInfoItemData = data;
        nestSkillData = skillData;
        // Starts at level 1 through the property setter.
        Level = 1;
    }

    //* 从Data获取物件必要的資訊. */

    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            SetProperty(ref level, value, "Level");
        }
    }

    public SkillType ActiveSkillEffectName
    {
        get
        {
            return nestActiveSkillInfoItemData.SkillType;
        }
    }

    public float Value
    {
        get
        {
            // Read at the backing field level, which always holds the same value as Level.
            return nestSkillData.StarUpValueColumn.GetValue(level);
        }
    }

    public float NextValue
    {
        get
        {
            // Clamped to MaxLevel, so at the top level the preview equals the current value.
            // Example: level 10 with MaxLevel 10 reads index 10. While MaxLevel is still 0, the
            // read uses index 0.
            return nestSkillData.StarUpValueColumn.GetValue(Math.Min(MaxLevel, level + 1));
        }
    }

    public float ExtraValue
    {
        get
        {
            return nestSkillData.ExtraValueColumn.GetValue(level);
        }
    }

    public float NextExtraValue
    {
        get
        {
            return nestSkillData.ExtraValueColumn.GetValue(Math.Min(MaxLevel, level + 1));
        }
    }

    /// <summary>
    /// True when the current Value is within 0.001 of the row's SkillMaxValue.
    /// </summary>
    public bool IsCoolDownTimeMax
    {
        get
        {
            return MathUtility.Approximately(Value, nestSkillData.SkillMaxValue, 0.001f);
        }
    }

    public float MaxCoolDownTime
    {
        get
        {
            return nestSkillData.SkillMaxValue;
        }
    }

    public float MaxSkillPara
    {
        get
        {
            return nestSkillData.ExtraMaxValue;
        }
    }

    public bool IsParaMax
    {
        get
        {
            return MathUtility.Approximately(ExtraValue, nestSkillData.ExtraMaxValue, 0.001f);
        }
    }

    public string SkillDescName
    {
        get
        {
            return nestActiveSkillInfoItemData.SkillDescName;
        }
    }

    public string SkillDescInfo
    {
        get
        {
            // The description's {0} is filled with Value and {1} with ExtraValue, both taken at
            // the current level.
            return string.Format(nestActiveSkillInfoItemData.SkillDescInfo, Value, ExtraValue);
        }
    }

    public string SkillIconName
    {
        get
        {
            return nestActiveSkillInfoItemData.SkillIconName;
        }
    }

    public string BasicSkillDesc
    {
        get
        {
            return nestActiveSkillInfoItemData.BasicDesc;
        }
    }

    public bool IsLocked
    {
        get
        {
            return isLocked;
        }

        set
        {
            isLocked = value;
        }
    }
}

/// <summary>
/// Wraps a passive skill row. Its value is set by callers through Value and formatted with the
/// row's ValueFormat; ExtraValue comes straight from the row.
/// </summary>
public class AbilitySkillModel : BindableObject, ISkillModel
{
    private AbilitySkillInfoItemData nestAbilitySkillInfoItemData;

    private float value;

    private bool isLocked;

    public AbilitySkillModel(AbilitySkillInfoItemData data)
    {
        if(data == null)
        {
            Debug.LogError("data is null.");
        }
        nestAbilitySkillInfoItemData = data;
    }

    //* 从Data获取物件必要的資訊. */

    internal ModifyDataType PassiveSkillType
    {
        get { return nestAbilitySkillInfoItemData.SkillType; }
    }

    public string FormatValue
    {
        get
        {
            // A null or empty ValueFormat falls back to "{0}". Example: a value of 1.5 gives
            // "1.5", formatted with the current culture.
            if (string.IsNullOrEmpty(nestAbilitySkillInfoItemData.ValueFormat))
            {
               return string.Format("{0}", value);

            }
            else
            {
               return string.Format(nestAbilitySkillInfoItemData.ValueFormat, value);
            }

        }      
    }

    public string ValueFormat
    {
        get
        {
            // Exposes the same fallback that FormatValue uses, so both agree on the format in use.
            return string.IsNullOrEmpty(nestAbilitySkillInfoItemData.ValueFormat) ? "{0}" : nestAbilitySkillInfoItemData.ValueFormat;
        }
    }

    public float Value
    {
        get
        {
            return value;
        }

        set
        {
            this.value = value;
        }
    }

    public float ExtraValue
    {
        get
        {
            return nestAbilitySkillInfoItemData.ExtraValue;
        }
    }

    public string SkillDescName
    {
        get
        {
            return nestAbilitySkillInfoItemData.SkillDescName;
        }
    }

    public string SkillDescInfo
    {
        get
        {
            // Uses the caller-set value, not the row's ExtraValue.
            return string.Format(nestAbilitySkillInfoItemData.SkillDescInfo, value);
        }
    }

    public string SkillIconName
    {
        get
        {
            return nestAbilitySkillInfoItemData.SkillIconName;
        }
    }

    public string BasicSkillDesc
    {
        get
        {
            return nestAbilitySkillInfoItemData.BasicDesc;
        }
    }

    public bool IsLocked
    {
        get
        {
            return isLocked;
        }

        set
        {
            isLocked = value;
        }
    }
}

/// <summary>
/// Same per-level pattern as ActiveSkillModel for pet skills: cool-down and parameter columns read
/// at Level, with Next* reads clamped to MaxLevel.
/// </summary>
public class PetSkillModel : BindableObject
{
    public int MaxLevel;

    private PetSkillData nestSkillData;

    private int level;

    public PetSkillModel(PetSkillData data)
    {
        if (data == null)
        {
            Debug.LogError("data is null");
        }

        nestSkillData = data;
        Level = 1;
    }

    public PetSkillData NestSkillData
    {
        get { return nestSkillData; }
    }

    //* 用来计算当前的等级.*/
    public int Level
    {
        get
        {
            return level;
        }
        set
        {
           SetProperty(ref level,value,"Level");
        }
    }

    public string SkillDescName
    {
        get
        {
            return nestSkillData.SkillDescName;
        }
    }

    public string SkillDescInfo
    {
        get
        {
            // {0} is filled with the current cool-down and {1} with the current skill parameter.
            return string.Format(nestSkillData.SkillDescInfo, CoolDownTime, SkillPara);
        }
    }

    public string SkillIconName
    {
        get
        {
            return nestSkillData.SkillIconName;
        }
    }

    public float CoolDownTime
    {
        get
        {
            return nestSkillData.CoolDownColumn.GetValue(level);
        }
    }

    public float NextCoolDownTime
    {
        get
        {
            // Clamped like ActiveSkillModel.NextValue, so a MaxLevel left at 0 would read index 0.
            return nestSkillData.CoolDownColumn.GetValue(Math.Min(MaxLevel, Level + 1));
        }
    }

    public float SkillPara
    {
        get
        {
            return nestSkillData.SkillParaColumn.GetValue(level);
        }
    }

    public float NextSkillPara
    {
        get
        {
            return nestSkillData.SkillParaColumn.GetValue(Math.Min(MaxLevel, Level + 1));
        }
    }

    public bool IsReviveSkill
    {
        get { return nestSkillData.IsReviveSkill; }
    }

    /// <summary>
    /// Is apply dragon runes
    /// </summary>
    /// <value><c>true</c> if is apply dragon runes; otherwise, <c>false</c>.</value>
    public bool IsApplyDragonRunes
    {
        get { return nestSkillData.IsApplyDragonRunes; }
    }

    /// <summary>
    /// Tolerance comparison against the row's MaxCoolDown. IsParaMax does the same against MaxPara.
    /// </summary>
    public bool IsCoolDownTimeMax
    {
        get
        {
            return MathUtility.Approximately(CoolDownTime, nestSkillData.MaxCoolDown, 0.001f);
        }
    }

    public bool IsParaMax
    {
        get
        {
            return MathUtility.Approximately(SkillPara, nestSkillData.MaxPara, 0.001f);
        }
    }

    public float MaxCoolDownTime
    {
        get
        {
            return nestSkillData.MaxCoolDown;
        }
    }

    public float MaxSkillPara
    {
        get
        {
            return nestSkillData.MaxPara;
        }
    }

    public string TitleA
    {
        get
        {
            return nestSkillData.TitleA;
        }
    }

    /// <summary>
    /// A title counts as enabled only when its text is non-empty. EnableTitleB follows the same
    /// rule.
    /// </summary>
    public bool EnableTitleA
    {
        get { return !string.IsNullOrEmpty(nestSkillData.TitleA); }
    }

    public string TitleB
    {
        get
        {
            return nestSkillData.TitleB;
        }
    }

    public bool EnableTitleB
    {
        get { return !string.IsNullOrEmpty(nestSkillData.TitleB); }
    }

    public string SkillParaFormat
    {
        get
        {
            return nestSkillData.SkillParaFormat;
        }
    }

    public string SkillCoolDownFormat
    {
        get
        {
            return nestSkillData.SkillCoolDownFormat;
        }
    }

    public List<string> EffectNames
    {
        get { return nestSkillData.EffectNames; }
    }

    /// <summary>
    /// Reads any requested level directly, with no clamping to MaxLevel, unlike the Next* getters.
    /// </summary>
    public float GetTargetCoolDown(int level)
    {
        return nestSkillData.CoolDownColumn.GetValue(level);
    }

    public float GetTargetPara(int level)
    {
        return nestSkillData.SkillParaColumn.GetValue(level);
    }
}


public class RunesEffectModel : AbilitySkillModel
{
    /// <summary>
    /// Rich-text colors used by ColoredSkillDescInfo for the CurrentOwn and NextEffect states.
    /// </summary>
    private const string OwnEffectColor = "#FDFF3DFF";
    private const string NextEffectColor = "#52FFC0FF";

    internal int unlockLevel;

    private RunesEffectState effectState;

    public RunesEffectModel(AbilitySkillInfoItemData data, RunesEffectState state)
        :base(data)
    {
        // Assigned through the property, so the setter's notification logic applies.
        EffectState = state;
    }

    public RunesEffectState EffectState
    {
        get
        {
            return effectState;
        }

        set
        {
            // ColoredSkillDescInfo depends on effectState, so its notification is raised only when
            // SetProperty returns true.
            if (SetProperty(ref effectState, value, "EffectState"))
            {
                NotifyPropertyChanged("ColoredSkillDescInfo");
            }
        }
    }

    public string ColoredSkillDescInfo
    {
        get
        {
            // CurrentOwn and NextEffect wrap the description in a rich-text color tag. Any other
            // state returns the description uncolored.
            switch (effectState)
            {
                case RunesEffectState.CurrentOwn:
                    return string.Format("<color={0}>{1}</color>", OwnEffectColor, SkillDescInfo);
                case RunesEffectState.NextEffect:
                    return string.Format("<color={0}>{1}</color>", NextEffectColor, SkillDescInfo);
                default:
                    break;
            }

            return SkillDescInfo;
        }
    }
}
