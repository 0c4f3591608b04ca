/*
 * Drives the pet selection screen as a bindable view model: it exposes the selected pet's stats,
 * skill, cost and experience texts as properties, and commands for selecting, buying, upgrading
 * and rotating pets. Start builds the commands and three pet food models from bag data, then
 * registers them and itself as binding sources. Entering the PetPanel state picks an initial pet
 * and subscribes to server replies; leaving it clears the preview and selection and unsubscribes.
 * Changing any food selection count recomputes a preview of the level, experience and gold the
 * chosen food would give, switching commandState between Normal and Preview. Most getters read
 * currentSelectPet without a null check, so they are meaningful only while a pet is selected.
 */
using UnityEngine;
using System.Collections;
using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.Shared.Setting;

/// <summary>
/// Implements ISelectCondition through CheckCanSelect and CheckIsOwn, and IViewTestHandler through
/// Init and Release, which repeat the selection setup and teardown of EnterMenu and ExitMenu
/// without the camera and model changes.
/// </summary>
public class ChoosePetViewModel : BindableMonoBehaviour, ISelectCondition, IViewTestHandler
{
    /// <summary>
    /// Player message property names that affect affordability; PlayerMsg_PropertyChanged compares
    /// incoming names against these to refresh the gold cost texts.
    /// </summary>
    private const string GoldPropertyName = "Gold";
    private const string DiamondPropertyName = "Diamond";

    /// <summary>
    /// Normal means the selected food gives no experience; Preview means at least one food count
    /// gives experience. UpdatePreviewData sets it, and several text getters switch on it.
    /// </summary>
    public enum CommandState
    {
        Normal,
        Preview,
    }

    /// <summary>
    /// Kept false until EnterMenu or Init finishes, so the selection made while entering the screen
    /// plays no confirm sound; later selections do.
    /// </summary>
    private bool canPlaySelectAudio = false;

    /// <summary>
    /// Fired once per successful level upgrade reply, after the per-food effects.
    /// </summary>
    private AnimatorTrigger upgradeFxEvent = new AnimatorTrigger();

    public AnimatorTrigger UpgradeFxEvent
    {
        get { return upgradeFxEvent; }
        set { SetProperty(ref upgradeFxEvent, value, "UpgradeFxEvent"); }
    }

    #region 模型属性

    public string AvatarName
    {
        get { return currentSelectPet.NestPetItemData.AssetName; }
    }

    public string IconName
    {
        get { return currentSelectPet.IconName; }
    }

    public string Name
    {
        get { return currentSelectPet.NestPetItemData.Name; }
    }

    /// <summary>
    /// An unowned pet reports its upgrade table's MaxLevel, so the screen shows the stats it would
    /// reach at full level; an owned pet reports its stored level.
    /// </summary>
    public int Level
    {
        get
        {
            return currentSelectPet.IsOwnItem ?
                currentSelectPet.NestPetItemMsg.Level : currentSelectPet.NestPetItemUpgradeData.MaxLevel;
        }
    }

    public int MaxLevel
    {
        get { return currentSelectPet.NestPetItemUpgradeData.MaxLevel; }
    }

    /// <summary>
    /// Unowned pets count as max level, which also makes NextLevel equal MaxLevel and hides upgrade
    /// progress.
    /// </summary>
    public bool IsMaxLevel
    {
        get
        {
            return currentSelectPet.IsOwnItem ? currentSelectPet.IsMaxLevel : true;
        }
    }

    /// <summary>
    /// Reads the pet model's own max-level flag directly, without the ownership check that
    /// IsMaxLevel applies.
    /// </summary>
    public bool IsShowPetFood
    {
        get
        {
            return currentSelectPet.IsMaxLevel;
        }
    }

    /// <summary>
    /// Capped at MaxLevel: with Level 10 and MaxLevel 10 it stays 10 rather than 11.
    /// </summary>
    public int NextLevel
    {
        get { return Mathf.Min(MaxLevel, Level + 1); }
    }

    public string LevelInfo
    {
        get
        {
            if (!currentSelectPet.IsOwnItem)
            {
                return string.Format("{0}/{1}", Level, MaxLevel);
            }
            return string.Format("{0}/{1}", Level, MaxLevel);
        }
    }

    public string GradeImageName
    {
        get
        {
            return currentSelectPet.GradeImageName;
        }
    }

    public bool IsLock
    {
        get { return currentSelectPet.IsLock; }
    }

    /// <summary>
    /// A price of zero returns a fixed literal; any other price fills the BtnBuyEmojiText hint
    /// template with the buy icon name as argument 0 and the price as argument 1.
    /// </summary>
    public string DirectBuyCostString
    {
        get
        {
            int price = currentSelectPet.BuyCostPrice;
            if (price == 0)
            {
                return "免费";
            }
            else
            {
                string btnBuyEmojiText = GameDataSet.GetHintText("BtnBuyEmojiText");
                return string.Format(btnBuyEmojiText, currentSelectPet.BuyPetIconName, price);
            }
        }
    }

    /// <summary>
    /// True when the pet's item id matches the selected pet id stored in the player message.
    /// </summary>
    public bool IsEquiped
    {
        get { return currentSelectPet.NestPetItemMsg.ItemID == PlayerCharacter.Instance.PlayerMsg.SelectedPet; }
    }

