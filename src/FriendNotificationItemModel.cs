/*
 * Wraps a FriendNotification for display, exposing the sender's name, a localised state text and
 * commands for accepting, refusing and deleting the request. Changes to the wrapped notification's
 * State are re-announced as State and IsReceived, so bound text and button availability refresh
 * together.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;

public class FriendNotificationItemModel : BindableObject
{
    public FriendNotificationItemModel(FriendNotification notification)
    {
        this.nestNotification = notification;
        // Accept and Refuse can execute only while the notification is in the Received state;
        // Delete has no condition.
        this.AcceptCommand = new RelayCommand(new Action(this.AcceptAcion), () => this.IsReceived);
        this.DeleteCommand = new RelayCommand(new Action(this.DeleteAction), null);
        this.RefuseCommand = new RelayCommand(new Action(this.RefuseAction), () => this.IsReceived);
        this.nestNotification.PropertyChanged += this.NestNotification_PropertyChanged;
    }

    public bool Editor
    {
        get
        {
            return this.editor;
        }
        set
        {
            base.SetProperty<bool>(ref this.editor, value, "Editor");
        }
    }

    public FriendNotification NestNotification
    {
        get
        {
            return this.nestNotification;
        }
    }

    public string UserName
    {
        get
        {
            // When the ID and the name are equal, the name is shown with a fixed prefix.
            if (this.nestNotification.UserID == this.nestNotification.UserName)
            {
                return "游客" + this.nestNotification.UserName;
            }
            return this.nestNotification.UserName;
        }
    }

    public string UserIcon
    {
        get
        {
            // Returns the same fixed icon name for every notification, regardless of the wrapped
            // data.
            return "Icon_juese_touxiang_1";
        }
    }

    public string State
    {
        get
        {
            // Each known state maps to a hint-text key; any other value yields an empty string.
            switch (this.nestNotification.State)
            {
                case FriendNotificationState.Accepted:
                    return GameDataSet.GetHintText("FriendNotificationState_Accepted");
                case FriendNotificationState.Received:
                    return GameDataSet.GetHintText("FriendNotificationState_Received");
                case FriendNotificationState.Deleted:
                    return GameDataSet.GetHintText("FriendNotificationState_Deleted");
                case FriendNotificationState.Rejected:
                    return GameDataSet.GetHintText("FriendNotificationState_Rejected");
                default:
                    return string.Empty;
            }
        }
    }

    public bool IsReceived
    {
        get
        {
            return this.nestNotification.State == FriendNotificationState.Received;
        }
    }

    public ICommand AcceptCommand { get; private set; }

    public ICommand DeleteCommand { get; private set; }

    public ICommand RefuseCommand { get; private set; }

    private void AcceptAcion()
    {
        if (ClientNetworkService.Instance != null)
        {
        }
    }

    private void DeleteAction()
    {
        if (ClientNetworkService.Instance != null)
        {
        }
    }

    private void RefuseAction()
    {
        if (ClientNetworkService.Instance != null)
        {
        }
    }

    private void NestNotification_PropertyChanged(object obj, string propertyName)
    {
        // IsReceived depends on State, so both are raised together. Other property names coming
        // from the notification are ignored.
        if (propertyName == "State")
        {
            base.NotifyPropertyChanged("State");
            base.NotifyPropertyChanged("IsReceived");
        }
    }

    private FriendNotification nestNotification;
    private bool editor;
}
