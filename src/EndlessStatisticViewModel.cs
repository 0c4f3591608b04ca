/*
 * Drives the results screen shown after an endless run. It reports the run to the server, fills
 * the reward list from the reply, asks the ladder service for the player's new rank and shows a
 * rank-up box when it improved, and then moves to the statistic panel, where the score and coin
 * totals count up. Every network request opens a blocking network message box guarded by a timeout
 * that gives up and moves on. When the game is offline, the reconnection dialog appears instead.
 * Bound views read the public properties and call the commands, and each one is registered with
 * the binding system in Start and removed in OnDestroy.
 */
using UnityEngine;
using Gravity.DataBinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Gravity.DravoRo;

public class EndlessStatisticViewModel : BindableMonoBehaviour
{

    public float treasureBoxOpenTime = 0.3f;   //打开宝箱的时长
    public float treasureItemInvterval = 0.3f;//奖励出现的时差
    /// <summary>
    /// Seconds that the network message box waits for a reply before StartTimeout's action closes
    /// it and moves on.
    /// </summary>
    public float networkTimeout = 10f;
    /// <summary>
    /// Number of frames over which ScoreAndCoinScroll spreads the count-up. The score and coin
    /// steps are computed by dividing by this value.
    /// </summary>
    public int scorllScoreAndCoinFrameCount = 60;

    #region Rank
    /// <summary>
    /// Set to true once the rank-up message box has been opened with leaderboard data, and set to
    /// false when the leaderboard request fails.
    /// </summary>
    bool enableRankChange = false;

    public bool EnableRankChange
    {
        get { return enableRankChange; }
        set { this.SetProperty(ref enableRankChange, value); }
    }

    long lastLevelRank;
    /// <summary>
    /// The new ladder rank received in Instance_ReplyGetLadderRankEvent. PlayerLevelRankUp compares
    /// it with the stored group rank.
    /// </summary>
    long currentLevelRank;
    /// <summary>
    /// Two binding sources shown in the rank-up box, one for the player and one for the leaderboard
    /// entry returned next to the old rank. They are created in InitRank and set to null in
    /// ClearRank.
    /// </summary>
    FriendItem selfFriendItem;
    FriendItem rankDownFriendItem;
    /// <summary>
    /// Invoked with true by PlayerLevelRankUp so the view can play the rank-change presentation.
    /// </summary>
    private BoolUnityEvent rankChangeEvent = new BoolUnityEvent();

    public BoolUnityEvent RankChangeEvent
    {
        get { return rankChangeEvent; }
        set { SetProperty(ref rankChangeEvent, value); }
    }

    public ICommand RankChangeConfirmCommand { get; private set; }

    /// <summary>
    /// Called from Start. It registers both friend items under fixed binding names and subscribes
    /// to the two ladder replies. ClearRank undoes each of these steps.
    /// </summary>
    private void InitRank()
    {
        selfFriendItem = new FriendItem();
        rankDownFriendItem = new FriendItem();
        RankChangeConfirmCommand = new RelayCommand(RankChangeConfirm);

        BindingManager bindingManager = BindingManager.Instance;
        if(bindingManager != null)
        {
            bindingManager.AddSource(selfFriendItem, "SelfFriendItem");
            bindingManager.AddSource(rankDownFriendItem, "RankDownFriendItem");
        }

        ClientNetworkService clientNetwork = ClientNetworkService.Instance;
        clientNetwork.ReplyGetLadderRankEvent += Instance_ReplyGetLadderRankEvent;
        clientNetwork.ReplyGetLadderLeaderboardEvent += clientNetwork_ReplyGetLadderLeaderboardEvent;

    }

    /// <summary>
    /// Detaches the sources and handlers before it sets the items to null, so a late ladder reply
    /// cannot write into a null item.
    /// </summary>
    private void ClearRank()
    {

        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.RemoveSource(selfFriendItem);
            bindingManager.RemoveSource(rankDownFriendItem);
        }
        ClientNetworkService clientNetwork = ClientNetworkService.Instance;
        clientNetwork.ReplyGetLadderRankEvent -= Instance_ReplyGetLadderRankEvent;
        clientNetwork.ReplyGetLadderLeaderboardEvent -= clientNetwork_ReplyGetLadderLeaderboardEvent;


