/*
 * Wraps static item definitions together with the player's per-item message objects and exposes
 * them as bindable properties for item lists and detail views. Each model pairs a data record,
 * which supplies names, icons, grade and prices, with a message object. The message is replaced
 * through SetAccessoryItemMsg or SetPetItemModelMsg, and later change notifications on it are
 * relayed as notifications of the properties derived from it. CompareTo puts owned items before
 * unowned ones and higher grades first, and PetItemModel.Modify adds the pet's level-based score
 * and coin scales into a shared GameDataSourceModel. PetItemModel reads its upgrade, fragment and
 * skill tables from GameDataSet.Instance when constructed, so that data must already be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;


/// <summary>
/// Combines an accessory's static data with the player's ownership message; until
/// SetAccessoryItemMsg runs, the message is a freshly constructed AccessoryItem.
/// </summary>
public class AccessoryItemModel : BindableObject, IDataModifier, IComparable, IGrowthUpItemModel,IShowItem, ICollectionViewItem
{
    private AccessoryItem nestAccessoryMessage ;
    private AccessoryItemData nestAccessoryData;
    private ObservableList<AbilitySkillModel> abilitySkillList;

    /// <summary>
    /// Selection, equip, follow and red-point flags are UI state only; setting them raises change
    /// notifications through SetProperty but changes neither the data record nor the message.
    /// </summary>
    private bool isSelect;
    private bool isEquiped;
    private bool isFollowSelect;
    private bool showRedPoint;
	private ICommand selectCommand;
	
	public AccessoryItemModel(AccessoryItemData accessoryData)
	{
		nestAccessoryData = accessoryData;
        nestAccessoryMessage = new AccessoryItem();
	}
    
    public AccessoryItem NestAccessoryMessage
    {
        get { return nestAccessoryMessage; }
    }

	public AccessoryItemData NestAccessoryData
	{
        get { return nestAccessoryData; }
	}

    public ObservableList<AbilitySkillModel> AbilitySkillList
    {
        get { return abilitySkillList; }
        set { SetProperty(ref abilitySkillList, value); }
    }

	public string AssetName 
	{
        get { return nestAccessoryData.AssetName; }
	}

    public string ItemID
    {
        get { return nestAccessoryData.ItemID; }
    }

    /// <summary>
    /// Accessories have no growth here, so star level and level are fixed at 1 for every accessory.
    /// </summary>
    public int StarLevel
    {
        get { return 1; }
    }

    public int Level
    {
        get { return 1; }
    }

    public string Name
    {
        get { return nestAccessoryData.Name; }
    }

    public string Description
    {
        get { return nestAccessoryData.Description; }
    }

    public string GradeImageName
    {
        get { return PlayerCharacter.GetGradeIconName(nestAccessoryData.Grade); }
    }

    public string GradeItemImageName
    {
        get { return PlayerCharacter.GetItemGradeIconName(nestAccessoryData.Grade); }
    }

    public bool IsNew
    {
        get { return nestAccessoryMessage.IsNew; }
    }

	public AccessoryType AccessoryType 
	{ 
		get{ return nestAccessoryData.Type; }
	}

    public ItemType ModelItemType
    {
        get { return nestAccessoryData.ItemType; }
    }

    public string IconName 
	{ 
		get{ return nestAccessoryData.IconName;}
	}

    public string IconBgName
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// 物品品质
    /// </summary>
	public string Grade 
	{ 
		// Returns the grade icon name, the same string as GradeImageName, not the numeric grade.
		get{ return PlayerCharacter.GetGradeIconName(nestAccessoryData.Grade);}
	}

	/// <summary>
	/// Ownership is inferred from the message: a null or empty ItemID means the player does not own
	/// this accessory, and IsLock is its inverse.
	/// </summary>
	public bool IsOwnItem
	{
        get { return !string.IsNullOrEmpty(nestAccessoryMessage.ItemID); }
	}

    /// <summary>
    /// Count still available, e.g. OwnCount 5 and UseCount 2 give 3; the result is not clamped, so
    /// it goes negative if UseCount exceeds OwnCount.
    /// </summary>
    public int CurrentCount
    {
        get { return nestAccessoryMessage.OwnCount - nestAccessoryMessage.UseCount; }
    }
    
    /// <summary>
    /// A missing Payment marks a gacha-only accessory; BuyAccessoryCostType then falls back to Gold
    /// and BuyCostPrice to 0.
    /// </summary>
    public bool IsGachaBuy
    {
        get { return nestAccessoryData.Payment == null; }
    }

    public CurrencyType BuyAccessoryCostType
	{
        get
        {
			if(nestAccessoryData.Payment == null)
			{
				return CurrencyType.Gold;
			}

            return nestAccessoryData.Payment.Currency;
        }
	}

    public string BuyAccessoryIconName
    {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(BuyAccessoryCostType); }
    }
    
	public int BuyCostPrice
	{
        get 
        {
    		if(nestAccessoryData.Payment == null)
    		{
    			return 0;
    		}

            return nestAccessoryData.Payment.Price; 
		}
	}

    public bool IsSelect
    {
        get { return isSelect; }
        set { SetProperty(ref isSelect, value); }
    }

    public bool IsEquiped
    {
        get { return isEquiped; }
        set { SetProperty(ref isEquiped, value); }
    }

    public bool IsFollowSelect
    {
        get { return isFollowSelect; }
        set { SetProperty(ref isFollowSelect, value); }
    }

    public bool IsLock 
    {
        get { return !IsOwnItem; }
    }

    /// <summary>
    /// An exclusive accessory names one OwnerItemID; CheckValidOwner and CompareTo read the same
    /// field.
    /// </summary>
    public bool IsExclusive
    {
        get { return !string.IsNullOrEmpty(nestAccessoryData.OwnerItemID); }
    }

    public int FightingCapacity
    {
        get { return nestAccessoryData.FightingCapacity; }
    }

    public bool ShowRedPoint
    {
        get { return showRedPoint; }
        set { SetProperty(ref showRedPoint, value); }
    }

    /// <summary>
    /// The view supplies the command; the model only stores it and raises a change notification
    /// when it is replaced.
    /// </summary>
    public ICommand SelectCommand
    {
        get { return selectCommand; }
        set { SetProperty(ref selectCommand, value); }
    }

    public int Index
    {
        get;
        set;
    }

    /// <summary>
    /// Uses the female asset only when it is requested and one is configured; in every other case
    /// it returns the shared AssetName.
    /// </summary>
    public string GetAssetName(bool female)
    {
		if(female && !string.IsNullOrEmpty(nestAccessoryData.FemaleAsset))
		{
			return nestAccessoryData.FemaleAsset;
		}

        return nestAccessoryData.AssetName;
    }
		
	/// <summary>
	/// A null message is ignored and the old one is kept. The four notifications refresh bindings
	/// that read the new message, and the subscription lets later edits on the message update those
	/// bindings too.
	/// </summary>
	public void SetAccessoryItemMsg(AccessoryItem message)
	{
        if (message == null)
        {
            return;
        }
		
        nestAccessoryMessage = message;
        NotifyPropertyChanged("IsNew");
        NotifyPropertyChanged("IsOwnItem");
        NotifyPropertyChanged("IsLock");
        NotifyPropertyChanged("CurrentCount");
        message.PropertyChanged += message_PropertyChanged;
	}

    /// <summary>
    /// Maps message property names to the dependent model properties: IsNew also refreshes
    /// CurrentCount, itemID refreshes ownership and lock state, and either count refreshes
    /// CurrentCount.
    /// </summary>
    void message_PropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "IsNew")
        {
            NotifyPropertyChanged("IsNew");
            NotifyPropertyChanged("CurrentCount");
        }
        if (propertyName == "itemID")
        {
            NotifyPropertyChanged("IsOwnItem");
            NotifyPropertyChanged("IsLock");
        }
        if (propertyName == "OwnCount" || 
            propertyName == "UseCount")
        {
            NotifyPropertyChanged("CurrentCount");
        }
    }
	
	public void Modify(GameDataSourceModel sourceModel)
	{
	}
	
	/// <summary>
	/// The ignore list is checked first, so an ownerID listed in IgnoreItemID is rejected even if
	/// it equals OwnerItemID. Otherwise a blank OwnerItemID accepts any owner, and a set one
	/// accepts only that exact ID.
	/// </summary>
	public bool CheckValidOwner(string ownerID)
	{
        if (null != nestAccessoryData.IgnoreItemID && nestAccessoryData.IgnoreItemID.Count > 0)
        {
            if (nestAccessoryData.IgnoreItemID.Contains(ownerID))
            {
                return false;
            }
        }

		if(string.IsNullOrEmpty(nestAccessoryData.OwnerItemID))
		{
			return true;
		}
		return nestAccessoryData.OwnerItemID == ownerID;
	}

	/// <summary>
	/// Sort order for lists: owned before unowned, then exclusive before general, then higher Grade
	/// first. For example, two owned general accessories with Grade 3 and Grade 2 give -1 for the
	/// Grade 3 one, so it sorts first. An argument that is not an AccessoryItemModel leaves model
	/// null, and the resulting exception is rethrown as a plain Exception carrying only its
	/// message.
	/// </summary>
	public int CompareTo(object obj)
	{
        try
        {
            AccessoryItemModel model = obj as AccessoryItemModel;
            if (IsOwnItem && !model.IsOwnItem)
            {
                return -1;
            }
            else if (!IsOwnItem && model.IsOwnItem)
            {
                return 1;
            }

            if (!string.IsNullOrEmpty(nestAccessoryData.OwnerItemID) && string.IsNullOrEmpty(model.NestAccessoryData.OwnerItemID))
            {
                return -1;
            }
            else if (string.IsNullOrEmpty(nestAccessoryData.OwnerItemID) && !string.IsNullOrEmpty(model.NestAccessoryData.OwnerItemID))
            {
                return 1;
            }

            //品质从高到低
            if (nestAccessoryData.Grade < model.NestAccessoryData.Grade)
            {
                return 1;
            }
            else if (nestAccessoryData.Grade > model.NestAccessoryData.Grade)
            {
                return -1;
            }

            return 0;
        }
        catch (Exception exception)
        {
            throw new Exception(exception.Message);
        }
	}

    /// <summary>
    /// Orders by accessory Type ascending, ignoring ownership and grade; equal types compare as 0.
    /// The null-model and rethrow behaviour matches CompareTo.
    /// </summary>
    public int EquipCompareTo(object obj)
    {
        try
        {
            AccessoryItemModel model = obj as AccessoryItemModel;

            //物品种类从低到高
            if (nestAccessoryData.Type < model.NestAccessoryData.Type)
            {
                return -1;
            }
            else if (nestAccessoryData.Type > model.NestAccessoryData.Type)
            {
                return 1;
            }
            return 0;
        }
        catch (Exception exception)
        {
            throw new Exception(exception.Message);
        }
    }

    public IList<ISkillModel> GetSkillItemList()
    {
        return null;
    }
}


/// <summary>
/// Bindable view of one ability's growth; every display property reads through
/// nestAbilitySkillModel.
/// </summary>
public class AbilityInfo : BindableObject
{
	private AbilitySkillModel nestAbilitySkillModel;
    private PetItemModel nestPetItemModel;
    private float maxValue;
    private float currentValue;
    private float progress;
    private int maxValueUpgradeTimes;
    private int curValueUpgradeTimes;
    private int nextValueUpgradeTimes;

    public AbilityInfo(PetItemModel petItemModel, string abilityID)
    {
        nestPetItemModel = petItemModel;
    }

    public AbilitySkillModel NestAbilitySkillModel
    {
        get { return nestAbilitySkillModel; }
    }

    public string IconName
    {
        get { return nestAbilitySkillModel.SkillIconName; }
    }

    public string AbilityName
    {
        get { return nestAbilitySkillModel.SkillDescName; }
    }

    public string Desc
    {
        get { return nestAbilitySkillModel.SkillDescInfo; }
    }

    /// <summary>
    /// True for passive skills that modify neither the coin scale nor the score scale.
    /// </summary>
    public bool IsNotScoreOrCoinScale
    {
        get { return (nestAbilitySkillModel.PassiveSkillType != ModifyDataType.CoinScale && nestAbilitySkillModel.PassiveSkillType != ModifyDataType.ScoreScale); }
    }

    public float LevelValue
    {
        get { return 0; }
    }

    public string CurrentValue
    {
        get 
        { 
			return nestAbilitySkillModel.FormatValue; 
		}
    }

    public float Progress
    {
        get { return progress; }
        set { SetProperty(ref progress, value); }
    }

    public bool IsLevelMax
    {
        get { return IsGrowthMax; }
    }

    public bool IsMaxStarLevel
    {
        get { return IsGrowthMax; }
    }

    /// <summary>
    /// Compares the floats with Mathf.Approximately, so small rounding differences still count as
    /// maxed; IsLevelMax and IsMaxStarLevel both return this result.
    /// </summary>
    public bool IsGrowthMax
    {
        get { return Mathf.Approximately(currentValue, maxValue); }
    }

    public int MaxValueUpgradeTimes
    {
        get { return maxValueUpgradeTimes; }
    }

    public int CurValueUpgradeTimes
    {
        get { return curValueUpgradeTimes; }
    }

    public int NextValueUpgradeTimes
    {
        get { return nextValueUpgradeTimes; }
    }

    /// <summary>
    /// 更新当前成长值
    /// </summary>
    public void UpdateCurrentValue()
    {
    }

    /// <summary>
    /// 升级
    /// </summary>
    /// <param name="level"></param>
    public void LevelUp(int level)
    {
    }
}


/// <summary>
/// Pairs a pet's static data with its upgrade table, fragment purchase data, skill model and the
/// player's PetItem message.
/// </summary>
public class PetItemModel : BindableObject, 
    IComparable, IDataModifier, IShowItem,IGrowthUpItemModel, ICollectionViewItem
{
	private PetItemData nestPetItemData;
    private PetItemUpgradeData nestPetItemUpgradeData;
	private PetItem nestPetItemMsg;
    private FragmentItemData nestBuyFragmentItemData;
    private PetSkillModel petSkillModel;

    private int clickSelectButton;
    private bool isSelect;
    private bool isEquiped;
    private bool showRedPoint;

    private ICommand selectCommand;
    private ICommand upgradeCommand;
    private ICommand equipCommand;
    private ICommand upStarCommand;

	/// <summary>
	/// The placeholder message starts at level 1 and star level 1, so the level-based properties
	/// read level 1 before a real message arrives. InitData must run here because
	/// SetPetItemModelMsg and Modify use petSkillModel.
	/// </summary>
	public PetItemModel(PetItemData petItemData)
	{
		nestPetItemData = petItemData;
        nestPetItemMsg = new PetItem();
        nestPetItemMsg.Level = 1;
        nestPetItemMsg.StarLevel = 1;
        InitData();
	}

    /// <summary>
    /// Returns the integer form of UICondition.SatisfyCondition: True when the pet is owned, False
    /// otherwise.
    /// </summary>
    public int EquipCondition
    {
        get
        {
            if (IsOwnItem)
            {
                return (int)UICondition.SatisfyCondition.True;
            }
            return (int)UICondition.SatisfyCondition.False;
        }
    }

    public int ClickSelectButton
    {
        get { return clickSelectButton; }
        set { SetProperty(ref clickSelectButton, value); }
    }

    public PetSkillModel PetSkillModel
    {
        get { return petSkillModel; }
    }

    public PetItemUpgradeData NestPetItemUpgradeData
	{
        get { return nestPetItemUpgradeData; }
	}
	
	public PetItemData NestPetItemData
	{
        get { return nestPetItemData; }
	}
	
	public PetItem NestPetItemMsg
	{
        get { return nestPetItemMsg; }
	}

    public FragmentItemData NestBuyFragmentItemData
    {
        get { return nestBuyFragmentItemData; }
    }

    public bool IsNew
    {
        get { return nestPetItemMsg.IsNew; }
    }
	
	public string IconName 
	{ 
		get{ return nestPetItemData.IconName;}
	}

    public bool IsOwnItem
	{
        get { return !string.IsNullOrEmpty(nestPetItemMsg.ItemID); }
	}

    public bool IsLock 
    {
        get { return !IsOwnItem; }
    }

    /// <summary>
    /// Only the first payment entry is used, so Payments must contain at least one entry;
    /// BuyCostPrice relies on the same entry.
    /// </summary>
    public CurrencyType BuyPetCostType
    {
        get { return nestPetItemData.Payments[0].Currency; }
    }

    public string BuyPetIconName
    {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(BuyPetCostType); }
    }

    public int BuyCostPrice
    {
        get { return nestPetItemData.Payments[0].Price; }

    }

    public int FinalUpgradePrice
    {
        get { return nestPetItemUpgradeData.FinalUpgradePayment.Price; }
    }

    public string FinalUpgradeIconName
    {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(nestPetItemUpgradeData.FinalUpgradePayment.Currency); }
    }

    public string UpgradeIconName
    {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(CurrencyType.Gold); }
    }

    public bool IsSelect
    {
        get { return isSelect; }
        set { SetProperty(ref isSelect, value); }
    }

    public bool IsEquiped
    {
        get { return isEquiped; }
        set { SetProperty(ref isEquiped, value); }
    }

    public string AssetName
    {
        get { return nestPetItemData.AssetName; }
    }

    public int StarLevel
    {
        get { return nestPetItemMsg.StarLevel; }
    }

    /// <summary>
    /// Upgrade-table values are looked up by the current Level, so they change whenever the
    /// message's Level changes.
    /// </summary>
    public int FightingCapacity
    {
        get { return nestPetItemUpgradeData.FightingCapacity.GetValue(Level); }
    }

    public int Level
    {
        get { return nestPetItemMsg.Level; }
    }

    public int Exp
    {
        get { return nestPetItemMsg.Exp; }
    }

    /// <summary>
    /// Capped at MaxLevel: at Level 10 with MaxLevel 10 it stays 10, and NextScoreScale and
    /// NextCoinScale likewise read the max-level value.
    /// </summary>
    public int NextLevel
    {
        get { return Mathf.Min(Level + 1, nestPetItemUpgradeData.MaxLevel); }
    }

    public bool IsMaxLevel
    {
        get { return Level == NestPetItemUpgradeData.MaxLevel; }
    }

    public float ScoreScale
    {
        get { return nestPetItemUpgradeData.ScoreScaleColumn.GetValue(Level); }
    }

    public float CoinScale
    {
        get { return nestPetItemUpgradeData.CoinScaleColumn.GetValue(Level); }
    }

    public float NextScoreScale
    {
        get { return nestPetItemUpgradeData.ScoreScaleColumn.GetValue(Math.Min(nestPetItemUpgradeData.MaxLevel, Level + 1)); }
    }

    public float NextCoinScale
    {
        get { return nestPetItemUpgradeData.CoinScaleColumn.GetValue(Math.Min(nestPetItemUpgradeData.MaxLevel, Level + 1)); }
    }

    public bool ShowRedPoint
    {
        get { return showRedPoint; }
        set { SetProperty(ref showRedPoint, value); }
    }

    #region Common Property

    public string ItemID
    {
        get { return nestPetItemData.ItemID; }
    }

    public string Name
    {
        get { return nestPetItemData.Name; }
    }

    public string GradeImageName
    {
        get { return PlayerCharacter.GetGradeIconName(nestPetItemData.Grade); }
    }

    public ItemType ModelItemType
    {
        get { return nestPetItemData.ItemType; }
    }

    public WeaponSlot ItemGrade
    {
        get { return nestPetItemData.Grade; }
    }

    public string NameDesc
    {
        get { return nestPetItemData.NameDesc; }
    }

    public string GradeItemImageName
    {
        get { return PlayerCharacter.GetItemGradeIconName(nestPetItemData.Grade); }
    }

    public ICommand SelectCommand
    {
        get { return selectCommand; }
        set { SetProperty(ref selectCommand, value); }
    }

    public ICommand UpgradeCommand
    {
        get { return upgradeCommand; }
        set { SetProperty(ref upgradeCommand, value); }
    }

    public ICommand EquipCommand
    {
        get { return equipCommand; }
        set { SetProperty(ref equipCommand, value); }
    }

    public ICommand UpStarCommand
    {
        get { return upStarCommand; }
        set { SetProperty(ref upStarCommand, value); }
    }

    #endregion Common Property

    public int Index
    {
        get;
        set;
    }

    public string IconBgName
    {
        get { return string.Empty; }
    }

    public string Grade
    {
        get { return PlayerCharacter.GetGradeIconName(nestPetItemData.Grade); }
    }
	
	/// <summary>
	/// msg must be non-null, since its Level is read at once to sync the skill model. After that,
	/// the subscription keeps the skill level in step with later level changes.
	/// </summary>
	public void SetPetItemModelMsg(PetItem msg)
	{
        nestPetItemMsg = msg;
        NotifyPropertyChanged("IsOwnItem");
        NotifyPropertyChanged("IsLock");
        NotifyPropertyChanged("IsNew");

        petSkillModel.Level = nestPetItemMsg.Level;
        nestPetItemMsg.PropertyChanged += new Action<object, string>(nestPetItemMsg_PropertyChanged);
	}

    /// <summary>
    /// A level change pushes the new level into the skill model and asks GameDataManager to refresh
    /// when an instance exists; an IsNew change is relayed. Other message properties raise nothing
    /// here, so this handler does not refresh bindings on Level, Exp or IsOwnItem.
    /// </summary>
    void nestPetItemMsg_PropertyChanged(object obj, string propertyName)
    {
        //升级
        if (propertyName == "Level")
        {
            petSkillModel.Level = nestPetItemMsg.Level;
            if(GameDataManager.GetInstance() != null)
            {
                GameDataManager.GetInstance().Refresh();
            }
        }
        //是否新获得
        else if (propertyName == "IsNew")
        {
            NotifyPropertyChanged("IsNew");
        }
    }

    /// <summary>
    /// Resolves its lookups by the pet's ItemID, FragmentPayment.ItemID and SkillID, so
    /// FragmentPayment must be non-null. The skill's MaxLevel is tied to the pet's upgrade
    /// MaxLevel.
    /// </summary>
    private void InitData()
    {
        GameDataSet gameData = GameDataSet.Instance;
        nestPetItemUpgradeData = gameData.GetPetItemUpgradeData(nestPetItemData.ItemID);
        nestBuyFragmentItemData = gameData.GetFragmentItemData(nestPetItemData.FragmentPayment.ItemID);
        //宠物技能数据
        PetSkillData petSkillData = gameData.GetPetSkillData(nestPetItemData.SkillID);
        petSkillModel = new PetSkillModel(petSkillData);
        petSkillModel.MaxLevel = NestPetItemUpgradeData.MaxLevel;
    }

    /// <summary>
    /// Reads the experience column for the given level, not for the pet's current level.
    /// </summary>
    public int ExpNeeded(int level)
    {
        return nestPetItemUpgradeData.ExpColumn.GetValue(level);
    }

    /// <summary>
    /// Adds this pet's contribution on top of whatever the source model already holds, so several
    /// modifiers stack. For example, a ScoreScale parameter of 0.2 plus a pet ScoreScale of 0.1
    /// becomes 0.3. A revive skill also adds one to DeadBoostTime.
    /// </summary>
    public void Modify(GameDataSourceModel sourceModel)
    {
        //宠物升级的积分和金币
        float value = sourceModel.GetFloatParameter(ModifyDataType.ScoreScale);
        sourceModel.SetFloatParameter(value + ScoreScale, ModifyDataType.ScoreScale);
        value = sourceModel.GetFloatParameter(ModifyDataType.CoinScale);
        sourceModel.SetFloatParameter(value + CoinScale, ModifyDataType.CoinScale);

        //复活增加时间
        if (petSkillModel.IsReviveSkill)
        {
            value = sourceModel.GetFloatParameter(ModifyDataType.DeadBoostTime);
            sourceModel.SetFloatParameter(value + 1, ModifyDataType.DeadBoostTime);
        }
    }

    public IList<ISkillModel> GetSkillItemList()
    {
        return null;
    }

    /// <summary>
    /// Owned pets come first, then higher Grade; unlike accessories there is no exclusivity tier.
    /// The null-model and rethrow behaviour matches the accessory comparer.
    /// </summary>
    public int CompareTo(object obj)
    {
        try
        {
        PetItemModel model = obj as PetItemModel;
        if (IsOwnItem && !model.IsOwnItem)
        {
            return -1;
        }
        else if (!IsOwnItem && model.IsOwnItem)
        {
            return 1;
        }

        if (nestPetItemData.Grade < model.NestPetItemData.Grade)
        {
            return 1;
        }
        else if (nestPetItemData.Grade > model.NestPetItemData.Grade)
        {
            return -1;
        }

        return 0;
        }
        catch (Exception exception)
        {
            throw new Exception(exception.Message);
        }
    }
}
