/*
 * Backs the ladder screen through data binding: properties read the player's ladder group, mission
 * and reward table rows, the player's score and identity, and a leaderboard list filled from
 * server replies. Start builds the commands and lists, loads the table data, registers the object
 * as a binding source and asks the server for the player's rank. The rank reply stores the rank on
 * PlayerCharacter and requests the leaderboard for the current group, and the leaderboard reply
 * refills ItemModelList. Entering the RankPanel state sends the rank request again, so the chain
 * repeats on each visit.
 */
using UnityEngine;
using System;
using Gravity.DataBinding;
using Gravity.DravoRo;

// 匯入天梯模式介面資料。
public class LadderViewModel : BindableMonoBehaviour
{
    private const string BindingName = "LadderViewModel";
    private bool enableLadderIconFx;
    private bool enableLadderUp;
    private bool rankIsEmpty;
    private bool isDisconnect;

    private string ladderRank;
    private ObservableList<RewardItemModel> ladderRewardList;
    private ObservableList<RewardItemModel> taskReward;
    private ObservableList<LeaderboardItemModel> itemModelList;
    // Server Client Service.
    private ClientNetworkService clientNetwork;

    /// <summary>
    /// These table rows are filled by LoadData in Start, and the getters below dereference them
    /// directly.
    /// </summary>
    private LadderGroupData curladderGroupData;
    private LadderMissionData curladderMissionData;
    private LadderRewardData curladderRewardData;
    /// <summary>
    /// For the Ace group this is the same row as curladderGroupData, so the next and current
    /// displays show the same group.
    /// </summary>
    private LadderGroupData nextladderGroupData;

    public bool EnableLadderIconFx
    {
        get { return enableLadderIconFx; }
        set { SetProperty(ref enableLadderIconFx, value); }
    }

    /// <summary>
    /// Reading this index also sets EnableLadderIconFx. Ace gives index 0 with the effect on,
    /// Bronze1 gives index 1 with it on, and any other group gives 0 with it off.
    /// </summary>
    public int LadderIconFxIndex
    {
        get 
        {
            switch (curladderGroupData.Group)
            {
                case LadderTournamentGroup.Ace:
                    EnableLadderIconFx = true;
                    return 0;
                case LadderTournamentGroup.Bronze1:
                    EnableLadderIconFx = true;
                    return 1;
                default:
                    EnableLadderIconFx = false;
                    return 0;
            }
             
        }
    }

    public bool EnableLadderUp
    {
        get { return enableLadderUp; }
        set { SetProperty(ref enableLadderUp, value); }
    }

    public bool RankIsEmpty
    {
        get { return rankIsEmpty; }
        set { SetProperty(ref rankIsEmpty, value); }
    }

    public bool IsDisconnect
    {
        get { return isDisconnect; }
        set { SetProperty(ref isDisconnect, value); }
    }

    public string LadderScore
    {
        get { return PlayerCharacter.Instance.LadderScore.ToString(); }
    }

    public string UserIcon
    {
        get { return PlayerCharacter.Instance.PlayerIcon; }
    }

    public string UserName
    {
        get { return PlayerCharacter.Instance.PlayerName; }
    }

    public string LadderRank
    {
        get { return ladderRank; }
        set { SetProperty(ref ladderRank, value); }
    }

    public string CurrentLadderIcon
    {
        get { return PlayerCharacter.Instance.PlayerLadderIcon; }
    }

    public string CurrentLadderName
    {
        get { return curladderGroupData.Name; }
    }

    public string NextLadderIcon
    {
        get 
        {
            // Each read of the next icon raises a change for LadderIconFxIndex, so bindings
            // re-read it and EnableLadderIconFx is refreshed together with the icon.
            NotifyPropertyChanged("LadderIconFxIndex");
            return nextladderGroupData.IconName;
        }
    }

    public string NextLadderName
    {
        get { return nextladderGroupData.Name; }
    }

    public string LadderTaskDescription
    {
        get { return curladderMissionData.Description; }
    }

    public ObservableList<RewardItemModel> LadderRewardList
    {
        get { return ladderRewardList; }
        set { SetProperty(ref ladderRewardList, value); }
    }

    public ObservableList<RewardItemModel> TaskReward
    {
        get { return taskReward; }
        set { SetProperty(ref taskReward, value); }
    }

    public ObservableList<LeaderboardItemModel> ItemModelList
    {
        get { return itemModelList; }
        set { SetProperty(ref itemModelList, value); }
    }

    public string LadderTaskProgressDesc
    {
        // Puts the mission target after "0/", so a TargetValue of 5 shows "0/5".
        get { return String.Format("0/{0}", curladderMissionData.TargetValue); }
    }

    public string LadderAwardDescription
    {
        get { return GameDataSet.GetHintText("Ladder_Description"); }
    }

    public string TaskIconName
    {
        get { return curladderMissionData.TypeIconName; }
    }

    public ICommand ExitCommand { get; private set; }

    public ICommand GotoCommand { get; private set; }

