/*
 * Drives a data-bound weapon menu. It exposes the selected weapon's stats and costs as bindable
 * properties, and UI commands to select, upgrade, buy, evolve, rotate and preview weapons. Start
 * builds the commands and gives every bag weapon a SelectCommand that routes to ClickWeaponItem.
 * It then adds this object as a binding source and ties EnterPanel and ExitPanel to the
 * WeaponMenuPanel screen state. EnterPanel filters the weapons for the current character, picks a
 * selection and subscribes to server replies; ExitPanel and Release unsubscribe and clear the
 * selection. Reply handlers recompute CommandState and re-notify every property.
 */
using Gravity.DravoRo;
using UnityEngine;

public class WeaponViewModel : Gravity.DataBinding.BindableMonoBehaviour, IViewTestHandler
{
    /// <summary>
    /// Name under which Start registers this object with BindUtility.
    /// </summary>
    private const string bindName = "WeaponViewModel";

    /// <summary>
    /// Character the filtered weaponItemList was built for. ReloadWeaponData compares it by
    /// reference to skip a rebuild.
    /// </summary>
    private CharacterItemModel currentCharacter;

    private BagManager bgm;

    /// <summary>
    /// Weapons shown for the current character, rebuilt by ReloadWeaponData from the bag's full
    /// list.
    /// </summary>
    private Gravity.DataBinding.ObservableList<WeaponItemModel> weaponItemList;

    /// <summary>
    /// Currently selected weapon, or null between ExitPanel or Release and the next selection.
    /// </summary>
    private WeaponItemModel selectItem;

    /// <summary>
    /// Chooses which action the UI offers for the selection. ClickWeaponItem and the reply handlers
    /// set Buy for locked items, MaxLevel for maxed ones and Upgrade otherwise.
    /// </summary>
    private RoleViewModel.SelectCommandState commandState;

    /// <summary>
    /// These three counters are pulsed: set to 1 and then straight back to 0, so bound UI sees a
    /// change while the stored value stays 0.
    /// </summary>
    private int upgradeButton;

    private int exitButton;

    private int evolveButton;

    private bool showEvolveRedPoint;

    /// <summary>
    /// View over the weapon list whose Sort is set to SortItem while it is attached.
    /// </summary>
    private Gravity.DataBinding.ICollectionView collectionView;

    /// <summary>
    /// Amount passed to each rotate command, positive for left and negated for right.
    /// </summary>
    public float rotateStep = 10f;

    /// <summary>
    /// Fired after a successful level upgrade.
    /// </summary>
    private Gravity.DataBinding.AnimatorTrigger upgradeFxEvent = new Gravity.DataBinding.AnimatorTrigger();

    public int EvolveButton
    {
        get
        {
            return this.evolveButton;
        }
        set
        {
            base.SetProperty<int>(ref this.evolveButton, value, "EvolveButton");
        }
    }

    public int ExitButton
    {
        get
        {
            return this.exitButton;
        }
        set
        {
            base.SetProperty<int>(ref this.exitButton, value, "ExitButton");
        }
    }

    public int UpgradeButton
    {
        get
        {
            return this.upgradeButton;
        }
        set
        {
            base.SetProperty<int>(ref this.upgradeButton, value, "UpgradeButton");
        }
    }

    public Gravity.DataBinding.AnimatorTrigger UpgradeFxEvent
    {
        get
        {
            return this.upgradeFxEvent;
        }
        set
        {
            base.SetProperty<Gravity.DataBinding.AnimatorTrigger>(ref this.upgradeFxEvent, value, "UpgradeFxEvent");
        }
    }

    public bool ShowEvolveRedPoint
    {
        get
        {
            return this.showEvolveRedPoint;
        }
        set
        {
            base.SetProperty<bool>(ref this.showEvolveRedPoint, value, "ShowEvolveRedPoint");
        }
    }

    public Gravity.DataBinding.ICommand BackCommand { get; private set; }

    public Gravity.DataBinding.ICommand OpenEvolveCommand { get; private set; }

    public Gravity.DataBinding.ICommand UpgradeCommand { get; private set; }

    public Gravity.DataBinding.ICommand BuyCommand { get; private set; }

    public Gravity.DataBinding.ICommand AttackPreviewCommand { get; private set; }

    public Gravity.DataBinding.ICommand FinalUpgradeCommand { get; private set; }

    public Gravity.DataBinding.ICommand LeftRotateModelCommand { get; private set; }

    public Gravity.DataBinding.ICommand RightRotateModelCommand { get; private set; }

