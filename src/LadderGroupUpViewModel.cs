/*
 * Shows a popup when the player's ladder group changes and lets the player claim the reward for
 * it. Start registers the binding source, subscribes to two ClientService reply events, waits one
 * frame and then asks the server for the group-up state. The state reply stores the last and
 * current groups, loads their data and the reward list, raises change for all properties and opens
 * "LadderUpMessageBox". The claim command sends a request. Its reply hands the rewards to the
 * collect-reward view model on success and closes the box either way. OnDestroy undoes the
 * registration and the subscriptions.
 */
using System;
using System.Collections;

using UnityEngine;

using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.Diagnostics;

public class LadderGroupUpViewModel : BindableMonoBehaviour {
    private const string BindingName = "LadderGroupUpViewModel";

    private PlayerCharacter player = null;

    private LadderTournamentGroup lastLadderGroup;

    private LadderTournamentGroup currentLadderGroup;

    #region 绑定字段
    private ObservableList<RewardItemModel> rewardItemList;

    private LadderGroupData lastLadderData;

    private LadderGroupData currentLadderData;
    #endregion

    #region 绑定属性
    public ObservableList<RewardItemModel> RewardItemList
    {
        get
        {
            return this.rewardItemList;
        }
        set
        {
            this.SetProperty(ref this.rewardItemList, value, "RewardItemList");
        }
    }
    
    /// <summary>
    /// The four ladder properties are computed without a backing SetProperty. Bindings see new
    /// values only through the NotifyAllPropertiesChanged call in the state reply, and before data
    /// loads the properties return an empty string.
    /// </summary>
    public string LastLadderIcon
    {
        get
        {
            if (this.lastLadderData == null) { return String.Empty; }
            return this.lastLadderData.IconName;
        }
    }

    public string LastLadderName
    {
        get
        {
            if (this.lastLadderData == null) { return String.Empty; }
            return this.lastLadderData.Name;
        }
    }

    public string CurrentLadderIcon
    {
        get
        {
            if (this.currentLadderData == null) { return String.Empty; }
            return this.currentLadderData.IconName;
        }
    }

    public string CurrentLadderName
    {
        get
        {
            if (this.currentLadderData == null) { return String.Empty; }
            return this.currentLadderData.Name;
        }
    }
    #endregion

    #region 绑定命令

    public ICommand GetLadderMissionRewardCommand { get; private set; }

    #endregion

    #region Unity周期
    IEnumerator Start()
    {
        this.player = PlayerCharacter.Instance;
        this.lastLadderGroup = player.LastLadderGroup;

        this.rewardItemList = new ObservableList<RewardItemModel>();

        #region BindCommands
        this.GetLadderMissionRewardCommand = new RelayCommand(this.GetLadderMissionRewardAction);
        #endregion

        var bm = BindingManager.Instance;
        if (bm != null)
        {
            bm.AddSource(this, LadderGroupUpViewModel.BindingName);
        }

        ClientService.Instance.ReplyGetLadderGroupUpStateEvent += Instance_ReplyGetLadderGroupUpStateEvent;
        ClientService.Instance.ReplyClaimLadderGroupUpRewardEvent += Instance_ReplyClaimLadderGroupUpRewardEvent;

        // Handlers are attached before the request goes out, so the reply has a listener; the
        // request itself waits for the next frame.
        yield return null;
        this.GetLadderGroupUpState();
    }

    void OnDestroy()
    {
        var bm = BindingManager.Instance;
        if (bm != null)
        {
            bm.RemoveSource(this);
        }

        if (ClientService.Instance != null)
        {
            ClientService.Instance.ReplyGetLadderGroupUpStateEvent -= Instance_ReplyGetLadderGroupUpStateEvent;
            ClientService.Instance.ReplyClaimLadderGroupUpRewardEvent -= Instance_ReplyClaimLadderGroupUpRewardEvent;
        }

        this.player = null;
    }
    #endregion

    private void GetLadderGroupUpState()
    {
        ClientService.Instance.ServerService.GetLadderGroupUpState();
    }

    private void Instance_ReplyGetLadderGroupUpStateEvent(LadderTournamentGroup last, LadderTournamentGroup current)
    {
        // Until the endless mode unlock is reached, the reply is dropped: no fields change and no
        // popup opens.
        if (!TutorialGuideManagerZMCYB.Instance.CheckIsUnlocked(ConditionTutorialStage.UnlockEndlessMode))
        {
            return;
        }

        // Equal groups mean no change, so nothing is shown.
        if(last == current) { return; }

        this.lastLadderGroup = last;
        this.currentLadderGroup = current;

        LoadData();
        NotifyAllPropertiesChanged();
        MessageBoxManager.Instance.PendingOpen("LadderUpMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    private void Instance_ReplyClaimLadderGroupUpRewardEvent(LadderGroupUpResult result, RewardReplyMessage msg)
    {
        if (result == LadderGroupUpResult.Success)
        {
            InstanceManager.Instance.collectReward.CollectRewardItems(msg.Rewards);
        }

        // The box closes whatever the result; rewards are collected only on Success.
        MessageBoxManager.Instance.ClosePending("LadderUpMessageBox", true);
    }

    private void GetLadderMissionRewardAction()
    {
        ClientService.Instance.ServerService.ClaimLadderGroupUpReward();
    }

    // Load Data
    private void LoadData()
    {
        GameDataSet Gds = GameDataSet.Instance;
        this.lastLadderData = Gds.GetLadderGroupData(this.lastLadderGroup);
        this.currentLadderData = Gds.GetLadderGroupData(this.currentLadderGroup);

        // Rewards come from the mission of the last group, not the current one.
        LadderMissionData LMD = Gds.GetLadderMissionData(this.lastLadderData.MissionID);

        RewardItemModel RIM = null;
        // Clearing first keeps repeated replies from piling up: two replies for a mission with
        // three rewards leave three items, not six.
        this.rewardItemList.Clear();

        foreach (Reward R in LMD.Rewards)
        {
            RIM = new RewardItemModel();
            RIM.SetRewardItemInfo(R.ItemType, R.ItemID, R.Amount, false);
            this.rewardItemList.Add(RIM);
        }
    }
}
