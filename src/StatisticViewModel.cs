/*
 * Runs the results screen shown after a level ends. On start it rebuilds three task models from
 * the selected level's KPI, copies the stored statistics into bindable properties, and registers
 * itself and its helper models with BindingManager. It then reports the KPI progress to the
 * server, or moves straight to the statistic panel when there is no client. The server's reply
 * fills the reward lists and starts the animation: stars are lit one at a time, then target
 * effects, then the score, coin and food counters roll up over a fixed number of frames. The
 * buttons save a list of menu states in GameDataManager and load the MainMenu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

/// <summary>
/// Every settable property goes through SetProperty. The computed ones (LevelID, ViewScoreScale,
/// ViewCoinScale) get explicit NotifyPropertyChanged calls so that bound views read them again.
/// </summary>
public class StatisticViewModel : BindableMonoBehaviour {
	private const string RankPanel = "RankPanel";
	private const string StatisticPanel = "StatisticPanel";

	/// <summary>
	/// Set to true once a successful leaderboard reply has been processed.
	/// </summary>
	private bool enableRankChange = false;
	/// <summary>
	/// Rank numbers where lower is better: PlayerLevelRankUp treats a fall from lastLevelRank to
	/// currentLevelRank as a rise.
	/// </summary>
	private long lastLevelRank;
	private long currentLevelRank;

	private bool isStoryMode;

	/// <summary>
	/// Counts the stars lit so far by TaskStarHighLight. PlayStarFx and PlayTargetStarFx read it,
	/// and PlayTargetStarFx sets it back to 0.
	/// </summary>
	int targetNumber;
	/// <summary>
	/// The pending network timeout, or null when none is scheduled. StartTimeout relies on this
	/// null check to allow only one at a time.
	/// </summary>
	private IEnumerator timeoutTask = null;
	private bool isSuccess = false;
	private int starNumber = 0;
	private long score;

	private float progress = 0;
	public GameTaskModel firstTaskModel;
	public GameTaskModel secondTaskModel;
	public GameTaskModel thirdTaskModel;
	private int firstTaskNumber;
	private int secondTaskNumber;
	private int thirdTaskNumber;
	public bool firstTaskDone = false;
	public bool secondTaskDone = false;
	public bool thirdTaskDone = false;

	private int dogFood;

	private float scoreScale;
	private bool isBestScore;
	private long coin;
	private float coinScale;
	private bool showScaleItems;

	private ObservableList<FriendItem> topFriendList;
	private FriendItem selfFriendItem;
	private FriendItem rankDownFriendItem;
	/// <summary>
	/// Item ID given to the single pickup reward entry, whose amount is the level's dog food count.
	/// </summary>
	private const string pickupPetFoodID = "PetFood_Small";
	private ObservableList<RewardItemModel> fixedRewardItemList;
	private ObservableList<RewardItemModel> pickupRewardItemList;
	private ObservableList<RewardItemModel> playerLevelUpRewardList;
	private PlayerCharacter playerInfo;
	private GameDataType.StatisticData data;
	private GameDataManager gameDataManager;
	private bool isHaveFriend;
	private int awardCount;
	private string awardItemIconName;
	private bool pressEscapeKey;
	private bool isPickUpEmpty;
	private bool isFixedRewardEmpty;
	private bool isFullStar;
	private int clickMainMenuButton;

	private string targetDesc;

	private BoolUnityEvent rankChangeEvent = new BoolUnityEvent();
	/// <summary>
	/// Seconds the network message box stays open before StartTimeout's action closes it and moves
	/// on.
	/// </summary>
	private float networkTimeout = 10f;

	/// <summary>
	/// The order of steps matters. InitStatisticData replaces the task models before they are added
	/// as binding sources. The end-level reply handler is subscribed before SendTaskData sends the
	/// request. SendTaskData reads IsSuccess, which LoadData sets.
	/// </summary>
	private void Start() {
		IsHaveFriend = false;
		topFriendList = new ObservableList<FriendItem>();
		playerInfo = PlayerCharacter.Instance;
		gameDataManager = GameDataManager.GetInstance();

		fixedRewardItemList = new ObservableList<RewardItemModel>();
		pickupRewardItemList = new ObservableList<RewardItemModel>();
		playerLevelUpRewardList = new ObservableList<RewardItemModel>();

		ClickShareButton = new RelayCommand(ClickShare);
		ClickBackStoryButton = new RelayCommand(ClickBackStoryAction);
		ClickAgainButton = new RelayCommand(ClickAgainAction);
		ContinueCommand = new RelayCommand(ContinueAction);
		UpgradeCommand = new RelayCommand(() => ClickUpgradeButtonAction());

		// InitRank must create the self and rank-down items and the confirm command before any
		// leaderboard reply writes to them.
		InitRank();
		InitStatisticData();

		BindingManager.Instance?.AddSource(this, "StatisticViewModel");
		BindingManager.Instance?.AddSource(playerInfo, "PlayerInfo");
		BindingManager.Instance?.AddSource(firstTaskModel, "FirstTaskModel");
		BindingManager.Instance?.AddSource(secondTaskModel, "SecondTaskModel");
		BindingManager.Instance?.AddSource(thirdTaskModel, "ThirdTaskModel");

		// EnterStatisticPanel is registered with ScreenManagerEx for the StatisticPanel state. The
		// end-level reply handler also calls it directly.
		if (ScreenManagerEx.Instance) {
			ScreenManagerEx.Instance.RegisterStateEvent(StatisticPanel, EnterStatisticPanel);
		}
		if (ClientService.Instance != null) {
			ClientService.Instance.ReplyEndStoryLevelEvent += OnReplyEndStoryLevelEvent;
		}
		if (LocalServerService.Instance != null) {
			LocalServerService.Instance.NetworkModeChanged += OnNetworkModeChanged;
		}

		// Must follow InitStatisticData, because SendTaskData sets taskModelDataDic to null, and
		// InitLevelTaskData indexes that dictionary.
		SendTaskData();
		GameStateManager gameState = GameStateManager.Instance;
		StatisticPowerUpItem(gameState.SelectedLevelNode);
	}
	/// <summary>
	/// Starts the result animation through EndStoryLevel each time it is called.
	/// </summary>
	private void EnterStatisticPanel() {
		EndStoryLevel();
	}

	/// <summary>
	/// Cancels a pending network timeout so that its action cannot close the box or push the panel
	/// while this object is disabled.
	/// </summary>
	private void OnDisable() {
		StopTimeout();
	}

	/// <summary>
	/// Undoes the registrations made in Start and InitRank. Nulling gameDataManager makes the
	/// button actions skip scene loading after this point.
	/// </summary>
	private void OnDestroy() {
		ClearRank();
		if (LocalServerService.Instance != null) {
			LocalServerService.Instance.NetworkModeChanged -= OnNetworkModeChanged;
		}
		if (BindingManager.Instance != null) {
			if (playerInfo != null) {
				BindingManager.Instance.RemoveSource(playerInfo);
			}
			BindingManager.Instance.RemoveSource(firstTaskModel);
			BindingManager.Instance.RemoveSource(secondTaskModel);
			BindingManager.Instance.RemoveSource(thirdTaskModel);
			BindingManager.Instance.RemoveSource(this);
		}
		playerInfo = null;
		gameDataManager = null;
		if (ClientService.Instance != null) {
			ClientService.Instance.ReplyEndStoryLevelEvent -= OnReplyEndStoryLevelEvent;
		}
	}

	public bool EnableRankChange {
		get { return enableRankChange; }
		set {
			SetProperty(ref enableRankChange, value);
		}
	}

	public BoolUnityEvent RankChangeEvent {
		get { return rankChangeEvent; }
		set {
			SetProperty(ref rankChangeEvent, value);
		}
	}

	public ICommand RankChangeConfirmCommand {
		get;
		private set;
	}

	/// <summary>
	/// Both rank items are registered as binding sources under fixed names. ClearRank removes them
	/// again in OnDestroy.
	/// </summary>
	private void InitRank() {
		selfFriendItem = new FriendItem();
		rankDownFriendItem = new FriendItem();
		RankChangeConfirmCommand = new RelayCommand(RankChangeConfirm);

		BindingManager bindingManager = BindingManager.Instance;
		if (bindingManager != null) {
			bindingManager.AddSource(selfFriendItem, "SelfFriendItem");
			bindingManager.AddSource(rankDownFriendItem, "RankDownFriendItem");
		}
	}

	private void ClearRank() {
		BindingManager bindingManager = BindingManager.Instance;
		if (bindingManager != null) {
			bindingManager.RemoveSource(selfFriendItem);
			bindingManager.RemoveSource(rankDownFriendItem);
		}
		selfFriendItem = null;
		rankDownFriendItem = null;
	}

	/// <summary>
	/// With ranks 5 before and 3 now, the event fires with true and the panel waits for
	/// RankChangeConfirm. An equal or worse rank goes to the panel at once.
	/// </summary>
	void PlayerLevelRankUp() {

		if (lastLevelRank > currentLevelRank) {
			rankChangeEvent.Invoke(true);
		} else {
			NextPanel();
		}

	}

	void RankChangeConfirm() {
		NextPanel();
	}

	public bool IsStoryMode {
		get { return isStoryMode; }
		set {
			SetProperty(ref isStoryMode, value);
		}
	}

	public string TargetDesc {
		get { return targetDesc; }
		set {
			SetProperty(ref targetDesc, value);
		}
	}

	/// <summary>
	/// Read from GameStateManager on every access. It is not stored, so the reply handler notifies
	/// "LevelID" by hand.
	/// </summary>
	public int LevelID {
		get { return GameStateManager.Instance.SelectedLevelNode.NestLevelData.LevelID; }
	}

	public int ClickMainMenuButton {
		get { return clickMainMenuButton; }
		set {
			SetProperty(ref clickMainMenuButton, value);
		}
	}

	public bool IsFullStar {
		get { return isFullStar; }
		set {
			SetProperty(ref isFullStar, value);
		}
	}

	public bool IsPickUpEmpty {
		get { return isPickUpEmpty; }
		set {
			SetProperty(ref isPickUpEmpty, value);
		}
	}

	public bool IsFixedRewardEmpty {
		get { return isFixedRewardEmpty; }
		set {
			SetProperty(ref isFixedRewardEmpty, value);
		}
	}

	public ObservableList<RewardItemModel> PlayerLevelUpRewardList {
		get { return playerLevelUpRewardList; }
		set {
			SetProperty(ref playerLevelUpRewardList, value);
		}
	}

	public ObservableList<RewardItemModel> FixedRewardItemList {
		get { return fixedRewardItemList; }
		set {
			SetProperty(ref fixedRewardItemList, value);
		}
	}

	public ObservableList<RewardItemModel> PickUpRewardItemList {
		get { return pickupRewardItemList; }
		set {
			SetProperty(ref pickupRewardItemList, value);
		}
	}

	public ObservableList<FriendItem> TopFriendList {
		get { return topFriendList; }
		set {
			SetProperty(ref topFriendList, value);
		}
	}

	public bool IsSuccess {
		get { return isSuccess; }
		set {
			SetProperty(ref isSuccess, value);
		}
	}

	public int StarNumber {
		get { return starNumber; }
		set {
			SetProperty(ref starNumber, value);
		}
	}

	public long Score {
		get { return score; }
		set {
			SetProperty(ref score, value);
		}
	}

	public float Progress {
		get { return progress; }
		set {
			SetProperty(ref progress, value);
		}
	}
	public int FirstTaskNumber {
		get { return firstTaskNumber; }
		set {
			SetProperty(ref firstTaskNumber, value);
		}
	}
	public int SecondTaskNumber {
		get { return secondTaskNumber; }
		set {
			SetProperty(ref secondTaskNumber, value);
		}
	}
	public int ThirdTaskNumber {
		get { return thirdTaskNumber; }
		set {
			SetProperty(ref thirdTaskNumber, value);
		}
	}

	public int DogFood {
		get { return dogFood; }
		set {
			SetProperty(ref dogFood, value);
		}
	}

	/// <summary>
	/// ViewScoreScale depends on scoreScale, so it is notified only when SetProperty reports that
	/// the value was set.
	/// </summary>
	public float ScoreScale {
		get { return scoreScale; }
		set {
			if (SetProperty(ref scoreScale, value)) {
				NotifyPropertyChanged("ViewScoreScale");
			}
		}
	}

	public bool IsBestScore {
		get { return isBestScore; }
		set {
			SetProperty(ref isBestScore, value);
		}
	}

	public long Coin {
		get {
			return coin;
		}
		set {
			SetProperty(ref coin, value);
		}
	}

	public float CoinScale {
		get {
			return coinScale;
		}
		set {
			if (SetProperty(ref coinScale, value)) {
				NotifyPropertyChanged("ViewCoinScale");
			}
		}
	}

	public bool ShowScaleItems {
		get {
			return showScaleItems;
		}
		set {
			SetProperty(ref showScaleItems, value);
		}
	}

	public string AwardItemIconName {
		get { return awardItemIconName; }
		set {
			SetProperty(ref awardItemIconName, value);
		}
	}
	public int AwardCount {
		get { return awardCount; }
		set {
			SetProperty(ref awardCount, value);
		}
	}
	public float ViewCoinScale {
		get {
			// coinScale holds the whole multiplier, so 1 shows as 0. Any value below 1 shows as 0.
			return Mathf.Clamp((coinScale - 1), 0, float.MaxValue);
		}
	}

	public float ViewScoreScale {
		get {
			return Mathf.Clamp((scoreScale - 1), 0, float.MaxValue);
		}
	}

	public bool IsHaveFriend {
		get { return isHaveFriend; }
		set {
			SetProperty(ref isHaveFriend, value);
		}
	}

	public ICommand ClickShareButton {
		get;
		private set;
	}

	public ICommand ClickBackStoryButton {
		get;
		private set;
	}

	public ICommand ClickAgainButton {
		get;
		private set;
	}
	public ICommand ContinueCommand {
		get;
		private set;
	}

	public ICommand UpgradeCommand {
		get;
		private set;
	}

	/// <summary>
	/// The escape flag is cleared whatever the answer, so the quit prompt can be raised again after
	/// a No.
	/// </summary>
	private void QuitHandler(MessageBoxResult result) {
		if (result == MessageBoxResult.Yes) {
			Application.Quit();
		}
		pressEscapeKey = false;
	}

	/// <summary>
	/// InitLevelTaskData must come first, because LoadData reads MaxProgress from the task models
	/// it builds.
	/// </summary>
	private void InitStatisticData() {
		InitLevelTaskData();
		LoadData();
		PopPackage();
	}

	/// <summary>
	/// Returns early when the dictionary is already null, so the message is sent at most once per
	/// dictionary.
	/// </summary>
	void SendTaskData() {
		if (gameDataManager == null || gameDataManager.taskModelDataDic == null) {
			return;
		}

		StoryLevelEndMessage msg = new StoryLevelEndMessage() ;
		msg.isClearLevel = IsSuccess;
		foreach (KeyValuePair<KPIType,GameTaskModel> data in gameDataManager.taskModelDataDic) {
			// Each KPI's progress is rounded up, for example 7.2 is sent as 8.
			msg.valueDictionary.Add(data.Key, Mathf.CeilToInt (data.Value.CurrentDoneProgress));
		}
		if (ClientService.Instance != null) {
			ClientService.Instance.ServerService.EndStoryLevel(msg);
		}
		else {

			// Without a client no reply event will arrive, so the code moves to the statistic
			// panel directly.
			NextPanel(); 
		}

		gameDataManager.taskModelDataDic = null;

	}

	public void StatisticPowerUpItem(LevelNodeInfo nodeInfo) {

	}

	/// <summary>
	/// Each navigation action saves an ordered list of state names in GameDataManager and then
	/// loads the MainMenu scene. This one lists the main menu and the weapon menu.
	/// </summary>
	private void ClickUpgradeButtonAction() {
		PlayConfirmAudio();
		if (gameDataManager != null) {
			ScreenManagerEx.StateMemento stateMemento = new ScreenManagerEx.StateMemento();
			stateMemento.Reset();
			stateMemento.stateList.Add("MainMenuPanel");
			stateMemento.stateList.Add("WeaponMenuPanel");
			gameDataManager.StateMementtoSave.SetData(stateMemento);
			SceneLoaderManager.LoadScene("MainMenu");
		}
	}

	/// <summary>
	/// Same as the back-to-story action, plus the name of a message box to open.
	/// </summary>
	private void ClickAgainAction() {
		PlayConfirmAudio();
		if (gameDataManager != null) {
			ScreenManagerEx.StateMemento stateMemento = new ScreenManagerEx.StateMemento();
			stateMemento.Reset();
			stateMemento.stateList.Add("MainMenuPanel");
			stateMemento.stateList.Add("GameStoryPanel");
			stateMemento.messageBox = "StoryModeBeginMessageBox";
			gameDataManager.StateMementtoSave.SetData(stateMemento);
			SceneLoaderManager.LoadScene("MainMenu");
		}
	}

	/// <summary>
	/// Only the main menu state is saved.
	/// </summary>
	private void ContinueAction() {
		PlayConfirmAudio();
		// Assigning 1 and then 0 gives bound views two changes, a pulse that leaves the value at
		// 0.
		ClickMainMenuButton ++;
		ClickMainMenuButton = 0;
		if (gameDataManager != null) {
			ScreenManagerEx.StateMemento stateMemento = new ScreenManagerEx.StateMemento();
			stateMemento.Reset();
			stateMemento.stateList.Add("MainMenuPanel");
			gameDataManager.StateMementtoSave.SetData(stateMemento);
			SceneLoaderManager.LoadScene("MainMenu");
		}
	}

	private void ClickBackStoryAction() {
		PlayConfirmAudio();
		if (gameDataManager != null) {
			ScreenManagerEx.StateMemento stateMemento = new ScreenManagerEx.StateMemento();
			stateMemento.Reset();
			stateMemento.stateList.Add("MainMenuPanel");
			stateMemento.stateList.Add("GameStoryPanel");
			gameDataManager.StateMementtoSave.SetData(stateMemento);
			SceneLoaderManager.LoadScene("MainMenu");
		}
	}

	/// <summary>
	/// All three models use the same KPI type and config. They differ only in their targets A, B
	/// and C. A missing KPI type in either dictionary makes the indexer throw.
	/// </summary>
	private void InitLevelTaskData() {
		Dictionary<KPIType, KPIConfig> allKPIConfig = GameDataSet.Instance.kpiConfigDictionary;
		GameStateManager gameState = GameStateManager.Instance;
		GameDataManager gameDataCache = GameDataManager.GetInstance();
		if (gameState != null && gameState.SelectedLevelNode != null && gameDataCache != null) {
			LevelData levelData = gameState.SelectedLevelNode.NestLevelData;
			// The tracked model for the level's KPI is checked against each target. This decides
			// which models TaskStarHighLight may mark done.
			firstTaskDone = gameDataCache.taskModelDataDic[gameState.SelectedLevelNode.NestKPIConfig.Type].CheckDone((float)levelData.TargetValueA);
			secondTaskDone = gameDataCache.taskModelDataDic[gameState.SelectedLevelNode.NestKPIConfig.Type].CheckDone((float)levelData.TargetValueB);
			thirdTaskDone = gameDataCache.taskModelDataDic[gameState.SelectedLevelNode.NestKPIConfig.Type].CheckDone((float)levelData.TargetValueC);
			int firstTaskCount = levelData.TargetValueA;
			int secondTaskCount = levelData.TargetValueB;
			int thirdTaskCount = levelData.TargetValueC;
			// These new models replace any assigned in the Inspector. If the guard above fails,
			// the Inspector values stay.
			firstTaskModel = new GameTaskModel(allKPIConfig[gameState.SelectedLevelNode.NestKPIConfig.Type],firstTaskCount);
			firstTaskModel.dataType = gameState.SelectedLevelNode.NestKPIConfig.Type;
			firstTaskModel.UpdateDescIconName(levelData.TaskTypeDescription, levelData.TaskTypeIconName);
			firstTaskModel.UpdateTargetValue(firstTaskCount);
			secondTaskModel = new GameTaskModel(allKPIConfig[gameState.SelectedLevelNode.NestKPIConfig.Type], secondTaskCount);
			secondTaskModel.dataType = gameState.SelectedLevelNode.NestKPIConfig.Type;
			secondTaskModel.UpdateDescIconName(levelData.TaskTypeDescription, levelData.TaskTypeIconName);
			secondTaskModel.UpdateTargetValue(secondTaskCount);
			thirdTaskModel = new GameTaskModel(allKPIConfig[gameState.SelectedLevelNode.NestKPIConfig.Type],thirdTaskCount);
			thirdTaskModel.dataType = gameState.SelectedLevelNode.NestKPIConfig.Type;
			thirdTaskModel.UpdateDescIconName(levelData.TaskTypeDescription, levelData.TaskTypeIconName);
			thirdTaskModel.UpdateTargetValue(thirdTaskCount);
		}
	}

	private void ClickShare() {
		PlayConfirmAudio();
	}

	/// <summary>
	/// Pushes the statistic panel only when it is not already on top, so repeated calls from
	/// replies, timeouts and rank confirmation push it once.
	/// </summary>
	private void NextPanel() {
		if (ScreenManagerEx.Instance == null) {
			return;
		}
		var screenMgr = ScreenManagerEx.Instance;
		if (screenMgr.GetPeekStateName() != StatisticPanel) {
			screenMgr.PushState(StatisticPanel);
		}
	}

	/// <summary>
	/// A change of network mode ends any wait for the network and moves on.
	/// </summary>
	private void OnNetworkModeChanged() {
		CloseNetworkMessageBox();
		NextPanel();
	}

	/// <summary>
	/// Builds the leaderboard view from the reply. Any failure result goes straight to the panel.
	/// </summary>
	private void Instance_ReplyGetLevelLeaderboardEvent(RankResult result, LeaderboardReplyMessage msg) {
		CloseNetworkMessageBox();
		if (result == RankResult.Success) {
			FriendItem tempItem = null;
			int topFriendCount = 0;
			topFriendList.Clear();
			foreach (LeaderboardEntry entry in msg.entryList) {
				tempItem = new FriendItem() {
					Name = entry.userName,
					Icon = entry.icon,
					Score = entry.score,
				};
				// Entries whose name equals their ID get a fixed text prefix added to the name.
				if (entry.userName == entry.userID) {
					tempItem.Name = "游客" + tempItem.Name;
				}

				// Only the first three entries in reply order go to the top list.
				if (topFriendCount < 3) {
					topFriendList.Add(tempItem);
					++topFriendCount;
				}

				// This check runs before the self entry is copied, so it picks the entry right
				// after the player's. With the player at rank 3 of 5, the rank-4 entry fills
				// rankDownFriendItem. If the player is last, it stays empty.
				if (selfFriendItem.Rank != 0 && rankDownFriendItem.Rank == 0) {
					rankDownFriendItem.Icon = entry.icon;
					rankDownFriendItem.Name = entry.userName;
					rankDownFriendItem.Score = entry.score;
					rankDownFriendItem.Rank = entry.rank;
				}
				if (entry.userID == playerInfo.PlayerMsg.UserID) {
					selfFriendItem.Icon = entry.icon;
					selfFriendItem.Name = entry.userName;
					selfFriendItem.Score = entry.score;
					selfFriendItem.Rank = entry.rank;
				}
			}
			// If the player's entry is absent, currentLevelRank stays 0, so any positive previous
			// rank counts as a rise.
			IsHaveFriend = (topFriendList.Count > 0);
			EnableRankChange = true;
			currentLevelRank = selfFriendItem.Rank;
			lastLevelRank = PlayerCharacter.Instance.currentNodeRank;
			if (IsHaveFriend) {
				PlayerLevelRankUp();

			}
			else {
				NextPanel();
			}

		} else {
			NextPanel();
		}
	}

	/// <summary>
	/// On success it fills the fixed reward list and adds one pickup entry for dog food, even when
	/// the count is 0, in which case IsPickUpEmpty is true. The animation starts whatever the
	/// result.
	/// </summary>
	private void OnReplyEndStoryLevelEvent(LevelResult result, LevelEndReplyMessage msg) {
		if (result == LevelResult.Success) {
			RewardItemModel tempItem = null;
			foreach (Reward reward in msg.FixedRewards) {
				tempItem = new RewardItemModel();
				tempItem.SetRewardItemInfo(reward.ItemType, reward.ItemID, reward.Amount, false);
				fixedRewardItemList.Add(tempItem);
			}
			if (gameDataManager != null) {
				GameDataType.StatisticData StatisticData = gameDataManager.statisticData;
				if (StatisticData.dogFoodCount > 0) {
					IsPickUpEmpty = false;
				}
				else {
					IsPickUpEmpty = true;
				}
				tempItem = new RewardItemModel();
				tempItem.SetRewardItemInfo(ItemType.Fragment, pickupPetFoodID, StatisticData.dogFoodCount, false);
				pickupRewardItemList.Add(tempItem);
			}
			if (msg.FixedRewards.Count <= 0) {
				IsFixedRewardEmpty = true;
			}
			else {
				IsFixedRewardEmpty = false;

			}
			NotifyPropertyChanged("LevelID");
		}
		EnterStatisticPanel();
	}

	/// <summary>
	/// Reads data, which LoadData assigned, and the best score of the selected level node.
	/// </summary>
	private void EndStoryLevel() {
		if (!IsSuccess) {
			PlayDefeatAudio();
		}
		LevelNodeInfo nodeInfo = GameStateManager.Instance.SelectedLevelNode;
		StartCoroutine(TaskStarHighLight(data.starLevel, nodeInfo.BestLevelScore, data.score, data.coinCount, data.dogFoodCount));

	}

	/// <summary>
	/// With 0 to 2 stars, TargetDesc shows progress toward the next target. For example, 1 star
	/// with taskValueCount 12 and a second target of 20 puts "12/20" into the description's {0}.
	/// </summary>
	private void LoadData()
	{
		if (gameDataManager != null) {
			data = gameDataManager.statisticData;
			IsStoryMode = (data.levelModel == GameLevelModeType.StoryMode);
			IsSuccess = data.isSuccess;
			// The casts drop the fraction, for example 1.8 becomes 1, which ViewScoreScale and
			// ViewCoinScale then show as 0.
			ScoreScale = (int)gameDataManager.statisticData.scoreScale;
			CoinScale = (int)gameDataManager.statisticData.coinScale;
			// A small starting fill. PlayTargetStarFx raises it to 0.33, 0.66 or 1.
			Progress = 0.03f;
			IsFullStar = data.starLevel == 3 ? true : false;

			GameStateManager gameState = GameStateManager.Instance;
			if (gameState == null) {
				// ScoreScale, CoinScale, Progress and IsFullStar are already set when this early
				// return is taken.
				return;
			}
			string taskDesc = gameState.SelectedLevelNode.NestLevelData.TaskTypeDescription;
			switch (data.starLevel) {
				case 0:
					string firstConditionValue = string.Format("{0}/{1}", data.taskValueCount, firstTaskModel.MaxProgress);
					TargetDesc = string.Format(taskDesc, firstConditionValue);
					break;
				case 1:
					string secondConditionValue = string.Format("{0}/{1}", data.taskValueCount, secondTaskModel.MaxProgress);
					TargetDesc = string.Format(taskDesc, secondConditionValue);
					break;
				case 2:
					string thirdConditionValue = string.Format("{0}/{1}", data.taskValueCount, thirdTaskModel.MaxProgress);
					TargetDesc = string.Format(taskDesc, thirdConditionValue);
					break;
				case 3:
					// All three stars reached: a fixed message replaces the formatted progress.
					TargetDesc = "恭喜你!已完成所有挑战!";
					break;
				default:
					break;
			}
			// On failure the first target is shown, whatever the star count.
			if (!IsSuccess) {
				string conditionValue = string.Format("{0}/{1}", data.taskValueCount, firstTaskModel.MaxProgress);
				TargetDesc = string.Format(taskDesc, conditionValue);
				gameState.ClearLevelFailedCount++;
				// The count is raised before the check, so the ad first shows when it goes from 5
				// to 6.
				if (gameState.ClearLevelFailedCount > 5) {
					AdvertisementViewModel.ViewAd(AdCategory.ClearLevelFailed);
				}
			}
		}
	}

	private void InitRewardList(GameDataType.StatisticData data)
	{
	}

	/// <summary>
	/// Does nothing without a PopManager. Otherwise it turns on the unlocking flag, which
	/// ExitPackagePanel clears, and hides the tutorial mask.
	/// </summary>
	private void PopPackage() {
		if (PopManager.Instance == null) {
			return;
		}

		TutorialGuideManagerZMCYB.Instance.UnlockingSystem = true;
		TutorialGuideManagerZMCYB.Instance.mask.gameObject.SetActive(false);
	}

	private void ExitPackagePanel() {
		TutorialGuideManagerZMCYB.Instance.UnlockingSystem = false;
	}

	private void PlaySettlementScoreAudio()
	{
		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.SettlementScore);
		}
	}

	private void PlayVictoryAudio()
	{
		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Celebrate);
		}
	}

	/// <summary>
	/// Background music is muted before the lose sound plays.
	/// </summary>
	private void PlayDefeatAudio()
	{
		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().loopBgm.mute = true;
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Lose);
		}
	}

	/// <summary>
	/// Inspector timings in seconds, plus the number of frames the counters take to roll up.
	/// </summary>
	public float starhighLightInterval = 0.3f;
	public float starFxPlayInterval = 0.1f;
	public float targetFxTotalInterval = 0.5f;
	public float targetFxInterval = 0.2f;
	public int scorllScoreAndCoinFrameCount = 60;
	/// <summary>
	/// Each star waits starhighLightInterval, so 2 stars take 0.6 s. Then the target effects, on
	/// success only, and the counter roll start together.
	/// </summary>
	IEnumerator TaskStarHighLight(int starNumber, long bestScore, long score, long coin, int dogFoodCount) {
		GameAudioManager audioManager = GameAudioManager.GetInstance();
		// The parameter starNumber shadows the field: the loop counts the parameter down while the
		// StarNumber property counts up from its current value.
		while (starNumber > 0) {
			StarNumber++;
			starNumber--;
			targetNumber ++;
			// Each star marks at most one model done, the first in order whose flag is set and
			// which is not done yet.
			if (firstTaskDone && firstTaskModel.IsDone == false) {
				firstTaskModel.IsDone = true;
			} else if (secondTaskDone && secondTaskModel.IsDone == false) {
				secondTaskModel.IsDone = true;
			} else if (thirdTaskDone && thirdTaskModel.IsDone == false) {
				thirdTaskModel.IsDone = true;
			}
			if (IsSuccess) {
				StartCoroutine(PlayStarFx());
			}
			yield return new WaitForSeconds(starhighLightInterval);
		}
		if (IsSuccess) {
			StartCoroutine(PlayTargetStarFx());
		}
		StartCoroutine(ScoreAndCoinScroll(bestScore, score, coin, dogFoodCount));
	}


	/// <summary>
	/// After 0.1 s it lights the star matching targetNumber. This reads the current count, which
	/// has not changed yet, because the next star waits 0.3 s.
	/// </summary>
	IEnumerator PlayStarFx() {
		yield return new WaitForSeconds(starFxPlayInterval);
		if (targetNumber == 1) {
			MainMenuEffectManager.GetInstance().SetEffectActive("Star1", true);
		} else if (targetNumber == 2) {
			MainMenuEffectManager.GetInstance().SetEffectActive("Star2", true);
		} else if (targetNumber == 3) {
			MainMenuEffectManager.GetInstance().SetEffectActive("Star3", true);
		}
	}

	/// <summary>
	/// With targetNumber 2: after 0.5 s, Progress goes to 0.33 and Target1 lights; after another
	/// 0.2 s, Progress goes to 0.66 and Target2 lights.
	/// </summary>
	IEnumerator PlayTargetStarFx() {
		yield return new WaitForSeconds(targetFxTotalInterval);
		if (targetNumber == 1) {
			Progress = 0.33f;
			MainMenuEffectManager.GetInstance().SetEffectActive("Target1", true);
		} else if (targetNumber == 2) {
			Progress = 0.33f;
			MainMenuEffectManager.GetInstance().SetEffectActive("Target1", true);
			yield return new WaitForSeconds(targetFxInterval);
			Progress = 0.66f;
			MainMenuEffectManager.GetInstance().SetEffectActive("Target2", true);
		} else if (targetNumber == 3) {
			Progress = 0.33f;
			MainMenuEffectManager.GetInstance().SetEffectActive("Target1", true);
			yield return new WaitForSeconds(targetFxInterval);
			Progress = 0.66f;
			MainMenuEffectManager.GetInstance().SetEffectActive("Target2", true);
			yield return new WaitForSeconds(targetFxInterval);
			Progress = 1f;
			MainMenuEffectManager.GetInstance().SetEffectActive("Target3", true);
		}

		// Reached after any branch, including when targetNumber is none of 1 to 3.
		MainMenuEffectManager.GetInstance().SetEffectActive("FullStar", true);
		targetNumber = 0;
	}

	/// <summary>
	/// A frame count of 0 would make the divisions below throw.
	/// </summary>
	IEnumerator ScoreAndCoinScroll(long bestScore, long score, long coin, int dogFoodCount) {
		int duration = scorllScoreAndCoinFrameCount;
		// Integer division: a score of 1000 over 60 frames steps by 16 and reaches 960. A score
		// below 60 steps by 0.
		long scoreStep = score / duration;
		long coinStep = coin / duration;
		while (duration > 0) {
			if (score > 0) {
				Score += scoreStep;
			}

			if (coin > 0) {
				Coin += coinStep;
			}
			if (dogFoodCount > 0) {
				DogFood += dogFoodCount;
			}
			duration--;
			// Yielding 0 resumes on the next frame, so the roll lasts scorllScoreAndCoinFrameCount
			// frames.
			yield return 0;

		}

		// The final assignments set the exact totals whatever the per-frame steps added.
		Score = score;
		Coin = coin;
		DogFood = dogFoodCount;
		if (IsSuccess) {
			PlaySettlementScoreAudio();
		}

		// The final score must be strictly greater than the stored best.
		IsBestScore = Score > bestScore;
		ShowScaleItems = true;
	}



	/// <summary>
	/// When offline there is nothing to wait for, so the panel is shown at once.
	/// </summary>
	void OpenNetworkMessageBox() {
		if (LocalServerService.Instance.Mode == LocalServerService.NetworkMode.Offline) {
			NextPanel();
			return;
		}
		MessageBoxManager.Instance.Open("NetworkMessageBox", new MessageBoxManager.MessageBoxArgs());
		// After networkTimeout seconds the box is closed and the panel shown. Clearing timeoutTask
		// lets a later call schedule a new timeout.
		StartTimeout(() => {
			MessageBoxManager.Instance.Close("NetworkMessageBox", true);
			NextPanel();
			timeoutTask = null;
		});
	}

	/// <summary>
	/// Also cancels the timeout, so a reply that arrives in time stops the timeout action from
	/// running as well.
	/// </summary>
	private void CloseNetworkMessageBox() {
		if (MessageBoxManager.Instance != null) {
			MessageBoxManager.Instance.Close("NetworkMessageBox", true);
		}
		StopTimeout();
	}

	/// <summary>
	/// A second call while one is pending is ignored, keeping the first deadline.
	/// </summary>
	private void StartTimeout(Action action) {
		if (timeoutTask != null) {
			return;
		}
		timeoutTask = TimeService.Instance.CreateScheduledAction(action, TimeSpan.FromSeconds(networkTimeout));
		TimeService.Instance.StartTask(timeoutTask);
	}

	private void StopTimeout() {
		if (timeoutTask != null) {
			TimeService.Instance.StopTask(timeoutTask);
			timeoutTask = null;
		}
	}

	private void PlayConfirmAudio()
	{
		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
		}
	}
}