    public string UpgradeCostType
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(CurrencyType.Gold);
        }
    }

    public string FragmentBuyPetIconBgName
    {
        get { return currentSelectPet.NestBuyFragmentItemData.IconBGName; }
    }

    public string FragmentBuyPetIconName
    {
        get { return currentSelectPet.NestBuyFragmentItemData.IconName; }
    }

    /// <summary>
    /// Builds owned/required text for buying with fragments: owning 3 of 10 gives the 3 wrapped in
    /// a rich-text color tag, then /10; owning 10 or more gives plain text. The required amount is
    /// the fragment payment price truncated to int.
    /// </summary>
    public string FragmentBuyPetCountDesc
    {
        get
        {
            int currentCount = BagManager.Instance.GetFragmentItemCount(currentSelectPet.NestBuyFragmentItemData.ItemID);
            int allCount = (int)currentSelectPet.NestPetItemData.FragmentPayment.Prices;
            string countInfo = string.Empty;
            if (currentCount >= allCount)
            {
                countInfo = string.Format("{0}/{1}", currentCount, allCount);
            }
            else
            {
                countInfo = string.Format("<color=#{0}>{1}</color>/{2}", "FF7970FF", currentCount, allCount);
            }
            return countInfo;
        }
    }

    /// <summary>
    /// Owned pets use their current multiplier; unowned pets read the score column at MaxLevel,
    /// matching the max-level display of Level.
    /// </summary>
    public float ScoreScale
    {
        get
        {
            if (currentSelectPet.IsOwnItem)
            {
                return currentSelectPet.ScoreScale;
            }
            return currentSelectPet.NestPetItemUpgradeData.ScoreScaleColumn.GetValue(currentSelectPet.NestPetItemUpgradeData.MaxLevel);
        }
    }

    /// <summary>
    /// Same ownership split as ScoreScale, for the coin multiplier.
    /// </summary>
    public float CoinScale
    {
        get
        {
            if (currentSelectPet.IsOwnItem)
            {
                return currentSelectPet.CoinScale;
            }
            return currentSelectPet.NestPetItemUpgradeData.CoinScaleColumn.GetValue(currentSelectPet.NestPetItemUpgradeData.MaxLevel);
        }
    }

    /// <summary>
    /// FactionIconName and FactionName read through FactionItem without a null check; this flag
    /// reports whether it is present.
    /// </summary>
    public bool IsHaveFaction
    {
        get { return currentSelectPet.NestPetItemData.FactionItem != null; }
    }

    public string FactionIconName
    {
        get { return currentSelectPet.NestPetItemData.FactionItem.IconName; }
    }

    public string FactionName
    {
        get
        {
            return currentSelectPet.NestPetItemData.FactionItem.Name;
        }
    }

    /// <summary>
    /// Fragment ids looked up by Start in this order: index 0 feeds smallPetFood, 1 normalPetFood
    /// and 2 bigPetFood.
    /// </summary>
    private string[] UpgradeFragments =
    {
        "PetFood_Small", "PetFood_Medium", "PetFood_Big"
    };

    private AnimatorTrigger upgradeAniamtorEvent = new AnimatorTrigger();
    public AnimatorTrigger UpgradeAniamtorEvent
    {
        get { return upgradeAniamtorEvent; }
        set { SetProperty(ref upgradeAniamtorEvent, value, "UpgradeAniamtorEvent"); }
    }

    private AnimatorTrigger levelChangeEvent = new AnimatorTrigger();
    public AnimatorTrigger LevelChangeEvent
    {
        get { return levelChangeEvent; }
        set { SetProperty(ref levelChangeEvent, value, "LevelChangeEvent"); }
    }

    #endregion

    #region 数据列表属性

    private int clickEquipButton = 0;
    public int ClickEquipButton
    {
        get { return clickEquipButton; }
        set { SetProperty(ref clickEquipButton, value, "ClickEquipButton"); }
    }

    private int clickBuyButton = 0;
    public int ClickBuyButton
    {
        get { return clickBuyButton; }
        set { SetProperty(ref clickBuyButton, value, "ClickBuyButton"); }
    }

    /// <summary>
    /// Chooses between Buy, Upgrade and MaxLevel button modes; only UpdateSelectCommandState writes
    /// it.
    /// </summary>
    private RoleViewModel.SelectCommandState selectCommandState;
    public RoleViewModel.SelectCommandState SelectCommandState
    {
        get { return selectCommandState; }
        set { SetProperty(ref selectCommandState, value, "SelectCommandState"); }
    }

    /// <summary>
    /// Holds the bag manager's own pet list, assigned by LoadData; each item's SelectCommand routes
    /// to SelectedPetItem.
    /// </summary>
    private ObservableList<PetItemModel> petItemList;
    public ObservableList<PetItemModel> PetItemList
    {
        get { return petItemList; }
        set { SetProperty(ref petItemList, value, "PetItemList"); }
    }

    //当前选中的直接用CurrentSelectPet

    private const string smallPetFoodBindName = "SmallPetFood";
    private const string normalPetFoodBindName = "NormalPetFood";
    private const string bigPetFoodBindName = "BigPetFood";

    /// <summary>
    /// Three food models created in Start and registered as binding sources under the names above;
    /// their CurrentSelectCount values drive both the upgrade preview and the upgrade request.
    /// </summary>
    private PetFoodItemModel smallPetFood;
    private PetFoodItemModel normalPetFood;
    private PetFoodItemModel bigPetFood;

    ObservableList<AbilityInfo> abilityList;

    #endregion

    #region 命令列表属性

    public ICommand SortPetCommand
    {
        get;
        private set;
    }

    public ICommand UpgradeCommond
    {
        get;
        private set;
    }

    public ICommand FinalUpgradeCommand
    {
        get;
        private set;
    }

    public ICommand BuyCommond
    {
        get;
        private set;
    }

    public ICommand DirectBuyCommand
    {
        get;
        private set;
    }

    public ICommand LuckGrawCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// The left and right commands carry CanExecute checks based on the selected pet's Index; the
    /// rotate commands turn the model by rotateStep degrees.
    /// </summary>
    public ICommand LeftSelectedCommand { get; private set; }

    public ICommand RightSelectedCommand { get; private set; }

    public ICommand BackCommand { get; private set; }

    public ICommand AutoSelectCommand { get; private set; }

    public ICommand LeftRotateModelCommand { get; private set; }

    public ICommand RightRotateModelCommand { get; private set; }

    #endregion

    #region 宠物切换属性

    /// <summary>
    /// Set through SelectedPetItem and EnterMenu, cleared to null by ExitMenu and Release; nearly
    /// every getter dereferences it.
    /// </summary>
    private PetItemModel currentSelectPet = null;
    public PetItemModel CurrentSelectPet { get { return currentSelectPet; } }

    /// <summary>
    /// Recorded when the menu opens with an equipped pet and reset to null on exit.
    /// </summary>
    private PetItemModel currentEquipPet = null;

    #endregion

    #region 升级预览属性

    /// <summary>
    /// Level the pet would reach with the selected food, computed by UpdatePreviewData.
    /// </summary>
    public int TargetLevel
    {
        get { return targetLevel; }
        set { SetProperty(ref targetLevel, value, "TargetLevel"); }
    }

    /// <summary>
    /// Total experience of all selected food: Exp times count, summed over the three food models.
    /// </summary>
    public int ExpProvided
    {
        get { return expProvided; }
        set { SetProperty(ref expProvided, value, "ExpProvided"); }
    }

    /// <summary>
    /// Gold price of the selected food: Price times count, summed the same way.
    /// </summary>
    public int GoldCost
    {
        get { return goldCost; }
        set { SetProperty(ref goldCost, value, "GoldCost"); }
    }

    /// <summary>
    /// Compared against the player's current gold on each read; PlayerMsg_PropertyChanged
    /// re-notifies it when gold changes so the red marking tracks the balance.
    /// </summary>
    public string GoldCostDesc
    {
        get
        {
            if (GoldCost > PlayerCharacter.Instance.Gold)
            {
                return string.Format("<color=red>{0}</color>", GoldCost);
            }
            return GoldCost.ToString();
        }
    }

    public bool IsPreviewState { get { return commandState == CommandState.Preview; } }

    /// <summary>
    /// Experience the pet would hold within TargetLevel, paired with PreviewExpMax as the bar's
    /// denominator.
    /// </summary>
    public int PreviewExp
    {
        get { return previewExp; }
        set { SetProperty(ref previewExp, value, "PreviewExp"); }
    }

    public int PreviewExpMax
    {
        get { return previewExpMax; }
        set { SetProperty(ref previewExpMax, value, "PreviewExpMax"); }
    }

    /// <summary>
    /// Unowned pets show the max-level multiplier; owned pets show the stored preview target in
    /// Preview state and the model's next-level value otherwise. The setter writes the backing
    /// field even in Normal state, where the getter ignores it.
    /// </summary>
    public float TargetScoreScale
    {
        get
        {
            if (!currentSelectPet.IsOwnItem)
            {
                return currentSelectPet.NestPetItemUpgradeData.ScoreScaleColumn.GetValue(currentSelectPet.NestPetItemUpgradeData.MaxLevel);
            }
            return IsPreviewState ? targetScoreScale : currentSelectPet.NextScoreScale;
        }
        set { SetProperty(ref targetScoreScale, value, "TargetScoreScale"); }
    }

    public float TargetCoinScale
    {
        get
        {
            if (!currentSelectPet.IsOwnItem)
            {
                return currentSelectPet.NestPetItemUpgradeData.CoinScaleColumn.GetValue(currentSelectPet.NestPetItemUpgradeData.MaxLevel);
            }
            return IsPreviewState ? targetCoinScale : currentSelectPet.NextCoinScale;
        }
        set { SetProperty(ref targetCoinScale, value, "TargetCoinScale"); }
    }

    /// <summary>
    /// Unowned pets get a fixed literal. In Normal state it shows stored Exp over the requirement
    /// of the current level, or a literal at max level; in Preview it shows PreviewExp over
    /// PreviewExpMax, or a literal once TargetLevel reaches MaxLevel, inside a rich-text color tag.
    /// </summary>
    public string ExpDesc
    {
        get
        {
            if (!currentSelectPet.IsOwnItem)
            {
                return "满级";
            }
            switch (commandState)
            {
                case CommandState.Normal:
                    if (IsMaxLevel)
                    {
                        return "已达满级";
                    }
                    return string.Format("{0}/{1}", currentSelectPet.NestPetItemMsg.Exp,
                        currentSelectPet.ExpNeeded(currentSelectPet.Level));
                case CommandState.Preview:
                    if (TargetLevel == MaxLevel)
                    {
                        return string.Format("<color=#{0}>已达满级</color>", "32FF00FF");
                    }
                    return string.Format("<color=#{0}>{1}/{2}</color>", "32FF00FF", PreviewExp, PreviewExpMax);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Bar fill in 0..1: unowned pets show empty and max-level pets full. Normal uses stored Exp,
    /// for example 30 of a 120 requirement gives 0.25; Preview uses PreviewExp over PreviewExpMax.
    /// Clamp01 keeps over-full values at 1.
    /// </summary>
    public float ExpFillAmount
    {
        get
        {
            if (!currentSelectPet.IsOwnItem)
            {
                return 0;
            }
            if (IsMaxLevel)
            {
                return 1;
            }
            switch (commandState)
            {
                case CommandState.Normal:
                    return Mathf.Clamp01((float)currentSelectPet.NestPetItemMsg.Exp / currentSelectPet.ExpNeeded(currentSelectPet.Level));
                case CommandState.Preview:
                    return Mathf.Clamp01((float)PreviewExp / PreviewExpMax);
            }
            return 0;
        }
    }

    /// <summary>
    /// Preview state shows TargetLevel inside a color tag instead of Level, keeping MaxLevel as the
    /// right-hand value.
    /// </summary>
    public string LevelDesc
    {
        get
        {
            if (!currentSelectPet.IsOwnItem)
            {
                return string.Format("等级：{0}/{1}", Level, MaxLevel);
            }
            switch (commandState)
            {
                case CommandState.Normal:
                    return string.Format("等级：{0}/{1}", Level, MaxLevel);
                case CommandState.Preview:
                    return string.Format("等级：<color=#{0}>{1}</color>/{2}", "32FF00FF", TargetLevel, MaxLevel);
            }
            return string.Empty;
        }

    }

    /// <summary>
    /// Normal state shows a fixed prompt literal; Preview fills the UpgradeEmojiText template with
    /// a gold icon name and GoldCostDesc, so an unaffordable cost appears red inside it.
    /// </summary>
    public string UpgradeCostDesc
    {
        get
        {
            switch (commandState)
            {
                case CommandState.Normal:
                    return "选择材料";
                case CommandState.Preview:
                    string upgradeEmojiText = GameDataSet.GetHintText("UpgradeEmojiText");
                    return string.Format(upgradeEmojiText, "Icon_jinbi", GoldCostDesc);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// CNY payments concatenate the icon name and price directly; other currencies go through the
    /// BtnBuyEmojiText hint template.
    /// </summary>
    public string FinalUpgradeCostDesc
    {
        get
        {
            int price = currentSelectPet.FinalUpgradePrice;
            if (currentSelectPet.NestPetItemUpgradeData.FinalUpgradePayment.Currency == CurrencyType.CNY)
            {
                return string.Format("{0}{1}", currentSelectPet.FinalUpgradeIconName, price);
            }
            else
            {
                string btnBuyEmojiText = GameDataSet.GetHintText("BtnBuyEmojiText");
                return string.Format(btnBuyEmojiText, currentSelectPet.FinalUpgradeIconName, price);
            }
        }
    }

    public string SkillIconName
    {
        get { return currentSelectPet.PetSkillModel.SkillIconName; }
    }

    public string SkillName
    {
        get { return currentSelectPet.PetSkillModel.SkillDescName; }
    }

    /// <summary>
    /// Replace with a null replacement deletes every space from the description.
    /// </summary>
    public string SkillDesc
    {
        get { return currentSelectPet.PetSkillModel.SkillDescInfo.Replace(" ", null); }
    }

    public string TitleA
    {
        get { return currentSelectPet.PetSkillModel.TitleA; }
    }
    public bool EnableTitleA
    {
        get { return currentSelectPet.PetSkillModel.EnableTitleA; }
    }
    public string TitleB
    {
        get { return currentSelectPet.PetSkillModel.TitleB; }
    }
    public bool EnableTitleB
    {
        get { return currentSelectPet.PetSkillModel.EnableTitleB; }
    }

    /// <summary>
    /// Unowned pets show the maximum cool-down value, matching the max-level display used
    /// elsewhere.
    /// </summary>
    public string SkillCurrentValue
    {
        get
        {
            if (!currentSelectPet.IsOwnItem)
            {
                return string.Format(currentSelectPet.PetSkillModel.SkillCoolDownFormat, currentSelectPet.PetSkillModel.MaxCoolDownTime);
            }
            return string.Format(currentSelectPet.PetSkillModel.SkillCoolDownFormat, currentSelectPet.PetSkillModel.CoolDownTime);
        }
    }

    /// <summary>
    /// Preview state asks the skill model for the cool-down at TargetLevel; otherwise it shows the
    /// next-level value.
    /// </summary>
    public string SkillNextValue
    {
        get
        {
            if (IsPreviewState)
            {
                return string.Format(currentSelectPet.PetSkillModel.SkillCoolDownFormat, currentSelectPet.PetSkillModel.GetTargetCoolDown(TargetLevel));
            }
            else
            {
                return string.Format(currentSelectPet.PetSkillModel.SkillCoolDownFormat, currentSelectPet.PetSkillModel.NextCoolDownTime);
            }
        }
    }

    /// <summary>
    /// A null or empty para format hides the parameter text by returning an empty string.
    /// </summary>
    public string SkillCurrentPara
    {
        get
        {
            if (string.IsNullOrEmpty(currentSelectPet.PetSkillModel.SkillParaFormat))
            {
                return string.Empty;
            }
            if (!currentSelectPet.IsOwnItem)
            {
                return string.Format(currentSelectPet.PetSkillModel.SkillParaFormat, currentSelectPet.PetSkillModel.MaxSkillPara);
            }
            return string.Format(currentSelectPet.PetSkillModel.SkillParaFormat, currentSelectPet.PetSkillModel.SkillPara);
        }
    }

    public string SkillNextPara
    {
        get
        {
            if (string.IsNullOrEmpty(currentSelectPet.PetSkillModel.SkillParaFormat))
            {
                return string.Empty;
            }
            if (IsPreviewState)
            {
                return string.Format(currentSelectPet.PetSkillModel.SkillParaFormat, currentSelectPet.PetSkillModel.GetTargetPara(TargetLevel));
            }
            else
            {
                return string.Format(currentSelectPet.PetSkillModel.SkillParaFormat, currentSelectPet.PetSkillModel.NextSkillPara);
            }
        }
    }

    /// <summary>
    /// Unowned pets report both skill values as maxed, like IsMaxLevel.
    /// </summary>
    public bool IsCoolDownTimeMax
    {
        get
        {
            return currentSelectPet.IsOwnItem ? currentSelectPet.PetSkillModel.IsCoolDownTimeMax : true;
        }
    }

    public bool IsParaMax
    {
        get
        {
            return currentSelectPet.IsOwnItem ? currentSelectPet.PetSkillModel.IsParaMax : true;
        }
    }

    /// <summary>
    /// Degrees per rotate command press; public, so Unity serializes it and it can be tuned in the
    /// inspector.
    /// </summary>
    public float rotateStep = 10f;

    /// <summary>
    /// Write-only: the binding layer hands in the list's collection view, and SetCollectionView
    /// moves the sort comparer onto it.
    /// </summary>
    public ICollectionView CollectionView
    {
        set { SetCollectionView(value); }
    }

    #endregion

    #region Unity生命周期方法
    /// <summary>
    /// Order matters here: food models exist and are bound before LoadData fills PetItemList, and
    /// this object becomes a binding source only after its list is set. Each food model receives
    /// this instance, and its PropertyChanged is hooked so selection counts update the preview.
    /// </summary>
    private void Start()
    {
        SortPetCommand = new RelayCommand(SortPetAction);
        UpgradeCommond = new RelayCommand(ClickUpgradeButtonAction);
        FinalUpgradeCommand = new RelayCommand(FinalUpgradeButtonAction);
        BuyCommond = new RelayCommand(BuyPetAction);
        DirectBuyCommand = new RelayCommand(DirectBuyPetAction);
        LuckGrawCommand = new RelayCommand(EnterLotteryAction);
        LeftSelectedCommand = new RelayCommand(LeftSelectedHandler, CanLeftSelected);
        RightSelectedCommand = new RelayCommand(RightSelectedHandler, CanRightSelected);
        BackCommand = new RelayCommand(BackPanel);
        AutoSelectCommand = new RelayCommand(ClickAutoSelectAction, CheckCanAutoSelect);
        LeftRotateModelCommand = new RelayCommand(RotatePetModelLeft);
        RightRotateModelCommand = new RelayCommand(RotatePetModeRight);

        // Each food model starts from static fragment data plus the bag's current message for that
        // fragment id.
        var fragmentItemData = GameDataSet.Instance.GetFragmentItemData(UpgradeFragments[0]);
        smallPetFood = new PetFoodItemModel(fragmentItemData, this);
        smallPetFood.SetFragmentItemMsg(BagManager.Instance.GetFragmentMessage(UpgradeFragments[0]));
        smallPetFood.PropertyChanged += fragmentModel_PropertyChanged;

        fragmentItemData = GameDataSet.Instance.GetFragmentItemData(UpgradeFragments[1]);
        normalPetFood = new PetFoodItemModel(fragmentItemData, this);
        normalPetFood.SetFragmentItemMsg(BagManager.Instance.GetFragmentMessage(UpgradeFragments[1]));
        normalPetFood.PropertyChanged += fragmentModel_PropertyChanged;

        fragmentItemData = GameDataSet.Instance.GetFragmentItemData(UpgradeFragments[2]);
        bigPetFood = new PetFoodItemModel(fragmentItemData, this);
        bigPetFood.SetFragmentItemMsg(BagManager.Instance.GetFragmentMessage(UpgradeFragments[2]));
        bigPetFood.PropertyChanged += fragmentModel_PropertyChanged;

        BindUtility.AddSource(smallPetFood, smallPetFoodBindName);
        BindUtility.AddSource(normalPetFood, normalPetFoodBindName);
        BindUtility.AddSource(bigPetFood, bigPetFoodBindName);

        LoadData();

        BindUtility.AddSource(this, "PetViewModel");

        // EnterMenu and ExitMenu are registered as the enter and exit callbacks of the PetPanel
        // screen state; OnDestroy unregisters the same pair.
        ScreenStates.RegisterStateEvent("PetPanel", EnterMenu, ExitMenu);

        // These two subscriptions last for the object's lifetime and are removed in OnDestroy.
        PlayerCharacter.Instance.PlayerMsg.PropertyChanged += PlayerMsg_PropertyChanged;
        BagManager.Instance.FragmentItemList.CollectionChanged += FragmentItemList_CollectionChanged;
    }

    /// <summary>
    /// Only additions and removals in the bag's fragment list are handled; other actions leave the
    /// food models as they are. Each food model is rebound only when the bag now returns a
    /// different message object for its id.
    /// </summary>
    private void FragmentItemList_CollectionChanged(object arg1, NotifyCollectionChangedEventArgs arg2)
    {
        if (arg2.Action == NotifyCollectionChangedAction.Add || arg2.Action == NotifyCollectionChangedAction.Remove)
        {
            BagManager bm = BagManager.Instance;
            //这里不更新当前页面修改，因为页面更改的变化会在升级成功时统一更新
            FragmentItem updateMsg = bm.GetFragmentMessage(smallPetFood.ItemID);
            if (smallPetFood.NestFragmentMsg != updateMsg)
            {
                smallPetFood.SetFragmentItemMsg(updateMsg);
            }

            updateMsg = bm.GetFragmentMessage(normalPetFood.ItemID);
            if (normalPetFood.NestFragmentMsg != updateMsg)
            {
                normalPetFood.SetFragmentItemMsg(updateMsg);
            }

            updateMsg = bm.GetFragmentMessage(bigPetFood.ItemID);
            if (bigPetFood.NestFragmentMsg != updateMsg)
            {
                bigPetFood.SetFragmentItemMsg(updateMsg);
            }
        }
    }

    /// <summary>
    /// Mirrors Start: removes both event subscriptions, all four binding sources and the state
    /// callbacks, so the destroyed view model stops receiving updates.
    /// </summary>
    private void OnDestroy()
    {
        BagManager.Instance.FragmentItemList.CollectionChanged -= FragmentItemList_CollectionChanged;
        PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= PlayerMsg_PropertyChanged;
        BindUtility.RemoveSource(this);
        BindUtility.RemoveSource(smallPetFood);
        BindUtility.RemoveSource(normalPetFood);
        BindUtility.RemoveSource(bigPetFood);

        ScreenStates.UnregisterStateEvent("PetPanel", EnterMenu, ExitMenu);
    }

    /// <summary>
    /// GoldCostDesc reads the player's gold on each access, so a gold or diamond change re-notifies
    /// it and UpgradeCostDesc, which embeds it.
    /// </summary>
    private void PlayerMsg_PropertyChanged(object sender, string propertyName)
    {
        if (propertyName == GoldPropertyName || propertyName == DiamondPropertyName)
        {
            NotifyPropertyChanged("GoldCostDesc");
            NotifyPropertyChanged("UpgradeCostDesc");
        }
    }

    /// <summary>
    /// Looks for the item whose Index is one less than the current one and runs its SelectCommand,
    /// which goes through SelectedPetItem. Matching on Index rather than list position keeps
    /// navigation in Index order. With current Index 3 it selects Index 2; if none matches nothing
    /// happens.
    /// </summary>
    private void LeftSelectedHandler()
    {
        int leftIndex = currentSelectPet == null ? 0 : currentSelectPet.Index;

        foreach (var item in petItemList)
        {
            if (leftIndex - 1 == item.Index)
            {
                item.SelectCommand.Execute();
                break;
            }
        }
    }

    /// <summary>
    /// Disabled with no selection or an empty list, and at Index 0.
    /// </summary>
    private bool CanLeftSelected()
    {
        if (currentSelectPet == null)
        {
            return false;
        }
        if (this.petItemList.Count > 0)
        {
            return currentSelectPet.Index > 0;
        }
        return false;
    }

    /// <summary>
    /// With no selection rightIndex starts at -1, so the target becomes the item with Index 0;
    /// otherwise it picks Index plus one.
    /// </summary>
    private void RightSelectedHandler()
    {
        int rightIndex = currentSelectPet == null ? -1 : currentSelectPet.Index;

        foreach (var item in petItemList)
        {
            if (rightIndex + 1 == item.Index)
            {
                item.SelectCommand.Execute();
                break;
            }
        }
    }

    /// <summary>
    /// Enabled with no selection so the first right press picks Index 0; otherwise enabled while
    /// Index is below Count - 1, for example Index 4 in a list of 6.
    /// </summary>
    private bool CanRightSelected()
    {
        if (currentSelectPet == null)
        {
            return true;
        }
        if (this.petItemList.Count > 0)
        {
            return currentSelectPet.Index < petItemList.Count - 1;
        }
        return false;
    }

    private void EnterLotteryAction()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("LuckDrawPanel");
    }

    /// <summary>
    /// Null or empty asset names are skipped before asking the customization manager to swap the
    /// displayed pet.
    /// </summary>
    private void LoadPetModel(string avatarName)
    {
        if (string.IsNullOrEmpty(avatarName))
        {
            return;
        }
        CharacterCustomManager.GetInstance().ChangeSelectedPet(avatarName);
    }

    /// <summary>
    /// Exchange and direct buy replies share OnReplyExchangeItemEvent. Called from EnterMenu and
    /// Init and undone by UnregisterClientService, so these handlers are attached only while the
    /// screen is active.
    /// </summary>
    private void RegisterClientService()
    {
        ClientService service = ClientService.Instance;
        if (service != null)
        {
            service.ReplyExchangeItemEvent += OnReplyExchangeItemEvent;
            service.ReplyBuyItemEvent += OnReplyExchangeItemEvent;
            service.ReplyUpgradePetEvent += clientService_ReplyUpgradePetLevelEvent;
        }
    }

    private void UnregisterClientService()
    {
        ClientService service = ClientService.Instance;
        if (service != null)
        {
            service.ReplyExchangeItemEvent -= OnReplyExchangeItemEvent;
            service.ReplyBuyItemEvent -= OnReplyExchangeItemEvent;
            service.ReplyUpgradePetEvent -= clientService_ReplyUpgradePetLevelEvent;
        }
    }

    /// <summary>
    /// On success it refreshes food locks and the button mode for the newly owned pet, claims the
    /// reward for the current pet, re-sorts the view and re-notifies every property. Failures other
    /// than NotEnoughFragment and NotEnoughRuble show a toast with the result's hint text; those
    /// two produce no toast here.
    /// </summary>
    private void OnReplyExchangeItemEvent(InventoryResult result)
    {
        if (result == InventoryResult.Success)
        {
            UpdatePetFoodState();
            UpdateSelectCommandState();
            InstanceManager.Instance.generalReward.ClaimNewPet(currentSelectPet);
            RefreshView();
            NotifyAllPropertiesChanged();
        }
        else if (result != InventoryResult.NotEnoughFragment && result != InventoryResult.NotEnoughRuble)
        {
            InstanceManager instance = InstanceManager.Instance;
            if (instance)
            {
                instance.toast.ShowGeneralText(GameDataSet.Instance.GetInventoryResultHintText(result));
            }
        }
    }

    /// <summary>
    /// On success the order matters: effects fire for foods whose CurrentSelectCount is nonzero
    /// before ClearPreviewData resets those counts, and food messages are refreshed from the bag
    /// before the preview is recomputed. Any failure shows a toast.
    /// </summary>
    private void clientService_ReplyUpgradePetLevelEvent(InventoryResult result)
    {
        if (result == InventoryResult.Success)
        {
            var mgr = BagManager.Instance;
            if (smallPetFood.CurrentSelectCount != 0)
            {
                smallPetFood.FxEvent.SetTrigger();
            }
            if (normalPetFood.CurrentSelectCount != 0)
            {
                normalPetFood.FxEvent.SetTrigger();
            }
            if (bigPetFood.CurrentSelectCount != 0)
            {
                bigPetFood.FxEvent.SetTrigger();
            }
            //设置碎片数据
            FragmentItem itemMsg = mgr.GetFragmentMessage(smallPetFood.ItemID);
            // When the bag no longer returns a message for a food that had one, an empty
            // FragmentItem is set instead of null; a food with no earlier message is passed null
            // as before.
            if (itemMsg == null && smallPetFood.NestFragmentMsg != null)
            {
                itemMsg = new FragmentItem();
            }
            smallPetFood.SetFragmentItemMsg(itemMsg);

            itemMsg = mgr.GetFragmentMessage(normalPetFood.ItemID);
            if (itemMsg == null && normalPetFood.NestFragmentMsg != null)
            {
                itemMsg = new FragmentItem();
            }
            normalPetFood.SetFragmentItemMsg(itemMsg);

            itemMsg = mgr.GetFragmentMessage(bigPetFood.ItemID);
            if (itemMsg == null && bigPetFood.NestFragmentMsg != null)
            {
                itemMsg = new FragmentItem();
            }
            bigPetFood.SetFragmentItemMsg(itemMsg);

            UpgradeFxEvent.SetTrigger();

            // UpgradeSuccess plays sound and effects, then food locks, preview and button mode are
            // recomputed for the new level before all properties are re-notified and the bag's
            // fighting value is updated.
            UpgradeSuccess();
            UpdatePetFoodState();
            ClearPreviewData();
            UpdateSelectCommandState();
            NotifyAllPropertiesChanged();

            BagManager.Instance.UpdateFighting();
        }
        else
        {
            InstanceManager instance = InstanceManager.Instance;
            if (instance)
            {
                instance.toast.ShowGeneralText(GameDataSet.Instance.GetInventoryResultHintText(result));
            }
        }
    }

    /// <summary>
    /// Success re-notifies properties, plays the star-up effect and fires the upgrade animator
    /// trigger; NotEnoughFragment is silent and other failures show a toast.
    /// </summary>
    private void clientService_ReplyUpgradeItemStarLevelEvent(InventoryResult result)
    {
        if (result == InventoryResult.Success)
        {
            NotifyAllPropertiesChanged();
            UpStarSuccess();
            UpgradeAniamtorEvent.SetTrigger();
        }
        else if (result != InventoryResult.NotEnoughFragment)
        {
            InstanceManager instance = InstanceManager.Instance;
            if (instance)
            {
                instance.toast.ShowGeneralText(GameDataSet.Instance.GetInventoryResultHintText(result));
            }
        }
    }

    /// <summary>
    /// Recomputes the preview whenever a food's selection count changes, except while
    /// ClearPreviewData or ClickAutoSelectAction are setting several counts, which then call
    /// UpdatePreviewData once themselves.
    /// </summary>
    private void fragmentModel_PropertyChanged(object sender, string propertyName)
    {
        if (propertyName == "CurrentSelectCount" && !isClearingPreviewData)
        {
            UpdatePreviewData();
        }
    }

    /// <summary>
    /// Same success handling as OnReplyExchangeItemEvent without the final
    /// NotifyAllPropertiesChanged; failures are ignored.
    /// </summary>
    private void OnReplyBuyItemEvent(InventoryResult result)
    {
        if (result == InventoryResult.Success)
        {
            UpdatePetFoodState();
            UpdateSelectCommandState();
            InstanceManager.Instance.generalReward.ClaimNewPet(currentSelectPet);
            RefreshView();
        }
    }
    #endregion

    /// <summary>
    /// Food is selectable only for an unlocked pet below its max level; otherwise all three food
    /// models are locked together.
    /// </summary>
    private void UpdatePetFoodState()
    {
        bool canCanSelect = (!currentSelectPet.IsLock) && (!currentSelectPet.IsMaxLevel);
        smallPetFood.IsLock = !canCanSelect;
        normalPetFood.IsLock = !canCanSelect;
        bigPetFood.IsLock = !canCanSelect;
    }

    #region 升级预览方法

    //我们通过比较升级后的数值和预览的数值，来满足“节约主义”
    //对预览升级效果的操作有：选择自动升级，选择其他升级卡片
    private void UpdatePreviewData()
    {
        // Totals experience and gold from the three selected counts, sets commandState, then walks
        // levels to find where that experience lands. Example: level 3 with 40 stored Exp,
        // ExpNeeded(3)=100, ExpNeeded(4)=150 and 200 provided: 60 finishes level 3, leaving 140 at
        // level 4, below 150, so TargetLevel 4, PreviewExp 140, PreviewExpMax 150.
        ExpProvided = 0;
        GoldCost = 0;

        var data = smallPetFood.ExpData;
        ExpProvided += data.Exp * smallPetFood.CurrentSelectCount;
        GoldCost += data.Price * smallPetFood.CurrentSelectCount;

        data = normalPetFood.ExpData;
        ExpProvided += data.Exp * normalPetFood.CurrentSelectCount;
        GoldCost += data.Price * normalPetFood.CurrentSelectCount;

        data = bigPetFood.ExpData;
        ExpProvided += data.Exp * bigPetFood.CurrentSelectCount;
        GoldCost += data.Price * bigPetFood.CurrentSelectCount;

        // Any positive experience enters Preview; selecting nothing returns to Normal.
        if (ExpProvided > 0)
            commandState = CommandState.Preview;
        else commandState = CommandState.Normal;

        int exp = ExpProvided;
        int level = currentSelectPet.Level;
        int curExp = currentSelectPet.Exp;
        int expNeeded = 0;
        // Each pass tries to fill the current level's requirement; exp holds what is left to spend
        // and curExp the progress inside the level, which is zero after the first level-up.
        while (true)
        {
            expNeeded = currentSelectPet.ExpNeeded(level);
            int t = curExp + exp;
            if (t >= expNeeded)
            {
                level++;
                exp -= expNeeded - curExp;
                curExp = 0;

                // Reaching MaxLevel stops the walk with PreviewExp equal to the last requirement,
                // so PreviewExp over PreviewExpMax is a full bar; experience beyond the cap is
                // dropped from the preview.
                if (level >= currentSelectPet.NestPetItemUpgradeData.MaxLevel)
                {
                    level = currentSelectPet.NestPetItemUpgradeData.MaxLevel;
                    PreviewExp = expNeeded;
                    break;
                }

                // An exact fit stops at the new level with zero progress instead of looping again.
                if (exp == 0)
                {
                    PreviewExp = 0;
                    break;
                }
            }
            else
            {
                // Not enough to level: progress is the leftover plus existing progress, e.g. 0
                // provided with 40 stored gives 40 at the same level.
                PreviewExp = exp + curExp;
                break;
            }
        }

        PreviewExpMax = expNeeded;
        TargetLevel = level;
        // Target multipliers are read from the upgrade columns at the computed level;
        // TargetScoreScale and TargetCoinScale return them only in Preview state.
        TargetScoreScale = currentSelectPet.NestPetItemUpgradeData.ScoreScaleColumn.GetValue(TargetLevel);
        TargetCoinScale = currentSelectPet.NestPetItemUpgradeData.CoinScaleColumn.GetValue(TargetLevel);
        // Skill next-values depend on TargetLevel only in Preview, so they are re-notified only
        // then.
        if (IsPreviewState)
        {
            NotifyPropertyChanged("SkillNextValue");
            NotifyPropertyChanged("SkillNextPara");
        }

        NotifyPropertyChanged("IsPreviewState");
        NotifyPropertyChanged("ExpFillAmount");
        NotifyPropertyChanged("ExpDesc");
        NotifyPropertyChanged("UpgradeCostDesc");
        NotifyPropertyChanged("LevelDesc");
    }

    private void ClearPreviewData()
    {
        // The flag stops fragmentModel_PropertyChanged from recomputing on each of the three
        // resets; the single UpdatePreviewData at the end returns commandState to Normal. It reads
        // currentSelectPet, so callers run this while a pet is still selected.
        isClearingPreviewData = true;
        smallPetFood.CurrentSelectCount = 0;
        normalPetFood.CurrentSelectCount = 0;
        bigPetFood.CurrentSelectCount = 0;
        UpdatePreviewData();
        isClearingPreviewData = false;
    }

    /// <summary>
    /// Auto select needs a selected pet that is unlocked and below max level; unowned pets fail
    /// through IsMaxLevel.
    /// </summary>
    private bool CheckCanAutoSelect()
    {
        if (CurrentSelectPet == null)
        {
            return false;
        }
        return (!IsLock) && (!IsMaxLevel);
    }

    //根据当前选择的卡片，使用卡片投放策略决定使用的数量
    private void ClickAutoSelectAction()
    {
        // Greedy fill toward max level: expRangeTotal is the experience between the pet's total
        // and the table's MaxExp, and tiers are visited big to small, each taking as many units as
        // fit without exceeding what is left, capped by stock. Example: 700 needed, big gives 300
        // with 1 owned, normal 100 with 10 owned: big takes 1, normal takes 4, leaving 0, so small
        // is not visited.
        PlayConfirmAudio();

        //我们期望的经验变化值
        int expRangeTotal = currentSelectPet.NestPetItemUpgradeData.MaxExp - currentSelectPet.NestPetItemMsg.TotalExp;
        int expRange = 0;
        //待使用的经验
        int expLeft = expRangeTotal;

        // Suppresses per-count preview updates while the counts are written; both exit paths below
        // reset it.
        isClearingPreviewData = true;

        int currentSurplusFragmentCount = 0;
        string lastFragmentID = string.Empty;
        int fragmentExp = bigPetFood.ExpData.Exp;
        int fragmentCount = bigPetFood.Count;
        int fragmentSelectCount = bigPetFood.CurrentSelectCount;

        // Visited tiers add their stock to currentSurplusFragmentCount; a tier skipped because the
        // target is already met keeps its earlier CurrentSelectCount.
        if (expRange < expRangeTotal)
        {
            fragmentExp = bigPetFood.ExpData.Exp;
            // Integer division rounds down, so the selection never overshoots the remaining
            // experience, e.g. 700/300 gives 2 before the stock cap.
            int model = expLeft / fragmentExp;
            currentSurplusFragmentCount += bigPetFood.Count;
            model = Mathf.Min(fragmentCount, model);
            bigPetFood.CurrentSelectCount = model;
            expRange += model * fragmentExp;
            expLeft -= model * fragmentExp;
        }

        fragmentExp = normalPetFood.ExpData.Exp;
        fragmentCount = normalPetFood.Count;
        fragmentSelectCount = normalPetFood.CurrentSelectCount;
        if (expRange < expRangeTotal)
        {
            fragmentExp = normalPetFood.ExpData.Exp;
            int model = expLeft / fragmentExp;
            currentSurplusFragmentCount += normalPetFood.Count;
            model = Mathf.Min(fragmentCount, model);
            normalPetFood.CurrentSelectCount = model;
            expRange += model * fragmentExp;
            expLeft -= model * fragmentExp;
        }

        fragmentExp = smallPetFood.ExpData.Exp;
        fragmentCount = smallPetFood.Count;
        fragmentSelectCount = smallPetFood.CurrentSelectCount;
        if (expRange < expRangeTotal)
        {
            fragmentExp = smallPetFood.ExpData.Exp;
            int model = expLeft / fragmentExp;
            currentSurplusFragmentCount += smallPetFood.Count;
            model = Mathf.Min(fragmentCount, model);
            smallPetFood.CurrentSelectCount = model;
            expRange += model * fragmentExp;
            expLeft -= model * fragmentExp;
        }

		// If no visited tier has any stock, the collect-fragment dialog opens for the big food id
		// and the preview is not recomputed.
		if (currentSurplusFragmentCount <= 0)
        {
            isClearingPreviewData = false;
            InstanceManager.Instance.collectFragment.OpenCollectFragmentMessageBox(bigPetFood.ItemID);
            return;
        }

        // Recomputes once only when some experience was selected; with expRange 0 the preview is
        // left as it was.
        if (expRange != 0)
        {
            UpdatePreviewData();
        }
        isClearingPreviewData = false;
    }

    //废弃这个接口
    private void ClickStarUpButtonAction()
    {
        // Requests a star-level upgrade for the selected pet by item type and owned item id; with
        // no selection it logs an error and sends nothing.
        if (currentSelectPet == null)
        {
            Debug.LogError("SelectedPetItem is null");
            return;
        }
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ServerService.
                UpgradeItemStarLevel(currentSelectPet.NestPetItemData.ItemType, currentSelectPet.NestPetItemMsg.ItemID);
        }
    }

    /// <summary>
    /// Passes the selected pet's item id with false as SelectPet's second argument; with no
    /// selection it logs an error instead.
    /// </summary>
    private void ClickUnEquipButtonAction()
    {
        if (currentSelectPet == null)
        {
            Debug.LogError("SelectedPetItem is null");
            return;
        }
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ServerService.
                SelectPet (currentSelectPet.NestPetItemData.ItemID, false);
        }
    }

    /// <summary>
    /// Sends an upgrade request with an empty food message and true as the last argument, unlike
    /// the food-based request in ClickUpgradeButtonAction.
    /// </summary>
    private void FinalUpgradeButtonAction()
    {
        if (currentSelectPet == null)
        {
            Debug.LogError("SelectedPetItem is null");
            return;
        }
        PetFoodMessage itemMessages = new PetFoodMessage();
        ClientService.Instance.ServerService.UpgradePetLevel(currentSelectPet.NestPetItemMsg.ItemID, itemMessages, true);
    }

    private void ClickUpgradeButtonAction()
    {
        if (currentSelectPet == null)
        {
            Debug.LogError("SelectedPetItem is null");
            return;
        }

        // The same button does two things: in Normal state it auto-selects food to build a
        // preview, and in Preview state it sends the chosen food to the server, big, normal then
        // small, skipping zero counts.
        switch (commandState)
        {
            case CommandState.Normal:
                ClickAutoSelectAction();
                break;
            case CommandState.Preview:
                if (ClientService.Instance != null)
                {
                    PetFoodMessage msg = new PetFoodMessage();

                    string itemID = bigPetFood.ItemID;
                    int count = bigPetFood.CurrentSelectCount;
                    if (count > 0)
                    {
                        AddPetFoodList(msg, itemID, count);
                    }

                    itemID = normalPetFood.ItemID;
                    count = normalPetFood.CurrentSelectCount;
                    if (count > 0)
                    {
                        AddPetFoodList(msg, itemID, count);
                    }

                    itemID = smallPetFood.ItemID;
                    count = smallPetFood.CurrentSelectCount;
                    if (count > 0)
                    {
                        AddPetFoodList(msg, itemID, count);
                    }


                    ClientService.Instance.ServerService.UpgradePetLevel(currentSelectPet.NestPetItemMsg.ItemID, msg, false);
                }
                break;
        }
    }

    /// <summary>
    /// Appends one id and amount pair to the request's food list.
    /// </summary>
    private void AddPetFoodList(PetFoodMessage msg, string itemID, int count)
    {
        PetFoodData data = new PetFoodData();
        data.ItemID = itemID;
        data.Amount = count;
        msg.FoodDataList.Add(data);
    }

    private void SortPetAction()
    {
        InstanceManager.Instance.sortPet.OpenSortPet();
        // Set to 1 and straight back to 0, so the value rests at 0 between clicks while each click
        // still produces a change for bindings to observe.
        ClickEquipButton += 1;
        ClickEquipButton = 0;
    }

    private void ClickUpStarAction()
    {
        if (currentSelectPet == null)
        {
            Debug.LogError("SelectedPetItem is null");
            return;
        }
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ServerService.
                UpgradeItemStarLevel(currentSelectPet.NestPetItemData.ItemType, currentSelectPet.NestPetItemMsg.ItemID);
        }
    }

    /// <summary>
    /// Plays the upgrade sound, turns on the PetStarUp effect when the effect manager exists and
    /// fires LevelChangeEvent.
    /// </summary>
    private void UpgradeSuccess()
    {
        PlayUpgradeAudio();
        if (MainMenuEffectManager.GetInstance())
        {
            MainMenuEffectManager.GetInstance().SetEffectActive("PetStarUp", true);
        }
        LevelChangeEvent.SetTrigger();
    }

    /// <summary>
    /// Same as UpgradeSuccess but enables the RoleLevelUp effect.
    /// </summary>
    private void UpStarSuccess()
    {
        PlayUpgradeAudio();
        if (MainMenuEffectManager.GetInstance())
        {
            MainMenuEffectManager.GetInstance().SetEffectActive("RoleLevelUp", true);
        }
        LevelChangeEvent.SetTrigger();
    }

    /// <summary>
    /// Requests a fragment exchange for the selected pet's item type and id; the reply goes to
    /// OnReplyExchangeItemEvent. The confirm sound plays before the null check.
    /// </summary>
    private void BuyPetAction()
    {
        PlayConfirmAudio();
        if (currentSelectPet == null)
        {
            Debug.LogError("SelectedPetItem is null");
            return;
        }
        if (ClientService.Instance != null)
        {
            var petModel = currentSelectPet.NestPetItemData;
            ClientService.Instance.ServerService.
                ExchangeItem(petModel.ItemType, petModel.ItemID);
        }
    }
    /// <summary>
    /// Sends a direct buy for the selected pet; the reply arrives on ReplyBuyItemEvent, also
    /// handled by OnReplyExchangeItemEvent. ClickBuyButton gets the same 1-then-0 pulse as sorting.
    /// </summary>
    private void DirectBuyPetAction()
    {
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ServerService.BuyItem(currentSelectPet.ModelItemType, currentSelectPet.ItemID, 0);
        }

        ClickBuyButton += 1;
        ClickBuyButton = 0;
    }

    #endregion

    /// <summary>
    /// Central selection path used by every item's SelectCommand. Reselecting the current pet or
    /// passing null does nothing. The new pet must be stored before ClearPreviewData and
    /// UpdatePetFoodState, which read currentSelectPet.
    /// </summary>
    private void SelectedPetItem(PetItemModel petItem)
    {
        if (petItem == null || petItem == currentSelectPet)
            return;

        if (currentSelectPet != null)
        {
            currentSelectPet.IsSelect = false;
        }
        currentSelectPet = petItem;
        currentSelectPet.IsSelect = true;

        ClearPreviewData();
        UpdatePetFoodState();
        NotifyAllPropertiesChanged();

        // Clears the server's new flag once the pet has been viewed.
        if (currentSelectPet.IsNew)
        {
            ClientService.Instance.ServerService.RemoveItemNewFlag(currentSelectPet.ModelItemType, currentSelectPet.NestPetItemData.ItemID);
        }

        LoadPetModel(currentSelectPet.AssetName);

        UpdateSelectCommandState();
        // Sound is skipped while canPlaySelectAudio is false, during the selection made inside
        // EnterMenu and Init.
        if (!canPlaySelectAudio)
        {
            return;
        }
        PlayConfirmAudio();
    }

    private void LoadData()
    {
        // Gives every pet item a fresh SelectCommand and clears its selection flag, then exposes
        // the bag list directly as PetItemList.
        var mgr = BagManager.Instance;
        foreach (var petItem in mgr.PetItemList)
        {
            petItem.IsSelect = false;
            // Copying into a local per iteration makes each lambda capture its own item; under
            // older C# foreach semantics the loop variable is shared and every command would
            // select the last item.
            PetItemModel currentItem = petItem;
            petItem.SelectCommand = new RelayCommand(() => { SelectedPetItem(currentItem); });
        }
        //没有排序的结果
        PetItemList = mgr.PetItemList;
    }

    private void UpdateSelectCommandState()
    {
        // Unowned pets show Buy, owned max-level pets MaxLevel, all others Upgrade.
        if (!currentSelectPet.IsOwnItem)
        {
            SelectCommandState = RoleViewModel.SelectCommandState.Buy;
        }
        else if (currentSelectPet.IsMaxLevel)
        {
            SelectCommandState = RoleViewModel.SelectCommandState.MaxLevel;
        }
        else
        {
            SelectCommandState = RoleViewModel.SelectCommandState.Upgrade;
        }

    }

    #region 切换菜单事件
    private void EnterMenu()
    {
        // Shows the pet model and scene groups, switches to the character camera and restarts the
        // move-to-target camera effect with the pet menu arguments.
        GameMainMenuModelManager modelMgr = GameMainMenuModelManager.GetInstance();
        modelMgr.ActiveModelGroup("PetModel", true);
        modelMgr.ActiveModelGroup("MainMenuScene", true);

        MainMenuCameraGroupManager cameraMgr = MainMenuCameraGroupManager.GetInstance();
        cameraMgr.ActiveSingleCamera("MainMenuCharacter");
        CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
        CameraEffectManager.GetInstance().StartEffect("MoveToTargetEffect", cameraMgr.enterPetMenuArgs);

        BagManager mgr = BagManager.Instance;

        // Initial selection prefers the equipped pet, then the first owned pet, then the first pet
        // in the full list. SelectCommand runs SelectedPetItem, which stores the pet and clears
        // the preview; the direct assignments repeat that result.
        if (mgr.CurrentPetItem != null)
        {
            mgr.CurrentPetItem.SelectCommand.Execute();
            currentEquipPet = mgr.CurrentPetItem;
            currentSelectPet = mgr.CurrentPetItem;
        }
        else if (mgr.OwnedPetItemList.Count > 0)
        {
            mgr.OwnedPetItemList[0].SelectCommand.Execute();
            currentSelectPet = mgr.OwnedPetItemList[0];
        }
        else
        {
            mgr.PetItemList[0].SelectCommand.Execute();
            currentSelectPet = mgr.PetItemList[0];
        }
        CurrentSelectPet.IsSelect = true;


        ClientService client = ClientService.Instance;
        if (client != null)
        {
            // ReplyBuyItemEvent is detached from OnReplyBuyItemEvent here, and
            // RegisterClientService below attaches it to OnReplyExchangeItemEvent.
            client.ReplyBuyItemEvent -= OnReplyBuyItemEvent;
        }
        UpdateSelectCommandState();
        UpdatePetFoodState();

        CharacterCustomManager characterMagr = CharacterCustomManager.GetInstance();
        characterMagr.ActiveModel(CustomizationGroup.PetPanel);

        // The side pet positions are hidden and the selection point shown while the panel is open;
        // ExitMenu reverses both.
        characterMagr.ActivePetModel(CustomizationPosition.PetLeft, false);
        characterMagr.ActivePetModel(CustomizationPosition.PetRight, false);
        characterMagr.ActiveSelectPetPoint(true);

        RegisterClientService();

        // Enabled only after the initial selection, so that selection was silent.
        canPlaySelectAudio = true;

        // The collection view refresh is delayed two frames through DelayFrameExecute.
        StartCoroutine(DelayFrameExecute(RefreshView));
    }

    private void ExitMenu()
    {
        // Reverses EnterMenu's model changes, then unregisters server replies and clears the
        // preview while currentSelectPet is still set, because ClearPreviewData reads it; only
        // then are the selection fields nulled.
        CharacterCustomManager characterMagr = CharacterCustomManager.GetInstance();
        {
            characterMagr.ActiveSelectPetPoint(false);
            characterMagr.ActivePetModel(CustomizationPosition.PetLeft, true);
            characterMagr.ActivePetModel(CustomizationPosition.PetRight, true);
        }

        PlayExitAudio();


        UnregisterClientService();
        ClearPreviewData();

        CurrentSelectPet.IsSelect = false;
        currentEquipPet = null;
        currentSelectPet = null;

        canPlaySelectAudio = false;
        ClientService client = ClientService.Instance;
        if (client != null)
        {
            client.ReplyBuyItemEvent -= OnReplyBuyItemEvent;
        }

        // Restores the displayed pet's rotation changed by the rotate commands.
        ResetPetRotation();
    }

    /// <summary>
    /// Plays the exit sound and pops the current screen state.
    /// </summary>
    private void BackPanel()
    {
        PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    /// <summary>
    /// Each yield return null waits one frame, so callback runs two frames after StartCoroutine; a
    /// null callback is skipped.
    /// </summary>
    private IEnumerator DelayFrameExecute(System.Action callback)
    {
        yield return null;
        yield return null;
        if (callback != null)
        {
            callback();
        }
    }
    #endregion

    #region CollectionView
    private ICollectionView collectionView;

    /// <summary>
    /// Removes the comparer from the previous view before storing the new one, so a replaced view
    /// stops sorting with SortItem; a null value just clears the field.
    /// </summary>
    private void SetCollectionView(ICollectionView value)
    {
        if (collectionView != null)
        {
            collectionView.Sort = null;
        }

        collectionView = value;
        if (collectionView != null)
        {
            collectionView.Sort = SortItem;
        }
    }

    /// <summary>
    /// Delegates to PetItemModel.CompareTo; the as casts yield null for any other object type.
    /// </summary>
    private int SortItem(object lhs, object rhs)
    {
        PetItemModel lhsItem = lhs as PetItemModel;
        PetItemModel rhsItem = rhs as PetItemModel;

        int compareResult = lhsItem.CompareTo(rhsItem);
        return compareResult;
    }

    /// <summary>
    /// Does nothing until a collection view has been assigned.
    /// </summary>
    private void RefreshView()
    {
        if (collectionView != null)
        {
            collectionView.Refresh();
        }
    }
    #endregion

    #region 音频
    /// <summary>
    /// These audio helpers skip playback when the audio manager instance is missing.
    /// </summary>
    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
    private void PlayUpgradeAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            // The upgrade sound uses the interrupting play call, unlike the confirm and exit
            // sounds.
            GameAudioManager.GetInstance().PlayeInterruptSingleAudio(AudioName.Upgrade);
        }
    }

    #endregion


    /// <summary>
    /// Food selection condition: in Preview, once TargetLevel equals MaxLevel more food is refused;
    /// otherwise it depends on IsMaxLevel, which is true for unowned pets.
    /// </summary>
    public bool CheckCanSelect()
    {
        if (IsPreviewState)
        {
            if (TargetLevel == MaxLevel)
            {
                return false;
            }
        }
        return !IsMaxLevel;
    }

    /// <summary>
    /// False with no selection, otherwise the pet's ownership flag.
    /// </summary>
    public bool CheckIsOwn()
    {
        return currentSelectPet == null ? false : currentSelectPet.IsOwnItem;
    }

    #region IViewTestHandler

    /// <summary>
    /// Test setup repeating EnterMenu's selection, state updates and reply registration, without
    /// camera, model or view refresh steps.
    /// </summary>
    public void Init()
    {
        var mgr = BagManager.Instance;

        if (mgr.CurrentPetItem != null)
        {
            mgr.CurrentPetItem.SelectCommand.Execute();
            currentEquipPet = mgr.CurrentPetItem;
            currentSelectPet = mgr.CurrentPetItem;
        }
        else if (mgr.OwnedPetItemList.Count > 0)
        {
            mgr.OwnedPetItemList[0].SelectCommand.Execute();
            currentSelectPet = mgr.OwnedPetItemList[0];
        }
        else
        {
            mgr.PetItemList[0].SelectCommand.Execute();
            currentSelectPet = mgr.PetItemList[0];
        }
        CurrentSelectPet.IsSelect = true;

        UpdateSelectCommandState();
        UpdatePetFoodState();

        RegisterClientService();

        canPlaySelectAudio = true;
    }

    /// <summary>
    /// Test teardown mirroring ExitMenu's unregister, preview clear and selection reset, without
    /// model or rotation changes.
    /// </summary>
    public void Release()
    {
        PlayExitAudio();


        UnregisterClientService();
        ClearPreviewData();

        CurrentSelectPet.IsSelect = false;
        currentEquipPet = null;
        currentSelectPet = null;

        canPlaySelectAudio = false;
    }

    #endregion

    /// <summary>
    /// Positive rotateStep turns about the model's own up axis; RotatePetModeRight uses the
    /// negative step.
    /// </summary>
    private void RotatePetModelLeft()
    {
        CharacterCustomManager.GetInstance().RotateCurrentPetModel(Vector3.up, rotateStep, Space.Self);
    }

    private void RotatePetModeRight()
    {
        CharacterCustomManager.GetInstance().RotateCurrentPetModel(Vector3.up, -rotateStep, Space.Self);
    }

    private void ResetPetRotation()
    {
        if (CharacterCustomManager.GetInstance())
        {
            CharacterCustomManager.GetInstance().ResetCurrentPetRotation();
        }
    }

    /// <summary>
    /// Defaults to Normal, the enum's first value; written only by UpdatePreviewData.
    /// </summary>
    private CommandState commandState;
    /// <summary>
    /// True while several food counts are changed in one go, so fragmentModel_PropertyChanged skips
    /// its per-change preview update.
    /// </summary>
    private bool isClearingPreviewData = false;

    private int targetLevel;

    private int expProvided;

    private int goldCost;

    private int previewExp;
    private int previewExpMax;

    private float targetScoreScale;
    private float targetCoinScale;
}
