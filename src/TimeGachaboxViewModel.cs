/*
 * Runs a timed gift-box screen. Start builds a model for each recognized slot from the game state,
 * publishes those models and this object to the binding system, and subscribes to server replies,
 * screen enter/exit and the three box animation controllers. A one-second timer in Update advances
 * the free and normal slot countdowns, and server countdown replies resync them. A successful
 * claim reply stores the reply, switches to the opening camera and box model, records how many of
 * each rewarded item the player held before the rewards, and opens a message box. Each click then
 * animates the box through the controller matching its type, and the handlers on the controllers'
 * events reveal the next entry and re-enable clicking, until no entries remain and the idle view
 * is restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gravity.DravoRo;
using DevTools;
using Gravity.DataBinding;

public class TimeGachaboxViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// Key under which Start registers this view model as a binding source.
    /// </summary>
    const string BindName = "TimeGachaboxViewModel";

    /// <summary>
    /// Animates free boxes.
    /// </summary>
    public TimeGachaboxController normalController;

    /// <summary>
    /// Animates collect boxes and purchase A boxes.
    /// </summary>
    public TimeGachaboxController middleController;

    /// <summary>
    /// Animates purchase B boxes.
    /// </summary>
    public TimeGachaboxController advancecontroller;

    /// <summary>
    /// Seconds after an opening starts during which further clicks are ignored, enforced through
    /// canAudioPlayEnd in DelayResetAnimator.
    /// </summary>
    public float delayResetTime = 2.0f;

    /// <summary>
    /// 是否显示奖励
    /// </summary>
    bool showRewardEnd = false;

    /// <summary>
    /// 启动打开礼物盒动画
    /// </summary>
    bool startOpenGachabox = false;

    /// <summary>
    /// 显示剩余数量
    /// </summary>
    bool showAmount = false;

    /// <summary>
    /// 数量
    /// </summary>
    int itemAmount = 0;

    /// <summary>
    /// False while DelayResetAnimator waits. ClickContinueOpenGachabox then clears
    /// StartOpenGachabox and returns without opening anything.
    /// </summary>
    bool canAudioPlayEnd = true;

    // 服务器代理
    ClientService client;

    /// <summary>
    /// Update resets this timer each time it ends, so UpdateCountDown runs about once per second.
    /// </summary>
    Timer stepTimer;

    /// <summary>
    /// Fired once for every revealed reward entry. The setter raises a binding notification when
    /// replaced.
    /// </summary>
    AnimatorTrigger openGachaboxEvent = new AnimatorTrigger();
    public AnimatorTrigger OpenGachaboxEvent
    {
        get { return openGachaboxEvent; }
        set { SetProperty(ref openGachaboxEvent, value); }
    }

    /// <summary>
    /// Maps item ID to the count shown as owned before the current entry. OpenTimeGachabox fills it
    /// as GetItemCount minus every amount of that item in the reply, and each reveal adds the entry
    /// back. Example: GetItemCount returns 10 and the reply holds item X twice with 3 each, so the
    /// stored value is 10-3-3=4; the first reveal shows 4 and raises it to 7, and the second shows
    /// 7.
    /// </summary>
    Dictionary<string, int> gachaboxItemsCount;

    /// <summary>
    /// Single model bound as "TimeGachaboxReward", overwritten for every revealed entry.
    /// </summary>
    RewardItemModel gachaboxRewardItem;

    /// <summary>
    /// Reply of the box being opened. Each reveal removes one entry from its EntryList, and it is
    /// set back to null once the list is empty and the box closes.
    /// </summary>
    TimeGachaboxReplyMessage replyMsg;

    /// <summary>
    /// Read by ClickOpenCommand's can-execute. It is true once the opening view is shown and after
    /// each animation completes, and false while an opening plays.
    /// </summary>
    bool enableClickOpen = false;

    public bool ShowRewardEnd
    {
        get { return showRewardEnd; }
        set { SetProperty(ref showRewardEnd, value); }
    }

    public bool StartOpenGachabox
    {
        get { return startOpenGachabox; }
        set { SetProperty(ref startOpenGachabox, value); }
    }

    public bool ShowAmount
    {
        get { return showAmount; }
        set { SetProperty(ref showAmount, value); }
    }

    public int ItemAmount
    {
        get { return itemAmount; }
        set { SetProperty(ref itemAmount, value); }
    }

    /// <summary>
    /// Created in Start, so it is null before Start runs.
    /// </summary>
    public ICommand ClickOpenCommand { get; private set; }

    #region Timer Info
    /// <summary>
    /// These fields are assigned by LoadData. Only the free and normal A to D slots take part in
    /// countdown ticks, while the purchase slots are driven by pay and ad replies.
    /// </summary>
    TimeGachaboxModel freeGachabox;

    TimeGachaboxModel purchaseAGachabox;

    TimeGachaboxModel purchaseBGachabox;

    TimeGachaboxModel normalAGachabox;

    TimeGachaboxModel normalBGachabox;

    TimeGachaboxModel normalCGachabox;

    TimeGachaboxModel normalDGachabox;
    #endregion

    // Use this for initialization
    void Start()
    {
        client = ClientService.Instance;

        gachaboxItemsCount = new Dictionary<string, int>();

        // Must run before the AddSource calls below, because the slot models are null until
        // LoadData assigns them.
        LoadData();

        gachaboxRewardItem = new RewardItemModel();

        // The lambda reads enableClickOpen each time the command is queried, so later changes to
        // the field take effect without rebuilding the command.
        ClickOpenCommand = new RelayCommand(ClickContinueOpenGachabox, () => enableClickOpen);

        stepTimer = new Timer(1f, false);

        BindUtility.AddSource(gachaboxRewardItem, "TimeGachaboxReward");
        BindUtility.AddSource(freeGachabox, "FreeSlot");
        BindUtility.AddSource(purchaseAGachabox, "PurchaseASlot");
        BindUtility.AddSource(purchaseBGachabox, "PurchaseBSlot");
        BindUtility.AddSource(normalAGachabox, "NormalASlot");
        BindUtility.AddSource(normalBGachabox, "NormalBSlot");
        BindUtility.AddSource(normalCGachabox, "NormalCSlot");
        BindUtility.AddSource(normalDGachabox, "NormalDSlot");

        BindUtility.AddSource(this, BindName);

        // 订阅事件
        ScreenStates.RegisterStateEvent("TimerDropsPanel", EnterPanel, ExitPanel);
        // Each subscription made here is removed in OnDestroy.
        client.ReplyStartTimeGachaboxCountdownEvent += OnReplyStartTimeGachaboxCountdownEvent;
        client.ReplyClaimTimeGachaboxEvent += OnReplyClaimTimeGachaboxEvent;
        client.ReplyGetFreeSlotGachaboxCountDownEvent += OnReplyGetFreeSlotGachaboxCountDownEvent;
        client.ReplyGetNormalSlotGachaboxCountDownEvent += OnReplyGetNormalSlotGachaboxCountDownEvent;
        client.ReplyPayTimeGachaboxEvent += OnReplyPayTimeGachaboxEvent;
        client.ReplyViewAdEvent += OnReplyViewAdEvent;
        // All three controllers share the same two handlers, so whichever controller animates
        // reports back the same way.
        normalController.ShowRewardItem += ShowTimeGachaboxReward;
        normalController.OpenGachaboxComplete += OnOpenGachaboxComplete;
        middleController.ShowRewardItem += ShowTimeGachaboxReward;
        middleController.OpenGachaboxComplete += OnOpenGachaboxComplete;
        advancecontroller.ShowRewardItem += ShowTimeGachaboxReward;
        advancecontroller.OpenGachaboxComplete += OnOpenGachaboxComplete;
    }

    /// <summary>
    /// Undoes the subscriptions and binding registrations made in Start. Controllers are
    /// null-checked before their events are detached.
    /// </summary>
    private void OnDestroy()
    {
        if (normalController != null)
        {
            normalController.ShowRewardItem -= ShowTimeGachaboxReward;
            normalController.OpenGachaboxComplete -= OnOpenGachaboxComplete;
        }

        if (middleController != null)
        {
            middleController.ShowRewardItem -= ShowTimeGachaboxReward;
            middleController.OpenGachaboxComplete -= OnOpenGachaboxComplete;
        }

        if (advancecontroller != null)
        {
            advancecontroller.ShowRewardItem -= ShowTimeGachaboxReward;
            advancecontroller.OpenGachaboxComplete -= OnOpenGachaboxComplete;
        }

        client.ReplyClaimTimeGachaboxEvent -= OnReplyClaimTimeGachaboxEvent;
        client.ReplyGetFreeSlotGachaboxCountDownEvent -= OnReplyGetFreeSlotGachaboxCountDownEvent;
        client.ReplyGetNormalSlotGachaboxCountDownEvent -= OnReplyGetNormalSlotGachaboxCountDownEvent;
        client.ReplyPayTimeGachaboxEvent -= OnReplyPayTimeGachaboxEvent;
        client.ReplyStartTimeGachaboxCountdownEvent -= OnReplyStartTimeGachaboxCountdownEvent;
        client.ReplyViewAdEvent -= OnReplyViewAdEvent;

        ScreenStates.UnregisterStateEvent("TimerDropsPanel", EnterPanel, ExitPanel);

        BindUtility.RemoveSource(this);
        BindUtility.RemoveSource(gachaboxRewardItem);
        BindUtility.RemoveSource(freeGachabox);
        BindUtility.RemoveSource(purchaseAGachabox);
        BindUtility.RemoveSource(purchaseBGachabox);
        BindUtility.RemoveSource(normalAGachabox);
        BindUtility.RemoveSource(normalBGachabox);
        BindUtility.RemoveSource(normalCGachabox);
        BindUtility.RemoveSource(normalDGachabox);
    }

    // Update is called once per frame
    void Update()
    {
        stepTimer.Update();

        if (stepTimer.IsEnd)
        {
            UpdateCountDown();
            stepTimer.Reset();
        }
    }

    /// <summary>
    /// Only slots whose model reports IsCountdown are advanced; purchase slots are never ticked
    /// here.
    /// </summary>
    void UpdateCountDown()
    {
        if (freeGachabox.IsCountdown)
        {
            freeGachabox.UpdateCountDown();
        }

        if (normalAGachabox.IsCountdown)
        {
            normalAGachabox.UpdateCountDown();
        }

        if (normalBGachabox.IsCountdown)
        {
            normalBGachabox.UpdateCountDown();
        }

        if (normalCGachabox.IsCountdown)
        {
            normalCGachabox.UpdateCountDown();
        }

        if (normalDGachabox.IsCountdown)
        {
            normalDGachabox.UpdateCountDown();
        }
    }

    /// <summary>
    /// Shows the idle camera and idle box models. CloseTimeGachabox also calls this to return from
    /// the opening view.
    /// </summary>
    void EnterPanel()
    {
        var gameMainMenoModel = GameMainMenuModelManager.GetInstance();
        var manager = MainMenuCameraGroupManager.GetInstance();
        manager.ActiveSingleCamera("GachaboxIdleCamera");
        gameMainMenoModel.ActiveModelGroup("TimeGacbaboxIdle", true);
        gameMainMenoModel.ActiveModelGroup("NormalTimeGachaboxGroup", true);
    }

    /// <summary>
    /// Besides leaving the panel, OpenTimeGachabox calls this to hide the idle view. It clears the
    /// item count snapshot and hides the amount.
    /// </summary>
    void ExitPanel()
    {
        gachaboxItemsCount.Clear();
        ShowAmount = false;
        var gameMainMenoModel = GameMainMenuModelManager.GetInstance();
        var manager = MainMenuCameraGroupManager.GetInstance();
        manager.SetCameraGroupActive("GachaboxIdleCamera", false);
        gameMainMenoModel.ActiveModelGroup("TimeGacbaboxIdle", false);
        gameMainMenoModel.ActiveModelGroup("NormalTimeGachaboxGroup", false);
    }

    void OnReplyClaimTimeGachaboxEvent(GachaboxResult result, TimeGachaboxReplyMessage replyMsg)
    {
        if (result != GachaboxResult.Success)
        {
            return;
        }

        this.replyMsg = replyMsg;
        // Opens the box before any countdown request, so the reward view is set up regardless of
        // the slot state.
        OpenTimeGachabox();

        // A free claim made while the free slot is pending asks the server to start that slot's
        // next countdown.
        if (freeGachabox.IsPendingState && replyMsg.Type == TimeGachaboxType.FreeGachabox)
        {
            client.ServerService.StartTimeGachaboxCountdown(freeGachabox.NestState.ItemID);
        }
    }

    void OnReplyGetFreeSlotGachaboxCountDownEvent(bool isCountDown, TimeSpan countDown)
    {
        // The reply is applied only when both the server and the local free slot model report a
        // countdown.
        if (isCountDown == false)
        {
            return;
        }

        if (freeGachabox.IsCountdown == false)
        {
            return;
        }

        freeGachabox.FormatCountDown(countDown);
    }

    void OnReplyGetNormalSlotGachaboxCountDownEvent(bool isCountDown, TimeSpan countDown)
    {
        if (isCountDown == false)
        {
            return;
        }

        // The single reply is applied to the first normal slot in A, B, C, D order that is
        // counting down. The other slots keep their local countdown.
        if (normalAGachabox.IsCountdown)
        {
            normalAGachabox.FormatCountDown(countDown);
        }
        else if (normalBGachabox.IsCountdown)
        {
            normalBGachabox.FormatCountDown(countDown);
        }
        else if (normalCGachabox.IsCountdown)
        {
            normalCGachabox.FormatCountDown(countDown);
        }
        else if (normalDGachabox.IsCountdown)
        {
            normalDGachabox.FormatCountDown(countDown);
        }
    }

    /// <summary>
    /// 响应观看视频
    /// </summary>
    /// <param name="result"></param>
    /// <param name="replyMsg"></param>
    void OnReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage replyMsg)
    {
        // Only a finished ad of the FreeAdvancedGachabox category claims the purchase B slot. Any
        // other result or category is ignored.
        if (result != ViewAdResult.Finished)
        {
            return;
        }

        if (replyMsg == null)
        {
            return;
        }
        // 根据类型ClaimTimeGachaboxReward
        if (replyMsg.Category != AdCategory.FreeAdvancedGachabox)
        {
            return;
        }

        if (purchaseBGachabox != null)
        {
            purchaseBGachabox.ClaimCommnad.Execute();
        }
    }

    /// <summary>
    /// 响应付费
    /// </summary>
    /// <param name="result"></param>
    /// <param name="itemID"></param>
    void OnReplyPayTimeGachaboxEvent(GachaboxResult result, int itemID)
    {
        if (result != GachaboxResult.Success)
        {
            return;
        }

        // The paid item ID is matched against purchase A, then purchase B. An ID matching neither
        // does nothing.
        if (itemID == purchaseAGachabox.NestState.ItemID)
        {
            purchaseAGachabox.ClaimCommnad.Execute();
        }
        else if (itemID == purchaseBGachabox.NestState.ItemID)
        {
            purchaseBGachabox.ClaimCommnad.Execute();
        }
    }

    void OnReplyStartTimeGachaboxCountdownEvent(GachaboxResult result, int itemID)
    {
        // Only failures give feedback here, through a result message box. Success needs no action
        // in this handler.
        if (result != GachaboxResult.Success)
        {
            ScreenStates.PopGachaboxResultMessagebox(result);
        }
    }

    /// <summary>
    /// Slots missing from the state collection leave their field null. If two states name the same
    /// slot, the later one wins.
    /// </summary>
    void LoadData()
    {
        var collection = GameStateManager.Instance.StateMsg.GachaboxSlotStates;
        foreach (var state in collection.Values)
        {
            switch (state.Slot)
            {
                case TimeGachaboxSlot.FreeSlot:
                    freeGachabox = new TimeGachaboxModel(state);
                    break;

                case TimeGachaboxSlot.NormalASlot:
                    normalAGachabox = new TimeGachaboxModel(state);
                    break;

                case TimeGachaboxSlot.NormalBSlot:
                    normalBGachabox = new TimeGachaboxModel(state);
                    break;

                case TimeGachaboxSlot.NormalCSlot:
                    normalCGachabox = new TimeGachaboxModel(state);
                    break;

                case TimeGachaboxSlot.NormalDSlot:
                    normalDGachabox = new TimeGachaboxModel(state);
                    break;

                case TimeGachaboxSlot.PurchaseASlot:
                    purchaseAGachabox = new TimeGachaboxModel(state);
                    break;

                case TimeGachaboxSlot.PurchaseBSlot:
                    purchaseBGachabox = new TimeGachaboxModel(state);
                    break;

                default:
                    break;
            }
        }
    }

    void OnOpenGachaboxComplete()
    {
        // Clicking is re-enabled, and the remaining-amount badge appears only when entries remain
        // after the one just shown.
        enableClickOpen = true;
        ShowRewardEnd = true;
        ShowAmount = itemAmount > 0;
    }

    void ShowTimeGachaboxReward()
    {
        if (replyMsg == null)
        {
            return;
        }

        // Reveals the reply entries in list order, consuming the first entry on each call.
        var entry = replyMsg.EntryList.FirstOrDefault();
        replyMsg.EntryList.Remove(entry);

        gachaboxRewardItem.SetRewardItemBaseInfo(entry.ItemType, entry.ItemID, entry.Amount);
        // The snapshot can go negative when GetItemCount is smaller than the summed amounts, so
        // the displayed pre-owned count is clamped at 0.
        gachaboxRewardItem.PreOwnItemCount = Mathf.Max(0, gachaboxItemsCount[entry.ItemID]);
        gachaboxRewardItem.ForceRefreshItemInfo();

        // Entries whose item type is None leave the running count unchanged.
        if (gachaboxRewardItem.ItemType != ItemType.None)
        {
            gachaboxItemsCount[entry.ItemID] += entry.Amount;
        }
        openGachaboxEvent.SetTrigger();
        StartOpenGachabox = true;
    }

    void ClickContinueOpenGachabox()
    {
        StartOpenGachabox = false;
        if (!canAudioPlayEnd)
        {
            return;
        }

        if (replyMsg == null)
        {
            return;
        }

        // With every entry revealed, the click closes the opening view and releases the reply.
        // CloseTimeGachabox reads replyMsg.Type, so it must run before replyMsg is cleared.
        if (replyMsg.EntryList.Count < 1)
        {
            CloseTimeGachabox();
            ShowRewardEnd = false;
            enableClickOpen = true;
            replyMsg = null;

            MessageBoxManager.Instance.Close("TimeGachaBoxMessageBox", true);
            return;
        }

        var menuModelManager = GameMainMenuModelManager.GetInstance();
        // The box type picks both the model group and the controller. Collect and purchase A boxes
        // share the middle controller.
        switch (replyMsg.Type)
        {
            case TimeGachaboxType.FreeGachabox:
                menuModelManager.ActiveModelGroup("NormalTimeGachabox", true);
                normalController.OpenGachabox();
                break;

            case TimeGachaboxType.CollectGachabox:
                menuModelManager.ActiveModelGroup("MiddleTimeGachabox", true);
                middleController.OpenGachabox();
                break;

            case TimeGachaboxType.PurchaseGachaboxA:
                menuModelManager.ActiveModelGroup("MiddleTimeGachabox", true);
                middleController.OpenGachabox();
                break;

            case TimeGachaboxType.PurchaseGachaboxB:
                menuModelManager.ActiveModelGroup("AdvanceTimeGachabox", true);
                advancecontroller.OpenGachabox();
                break;

            default:
                break;
        }

        // Counts the entries left after the one now opening, because the reveal has not removed it
        // yet. Example: 3 entries gives 2, and 1 entry gives 0.
        ItemAmount = Mathf.Max(0, replyMsg.EntryList.Count - 1);
        ShowAmount = false;
        enableClickOpen = false;

        // Starts the click cooldown and plays the chest sound.
        StartCoroutine(DelayResetAnimator());
    }

    /// <summary>
    /// Plays the chest sound and blocks clicks for delayResetTime seconds. Overlapping runs each
    /// set the flag back to true when they finish.
    /// </summary>
    System.Collections.IEnumerator DelayResetAnimator()
    {
        PlayChestAudio();
        canAudioPlayEnd = false;
        yield return new UnityEngine.WaitForSeconds(delayResetTime);
        canAudioPlayEnd = true;
    }

    void OpenTimeGachabox()
    {
        if (replyMsg == null)
        {
            return;
        }

        // Replies with no entries open nothing, and the idle view stays as it is.
        if (replyMsg.EntryList.Count < 1)
        {
            return;
        }

        // ExitPanel clears gachaboxItemsCount, so it has to run before the snapshot loop below
        // refills the dictionary.
        ExitPanel();
        var manager = MainMenuCameraGroupManager.GetInstance();
        var gameMainMenoModel = GameMainMenuModelManager.GetInstance();
        manager.SetCameraGroupActive("TimeGachaboxCamera", true);
        switch (replyMsg.Type)
        {
            case TimeGachaboxType.FreeGachabox:
                gameMainMenoModel.ActiveModelGroup("NormalTimeGachabox", true);
                break;

            case TimeGachaboxType.CollectGachabox:
                gameMainMenoModel.ActiveModelGroup("MiddleTimeGachabox", true);
                break;

            case TimeGachaboxType.PurchaseGachaboxA:
                gameMainMenoModel.ActiveModelGroup("MiddleTimeGachabox", true);
                break;

            case TimeGachaboxType.PurchaseGachaboxB:
                gameMainMenoModel.ActiveModelGroup("AdvanceTimeGachabox", true);
                break;
            default:
                break;
        }
        // Lets the first click start the first opening animation.
        enableClickOpen = true;
        gachaboxItemsCount.Clear();

        // The first entry for an item ID reads the owned count once, and later duplicates only
        // subtract, so the stored value is the count minus every amount of that item.
        foreach (var entry in replyMsg.EntryList)
        {
            int count = 0;
            if (!gachaboxItemsCount.TryGetValue(entry.ItemID, out count))
            {
                count = BaseItemModel.GetItemCount(entry.ItemType, entry.ItemID);
                gachaboxItemsCount.Add(entry.ItemID, count - entry.Amount);
            }
            else
            {
                gachaboxItemsCount[entry.ItemID] -= entry.Amount;
            }
        }

        MessageBoxManager.Instance.Open("TimeGachaBoxMessageBox", new MessageBoxManager.MessageBoxArgs(){});
    }

    /// <summary>
    /// Reverses OpenTimeGachabox: it restores the idle view, hides the opening camera and the model
    /// group for the reply's box type, and drops the snapshot.
    /// </summary>
    void CloseTimeGachabox()
    {
        EnterPanel();
        var manager = MainMenuCameraGroupManager.GetInstance();
        var gameMainMenoModel = GameMainMenuModelManager.GetInstance();
        manager.SetCameraGroupActive("TimeGachaboxCamera", false);
        switch (replyMsg.Type)
        {
            case TimeGachaboxType.FreeGachabox:
                gameMainMenoModel.ActiveModelGroup("NormalTimeGachabox", false);
                break;

            case TimeGachaboxType.CollectGachabox:
                gameMainMenoModel.ActiveModelGroup("MiddleTimeGachabox", false);
                break;

            case TimeGachaboxType.PurchaseGachaboxA:
                gameMainMenoModel.ActiveModelGroup("MiddleTimeGachabox", false);
                break;

            case TimeGachaboxType.PurchaseGachaboxB:
                gameMainMenoModel.ActiveModelGroup("AdvanceTimeGachabox", false);
                break;
            default:
                break;
        }
        gachaboxItemsCount.Clear();
    }

    /// <summary>
    /// Each audio helper plays its clip only when a GameAudioManager instance exists.
    /// </summary>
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

    private void PlayPayAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayChestAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Chest);
        }
    }
}
