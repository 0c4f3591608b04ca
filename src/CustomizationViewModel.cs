/*
 * Drives the avatar accessory screen: players browse, preview, equip, take off, buy and sell
 * accessories in four slots (Fashion, Head, Back, Shoes) on the character model. Accessory data
 * lives in BagManager. This view-model filters it into bindable lists, tracks the previewed and
 * equipped item, and turns each button into a server request through ClientService. Server replies
 * come back as events, and their handlers update the bag, the lists, the command state and the 3D
 * model. EnterPanel and ExitPanel run when the "AvatarPanel" screen state is entered or left, and
 * they bracket the buy and sell subscriptions.
 */
using UnityEngine;
using System.Collections;
using Gravity.DataBinding;
using Gravity.DravoRo;

public class CustomizationViewModel : BindableMonoBehaviour, IViewTestHandler
{
	#region Public
	/// <summary>
	/// Chooses which action the main button offers for the selected item. Equiped is set only for
	/// an equipped Fashion item, and Discharge for an equipped item of any other type.
	/// </summary>
	public enum SelectCommandState
	{
		Buy,
		GachaBuy,
		Equip,
		Equiped,
		Discharge,
		None
	}
	#endregion

	#region Private
	/// <summary>
	/// Name under which this object is registered with BindUtility as a binding source in Start.
	/// </summary>
	private const string bindName = "CustomizationViewModel";

	private ObservableList<AccessoryItemModel> accessoryItemList;
	private ObservableList<AccessoryItemModel> equipedAccessoryItemList;
	private ObservableList<GamePickUpItemModel> pickUpItemList;
	private ObservableList<AbilitySkillModel> skillItemList;
	private AccessoryType accessoryType = AccessoryType.None;
	/// <summary>
	/// Item currently previewed in the list. Many getters and handlers below dereference it, so
	/// they assume a selection exists.
	/// </summary>
	private AccessoryItemModel selectedItem;
	/// <summary>
	/// Item this view treats as equipped in the current slot. It can be set before the server
	/// confirms, in ClickEquipButtonAction.
	/// </summary>
	private AccessoryItemModel equipItem;
	/// <summary>
	/// Value of equipItem before the last equip request, kept so a failed reply can roll it back.
	/// </summary>
	private AccessoryItemModel previousEquipItem;
	private SelectCommandState commandState;
	private ICollectionView collectionView;
	private ICollectionView equipView;

	private int exitButton;
	private bool isEquipFashion;
	private bool isEquipHead;
	private bool isEquipBack;
	private bool isEquipShoes;
	private string fashionIconName;
	private string headIconName;
	private string backIconName;
	private string shoesIconName;
	private int sellCount;
	private int sellPrice;
	#endregion

	#region Public
	/// <summary>
	/// Angle passed to the model rotation on each press: positive for the left button, negated for
	/// the right one.
	/// </summary>
	public float rotateStep = 10f;
	#endregion

