/*
 * Backs the avatar and name editing dialog. On Start it builds one bindable item per configured
 * avatar, marks the item matching the player's current icon, creates the commands and registers
 * itself with the binding manager. Selection moves through each item's SelectCommand, and the left
 * and right commands invoke that command on the neighbouring item in list order. Confirm sends
 * icon and name requests to the server only when they differ from the player's stored values, and
 * the reply events resync selection and name from PlayerCharacter. OnDestroy undoes the
 * registrations and event subscriptions made in Start.
 */
using System;
using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.Platform;
using UnityEngine;

public class PlayerChangeAvaterViewModel : BindableMonoBehaviour
{
    private const string BindingName = "PlayerInfoViewModel";
    private PlayerAvaterItemModel currentAvater = null;
    private ObservableList<PlayerAvaterItemModel> itemModelList;
    private string newName;
    /// <summary>
    /// Records whether Start registered the shared "PlayerInfo" source, so OnDestroy removes it
    /// only in that case and leaves another owner's registration alone.
    /// </summary>
    private bool addedPlayerInfoSource = false;

    public PlayerChangeAvaterViewModel()
    {
    }

    public string NewName
    {
        get
        {
            return this.newName;
        }
        set
        {
            this.SetProperty(ref this.newName, value, "NewName");
        }
    }

    public ObservableList<PlayerAvaterItemModel> ItemModelList
    {
        get
        {
            return this.itemModelList;
        }
        set
        {
            this.SetProperty(ref this.itemModelList, value, "ItemModelList");
        }
    }

    public string UserID
    {
        get { return PlayerCharacter.Instance.PlayerMsg.UserID; }
    }

    public string UseIcon
    {
        get { return PlayerCharacter.Instance.PlayerMsg.UserIcon; }
    }

    public ICommand CloseCommand
    {
        get;
        private set;
    }

    public ICommand ConfirmCommand
    {
        get;
        private set;
    }

    public ICommand CopyUserIDCommand
    {
        get;
        private set;
    }

    public ICommand LeftSelectedCommand
    {
        get;
        private set;
    }

    public ICommand RightSelectedCommand
    {
        get;
        private set;
    }

    private void Start()
    {
        // Fills itemModelList directly through the field, without a change notification, before
        // this object is registered as a binding source.
        this.LoadData();
        this.NewName = PlayerCharacter.Instance.PlayerName;

        // These auto-properties raise no change notification, so they are assigned before
        // AddSource below, letting the bindings read them already filled in.
        this.CloseCommand = new RelayCommand(this.ExitHandler);
        this.ConfirmCommand = new RelayCommand(this.ChangeNameAction);
        this.CopyUserIDCommand = new RelayCommand(this.CopyUserID);
        this.LeftSelectedCommand = new RelayCommand(this.LeftSelectedHandler, this.CanLeftSelected);
        this.RightSelectedCommand = new RelayCommand(this.RightSelectedHandler, this.CanRightSelected);

        BindingManager bindingManager = BindingManager.Instance;
        if (null != bindingManager)
        {
            bindingManager.AddSource(this, BindingName);

            if (null == bindingManager.GetSource("PlayerInfo"))
            {
                bindingManager.AddSource(PlayerCharacter.Instance, "PlayerInfo");
                this.addedPlayerInfoSource = true;
            }
        }

        ClientService.Instance.ReplySetUserIconEvent += Instance_ReplySetUserIconEvent;
        ClientService.Instance.ReplySetUsernameEvent += Instance_ReplySetUsernameEvent;
    }

    private void OnDestroy()
    {
        BindingManager bindingManager = BindingManager.Instance;
        if (null != bindingManager)
        {
            bindingManager.RemoveSource(this);
            // Removes the PlayerCharacter source only if this dialog added it.
            if (this.addedPlayerInfoSource && null != PlayerCharacter.Instance)
            {
                bindingManager.RemoveSource(PlayerCharacter.Instance);
            }
        }

        if (null != ClientService.Instance)
        {
            ClientService.Instance.ReplySetUserIconEvent -= Instance_ReplySetUserIconEvent;
            ClientService.Instance.ReplySetUsernameEvent -= Instance_ReplySetUsernameEvent;
        }
    }

    private void LoadData()
    {
        GameDataSet gameDataSet = GameDataSet.Instance;
        PlayerAvaterItemModel itemModel = null;
        // A fresh list is built on each call, and the first item whose IconName equals PlayerIcon
        // becomes currentAvater.
        this.itemModelList = new ObservableList<PlayerAvaterItemModel>();

        foreach(var data in gameDataSet.playerAvaterItemList)
        {
            itemModel = new PlayerAvaterItemModel(data);
            this.itemModelList.Add(itemModel);
            // itemModel is declared outside the loop, so a lambda capturing it would see whatever
            // item was assigned last; the per-iteration copy binds each command to its own item.
            var curItem = itemModel;
            itemModel.SelectCommand = new RelayCommand(() => { SelectedAvater(curItem); });

            if (itemModel.IconName.Equals(PlayerCharacter.Instance.PlayerIcon))
            {
                this.currentAvater = itemModel;
                itemModel.IsSelect = true;
            }
        }
    }

