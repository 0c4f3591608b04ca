/*
 * Backs the invite panel as the binding source "InviteViewModel". It holds the friend ID being
 * typed and exposes the player's own ID. The player's ID is copied to the clipboard, and the
 * clipboard text is pasted into UserID, both through SystemUtility, whose instance is fetched in
 * Start.
 */
using Gravity.Common;
using Gravity.DataBinding;
using Gravity.DravoRo;
using Gravity.Platform;

public class InviteViewModel : BindableMonoBehaviour
{

    const string BindName = "InviteViewModel";
    private string userID;
    SystemUtility utility;
    public string UserID
    {
        get { return userID; }
        set { SetProperty(ref userID, value); }
    }
    public string PlayerID
    {
        get { return PlayerCharacter.Instance.PlayerMsg.UserID; }
    }

    public ICommand ExitCommand { get; private set; }

    public ICommand InviteCommand { get; private set; }

    public ICommand CopySelfCommand { get; private set; }

    public ICommand PasteCommand { get; private set; }

    void Start()
    {
        utility = SystemUtility.Instance;
        InviteCommand = new RelayCommand(InviteAction);
        ExitCommand = new RelayCommand(ExitAction);
        CopySelfCommand = new RelayCommand(CopySelfUserID);
        PasteCommand = new RelayCommand(PasteFriendID);
        BindingManager bm = BindingManager.Instance;
        if (bm != null)
        {
            bm.AddSource(this, BindName);
        }
    }

    void OnDestroy()
    {
        BindingManager bm = BindingManager.Instance;
        if (bm != null)
        {
            bm.RemoveSource(this);
        }

        if (ClientNetworkService.Instance != null)
        {
        }
    }

    private void InviteAction()
    {
        if (string.IsNullOrEmpty(UserID))
        {
            return;
        }
        if (ClientNetworkService.Instance != null)
        {
        }
    }

    /// <summary>
    /// A successful reply clears the entered ID. Whatever the result, the panel then runs its exit
    /// action.
    /// </summary>
    private void Client_ReplyInviteFriendEvent(FriendResult result)
    {
        if (result == FriendResult.Success)
        {
            UserID = string.Empty;
        }

        ExitAction();
    }

    private void ExitAction()
    {
    }

    public void PopMessageBox()
    {
    }

    /// <summary>
    /// Receives the clipboard text from SystemUtility.GetClipboard. Empty or null text is ignored,
    /// so the previous UserID stays.
    /// </summary>
    private void GetUserIDFromClipboard(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        UserID = text;
    }

    private void CopySelfUserID()
    {
        utility.SetClipboard(PlayerID);
    }

    /// <summary>
    /// Hands GetUserIDFromClipboard to SystemUtility as a callback, so UserID is set when the
    /// clipboard text is delivered, not by this call.
    /// </summary>
    public void PasteFriendID()
    {
        utility.GetClipboard(GetUserIDFromClipboard);
    }
}