	#region Properties
	public int SellPrice
	{
		get{ return sellPrice;}
		set
		{
			SetProperty(ref sellPrice, value, "SellPrice");
		}
	}
	/// <summary>
	/// Changing the count also recomputes SellPrice from the selected item's unit price, e.g. 3 ×
	/// 50 gives 150. The recompute runs only when SetProperty reports a change.
	/// </summary>
	public int SellCount
	{
		get{ return sellCount;}
		set
		{
			if (SetProperty(ref sellCount, value, "SellCount"))
			{
				this.SellPrice = value * selectedItem.NestAccessoryData.SellPrice;
			}
		}
	}
	/// <summary>
	/// Has no backing field, so UpdateCommanState raises its change notification by name.
	/// </summary>
	public bool IsSellState
	{
		get 
		{ 
			return selectedItem.CurrentCount > 0;
		}
	}
	public string ShoesIconName
	{
		get{ return shoesIconName;}
		set
		{
			SetProperty (ref shoesIconName, value, "ShoesIconName");
		}
	}
	public string BackIconName
	{
		get{ return backIconName;}
		set
		{
			SetProperty (ref backIconName, value, "BackIconName");
		}
	}
	public string HeadIconName
	{
		get{ return headIconName;}
		set
		{
			SetProperty (ref headIconName, value, "HeadIconName");
		}
	}
	public string FashionIconName
	{
		get{ return fashionIconName;}
		set
		{
			SetProperty (ref fashionIconName, value, "FashionIconName");
		}
	}
	public bool IsEquipShoes
	{
		get{ return isEquipShoes;}
		set
		{
			SetProperty (ref isEquipShoes, value, "IsEquipShoes");
		}
	}
	public bool IsEquipBack
	{
		get{ return isEquipBack;}
		set
		{
			SetProperty (ref isEquipBack, value, "IsEquipBack");
		}
	}
	public bool IsEquipHead
	{
		get{ return isEquipHead;}
		set
		{
			SetProperty (ref isEquipHead, value, "IsEquipHead");
		}
	}
	public bool IsEquipFashion
	{
		get{ return isEquipFashion;}
		set
		{
			SetProperty (ref isEquipFashion, value, "IsEquipFashion");
		}
	}
	/// <summary>
	/// Write-only. The view hands in its collection view, and the setter attaches the equip sort
	/// comparer.
	/// </summary>
	public ICollectionView EquipView
	{
		set
		{
			this.SetEquipView(value);
		}
	}
	public ICollectionView CollectionView
	{
		set
		{
			this.SetCollectionView(value);
		}
	}
	public int ExitButton
	{
		get{ return exitButton;}
		set
		{
			SetProperty(ref exitButton,value,"ExitButton");
		}
	}
	/// <summary>
	/// Mirrors the slot into BagManager.CurrentAccessoryType but raises no change notification. The
	/// mode switches notify "AccessoryType" themselves or notify all properties.
	/// </summary>
	public AccessoryType AccessoryType
	{
		get { return accessoryType;}
		set
		{
			if (accessoryType == value)
			{
				return;
			}

			BagManager.Instance.CurrentAccessoryType = value;
			accessoryType = value;
		}
	}
	public ObservableList<AccessoryItemModel> AccessoryItemList
	{
		get { return accessoryItemList;}
		set
		{
			SetProperty(ref accessoryItemList,value,"AccessoryItemList");
		}
	}
	public ObservableList<AccessoryItemModel> EquipedAccessoryItemList
	{
		get { return equipedAccessoryItemList;}
		set
		{
			SetProperty(ref equipedAccessoryItemList,value,"EquipedAccessoryItemList");
		}
	}
	public ObservableList<GamePickUpItemModel> PickUpItemList
	{
		get { return pickUpItemList;}
		set
		{
			SetProperty(ref pickUpItemList,value, "PickUpItemList");
		}
	}
	public AccessoryItemModel SelectedItem
	{
		get{ return selectedItem;}
	}
	public AccessoryItemModel EquipItem
	{
		get{ return equipItem;}
	}
	public SelectCommandState CommandState
	{
		get{ return commandState;}
		set
		{
			SetProperty(ref commandState,value, "CommandState");
		}
	}
	public ObservableList<AbilitySkillModel> SkillItemList
	{
		get { return skillItemList;}
		set
		{
			SetProperty(ref skillItemList,value,"SkillItemList");
		}
	}
	/// <summary>
	/// This getter and those below read straight from selectedItem. Their bindings refresh only
	/// when NotifyAllPropertiesChanged runs.
	/// </summary>
	public bool IsUnlock
	{
		get{ return selectedItem.IsOwnItem;}
	}
	public bool IsEquiped
	{
		get{ return selectedItem.IsEquiped;}
	}
	public string ItemDescName
	{
		get{ return selectedItem.Description;}
	}
	public string AccessoryName
	{
		get{ return selectedItem.Name;}
	}
	public string GradeImageName
	{
		get{ return selectedItem.Grade;}
	}
	public int FightingCapacity
	{
		get { return selectedItem.FightingCapacity;}
	}
	public string BuyAccessoryIconName
	{
		get{ return selectedItem.BuyAccessoryIconName;}
	}
	public string BuyAccessoryCost
	{
		// Fills the localized "BtnBuyEmojiText" template, passing the currency icon name and then
		// the price as format arguments.
		get{ 
			int goldCost = selectedItem.BuyCostPrice;
			string resultText = GameDataSet.GetHintText("BtnBuyEmojiText");
			return string.Format (resultText, selectedItem.BuyAccessoryIconName, goldCost);}
	}
	#endregion

	#region Commands
	public ICommand BackCommand { get; private set; }
	public ICommand EquipCommand { get; private set;}
	public ICommand BuyCommand { get; private set; }
	public ICommand DischargeCommand { get; private set; }
	public ICommand OpenSellCommand { get; private set; }
	public ICommand CloseSellCommand { get; private set; }
	public ICommand SellCommand { get; private set; }
	public ICommand LeftRotateModelCommand { get; private set;}
	public ICommand RightRotateModelCommand { get; private set;}
	public ICommand FashionAccessoryCommand { get; private set; }
	public ICommand HeadAccessoryCommand { get; private set; }
	public ICommand BackAccessoryCommand { get; private set; }
	public ICommand ShoesAccessoryCommand { get; private set; }
	public ICommand LeftSelectedCommand { get; private set; }
	public ICommand RightSelectedCommand { get; private set; }
	public ICommand AddSellCountCommand { get; private set; }
	public ICommand ReduceSellCountCommand { get; private set; }
	#endregion

	#region MonoBehaviour API
	/// <summary>
	/// Order matters: the lists exist before InitPickUpList fills one, and every item has its
	/// SelectCommand before the object is published as a binding source. The panel enter/exit hooks
	/// are registered last.
	/// </summary>
	private void Start()
	{
		var bag = BagManager.Instance;

		this.accessoryItemList = new ObservableList<AccessoryItemModel>();
		this.equipedAccessoryItemList = new ObservableList<AccessoryItemModel> ();
		this.pickUpItemList = new ObservableList<GamePickUpItemModel>();

		InitPickUpList();

		LoadData();

		RegisterClientService();

		RegisterCommand();

		BindUtility.AddSource(this, bindName);

		// The select and discharge reply handlers stay subscribed for the object's lifetime, while
		// the buy and sell handlers exist only between EnterPanel and ExitPanel.
		ScreenStates.RegisterStateEvent("AvatarPanel", EnterPanel, ExitPanel);
	}

