using Gravity.DravoRo;
using Gravity.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View model for the pet slot panel. It registers as a binding source under bindName, and it
/// re-reads slot state from BagManager and PlayerMsg whenever the server confirms a change.
/// </summary>
public class SortPetViewModel : BindableMonoBehaviour
{
    private const string bindName = "SortPetViewModel";

    private static readonly string PetModelPath = "Pet/";

    private ObservableList<PetItemModel> petItemList;
    public ObservableList<PetItemModel> PetItemList
    {
        get { return petItemList; }
        set { SetProperty(ref petItemList, value, "PetItemList"); }
    }

    private int clickPositionButton;
    public int ClickPositionButton
    {
        get { return clickPositionButton; }
        set { SetProperty(ref clickPositionButton, value, "ClickPositionButton"); }
    }

    private int clickExitButton;
    public int ClickExitButton
    {
        get { return clickExitButton; }
        set { SetProperty(ref clickExitButton, value, "ClickExitButton"); }
    }

    private SelectPetPosition selectedPetPosition = SelectPetPosition.MainPosition;
    public SelectPetPosition SelectedPetPosition
    {
        get { return selectedPetPosition; }
        set { SetProperty(ref selectedPetPosition, value, "SelectedPetPosition"); }
    }

    public ICommand BackCommand { get; private set; }
    public ICommand LeftSelectPosCommand { get; private set; }
    public ICommand UnloadLeftCommand { get; private set; }
    public ICommand RightSelectPosCommand { get; private set; }
    public ICommand UnloadRightCommand { get; private set; }
    public ICommand DisChargeAllPetCommand { get; private set; }

    void Start()
    {
        RegisterCommand();
        LoadData();
        RegisterClientService();
        // LoadData and the service hooks run first. Clearing the slot afterwards means no pet can
        // be equipped until a slot is chosen or a server reply picks a free one.
        SelectedPetPosition = SelectPetPosition.None;
        BindUtility.AddSource(this, bindName);
    }

    void OnDestroy()
    {
        UnregisterClientService();
        BindUtility.RemoveSource(this);
    }

    public void OpenSortPet()
    {
        MessageBoxManager.Instance.Open("SortPetMessageBox", new MessageBoxManager.MessageBoxArgs());
        StartCoroutine(UpdatePetSlotItemModel());
    }

    /// <summary>
    /// After a successful select, the first empty slot is picked: main before second. If both are
    /// full, the current choice is kept.
    /// </summary>
    private void UpdateCurrentSelectedPetPosition()
    {
        if (BagManager.Instance.CurrentPetItem == null)
        {
            SelectedPetPosition = SelectPetPosition.MainPosition;
        }
        else if (BagManager.Instance.CurrentSecondPetItem == null)
        {
            SelectedPetPosition = SelectPetPosition.SecondPosition;
        }
    }

    private void LoadData()
    {
        BagManager m_bag = BagManager.Instance;
        foreach (var petItemModel in m_bag.PetItemList)
        {
            PetItemModel currentItem = petItemModel;
            // The closure captures a per-iteration copy. Each item's EquipCommand equips exactly
            // that item.
            petItemModel.EquipCommand = new RelayCommand(() =>
            {
                EquipPetItem(currentItem);
            });
        }
        // The list is shared with BagManager rather than copied, so changes to the bag show up in
        // this binding.
        PetItemList = m_bag.PetItemList;
    }

    public string LeftPosIconName
    {
        get
        {
            PlayerMessage playerMessage = PlayerCharacter.Instance.PlayerMsg;
            if (!string.IsNullOrEmpty(playerMessage.SelectedPet))
            {
                return Gravity.DravoRo.GameDataSet.Instance.GetPetItemData(playerMessage.SelectedPet).IconName;
            }
            return string.Empty;
        }
    }