    public Gravity.DataBinding.ICommand LeftSelectedCommand { get; private set; }

    public Gravity.DataBinding.ICommand RightSelectedCommand { get; private set; }

    public Gravity.DataBinding.ObservableList<WeaponItemModel> WeaponItemList
    {
        get
        {
            return this.weaponItemList;
        }
        set
        {
            base.SetProperty<Gravity.DataBinding.ObservableList<WeaponItemModel>>(ref this.weaponItemList, value, "WeaponItemList");
        }
    }

    /// <summary>
    /// Read-only. Selection changes go through ClickWeaponItem, EnterPanel or Init so that IsSelect
    /// flags stay in step.
    /// </summary>
    public WeaponItemModel SelectItem
    {
        get
        {
            return this.selectItem;
        }
    }

    /// <summary>
    /// Write-only. Assigning it moves the sort comparer from the old view to the new one.
    /// </summary>
    public Gravity.DataBinding.ICollectionView CollectionView
    {
        set
        {
            this.SetCollectionView(value);
        }
    }

    public RoleViewModel.SelectCommandState CommandState
    {
        get
        {
            return this.commandState;
        }
        set
        {
            base.SetProperty<RoleViewModel.SelectCommandState>(ref this.commandState, value, "CommandState");
        }
    }

    /// <summary>
    /// This getter and those below dereference selectItem without a null check, so they are only
    /// valid while a weapon is selected.
    /// </summary>
    public string WeaponName
    {
        get
        {
            return this.selectItem.WeaponName;
        }
    }

    public bool IsEquiped
    {
        get
        {
            return this.selectItem.IsEquiped;
        }
    }

    public string GradeImageName
    {
        get
        {
            return this.selectItem.GradeImageName;
        }
    }

    public int WeaponMaxLevel
    {
        get
        {
            return this.selectItem.MaxLevel;
        }
    }

    public bool IsExclusive
    {
        get
        {
            // A weapon is exclusive when it has an exclusive role icon name; null or empty means
            // not exclusive.
            return !string.IsNullOrEmpty(this.selectItem.ExclusiveRoleIconName);
        }
    }

    public string ExclusiveRoleIconName
    {
        get
        {
            return this.selectItem.ExclusiveRoleIconName;
        }
    }

    public int Level
    {
        get
        {
            // A weapon not yet owned shows its max level, so the panel previews the fully upgraded
            // weapon.
            return this.selectItem.IsOwnItem ? this.selectItem.Level : this.selectItem.MaxLevel;
        }
    }

    public int FightingCapacity
    {
        get
        {
            // Owned: current capacity plus evolve capacity. Not owned: max upgrade capacity plus
            // max evolve capacity. For example, 120 + 30 gives 150.
            return this.selectItem.IsOwnItem ? (this.selectItem.FightingCapacity + this.selectItem.EvolveFightingCapacity) : (this.selectItem.NestWeaponUpgradeItemData.MaxFightingCapacity + this.selectItem.EvolveMaxCapacity);
        }
    }

    public float MaxAttack
    {
        get
        {
            // Ceiling for the attack display, including evolve attack, whether or not the weapon
            // is owned.
            return this.selectItem.MaxAttack + this.selectItem.MaxEvolveAttack;
        }
    }

    public float Attack
    {
        get
        {
            // Same owned/unowned split as FightingCapacity; an unowned weapon shows the same value
            // as MaxAttack.
            return this.selectItem.IsOwnItem ? (this.selectItem.Attack + this.selectItem.EvolveAttack) : (this.selectItem.MaxAttack + this.selectItem.MaxEvolveAttack);
        }
    }

    public string AttackIconName
    {
        get
        {
            return this.selectItem.AttackIconName;
        }
    }

    public string AttackName
    {
        get
        {
            return this.selectItem.AttackName;
        }
    }

    public string AttackDesc
    {
        get
        {
            return this.selectItem.AttackDesc;
        }
    }

    public string BuyWeaponCost
    {
        get
        {
            // The BtnBuyEmojiText hint is a format template filled with the currency icon as {0}
            // and the cost as {1}.
            string hintText = GameDataSet.GetHintText("BtnBuyEmojiText");
            return string.Format(hintText, this.selectItem.BuyWeaponCurrencyIcon, this.selectItem.BuyWeaponCost);
        }
    }

    public string BuyWeaponCurrencyIcon
    {
        get
        {
            return this.selectItem.BuyWeaponCurrencyIcon;
        }
    }

    public string UpgradeCostIconName
    {
        get
        {
            return this.selectItem.UpgradeCostIconName;
        }
    }