	/// <summary>
	/// Undoes the registrations made in Start.
	/// </summary>
	private void OnDestroy()
	{
		UnregisterClientService();

		BindUtility.RemoveSource(this);

		ScreenStates.UnregisterStateEvent("AvatarPanel", EnterPanel, ExitPanel);
	}
	#endregion

	#region Private Handler
	private void RegisterCommand()
	{
		BackCommand = new RelayCommand(BackPanel);
		EquipCommand = new RelayCommand(ClickEquipButtonAction);
		BuyCommand = new RelayCommand(BuyAccessoryAction);
		DischargeCommand = new RelayCommand(DischargeAccessoryAction);
		OpenSellCommand = new RelayCommand (OpenSellAction);
		CloseSellCommand = new RelayCommand (CloseSellAction);
		SellCommand = new RelayCommand (() => SellAccessoryAction (selectedItem));
		LeftRotateModelCommand = new RelayCommand(RotateRoleModelLeft);
		RightRotateModelCommand = new RelayCommand(RotateRoleModeRight);
		this.FashionAccessoryCommand = new RelayCommand(ChangeToFashionAccessoryMode);
		this.HeadAccessoryCommand = new RelayCommand(ChangeToHeadAccessoryMode);
		this.BackAccessoryCommand = new RelayCommand(ChangeToBackAccessoryMode);
		this.ShoesAccessoryCommand = new RelayCommand(ChangeToShoesAccessoryMode);
		AddSellCountCommand = new RelayCommand(() => { AddSellCountAction(selectedItem); });
		ReduceSellCountCommand = new RelayCommand(ReduceSellCountAction);
		// The Can* predicates let the view enable the arrows: left needs a selection above index
		// 0, and right needs room before the last index.
		this.LeftSelectedCommand = new RelayCommand(LeftSelectedHandler, CanLeftSelected);
		this.RightSelectedCommand = new RelayCommand(RightSelectedHandler, CanRightSelected);
	}

	private void RegisterClientService()
	{
		var client = ClientService.Instance;
		if (client != null)
		{
			client.ReplySelectAccessoryEvent += this.OnReplySelectAccessoryEvent;
			client.ReplyDischargeAccessoryEvent += this.OnReplyDischargeAccessoryEvent;
		}
	}
	private void UnregisterClientService()
	{
		var client = ClientService.Instance;
		if (client != null)
		{
			client.ReplySelectAccessoryEvent -= this.OnReplySelectAccessoryEvent;
			client.ReplyDischargeAccessoryEvent -= this.OnReplyDischargeAccessoryEvent;
		}
	}

	/// <summary>
	/// Waits one frame and then runs the callback, skipping it if it is null.
	/// </summary>
	private IEnumerator DelayExecute(System.Action callback)
	{
		yield return null;
		if (callback != null)
		{
			callback.Invoke ();
		}
	}

	/// <summary>
	/// 进入外观面板
	/// </summary>
	private void EnterPanel()
	{
		// ExitPanel resets the slot to None, so this switch is never skipped by its early return
		// when the panel is entered again.
		ChangeToFashionAccessoryMode();

		var client = ClientService.Instance;
		if (client != null)
		{
			client.ReplyBuyItemEvent += this.OnReplyBuyItemEvent;
			client.ReplySellItemEvent += this.OnReplySellItemEvent;
		}

		CharacterCustomManager.GetInstance ().ActiveModel (CustomizationGroup.AccessoryPanel);
		CharacterCustomManager.GetInstance().InactivePetModel();

		MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance ();
		cameraManager.ActiveSingleCamera ("MainMenuCharacter");
		CameraEffectManager.GetInstance ().StopEffect ("MoveToTargetEffect");
		CameraEffectManager.GetInstance ().StartEffect ("MoveToTargetEffect", cameraManager.enterGrowthMenuArgs);

		// The equipped summary is rebuilt one frame later through DelayExecute, not straight away.
		StartCoroutine (DelayExecute(UpdateEquipedList));
	}

	private void ExitPanel()
	{
		var client = ClientService.Instance;
		if (client != null)
		{
			client.ReplyBuyItemEvent -= this.OnReplyBuyItemEvent;
			client.ReplySellItemEvent -= this.OnReplySellItemEvent;
		}
		// Clears the selection state and sets the slot to None through the property, so
		// BagManager's current type is reset too.
		BagManager.Instance.ResetPickUpCurrentExtraValue ();
		selectedItem = null;
		equipItem = null;

		AccessoryType = AccessoryType.None;

		ResetRoleRotation ();
	}

	/// <summary>
	/// Plays the exit sound and leaves the screen.
	/// </summary>
	private void BackPanel()
	{
		PlayExitAudio ();
		// The increment followed by the reset makes two changes to ExitButton, so anything bound
		// to it sees a change on each press while the stored value returns to 0.
		this.ExitButton++;
		this.ExitButton = 0;
		ScreenManagerEx.Instance.PopState();
	}