    public ICommand EnableLadderUpPanel { get; private set; }

    public ICommand DisableLadderUpPanel { get; private set; }

    public ICommand RuleCommand { get; private set; }

    public ICommand CloseLadderToEndlessCommand { get; private set; }

    public ICommand EnterEndlessBeginCommand { get; private set; }

    private void Start()
    {
        // This default text is shown until a rank reply arrives, and it matches the text used for
        // ranks of 0 or below.
        ladderRank = "999+";
        clientNetwork = ClientNetworkService.Instance;
        // register command.
        ExitCommand = new RelayCommand(ExitPanel);
        GotoCommand = new RelayCommand(GotoOtherPanel);
        EnableLadderUpPanel = new RelayCommand(EnableLadderUpAction);
        DisableLadderUpPanel = new RelayCommand(DisableLadderUpAction);
        RuleCommand = new RelayCommand(RuleAction);
        CloseLadderToEndlessCommand = new RelayCommand(CloseLadderToEndless);
        EnterEndlessBeginCommand = new RelayCommand(EnterEndlessBegin);
        // The lists are created before LoadData, which adds reward items to them, and before
        // AddSource, so bindings find non-null collections.
        itemModelList = new ObservableList<LeaderboardItemModel>();
        ladderRewardList = new ObservableList<RewardItemModel>();
        taskReward = new ObservableList<RewardItemModel>();
        LoadData();

        // Registration comes after LoadData so the first binding pass reads populated table data.
        BindUtility.AddSource(this, BindingName);
        if (ScreenManagerEx.Instance != null)
        {
            ScreenManagerEx.Instance.RegisterStateEvent("RankPanel", EnterAction, ExitAction);
        }
        // listen.
        PlayerCharacter.Instance.PlayerMsg.PropertyChanged += OnPlayerMsgPropertyChanged;
        clientNetwork.ReplyGetLadderRankEvent += OnReplyGetLadderRankEvent;
        clientNetwork.ReplyGetLadderLeaderboardEvent += OnReplyGetLadderLeaderboardEvent;
        // Starts the rank-then-leaderboard request chain that OnReplyGetLadderRankEvent and
        // OnReplyGetLadderLeaderboardEvent continue.
        clientNetwork.ServerService.GetLadderRank();
    }

    private void OnDestroy()
    {
        BindUtility.RemoveSource(this);
        // Each singleton is null-checked before its handlers are detached, so teardown continues
        // when one of them is already null.
        var player = PlayerCharacter.Instance;
        if (player != null)
        {
            player.PlayerMsg.PropertyChanged -= OnPlayerMsgPropertyChanged;
        }

        if(ScreenManagerEx.Instance != null)
        {
            ScreenManagerEx.Instance.UnregisterStateEvent("RankPanel", EnterAction, ExitAction);
        }

        if (clientNetwork != null)
        {
            clientNetwork.ReplyGetLadderRankEvent -= OnReplyGetLadderRankEvent;
            clientNetwork.ReplyGetLadderLeaderboardEvent -= OnReplyGetLadderLeaderboardEvent;
        }
    }

    private void EnterAction()
    {
        // Offline mode is flagged for the view, and the rank request is still sent.
        IsDisconnect = LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Offline;
        clientNetwork.ServerService.GetLadderRank();
        // Uses the list as it stands on entry; the leaderboard reply recomputes this flag once new
        // entries arrive.
        RankIsEmpty = ItemModelList.Count <= 0;
    }

    private void ExitAction()
    { }

    private void RuleAction()
    {
        PlayConfirmAudio();
        string explain = GameDataSet.GetHintText("Ladder_RuleExplain");
        string reward = GameDataSet.GetHintText("Ladder_RewardExplain");
        InstanceManager.Instance.ruleViewModel.PopRuleMessageBox(explain, reward);
    }

    private void CloseLadderToEndless()
    {
        PlayExitAudio();
        MessageBoxManager.Instance.Close("LadderToEndlessMessageBox", true);
    }

