/*
 * Drives the pet gacha screen, with a normal and an advanced PetGachaboxModel bound for display.
 * Server replies to single and sequence opens fill the reward models. A successful reply calls
 * InitOpenGachaboxPendingState, which picks curGachabox, shows the unopened box and opens
 * "PetGachaboxMessageBox". OpenCommand then fires the open animation triggers and starts
 * againTimer. OpenCallBackCommand hides the box, marks the state Complete, shows the fixed reward
 * and starts a 0.5-second effect timer that re-enables the confirm button. Confirm and
 * AgainCommand go through ResetGachboxState, which acts only once againTimer has run out. Update
 * drives the countdown poll timer, againTimer and fxTimer.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.DataBinding.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 转蛋界面的ViewModel.
/// </summary>
public class LuckDrawViewModel : BindableMonoBehaviour {
    #region Variables

    /// <summary>
    /// BindManger的bindName.
    /// </summary>
    private const string bindName = "LuckDrawViewModel";

    /// <summary>
    /// 打开宝箱的过度时间
    /// </summary>
    private const float OpenBoxFxDuration = 0.5f;

    /// <summary>
    /// 启用转蛋按钮.
    /// </summary>
    private bool enableConfirmButton;

    /// <summary>
    /// 点击确定转蛋按钮.
    /// </summary>
    private int clickConfirmButton;

    /// <summary>
    /// 教学事件条件.
    /// </summary>
    private int tutorialCondition;

    /// <summary>
    /// 点击返回键.
    /// </summary>
    private int clickBackButton;

    /// <summary>
    /// 多次抽卡的道具列表.
    /// </summary>
    private ObservableList<RewardItemModel> multipleItemList;

    /// <summary>
    /// 是否是多次抽卡.
    /// </summary>
    private bool isMultiple;

    /// <summary>
    /// 抽卡转换道具列表.
    /// </summary>
    private ObservableList<RewardItemModel> exchangeItemList;

    /// <summary>
    /// 是否有转换道具.
    /// </summary>
    private bool isExchange;

    /// <summary>
    /// 固定奖励的描述.
    /// </summary>
    private string fixedRewardFormat;

    /// <summary>
    /// 固定奖励列表.
    /// </summary>
    private ObservableList<RewardItemModel> fixedRewardList;

    /// <summary>
    /// 开启转蛋状态.
    /// </summary>
    private int openState;

    /// <summary>
    /// 激活抽取转蛋事件.
    /// </summary>
    private AnimatorTrigger waitOpenEvent = new AnimatorTrigger();

    /// <summary>
    /// 再次开启转蛋间隔(单位:秒).
    /// </summary>
    private float againWaitTime = 1.5f;

    /// <summary>
    /// 抽取转蛋间隔定时器.
    /// </summary>
    private Timer againTimer;

    /// <summary>
    /// 播放打开宝箱特效定时器.
    /// </summary>
    private Timer fxTimer;

    /// <summary>
    /// 播放打开宝箱特效开关.
    /// </summary>
    private bool fxEnabled;

    /// <summary>
    /// 可以再次开启转蛋.
    /// </summary>
    private bool canAgain;

    /// <summary>
    /// 只有一个固定奖励, 当该转蛋盒子没有时显示的物件.
    /// </summary>
    private RewardItemModel fixedRewardItem;

    /// <summary>
    /// 抽卡奖励物品view-model.
    /// </summary>
    private RewardItemModel rewardItemModel;

    /// <summary>
    /// 抽蛋间隔计时器, 用来更新转蛋时间.
    /// </summary>
    private Timer timer;

    /// <summary>
    /// 一般转蛋盒子.
    /// </summary>
    private PetGachaboxModel normalGachabox;

    /// <summary>
    /// 进阶转蛋机.
    /// </summary>
    private PetGachaboxModel advanceGachabox;

    /// <summary>
    /// 当前转蛋机.
    /// </summary>
    private PetGachaboxModel curGachabox;
    #endregion

    #region Property

    /// <summary>
    /// 启用转蛋按钮, 默认为false.
    /// </summary>
    public bool EnableConfirmButton {
        get {
            // Set to false by OpenCallBack and back to true by Update once fxTimer ends, so
            // confirming is blocked while the open effect plays.
            return enableConfirmButton;
        }
        set {
            SetProperty(ref enableConfirmButton, value);
        }
    }

    /// <summary>
    /// 点击确定转蛋按钮.
    /// </summary>
    public int ClickConfirmButton {
        get {
            // Used as a pulse: Confirm raises it by one and sets it straight back to 0, so bound
            // listeners get a nonzero value for one notification. OpenGachabox also zeroes it.
            return clickConfirmButton;
        }
        set {
            SetProperty(ref clickConfirmButton, value);
        }
    }

    /// <summary>
    /// 教学事件条件.
    /// </summary>
    public int TutorialCondition {
        get {
            // Confirm increments it and nothing here resets it, so it counts confirms over this
            // object's lifetime.
            return tutorialCondition;
        }
        set {
            SetProperty(ref tutorialCondition, value);
        }
    }

    /// <summary>
    /// 点击返回键.
    /// </summary>
    public int ClickBackButton {
        get {
            // Pulsed the same way as ClickConfirmButton, by BackPanel just before the state is
            // popped.
            return clickBackButton;
        }
        set {
            SetProperty(ref clickBackButton, value);
        }
    }

    /// <summary>
    /// 多次抽卡的道具列表.
    /// </summary>
    public ObservableList<RewardItemModel> MultipleItemList {
        get {
            return multipleItemList;
        }
        set {
            SetProperty(ref multipleItemList, value);
        }
    }

    /// <summary>
    /// 是否是多次抽卡.
    /// </summary>
    public bool IsMultiple {
        get {
            // Set by the reply handlers, false for a single open and true for a sequence open; it
            // picks which price and currency icon the Again getters return.
            return isMultiple;
        }
        set {
            SetProperty(ref isMultiple, value);
        }
    }

    /// <summary>
    /// 抽卡转换道具列表.
    /// </summary>
    public ObservableList<RewardItemModel> ExchangeItemList {
        get {
            return exchangeItemList;
        }
        set {
            SetProperty(ref exchangeItemList, value);
        }
    }

    /// <summary>
    /// 是否有转换道具.
    /// </summary>
    public bool IsExchange {
        get {
            return isExchange;
        }
        set {
            SetProperty(ref isExchange, value);
        }
    }

    /// <summary>
    /// 固定奖励的描述.
    /// </summary>
    public string FixedRewardFormat {
        get {
            return fixedRewardFormat;
        }
        set {
            SetProperty(ref fixedRewardFormat, value);
        }
    }

    /// <summary>
    /// 固定奖励列表.
    /// </summary>
    public ObservableList<RewardItemModel> FixedRewardList {
        get {
            return fixedRewardList;
        }
        set {
            SetProperty(ref fixedRewardList, value);
        }
    }

    /// <summary>
    /// 开启转蛋状态.
    /// </summary>
    public int OpenState {
        get {
            // Holds a GachaboxOpenState cast to int: Pending (0) after a reply or a reset, and
            // Complete (1) after OpenCallBack.
            return openState;
        }
        set {
            SetProperty(ref openState, value);
        }
    }

    /// <summary>
    /// 激活抽取转蛋事件.
    /// </summary>
    public AnimatorTrigger WaitOpenEvent {
        get {
            // Reset when a box enters the pending state and set in OpenCallBack once the box has
            // been opened.
            return waitOpenEvent;
        }
        set {
            SetProperty(ref waitOpenEvent, value);
        }
    }

    /// <summary>
    /// 抽卡转蛋现价.
    /// </summary>
    public int AgainPrice {
        get {
            // Returns 0 before any reply has chosen a machine. It has no setter, so OpenCallBack
            // raises its change notification explicitly. For example, a sequence open returns the
            // machine's MultiplePrice.
            if (this.curGachabox == null) {
                return 0;
            }
            if (isMultiple) {
                return this.curGachabox.MultiplePrice;
            }
            return this.curGachabox.OncePrice;
        }
    }
    
    /// <summary>
    /// 抽卡转蛋货币图示.
    /// </summary>
    public string AgainCurrencyIcon {
        get {
            // Mirrors AgainPrice, returning an empty string before any machine is chosen.
            if (this.curGachabox == null) {
                return string.Empty;
            }
            if (isMultiple) {
                return this.curGachabox.MultipleCurrencyIcon;
            }
            return this.curGachabox.OnceCurrencyIcon;
        }
    }
    #endregion

    #region Command
    /// <summary>
    /// 离开转蛋界面.
    /// </summary>
    public ICommand BackCommand { get; private set; }

    /// <summary>
    /// 确认转蛋界面.
    /// </summary>
    public ICommand ConfirmCommand { get; private set; }

    /// <summary>
    /// 抽取再次转蛋.
    /// </summary>
    public ICommand AgainCommand { get; private set; }

    /// <summary>
    /// 开启转蛋.
    /// </summary>
    public ICommand OpenCommand { get; private set; }

    /// <summary>
    /// 转蛋开启后的回调.
    /// </summary>
    public ICommand OpenCallBackCommand { get; private set; }
    #endregion

    #region Function
    /// <summary>
    /// The collections and both machine models must exist before the AddSource calls that bind
    /// them. UpdateCountDown is called once at the end, so the countdowns are refreshed without
    /// waiting for the first timer tick.
    /// </summary>
    private void Start() {
        timer = new Timer(1.0f, false);
        fxTimer = new Timer(OpenBoxFxDuration, false);
        exchangeItemList = new ObservableList<RewardItemModel>();
        rewardItemModel = new RewardItemModel();
        multipleItemList = new ObservableList<RewardItemModel>();
        fixedRewardList = new ObservableList<RewardItemModel>();
        normalGachabox = new PetGachaboxModel(GachaboxType.NormalPet);
        advanceGachabox = new PetGachaboxModel(GachaboxType.AdvancePet);

        // 註冊Command.
        RegisterCommand();
        // 註冊集射.
        BindUtility.AddSource(this, bindName);
        // The single reward, the multiple list and each machine are bound under their own names;
        // the exchange and fixed reward lists are reached through this object's properties.
        BindUtility.AddSource(this.rewardItemModel, "OnceRewardItem");
        BindUtility.AddSource(this.multipleItemList, "MultipleItemList");
        BindUtility.AddSource(this.normalGachabox, "NormalPetGachabox");
        BindUtility.AddSource(this.advanceGachabox, "AdvancePetGachabox");

        // 註冊狀態事件.
        ScreenStates.RegisterStateEvent("LuckDrawPanel", EnterPanel, ExitPanel);

        ClientService clientService = ClientService.Instance;
        // 註冊服務器傳回事件.
        clientService.ReplyGetFreeGachaboxCountdownEvent += OnReplyGetFreeGachaboxCountdownEvent;
        clientService.ReplyOpenGachaboxEvent += OnReplyOpenGachaboxEvent;
        clientService.ReplyOpenSequenceGachaBoxEvent += OnReplyOpenSequenceGachaBoxEvent;

        normalGachabox.UpdateCountDown();
        advanceGachabox.UpdateCountDown();
    }

    /// <summary>
    /// Unsubscribes from the ClientService singleton, which outlives this object, before removing
    /// the binding sources and state events.
    /// </summary>
    private void OnDestroy() {
        // 註銷服務器傳回事件.
        ClientService clientService = ClientService.Instance;
        clientService.ReplyGetFreeGachaboxCountdownEvent -= OnReplyGetFreeGachaboxCountdownEvent;
        clientService.ReplyOpenGachaboxEvent -= OnReplyOpenGachaboxEvent;
        clientService.ReplyOpenSequenceGachaBoxEvent -= OnReplyOpenSequenceGachaBoxEvent;

        BindUtility.RemoveSource(this.advanceGachabox);
        BindUtility.RemoveSource(this.normalGachabox);
        BindUtility.RemoveSource(this.rewardItemModel);
        BindUtility.RemoveSource(this.multipleItemList);
        BindUtility.RemoveSource(this);

        // 註銷狀態事件.
        ScreenStates.UnregisterStateEvent("LuckDrawPanel", EnterPanel, ExitPanel);
    }

    private void Update() {
        // While timer reports IsEnd, both machines' free countdowns are refreshed.
        timer.Update();
        // 更新转蛋免费倒计时.
        if (timer.IsEnd) {
            normalGachabox.UpdateCountDown();
            advanceGachabox.UpdateCountDown();
        }

        // againTimer has no duration until the first open, so redraw stays blocked until then.
        if (againTimer.Duration > 0) {
            // againWaitTime is 1.5, so about 1.5 seconds after OpenGachabox creates the timer,
            // canAgain becomes true and stays true until a reset clears it.
            againTimer.Update();
            if (againTimer.IsEnd) {
                canAgain = true;
            }
        }

        // 播放打开宝箱的表现.
        if (fxEnabled) {
            // fxTimer runs for OpenBoxFxDuration (0.5 s) after OpenCallBack resets it; when it
            // ends, the effect flag is cleared and the confirm button is enabled once.
            fxTimer.Update();
            if (fxTimer.IsEnd) {
                fxEnabled = false;
                this.EnableConfirmButton = true;
            }
        }
    }

    /// <summary>
    /// 註冊抽卡相關Command輸入.
    /// </summary>
    private void RegisterCommand() {
        BackCommand = new RelayCommand(BackPanel);
        ConfirmCommand = new RelayCommand(Confirm);
        OpenCommand = new RelayCommand(OpenGachabox);
        OpenCallBackCommand = new RelayCommand(OpenCallBack);
        AgainCommand = new RelayCommand(OpenAgainGachabox);
    }

    /// <summary>
    /// 进入界面.
    /// </summary>
    private void EnterPanel() {
        // Shows the idle camera and both idle machine models; ResetGachboxState also calls it to
        // return to the idle scene after an open.
        GameMainMenuModelManager modelManager = GameMainMenuModelManager.GetInstance();
        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        cameraManager.SetCameraGroupActive("GachaboxIdleCamera", true);
        modelManager.ActiveModelGroup("NormalPetIdle", true);
        modelManager.ActiveModelGroup("AdvancePetIdle", true);
    }

    /// <summary>
    /// 離開界面.
    /// </summary>
    private void ExitPanel() {
        // Hides the idle scene; InitOpenGachaboxPendingState also calls it before showing the
        // unopened box.
        GameMainMenuModelManager modelManager = GameMainMenuModelManager.GetInstance();
        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        cameraManager.SetCameraGroupActive("GachaboxIdleCamera", false);
        modelManager.ActiveModelGroup("NormalPetIdle", false);
        modelManager.ActiveModelGroup("AdvancePetIdle", false);
    }

    /// <summary>
    /// 離開抽卡界面 - 來自 LuckDrawPanel.
    /// </summary>
    private void BackPanel() {
        // 播放離開音效.
        PlayExitAudio();
        // 離開的點擊事件.
        this.ClickBackButton++;
        this.ClickBackButton = 0;

        ScreenManagerEx.Instance.PopState();
    }

    /// <summary>
    /// 回复查询转蛋免费时间.
    /// </summary>
    /// <param name="result">转蛋结果.</param>
    /// <param name="replyMsg">回复消息.</param>
    private void OnReplyGetFreeGachaboxCountdownEvent(GachaboxResult result, FreeGachaboxCountdownMessage replyMsg) {
        // Failed replies are ignored, and a free type other than the two pet machines updates
        // nothing.
        if (result != GachaboxResult.Success) {
            return;
        }

        switch (replyMsg.FreeType) {
            case GachaboxType.NormalPet:
                this.normalGachabox.FormatCountDown(replyMsg.HasCountdown, replyMsg.Countdown);
                break;
            case GachaboxType.AdvancePet:
                this.advanceGachabox.FormatCountDown(replyMsg.HasCountdown, replyMsg.Countdown);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 收到服务器返回打开盒子消息.
    /// </summary>
    /// <param name="result">转蛋结果.</param>
    /// <param name="replyMsg">回复消息.</param>
    private void OnReplyOpenGachaboxEvent(GachaboxResult result, GachaboxReplyMessage replyMsg) {
        if (result != GachaboxResult.Success) {
            return;
        }

        // IsMultiple is cleared before the pending setup, so the Again price and icon refer to a
        // single open.
        this.IsMultiple = false;
        this.PendingOnceGachabox(replyMsg);

        // 更新该转蛋的免费倒数时间.
        ClientService.Instance.ServerService.GetFreeGachaboxCountdown(replyMsg.Type);
    }

    /// <summary>
    /// 收到服务器返回顺序开启盒子消息.
    /// </summary>
    /// <param name="result">消息返回结果.</param>
    /// <param name="replyMsg">服务端返回消息.</param>
    private void OnReplyOpenSequenceGachaBoxEvent(GachaboxResult result, SequenceGachaBoxReplyMessage replyMsg) {
        if (result != GachaboxResult.Success) {
            return;
        }
        this.IsMultiple = true;
        this.PendingSequenceGachaBox(replyMsg);
    }

    /// <summary>
    /// 顺序开启转蛋.
    /// </summary>
    /// <param name="replyMsg">回复消息.</param>
    private void PendingSequenceGachaBox(SequenceGachaBoxReplyMessage replyMsg) {
        // InitOpenGachaboxPendingState clears exchangeItemList, and the rewards are cleared here,
        // so both lists hold only this reply's items. Each reward adds one item in reply order,
        // and each reward with an exchange adds one exchange entry.
        this.InitOpenGachaboxPendingState(replyMsg.Type);
        this.multipleItemList.Clear();
        foreach (GachaboxReplyMessage msg in replyMsg.RewardList) {
            RewardItemModel multipleItemModel = new RewardItemModel();
            multipleItemModel.SetRewardItemInfo(msg.ItemType, msg.ItemID, msg.Amount, false);
            multipleItemList.Add(multipleItemModel);

            // 转换道具处理.
            if (msg.ExchangeItemType != ItemType.None) {
                this.ExchangeItemModel(msg.ExchangeItemType, msg.ExchangeItemID, msg.ExchangeAmount);
            }
        }

        // 显示转换道具.
        this.IsExchange = this.exchangeItemList.Count > 0;

        // 固定奖励处理.
        this.UpdateFixedRewardInfo(replyMsg.Type, replyMsg.RewardList.Count);
    }

    /// <summary>
    /// 单次开启扭蛋时.
    /// </summary>
    /// <param name="replyMsg">服务器返回消息.</param>
    private void PendingOnceGachabox(GachaboxReplyMessage replyMsg) {
        this.InitOpenGachaboxPendingState(replyMsg.Type);
        // A single open has at most one exchange item, added only when its type is not None.
        this.IsExchange = (replyMsg.ExchangeItemType == ItemType.None) ? false : true;
        if (this.IsExchange) {
            this.ExchangeItemModel(replyMsg.ExchangeItemType, replyMsg.ExchangeItemID, replyMsg.ExchangeAmount);
        }

        // The same bound rewardItemModel instance is reused; its base info is set and then
        // force-refreshed so the view shows the new item.
        rewardItemModel.SetRewardItemBaseInfo(replyMsg.ItemType, replyMsg.ItemID, replyMsg.Amount);
        rewardItemModel.ForceRefreshItemInfo();

        // 固定奖励处理.
        this.UpdateFixedRewardInfo(replyMsg.Type, 1);
        // Refreshes every bound property, including AgainPrice and AgainCurrencyIcon, which have
        // no setters.
        NotifyAllPropertiesChanged();
    }

    /// <summary>
    /// 转换道具显示.
    /// </summary>
    /// <param name="itemType">道具类型.</param>
    /// <param name="itemID">道具ID.</param>
    /// <param name="amount">数量.</param>
    private void ExchangeItemModel(ItemType itemType, string itemID, int amount) {
        RewardItemModel exchangeItemModel = new RewardItemModel();
        exchangeItemModel.SetRewardItemInfo(itemType, itemID, amount, false);
        this.exchangeItemList.Add(exchangeItemModel);
    }

    /// <summary>
    /// 初始化抽转蛋界面样式.
    /// </summary>
    private void InitOpenGachaboxPendingState(GachaboxType type) {
        // A type other than the two pet machines shows no box model and leaves curGachabox
        // unchanged. The idle trigger is set and the open trigger cleared, so the box idles until
        // OpenCommand runs.
        this.ExitPanel();

        // 显示未开启盒子.
        GameMainMenuModelManager modelManager = GameMainMenuModelManager.GetInstance();
        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        cameraManager.SetCameraGroupActive("TimeGachaboxCamera", true);
        switch (type) {
            case GachaboxType.NormalPet:
                modelManager.ActiveModelGroup("NormalPetGachabox", true);
                this.curGachabox = normalGachabox;
                break;
            case GachaboxType.AdvancePet:
                modelManager.ActiveModelGroup("AdvancePetGachabox", true);
                this.curGachabox = advanceGachabox;
                break;
            default:
                break;
        }

        this.curGachabox.IdleFxEvent.SetTrigger();
        this.curGachabox.OpenFxEvent.ResetTrigger();

        waitOpenEvent.ResetTrigger();
        this.exchangeItemList.Clear();
        this.OpenState = (int)GachaboxOpenState.Pending;
        // Opens the gacha message box with default arguments; ResetGachboxState closes it.
        MessageBoxManager.Instance.Open("PetGachaboxMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    /// <summary>
    /// 开启转蛋.
    /// </summary>
    private void OpenGachabox() {
        this.canAgain = false;
        // A new againTimer is created on every open, which gives it a duration and starts the
        // redraw wait; canAgain stays false until it ends.
        againTimer = new Timer(againWaitTime, false);

        // Fires the open animation, leaving idle and starting the open effect; OpenCallBackCommand
        // is expected to follow once the animation finishes.
        this.curGachabox.OpenGachaboxEvent.SetTrigger();
        this.curGachabox.IdleFxEvent.ResetTrigger();
        this.curGachabox.OpenFxEvent.SetTrigger();

        // 将点击过打开按钮马上失效, 避免无限激活.
        this.ClickConfirmButton = 0;
    }

    /// <summary>
    /// 打开转蛋宝箱后的回调函数.
    /// </summary>
    private void OpenCallBack() {
        // Relies on fixedRewardItem, which UpdateFixedRewardInfo builds during reply handling, so
        // it must come after a successful open reply.
        GameMainMenuModelManager modelManager = GameMainMenuModelManager.GetInstance();
        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        cameraManager.SetCameraGroupActive("TimeGachaboxCamera", false);
        modelManager.ActiveModelGroup("NormalPetGachabox", false);
        modelManager.ActiveModelGroup("AdvancePetGachabox", false);
        this.EnableConfirmButton = false;

        // 激活打开转蛋特效, 播完启用确定按钮.
        this.fxTimer.Reset();
        this.fxEnabled = true;

        this.OpenState = (int)GachaboxOpenState.Complete;
        this.curGachabox.IdleFxEvent.ResetTrigger();
        this.curGachabox.OpenFxEvent.ResetTrigger();

        waitOpenEvent.SetTrigger();

        // 设置固定奖励道具.
        string amount = this.fixedRewardItem.CollectCount;
        string name = GameDataSet.Instance.GetFragmentItemData(this.fixedRewardItem.ItemID).Name;
        // The name comes from the fragment item data for the fixed reward's ID; a name N with a
        // count of 50 gives "Nx50".
        this.FixedRewardFormat = string.Format("{0}x{1}", name, amount);
        this.fixedRewardList.Clear();
        this.fixedRewardList.Add(this.fixedRewardItem);
        NotifyPropertyChanged("AgainCurrencyIcon");
        NotifyPropertyChanged("AgainPrice");
    }

    /// <summary>
    /// 再次开启转蛋.
    /// </summary>
    private void OpenAgainGachabox() {
        // Blocked until againTimer has run out after the last open.
        if (!this.canAgain) {
            return;
        }

        // 播放支付音效.
        PlayPayAudio();

        // ResetGachboxState sets IsMultiple to false, so the mode is copied first to choose
        // between the multiple and single claim commands.
        bool isMutiple = this.isMultiple;
        this.ResetGachboxState();
        if (isMutiple) {
            curGachabox.ClaimMultipleCommand.Execute();
        }
        else {
            curGachabox.ClaimCommnad.Execute();
        }

        this.againTimer.Reset();
        this.canAgain = false;
    }

    /// <summary>
    /// 确定转蛋动作.
    /// </summary>
    private void Confirm() {
        // ResetGachboxState returns at once while canAgain is false, so an early confirm only
        // pulses the counters.
        this.TutorialCondition++;
        this.ClickConfirmButton++;
        this.ClickConfirmButton = 0;

        this.ResetGachboxState();
    }

    /// <summary>
    /// 重置转蛋系统状态.
    /// </summary>
    private void ResetGachboxState() {
        // Runs only after the redraw wait has ended; on the way out, it restarts that wait and
        // clears canAgain.
        if (!this.canAgain) {
            return;
        }

        // 播放离开音效.
        PlayExitAudio();

        this.curGachabox.IdleFxEvent.ResetTrigger();
        this.curGachabox.OpenFxEvent.ResetTrigger();

        IsMultiple = false;
        IsExchange = false;
        this.waitOpenEvent.ResetTrigger();

        // Returns the state to Pending and closes the message box opened by
        // InitOpenGachaboxPendingState.
        this.OpenState = (int)GachaboxOpenState.Pending;
        MessageBoxManager.Instance.Close("PetGachaboxMessageBox", true);

        // 回到闲置动画.
        this.EnterPanel();

        this.againTimer.Reset();
        this.canAgain = false;
    }

    /// <summary>
    /// 获得固定奖励的显示信息.
    /// </summary>
    private void UpdateFixedRewardInfo(GachaboxType type, int amount) {
        // A new model is built on each call from the machine's configured fixed reward, multiplied
        // by the number of draws; OpenCallBack is where it is displayed.
        Gachabox gachabox = GameDataSet.Instance.GetGachabox(type);
        Reward fixedReward = gachabox.Config.FixedReward;
        this.fixedRewardItem = new RewardItemModel();
        fixedRewardItem.SetRewardItemInfo(fixedReward.ItemType, fixedReward.ItemID, fixedReward.Amount * amount, false);
    }

    /// <summary>
    /// 播放支付音效.
    /// </summary>
    private void PlayPayAudio() {
        // The pay sound reuses the confirm click clip, played only when an audio manager exists.
        if (GameAudioManager.GetInstance()) {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    /// <summary>
    /// 播放离开音效.
    /// </summary>
    private void PlayExitAudio() {
        if (GameAudioManager.GetInstance()) {
            // Same existence check as PlayPayAudio, with the exit click clip.
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
    #endregion

    #region Property

    /// <summary>
    /// 转蛋开启状态.
    /// </summary>
    private enum GachaboxOpenState {
        /// <summary>
        /// 转蛋结果尚未确认.
        /// </summary>
        Pending,
        /// <summary>
        /// 客戶端確認打開.
        /// </summary>
        Complete
    }

    #endregion
}