	/// <summary>
	/// Plays the confirm sound and opens the "SellItemMessageBox" dialog.
	/// </summary>
	private void OpenSellAction ()
	{
		PlayConfirmAudio ();
		MessageBoxManager.Instance.Open ("SellItemMessageBox", new MessageBoxManager.MessageBoxArgs ());
	}

	/// <summary>
	/// Resetting SellCount also resets SellPrice to 0 before the dialog closes.
	/// </summary>
	private void CloseSellAction ()
	{
		PlayExitAudio ();
		SellCount = 0;
		MessageBoxManager.Instance.Close("SellItemMessageBox", true);
	}

	/// <summary>
	/// Caps the count at the item's stock: with CurrentCount 3 the count steps 0→1→2→3 and then
	/// stays at 3.
	/// </summary>
	private void AddSellCountAction (AccessoryItemModel itemModel)
	{
		var count = itemModel.CurrentCount;
		if (SellCount >= count)
		{
			return;
		}
		this.SellCount++;
	}

	/// <summary>
	/// Floors the count at 0.
	/// </summary>
	private void ReduceSellCountAction ()
	{
		if (this.SellCount <= 0)
		{
			return;
		}
		this.SellCount--;
	}

	/// <summary>
	/// Sends a sale request only for a positive count of an owned item. The result arrives later in
	/// OnReplySellItemEvent.
	/// </summary>
	private void SellAccessoryAction (AccessoryItemModel itemModel)
	{
		if (this.SellCount <= 0)
		{
			return;
		}
		if (!itemModel.IsOwnItem)
		{
			return;
		}
		var server = ClientService.Instance.ServerService;
		if (server != null)
		{
			server.SellItem(ItemType.Accessory, itemModel.ItemID, this.SellCount);
		}
	}

	/// <summary>
	/// Picks the item one index lower by running that item's own SelectCommand, so the selection
	/// goes through ClickGrothItem. With no selection it searches for index -1 and finds none.
	/// </summary>
	private void LeftSelectedHandler()
	{
		var selectIndex = selectedItem != null ? selectedItem.Index : 0;

		foreach (var childModel in accessoryItemList)
		{
			if (selectIndex - 1 == childModel.Index)
			{
				childModel.SelectCommand.Execute();
				break;
			}
		}
	}
	private bool CanLeftSelected()
	{
		if (selectedItem == null)
			return false;

		if (accessoryItemList.Count > 0)
			return selectedItem.Index > 0;
		else
			return false;
	}
	/// <summary>
	/// With no selection the start index is -1, so the item at index 0 is selected.
	/// CanRightSelected allows this case.
	/// </summary>
	private void RightSelectedHandler()
	{
		var selectIndex = selectedItem != null ? selectedItem.Index : -1;

		foreach (var childModel in accessoryItemList)
		{
			if (selectIndex + 1 == childModel.Index)
			{
				childModel.SelectCommand.Execute();
				break;
			}
		}
	}
	/// <summary>
	/// Example: with 5 items and index 4 selected, 4 &lt; 4 is false, so the right arrow is
	/// disabled.
	/// </summary>
	private bool CanRightSelected()
	{
		if (selectedItem == null)
			return true;

		if (accessoryItemList.Count > 0)
			return selectedItem.Index < accessoryItemList.Count - 1;
		else
			return false;
	}
	/// <summary>
	/// Previews an item: it moves the IsSelect flag, refreshes the bag's pickup comparison values,
	/// clears the item's new flag on the server, recomputes the command, and swaps the model part
	/// for the character's gender.
	/// </summary>
	private void ClickGrothItem(AccessoryItemModel item)
	{
		if (item == selectedItem)
			return;

		if (selectedItem != null)
			selectedItem.IsSelect = false;

		BagManager bag = BagManager.Instance;
		// At this point selectedItem is still the old selection. The equipped item is used as the
		// comparison baseline only when it matches that slot's type, and otherwise null is passed.
		if (equipItem != null && selectedItem != null
			&& equipItem.AccessoryType == selectedItem.AccessoryType)
		{
			bag.RefreshPickUpExtraValue (equipItem, item);
		}
		else
		{
			bag.RefreshPickUpExtraValue (null, item);
		}

		selectedItem = item;
		selectedItem.IsSelect = true;

		UpdateProperty();
		if (selectedItem.IsNew)
		{
			ClientService.Instance.ServerService.RemoveItemNewFlag(selectedItem.ModelItemType, selectedItem.NestAccessoryData.ItemID);
		}
		UpdateCommanState ();

		CustomizationPosition position = ConvertAccessoryType (selectedItem.AccessoryType);
		bool isFemale = BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.IsFemale;
		CharacterCustomManager.GetInstance ().ChangeModel (position, selectedItem.GetAssetName(isFemale));
	}

	/// <summary>
	/// Ignores the request when nothing is selected, the item is locked, or it is already the
	/// equipped item.
	/// </summary>
	private void ClickEquipButtonAction()
	{
		if (selectedItem == null)
			return;
		
		if (selectedItem.IsLock)
			return;

		if (equipItem == selectedItem)
			return;

		// equipItem is set optimistically before the server replies. A failed reply restores its
		// previous value.
		previousEquipItem = equipItem;
		equipItem = selectedItem;
		ClientService.Instance.ServerService.SelectAccessory(selectedItem.ItemID);
	}