    public string RightPosIconName
    {
        get
        {
            PlayerMessage playerMessage = PlayerCharacter.Instance.PlayerMsg;
            if (!string.IsNullOrEmpty(playerMessage.SecondSelectedPet))
            {
                return Gravity.DravoRo.GameDataSet.Instance.GetPetItemData(playerMessage.SecondSelectedPet).IconName;
            }
            return string.Empty;
        }
    }

    public bool IsLeftPosEquiped
    {
        get
        {
            var msg = PlayerCharacter.Instance.PlayerMsg;
            return !string.IsNullOrEmpty(msg.SelectedPet);
        }
    }

    public bool IsRightPosEquiped
    {
        get
        {
            var msg = PlayerCharacter.Instance.PlayerMsg;
            return !string.IsNullOrEmpty(msg.SecondSelectedPet);
        }
    }
    private void RegisterCommand()
    {
        BackCommand = new RelayCommand(ExitCurrentPanel);
        LeftSelectPosCommand = new RelayCommand(SelectMainPosition);
        UnloadLeftCommand = new RelayCommand(() =>
        {
            UnloadPet(SelectPetPosition.MainPosition);
        });
        RightSelectPosCommand = new RelayCommand(SelectSecondPosition);
        UnloadRightCommand = new RelayCommand(() =>
        {
            UnloadPet(SelectPetPosition.SecondPosition);
        });
        DisChargeAllPetCommand = new RelayCommand(DischargeAllPet);
    }

    void EquipPetItem(PetItemModel equipItem)
    {
        if (equipItem == null)
        {
            Debug.LogError("SelectedPetItem is null");
            return;
        }

        if (!equipItem.IsOwnItem)
        {
            return;
        }

        if (equipItem.IsEquiped)
        {
            return;
        }

        // With no slot chosen, the equip is dropped silently and no request is sent.
        if (selectedPetPosition == SelectPetPosition.None)
        {
            return;
        }

        // The counter is bumped and then reset to 0. Each setter call raises a change
        // notification, so bound views see a pulse on every click.
        ++equipItem.ClickSelectButton;
        equipItem.ClickSelectButton = 0;

        if (ClientService.Instance != null)
        {
            // The bool flag asks for the second slot. The slot only changes visually when
            // OnReplySelectPetEvent reports Success.
            ClientService.Instance.ServerService.SelectPet(equipItem.NestPetItemMsg.ItemID, selectedPetPosition == SelectPetPosition.SecondPosition);
        }
    }

    void UnloadPet(SelectPetPosition position)
    {
        if (position == SelectPetPosition.None)
        {
            return;
        }

        SelectedPetPosition = position;
        // Unlike DischargeAllPet, this assumes ClientService.Instance exists.
        ClientService.Instance.ServerService.DischargePet(position);
    }

    void DischargeAllPet()
    {
        ClientService cs = ClientService.Instance;
        if (cs != null)
        {
            // Two separate requests are sent, one per slot. Each successful reply refreshes the
            // panel on its own.
            cs.ServerService.DischargePet(SelectPetPosition.MainPosition);
            cs.ServerService.DischargePet(SelectPetPosition.SecondPosition);
        }
        // The main slot is selected even when no service is present and nothing was sent.
        SelectedPetPosition = SelectPetPosition.MainPosition;
    }

    void SelectMainPosition()
    {
        ++ClickPositionButton;
        ClickPositionButton = 0;
        if (selectedPetPosition == SelectPetPosition.MainPosition)
        {
            return;
        }

        SelectedPetPosition = SelectPetPosition.MainPosition;
    }

    void SelectSecondPosition()
    {

        if (selectedPetPosition == SelectPetPosition.SecondPosition)
        {
            return;
        }

        SelectedPetPosition = SelectPetPosition.SecondPosition;
    }

    void ExitCurrentPanel()
    {
        ++ClickExitButton;
        ClickExitButton = 0;
        SelectedPetPosition = SelectPetPosition.None;
        MessageBoxManager.Instance.Close("SortPetMessageBox", true);
    }