        selfFriendItem = null;
        rankDownFriendItem = null;
    }

    /// <summary>
    /// If the stored ladder group rank is already at or above the new rank number, there is nothing
    /// to show, and the flow goes straight to the statistic panel. Otherwise it raises the
    /// rank-change event.
    /// </summary>
    private void PlayerLevelRankUp()
    {
        PlayerCharacter playerData = PlayerCharacter.Instance;
        if (playerData.ladderGroupRank <= currentLevelRank)
        {
            NextPanel();
            return;
        }

        RankChangeEvent.Invoke(true);
    }

    /// <summary>
    /// Bound to the rank-up box's confirm button. It closes that box and then continues to the
    /// statistic panel.
    /// </summary>
    private void RankChangeConfirm()
    {
        MessageBoxManager.Instance.Close(RankUpMessageBox,true);
        NextPanel();
    }

    /// <summary>
    /// Sends the request only. The answer arrives in Instance_ReplyGetLadderRankEvent.
    /// </summary>
    private void GetSelfRank()
    {
        ClientNetworkService clientService = ClientNetworkService.Instance;
        clientService.ServerService.GetLadderRank();
    }

    /// <summary>
    /// A smaller rank number counts as an improvement. If the rank did not improve, the network box
    /// is closed and the flow skips to the statistic panel. If it did improve, the player's card is
    /// filled and the leaderboard entries around the old rank are requested.
    /// </summary>
    private void Instance_ReplyGetLadderRankEvent(long rank)
    {
        PlayerCharacter playerData = PlayerCharacter.Instance;
        if(rank < playerData.ladderGroupRank)
        {
            CloseNetworkMessageBox();

            long lastRank = playerData.ladderGroupRank;
            // A negative stored rank is clamped to 0 before the leaderboard window is built from
            // it.
            if (lastRank < 0)
            {
                lastRank = 0;
            }

            currentLevelRank = rank;
            selfFriendItem.Icon = playerData.PlayerIcon;
            selfFriendItem.Name = playerData.PlayerName;
            selfFriendItem.Score = playerData.LadderScore;
            selfFriendItem.Rank = rank;

            // Offline, the reconnection dialog appears instead of the leaderboard request.
            if (LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Offline)
            {
                PopReConnectionMessageBox();
            }
            else
            {
                // The window is the old rank minus one and the old rank. For an old rank of 12 it
                // passes 11 and 12. For a clamped rank of 0 it passes -1 and 0.
                ClientNetworkService.Instance.ServerService.GetLadderLeaderboard(playerData.LastLadderGroup, lastRank - 1, lastRank);
            }            
        }
        else
        {
            CloseNetworkMessageBox();
            NextPanel();
        }
    }

    /// <summary>
    /// On success the network box is closed first. An empty or missing entry list, or a null first
    /// entry, skips to the statistic panel without showing the rank-up box.
    /// </summary>
    private void clientNetwork_ReplyGetLadderLeaderboardEvent(RankResult result, LeaderboardReplyMessage message)
    {
        if (result == RankResult.Success)
        {
            CloseNetworkMessageBox();
            if (message == null || message.entryList.Count < 1)
            {
                NextPanel();
                return;
            }

            // Only the first returned entry is used to fill rankDownFriendItem.
            LeaderboardEntry rankDownInfo = message.entryList.First();
            if (rankDownInfo == null)
            {
                NextPanel();
                return;
            }
            rankDownFriendItem.Icon = rankDownInfo.icon;
            rankDownFriendItem.Name = rankDownInfo.userName;
            rankDownFriendItem.Score = rankDownInfo.score;
            rankDownFriendItem.Rank = rankDownInfo.rank;


            // The box is opened before PlayerLevelRankUp runs. If PlayerLevelRankUp chooses
            // NextPanel, the box is still open.
            MessageBoxManager.Instance.Open(RankUpMessageBox, new MessageBoxManager.MessageBoxArgs());
            EnableRankChange = true;
            PlayerLevelRankUp();
        }
        else
        {
            EnableRankChange = false;
            NextPanel();
        }
    }

    #endregion



    #region TreasureBox
    ObservableList<RewardItemModel> treasureItemList;

    public ObservableList<RewardItemModel> TreasureItemList
    {
        get { return treasureItemList; }
        set { SetProperty(ref treasureItemList, value); }
    }

    bool isOpenTreasureDone = false;

    public bool IsOpenTreasureDone
    {
        get { return isOpenTreasureDone; }
        set { SetProperty(ref isOpenTreasureDone, value); }
    }


    bool showTrigger = false;

    public bool ShowTrigger
    {
        get { return showTrigger; }
        set { SetProperty(ref showTrigger, value); }
    }

    BoolUnityEvent openTirgger = new BoolUnityEvent();

    public BoolUnityEvent OpenTirgger
    {
        get { return openTirgger; }
        set { SetProperty(ref openTirgger, value); }
    }
    string endlessGachaboxTypeName;

    public string EndlessGachaboxTypeName
    {
        get { return endlessGachaboxTypeName; }
        set { SetProperty(ref endlessGachaboxTypeName, value); }
    }

    string topName;

    public string TopName
    {
        get { return topName; }
        set { SetProperty(ref topName, value); }
    }

    string downName;

    public string DownName
    {
        get { return downName; }
        set { SetProperty(ref downName, value); }
    }

    string wholeName;

    public string WholeName
    {
        get { return wholeName; }
        set { SetProperty(ref wholeName, value); }
    }

    bool openGachabox;

    public bool OpenGachabox
    {
        get { return openGachabox; }
        set { SetProperty(ref openGachabox, value); }
    }

    public ICommand ContinueOpenCommand { get; private set; }

    public ICommand PlayRewardItemCommand { get; private set; }

    public ICommand ShowCompleteCommand { get; private set; }

    RewardItemModel rewardItemModel;
    /// <summary>
    /// Set by ContinueShowReward while a reward reveal is playing, and cleared by
    /// ShowRewardAnimatorComplete. While it is set, further continue presses are ignored.
    /// </summary>
    bool disableContinueBtn = false;
    /// <summary>
    /// Queue of rewards still to be revealed. Each continue press removes the front entry.
    /// </summary>
    List<EntryReplyMessage> entryList;

    /// <summary>
    /// Creates the reveal queue and the single RewardItemModel that every reveal reuses. That model
    /// is bound under "RewardItemModel" until ClearTreasure removes it.
    /// </summary>
    private void InitTreasure()
    {
        entryList = new List<EntryReplyMessage>();
        rewardItemModel = new RewardItemModel();
        ContinueOpenCommand = new RelayCommand(ContinueShowReward);
        PlayRewardItemCommand = new RelayCommand(PlayRewardItemAnimation);
        ShowCompleteCommand = new RelayCommand(ShowRewardAnimatorComplete);
        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.AddSource(rewardItemModel, "RewardItemModel");
        }

    }

    private void ClearTreasure()
    {
        BindingManager bindingManager = BindingManager.Instance;
        if(bindingManager != null)
        {
            bindingManager.RemoveSource(rewardItemModel);
        }
    }
             
    private void OpenTreasureBoxPanel()
    {
    }

    private void ExitTreasureBoxPanel()
    {
    }

    private void OnReplyClaimEndlessLevelGachaboxEvent(GachaboxResult result, TimeGachaboxReplyMessage replyMsg)
    {
        if (result == GachaboxResult.Success)
        {
            isOpenTreasureDone = false;
            SetTreasureItemList(replyMsg);
            SetReplyMessage(replyMsg);
        }

        NextPanel();
    }

    void SetTreasureItemList(TimeGachaboxReplyMessage replyMsg)
    {
        RewardItemModel model = null;

        treasureItemList.Clear();

        foreach (Reward entry in replyMsg.EntryList)
        {
            model = new RewardItemModel();
            model.SetRewardItemInfo(entry.ItemType, entry.ItemID, entry.Amount,false);
            treasureItemList.Add(model);
        }

        if (treasureItemList.Count <= 0)
        {
            IsRewardEmpty = true;
        }
        else
        {
            IsRewardEmpty = false;
        }

    }

    void SetReplyMessage(TimeGachaboxReplyMessage msg)
    {
        OpenGachabox = true;
    }

    /// <summary>
    /// Each press reveals one queued reward. A press while the button is locked, or while the queue
    /// is null, does nothing. Once the queue is empty, the press marks the treasure as done, hides
    /// the gachabox and goes to the statistic panel.
    /// </summary>
    void ContinueShowReward()
    {
        if (disableContinueBtn)
        {
            return;
        }

        ShowTrigger = false;

        if (entryList == null)
            return;

        if (entryList.Count <= 0)
        {
            EndlessGachaboxTypeName = "None";
            IsOpenTreasureDone = true;
            OpenGachabox = false;
            NextPanel();
            return;
        }

        // The entry is taken from the front of the queue and removed, so rewards are shown in
        // queue order.
        EntryReplyMessage message = entryList.First();
        entryList.Remove(message);

        rewardItemModel.SetRewardItemInfo(message.ItemType, message.ItemID, message.Amount, false);

        // The same model instance is reused for every reward, so the refresh is forced so that
        // bound views redraw even when consecutive rewards look alike.
        rewardItemModel.ForceRefreshItemInfo();

        openTirgger.Invoke(true);
        // The button stays locked until the view calls ShowCompleteCommand at the end of the
        // reveal animation.
        disableContinueBtn = true;

    }

    void PlayRewardItemAnimation()
    {
        ShowTrigger = true;
    }
    /// <summary>
    /// Unlocks the continue button. When the last reward has just been shown, it also sets the box
    /// type name to "None".
    /// </summary>
    void ShowRewardAnimatorComplete()
    {
        disableContinueBtn = false;
        if(entryList.Count <= 0)
        {
            EndlessGachaboxTypeName = "None";
        }
    }

    #endregion


    #region StatisticPanel


    /// <summary>
    /// Counter bound to the view. ClickAgainChallengeAction bumps it and then sets it back to 0.
    /// </summary>
    int continueButton;

    public int ContinueButton
    {
        get { return continueButton; }
        set { SetProperty(ref continueButton, value); }
    }

    bool showScaleItems;

    public bool ShowScaleItems
    {
        get { return showScaleItems; }
        set { SetProperty(ref showScaleItems, value); }
    }

    bool isBestScore;

    public bool IsBestScore
    {
        get { return isBestScore; }
        set { SetProperty(ref isBestScore, value); }
    }

    long score;

    public long Score
    {
        get { return score; }
        set { SetProperty(ref score, value); }
    }

    long coin;

    public long Coin
    {
        get { return coin; }
        set { SetProperty(ref coin, value); }
    }

    int coinScale;

    public int CoinScale
    {
        get { return coinScale; }
        set
        {
            // SetProperty returns true only when the value actually changed, so the derived
            // ViewCoinScale is re-notified only on a real change.
            if (SetProperty(ref coinScale, value))
            {
                NotifyPropertyChanged("ViewCoinScale");
            }
        }
    }

    int scoreScale;

    public int ScoreScale
    {
        get { return scoreScale; }
        set
        {
            if (SetProperty(ref scoreScale, value))
            {
                NotifyPropertyChanged("ViewScoreScale");
            }
        }
    }

    /// <summary>
    /// Shows the bonus above the base multiplier. A scale of 3 shows 2, and a scale of 0 or 1 shows
    /// 0 because of the clamp.
    /// </summary>
    public float ViewCoinScale
    {
        get { return Mathf.Clamp(coinScale - 1, 0, float.MaxValue); }
    }

    public float ViewScoreScale
    {
        get { return Mathf.Clamp(scoreScale - 1, 0, float.MaxValue); }
    }

    bool isRewardEmpty;    

    public bool IsRewardEmpty
    {
        get { return isRewardEmpty; }
        set { SetProperty(ref isRewardEmpty, value); }
    }

    bool isPickUpEmpty;

    public bool IsPickUpEmpty
    {
        get { return isPickUpEmpty; }
        set { SetProperty(ref isPickUpEmpty, value); }
    }

    bool isBoxRewardEmpty;    

    public bool IsBoxRewardEmpty
    {
        get { return isBoxRewardEmpty; }
        set { SetProperty(ref isBoxRewardEmpty, value); }
    }

    /// <summary>
    /// Number of treasure boxes collected in the run, read from the statistic data both in Start
    /// and on entering the panel.
    /// </summary>
    int treasureBoxCount;

    public int TreasureBoxCount
    {
        get { return treasureBoxCount; }
        set { SetProperty(ref treasureBoxCount, value); }
    }

    const string TreasureModel = "TreasureModel";
    const string CharacterRoleModel = "CharacterRoleModel";
    /// <summary>
    /// The one scheduled network timeout. StartTimeout ignores new requests while it is set, and
    /// StopTimeout or the timeout action itself clears it.
    /// </summary>
    IEnumerator timeoutTask;

    const string TreasureBoxPanel = "TreasureBoxPanel";
    const string StatisticPanel = "StatisticPanel";
    const string EndlessStatisticPanel = "EndlessStatisticPanel";
    const string RankUpMessageBox = "RankMessageBox";
    const string OfflineMessagebox = "OfflineMessagebox";
    const string RankPanel = "RankPanel";

    PlayerCharacter playerInfo;
    GameDataManager gameDataManager;
    /// <summary>
    /// The best score before this run's result was sent. It is read in Start and later passed to
    /// ScoreAndCoinScroll to decide IsBestScore.
    /// </summary>
    long lastBestEndlessScore;
    bool pressEscapeKey;

    /// <summary>
    /// Rewards shown on the statistic panel. It is appended to, not cleared, when the end-of-level
    /// reply arrives.
    /// </summary>
    ObservableList<RewardItemModel> rewardList;

    public ObservableList<RewardItemModel> RewardList
    {
        get { return rewardList; }
        set { SetProperty(ref rewardList, value); }
    }

    public ICommand AgainChallengeCommand { get; private set; }
    public ICommand ContinueCommand { get; private set; }
    public ICommand ShareCommand { get; private set; }
    public ICommand RoleCommand { get; private set; }

    const string EndlessRole = "EndlessRole";

    /// <summary>
    /// Name under which this view model is registered with BindUtility.
    /// </summary>
    const string bindName = "EndlessStatisticViewModel";

    public const string rolePrefabPath = "MainMenuPrefabs/Characters/";

    // Use this for initialization
    void Start()
    {
        // Start sets up state in a fixed order: managers and lists first, then commands, then the
        // treasure and rank setup, then the bindings and event subscriptions, and last the network
        // send.
        IsPickUpEmpty = true;

        gameDataManager = GameDataManager.GetInstance();
        playerInfo = PlayerCharacter.Instance;
        // Read before SendData reports the run, so it holds the previous best score.
        lastBestEndlessScore = playerInfo.BestScore;
        treasureItemList = new ObservableList<RewardItemModel>();
        rewardList = new ObservableList<RewardItemModel>();

        AgainChallengeCommand = new RelayCommand(ClickAgainChallengeAction);
        ContinueCommand = new RelayCommand(ClickContinueAction);
        ShareCommand = new RelayCommand(ClickShareAction);
        RoleCommand = new RelayCommand(ClickRoleAction);
        TreasureBoxCount = gameDataManager.statisticData.treasureBoxCount;


        InitTreasure();
        InitRank();
        ResetArgs();


        BindUtility.AddSource(this, bindName);

        if (playerInfo != null)
        {
            BindUtility.AddSource(playerInfo, "PlayerInfo");
        }

        // Pushing the EndlessStatisticPanel state, as NextPanel does, calls EnterStatisticPanel.
        ScreenStates.RegisterStateEvent(EndlessStatisticPanel, EnterStatisticPanel);

        ClientService clientService = ClientService.Instance;
        if (clientService != null)
        {
            clientService.ReplyEndEndlessLevelEvent += Instance_ReplyEndEndlessLevelEvent;
        }
        ClientNetworkService clientNetwork = ClientNetworkService.Instance;
        clientNetwork.ReplyEndLadderTournamentEvent += Instance_ReplyEndLadderTournamentEvent;

        if(LocalServerService.Instance != null)
        {
            LocalServerService.Instance.NetworkModeChanged += OnNetworkModeChanged;
        }

        // Runs after the reply handlers are subscribed, so the reply to the request it sends has a
        // handler. It also relies on gameDataManager having been set above.
        SendData();
        StatisticPowerUpItem();
    }

    /// <summary>
    /// Stops any pending network timeout so its action cannot fire while this object is disabled.
    /// </summary>
    private void OnDisable()
    {
        StopTimeout();
    }

    /// <summary>
    /// Mirrors Start. It detaches every event and binding source that Start added, then clears the
    /// rank and treasure sources.
    /// </summary>
    private void OnDestroy()
    {
        if (LocalServerService.Instance != null)
        {
            LocalServerService.Instance.NetworkModeChanged -= OnNetworkModeChanged;
        }

        ClientService clientService = ClientService.Instance;
        if (clientService != null)
        {
            clientService.ReplyEndEndlessLevelEvent -= Instance_ReplyEndEndlessLevelEvent;
        }

        ClientNetworkService clientNetwork = ClientNetworkService.Instance;
        if(clientNetwork != null)
        {
            clientNetwork.ReplyEndLadderTournamentEvent -= Instance_ReplyEndLadderTournamentEvent;
        }

        ScreenStates.UnregisterStateEvent(EndlessStatisticPanel, EnterStatisticPanel);

        BindUtility.RemoveSource(this);

        if (playerInfo != null)
        {
            BindUtility.RemoveSource(playerInfo);
        }

        BindingManager bindingManager = BindingManager.Instance;
        ClearRank();
        ClearTreasure();
        playerInfo = null;
    }

    void ClickAgainChallengeAction()
    {
        PlayConfirmAudio();
        // Both assignments go through SetProperty, so a bound view sees the counter change and
        // then return to 0.
        ContinueButton++;
        ContinueButton = 0;
        if (GameDataManager.GetInstance() != null)
        {
            // The memento saves the panel stack that the main menu restores after loading. This
            // one restores only the main menu panel.
            ScreenManagerEx.StateMemento stateMemento = new ScreenManagerEx.StateMemento();
            stateMemento.Reset();
            stateMemento.stateList.Add("MainMenuPanel");
            gameDataManager.StateMementtoSave.SetData(stateMemento);
            SceneLoaderManager.LoadScene("MainMenu");
            // Set after the scene load has been requested.
            PlayerCharacter.Instance.disableEndlessgachaboxTipPop = true;
        }

    }

    /// <summary>
    /// Same as restarting, but the memento also pushes EndlessPanel, so the main menu reopens on
    /// the endless panel.
    /// </summary>
    void ClickContinueAction()
    {
        PlayConfirmAudio();
        if (GameDataManager.GetInstance() != null)
        {
            ScreenManagerEx.StateMemento stateMemento = new ScreenManagerEx.StateMemento();
            stateMemento.Reset();
            stateMemento.stateList.Add("MainMenuPanel");
            stateMemento.stateList.Add("EndlessPanel");
            gameDataManager.StateMementtoSave.SetData(stateMemento);
            SceneLoaderManager.LoadScene("MainMenu");
        }
    }

    void ClickShareAction()
    {
        PlayConfirmAudio();
    }

    /// <summary>
    /// Same pattern, returning to the main menu with the role menu panel open.
    /// </summary>
    void ClickRoleAction()
    {
        PlayConfirmAudio();
        if (GameDataManager.GetInstance() != null)
        {
            ScreenManagerEx.StateMemento stateMemento = new ScreenManagerEx.StateMemento();
            stateMemento.Reset();
            stateMemento.stateList.Add("MainMenuPanel");
            stateMemento.stateList.Add("RoleMenuPanel");
            gameDataManager.StateMementtoSave.SetData(stateMemento);
            SceneLoaderManager.LoadScene("MainMenu");
        }
    }

    /// <summary>
    /// Hides the best-score badge and the multiplier items until ScoreAndCoinScroll finishes and
    /// shows them.
    /// </summary>
    void ResetArgs()
    {
        IsBestScore = false;

        ShowScaleItems = false;
    }

    /// <summary>
    /// Packs the run's treasure box count and the progress of every KPI task into the end-of-level
    /// message. It opens the network box before sending, so a missing reply times out and moves on.
    /// </summary>
    private void SendData()
    {
        GameDataManager gameData = GameDataManager.GetInstance();
        GameDataType.StatisticData dataModel = gameData.statisticData;

        EndlessLevelEndMessage message = new EndlessLevelEndMessage();
        IsRewardEmpty = true;
        message.treasureboxCount = dataModel.treasureBoxCount;

        foreach (KeyValuePair<KPIType, GameTaskModel> item in gameDataManager.taskModelDataDic)
        {
            // Progress is rounded up, so 2.1 is sent as 3.
            message.valueDictionary.Add(item.Key, Mathf.CeilToInt(item.Value.CurrentDoneProgress));
        }

        OpenNetworkMessageBox();
        ClientService.Instance.ServerService.EndEndlessLevel(message);

        // The task dictionary is set to null after sending, so the progress is reported only once.
        gameDataManager.taskModelDataDic = null;
    }

    public void StatisticPowerUpItem()
    {
    }

    private void StateMsg_PropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "EndlessScore")
        {
        }
    }

    /// <summary>
    /// Pushes the statistic panel state only if it is not already on top. This lets many reply,
    /// timeout and dialog paths call it without stacking the panel twice.
    /// </summary>
    void NextPanel()
    {
        if(ScreenManagerEx.Instance == null)
        {
            return;
        }

        ScreenManagerEx screenManager = ScreenManagerEx.Instance;
        if (screenManager.GetPeekStateName() != EndlessStatisticPanel)
        {
            ScreenManagerEx.Instance.PushState(EndlessStatisticPanel);
        }
    }

    /// <summary>
    /// Going online continues to the statistic panel, and going offline shows the reconnection
    /// dialog. In both cases the network box and its timeout are closed.
    /// </summary>
    void OnNetworkModeChanged()
    {
        LocalServerService service = LocalServerService.Instance;
        if (service.Mode == LocalServerService.NetworkMode.Online)
        {
            NextPanel();
        } else
        {
            PopReConnectionMessageBox();
        }
        CloseNetworkMessageBox();
    }

    /// <summary>
    /// IsOpenTreasureDone is set whatever the result. On success, the fixed rewards are added
    /// first, then pet food and diamonds picked up during the run, each only when its count is
    /// above zero.
    /// </summary>
    private void Instance_ReplyEndEndlessLevelEvent(LevelResult result, LevelEndReplyMessage message)
    {
        IsOpenTreasureDone = true;
        if (result == LevelResult.Success)
        {
            RewardItemModel model = null; 
            foreach (var entry in message.FixedRewards)
            {
                model = new RewardItemModel();
                model.SetRewardItemInfo(entry.ItemType, entry.ItemID, entry.Amount,false);
                rewardList.Add(model);
            }

            if (gameDataManager != null)
            {
                GameDataType.StatisticData data = gameDataManager.statisticData;
                if(data.dogFoodCount > 0)//宠物零食
                {
                    RewardItemModel modelitem = null;
                    modelitem = new RewardItemModel();
                    // Pet food pickups are added as a Fragment item with a fixed item ID and the
                    // picked-up count.
                    modelitem.SetRewardItemInfo(ItemType.Fragment, "PetFood_Small", data.dogFoodCount, false);
                    rewardList.Add(modelitem);
                    IsPickUpEmpty = false;
                }

                if (data.diamondCount > 0)
                {
                    // The diamond count is cast to int, so any fractional part is dropped.
                    int full = (int)data.diamondCount;
                    RewardItemModel model1 = null;
                    model1 = new RewardItemModel();
                    model1.SetRewardItemInfo(ItemType.Currency, "DiamondOne", full,false);
                    rewardList.Add(model1);
                    IsPickUpEmpty = false;
                }
            }
        }

        // The offline check runs after the rewards have been added, so an offline reply still
        // fills the list before the reconnection dialog opens.
        if (LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Offline)
        {
            PopReConnectionMessageBox();
        }
    }

    /// <summary>
    /// A successful tournament end leads to the rank query when online, or to the reconnection
    /// dialog when offline. A failure closes the network box and skips to the statistic panel.
    /// </summary>
    private void Instance_ReplyEndLadderTournamentEvent(LadderTournamentResult result)
    {
        if(result == LadderTournamentResult.Success)
        {
            if(LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Offline)
            {
                PopReConnectionMessageBox();
            }
            else
            {
                OpenNetworkMessageBox();
                GetSelfRank();
            }

        }
        else
        {
            CloseNetworkMessageBox();
            NextPanel();
        }
    }

    void EnterStatisticPanel()
    {
        EndlessStatisticSuccess();
    }

    /// <summary>
    /// Sets up the role avatar and models, copies the run's multipliers, shows or hides the
    /// treasure box model, and then starts the count-up.
    /// </summary>
    void EndlessStatisticSuccess()
    {
        GameDataType.StatisticData dataModel = gameDataManager.statisticData;
        BagManager bagMgr = BagManager.Instance;
        GameMainMenuModelManager busMgr = GameMainMenuModelManager.GetInstance();

        CharacterEnum roleType = bagMgr.CurrentCharacterItem.CharacterType;

        InitRoleAvater(roleType);
        CharacterCustomManager.GetInstance().InitAllModels();

        // The coin multiplier is cast to int, so any fractional part is
        // dropped, e.g. 1.5 becomes 1.
        CoinScale = (int)(gameDataManager.statisticData.coinScale);
        ScoreScale = (int)(gameDataManager.statisticData.scoreScale);

        TreasureBoxCount = gameDataManager.statisticData.treasureBoxCount;
        // A positive box count shows the gachabox model group and clears IsBoxRewardEmpty. Zero or
        // less hides the group.
        if (TreasureBoxCount > 0)
        {
            IsBoxRewardEmpty = false;
            busMgr.ActiveModelGroup(EndlessGachaboxBox, true);
        }
        else
        {
            IsBoxRewardEmpty = true;
            busMgr.ActiveModelGroup(EndlessGachaboxBox, false);
        }

        // Counts up from the current Score and Coin values to the run's totals. The best-score
        // check uses the score captured in Start.
        StartCoroutine(ScoreAndCoinScroll(lastBestEndlessScore, dataModel.score, dataModel.coinCount));
    }

    void CollectionStatisticData(Dictionary<KPIType, int> dataMsgDic)
    {
        if (dataMsgDic == null || gameDataManager.taskModelDataDic == null)
        {
            return;
        }

        foreach (var item in gameDataManager.taskModelDataDic)
        {
            if (item.Value.dataType >= KPIType.EndlessLevelEndBegin)
                break;
            if (item.Value.dataType == KPIType.None
                || MathUtility.Approximately(0, item.Value.CurrentDoneProgress, 0.001f)
                )
            {
                continue;
            }

            dataMsgDic.Add(item.Value.dataType, Mathf.FloorToInt(item.Value.CurrentDoneProgress));
        }

    }

    public const string EndlessGachaboxBox = "EndlessGachaboxBox";
    public const string EndlessCharacterModel = "EndlessCharacterModel";

    /// <summary>
    /// Does nothing unless both the model manager and the character custom manager exist. Otherwise
    /// it shows the endless character model group.
    /// </summary>
    void InitRoleAvater(CharacterEnum roleType)
    {
        GameMainMenuModelManager busMgr = GameMainMenuModelManager.GetInstance();
        CharacterCustomManager ccMgr = CharacterCustomManager.GetInstance();
        BagManager bagMgr = BagManager.Instance;

        if (busMgr == null)
        {
            return;
        }
        if (ccMgr == null)
        {
            return;
        }
        busMgr.ActiveModelGroup(EndlessCharacterModel, true);
    }

    void PlaySettlementScoreAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.SettlementScore);
        }
    }

    /// <summary>
    /// Adds an integer step each frame and then sets the exact totals. With 60 frames and a score
    /// of 1000, the step is 16: the count reaches 960 and then jumps to 1000. A score below 60
    /// gives a step of 0, so it jumps straight to the total.
    /// </summary>
    IEnumerator ScoreAndCoinScroll(long bestScore, long score, long coin)
    {
        long duration = scorllScoreAndCoinFrameCount;
        long scoreStep = score / duration;
        long coinStep = coin / duration;
        while(duration > 0)
        {
            if(score > 0)
            {
                Score += scoreStep;
            }
            if(coin > 0)
            {
                Coin += coinStep;
            }
            duration--;
            // Yielding 0 waits one frame, so the count-up takes scorllScoreAndCoinFrameCount
            // frames.
            yield return 0;
        }
        Score = score;
        Coin = coin;
        // A new best is only a strictly higher score. Equalling the old best does not show the
        // badge.
        if(Score > bestScore)
        {
            IsBestScore = true;
        }
        ShowScaleItems = true;
    }

    IEnumerator AnimatorTreasureBoxItem(IList<RewardItemModel> rewardItemModelList)
    {
        if(rewardItemModelList.Count < 1)
        {
            yield break;
        }
        yield return new WaitForSeconds(treasureBoxOpenTime);
        foreach(RewardItemModel item in rewardItemModelList)
        {
            treasureItemList.Add(item);
            item.IsScaleAnimate.SetTrigger();

            yield return new WaitForSeconds(treasureItemInvterval);
        }       
    }

    /// <summary>
    /// Offline, neither the box nor the timeout is started. Otherwise, if no reply closes the box
    /// within networkTimeout seconds, the timeout closes it and continues to the statistic panel.
    /// </summary>
    void OpenNetworkMessageBox()
    {
        if (LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Offline)
        {
            return;
        }
        MessageBoxManager.Instance.Open("NetworkMessageBox", new MessageBoxManager.MessageBoxArgs());

        StartTimeout(() =>
        {
            MessageBoxManager.Instance.Close("NetworkMessageBox", true);
            NextPanel();
            timeoutTask = null;
        });
    }

    /// <summary>
    /// Closes the box if the manager exists, and always stops the timeout, so a reply that arrives
    /// in time cancels the fallback.
    /// </summary>
    void CloseNetworkMessageBox()
    {
        if (MessageBoxManager.Instance != null)
        {
            MessageBoxManager.Instance.Close("NetworkMessageBox", true);
        }
        StopTimeout();
    }

    /// <summary>
    /// Only one timeout can be pending. A second call while one is running is ignored, and the
    /// first action is kept.
    /// </summary>
    void StartTimeout(System.Action action)
    {
        if (timeoutTask != null)
        {
            return;
        }
        timeoutTask = TimeService.Instance.CreateScheduledAction(action, TimeSpan.FromSeconds(networkTimeout));
        TimeService.Instance.StartTask(timeoutTask);
    }

    void StopTimeout()
    {
        if (timeoutTask != null)
        {
            TimeService.Instance.StopTask(timeoutTask);
            timeoutTask = null;
        }
    }

    /// <summary>
    /// The dialog's result goes to ReconnectionCallback, which decides between retrying and
    /// continuing.
    /// </summary>
    void PopReConnectionMessageBox()
    {
        MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
        args.titleText = GameDataSet.GetHintText("Reconnection_Title_Text");
        args.messageText = GameDataSet.GetHintText("Reconnection_Message_Text");
        args.resultCallback = ReconnectionCallback;
        MessageBoxManager.Instance.Open("GameExitMessagebox", args);
    }

    /// <summary>
    /// Runs when the reconnect wait times out. Online, it continues to the statistic panel. Still
    /// offline, it shows the dialog again, so the player can retry repeatedly.
    /// </summary>
    void JudgeConnectionState()
    {
        CloseNetworkMessageBox();
        if (LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Online)
        {
            NextPanel();
        }
        else
        {
            PopReConnectionMessageBox();
        }
    }

    /// <summary>
    /// Yes starts a guarded reconnect attempt. Any other result closes the dialogs and continues to
    /// the statistic panel without reconnecting.
    /// </summary>
    void ReconnectionCallback(MessageBoxResult result)
    {
        if (result == MessageBoxResult.Yes)
        {
            PlayConfirmAudio();
            MessageBoxManager.Instance.Close("GameExitMessagebox", true);
            MessageBoxManager.Instance.Open("NetworkMessageBox", new MessageBoxManager.MessageBoxArgs());
            // The timeout is started before Reconnect is called. If the mode changes to online in
            // time, OnNetworkModeChanged closes the box and stops this timeout.
            StartTimeout(() =>
            {
                JudgeConnectionState();
                timeoutTask = null;
            });
            ConnectionController.Instance.Reconnect();
        }
        else
        {
            MessageBoxManager.Instance.Close("GameExitMessagebox", true);
            CloseNetworkMessageBox();
            PlayConfirmAudio();
            NextPanel();
        }
    }

    /// <summary>
    /// Plays the confirm click only when the audio manager exists.
    /// </summary>
    void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    #endregion
}
