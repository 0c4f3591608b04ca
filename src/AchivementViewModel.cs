/*
 * Drives the achievement screen: Start fills the mission list and the four activity-score tiers
 * from GameStateManager, wires the commands, and registers itself and the tiers as binding
 * sources; OnDestroy undoes each subscription and registration. Entering the panel re-sorts the
 * missions and shows the rewards of tier 1, and a tier's ShowRewardCommand refills TaskDesc,
 * IsClaimedReward and RewardList for that tier. GetAllRewardCommand sends a claim-all request,
 * whose reply shows a toast or collects rewards and refreshes the bound collection view. Changes
 * to the player's AchievementValue are re-raised as TaskValue and ActivityProgress notifications.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Gravity.DataBinding;
using Gravity;
using Gravity.DravoRo;

/// <summary>
/// 成就页面ViewModel
/// </summary>
public class AchivementViewModel : BindableMonoBehaviour
{
	/// <summary>
	/// Name under which Start registers this view model as a binding source.
	/// </summary>
	const string bindName = "AchivementViewModel";

	/// <summary>
	/// 活跃度奖励
	/// </summary>
	AchievementActivityMissionItemModel achievementReward1;
	/// <summary>
	/// Tiers 1 to 4 are set in LoadData from keys 1 to 4 of AchievementActivityMissionItemDic; tier
	/// 4's TargetValue is the denominator of ActivityProgress.
	/// </summary>
	AchievementActivityMissionItemModel achievementReward2;
	AchievementActivityMissionItemModel achievementReward3;
	AchievementActivityMissionItemModel achievementReward4;

	ObservableList<AchievementMissionItemModel> achievementList;

	string taskDesc;

	bool isCliamedReward;

	ObservableList<RewardItemModel> rewardList;

	/// <summary>
	/// Set only through the write-only AchievementCollectionView property; it is the view whose
	/// Sort and Refresh this class drives.
	/// </summary>
	ICollectionView achievementCollectionView;

	/// <summary>
	///  是否已领取奖励
	/// </summary>
	public bool IsClaimedReward
	{
		get { return isCliamedReward;}
		set {SetProperty(ref isCliamedReward , value ,"IsClaimedReward");}
	}

	/// <summary>
	///  任务描述
	/// </summary>
	public string TaskDesc {
		get { return taskDesc;}
		set {SetProperty(ref taskDesc , value ,"TaskDesc");}
	}

	/// <summary>
	///  奖励列表
	/// </summary>
	public ObservableList<RewardItemModel> RewardList {
		get { return rewardList;}
		set {SetProperty(ref rewardList , value ,"RewardList");}
	}

	public ObservableList<AchievementMissionItemModel> AchievementList {
		get { return achievementList;}
		set {SetProperty(ref achievementList , value ,"AchievementList");}
	}
	
	/// <summary>
	/// 成就值
	/// </summary>
	public int TaskValue {
		get {
			return PlayerCharacter.Instance.PlayerMsg.AchievementValue;
		}
	}

	/// <summary>
	/// 成就进度
	/// </summary>
	public float ActivityProgress {
		get {
			// With no achievement value yet, a small non-zero value is returned instead of 0.
			if (TaskValue == 0) {
				return 0.001f;
			}
			// Progress is measured against the last tier, e.g. TaskValue 50 with a tier-4
			// TargetValue of 200 gives 0.25; values past the target give more than 1.
			return (float)TaskValue/(float)achievementReward4.TargetValue;
		}
	}

	/// <summary>
	/// 返回上一层命令
	/// </summary>
	public ICommand BackCommand {
		get;
		private set;
	}

	/// <summary>
	/// 领取奖励命令
	/// </summary>
	public ICommand GetAllRewardCommand {
		get;
		private set;
	}

	/// <summary>
	/// Write-only: assigning a view moves the custom sort from the previous view onto the new one.
	/// </summary>
	public ICollectionView AchievementCollectionView {
		set {
			SetAchievementCollectionView(value);
		}
	}

	void Start()
	{
		// 初始化目标列表
		achievementList = new ObservableList<AchievementMissionItemModel>();

		// 初始化奖励列表
		rewardList = new ObservableList<RewardItemModel>();

		// Both lists are assigned to fields directly, without change notification, because the
		// view model is not yet a binding source at this point.
		RegisterCommand();
		LoadData();

		// Must follow LoadData, which assigns the four tier fields; before that they are null and
		// BindUtility.AddSource would skip them.
		BindUtility.AddSource(achievementReward1, "AchievementReward1");
		BindUtility.AddSource(achievementReward2, "AchievementReward2");
		BindUtility.AddSource(achievementReward3, "AchievementReward3");
		BindUtility.AddSource(achievementReward4, "AchievementReward4");
		BindUtility.AddSource(this, bindName);

		// EnterPanel runs on AchievementPanel state changes and relies on the commands LoadData
		// attached to the tiers.
		ScreenStates.RegisterStateEvent("AchievementPanel", EnterPanel, ExitPanel);

		// 计划动态事件
		ClientService clientService = ClientService.Instance;
		if (clientService != null) {
			clientService.ReplyClaimArrestMissionEvent += OnReplyClaimArrestMissionEvent;
			clientService.ReplyClaimAllAchievementMissionEvent += OnReplyClaimAllAchievementMissionEvent;
		}

		// 人物成就值改变
		if (PlayerCharacter.Instance.PlayerMsg != null) {
			PlayerCharacter.Instance.PlayerMsg.PropertyChanged += PlayerMsg_PropertyChanged;
		}
	}

	/// <summary>
	/// Reverses every registration made in Start, so a destroyed instance gets no more replies or
	/// property changes and its binding names are freed.
	/// </summary>
	void OnDestroy()
	{
		ClientService clientService = ClientService.Instance;
		if (clientService != null) {
			clientService.ReplyClaimArrestMissionEvent -= OnReplyClaimArrestMissionEvent;
			clientService.ReplyClaimAllAchievementMissionEvent -= OnReplyClaimAllAchievementMissionEvent;
		}

		if (PlayerCharacter.Instance.PlayerMsg != null) {
			PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= PlayerMsg_PropertyChanged;
		}

		ScreenStates.UnregisterStateEvent("AchievementPanel", EnterPanel, ExitPanel);
		BindUtility.RemoveSource(achievementReward1);
		BindUtility.RemoveSource(achievementReward2);
		BindUtility.RemoveSource(achievementReward3);
		BindUtility.RemoveSource(achievementReward4);
		BindUtility.RemoveSource(this);
	}

	void RegisterCommand() {
		BackCommand = new RelayCommand(BackPanel);
		GetAllRewardCommand = new RelayCommand(GetAllAchievementReward);
	}

	void LoadData() {

		GameStateManager gsm = GameStateManager.Instance;
		// Adds every achievement mission from the shared dictionary, then sorts them.
		achievementList.AddRange(gsm.AchievementMissionItemDic.Values);
		achievementList.Sort();
		foreach (AchievementMissionItemModel itemModel in achievementList) {
			// A red point is added for each mission that is done but whose award has not been
			// taken.
			if (itemModel.IsDone && !itemModel.IsGetAward) {
				RedPointUtility.AddItem(BaseNodeType.AchievementMissionItem, itemModel);
			}
		}

		foreach (AchievementActivityMissionItemModel item in gsm.AchievementActivityMissionItemDic.Values) {
            // Completed activity tiers get a red point under their own node type.
            if (item.NestMissionMessage.State == MissionState.Completed) {
                RedPointUtility.AddItem(BaseNodeType.AchievementScoreItem, item);
            }
			// Copied into a local so each tier's command keeps its own item rather than the loop
			// variable.
			var currentItem = item;
			item.ShowRewardCommand = new RelayCommand(() => { UpdateRewardView(currentItem); });
		}

		// Keys 1 to 4 are read directly, so the dictionary must hold all four tiers.
		achievementReward1 = gsm.AchievementActivityMissionItemDic[1];
		achievementReward2 = gsm.AchievementActivityMissionItemDic[2];
		achievementReward3 = gsm.AchievementActivityMissionItemDic[3];
		achievementReward4 = gsm.AchievementActivityMissionItemDic[4];
	}

	/// <summary>
	/// 进入成就页面
	/// </summary>
	void EnterPanel()
	{
		// 进入成就页面刷新数据
		achievementList.Sort();

        // 选中奖励的时候进行状态判定
        GameStateManager gsm = GameStateManager.Instance;
        if (gsm.AchievementActivityMissionItemDic == null) {
            return;
        }
		// Tier 1 is shown on every entry, through the command attached in LoadData.
		var itemModel = gsm.AchievementActivityMissionItemDic[1];
		itemModel.ShowRewardCommand.Execute();
	}

	void ExitPanel()
	{
	}
	
	/// <summary>
	/// 跳转目标详情面板
	/// </summary>
	void UpdateRewardView(AchievementActivityMissionItemModel itemModel)
	{
		// 显示阶段目标
		var rewardTargetString = GameDataSet.GetHintText("AchievementTargetTitle");
		// The hint text is a format string whose first placeholder receives the tier's target
		// value.
		TaskDesc = string.Format(rewardTargetString, itemModel.TargetValue.ToString());
	
		if (rewardList != null) {
			rewardList.Clear();
		}

		// A claimed tier shows the claimed state and leaves the cleared reward list empty.
		if (itemModel.CurrentMissionState == MissionState.Claimed) {
			IsClaimedReward = true;
			return;
		}

		IsClaimedReward = false;

		var rewardsReplyMessageList = itemModel.NestActivityMissionData.Rewards;

		RewardItemModel rewardItem = null;
		
		// One RewardItemModel per reward message, built from its item type, ID and amount.
		foreach (var rewardItemMessage in rewardsReplyMessageList) {
			rewardItem = new RewardItemModel();
			rewardItem.SetRewardItemInfo(rewardItemMessage.ItemType, rewardItemMessage.ItemID, rewardItemMessage.Amount, false);
			rewardList.Add(rewardItem);
		}
	}

	// 领取成就阶段奖励
	void GetAllAchievementReward()
	{

		// Only sends the request; rewards and the refresh come in
		// OnReplyClaimAllAchievementMissionEvent.
		ClientService.Instance.ServerService.ClaimAllAchievementMission();
	}

	void BackPanel()
	{
		PlayExitAudio();
		ScreenManagerEx.Instance.PopState();
	}

	private void OnReplyClaimAllAchievementMissionEvent(MissionResult result, RewardReplyMessage reply) {
		// On failure the result code is turned into hint text and shown as a toast, if an
		// InstanceManager exists.
		if (result != MissionResult.Success) {
			InstanceManager instanceManager = InstanceManager.Instance;
			if (instanceManager) {
				instanceManager.toast.ShowGeneralText(GameDataSet.Instance.GetMissionResultHintText(result));
			}
			return;
		}

		// Without an InstanceManager the handler returns before collecting rewards or refreshing
		// the view.
		if (InstanceManager.Instance == null) {
			return;
		}
		InstanceManager.Instance.collectReward.CollectRewardItems(reply.Rewards, null);
		RefreshAchievementMissionView();
    }

    private void OnReplyClaimArrestMissionEvent(MissionResult result) {
        // Failed replies change nothing; a success only refreshes the bound view.
        if (result != MissionResult.Success) {
            return;
        }
        RefreshAchievementMissionView();
    }

	private void PlayerMsg_PropertyChanged(object obj, string propertyName) {
		if (propertyName == "AchievementValue") {
			// TaskValue and ActivityProgress are computed from PlayerMsg with no field of their
			// own, so their change is raised here when the source value changes.
			NotifyPropertyChanged("TaskValue");
			NotifyPropertyChanged("ActivityProgress");
		}
    }

	//----------------------------------
	//|
	//|	Collection view functions
	//|

	void SetAchievementCollectionView(ICollectionView value) {
		// The comparer is removed from the old view so it no longer sorts through this class.
		if(achievementCollectionView!=null) {
			achievementCollectionView.Sort = null;
		}
		achievementCollectionView = value;
		if(achievementCollectionView!=null) {
			achievementCollectionView.Sort = SortAchievementMissionItem;
		}
	}

	int SortAchievementMissionItem(object lhs, object rhs) {
		// Both items are cast with as, and the order comes from
		// AchievementMissionItemModel.CompareTo.
		var lhsTaskData = lhs as AchievementMissionItemModel;
		var rhsTaskData = rhs as AchievementMissionItemModel;

		int result = lhsTaskData.CompareTo(rhsTaskData);
		return result;
	}

	void RefreshAchievementMissionView() {
		// Does nothing until a view has been assigned.
		if(achievementCollectionView!=null) {
			 achievementCollectionView.Refresh();
		}
	}

	//----------------------------------
	//|
	//| 切换出成就页面音效

	void PlayExitAudio() {
		if (GameAudioManager.GetInstance ()) {
			GameAudioManager.GetInstance ().PlaySingleAudio (AudioName.Exit_Click);
		}
	}
}