    /// <summary>
    /// Registration is skipped when no service exists at Start. OnDestroy then finds nothing to
    /// remove, so the pair stays balanced.
    /// </summary>
    void RegisterClientService()
    {
        ClientService cs = ClientService.Instance;
        if (cs != null)
        {
            cs.ReplySelectPetEvent += OnReplySelectPetEvent;
            cs.ReplyDisChargePetEvent += OnReplyDisChargePetEvent;
        }
    }

    void UnregisterClientService()
    {
        ClientService cs = ClientService.Instance;
        if (cs != null)
        {
            cs.ReplySelectPetEvent -= OnReplySelectPetEvent;
            cs.ReplyDisChargePetEvent -= OnReplyDisChargePetEvent;
        }
    }
    ICollectionView collectionView;
    public ICollectionView CollectionView { set { SetCollectionView(value); } }

    #region Event Handler

    /// <summary>
    /// A failed reply leaves the fighting values, icons and slot models untouched.
    /// </summary>
    void OnReplySelectPetEvent(SelectionResult result)
    {
        if (result != SelectionResult.Success)
        {
            return;
        }
        BagManager.Instance.UpdateFighting();

        // These properties are computed on each read from PlayerMsg. They must be notified by
        // name, or bound views keep the old icons.
        NotifyPropertyChanged("RightPosIconName");
        NotifyPropertyChanged("LeftPosIconName");
        NotifyPropertyChanged("IsLeftPosEquiped");
        NotifyPropertyChanged("IsRightPosEquiped");
        UpdateCurrentSelectedPetPosition();
        StartCoroutine(UpdatePetSlotItemModel());
    }

    /// <summary>
    /// Same refresh as for a select, but the chosen slot is left as it is.
    /// </summary>
    void OnReplyDisChargePetEvent(SelectionResult result)
    {
        if (result != SelectionResult.Success)
        {
            return;
        }

        BagManager.Instance.UpdateFighting();

        NotifyPropertyChanged("RightPosIconName");
        NotifyPropertyChanged("LeftPosIconName");
        NotifyPropertyChanged("IsLeftPosEquiped");
        NotifyPropertyChanged("IsRightPosEquiped");
        StartCoroutine(UpdatePetSlotItemModel());

    }
    #endregion
    /// <summary>
    /// The sort comparer is removed from the old view first, so only one view is sorted by this
    /// model.
    /// </summary>
    void SetCollectionView(ICollectionView value)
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
    /// Both items are assumed to be PetItemModel. Any other type makes the cast return null, and
    /// the CompareTo call then fails.
    /// </summary>
    int SortItem(object lhs, object rhs)
    {
        PetItemModel lgem = lhs as PetItemModel;
        PetItemModel rgem = rhs as PetItemModel;

        int result = lgem.CompareTo(rgem);
        return result;
    }

    void RefreshView()
    {
        if (collectionView != null)
        {
            collectionView.Refresh();
        }
    }

    /// <summary>
    /// Waits two frames, then refreshes the list and rebuilds both slot models from BagManager. An
    /// empty slot has its model removed.
    /// </summary>
    IEnumerator UpdatePetSlotItemModel()
    {
        // update slot must be deley 2 frame
        yield return null;
        yield return null;
        RefreshView();

        BagManager bag = BagManager.Instance;
        InstanceManager instanceManager = InstanceManager.Instance;
        if (bag.CurrentPetItem != null)
        {
            // Model paths are built as "Pet/" plus the asset name, for example "Pet/" + "Wolf"
            // gives "Pet/Wolf".
            instanceManager.petSlotA.Build(PetModelPath + bag.CurrentPetItem.AssetName);
        }
        else
        {
            instanceManager.petSlotA.RemoveModel();
        }

        if (bag.CurrentSecondPetItem != null)
        {
            instanceManager.petSlotB.Build(PetModelPath + bag.CurrentSecondPetItem.AssetName);
        }
        else
        {
            instanceManager.petSlotB.RemoveModel();
        }
    }
}