	/// <summary>
	/// Gacha-only items open "TimerDropsPanel" rather than sending a buy request. The purchase
	/// reply is handled in OnReplyBuyItemEvent.
	/// </summary>
	private void BuyAccessoryAction()
	{
		if (CommandState == SelectCommandState.GachaBuy)
		{
			ScreenManagerEx.Instance.PushState("TimerDropsPanel");
			return;
		}
		PlayConfirmAudio ();
		ClientService.Instance.ServerService.BuyItem(selectedItem.ModelItemType, selectedItem.ItemID, 0);
	}

	/// <summary>
	/// Asks the server to take off whatever is equipped in the selected item's slot. The result
	/// arrives in OnReplyDischargeAccessoryEvent.
	/// </summary>
	private void DischargeAccessoryAction ()
	{
		PlayConfirmAudio ();
		IServerService server = ClientService.Instance.ServerService;
		if (server != null)
		{
			server.DischargeAccessory (selectedItem.AccessoryType);
		}
	}

	/// <summary>
	/// Returns early when Fashion is already active, which also stops repeated clicks from
	/// resetting the preview.
	/// </summary>
	private void ChangeToFashionAccessoryMode()
	{
		if (this.accessoryType == AccessoryType.Fashion)
			return;
		// Runs before the type changes, so it resets the model part of the slot being left and not
		// the new one.
		ChangeModelToDefault (accessoryType);
		BagManager.Instance.ResetPickUpCurrentExtraValue ();
		AccessoryType = AccessoryType.Fashion;
		UpdateAccessoryList();
		UpdateSelectAndEquipItem ();
		// With no equipped item in the new slot nothing is selected, so the button is hidden
		// through None and only the slot change is announced.
		if (selectedItem != null)
		{
			UpdateCommanState();
			this.RefreshView();
			this.NotifyAllPropertiesChanged();
		}
		else
		{
			this.CommandState = SelectCommandState.None;
			this.NotifyPropertyChanged("AccessoryType");
		}

		// UI转到正面视图
		Vector3 eulerAngles = new Vector3 (0, 0, 0);
		CharacterCustomManager.GetInstance().RotateCurrentRoleBack(eulerAngles);
	}

	/// <summary>
	/// Same sequence as the Fashion switch, for the Head slot, with the model facing front.
	/// </summary>
	private void ChangeToHeadAccessoryMode ()
	{
		if (accessoryType == AccessoryType.Head)
			return;
		ChangeModelToDefault (accessoryType);
		BagManager.Instance.ResetPickUpCurrentExtraValue ();
		AccessoryType = AccessoryType.Head;
		UpdateAccessoryList();
		UpdateSelectAndEquipItem ();
		if (selectedItem != null)
		{
			UpdateCommanState();
			this.RefreshView();
			this.NotifyAllPropertiesChanged();
		}
		else
		{
			this.CommandState = SelectCommandState.None;
			this.NotifyPropertyChanged("AccessoryType");
		}

		// UI转到正面视图
		Vector3 eulerAngles = new Vector3 (0, 0, 0);
		CharacterCustomManager.GetInstance().RotateCurrentRoleBack(eulerAngles);
	}

	/// <summary>
	/// Same sequence as the Fashion switch, except the model turns 180 degrees so the back
	/// accessory is visible.
	/// </summary>
	private void ChangeToBackAccessoryMode ()
	{
		if (accessoryType == AccessoryType.Back)
			return;
		ChangeModelToDefault (accessoryType);
		BagManager.Instance.ResetPickUpCurrentExtraValue ();
		AccessoryType = AccessoryType.Back;
		UpdateAccessoryList();
		UpdateSelectAndEquipItem ();
		if (selectedItem != null)
		{
			UpdateCommanState();
			this.RefreshView();
			this.NotifyAllPropertiesChanged();
		}
		else
		{
			this.CommandState = SelectCommandState.None;
			this.NotifyPropertyChanged("AccessoryType");
		}

		// UI转到背面型
		Vector3 eulerAngles = new Vector3 (0, 180, 0);
		CharacterCustomManager.GetInstance().RotateCurrentRoleBack(eulerAngles);
	}

	/// <summary>
	/// Same sequence as the Fashion switch, for the Shoes slot, with the model facing front.
	/// </summary>
	private void ChangeToShoesAccessoryMode ()
	{
		if (accessoryType == AccessoryType.Shoes)
			return;
		ChangeModelToDefault (accessoryType);
		BagManager.Instance.ResetPickUpCurrentExtraValue ();
		AccessoryType = AccessoryType.Shoes;
		UpdateAccessoryList();
		UpdateSelectAndEquipItem ();
		if (selectedItem != null)
		{
			UpdateCommanState();
			this.RefreshView();
			this.NotifyAllPropertiesChanged();
		}
		else
		{
			this.CommandState = SelectCommandState.None;
			this.NotifyPropertyChanged("AccessoryType");
		}

		// UI转到正面型
		Vector3 eulerAngles = new Vector3 (0, 0, 0);
		CharacterCustomManager.GetInstance().RotateCurrentRoleBack(eulerAngles);
	}

