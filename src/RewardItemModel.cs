/*
 * Bindable card model for one reward item, giving its icon, frame, names, descriptions and count
 * to views. SetRewardItemBaseInfo looks up the item's data in GameDataSet by ItemType and fills
 * these fields, choosing the frame from the item's grade. The Count setter keeps IsShowCount and
 * CollectCount in step with the count. ShowRewardDetailCommand opens an info popup built from the
 * current fields. Most fields are written directly rather than through their setters, so
 * ForceRefreshItemInfo exists to re-announce every property after such writes.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public class RewardItemModel : BaseItemModel
{
    private ItemType itemType;
    /// <summary>
    /// Only Currency (Coin) and Fragment set this in SetRewardItemBaseInfo; other types keep the
    /// default or a value assigned from outside.
    /// </summary>
    private ItemFlyManager.TargetType targetType;
    private string itemID;
    private bool isExtra;
    private string frameName;
    private string iconName;
    private string iconBGName;
    private string name;
    private string nameFormat;
    private string desc;
    private string levelDesc;
    private string bagDesc;
    /// <summary>
    /// Text form of the count, rewritten by the Count setter whenever the count changes.
    /// </summary>
    private string collectCount;
    private bool canUseDetailCommand = false;
    private bool canUseGlowBg = false;
    private bool isGetReward = false;
    private bool isExtraGive = false;
    /// <summary>
    /// Created up front so a binding has a trigger object before any other is assigned.
    /// </summary>
    private AnimatorTrigger isScaleAnimate = new AnimatorTrigger();
    private bool enableSpringAnimation = false;
    private bool isShowCount;
    private bool isSGrade = false;
    private string fxName;
    private int count;
    /// <summary>
    /// Nothing in this class sets it; it is written only through its property from outside.
    /// </summary>
    private int preOwnItemCount;
    private ICommand flyFinishCommand;
    private AnimatorTrigger flyEvent = new AnimatorTrigger();
    private ICommand showRewardDetailCommand = null;
     
    /// <summary>
    /// Leaves every field at its default, including a null ShowRewardDetailCommand, until one of
    /// the SetRewardItemInfo overloads runs.
    /// </summary>
    public RewardItemModel()
    {

    }
    /// <summary>
    /// Sets only the icon and count; no data lookup happens, so the type stays at its default and
    /// the name and descriptions stay null.
    /// </summary>
    public RewardItemModel(string iconName, int count)
    {
        IconName = iconName;
        Count = count;
        ShowRewardDetailCommand = new RelayCommand(ClickIconAction);
    }

    public RewardItemModel(string id, string icoName, int count)
    {
        ItemID = id;
        IconName = icoName;
        Count = count;
        ShowRewardDetailCommand = new RelayCommand(ClickIconAction);
    }

    /// <summary>
    /// Takes the full lookup path through SetRewardItemInfo with extra left false.
    /// </summary>
    public RewardItemModel(Reward data)
    {
        SetRewardItemInfo(data.ItemType, data.ItemID, data.Amount);
    }

    #region properties
    
    /// <summary>
    /// 物品类型
    /// </summary>
    public override ItemType ItemType
    {
        get
        {
            return itemType;
        }
    }

    /// <summary>
    /// 目标 物品飞行目标
    /// </summary>
    public ItemFlyManager.TargetType TargetType
    {
        get { return targetType; }
        set
        {
            SetProperty(ref targetType, value, "TargetType");
        }
    }

    /// <summary>
    /// 物品ID
    /// </summary>
    public override string ItemID
    {
        get
        {
            return itemID;
        }
        // Writes the field directly with no change notification, unlike most setters here.
        set
        {
            itemID = value;
        }
    }

    /// <summary>
    /// 奖励卡片类型, 是否是额外奖励
    /// </summary>
    public bool IsExtra
    {
        get { return isExtra; }
        set
        {
            SetProperty(ref isExtra, value, "IsExtra");
        }
    }

    /// <summary>
    /// 物品卡片背景/边框
    /// </summary>
    public string FrameName
    {
        get
        {
            return frameName;
        }

        set
        {
            SetProperty(ref frameName, value, "FrameName");
        }
    }

    /// <summary>
    /// 物品图标名
    /// </summary>
    public override string IconName
    {
        get { return iconName; }
        set
        {
            SetProperty(ref iconName, value, "IconName");
        }
    }
    /// <summary>
    /// 物品图标背景名
    /// </summary>
    public string IconBGName { get { return iconBGName; } set { SetProperty(ref iconBGName, value, "IconBGName"); } }

    /// <summary>
    /// 名称
    /// </summary>
    public override string Name
    {
        get
        {
            return name;
        }
        set
        {
            SetProperty(ref name, value, "Name");
        }
    }
    public string NameFormat
    {
        get { return nameFormat; }
        set
        {
            SetProperty(ref nameFormat, value, "NameFormat");
        }
    }

    /// <summary>
    /// FlyFinish
    /// </summary>
    public ICommand FlyFinishCommand
    {
        get { return flyFinishCommand; }
        set
        {
            SetProperty(ref flyFinishCommand, value, "FlyFinishCommand");
        }
    }
    /// <summary>
    /// ShowRewardDetail
    /// </summary>
    public ICommand ShowRewardDetailCommand
    {
        get { return showRewardDetailCommand; }
        set
        {
            SetProperty(ref showRewardDetailCommand, value, "ShowRewardDetailCommand");
        }
    }

    /// <summary>
    /// 物品描述 WelcomeBack用，显示《xxx》的碎片
    /// </summary>
    public string Desc
    {
        get { return desc; }
        set
        {
            SetProperty(ref desc, value, "Desc");
        }
    }
    /// <summary>
    /// 物品备注 奖励卡片返回的 碎片用
    /// </summary>
    public string LevelDesc
    {
        get { return levelDesc; }
        set
        {
            SetProperty(ref levelDesc, value, "LevelDesc");
        }
    }
    /// <summary>
    /// 物品备注 详情展示描述
    /// </summary>
    public string BagDesc
    {
        get { return bagDesc; }
        set
        {
            SetProperty(ref bagDesc, value, "BagDesc");
        }
    }
    /// <summary>
    /// 数量文本
    /// </summary>
    public string CollectCount
    {
        get { return collectCount; }
        set
        {
            SetProperty(ref collectCount, value, "CollectCount");
        }
    }
    /// <summary>
    /// 是否可以使用详情
    /// </summary>
    public bool CanUseDetailCommand
    {
        get { return canUseDetailCommand; }
        set
        {
            SetProperty(ref canUseDetailCommand, value, "CanUseDetailCommand");
        }
    }
    /// <summary>
    /// 是否使用光效背景
    /// </summary>
    public bool CanUseGlowBg
    {
        get { return canUseGlowBg; }
        set
        {
            SetProperty(ref canUseGlowBg, value, "CanUseGlowBg");
        }
    }
    /// <summary>
    /// 领取状态
    /// </summary>
    public bool IsGetReward
    {
        get { return isGetReward; }
        set
        {
            SetProperty(ref isGetReward, value, "IsGetReward");
        }
    }
    /// <summary>
    /// 是否额外领取
    /// </summary>
    public bool IsExtraGive
    {
        get { return isExtraGive; }
        set
        {
            SetProperty(ref isExtraGive, value, "IsExtraGive");
        }
    }
    /// <summary>
    /// 缩放动画
    /// </summary>
    public AnimatorTrigger IsScaleAnimate
    {
        get { return isScaleAnimate; }
        set
        {
            SetProperty(ref isScaleAnimate, value, "IsScaleAnimate");
        }
    }
    public bool EnableSpringAnimation
    {
        get { return enableSpringAnimation; }
        set
        {
            SetProperty(ref enableSpringAnimation, value, "EnableSpringAnimation");
        }
    }
    /// <summary>
    /// 是否显示数量
    /// </summary>
    public bool IsShowCount
    {
        get { return isShowCount; }
        set
        {
            SetProperty(ref isShowCount, value, "IsShowCount");
        }
    }
    public bool IsSGrade
    {
        get { return isSGrade; }
        set
        {
            SetProperty(ref isSGrade, value, "IsSGrade");
        }
    }
    public string FxName
    {
        get { return fxName; }
        set
        {
            SetProperty(ref fxName, value, "FxName");
        }
    }
    /// <summary>
    /// 卡片PVE飞行效果
    /// </summary>
    public AnimatorTrigger FlyEvent
    {
        get { return flyEvent; }
        set
        {
            SetProperty(ref flyEvent, value, "FlyEvent");
        }
    }
    /// <summary>
    /// 数量
    /// </summary>
    public int Count
    {
        get { return count; }
        set
        {
            // The follow-up runs only when SetProperty reports a change; for example, setting 3 on
            // a count of 0 makes IsShowCount true and CollectCount "3".
            if (SetProperty(ref count, value, "Count"))
            {
                // Only zero hides the count; a negative amount is still shown.
                IsShowCount = count != 0;
                CollectCount = count.ToString();
            }
        }
    }
    /// <summary>
    /// 使用道具前的数量
    /// </summary>
    public int PreOwnItemCount
    {
        get { return preOwnItemCount; }
        set
        {
            SetProperty(ref preOwnItemCount, value, "PreOwnItemCount");
        }
    }
    /// <summary>
    /// 当前道具数量
    /// </summary>
    public int OwnItemCount
    {
        get
        {
            return ItemCount();
        }
    }
    /// <summary>
    /// 通知卡片显示信息 名称x数量
    /// </summary>
    public string FormatNameCount { get { return string.Format("{0}x{1}", name, count); } }
    #endregion

    #region Methods
    /// <summary>
    /// 显示信息弹窗
    /// </summary>
    private void ClickIconAction()
    {
        // Reads the fields when clicked, so the popup shows whatever values were set last.
        InstanceManager.Instance.itemInfoViewModel.PopItemInfoMessageBox(iconName, iconBGName, name, bagDesc, canUseGlowBg);
    }
    /// <summary>
    /// 复制卡片信息
    /// </summary>
    /// <param name="other"></param>
    public void SetRewardItemInfo(RewardItemModel other)
    {
        // Copies display state from another card, but keeps this instance's own itemType, bagDesc,
        // targetType, canUseGlowBg and isSGrade.
        itemID = other.itemID;
        IconName = other.IconName;
        iconBGName = other.iconBGName;
        name = other.name;
        desc = other.desc;
        levelDesc = other.levelDesc;
        collectCount = other.collectCount;
        canUseDetailCommand = other.canUseDetailCommand;
        // Assigning the field bypasses the Count setter, which is why collectCount above and
        // isShowCount below are copied explicitly.
        count = other.count;
        isShowCount = other.isShowCount;
        frameName = other.frameName;
        isExtra = other.isExtra;
        // A fresh command bound to this instance, so the popup shows this card's fields rather
        // than the source card's.
        ShowRewardDetailCommand = new RelayCommand(ClickIconAction);
    }
    /// <summary>
    /// 根据道具信息赋值
    /// </summary>
    /// <param name="itemType"></param>
    /// <param name="itemID"></param>
    /// <param name="amount"></param>
    /// <param name="extra"></param>
    public void SetRewardItemInfo(ItemType itemType, string itemID, int amount, bool extra = false)
    {
        // Only turns the extra flag on; passing false leaves any earlier value. The field is
        // written directly, so no change is raised.
        if (extra)
        {
            isExtra = extra;
        }
        // The command is created before the lookup so it exists even when the lookup leaves the
        // card unfilled.
        ShowRewardDetailCommand = new RelayCommand(ClickIconAction);
        SetRewardItemBaseInfo(itemType, itemID, amount);
    }
    /// <summary>
    /// 返回道具资源处理
    /// </summary>
    public void RewardItemIdentify()
    {
        // Only Heart and Currency are handled; each takes its count from the table entry's Amount
        // instead of the amount stored earlier. Other types are left unchanged.
        if (itemType == ItemType.Heart)
        {
            HeartItemData data = GameDataSet.Instance.GetHeartItemData(itemID);
            IconName = "Icon_tili";
            Count = data.Amount;
        }
        else if (itemType == ItemType.Currency)
        {
            CurrencyItemData data = GameDataSet.Instance.GetCurrencyItemData(itemID);
            Count = data.Amount;
            if (data.CurrencyType == CurrencyType.Gold)
            {
                IconName = "icon_item_gold";
            }
            else
            {
                IconName = "icon_Shop_diamonds_1";
            }

            // Example: a currency entry with Amount 100 whose Extra entry has Amount 20 ends with
            // Count 120 and CollectCount "120"; an Extra ID with no entry adds nothing.
            if (!string.IsNullOrEmpty(data.Extra))
            {
                //货币 + 额外货币
                CurrencyItemData item = GameDataSet.Instance.GetCurrencyItemData(data.Extra);
                if (item != null)            {
                    Count += item.Amount;
                }
            }
        }
    }
    /// <summary>
    ///设置道具信息 
    /// </summary>
    /// <param name="itemType"></param>
    /// <param name="itemID"></param>
    /// <param name="amount"></param>
    public void SetRewardItemBaseInfo(ItemType itemType, string itemID, int amount)
    {
        GameDataSet gameDataSet = GameDataSet.Instance;
        // Type and ID are stored before the switch, so they are kept even when a case fills
        // nothing or returns early.
        this.itemType = itemType;
        this.itemID = itemID;
        switch (itemType)
        {
            case ItemType.Currency:
                {
                    CurrencyItemData data = gameDataSet.GetCurrencyItemData(itemID);
                    // In each case, only IconName, Count, TargetType and FrameName go through
                    // setters; the other fields are written directly and need ForceRefreshItemInfo
                    // to reach views.
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    name = data.Name;
                    Count = amount;
                    desc = data.Description;
                    canUseGlowBg = false;
                    levelDesc = GameDataSet.GetHintText("CurrencyLevelDesc");
                    bagDesc = data.Description;
                    SetFrameNameWithGrade(WeaponSlot.C);
                    TargetType = ItemFlyManager.TargetType.Coin;
                }
                break;
            case ItemType.Heart:
                {
                    // Heart uses a fixed icon and built-in text instead of a table lookup, and
                    // sets no TargetType.
                    IconName = "Icon_tili";
                    iconBGName = string.Empty;
                    name = "体力";
                    levelDesc = GameDataSet.GetHintText("HeartLevelDesc");
                    desc = "故事模式消耗的体力";
                    Count = amount;
                    bagDesc = desc;
                    canUseGlowBg = false;
                    SetFrameNameWithGrade(WeaponSlot.C);
                }
                break;
            case ItemType.Character:
                {
                    CharacterItemData data = gameDataSet.GetCharacterItemData(itemID);
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    // A character card shows its Description as its name.
                    name = data.Description;
                    canUseGlowBg = false;
                    levelDesc = GameDataSet.GetHintText("CharacterLevelDesc");
                    desc = data.Description;
                    bagDesc = data.BagDescription;
                    Count = amount;
                    // True only for grade S; SS and every other grade give false. Only Character,
                    // Pet and Accessory write this flag, so other types keep its previous value.
                    isSGrade = data.Grade == WeaponSlot.S;
                    SetFrameNameWithGrade(data.Grade);
                }
                break;
            case ItemType.PowerUpItem:
                {
                    PowerUpItemData data = gameDataSet.GetPowerUpItemData(itemID);
                    // A missing entry is logged and leaves the card unfilled.
                    if (data == null)
                    {
                        Debug.LogError("PowerUpItemData is null. PowerUpItemData = " + itemID);
                        break;
                    }
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    name = data.Name;
                    canUseGlowBg = false;
                    levelDesc = GameDataSet.GetHintText("PowerUpItemLevelDesc");
                    desc = data.Description;
                    bagDesc = data.BagDescription;
                    Count = amount;
                    SetFrameNameWithGrade(WeaponSlot.C);
                }
                break;
            case ItemType.PickUpItem:
                {
                    PickUpItemData data = gameDataSet.GetPickUpItemData(itemID);
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    name = data.Name;
                    canUseGlowBg = false;
                    levelDesc = GameDataSet.GetHintText("PickUpItemLevelDesc");
                    desc = data.Description;
                    bagDesc = data.BagDescription;
                    Count = amount;
                    SetFrameNameWithGrade(WeaponSlot.C);
                }
                break;
            case ItemType.Weapon:
                {
                    WeaponItemData data = gameDataSet.GetWeaponItemData(itemID);
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    name = data.Name;
                    canUseGlowBg = false;
                    // A weapon's level text is its bag description rather than a hint text.
                    levelDesc = data.BagDescription;
                    desc = data.Description;
                    bagDesc = data.BagDescription;
                    Count = amount;
                    SetFrameNameWithGrade(data.Grade);
                }
                break;
            case ItemType.Pet:
                {
                    PetItemData data = gameDataSet.GetPetItemData(itemID);
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    name = data.NameDesc;
                    canUseGlowBg = false;
                    levelDesc = GameDataSet.GetHintText("PetLevelDesc");
                    desc = data.Description;
                    bagDesc = data.BagDescription;
                    Count = amount;
                    isSGrade = data.Grade == WeaponSlot.S;
                    SetFrameNameWithGrade(data.Grade);
                }
                break;
            case ItemType.Fragment:
                {
                    FragmentItemData data = gameDataSet.GetFragmentItemData(itemID);
                    if (data == null)
                    {
                        Debug.LogError("fragmentItemData is null. fragmentItemData = " + itemID);
                        // Returning here has the same effect as break, since nothing follows the
                        // switch.
                        return;
                    }
                    IconName = data.IconName;
                    iconBGName = data.IconBGName;
                    name = data.Name;
                    Count = amount;
                    desc = data.Description;
                    bagDesc = data.BagDesc;
                    SetFrameNameWithGrade(data.Grade);
                    levelDesc = GameDataSet.GetHintText("FragmentLevelDesc");
                    // Only pet fragments get the glow background.
                    if (data.Type == FragmentType.Pet)
                    {
                        canUseGlowBg = true;
                    }
                    else
                    {
                        canUseGlowBg = false;
                    }
                    TargetType = ItemFlyManager.TargetType.Fragment;
                }
                break;
            // These three types keep only the type and ID just stored; all display fields stay as
            // they were.
            case ItemType.Gachabox:
                break;
            case ItemType.Package:
                break;
            case ItemType.FeatureUnlock:
                break;
            case ItemType.SpecialItem:
                {
                    SpecialItemData data = gameDataSet.GetSpecialItemData(itemID);
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    name = data.Name;
                    canUseGlowBg = false;
                    levelDesc = GameDataSet.GetHintText("SpecialItemLevelDesc");
                    desc = data.Description;
                    bagDesc = data.BagDescription;
                    Count = amount;
                    SetFrameNameWithGrade(WeaponSlot.C);
                }
                break;
            case ItemType.Accessory:
                {
                    // Accessory sets no levelDesc and no TargetType.
                    AccessoryItemData data = gameDataSet.GetAccessoryData(itemID);
                    IconName = data.IconName;
                    iconBGName = string.Empty;
                    name = data.Description;
                    desc = data.Description;
                    canUseGlowBg = false;
                    bagDesc = data.BagDescription;
                    Count = amount;
                    isSGrade = data.Grade == WeaponSlot.S;
                    SetFrameNameWithGrade(data.Grade);
                }
                break;
            default:
                // An unlisted type only logs a warning; type and ID were already stored.
                Debug.LogWarning("Invalid ItemType.");
                break;
        }
    }

    /// <summary>
    /// Each grade has its own frame name, while C and any unlisted grade share the default
    /// "BG_icon1". The value goes through the FrameName setter.
    /// </summary>
    private void SetFrameNameWithGrade(WeaponSlot grade)
    {
        switch (grade)
        {
            case WeaponSlot.SS:
                FrameName = "BG_icon1_5";
                break;
            case WeaponSlot.S:
                FrameName = "BG_icon1_6";
                break;
            case WeaponSlot.A:
                FrameName = "BG_icon1_3";
                break;
            case WeaponSlot.B:
                FrameName = "BG_icon1_4";
                break;
            case WeaponSlot.C:
                FrameName = "BG_icon1";
                break;
            default:
                FrameName = "BG_icon1";
                break;
        }
    }

    public void ForceRefreshItemInfo()
    {
        // Re-announces every property, so views pick up values that SetRewardItemInfo and
        // SetRewardItemBaseInfo wrote straight to fields.
        NotifyAllPropertiesChanged();
    }
    #endregion
}
