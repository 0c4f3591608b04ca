/*
 * Binds the mission panel. Start takes the four activity reward models (keys 1 to 4) and the daily
 * missions from GameStateManager, adds red points for finished but unclaimed items, and registers
 * the rewards and itself as bind sources. Changes to the player's activity value re-announce the
 * score and progress, and claim replies from the server re-sort the daily mission collection view.
 * OnDestroy removes each subscription and bind source that Start added.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;

public class MissionViewModel : BindableMonoBehaviour {

    private const string bindName = "MissionViewModel";
    /// <summary>
    /// True only while the MissionPanel state is entered.
    /// </summary>
    private bool canPlayTabAudio = false;

    private ActivityMissionItemModel activityReward1;
    private ActivityMissionItemModel activityReward2;
    private ActivityMissionItemModel activityReward3;
    /// <summary>
    /// Its TargetValue is the full scale for ActivityProgress.
    /// </summary>
    private ActivityMissionItemModel activityReward4;

    private ObservableList<DailyMissionsItemModel> dailyMissionsItemList;

    /// <summary>
    /// View handed over by the binding; SetDailyMissionCollectionView installs its sort.
    /// </summary>
    private ICollectionView dailyCollectionView;

    public MissionViewModel () {
	
    }

    /// <summary>
    /// Write-only, so the bound list view can pass in its collection view.
    /// </summary>
    public ICollectionView DailyCollectionView {
        set { SetDailyMissionCollectionView(value); }
    }

    public ObservableList<DailyMissionsItemModel> DailyMissionsItemList {
        get { return dailyMissionsItemList; }
        set { SetProperty(ref dailyMissionsItemList, value, "DailyMissionsItemList"); }
    }

    /// <summary>
    /// Score as a fraction of the fourth reward's target; for example, 45 of 100 gives 0.45. A zero
    /// score returns 0.001 instead of 0.
    /// </summary>
    public float ActivityProgress {
        get {
            if (TaskScore == 0) return 0.001f;
            return TaskScore * 1.0f / activityReward4.TargetValue;
        }
    }

    public int TaskScore {
        get { return PlayerCharacter.Instance.PlayerMsg.ActivityValue; }
    }

    public ICommand BackCommand { get; private set; }
    public ICommand GetAllAwardCommand { get; private set; }

	private void Start () {
        var m = GameStateManager.Instance;
        // The dictionary indexer throws if any key from 1 to 4 is missing.
        activityReward1 = m.ActivityMissionItemModelDic[1];
        activityReward2 = m.ActivityMissionItemModelDic[2];
        activityReward3 = m.ActivityMissionItemModelDic[3];
        activityReward4 = m.ActivityMissionItemModelDic[4];

        // The list must exist before LoadData fills it.
        dailyMissionsItemList = new ObservableList<DailyMissionsItemModel>();

        RegisterCommand();
        LoadData();

        BindUtility.AddSource(activityReward1, "ActivityReward1");
        BindUtility.AddSource(activityReward2, "ActivityReward2");
        BindUtility.AddSource(activityReward3, "ActivityReward3");
        BindUtility.AddSource(activityReward4, "ActivityReward4");
        BindUtility.AddSource(this, bindName);

        // Entering and leaving the panel toggle the tab audio flag, and entering also re-sorts the
        // list.
        ScreenStates.RegisterStateEvent("MissionPanel", EnterPanel, ExitPanel);
        PlayerCharacter.Instance.PlayerMsg.PropertyChanged += OnPlayerMsgPropertyChanged;

        var client = ClientService.Instance;
        client.ReplyClaimAllDailyMissionEvent += OnReplyClaimAllDailyMissionEvent;
        client.ReplyClaimDailyMissionEvent += OnReplyClaimDailyMissionEvent;
	}

    private void OnDestroy() {

        // Guards against singletons that are already gone during teardown.
        if (PlayerCharacter.Instance != null) {
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= OnPlayerMsgPropertyChanged;
        }
        if (ClientService.Instance != null) {
            ClientService.Instance.ReplyClaimAllDailyMissionEvent -= OnReplyClaimAllDailyMissionEvent;
            ClientService.Instance.ReplyClaimDailyMissionEvent -= OnReplyClaimDailyMissionEvent;
        }

        ScreenStates.UnregisterStateEvent("MissionPanel", EnterPanel, ExitPanel);

        BindUtility.RemoveSource(activityReward1);
        BindUtility.RemoveSource(activityReward2);
        BindUtility.RemoveSource(activityReward3);
        BindUtility.RemoveSource(activityReward4);
        BindUtility.RemoveSource(this);
    }

    private void RegisterCommand() {
        BackCommand = new RelayCommand(BackPanel);
        GetAllAwardCommand = new RelayCommand(GetAllDoneTaskAward);

        // 注销 Tab 切换处理
        ScreenStates.UnregisterStateEvent("MissionPanel", EnterPanel, ExitPanel);
    }

    private void LoadData() {
        var m = GameStateManager.Instance;

        // 日常任务
        dailyMissionsItemList.AddRange(m.DailyMissionsItemModelList);
        foreach (var missionItem in dailyMissionsItemList) {
            if (missionItem.IsDone && !missionItem.IsGetAward) {
                RedPointUtility.AddItem(BaseNodeType.DailyMissionItem, missionItem);
            }
        }

        // 活跃度奖励
        foreach (ActivityMissionItemModel activityItem in m.ActivityMissionItemModelDic.Values) {
            // Every activity reward in the Completed state also gets a red point.
            if (activityItem.NestMissionMessage.State == MissionState.Completed) {
                RedPointUtility.AddItem(BaseNodeType.ActivityScoreItem, activityItem);
            }
        }
    }

    private void EnterPanel() {
        // Sorts with the models' own ordering each time the panel is entered.
        dailyMissionsItemList.Sort();
        canPlayTabAudio = true;
    }

    private void ExitPanel() {
        canPlayTabAudio = false;
    }

    private void BackPanel() {
        PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    private void OnPlayerMsgPropertyChanged(object obj, string propertyName) {
        // TaskScore and ActivityProgress are computed, so both are announced by name when
        // ActivityValue changes.
        if (propertyName == "ActivityValue") {
            NotifyPropertyChanged("TaskScore");
            NotifyPropertyChanged("ActivityProgress");
        }
    }

    private void OnReplyClaimAllDailyMissionEvent(MissionResult result, RewardReplyMessage msg) {
        // On failure, shows the result's hint text as a toast if the instance manager exists. On
        // success, shows the returned rewards with no follow-up callback and re-sorts the view.
        if (result != MissionResult.Success) {
            var manager = InstanceManager.Instance;
            if (manager) {
                manager.toast.ShowGeneralText(GameDataSet.Instance.GetMissionResultHintText(result));
            }
            return;
        }

        if (InstanceManager.Instance == null) return;

        InstanceManager.Instance.collectReward.CollectRewardItems(msg.Rewards, null);

        RefreshDailyMissionView();
    }

    private void OnReplyClaimDailyMissionEvent(MissionResult result) {
        // Single claims only refresh the view; failed replies are ignored.
        if (result != MissionResult.Success) {
            return;
        }
        RefreshDailyMissionView();
    }

#region CommandAction
    private void GetAllDoneTaskAward() {
        PlayConfirmAudio();
        ClientService.Instance.ServerService.ClaimAllDailyMission();
    }
#endregion

#region CollectionView
    private void SetDailyMissionCollectionView(ICollectionView value) {
        // Clears the sort on the previous view before taking the new one. A null value just clears
        // it.
        if (dailyCollectionView != null) {
            dailyCollectionView.Sort = null;
        }
        dailyCollectionView = value;
        if (dailyCollectionView != null) {
            dailyCollectionView.Sort = SortDailyMissionItem;
        }
    }

    private int SortDailyMissionItem(object lhs, object rhs) {
        var lmodel = lhs as DailyMissionsItemModel;
        var rmodel = rhs as DailyMissionsItemModel;
        // Casts both items and uses DailyMissionsItemModel.CompareTo.
        var order = lmodel.CompareTo(rmodel);
        return order;
    }

    private void RefreshDailyMissionView() {
        // Does nothing until a view has been set.
        if (dailyCollectionView != null) {
            dailyCollectionView.Refresh();
        }
    }
#endregion

#region
    private void PlayConfirmAudio() {
        if (GameAudioManager.GetInstance()) {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayExitAudio() {
        if (GameAudioManager.GetInstance()) {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
#endregion
}
