/*
 * Backs the friend panel as a binding source named "FriendViewModel". Four tab flags are switched
 * so that exactly one is on. Friend and notification lists live in the shared GameStateManager,
 * and this panel watches them for changes. A local list of recommended friends is rebuilt from a
 * reply message, and each entry gets its own invite command. Start must run before any command or
 * the empty-state properties are used, because it sets gsm, the recommend list and the commands.
 */
using System.Collections.Generic;
using Gravity.DataBinding;
using Gravity.Common;
using Gravity.DravoRo;
using System;

public class FriendViewModel : BindableMonoBehaviour
{
    private ClientNetworkService client;

    public ObservableList<FriendItemModel> RecommendFriendItemList
    {
        get { return recommendFriendItemList; }
    }

    public string InvateUserID
    {
        get { return invateUserID; }
        set { SetProperty(ref invateUserID, value); }
    }
    /// <summary>
    /// Set in Start only when this panel registered the GameStateManager binding source, so
    /// OnDestroy removes only a source it added itself.
    /// </summary>
    private bool addedGameStateSource;
    private bool enableMyFriendTab;
    private bool enableAcceptFriendTab;
    private bool enableInvateFriendTab;
    private bool enableRecommendTab;
    private bool isRecommendFriendEmpty;
    private string invateUserID;
    private bool enableDeleteCommand;
    private bool enableDeleteNotificationCommand;
    private GameStateManager gsm;

    public string SelfUserID
    {
        get { return PlayerCharacter.Instance.PlayerMsg.UserID; }
    }

    public bool EnableMyFriendTab
    {
        get { return enableMyFriendTab; }
        set { SetProperty(ref enableMyFriendTab, value); }
    }

    public bool EnableAcceptFriendTab
    {
        get { return enableAcceptFriendTab; }
        set { SetProperty(ref enableAcceptFriendTab, value); }
    }

    public bool EnableInvateFriendTab
    {
        get { return enableInvateFriendTab; }
        set { SetProperty(ref enableInvateFriendTab, value); }
    }

    public bool EnableRecommendTab
    {
        get { return enableRecommendTab; }
        set { SetProperty(ref enableRecommendTab, value); }
    }

    public bool IsRecommendFriendEmpty
    {
        get { return isRecommendFriendEmpty; }
        set { SetProperty(ref isRecommendFriendEmpty, value); }
    }

    /// <summary>
    /// Reads gsm, which stays null until Start has run. It is re-announced whenever the friend list
    /// raises CollectionChanged.
    /// </summary>
    public bool IsFriendEmpty
    {
        get { return gsm.FriendItemList.Count < 1; }
    }

    /// <summary>
    /// True when the notification list has no items, for example a count of 0. It is re-announced
    /// through NotificationItemList_CollectionChanged.
    /// </summary>
    public bool IsFriendNotification
    {
        get { return gsm.NotificationItemList.Count < 1; }
    }

    public ICommand ExitPanelCommand { get; private set; }
    public ICommand EnableMyFriendCommand { get; private set; }
    public ICommand EnableAcceptFriendCommand { get; private set; }
    public ICommand EnableInvateFriendCommand { get; private set; }
    public ICommand InvateFriendCommand { get; private set; }
    public ICommand OpenInvateFriendCommand { get; private set; }
    public ICommand DeleteCommand { get; private set; }
    public ICommand DeleteNotificationCommand { get; private set; }
    public ICommand EnableRecommendCommand { get; private set; }
    public ICommand CopySelfIDCommand { get; private set; }
    public ICommand ChangeAllRecommendCommand { get; private set; }
    public ICommand AddAllRecommendCommand { get; private set; }
    public ICommand RefuseAllFriendCommnad { get; private set; }
    const string BindingName = "FriendViewModel";
    public const string RefuseFriendNotification_Key = "refuseFriendNotification";
    private ObservableList<FriendItemModel> recommendFriendItemList;
    private bool refuseFriendNotification;

    public bool RefuseFriendNotification
    {
        get { return refuseFriendNotification; }
        // The value is saved to player prefs only when SetProperty reports that it changed, so
        // setting the same value again writes nothing.
        set
        {
            if (SetProperty(ref refuseFriendNotification, value))
            {
                GameSettingViewModel.PlayerPrefsSetBool(RefuseFriendNotification_Key, value);
            }
        }
    }