    public string UpgradeCost
    {
        get
        {
            int upgradeCostPrice = this.selectItem.UpgradeCostPrice;
            string hintText = GameDataSet.GetHintText("BtnBuyEmojiText");
            return string.Format(hintText, this.selectItem.UpgradeCostIconName, upgradeCostPrice);
        }
    }

    public string FinalUpgradeCost
    {
        get
        {
            int finalEvolveCostPrice = this.selectItem.FinalEvolveCostPrice;
            // CNY prices skip the template and concatenate FinalUpgradeCostIconName with the
            // price. Other currencies use the template with FinalEvolveCostIconName.
            if (this.selectItem.FinalEvolveCostType == CurrencyType.CNY)
            {
                return string.Format("{0}{1}", this.selectItem.FinalUpgradeCostIconName, finalEvolveCostPrice);
            }
            string hintText = GameDataSet.GetHintText("BtnBuyEmojiText");
            return string.Format(hintText, this.selectItem.FinalEvolveCostIconName, finalEvolveCostPrice);
        }
    }

    public bool IsLevelMax
    {
        get
        {
            // Not owned counts as maxed, so with Level showing max level the display stays
            // consistent.
            return this.selectItem.IsOwnItem ? this.selectItem.IsMaxLevel : true;
        }
    }

    public bool IsAttackMax
    {
        get
        {
            return this.selectItem.IsOwnItem ? this.selectItem.IsAttackMax : true;
        }
    }

    public string LevelInfo
    {
        get
        {
            // Shows level over max. An owned weapon at 3 of 10 gives "3/10"; an unowned one gives
            // "10/10", since Level then returns the max.
            if (!this.selectItem.IsOwnItem)
            {
                return string.Format("{0}/{1}", this.Level, this.WeaponMaxLevel);
            }
            return string.Format("{0}/{1}", this.Level, this.WeaponMaxLevel);
        }
    }

    public float NextAttack
    {
        get
        {
            // Owned: next-level attack plus current evolve attack. Not owned: the same value as
            // MaxAttack.
            return this.selectItem.IsOwnItem ? (this.selectItem.NextAttack + this.selectItem.EvolveAttack) : (this.selectItem.MaxAttack + this.selectItem.MaxEvolveAttack);
        }
    }

    public int MaxAttackSpeed
    {
        get
        {
            return this.selectItem.MaxAttackSpeed;
        }
    }

    /// <summary>
    /// Unowned weapons show MaxAttackSpeed, widened from int to float.
    /// </summary>
    public float AttackSpeed => this.selectItem.IsOwnItem ? this.selectItem.AttackSpeed : MaxAttackSpeed;

    public float NextAttackSpeed
    {
        get
        {
            // Unlike NextAttack, this reads the item's value whether or not it is owned.
            return this.selectItem.NextAttackSpeed;
        }
    }

    public bool IsAttackSpeedMax
    {
        get
        {
            return this.selectItem.IsOwnItem ? this.selectItem.IsAttackSpeedMax : true;
        }
    }

    public int StarLevelIndex
    {
        get
        {
            // Keeps the index within 0..MaxStarLevel. StarLevel 7 with MaxStarLevel 5 gives 5; -1
            // gives 0.
            return Mathf.Clamp(this.selectItem.StarLevel, 0, this.selectItem.MaxStarLevel);
        }
    }

    private void Start()
    {
        // The list must exist before EnterPanel or ReloadWeaponData run. LoadData walks the bag's
        // list, not this one.
        this.bgm = BagManager.Instance;
        this.weaponItemList = new Gravity.DataBinding.ObservableList<WeaponItemModel>();
        this.LoadData();
        // Commands are created before the object is added as a binding source, so they are set
        // when it is bound.
        this.RegisterCommand();
        BindUtility.AddSource(this, bindName);

        // EnterPanel and ExitPanel then run as the WeaponMenuPanel screen state is entered and
        // left.
        ScreenStates.RegisterStateEvent("WeaponMenuPanel", EnterPanel, ExitPanel);
    }

    private void OnDestroy()
    {
        // Removes fragment callbacks by the item IDs of the cost fragments of weapons still in
        // weaponItemList.
        this.UnRegisterFragmentCountChangeEvent();
        BindUtility.RemoveSource(this);
        ScreenStates.UnregisterStateEvent("WeaponMenuPanel", EnterPanel, ExitPanel);
    }

