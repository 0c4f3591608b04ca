/*
 * Drives the mailbox and mail-detail dialogs by exposing the selected mail, the system mail list
 * and its counts, and the selected mail's rewards as bindable properties read from
 * GameStateManager. Start wires the binding sources, network reply events and commands, and
 * OnDestroy undoes each of them. Reading a mail triggers a read reply, which refreshes the detail
 * properties, copies the rewards and may open the info box. Leaving the detail view sends a claim
 * request, and the claim reply grants the rewards, refreshes the counts and closes the info box.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

//Time:3/12/2019 1:39:43 PM
public class MailBoxViewModel : BindableMonoBehaviour
{
    #region constant

    private const string BindingName = "MailBoxViewModel";

    #endregion constant

    #region fields

    private bool isEmpty;

    private bool isHaveUnreadMail;

    /// <summary>
    /// Bound copy of the selected mail's rewards; client_ReplyReadMailEvent rebuilds it on each
    /// successful read.
    /// </summary>
    private ObservableList<RewardItemModel> rewardItemList;

    private ClientNetworkService client;
    private GameStateManager gsm;

    /// <summary>
    /// True only when Start registered GameStateManager as a binding source itself, so OnDestroy
    /// removes that source only if this view model added it.
    /// </summary>
    private bool isGameStateSourceAdded;

    #endregion fields

    #region method

    public ObservableList<RewardItemModel> RewardItemList
    {
        get
        {
            return rewardItemList;
        }
        set
        {
            SetProperty(ref rewardItemList, value, "RewardItemList");
        }
    }

    #region properties

    /// <summary>
    /// These four properties read straight from the mail currently selected in GameStateManager;
    /// they change only when client_ReplyReadMailEvent or the claim reply raises their names.
    /// </summary>
    public string SelectedMailTitle => gsm.SelectedMailItem.Title;

    public string SelectedMailContent => gsm.SelectedMailItem.Description;

    public bool CanGetAward => gsm.SelectedMailItem.CanClaim;

    public bool IsHaveReward => gsm.SelectedMailItem.RewardItemList.Count > 0;

    public bool IsEmpty
    {
        get
        {
            return isEmpty;
        }
        set
        {
            SetProperty(ref isEmpty, value, "IsEmpty");
        }
    }

    public bool IsHaveUnreadMail
    {
        get
        {
            return isHaveUnreadMail;
        }
        set
        {
            SetProperty(ref isHaveUnreadMail, value, "IsHaveUnreadMail");
        }
    }

    public ObservableList<MailItemModel> SystemMailItemList => gsm.SystemMailItemList;

    /// <summary>
    /// Shows the list count over a fixed 30, for example 12 system mails give "12/30".
    /// </summary>
    public string SystemMailCount => string.Format("{0}/{1}", gsm.SystemMailItemList.Count, 30);

    /// <summary>
    /// Refreshed only by the claim reply, since no list event is hooked for user mail.
    /// </summary>
    public string UserMailCount => string.Format("{0}/{1}", gsm.UserMailItemList.Count, 30);

    #endregion properties

    #region command

    public ICommand ExitReadMailCommand { get; private set; }

    public ICommand GetAwardCommand { get; private set; }

    public ICommand CloseCommand { get; private set; }

    #endregion command

    #endregion method

    #region Unity method

    /// <summary>
    /// Set-up order: the singletons are cached first because LoadData, the commands and
    /// CheckContentEmpty all read gsm.
    /// </summary>
    private void Start()
    {
        client = ClientNetworkService.Instance;

        gsm = GameStateManager.Instance;

        RewardItemList = new ObservableList<RewardItemModel>();

        ExitReadMailCommand = new RelayCommand(ExitReadMailAction, null);
        GetAwardCommand = new RelayCommand(GetAwardAction, null);
        CloseCommand = new RelayCommand(ExitMailBoxAction, null);

        LoadData();

        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.AddSource(this, BindingName);
            // Another screen may already have registered GameStateManager under this name, in
            // which case it is left alone.
            if (bindingManager.GetSource("GameStateManager") == null)
            {
                bindingManager.AddSource(GameStateManager.Instance, "GameStateManager");
                isGameStateSourceAdded = true;
            }
        }
        if (client != null)
        {
            client.ReplyReadMailEvent += client_ReplyReadMailEvent;
        }

        // Subscribed without a null check, unlike the ClientNetworkService event above.
        ClientService.Instance.ReplyClaimMailRewardEvent += client_ReplyClaimMailRewardEvent;

        CheckContentEmpty();

        GameStateManager.Instance.SystemMailItemList.PropertyChanged += SystemMailItemList_PropertyChanged;
    }

    #endregion Unity method

    /// <summary>
    /// Any property change on the system mail list, such as a count change, refreshes the "n/30"
    /// text.
    /// </summary>
    private void SystemMailItemList_PropertyChanged(object arg1, string arg2)
    {
        NotifyPropertyChanged("SystemMailCount");
    }

    private void OnDestroy()
    {
        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.RemoveSource(this);
            if (isGameStateSourceAdded && GameStateManager.Instance != null)
            {
                bindingManager.RemoveSource(GameStateManager.Instance);
            }
        }
        if (client != null)
        {
            client.ReplyReadMailEvent -= client_ReplyReadMailEvent;
        }
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ReplyClaimMailRewardEvent -= client_ReplyClaimMailRewardEvent;
        }

        // Balances the subscription made at the end of Start.
        GameStateManager.Instance.SystemMailItemList.PropertyChanged -= SystemMailItemList_PropertyChanged;
    }

    private void EnterPanel()
    {
        CheckContentEmpty();
    }

    private void ExitPanel()
    {
    }

    /// <summary>
    /// Leaving the detail view sends a claim request for the selected mail's ID before the info box
    /// closes; the result comes back through client_ReplyClaimMailRewardEvent.
    /// </summary>
    private void ExitReadMailAction()
    {
        PlayExitAudio();
        if (gsm.SelectedMailItem != null)
        {
            ClientService.Instance.ServerService.ClaimMailReward(gsm.SelectedMailItem.NestMailMsg.MailID);
        }

        MessageBoxManager.Instance.Close("MailInfoMessageBox", true);
    }

    private void ExitMailBoxAction()
    {
        PlayExitAudio();
        MessageBoxManager.Instance.Close("MailBoxMessageBox", true);
    }

    /// <summary>
    /// Claiming runs the mail item's own ClaimRewardCommand, and only while the selected mail is
    /// marked claimable.
    /// </summary>
    private void GetAwardAction()
    {
        PlayConfirmAudio();
        if (gsm.SelectedMailItem != null && gsm.SelectedMailItem.CanClaim)
        {
            gsm.SelectedMailItem.ClaimRewardCommand.Execute();
        }
    }

    private bool CheckCanGetAward()
    {
        if (gsm.SelectedMailItem == null)
        {
            return false;
        }
        return gsm.SelectedMailItem.CanClaim;
    }

    /// <summary>
    /// Both flags come from the same count, so IsHaveUnreadMail is always the opposite of IsEmpty:
    /// 0 mails give IsEmpty true, 3 mails give IsHaveUnreadMail true.
    /// </summary>
    private void CheckContentEmpty()
    {
        IsEmpty = gsm.SystemMailItemList.Count < 1;
        IsHaveUnreadMail = gsm.SystemMailItemList.Count > 0;
    }

    /// <summary>
    /// A failed read changes nothing; on success the detail texts and claim state are re-read from
    /// the newly selected mail.
    /// </summary>
    private void client_ReplyReadMailEvent(MailResult result, int mailID)
    {
        if (result == MailResult.Success)
        {
            NotifyPropertyChanged("CanGetAward");
            NotifyPropertyChanged("SelectedMailTitle");
            NotifyPropertyChanged("SelectedMailContent");
            // Cleared before refilling so rewards from the previously read mail do not stay in the
            // list.
            RewardItemList.Clear();
            if (gsm.SelectedMailItem.RewardItemList != null)
            {
                RewardItemList.AddRange(gsm.SelectedMailItem.RewardItemList);
            }

            ParseMailContent(mailID);

            CheckContentEmpty();
        }
    }

    /// <summary>
    /// The info box is opened only for text mail that is found in MailItemDic; other content
    /// types open nothing here.
    /// </summary>
    private void ParseMailContent(int mailID)
    {
        MailItemModel mailItem;
        if (gsm.MailItemDic.TryGetValue(mailID, out mailItem))
        {
            if (mailItem.NestMailMsg.ContentType == MailContentType.RichText)
            {
                MessageBoxManager.MessageBoxArgs mailInfoMsgBoxArgs = new MessageBoxManager.MessageBoxArgs();
                MessageBoxManager.Instance.Open("MailInfoMessageBox", mailInfoMsgBoxArgs);
            }
        }
    }

    /// <summary>
    /// The rewards are granted and the counts refreshed only on success, but the info box is closed
    /// whatever the result.
    /// </summary>
    private void client_ReplyClaimMailRewardEvent(MailResult result, RewardReplyMessage rewardMsg)
    {
        if (result == MailResult.Success)
        {
            InstanceManager.Instance.collectReward.CollectRewardItems(rewardMsg.Rewards, null);
            NotifyPropertyChanged("CanGetAward");
            NotifyPropertyChanged("SystemMailCount");
            NotifyPropertyChanged("UserMailCount");
        }
        MessageBoxManager.Instance.Close("MailInfoMessageBox", true);
    }

    #region UnityAudioEffect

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

    #endregion UnityAudioEffect

    /// <summary>
    /// Registers every mail in MailItemDic with RedPointUtility under the MailItem node type.
    /// </summary>
    private void LoadData()
    {
        foreach (var item in gsm.MailItemDic.Values)
        {
            RedPointUtility.AddItem(BaseNodeType.MailItem, item);
        }
    }
}