	/// <summary>
	/// Copies the shop's pickup models once at start. It does nothing when the bag has no list.
	/// </summary>
	private void InitPickUpList()
	{
		var bag = BagManager.Instance;
		if (bag.ShopPickUpItemList == null)
		{
			return;
		}
		foreach (var pickUpModel in bag.ShopPickUpItemList)
		{
			pickUpItemList.Add (pickUpModel);
		}
	}

	/// <summary>
	/// Rebuilds the equipped list from owned items and refreshes every pickup model's current
	/// value.
	/// </summary>
	private void UpdateEquipedList ()
	{
		var bag = BagManager.Instance;
		this.EquipedAccessoryItemList.Clear();
		foreach (var itemModel in bag.OwnedAccessoryItemList)
		{
			if (itemModel.IsEquiped)
			{
				EquipedAccessoryItemList.Add(itemModel);
			}
		}
		foreach (GamePickUpItemModel pickUpItem in pickUpItemList)
		{
			pickUpItem.UpdateCurrentValue ();
		}

		// When nothing is equipped it returns here, so the slot flags and icon names keep their
		// previous values.
		if (EquipedAccessoryItemList.Count <= 0)
		{
			return;
		}

		if (bag.FashionAccessoryItem != null)
		{
			this.FashionIconName = bag.FashionAccessoryItem.IconName;
			IsEquipFashion = true;
		}
		else
		{
			IsEquipFashion = false;
		}

		if (bag.HeadAccessoryItem != null)
		{
			this.HeadIconName = bag.HeadAccessoryItem.IconName;
			IsEquipHead = true;
		}
		else
		{
			IsEquipHead = false;
		}

		if (bag.BackAccessoryItem != null)
		{
			this.BackIconName = bag.BackAccessoryItem.IconName;
			IsEquipBack = true;
		}
		else
		{
			IsEquipBack = false;
		}

		if (bag.ShoesAccessoryItem != null)
		{
			this.ShoesIconName = bag.ShoesAccessoryItem.IconName;
			IsEquipShoes = true;
		}
		else
		{
			IsEquipShoes = false;
		}
	}

	/// <summary>
	/// Selects the equipped item of the current slot, if there is one.
	/// </summary>
	private void UpdateSelectAndEquipItem ()
	{
		var bag = BagManager.Instance;
		// Clearing the selection first stops ClickGrothItem's early return from matching, and it
		// makes ClickGrothItem pass null as the comparison baseline.
		selectedItem = null;
		AccessoryItemModel clickModel = null;

		switch (accessoryType)
		{
		case AccessoryType.Fashion:
			if (bag.FashionAccessoryItem != null)
			{
				clickModel = bag.FashionAccessoryItem;
				equipItem = clickModel;
			}
			break;
		case AccessoryType.Head:
			if (bag.HeadAccessoryItem != null)
			{
				clickModel = bag.HeadAccessoryItem;
				equipItem = clickModel;
			}
			break;
		case AccessoryType.Back:
			if (bag.BackAccessoryItem != null)
			{
				clickModel = bag.BackAccessoryItem;
				equipItem = clickModel;
			}
			break;
		case AccessoryType.Shoes:
			if (bag.ShoesAccessoryItem != null)
			{
				clickModel = bag.ShoesAccessoryItem;
				equipItem = clickModel;
			}
			break;
		}
		if (clickModel != null)
		{
			ClickGrothItem (clickModel);
		}
	}

	/// <summary>
	/// Works out the button state from lock, stock and equip status. A locked item, or an
	/// unequipped one with zero stock, offers Buy or GachaBuy. An owned item that is the equipped
	/// item offers Equiped for Fashion or Discharge when flagged equipped, and otherwise
	/// CommandState is left unchanged. Any other item offers Equip.
	/// </summary>
	private void UpdateCommanState()
	{
		bool hasNoStock = !selectedItem.IsEquiped && selectedItem.CurrentCount == 0;
		if (selectedItem.IsLock
			|| hasNoStock)
		{
			if (selectedItem.IsGachaBuy)
			{
				CommandState = SelectCommandState.GachaBuy;
			}
			else
			{
				CommandState = SelectCommandState.Buy;
			}
		}
		else
		{
			if (selectedItem.IsOwnItem && equipItem != null && equipItem == selectedItem)
			{
				if (selectedItem.AccessoryType == AccessoryType.Fashion)
				{
					CommandState = SelectCommandState.Equiped;
				}
				else if (selectedItem.IsEquiped)
				{
					CommandState = SelectCommandState.Discharge;
				}
			}
			else
			{
				CommandState = SelectCommandState.Equip;
			}
		}

		NotifyPropertyChanged("IsSellState");
	}