    /// <summary>
    /// Walks the list while remembering the previous item, and selects it when the current avatar
    /// is reached. CanLeftSelected excludes the first item, so perItem is set by then; for example,
    /// with items A, B, C and current B, A gets selected.
    /// </summary>
    private void LeftSelectedHandler()
    {
        PlayerAvaterItemModel perItem = null;
        foreach (var item in ItemModelList)
        {
            if (this.currentAvater == item)
            {
                perItem.SelectCommand.Execute();
                break;
            }

            perItem = item;
        }
    }

    private bool CanLeftSelected()
    {
        return ItemModelList.Count > 0 && this.currentAvater != ItemModelList[0];
    }

    /// <summary>
    /// Selects the item that follows the current one. If currentAvater is null, the first iteration
    /// compares null with null and selects the first item. If current is the last item, nothing
    /// follows it and nothing changes.
    /// </summary>
    private void RightSelectedHandler()
    {
        PlayerAvaterItemModel perItem = null;
        foreach (var item in ItemModelList)
        {
            if (this.currentAvater == perItem)
            {
                item.SelectCommand.Execute();
                break;
            }

            perItem = item;
        }
    }

    private bool CanRightSelected()
    {
        return ItemModelList.Count > 0 && this.currentAvater != ItemModelList[ItemModelList.Count - 1];
    }

    /// <summary>
    /// Ignores null items, items with no icon name and items already selected. Otherwise it clears
    /// the old selection before marking the new item, so the old and new flags are never both set
    /// by this method.
    /// </summary>
    private void SelectedAvater(PlayerAvaterItemModel item)
    {
        if (null == item)
            return;

        if (string.IsNullOrEmpty(item.IconName))
            return;

        if (item.IsSelect)
            return;

        if (null != this.currentAvater)
        {
            this.currentAvater.IsSelect = false;
        }
        this.currentAvater = item;
        this.currentAvater.IsSelect = true;
    }

    private void ChangeNameAction()
    {
        this.PlayConfirmAudio();

        if (null == ClientService.Instance)
            return;

        PlayerCharacter player = PlayerCharacter.Instance;
        // The icon request goes out independently of the name check below, so it is still sent
        // when the typed name is empty.
        if (null != this.currentAvater && player.PlayerMsg.UserIcon != this.currentAvater.IconName)
        {
            ClientService.Instance.ServerService.SetUserIcon(this.currentAvater.IconName);
        }

        if (string.IsNullOrEmpty(this.newName))
        {
            InstanceManager instance = InstanceManager.Instance;
            if (instance)
            {
                instance.toast.ShowGeneralText(GameDataSet.Instance.GetAccountResultHintItems(AccountResult.InvalidUsername));
            }
        }
        else
        {
            if (this.newName != player.PlayerName)
            {
                ClientService.Instance.ServerService.SetUsername(this.newName);
            }
        }
    }

    private void Instance_ReplySetUserIconEvent(AccountResult result)
    {
        if (AccountResult.Success == result)
        {
            this.SetNewUserIconSuccess();
        }
        else
        {
            InstanceManager instance = InstanceManager.Instance;
            if (instance)
            {
                instance.toast.ShowGeneralText(GameDataSet.Instance.GetAccountResultHintItems(result));
            }
        }
    }

    private void Instance_ReplySetUsernameEvent(AccountResult result)
    {
        // Resets the edit field to the stored name whatever the result, so a rejected name reverts
        // to the current one.
        this.NewName = PlayerCharacter.Instance.PlayerName;
        if (AccountResult.Success != result)
        {
            InstanceManager instance = InstanceManager.Instance;
            if (instance)
            {
                instance.toast.ShowGeneralText(GameDataSet.Instance.GetAccountResultHintItems(result));
            }
        }
    }

    /// <summary>
    /// Throws away unconfirmed edits by resyncing selection and name to PlayerCharacter's values
    /// before closing the message box.
    /// </summary>
    private void ExitHandler()
    {
        PlayExitAudio();
        this.SetNewUserIconSuccess();
        this.NewName = PlayerCharacter.Instance.PlayerName;
        MessageBoxManager.Instance.Close("PlayerInfoMessageBox", true);
    }

    /// <summary>
    /// Rebuilds the selection from PlayerIcon by clearing every item and setting the matching one.
    /// The "UseIcon" notification makes bindings reread the user icon.
    /// </summary>
    private void SetNewUserIconSuccess()
    {
        foreach (var item in this.itemModelList)
        {
            item.IsSelect = false;
            if (item.IconName.Equals(PlayerCharacter.Instance.PlayerIcon))
            {
                item.IsSelect = true;
                this.currentAvater = item;
            }
        }

        this.NotifyPropertyChanged("UseIcon");
    }

    private void CopyUserID()
    {
        string userID = PlayerCharacter.Instance.PlayerMsg.UserID;
        if (string.IsNullOrEmpty(userID))
        {
            return;
        }

        SystemUtility.Instance.SetClipboard(userID);
    }

    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
    }

    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
    }
}