    private void RegisterCommand()
    {
        this.BackCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.BackPanel), null);
        this.OpenEvolveCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.OpenEvolvePanel), null);
        this.UpgradeCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.UpgradeWeaponAction), null);
        // Reads selectItem when executed, so it buys whatever is selected at that moment.
        this.BuyCommand = new Gravity.DataBinding.RelayCommand(delegate
        {
            this.BuyWeaponAction(this.selectItem);
        }, null);
        this.AttackPreviewCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.PreviewAttack), null);
        this.FinalUpgradeCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.FinalUpgradeWeaponAction), null);
        this.LeftRotateModelCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.RotateWeaponModelLeft), null);
        this.RightRotateModelCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.RotateWeaponModeRight), null);
        // Only the two selection commands have CanExecute predicates; the others pass null.
        this.LeftSelectedCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.LeftSelectedHandler), new System.Func<bool>(CanLeftSelected));
        this.RightSelectedCommand = new Gravity.DataBinding.RelayCommand(new System.Action(this.RightSelectedHandler), new System.Func<bool>(CanRightSelected));
    }

    private void OpenEvolvePanel()
    {
        ScreenManagerEx.Instance.PushState("WeaponEvolvePanel");
        // Pulses EvolveButton after pushing the evolve screen state.
        this.EvolveButton++;
        this.EvolveButton = 0;
    }

    private System.Collections.IEnumerator DelayFrameExecute(System.Action callback)
    {
        // Waits three frames before running the callback. EnterPanel uses it to refresh the sorted
        // view after the list and bindings have updated.
        yield return null;
        yield return null;
        yield return null;
        if (callback != null)
        {
            callback();
        }
    }

    private void EnterPanel()
    {
        // Rebuilds the list only when the bag's current character has changed since the last
        // visit.
        this.ReloadWeaponData();
        CharacterCustomManager customManager = CharacterCustomManager.GetInstance();
        customManager.ActiveModel(CustomizationGroup.WeaponPanel);
        customManager.InactivePetModel();
        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        cameraManager.ActiveSingleCamera("MainMenuCharacter");
        CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
        CameraEffectManager.GetInstance().StartEffect("MoveToTargetEffect", cameraManager.enterGrowthMenuArgs);
        GameMainMenuModelManager.GetInstance().ActiveModelGroup("CharacterModel", true);
        // If the bag has no current weapon, selectItem keeps whatever it held, and when that is
        // null the first weapon in the list is selected instead.
        if (this.bgm.CurrentWeaponItem != null)
        {
            this.selectItem = this.bgm.CurrentWeaponItem;
            this.selectItem.IsSelect = true;
        }
        else if (this.selectItem == null && this.weaponItemList.Count > 0)
        {
            this.selectItem = this.weaponItemList[0];
            this.selectItem.IsSelect = true;
        }
        // EnterPanel never sets Buy, only MaxLevel or Upgrade. selectItem must be set here; it
        // stays null when there is no current weapon and the list is empty.
        this.CommandState = (this.SelectItem.IsMaxLevel ? RoleViewModel.SelectCommandState.MaxLevel : RoleViewModel.SelectCommandState.Upgrade);
        ClientService clientService = ClientService.Instance;
        // Subscribed here rather than in RegisterClientService. ExitPanel removes it with an equal
        // delegate, which C# matches by target and method.
        clientService.ReplyBuyItemEvent += new System.Action<InventoryResult>(this.clientService_ReplyBuyItemEvent);
        this.RegisterClientService();
        this.NotifyAllPropertiesChanged();
        // The refresh is deferred through DelayFrameExecute instead of run immediately.
        base.StartCoroutine(this.DelayFrameExecute(new System.Action(this.RefreshView)));
    }

    private void ExitPanel()
    {
        // Order mirrors EnterPanel. selectItem must be non-null here because its IsSelect flag is
        // cleared.
        CharacterCustomManager.GetInstance().RestCurrentWeaponRotation();
        ClientService clientService = ClientService.Instance;
        clientService.ReplyBuyItemEvent -= new System.Action<InventoryResult>(this.clientService_ReplyBuyItemEvent);
        this.UnRegisterClientService();
        this.selectItem.IsSelect = false;
        this.selectItem = null;
        this.ResetRoleRotation();
    }

    private void ReloadWeaponData()
    {
        // Reference comparison: the same character object keeps the existing list and its order.
        if (this.currentCharacter == this.bgm.CurrentCharacterItem)
        {
            return;
        }
        this.currentCharacter = this.bgm.CurrentCharacterItem;
        // Cleared and refilled in bag order, so selection indexes follow the bag's list.
        this.weaponItemList.Clear();
        foreach (WeaponItemModel weaponItemModel in this.bgm.WeaponItemList)
        {
            // Keeps weapons made for this character type and weapons for no character (None). All other
            // entries are left out.
            if (weaponItemModel.CharacterItemEnum == this.currentCharacter.CharacterType || weaponItemModel.CharacterItemEnum == CharacterEnum.None)
            {
                this.weaponItemList.Add(weaponItemModel);
            }
        }
    }

    private void LoadData()
    {
        // Resets every bag weapon's selection flag and wires its SelectCommand to ClickWeaponItem.
        // Each delegate captures its own item.
        foreach (WeaponItemModel weaponItemModel in this.bgm.WeaponItemList)
        {
            weaponItemModel.IsSelect = false;
            WeaponItemModel currentItem = weaponItemModel;
            weaponItemModel.SelectCommand = new Gravity.DataBinding.RelayCommand(delegate
            {
                this.ClickWeaponItem(currentItem);
            }, null);
        }
    }

    private void LeftSelectedHandler()
    {
        // Index is compared against neighbours in weaponItemList, so Index is assumed to be the
        // item's position there. With no selection, currentIndex 0 looks for Index -1, which finds
        // nothing.
        int currentIndex = (selectItem != null) ? selectItem.Index : 0;
        foreach (WeaponItemModel weaponItemModel in weaponItemList)
        {
            // With selected Index 3, this finds the item whose Index is 2 and runs its
            // SelectCommand, which goes through ClickWeaponItem.
            if (currentIndex - 1 == weaponItemModel.Index)
            {
                weaponItemModel.SelectCommand.Execute();
                break;
            }
        }
    }

    private bool CanLeftSelected()
    {
        // Moving left needs a selection above index 0.
        if (selectItem == null)
        {
            return false;
        }
        return weaponItemList.Count > 0 && selectItem.Index > 0;
    }

    private void RightSelectedHandler()
    {
        // With no selection, currentIndex -1 makes the search pick the item with Index 0.
        int currentIndex = (selectItem != null) ? selectItem.Index : -1;
        foreach (WeaponItemModel weaponItemModel in weaponItemList)
        {
            if (currentIndex + 1 == weaponItemModel.Index)
            {
                weaponItemModel.SelectCommand.Execute();
                break;
            }
        }
    }

    private bool CanRightSelected()
    {
        // With no selection, moving right is allowed so the first item can be picked. Otherwise
        // the index must be below Count - 1: with 5 items, up to index 3.
        if (selectItem == null)
        {
            return true;
        }
        return weaponItemList.Count > 0 && selectItem.Index < weaponItemList.Count - 1;
    }

    private void ClickWeaponItem(WeaponItemModel item)
    {
        // Re-clicking the selected weapon does nothing, not even the confirm sound.
        if (item == selectItem)
        {
            return;
        }
        if (selectItem != null)
        {
            this.selectItem.IsSelect = false;
        }
        this.selectItem = item;
        this.selectItem.IsSelect = true;
        this.PlayConfirmAudio();

        // Clears the item's new flag on the server using the weapon data's ItemID.
        if (this.selectItem.IsNew)
        {
            ClientService.Instance.ServerService.RemoveItemNewFlag(this.selectItem.ItemType, this.selectItem.NestWeaponItemData.ItemID);
        }
        if (this.selectItem.IsLock)
        {
            this.CommandState = RoleViewModel.SelectCommandState.Buy;
        }
        else if (this.selectItem.IsMaxLevel)
        {
            CommandState = RoleViewModel.SelectCommandState.MaxLevel;
        }
        else
        {
            this.CommandState = RoleViewModel.SelectCommandState.Upgrade;
        }
        // Equips the item on the server when it is unlocked and not already current.
        this.ClickEquipAction(this.selectItem);
        CharacterCustomManager characterCustomManager = CharacterCustomManager.GetInstance();
        // Double-hand weapons fill both SR and SL slots with the same asset and clear DR. Single
        // weapons use DR and clear both SR and SL.
        if (this.selectItem.NestWeaponItemData.IsDoubleHand)
        {
            characterCustomManager.RemoveModel(CharacterElementType.WeaponDR);
            characterCustomManager.ChangeModel(CharacterElementType.WeaponSR, this.selectItem.AssetName);
            characterCustomManager.ChangeModel(CharacterElementType.WeaponSL, this.selectItem.AssetName);
        }
        else
        {
            characterCustomManager.RemoveModel(CharacterElementType.WeaponSR);
            characterCustomManager.RemoveModel(CharacterElementType.WeaponSL);
            characterCustomManager.ChangeModel(CharacterElementType.WeaponDR, this.selectItem.AssetName);
        }
        characterCustomManager.ChangeAnimation(this.selectItem.NestWeaponItemData.IsDoubleHand);
        // Notifies every bound property, since all the selected-weapon getters change with the
        // selection.
        this.UpdateProperty();
    }

    private void ClickEquipAction(WeaponItemModel item)
    {
        // Locked weapons are never sent for equipping.
        if (item.IsLock || selectItem == null)
        {
            return;
        }
        if (this.bgm.CurrentWeaponItem == item)
        {
            return;
        }
        // Sends selectItem's ID. Every caller shown passes selectItem as item.
        ClientService.Instance.ServerService.SelectWeapon(this.selectItem.ItemID);
    }

    private void UpgradeWeaponAction()
    {
        // Only owned weapons can be upgraded. The pulse and request are skipped otherwise.
        if (this.selectItem.IsOwnItem)
        {
            this.UpgradeButton++;
            this.UpgradeButton = 0;
            ClientService.Instance.ServerService.UpgradeItemLevel(this.selectItem.ItemType, this.selectItem.ItemID, false);
        }
    }

    private void FinalUpgradeWeaponAction()
    {
        if (this.selectItem.IsOwnItem)
        {
            this.UpgradeButton++;
            this.UpgradeButton = 0;
            // Same as UpgradeWeaponAction except that the last argument is true, and it also
            // pulses UpgradeButton.
            ClientService.Instance.ServerService.UpgradeItemLevel(this.selectItem.ItemType, this.selectItem.ItemID, true);
        }
    }

    private void BuyWeaponAction(WeaponItemModel item)
    {
        ClientService.Instance.ServerService.BuyItem(item.ItemType, item.ItemID, 0);
    }

    private void UpdateProperty()
    {
        this.NotifyAllPropertiesChanged();
    }

    private void SelectCurrentWeapon()
    {
        // Falls back to the bag's first weapon, which needs a non-empty bag list. Unlike
        // EnterPanel, it sets no IsSelect flag.
        BagManager bagManager = BagManager.Instance;
        if (bagManager.CurrentWeaponItem != null)
        {
            this.selectItem = bagManager.CurrentWeaponItem;
        }
        else
        {
            this.selectItem = bagManager.WeaponItemList[0];
        }
    }

    private void RegisterClientService()
    {
        ClientService clientService = ClientService.Instance;
        // Pairs with UnRegisterClientService. Both skip when there is no ClientService instance.
        if (clientService != null)
        {
            clientService.ReplySelectWeaponEvent += new System.Action<SelectionResult>(this.clientService_ReplySelectWeaponEvent);
            clientService.ReplyUpgradeItemLevelEvent += new System.Action<InventoryResult>(this.clientService_ReplyUpgradeItemLevelEvent);
            clientService.ReplyUpgradeItemStarLevelEvent += new System.Action<InventoryResult>(this.clientService_ReplyUpgradeItemStarLevelEvent);
        }
    }

    private void UnRegisterClientService()
    {
        ClientService clientService = ClientService.Instance;
        if (clientService != null)
        {
            clientService.ReplySelectWeaponEvent -= new System.Action<SelectionResult>(this.clientService_ReplySelectWeaponEvent);
            clientService.ReplyUpgradeItemLevelEvent -= new System.Action<InventoryResult>(this.clientService_ReplyUpgradeItemLevelEvent);
            clientService.ReplyUpgradeItemStarLevelEvent -= new System.Action<InventoryResult>(this.clientService_ReplyUpgradeItemStarLevelEvent);
        }
    }

    private void clientService_ReplySelectWeaponEvent(SelectionResult result)
    {
        SelectionResult selectionResult = result;
        // Every reply handler acts only on Success.
        if (selectionResult != SelectionResult.Success)
        {
            return;
        }
        // A successful equip refreshes the bag's equipped weapon and fighting value; this view
        // model is not re-notified.
        this.SelectWeapon();
    }

    private void clientService_ReplyUpgradeItemLevelEvent(InventoryResult result)
    {
        InventoryResult inventoryResult = result;
        if (inventoryResult != InventoryResult.Success)
        {
            return;
        }
        // An upgrade can reach max level, so the offered action is recomputed before notifying.
        if (this.selectItem.IsLock)
        {
            this.CommandState = RoleViewModel.SelectCommandState.Buy;
        }
        else if (this.selectItem.IsMaxLevel)
        {
            this.CommandState = RoleViewModel.SelectCommandState.MaxLevel;
        }
        else
        {
            this.CommandState = RoleViewModel.SelectCommandState.Upgrade;
        }
        this.UpdateProperty();
        // Effects follow the data refresh: fx trigger, bag fighting update, "Upgrade" animator
        // trigger on CharacterModel, sound, then camera shake.
        this.UpgradeFxEvent.SetTrigger();
        BagManager.Instance.UpdateFighting();
        if (GameMainMenuModelManager.GetInstance())
        {
            GameMainMenuModelManager.GetInstance().SetModelAnimatorTrigger("CharacterModel", "Upgrade");
        }
        this.PlayUpgradeAudio();
        CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
    }

    private void clientService_ReplyUpgradeItemStarLevelEvent(InventoryResult result)
    {
        InventoryResult inventoryResult = result;
        if (inventoryResult != InventoryResult.Success)
        {
            return;
        }
        // A star-level reply only refreshes properties and plays the sound, with no CommandState
        // change or effects.
        this.UpdateProperty();
        this.PlayUpgradeAudio();
    }

    private void clientService_ReplyBuyItemEvent(InventoryResult result)
    {
        InventoryResult inventoryResult = result;
        if (inventoryResult != InventoryResult.Success)
        {
            return;
        }

        // Recomputed because buying can change the weapon's lock state.
        if (this.selectItem.IsLock)
        {
            this.CommandState = RoleViewModel.SelectCommandState.Buy;
        }
        else if (this.selectItem.IsMaxLevel)
        {
            this.CommandState = RoleViewModel.SelectCommandState.MaxLevel;
        }
        else
        {
            this.CommandState = RoleViewModel.SelectCommandState.Upgrade;
        }

        // After a purchase the bought weapon is also equipped, through the same checks as a click.
        this.ClickEquipAction(this.selectItem);
        InstanceManager.Instance.generalReward.ClaimNewWeapon(this.selectItem);
        // Re-sorts the view, since a purchase can change the item's ordering, then notifies every
        // property.
        this.RefreshView();
        this.NotifyAllPropertiesChanged();
    }

    private void SelectWeapon()
    {
        this.bgm.UpdateEquipedWeaponItem();
        this.bgm.UpdateFighting();
    }

    private void BackPanel()
    {
        // Pulses ExitButton and plays the exit sound before popping the screen state.
        this.ExitButton++;
        this.ExitButton = 0;
        this.PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    private void PreviewAttack()
    {
        this.PlayConfirmAudio();
        // Owned weapons preview at their star level and unowned ones at max star level. Both star
        // arguments get the same value.
        if (this.selectItem.IsOwnItem)
        {
            SkillPreviewController.Instance.PreviewNormalAttack(this.selectItem.StarLevel, this.selectItem.AssetName, true, this.selectItem.StarLevel, this.selectItem.NestWeaponItemData.IsDoubleHand, null);
            return;
        }
        SkillPreviewController.Instance.PreviewNormalAttack(this.selectItem.MaxStarLevel, this.selectItem.AssetName, true, this.selectItem.MaxStarLevel, this.selectItem.NestWeaponItemData.IsDoubleHand, null);
    }

    private void PlayConfirmAudio()
    {
        // Audio is skipped when there is no GameAudioManager instance.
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
            // Uses the interrupting variant, unlike the confirm and exit sounds.
            GameAudioManager.GetInstance().PlayeInterruptSingleAudio(AudioName.Upgrade);
        }
    }

    private void RotateWeaponModelLeft()
    {
        // Rotates the current role model around its local up axis: positive step for left,
        // negative for right.
        CharacterCustomManager.GetInstance().RotateCurrentRoleModel(Vector3.up, this.rotateStep, Space.Self);
    }

    private void RotateWeaponModeRight()
    {
        CharacterCustomManager.GetInstance().RotateCurrentRoleModel(Vector3.up, -this.rotateStep, Space.Self);
    }

    private void ResetRoleRotation()
    {
        if (CharacterCustomManager.GetInstance())
        {
            CharacterCustomManager.GetInstance().ResetCurrentRoleRotation();
        }
    }

    private void SetCollectionView(Gravity.DataBinding.ICollectionView value)
    {
        // Detaches SortItem from the old view so it stops sorting with this comparer.
        if (this.collectionView != null)
        {
            this.collectionView.Sort = null;
        }
        this.collectionView = value;
        if (this.collectionView != null)
        {
            // A null value just detaches; nothing is attached.
            this.collectionView.Sort = new System.Func<object, object, int>(this.SortItem);
        }
    }

    private int SortItem(object lhs, object rhs)
    {
        WeaponItemModel weaponItemModel = lhs as WeaponItemModel;
        WeaponItemModel other = rhs as WeaponItemModel;
        // Both arguments are expected to be WeaponItemModel; ordering comes from
        // WeaponItemModel.CompareTo.
        int comparison = weaponItemModel.CompareTo(other);
        return comparison;
    }

    private void RefreshView()
    {
        // Does nothing until a CollectionView has been assigned.
        if (this.collectionView != null)
        {
            this.collectionView.Refresh();
        }
    }

    private void RegisterFragmentCountChangeEvent()
    {
        // Registers one callback per cost fragment of each listed weapon, keyed by the fragment's
        // item ID.
        foreach (WeaponItemModel weaponItemModel in this.weaponItemList)
        {
            foreach (WeaponFragment weaponFragment in weaponItemModel.EvolveCostFragments.Costs)
            {
                int fragmentItemCount = this.bgm.GetFragmentItemCount(weaponFragment.ItemID);

                WeaponItemModel currentItem = weaponItemModel;
                this.bgm.AddFragmentEventInvoke(weaponFragment.ItemID, delegate (int amount)
                {
                    this.OnFragmentCountChange(amount, currentItem);
                });
                // Evaluates once right away with the held count, so red points are correct before
                // any change.
                this.OnFragmentCountChange(fragmentItemCount, currentItem);
            }
        }
    }

    private void UnRegisterFragmentCountChangeEvent()
    {
        foreach (WeaponItemModel weaponItemModel in this.weaponItemList)
        {
            foreach (WeaponFragment weaponFragment in weaponItemModel.EvolveCostFragments.Costs)
            {
                // Removal goes by fragment ID only, matching how the callbacks were added.
                this.bgm.RemoveFragmentEventInvoke(weaponFragment.ItemID);
            }
        }
    }

    private void OnFragmentCountChange(int count, WeaponItemModel itemModel)
    {
        bool hasEnoughFragments = true;
        // Re-reads the held count of every cost fragment rather than using the one passed in,
        // since evolving needs all of them. Costs A×10 and B×5, holding 12 A and 3 B, give false.
        // An empty cost list gives true.
        foreach (WeaponFragment weaponFragment in itemModel.EvolveCostFragments.Costs)
        {
            int fragmentItemCount = this.bgm.GetFragmentItemCount(weaponFragment.ItemID);
            if (fragmentItemCount < weaponFragment.Price)
            {
                hasEnoughFragments = false;
                break;
            }
        }
        // The weapon joins or leaves the EvolutionItem red point list according to the check.
        if (hasEnoughFragments)
        {
            RedPointUtility.AddItem(BaseNodeType.EvolutionItem, itemModel);
        }
        else {
            RedPointUtility.RemoveItem(BaseNodeType.EvolutionItem, itemModel);
        }
        // Set to true whatever the value of hasEnoughFragments, so the red point list alone decides visibility.
        itemModel.ShowRedPoint = true;
        InstanceManager instanceManager = InstanceManager.Instance;
        // Only the selected weapon drives ShowEvolveRedPoint, and only while an InstanceManager
        // exists.
        if (instanceManager != null && this.selectItem != null && this.selectItem == itemModel)
        {
            this.ShowEvolveRedPoint = hasEnoughFragments;
        }
    }

    public void Init()
    {

        // Like EnterPanel, but without the list reload, camera and model setup, first-item
        // fallback or deferred refresh. SelectItem must already be set when the bag has no current
        // weapon.
        if (this.bgm.CurrentWeaponItem != null)
        {
            this.selectItem = this.bgm.CurrentWeaponItem;
            this.selectItem.IsSelect = true;
        }
        this.CommandState = (this.SelectItem.IsMaxLevel ? RoleViewModel.SelectCommandState.MaxLevel : RoleViewModel.SelectCommandState.Upgrade);
        ClientService clientService = ClientService.Instance;
        clientService.ReplyBuyItemEvent += new System.Action<InventoryResult>(this.clientService_ReplyBuyItemEvent);
        this.RegisterClientService();
        this.NotifyAllPropertiesChanged();
    }

    public void Release()
    {
        // Mirrors Init and, like ExitPanel, requires a selection. It does not reset weapon or role
        // rotation.
        ClientService clientService = ClientService.Instance;
        clientService.ReplyBuyItemEvent -= new System.Action<InventoryResult>(this.clientService_ReplyBuyItemEvent);
        this.UnRegisterClientService();
        this.selectItem.IsSelect = false;
        this.selectItem = null;
    }
}