	/// <summary>
	/// Gives every accessory in the bag a SelectCommand that previews it. curItem is declared
	/// inside the loop, so each closure captures its own item.
	/// </summary>
	private void LoadData()
	{
		var bag = BagManager.Instance;
		var characterID = bag.CurrentCharacterItem.ItemID;
		foreach (var pair in bag.AccessoryItemDic)
		{
			var curItem = pair.Value;
			curItem.SelectCommand = new RelayCommand(() => ClickGrothItem(curItem));
		}
	}

	/// <summary>
	/// Fills the visible list with the current slot's items that the current character may own, and
	/// clears their IsSelect flags so that ClickGrothItem can set a single one.
	/// </summary>
	private void UpdateAccessoryList()
	{
		accessoryItemList.Clear ();
		var bag = BagManager.Instance;
		var characterID = bag.CurrentCharacterItem.ItemID;
		foreach (var pair in bag.AccessoryItemDic)
		{
            var item = pair.Value;
			if (item.AccessoryType != AccessoryType)
				continue;
			if (!item.CheckValidOwner(characterID))
				continue;
			item.IsSelect = false;
            accessoryItemList.Add(item);
        }
		this.RefreshView();
	}

	private void UpdateProperty()
	{
		this.NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// On failure it shows the localized reason as a toast and rolls equipItem back to the value
	/// saved before the request.
	/// </summary>
	private void OnReplySelectAccessoryEvent(SelectionResult result)
	{
		if (result != SelectionResult.Success)
		{
			InstanceManager instMgr = InstanceManager.Instance;
			if (instMgr)
			{
				instMgr.toast.ShowGeneralText(GameDataSet.Instance.GetSelectionResultHintText(result));
			}

			equipItem = previousEquipItem;
			return;
		}

		// On success the bag's equipped record and fighting value are updated. Then the summary,
		// the button, the model part, the avatar-change animation, the slot effect and the pickup
		// values are refreshed, in that order.
		selectedItem.IsEquiped = true;
		SelectAccessory ();
		UpdateEquipedList ();
		UpdateCommanState ();

		CustomizationPosition position = ConvertAccessoryType (selectedItem.AccessoryType);
		bool isFemale = BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.IsFemale;
		CharacterCustomManager.GetInstance ().ChangeModel (position, selectedItem.GetAssetName(isFemale));

		GameMainMenuModelManager.GetInstance().SetModelAnimatorTrigger("CharacterModel", "ChangeAvatar");

		SelectedItemPlayFx (selectedItem.AccessoryType);
		BagManager.Instance.UpdatePickUpCurrentExtraValue ();
	}

	/// <summary>
	/// Reverses an equip after the server confirms: it updates the bag record, clears the flags,
	/// and resets the model part to its default.
	/// </summary>
	private void OnReplyDischargeAccessoryEvent(SelectionResult result)
	{
		if (result != SelectionResult.Success)
		{
			return;
		}
		BagManager.Instance.UpdateEquipedAccessoryItem (selectedItem.AccessoryType);
		selectedItem.IsEquiped = false;
		equipItem = null;
		UpdateEquipedList ();
		UpdateCommanState ();
		UpdateProperty ();
		BagManager.Instance.UpdatePickUpCurrentExtraValue ();

		ChangeModelToDefault (selectedItem.AccessoryType);
	}

	/// <summary>
	/// Ignores failed purchases. Success recomputes the command, for example from Buy to Equip.
	/// </summary>
	private void OnReplyBuyItemEvent(InventoryResult result)
	{
		if (result != InventoryResult.Success)
		{
			return;
		}

		this.UpdateCommanState();

		// Fashion purchases go through the collection reward flow, and the other slots go through
		// the general reward popup.
		if (selectedItem.AccessoryType == AccessoryType.Fashion)
		{
			// 外观配饰转到搜集面板显示&弹出奖励面板
			InstanceManager.Instance.collectReward.CollectAccessoryItems (selectedItem);
		}
		else
		{
			// 其他配饰只弹出奖励面板
			InstanceManager.Instance.generalReward.ClaimNewAccessory (selectedItem);
		}
		this.RefreshView();
		this.NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// The gold reward is the unit sell price times SellCount, e.g. 50 × 3 = 150 "GoldOne". It has
	/// to be computed before SellCount is reset to 0.
	/// </summary>
	private void OnReplySellItemEvent (InventoryResult result)
	{
		if (result != InventoryResult.Success)
		{
			return;
		}
		RewardItemModel reward = new RewardItemModel ();
		var sp = selectedItem.NestAccessoryData.SellPrice;
		var rewardGoldCount = sp * this.SellCount;
		reward.SetRewardItemInfo (ItemType.Currency, "GoldOne", rewardGoldCount, false);
		InstanceManager.Instance.collectReward.CollectRewardItems (reward);
		this.SellCount = 0;
		this.RefreshView();
		MessageBoxManager.Instance.Close ("SellItemMessageBox", true);
		UpdateCommanState();
	}

	/// <summary>
	/// Does nothing for None, which is the slot value after ExitPanel. This lets a mode switch on
	/// first entry skip the reset.
	/// </summary>
	private void ChangeModelToDefault(AccessoryType type)
	{
		if (type == AccessoryType.None)
		{
			return;
		}

		CustomizationPosition position = ConvertAccessoryType (type);
		CharacterCustomManager model = CharacterCustomManager.GetInstance ();
		if (model != null)
		{
			model.ChangeToDefault (position);
		}
	}

	/// <summary>
	/// Records the newly equipped item for its slot in the bag, recalculates fighting power, and
	/// marks it as equipped in this view.
	/// </summary>
	private void SelectAccessory ()
	{
		BagManager.Instance.UpdateEquipedAccessoryItem (selectedItem.AccessoryType);
		BagManager.Instance.UpdateFighting ();
		equipItem = selectedItem;
	}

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
			GameAudioManager.GetInstance ().PlaySingleAudio (AudioName.Exit_Click);
		}
	}