    /// <summary>
    /// Fetches the singletons first, because the CanExecute lambdas of the delete commands and the
    /// CollectionChanged subscriptions both use gsm.
    /// </summary>
    void Start()
    {
        client = ClientNetworkService.Instance;
        gsm = GameStateManager.Instance;

        IsRecommendFriendEmpty = true;
        recommendFriendItemList = new ObservableList<FriendItemModel>();
        // Assigned to the field directly, so loading the saved value neither raises a change
        // notification nor writes it back to player prefs.
        refuseFriendNotification = GameSettingViewModel.PlayerPrefsGetBool(RefuseFriendNotification_Key);

        ExitPanelCommand = new RelayCommand(ExitAction);
        EnableMyFriendCommand = new RelayCommand(EnableMyFriendAction);
        EnableAcceptFriendCommand = new RelayCommand(EnableAcceptFriendAction);
        EnableInvateFriendCommand = new RelayCommand(EnableInvateFriendAction);
        InvateFriendCommand = new RelayCommand(InvateFriendAction);
        // Delete editing can be toggled only while the friend list has at least one item. The
        // notification delete command below follows the same rule for notifications.
        DeleteCommand = new RelayCommand(DeleteAction, () => {
            return gsm.FriendItemList.Count > 0;
        });
        DeleteNotificationCommand = new RelayCommand(DeleteNotificationAction, () => {
            return gsm.NotificationItemList.Count > 0;
        });
        EnableRecommendCommand = new RelayCommand(EnableRecommendHandler);
        CopySelfIDCommand = new RelayCommand(CopySelfIDHandler);
        OpenInvateFriendCommand = new RelayCommand(OpenInvateFriendAction);
        ChangeAllRecommendCommand = new RelayCommand(ChangeAllRecommendAction);
        AddAllRecommendCommand = new RelayCommand(AddAllRecommendAction);
        RefuseAllFriendCommnad = new RelayCommand(RefuseAllFriendAction);

        BindingManager bm = BindingManager.Instance;
        if (bm != null)
        {
            bm.AddSource(this, BindingName);
            // The shared GameStateManager source is added only once, and OnDestroy removes it
            // only if this panel added it.
            if (bm.GetSource("GameStateManager") == null)
            {
                bm.AddSource(GameStateManager.Instance, "GameStateManager");
                addedGameStateSource = true;
            }
        }

        if (ScreenManagerEx.Instance != null)
        {
        }

        if (client != null)
        {
        }

        // These handlers keep IsFriendEmpty and IsFriendNotification current. OnDestroy removes
        // them again through GameStateManager.Instance.
        gsm.FriendItemList.CollectionChanged += FriendItemList_CollectionChanged;
        gsm.NotificationItemList.CollectionChanged += NotificationItemList_CollectionChanged;
    }

    /// <summary>
    /// Removes this panel's binding source, and the GameStateManager source too when this panel
    /// added it. It then detaches from the shared lists, which outlive the panel.
    /// </summary>
    void OnDestroy()
    {
        BindingManager bm = BindingManager.Instance;
        if (bm != null)
        {
            bm.RemoveSource(this);
            if (addedGameStateSource && GameStateManager.Instance != null)
                bm.RemoveSource(GameStateManager.Instance);
        }


        if (ScreenManagerEx.Instance != null)
        {
        }

        if (ClientNetworkService.Instance != null)
        {
        }

        if (GameStateManager.Instance != null)
        {
            GameStateManager.Instance.FriendItemList.CollectionChanged -= FriendItemList_CollectionChanged;
            GameStateManager.Instance.NotificationItemList.CollectionChanged -= NotificationItemList_CollectionChanged;
        }
            
    }

    /// <summary>
    /// Entering the panel always starts on the my-friends tab.
    /// </summary>
    private void EnterPanel()
    {
        EnableMyFriendAction();
    }

    private void ExitPanel()
    {
    }

    private void ExitAction()
    {
        ScreenManagerEx.Instance.PopState();
    }

