/*
 * Drives a dialog for choosing which owned or purchasable character fills the secondary slot.
 * OpenCharacterRelay subscribes to server replies, fills PendingItemList with the bag's characters
 * minus the one in use, picks a default selection and opens the message box; ExitCharacterRelay
 * undoes each of these steps. Every list item gets its own command that routes through
 * SelectCharacterItemRelay, which keeps selectedItem, the items' IsSelect flags, BuyCharacterCost
 * and CurrentCommandState in step. Buy, check and uncheck commands send requests to the server,
 * and the reply handlers move CurrentCommandState once a success reply arrives.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

public class CharacterRelayViewModel : BindableMonoBehaviour
{
    #region PRIVATE MEMBERS

    private const string BindName = "CharacterRelayViewModel";
    /// <summary>
    /// The highlighted item; OpenCharacterRelay and SelectCharacterItemRelay set it, and
    /// ExitCharacterRelay clears it back to null.
    /// </summary>
    private CharacterItemModel selectedItem;
    /// <summary>
    /// Created in Start, so OpenCharacterRelay and ExitCharacterRelay must not run before Start.
    /// </summary>
    private ObservableList<CharacterItemModel> pendingItemList;

    #endregion


    #region Construct and Destruct

    public CharacterRelayViewModel()
    {

    }
    #endregion


    #region PROPERTY

    /// <summary>
    /// Which action button the view shows for the selected item; written by SetCommandState and by
    /// the server reply handlers.
    /// </summary>
    public enum CommandState
    {
        Buy = 0,
        Equip,
        Equiped,
    }

    private CommandState currentCommandState;

    public CommandState CurrentCommandState
    {
        get { return currentCommandState; }
        set { SetProperty(ref currentCommandState, value, "CurrentCommandState"); }
    }

    /// <summary>
    /// 解约名单
    /// </summary>
    public ObservableList<CharacterItemModel> PendingItemList
    {
        get { return pendingItemList; }
        set { SetProperty(ref pendingItemList, value, "PendingItemList"); }
    }

    private bool isCheck;

    public bool IsCheck
    {
        get { return isCheck; }
        set { SetProperty(ref isCheck, value, "IsCheck"); }
    }

    /// <summary>
    /// 买入角色时的花费
    /// </summary>
    public string BuyCharacterCost
    {
        // Requires selectedItem to be set; the change notice for this property is raised only
        // after it is assigned. The hint text is used as a format string with the icon name as {0}
        // and the price as {1}, so a price of 300 fills slot {1} with "300".
        get
        {
            int price = selectedItem.BuyCostPrice;
            string bindBuyText = string.Format("{0}", price);
            string iconStr = GameDataSet.GetHintText("BtnBuyEmojiText");
            return string.Format(iconStr, selectedItem.BuyCharacterIconName, bindBuyText);
        }
    }
    #endregion

    #region COMMAND
    public ICommand ExitCommand { get; private set; }
    public ICommand LeftCommand { get; private set; }
    public ICommand RightCommand { get; private set; }
    public ICommand CheckCommand { get; private set; }
    public ICommand UncheckCommand { get; private set; }
    public ICommand BuyCommand { get; private set; }
    #endregion

    #region UNITY FUNCTION

    void Start()
    {
        pendingItemList = new ObservableList<CharacterItemModel>();
        ExitCommand = new RelayCommand(ExitCharacterRelay);
        CheckCommand = new RelayCommand(CheckCharacterItemRelay);
        UncheckCommand = new RelayCommand(UncheckCharacterItemRelay);
        // The lambda reads selectedItem when the command runs, not when it is created, so it buys
        // whatever is selected at click time.
        BuyCommand = new RelayCommand(() =>
           {
               BuyCharacterAction(selectedItem);
           });

        // The commands are assigned before registration, so they are already in place when the
        // object is added as a binding source.
        BindUtility.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    #endregion

    #region EVENT CALLBACK

    private void OnReplyUnselectCharacterEvent(SelectionResult result, SelectPetPosition slot)
    {
        // Replies for the main slot are ignored, as are failures. After a successful unselect the
        // item is still owned but no longer in the slot, hence Equip.
        if (slot == SelectPetPosition.MainPosition) { return; }
        if (result != SelectionResult.Success) { return; }
        CurrentCommandState = CommandState.Equip;
    }

    private void OnReplySelectCharacterEvent(SelectionResult result, SelectPetPosition slot)
    {
        if (slot == SelectPetPosition.MainPosition) { return; }
        if (result != SelectionResult.Success) { return; }
        BagManager bagMgr = BagManager.Instance;
        // Equiped marks the selected item as the one now in the secondary slot.
        CurrentCommandState = CommandState.Equiped;
    }

    private void OnReplyBuyItemEvent(InventoryResult result)
    {
        if (result != InventoryResult.Success) { return; }
        CurrentCommandState = CommandState.Equip;
        // A successful purchase leaves the item owned but not yet equipped; the reward flow
        // receives whichever item is selected when the reply arrives.
        InstanceManager.Instance.generalReward.ClaimNewCharacter(selectedItem);
    }

    #endregion

    #region PUBLIC INTERFACE

    /// <summary>
    /// 打开解约框
    /// </summary>
    public void OpenCharacterRelay()
    {
        //  解约系统的逻辑
        {
            // The handlers are attached when the dialog opens and detached in ExitCharacterRelay.
            ClientService.Instance.ReplySelectCharacterEvent += OnReplySelectCharacterEvent;
            ClientService.Instance.ReplyUnselectCharacterEvent += OnReplyUnselectCharacterEvent;
            ClientService.Instance.ReplyBuyItemEvent += OnReplyBuyItemEvent;

            // Rebuilds the list and gives each item its selection command before a default is
            // chosen.
            LoadData();
            BagManager bagMgr = BagManager.Instance;
            // 默认解约副角
            foreach (CharacterItemModel item in pendingItemList)
            {
                // Compared by reference: the default is the very item the bag holds in the
                // secondary slot.
                if (item == bagMgr.SecondaryCharacterItem)
                {
                    selectedItem = item;
                    break;
                }
            }

            // Falls back to the first item when the secondary character is not in the list; with
            // an empty list selectedItem stays null and the command state is left unchanged.
            if (selectedItem == null && pendingItemList.Count > 0)
            {
                selectedItem = pendingItemList[0];
            }

            if (selectedItem != null)
            {
                selectedItem.IsSelect = true;
                // BuyCharacterCost is computed on read, so the view must be told to re-read it
                // once a selection exists.
                NotifyPropertyChanged("BuyCharacterCost");
            }

            SetCommandState(selectedItem);
        }

        // The box opens even when the list is empty.
        MessageBoxManager.Instance.Open("RelayMessageBox",
            new MessageBoxManager.MessageBoxArgs());
    }

    #endregion

    #region PRIVATE

    private void ExitCharacterRelay()
    {
        //  解约系统的逻辑
        {
            ClientService.Instance.ReplySelectCharacterEvent -= OnReplySelectCharacterEvent;
            ClientService.Instance.ReplyUnselectCharacterEvent -= OnReplyUnselectCharacterEvent;
            ClientService.Instance.ReplyBuyItemEvent -= OnReplyBuyItemEvent;

            // Clears the highlight flags before emptying the list, so these models carry no
            // highlight the next time they are loaded.
            foreach (CharacterItemModel item in pendingItemList)
            {
                item.IsSelect = false;
            }

            pendingItemList.Clear();
            selectedItem = null;
        }

        MessageBoxManager.Instance.Close("RelayMessageBox", true);
    }

    private void UncheckCharacterItemRelay()
    {
        BagManager bagMgr = BagManager.Instance;
        // Nothing to unselect when the secondary slot is empty; the outcome arrives through
        // OnReplyUnselectCharacterEvent.
        if (bagMgr.SecondaryCharacterItem == null) { return; }
        ClientService.Instance.ServerService.UnselectCharacter(bagMgr.SecondaryCharacterItem.ItemID, SelectPetPosition.SecondPosition);
    }

    private void CheckCharacterItemRelay()
    {
        if (selectedItem == null) { return; }
        BagManager bagMgr = BagManager.Instance;
        // Skips the request when the selected item already occupies the secondary slot; the
        // outcome arrives through OnReplySelectCharacterEvent.
        if (bagMgr.SecondaryCharacterItem == selectedItem) { return; }
        ClientService.Instance.ServerService.SelectCharacter(selectedItem.ItemID, true);
    }

    private void BuyCharacterAction(CharacterItemModel item)
    {
        PlayConfirmAudio();
        // The purchase result comes back through OnReplyBuyItemEvent.
        ClientService.Instance.ServerService.BuyItem(item.ItemType, item.ItemID, 0);
    }

    private void LoadData()
    {
        // Starts from all bag characters and drops the one in current use, so only candidates for
        // the secondary slot remain.
        pendingItemList.Clear();
        pendingItemList.AddRange(BagManager.Instance.CharacterItemList);
        pendingItemList.Remove(BagManager.Instance.CurrentCharacterItem);
        foreach (CharacterItemModel item in pendingItemList)     //  绑定action
        {
            // Copies the loop variable into a local so each lambda is bound to its own item.
            CharacterItemModel model = item;
            item.RelayCommand = new RelayCommand(() =>
                {
                    SelectCharacterItemRelay(model);
                });
        }
    }

    private void SelectCharacterItemRelay(CharacterItemModel itemModel)
    {
        // Ignores null and re-selection of the current item, so clicking the highlighted entry
        // raises no notices.
        if (itemModel == null) { return; }
        if (itemModel == selectedItem) { return; }
        if (selectedItem != null)
        {
            selectedItem.IsSelect = false;
        }
        selectedItem = itemModel;
        selectedItem.IsSelect = true;
        NotifyPropertyChanged("BuyCharacterCost");
        SetCommandState(selectedItem);
    }

    /// <summary>
    /// Not owned gives Buy; owned and in the secondary slot gives Equiped; any other owned item
    /// gives Equip. Null input leaves the state unchanged.
    /// </summary>
    private void SetCommandState(CharacterItemModel itemModel)
    {
        if (itemModel == null) { return; }
        BagManager bagMgr = BagManager.Instance;
        if (itemModel.IsOwnItem == false)
        {
            CurrentCommandState = CommandState.Buy;
        }
        else if (itemModel == bagMgr.SecondaryCharacterItem)
        {
            CurrentCommandState = CommandState.Equiped;
        }
        else
        {
            CurrentCommandState = CommandState.Equip;
        }
    }

    #endregion

    #region 音频
    private void PlayConfirmAudio()
    {
        // Plays the click only when an audio manager instance exists.
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
    #endregion

}
