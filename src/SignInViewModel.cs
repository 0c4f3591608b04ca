/*
 * Drives the daily sign-in panel. Start creates the commands and the item list, builds up to six
 * day models from the daily reward table plus a separate model for key 7, and marks the sign-in
 * red point if the reward can still be claimed today. It then registers as the "SignInViewModel"
 * binding source and subscribes to claim replies. SignCommand asks the server to claim; a success
 * refreshes the computed bindings and, after playAnimatorDelay seconds, shows the rewards and
 * clears the red point, while a failure shows a hint toast.
 */
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SignInViewModel : BindableMonoBehaviour
{
    private const string BindName = "SignInViewModel";

    /// <summary>
    /// Seconds between a successful claim reply and the reward display. Defaults to 0.5 and can be
    /// changed on the component.
    /// </summary>
    public float playAnimatorDelay = 0.5f;

    private PlayerMessage playerMsg;
    private ObservableList<DailyRewardItemModel> signInItemList;
    private string petIconName;
    private DailyRewardItemModel seventhDayItem;
    private DailyRewardItemModel lastDayItem;

    public DailyRewardItemModel LastDayItem
    {
        get { return lastDayItem; }
        set { SetProperty(ref lastDayItem, value, "LastDayItem"); }
    }

    public bool SignInComplete
    {
        get
        {
            // Recomputed from PlayerMsg on every read with no backing field, so it is raised by
            // name after a successful claim.
            return TimeUtility.IsSameDay(TimeUtility.Now(), PlayerCharacter.Instance.PlayerMsg.LastSignTime);
        }
    }

    public ICommand CloseCommand { get; private set; }
    public ICommand SignCommand { get; private set; }
    public ICommand RuleCommand { get; private set; }
    public ICommand RetroactiveCommand { get; private set; }
    public ObservableList<DailyRewardItemModel> SignInItemList
    {
        get { return signInItemList; }
        set { SetProperty(ref signInItemList, value, "SignInItemList"); }
    }
    public int SignDoneCount
    {
        get
        {
            return PlayerCharacter.Instance.PlayerMsg.SignDays;
        }
    }
    public string PetIconName
    {
        get { return petIconName; }
        set { SetProperty(ref petIconName, value, "PetIconName"); }
    }
    public bool CanGetAward
    {
        get
        {
            return !TimeUtility.IsSameDay(PlayerCharacter.Instance.PlayerMsg.LastSignTime, DateTime.Today);
        }
    }
    public bool IsSeventhSign
    {
        // Reads the item kept by LoadData, which is only set once six entries were added; with
        // fewer entries seventhDayItem stays null.
        get { return seventhDayItem.IsCurrentSign; }
    }

    private void Start()
    {
        // Register must run before LoadData, which adds to the list that Register creates.
        Register();
        LoadData();
        playerMsg = PlayerCharacter.Instance.PlayerMsg;
        BindUtility.AddSource(this, BindName);
        RegisterService();
    }

    private void OnDestroy()
    {
        if (ClientService.Instance != null)
        {
            // Removes the handler that RegisterService attached.
            ClientService.Instance.ReplyClaimDailyRewardEvent -= OnReplyClaimDailyRewardEvent;
        }
        BindUtility.RemoveSource(this);
    }

    private void Register()
    {
        signInItemList = new ObservableList<DailyRewardItemModel>();
        CloseCommand = new RelayCommand(ExitCurrentPanel);
        RuleCommand = new RelayCommand(() => { });
        SignCommand = new RelayCommand(SignAction);
        RetroactiveCommand = new RelayCommand(RetroactiveAction);
    }

    private void LoadData()
    {
        int currentSignDayNum = 0;
        DailyRewardItemModel currentDay = null;

        GameDataSet gameDataSet = GameDataSet.Instance;
        int i = 0;
        foreach(KeyValuePair<int, DailyRewardData> item in gameDataSet.dailyRewardDataDictionary)
        {
            currentDay = new DailyRewardItemModel(item.Value);
            signInItemList.Add(currentDay);
            i++;
            // Enumeration stops once six entries are added, and the sixth one is kept in
            // seventhDayItem.
            if(i >= 6)
            {
                seventhDayItem = currentDay;
                break;
            }
        }

        // The model for key 7 is built on its own. The indexer throws KeyNotFoundException if the
        // table has no key 7.
        lastDayItem = new DailyRewardItemModel(gameDataSet.dailyRewardDataDictionary[7]);
        foreach (DailyRewardItemModel item in signInItemList)
        {
            DailyRewardItemModel currentItem = item;
            // The local copy binds each day's command to that day's item.
            item.SignCommand = new RelayCommand(() =>
            { ClickSignInAction(currentItem); });
            
            currentSignDayNum = item.Round;
        }

        // The red point is added only when the last sign time is not today.
        if(CanGetAward)
        {
            RedPointUtility.AddItem(BaseNodeType.DailyRewardItem, this);
        }
    }

    private void RegisterService()
    {
        ClientService service = ClientService.Instance;
        if (service == null)
        {
            return;
        }
        service.ReplyClaimDailyRewardEvent += OnReplyClaimDailyRewardEvent;
    }

    private void SignAction()
    {
        PlayConfirmAudio();
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ServerService.ClaimDailyReward();
        }
    }

    private void RetroactiveAction()
    {
    }

    private void ExitCurrentPanel()
    {
        PlayExitAudio();
        MessageBoxManager.Instance.Close("SignInPanel", true);
    }

    private void OnReplyClaimDailyRewardEvent(DailyRewardResult result, RewardReplyMessage message)
    {
        if(result == DailyRewardResult.Success)
        {
            // All four are computed from PlayerMsg with no setter, so they must be raised by name
            // for the view to refresh.
            NotifyPropertyChanged("CanGetAward");
            NotifyPropertyChanged("SignDoneCount");
            NotifyPropertyChanged("IsSeventhSign");
            NotifyPropertyChanged("SignInComplete");
            StartCoroutine(DelaySignInAnimator(message));
        }
        else
        {
            InstanceManager instanceManager = InstanceManager.Instance;
            // The failure hint is shown only when an InstanceManager is available.
            if (instanceManager)
            {
                instanceManager.toast.ShowGeneralText(GameDataSet.Instance.GetDailyRewardResultHintText(result));
            }
        }
    }

    private void ClickSignInAction(DailyRewardItemModel item)
    {
    }

    private IEnumerator<WaitForSeconds> DelaySignInAnimator(RewardReplyMessage message)
    {
        // Waits playAnimatorDelay seconds, then hands the reply's rewards to the collect-reward
        // display and removes the red point added in LoadData.
        yield return new WaitForSeconds(playAnimatorDelay);
        InstanceManager.Instance.collectReward.CollectRewardItems(message.Rewards, null);
        RedPointUtility.RemoveItem(BaseNodeType.DailyRewardItem, this);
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
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

    private void BeginGamePop()
    {
        // Opens nothing if today's sign-in is already done or the tutorial check returns true.
        // Otherwise it queues the panel with PendingOpen instead of opening it at once.
        if (SignInComplete)
        {
            // 已经签到
            return;
        }

        if (TutorialGuideManagerZMCYB.Instance.CheckTutorialEnabled())
        {
            return;
        }

        MessageBoxManager.Instance.PendingOpen("SignInPanel", new MessageBoxManager.MessageBoxArgs(), 1);
    }
}