    private void EnterEndlessBegin()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("EndlessPanel");
    }

    private void OnReplyGetLadderRankEvent(long rank)
    {
        // A rank of 0 or below shows "999+", so rank 0 gives "999+" and rank 12 gives "12". The
        // raw number is kept separately in ladderGroupRank.
        if (rank <= 0)
        {
            LadderRank = "999+";
        }
        else
        {
            LadderRank = rank.ToString();
        }
        PlayerCharacter.Instance.ladderRank = ladderRank;
        PlayerCharacter.Instance.ladderGroupRank = rank;
        LadderTournamentGroup group = PlayerCharacter.Instance.PlayerMsg.CurrentLadderGroup;
        // The leaderboard for the player's current group is requested only after a rank reply, so
        // it always follows a rank update.
        clientNetwork.ServerService.GetLadderLeaderboard(group, 0, 49);
    }

    private void OnReplyGetLadderLeaderboardEvent(RankResult result, LeaderboardReplyMessage message)
    {
        if (result == RankResult.Success)
        {
            // A successful reply refills the same list instance that bindings already hold,
            // instead of replacing the list.
            itemModelList.Clear();
            LeaderboardItemModel item = null;
            foreach (LeaderboardEntry entry in message.entryList)
            {
                item = new LeaderboardItemModel(entry);
                itemModelList.Add(item);
            }
            RankIsEmpty = ItemModelList.Count <= 0;
        }
        else
        {
            var instanceManager = InstanceManager.Instance;
            // On failure the list is left unchanged, and a hint text for the result is shown if
            // InstanceManager exists.
            if (instanceManager)
            {
                instanceManager.toast.ShowGeneralText(GameDataSet.Instance.GetRankResultHintText(result));
            } 
        }
    }

    private void OnPlayerMsgPropertyChanged(object obj, string propertyName)
    {
        // Maps player message property names to this view model's properties: EndlessScore
        // refreshes LadderScore, UserIcon refreshes UserIcon and Username refreshes UserName. Any
        // other name is ignored.
        switch (propertyName)
        {
            case "EndlessScore": NotifyPropertyChanged("LadderScore"); break;
            case "UserIcon": NotifyPropertyChanged("UserIcon"); break;
            case "Username": NotifyPropertyChanged("UserName"); break;
            default : break;
        }
    }

    private void ExitPanel()
    {
        PlayExitAudio();
        // Pops the ladder state and then pushes EndlessPanel, so the endless screen takes the
        // ladder screen's place on the stack.
        ScreenManagerEx.Instance.PopState();
        ScreenManagerEx.Instance.PushState("EndlessPanel");
    }

    private void GotoOtherPanel()
    {
        PlayConfirmAudio();
        // Only opens the confirmation box; CloseLadderToEndless closes it and EnterEndlessBegin
        // pushes EndlessPanel from it.
        MessageBoxManager.Instance.Open("LadderToEndlessMessageBox", new MessageBoxManager.MessageBoxArgs()); 
    }

    private void EnableLadderUpAction()
    {
        EnableLadderUp = true;
    }

    private void DisableLadderUpAction()
    {
        EnableLadderUp = false;
    }

    private void LoadData()
    {
        GameDataManager dataManager = GameDataManager.GetInstance();
        // Cleared first so that Ace, which skips the task block at the end, leaves no task model
        // from an earlier load.
        dataManager.ladderGroupTaskModel = null;
        LadderTournamentGroup group = PlayerCharacter.Instance.PlayerMsg.CurrentLadderGroup;
        GameDataSet gameDataSet = GameDataSet.Instance;
        PlayerCharacter player = PlayerCharacter.Instance;
        curladderGroupData = gameDataSet.GetLadderGroupData(group);
        curladderMissionData = gameDataSet.GetLadderMissionData(curladderGroupData.MissionID);
        // The reward row name is picked from the group's RankRewardColumn using the player's best
        // score, and the row is then looked up by that name.
        string rewardName = curladderGroupData.RankRewardColumn.GetValue(player.BestScore);
        curladderRewardData = gameDataSet.GetLadderRewardData(rewardName);
        if (group != LadderTournamentGroup.Ace)
        {
            // Relies on the following group having the next enum value, while Ace reuses its own
            // row instead.
            nextladderGroupData = gameDataSet.GetLadderGroupData(group + 1);
        }
        else 
        {
            nextladderGroupData = curladderGroupData;
        }
        RewardItemModel rewardItemModel = null;
        // task reward.
        foreach (Reward reward in curladderMissionData.Rewards)
        {
            // Each mission reward becomes a RewardItemModel in TaskReward, and the loop below
            // fills LadderRewardList from the ladder reward row the same way.
            rewardItemModel = new RewardItemModel();
            rewardItemModel.SetRewardItemInfo((ItemType)reward.ItemType, reward.ItemID, reward.Amount, false);
            taskReward.Add(rewardItemModel);
        }
        rewardItemModel = null;
        // ladder reward.
        foreach (Reward reward in curladderRewardData.Rewards)
        {
            rewardItemModel = new RewardItemModel();
            rewardItemModel.SetRewardItemInfo((ItemType)reward.ItemType, reward.ItemID, reward.Amount, false);
            ladderRewardList.Add(rewardItemModel);
        }
        if (group != LadderTournamentGroup.Ace)
        {
            // task model.
            KPIConfig kPIConfig = GameDataSet.Instance.GetKPIConfig(curladderMissionData.Type);
            // Only non-Ace groups get a task model, built from the KPI config for the mission type
            // together with its target value and display text.
            dataManager.ladderGroupTaskModel = new GameTaskModel(kPIConfig, curladderMissionData.TargetValue);
            dataManager.ladderGroupTaskModel.dataType = curladderMissionData.Type;
            dataManager.ladderGroupTaskModel.UpdateDescIconName(curladderMissionData.TypeFormatDescription, curladderMissionData.TypeIconName);
        } 
    }

    private void PlayConfirmAudio()
    {
        // Audio is skipped when GameAudioManager.GetInstance() returns no instance.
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
}