    /// <summary>
    /// Each tab action sets all four flags, so switching tabs never leaves two tabs on at once.
    /// </summary>
    private void EnableMyFriendAction()
    {
        EnableMyFriendTab = true;
        EnableAcceptFriendTab = false;
        EnableInvateFriendTab = false;
        EnableRecommendTab = false;
    }

    private void EnableAcceptFriendAction()
    {
        EnableMyFriendTab = false;
        EnableAcceptFriendTab = true;
        EnableInvateFriendTab = false;
        EnableRecommendTab = false;
    }

    private void EnableInvateFriendAction()
    {
        EnableMyFriendTab = false;
        EnableAcceptFriendTab = false;
        EnableInvateFriendTab = true;
        EnableRecommendTab = false;

    }

    private void EnableRecommendHandler()
    {
        EnableMyFriendTab = false;
        EnableAcceptFriendTab = false;
        EnableInvateFriendTab = false;
        EnableRecommendTab = true;
    }

    private void CopySelfIDHandler()
    {

    }

    private void OpenInvateFriendAction()
    {
    }

    private void ChangeAllRecommendAction()
    {
    }

    /// <summary>
    /// Always takes item 0 and does not advance, so the loop ends only because InviteAction removes
    /// each invited entry from the list. Each pass shrinks the count by one until it reaches 0.
    /// </summary>
    private void AddAllRecommendAction()
    {
        while (recommendFriendItemList.Count > 0)
        {
            recommendFriendItemList[0].InviteCommand.Execute();
        }
    }

    /// <summary>
    /// Runs the refuse command of every notification item currently in the shared list.
    /// </summary>
    private void RefuseAllFriendAction()
    {
        foreach (FriendNotificationItemModel model in gsm.NotificationItemList)
        {
            model.RefuseCommand.Execute();
        }
    }

    private void InvateFriendAction()
    {

        if (string.IsNullOrEmpty(InvateUserID))
        {
           return;
        }

    }

    /// <summary>
    /// Flips a single edit-mode flag and pushes it to every friend item. Calling it twice returns
    /// all items to their previous editor state.
    /// </summary>
    private void DeleteAction()
    {
        enableDeleteCommand = !enableDeleteCommand;
        foreach (FriendItemModel model in gsm.FriendItemList)
        {
            model.EditorFriend = enableDeleteCommand;
        }
    }

    /// <summary>
    /// Same toggle as DeleteAction, applied to notification items through their Editor flag.
    /// </summary>
    private void DeleteNotificationAction()
    {
        enableDeleteNotificationCommand = !enableDeleteNotificationCommand;
        foreach (FriendNotificationItemModel model in gsm.NotificationItemList)
        {
            model.Editor = enableDeleteNotificationCommand;
        }
    }

    private void FriendItemList_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        NotifyPropertyChanged("IsFriendEmpty");
    }

    private void NotificationItemList_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        NotifyPropertyChanged("IsFriendNotification");
    }

    /// <summary>
    /// Clears the recommend list and refills it from the message, one FriendItemModel per Friend in
    /// msg.list.
    /// </summary>
    private void client_ReplyGetRecommendedFriendListEvent(FriendListMessage msg)
    {
        FriendItemModel itemModel = null;
        IsRecommendFriendEmpty = false;
        recommendFriendItemList.Clear();
        foreach (Friend item in msg.list)
        {
            itemModel = new FriendItemModel(item);
            recommendFriendItemList.Add(itemModel);
            // itemModel is declared outside the loop, so each command captures its own copy in
            // currentItem. Without the copy, every command would invite the last item.
            var currentItem = itemModel;
            itemModel.InviteCommand = new RelayCommand(() => { InviteAction(currentItem); });
        }
    }

    /// <summary>
    /// A null friend is ignored. Otherwise the entry leaves the recommend list and the empty flag
    /// is recomputed. For example, removing the last of 3 entries leaves a count of 0 and sets
    /// IsRecommendFriendEmpty to true.
    /// </summary>
    private void InviteAction(FriendItemModel firend)
    {
        if (null == firend)
        {
            return;
        }
        if (ClientNetworkService.Instance != null)
        {
        }
        recommendFriendItemList.Remove(firend);
        IsRecommendFriendEmpty = recommendFriendItemList.Count <= 0;
    }
}