	/// <summary>
	/// Rotates the model about its own up axis by rotateStep.
	/// </summary>
	private void RotateRoleModelLeft() {
		CharacterCustomManager.GetInstance().RotateCurrentRoleModel(Vector3.up, this.rotateStep, Space.Self);
	}

	/// <summary>
	/// Same rotation as the left button with the angle negated.
	/// </summary>
	private void RotateRoleModeRight() {
		CharacterCustomManager.GetInstance().RotateCurrentRoleModel(Vector3.up, -this.rotateStep, Space.Self);
	}

	/// <summary>
	/// Checks that the manager instance exists before resetting the rotation, since it is also
	/// called while the panel is being exited.
	/// </summary>
	private void ResetRoleRotation() {
		if (CharacterCustomManager.GetInstance())
		{
			CharacterCustomManager.GetInstance().ResetCurrentRoleRotation();
		}
	}

	/// <summary>
	/// Maps an accessory slot to a model attachment position. None and any unlisted type fall back
	/// to Body.
	/// </summary>
	private CustomizationPosition ConvertAccessoryType(AccessoryType accessoryType)
	{
		switch (accessoryType) {
		case AccessoryType.Fashion:
			return CustomizationPosition.Body;
		case AccessoryType.Head:
			return CustomizationPosition.Hat;
		case AccessoryType.Back:
			return CustomizationPosition.Back;
		case AccessoryType.Shoes:
			return CustomizationPosition.Foot;
		default:
			return CustomizationPosition.Body;
		}
	}

	/// <summary>
	/// Switches on the equip effect named for the slot. Back uses the "Bag" effect, and None does
	/// nothing.
	/// </summary>
	private void SelectedItemPlayFx (AccessoryType accessoryType)
	{
		EffectManager effectManager = EffectManager.Instance;
		switch (accessoryType)
		{
		case AccessoryType.Fashion:
			effectManager.SetEffectActive ("Body", true);
			break;
		case AccessoryType.Head:
			effectManager.SetEffectActive ("Head", true);
			break;
		case AccessoryType.Back:
			effectManager.SetEffectActive ("Bag", true);
			break;
		case AccessoryType.Shoes:
			effectManager.SetEffectActive ("Shoes", true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Removes the sort from the previous view before swapping, then attaches SortItem to the new
	/// view and refreshes it.
	/// </summary>
	private void SetCollectionView(ICollectionView value)
	{
		if (this.collectionView != null)
		{
			this.collectionView.Sort = null;
		}
		this.collectionView = value;
		if (this.collectionView != null)
		{
			this.collectionView.Sort = this.SortItem;
		}
		RefreshView();
	}

	/// <summary>
	/// Both arguments are cast with as and compared through the item's own CompareTo.
	/// </summary>
	private int SortItem(object lhs, object rhs)
	{
		AccessoryItemModel lhsItem = lhs as AccessoryItemModel;
		AccessoryItemModel rhsItem = rhs as AccessoryItemModel;
		int ret = lhsItem.CompareTo(rhsItem);
		return ret;
	}

	private void RefreshView()
	{
		if (this.collectionView != null)
		{
			this.collectionView.Refresh();
		}
	}

	/// <summary>
	/// Same swap as SetCollectionView, but using the equip ordering.
	/// </summary>
	private void SetEquipView(ICollectionView value)
	{
		if (this.equipView != null)
		{
			this.equipView.Sort = null;
		}
		this.equipView = value;
		if (this.equipView != null)
		{
			this.equipView.Sort = this.SortEquipItem;
		}
	}
	/// <summary>
	/// Orders equipped items by the item's EquipCompareTo.
	/// </summary>
	private int SortEquipItem(object lhs, object rhs)
	{
		AccessoryItemModel lhsItem = lhs as AccessoryItemModel;
		AccessoryItemModel rhsItem = rhs as AccessoryItemModel;
		int ret = lhsItem.EquipCompareTo(rhsItem);
		return ret;
	}
	private void RefreshEquipView()
	{
		if (this.equipView != null)
		{
			this.equipView.Refresh();
		}
	}
	#endregion

	#region IViewTestHandler
	/// <summary>
	/// Lets a view test open the panel directly, without a screen state change.
	/// </summary>
	public void Init()
	{
		EnterPanel ();
	}

	/// <summary>
	/// Lets a view test close the panel directly, mirroring ExitPanel.
	/// </summary>
	public void Release()
	{
		ExitPanel ();
	}
	#endregion
}
