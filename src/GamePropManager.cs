/*
 * Runs the in-level power-up and revive flow: an opening panel for picking props when a level
 * starts, a timed game-over panel offering a revive, and a recharge path backed by server purchase
 * replies. All panel state is exposed as bindable properties and RelayCommands, registered with
 * BindingManager under BindName. Start builds the commands and the countdown Timer, loads propList
 * from BagManager and hooks LevelStateMachine.GameStarted to DoStart. Update ticks the shared
 * timer with unscaled time while counterEnabled is set, and closes whichever panel is open when it
 * ends. pauseTimer freezes all of Update while a server reply is awaited. CounterEndNotify
 * callbacks fire once, when a panel exits.
 */
using UnityEngine;
using System.Collections.Generic;
using GameProgress;
using System;
using UnityEngine.UI;
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine.SceneManagement;

public class GamePropManager : BindableMonoBehaviour {
    readonly string NoEnoughGold = "金币不足";
    readonly int productID = 5;
    /// <summary>
    /// Property names raised by PlayerMsg; PlayerMsg_PropertyChanged maps each one to the local
    /// binding name below it in order.
    /// </summary>
    readonly string CoinPropertyName = "Gold";
    readonly string RublePropertyName = "Ruble";
    readonly string ReviveCountName = "ReviveCharacterCount";

    /// <summary>
    /// These match the Money, Diamond and ReviveCost properties, so bound views re-read those
    /// getters.
    /// </summary>
    readonly string LocalCoinPropertyName = "Money";
    readonly string LocalRublePropertyName = "Diamond";
    readonly string LocalReviveCostName = "ReviveCost";
    readonly string InGameMessageBox = "InGameMessageBox";

    /// <summary>
    /// instance is cached by Awake or by the Instance getter; executeOnce limits the
    /// FindObjectOfType search to one attempt until OnDisable resets it.
    /// </summary>
    static GamePropManager instance;
    static bool executeOnce;
    public static readonly int MaxReviveCount = 9999999;
    /// <summary>
    /// DecreaseTimer passes counterDuration * decreaseScale to timer.IncreaseTimer; e.g.
    /// counterDuration 10 and 0.1 give 1 second per call.
    /// </summary>
    public float decreaseScale = 0.1f; 
    public readonly string BindName = "GamePropManager";
    [Serializable]
    public class ReviveItem {
        public string effectName;
        public float duration;
    }

    public GameResumeViewModel gameResumeViewModel;
    public QuickPaymentViewModel quickPaymentViewModel;
    /// <summary>
    /// Filled from BagManager.PowerUpItemList by LoadExternalData; AddAutoPropEffect removes the
    /// auto props it applies.
    /// </summary>
    public List<GameShopPowerUpItemModel> propList;
    public float counterDuration;
    public TimeScaleController timeScale;
    public ReviveItem reviveItem;
    public bool tutorialMode;
    /// <summary>
    /// 开启Debug模式
    /// </summary>
    public bool enableDebug;

    /// <summary>
    /// usedPropList accumulates applied auto props; pendingList is scratch so propList is not
    /// modified while it is being indexed.
    /// </summary>
    List<GameShopPowerUpItemModel> usedPropList;
    List<GameShopPowerUpItemModel> pendingList;
    /// <summary>
    /// Items shown in the active prop panel; the panel exit methods clear it.
    /// </summary>
    ObservableList<GameShopPowerUpItemModel> manualPropList;
    /// <summary>
    /// Set by a matching package purchase reply, reset when the package popup opens, and read by
    /// EndLevel to decide whether to end the level.
    /// </summary>
    bool isPurchaseSuccess;
    Timer timer;
    float timeRemainRatio;
    float downCount;
    /// <summary>
    /// Package category popped when a revive fails for lack of currency; only purchases of this
    /// category count as success in the buy reply.
    /// </summary>
    PackageCategoryFlag popPackageFlag = PackageCategoryFlag.BigDiamondBundle;

    [SerializeField]
    bool enableTaskGoalZone = true;

    /// <summary>
    /// money and diamond back Money and Diamond only when external data is off.
    /// </summary>
    [SerializeField]
    long money;
    [SerializeField]
    long diamond;
    
    public bool disableView;
    /// <summary>
    /// If Awake has not run and the scene has no instance, this returns null and does not search
    /// again until OnDisable clears executeOnce.
    /// </summary>
    public static GamePropManager Instance {
        get {
            if(!executeOnce && !instance) {
                instance = FindObjectOfType<GamePropManager>();
                executeOnce = true;
            }
            return instance;
        }
    }

    /// <summary>
    /// Clearing both lets the next Instance access search the scene again.
    /// </summary>
    void OnDisable() {
        executeOnce = false;
        instance = null;
    }

    public bool IsIosPlatform {
        get {
            return isIosPlatform;
        }
        set {
            SetProperty(ref this.isIosPlatform, value, "IsIosPlatform");
        }
    }
    /// <summary>
    /// Callbacks queued by EnableManualPropCounter; ExitGameBeginPropPanel and
    /// ExitGameOverPropPanel invoke it once and then set it to null.
    /// </summary>
    event Action CounterEndNotify;


    public bool EnableViewAdRevive {
        get {
            return enableViewAdRevive;
        }
        set {
            SetProperty(ref this.enableViewAdRevive, value, "EnableViewAdRevive");
        }
    }

    public bool IsFreeRevive {
        get {
            return isFreeRevive;
        }

        set {
            SetProperty(ref this.isFreeRevive, value, "IsFreeRevive");
        }
    }

    public bool EnableReviveCountPanel {
        get {
            return enableReviveCountPanel;
        }

        set {
            SetProperty(ref this.enableReviveCountPanel, value, "EnableReviveCountPanel");
        }
    }

    /// <summary>
    /// While this is true, Update skips the countdown, so the game-over timer waits on the recharge
    /// panel.
    /// </summary>
    public bool EnableRechargePanel {
        get {
            return enableRechargePanel;
        }

        set {
            // SetProperty's bool result gates the rest of this setter, so it runs only when
            // SetProperty returns true.
            if (!SetProperty(ref this.enableRechargePanel, value, "EnableRechargePanel"))
                return;
            if (!enableRechargePanel)
                return;
            long price = 0;
            if (useExternalData) {
                PlayerCharacter player = PlayerCharacter.Instance;
                price = 2;
                if (price < 0) price = 0;

            } else {
                price = 2;
            }
        }
    }

    public bool EnableTutorialView {
        get {
            return enableTutorialView;
        }

        set {
            SetProperty(ref this.enableTutorialView, value, "EnableTutorialView");
        }
    }

    /// <summary>
    /// 退出道具充值界面
    /// </summary>
    /// <value>The exit recharge command.</value>
    public ICommand ExitRechargeCommand {
        get {
            return exitRechargeCommand;
        }

        set {
            SetProperty(ref exitRechargeCommand, value, "ExitRechargeCommand");
        }
    }

    /// <summary>
    /// 立即充值命令
    /// </summary>
    /// <value>The arrow buy command.</value>
    public ICommand RechargeCommand {
        get {
            return rechargeCommand;
        }

        set {
            SetProperty(ref rechargeCommand, value, "RechargeCommand");
        }
    }

    /// <summary>
    /// 增加钻石
    /// </summary>
    /// <value>The add diamond command.</value>
    public ICommand AddDiamondCommand {
        get {
            return addDiamondCommand;
        }

        set {
            SetProperty(ref addDiamondCommand, value, "AddDiamondCommand");
        }
    }

    /// <summary>
    /// 增加复活币领取最大限制
    /// </summary>
    /// <value>The revive count max command.</value>
    public ICommand ReviveCountMaxCommand {
        get {
            return reviveCountMaxCommand;
        }

        set {
            SetProperty(ref reviveCountMaxCommand, value, "ReviveCountMaxCommand");
        }
    }

    /// <summary>
    /// 双倍复活币
    /// </summary>
    /// <value>The revive command.</value>
    public ICommand ReviveCommand {
        get {
            return reviveCommand;
        }

        set {
            SetProperty(ref reviveCommand, value, "ReviveCommand");
        }
    }

    /// <summary>
    /// 退出购买道具界面
    /// </summary>
    /// <value>The exit prop panel command.</value>
    public ICommand ExitPropPanelCommand {
        get {
            return exitPropPanelCommand;
        }

        set {
            SetProperty(ref exitPropPanelCommand, value, "ExitPropPanelCommand");
        }
    }

    /// <summary>
    /// The getter has side effects: it rewrites IsFreeRevive and tutorialMode (and, on free story
    /// nodes, EnableViewAdRevive), which Update, DecreaseTimer and OverPropPanelEnable depend on.
    /// With external data, story nodes with NodeId 3 or less are free: NodeId 3 returns the
    /// Free_Revive hint text, NodeId 4 or no selected node returns "x2". Without external data, the
    /// existing tutorialMode flag decides.
    /// </summary>
    public string ReviveCost {
        get {
            if (useExternalData) {
                if (GameStateManager.Instance.SelectedLevelNode == null) {
                    IsFreeRevive = false;
                    tutorialMode = false;
                    return "x" + 2;
                } else if (GameDataManager.GetInstance().statisticData.levelModel == GameLevelModeType.StoryMode && GameStateManager.Instance.SelectedLevelNode.NodeId <= 3) {
                    IsFreeRevive = true;
                    tutorialMode = true;
                    EnableViewAdRevive = false;
                    return GameDataSet.GetHintText("Free_Revive");
                } else {
                    IsFreeRevive = false;
                    tutorialMode = false;
                    return "x" + 2;
                }
            } else {
                if (tutorialMode) {
                    IsFreeRevive = true;
                    return GameDataSet.GetHintText("Free_Revive");
                } else {
                    IsFreeRevive = false;
                    return "x" + 2;
                }


            }
        }
    }

    /// <summary>
    /// With external data the getter reads PlayerCharacter gold, while the setter only writes the
    /// local field, so setting it then has no effect on what is read back.
    /// </summary>
    public long Money {
        get {
            if (useExternalData)
                return PlayerCharacter.Instance.Gold;
            return money;
        }

        set {
            SetProperty(ref this.money, value, "Money");
        }
    }

    public long Diamond {
        get {
            if (useExternalData)
                return PlayerCharacter.Instance.PlayerMsg.Diamond;
            return diamond;
        }

        set {
            SetProperty(ref this.diamond, value, "Diamond");
        }
    }

    public ObservableList<GameShopPowerUpItemModel> ManualPropList {
        get {
            return manualPropList;
        }

        set {
            SetProperty(ref this.manualPropList, value, "ManualPropList");
        }
    }

    /// <summary>
    /// 关卡任务领取开关
    /// </summary>
    public bool EnableTaskGoalZone {
        get {
            return enableTaskGoalZone;
        }

        set {
            SetProperty(ref this.enableTaskGoalZone, value, "EnableTaskGoalZone");
        }
    }

    /// <summary>
    /// 主界面道具使用面板可用开关
    /// </summary>
    /// <value><c>true</c> if enable main game panel; otherwise, <c>false</c>.</value>
    public bool BeginPropPanelEnable {
        // Opening the panel forces NormalState and blocks GameInput; closing it re-enables input.
        // Neither branch runs when there is no LevelStateMachine.
        get {
            return beginPropPanelEnable;
        }

        set {
            if(!SetProperty(ref this.beginPropPanelEnable, value, "BeginPropPanelEnable"))
                return;
            LevelStateMachine stateMachine = LevelStateMachine.GetInstance();
            if (stateMachine == null)
                return;
            if (!beginPropPanelEnable) {
                GameInput.Instance.EnableInput = true;
          
                LevelManager levelManager = LevelManager.Instance;
            } else {
                LevelStateMachine.GetInstance().ChangeState("NormalState");
                GameInput.Instance.EnableInput = false;
            }
        }
    }

    /// <summary>
    /// 游戏结束面板可用开关
    /// </summary>
    /// <value><c>true</c> if enable game over panel; otherwise, <c>false</c>.</value>
    public bool OverPropPanelEnable {
        // Opening resets the countdown and enters PauseState. In tutorial mode it shows the
        // tutorial view with DownCount at 1, and Update does not tick the timer, so the panel
        // waits for the player. Otherwise the view counts down from counterDuration rounded, e.g.
        // 4.6 becomes 5. Closing returns to NormalState and restarts skill updates.
        get {
            return overPropPanelEnable;
        }

        set {
            if(!SetProperty(ref this.overPropPanelEnable, value, "OverPropPanelEnable"))
                return;
            LevelStateMachine stateMachine = LevelStateMachine.GetInstance();
            if (stateMachine == null)
                return;
            if (!overPropPanelEnable) {
                EnableTutorialView = false;
                stateMachine.ChangeState("NormalState");
                PlayerController.Instance.skillManager.StartUpdateSkill = true;
            } else {
                timer.Reset();
                if (tutorialMode) {
                    DownCount = 1;
                    EnableTutorialView = true;
                } else {
                    // Mathf.RoundToInt rounds halves to even, so 2.5 shows 2.
                    gameResumeViewModel.EnableDownCountWithouGO(Mathf.RoundToInt(counterDuration));
                    EnableTutorialView = false;
                }
                counterEnabled = true;
                stateMachine.ChangeState("PauseState");
            }
            
        }
    }

    public ICommand AddMoneyCommand {
        get {
            return addMoneyCommand;
        }

        set {
            SetProperty(ref this.addMoneyCommand, value, "AddMoneyCommand");
        }
    }

    /// <summary>
    /// 统计命令
    /// </summary>
    /// <value>The statistic command.</value>
    public ICommand StatisticCommand {
        get {
            return statisticCommand;
        }

        set {
            SetProperty(ref this.statisticCommand, value, "StatisticCommand");
        }
    }

    /// <summary>
    /// 减少时间命令
    /// </summary>
    /// <value>The decrease timer command.</value>
    public ICommand DecreaseTimerCommand {
        get {
            return decreaseTimerCommand;
        }

        set {
            SetProperty(ref this.decreaseTimerCommand, value, "DecreaseTimerCommand");
        }
    }

    /// <summary>
    /// Set each frame by Update from timer.NormalizedTime; DownCount becomes its complement,
    /// clamped to [0, 1], e.g. 0.25 gives 0.75.
    /// </summary>
    public float TimeRemainRatio {
        get {
            return timeRemainRatio;
        }

        set {
            if(!SetProperty(ref this.timeRemainRatio, value, "TimeRemainRatio"))
                return;
            DownCount = Mathf.Clamp01(1 - timeRemainRatio);
        }
    }

    /// <summary>
    /// 使用时间倒计时界面
    /// </summary>
    /// <value>The down count.</value>
    public float DownCount {
        get {
            return downCount;
        }

        set {
            SetProperty(ref this.downCount, value, "DownCount");
        }
    }

    /// <summary>
    /// 倒计时是否结束
    /// </summary>
    /// <value><c>true</c> if is end; otherwise, <c>false</c>.</value>
    public bool IsEnd {
        // Reads the timer created in Start, so it throws if read before Start runs.
        get {
            return timer.IsEnd;
        }
    }

    public bool IsCNYPayment {
        get {
            return false;
        }
    }
    /// <summary>
    /// 道具购买拉伸逻辑
    /// </summary>
    public float delayUsePropTime = 1f;
    /// <summary>
    /// Set while a revive or recharge request is pending; Update returns at once while it is true,
    /// which also stalls the delayed prop use.
    /// </summary>
    internal bool pauseTimer;
    bool beginPropPanelEnable;
    bool overPropPanelEnable;
    bool enableRechargePanel;
    bool enableReviveCountPanel;
    bool counterEnabled;
    Timer delayUsePropTimer;
    bool enableDelay;
    bool useExternalData;
    bool enableTutorialView;
    bool isFreeRevive;
    bool enableViewAdRevive;
    bool isIosPlatform;

    ICommand decreaseTimerCommand;
    ICommand exitPropPanelCommand;
    ICommand addMoneyCommand;
    ICommand addDiamondCommand;
    ICommand reviveCommand;
    ICommand exitRechargeCommand;
    ICommand rechargeCommand;
    ICommand reviveCountMaxCommand;
    ICommand statisticCommand;
    static Action sr;
    static Action ss;

    /// <summary>
    /// Setting instance here lets Instance skip the scene search.
    /// </summary>
    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Order matters here: timer and the commands must exist before anything can trigger them, and
    /// useExternalData is assigned before the client subscriptions and the ReviveCost read that
    /// depend on it.
    /// </summary>
    void Start() {
        EnableViewAdRevive = false;
        // Closing the quick payment dialog reopens the game-over panel with a fresh countdown,
        // then records statistics through OverPropEnd.
        quickPaymentViewModel.ExitDialog += () => {
            timer.Reset();
            EnableRechargePanel = false;
            OverPropPanelEnable = true;
            counterEnabled = true;
            OverPropEnd();
        };
        usedPropList = new List<GameShopPowerUpItemModel>();
        pendingList = new List<GameShopPowerUpItemModel>();
        ManualPropList = new ObservableList<GameShopPowerUpItemModel>();
        ExitPropPanelCommand = new RelayCommand(ExitGameBeginPropPanel);
        DecreaseTimerCommand = new RelayCommand(DecreaseTimer);
        AddDiamondCommand = new RelayCommand(() => { });
        AddMoneyCommand = new RelayCommand(() => { });

        ReviveCommand = new RelayCommand(OnGameOverPropClick);
        RechargeCommand = new RelayCommand(DoRechargeAction);
        ExitRechargeCommand = new RelayCommand(ExitRechargePanel);
        // Runs the same exit as ExitRechargeCommand.
        ReviveCountMaxCommand = new RelayCommand(ExitRechargePanel);
        StatisticCommand = new RelayCommand(StatisticIgnoreTimer);
        timer = new Timer(counterDuration, true);
        LoadExternalData();
        BindingManager manager = BindingManager.Instance;
        manager.AddSource(this, BindName);
        // DoStart runs on every GameStarted raised by the state machine.
        LevelStateMachine.GetInstance().GameStarted += DoStart;
        // OnDestroy reads this same flag to decide what to unsubscribe.
        useExternalData = GameData.Instance && GameData.Instance.UseExternalData;
        if (useExternalData) {
            if (ClientService.Instance != null) {
                ClientService.Instance.ReplyReviveCharacterEvent += DoGameOverPropEffect;
                ClientService.Instance.ReplyBuyShopItemEvent += Instance_ReplyBuyShopItemEvent;
            }
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged += PlayerMsg_PropertyChanged;
        }
        // Read only for the getter's side effects on IsFreeRevive and tutorialMode.
        string cost = ReviveCost;
    }

    /// <summary>
    /// A failed purchase ends the game-over flow. A success is followed through shop item, package
    /// category and package data; any missing link drops the reply. Only a package of
    /// popPackageFlag's category marks the purchase successful and, if the player is still dead,
    /// retries the revive.
    /// </summary>
    private void Instance_ReplyBuyShopItemEvent(InventoryResult result, int id, string error) {
        if (!useExternalData) {
            return;
        }
        if (result != InventoryResult.Success) {
            EndPropPop();
            return;
        }
        GameDataSet gameDataSet = GameDataSet.Instance;
        if (gameDataSet == null) {
            return;
        }
        ShopItemData shopItem = gameDataSet.GetShopItemData(id);
        if (shopItem == null) {
            return;
        }
        if (shopItem.Category != ShopCategory.Package) {
            return;
        }
        PackageItemData data = gameDataSet.GetPackageItemData(shopItem.ItemRef.ItemID);
        if (data == null) {
            return;
        }
        if (data.ItemCategory == popPackageFlag) {
            isPurchaseSuccess = true;
            if (PlayerController.Instance.IsDead) {
                OnGameOverPropClick();
            }
        }
    }

    /// <summary>
    /// Turns server-side property changes into local notifications so bound views re-read Money,
    /// Diamond or ReviveCost.
    /// </summary>
    private void PlayerMsg_PropertyChanged(object sender, string propertyName) {

        if (propertyName == CoinPropertyName) {
            NotifyPropertyChanged(LocalCoinPropertyName);
        } else if (propertyName == RublePropertyName) {
            NotifyPropertyChanged(LocalRublePropertyName);
        } else if (propertyName == ReviveCountName) {
            NotifyPropertyChanged(LocalReviveCostName);
        }
    }

    /// <summary>
    /// Unhooks the same client events Start hooked, keyed on the same useExternalData flag.
    /// </summary>
    void OnDestroy() {
        if (useExternalData) {
            if (ClientService.Instance != null) {
                ClientService.Instance.ReplyReviveCharacterEvent -= DoGameOverPropEffect;
                ClientService.Instance.ReplyBuyShopItemEvent -= Instance_ReplyBuyShopItemEvent;
            }
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= PlayerMsg_PropertyChanged;
        }
        BindingManager manager = BindingManager.Instance;
        if (manager != null)
            manager.RemoveSource(this);
    }

    /// <summary>
    /// 游戏开始时,弹出购买道具界面
    /// </summary>
    void DoStart() {
        // add stages for tutorial and task
        bool isTutorialLevel = (GameData.Instance && GameData.Instance.tutorialMode);
        // isNotTaskLevel is false when there is no LevelManager, so such a level falls through to
        // BeginPropEnd unless it is a tutorial.
        LevelManager levelManager = LevelManager.Instance;
        bool isNotTaskLevel = levelManager && !(levelManager.levelType == LevelType.TaskLevel);

        if (isTutorialLevel || isNotTaskLevel) {
            // Rebuilt from the bag's currently selected power-ups.
            ManualPropList.Clear();
            foreach (var item in BagManager.Instance.PowerUpItemList) {
                if (item.IsSelected) {
                    ManualPropList.Add(item);
                }
            }
            // Setting the field to true and then the property to false makes SetProperty see a
            // change, so the closing branch of BeginPropPanelEnable runs and re-enables input.
            beginPropPanelEnable = true;
            BeginPropPanelEnable = false;
            counterEnabled = false;

            // Non-task levels start a one-shot delay of delayUsePropTime seconds, after which
            // Update applies BagManager.ConsumePropList.
            if (isNotTaskLevel) {
                delayUsePropTimer = new Timer(delayUsePropTime, false);
                enableDelay = true;
            }

            GameData.Instance.EnableGameHint = true;
        } else {
            BeginPropEnd();
        }
    }
    
    /// <summary>
    /// 使用自动加成道具
    /// </summary>
    /// <param name="effectOpportunity">Effect opportunity.</param>
    public void AddAutoPropEffect(EffectOpportunity effectOpportunity) {
        ItemEffectManager effectManager = ItemEffectManager.Instance;
        if (effectManager == null) {
            return;
        }
        pendingList.Clear();
        for (int i = 0; i < propList.Count; i++) {
            var prop = propList[i];
            if (prop.NestPowerUpItemData.useMode != UseMode.AutoUse) {
                continue;
            }
            if (prop.NestPowerUpItemData.effectOpportunity != effectOpportunity) {
                continue;
            }

            effectManager.AddEffect(prop.NestPowerUpItemData.AbilityType, EffectDisplayType.Bought, false);
            usedPropList.Add(prop);
            pendingList.Add(prop);
        }

        for (int i = 0; i < pendingList.Count; i++) {
            propList.Remove(pendingList[i]);
        }
    }

    /// <summary>
    /// 主动使用道具
    /// </summary>
    /// <param name="effectOpportunity">Effect opportunity.</param>
    public void EnableManualPropCounter(EffectOpportunity effectOpportunity, Action counterEnd = null) {
        if (effectOpportunity == EffectOpportunity.GameOver) {
            return;
        }
        for (int i = 0; i < propList.Count; i++) {
            GameShopPowerUpItemModel powerUpItem = propList[i];
            if (propList[i].NestPowerUpItemData.useMode != UseMode.ManualUse)
                continue;
            if (propList[i].NestPowerUpItemData.effectOpportunity != effectOpportunity)
                continue;
            if (effectOpportunity == EffectOpportunity.GameBegin) {
                // Only opening-panel items get a select command.
                powerUpItem.UsePowerUpCommand = new RelayCommand(powerUpItem.SelectPowerUpItem);
            }
            powerUpItem.IsSelected = false;
            // CanBuyProp always returns true, so the buy command is always enabled.
            powerUpItem.InGameBuyCommand = new RelayCommand(() => BuyProp(powerUpItem), () => CanBuyProp(powerUpItem));
            ManualPropList.Add(powerUpItem);
        }
        int count = ManualPropList.Count;
        // A non-empty list starts the shared countdown that Update runs.
        if (count != 0) {
            counterEnabled = true;
            timer.Reset();
            
            if (effectOpportunity == EffectOpportunity.GameOver) {
                CounterEndNotify += OverPropEnd;
                OverPropPanelEnable = true;
            }
        } else {
            if (effectOpportunity == EffectOpportunity.GameOver && effectOpportunity == EffectOpportunity.GameOver) {
                SceneManager.LoadScene("Statistic");
            }
        }

        // counterEnd runs immediately when there is nothing to show; otherwise it waits for a
        // panel exit to fire CounterEndNotify.
        if (counterEnd != null) {
            if (count == 0) {
                counterEnd();
            }
            else {
                CounterEndNotify += counterEnd;
            }
        }
    }

    bool CanBuyProp(GameShopPowerUpItemModel powerUpItem) {
        return true;
    }

    /// <summary>
    /// With external data the server performs the purchase and answers through
    /// ReplyBuyShopItemEvent; offline the local count is raised by one.
    /// </summary>
    void BuyProp(GameShopPowerUpItemModel powerUpItem) {
        if (GameData.Instance && GameData.Instance.UseExternalData) {
            ClientService.Instance.ServerService.BuyShopItem(powerUpItem.ShopItemID);
        } else {
            powerUpItem.SimulateHandlePropNumber(1);
        }
    }

    void Update() {
        if (pauseTimer)
            return;
        LevelStateMachine stateMachine = LevelStateMachine.GetInstance();
        
        // Unscaled time keeps the countdowns running while the game is paused or its time scale is
        // 0.
        float deltaTime = Time.unscaledDeltaTime;

        if (enableDelay) {
            delayUsePropTimer.Update(deltaTime);
            if (delayUsePropTimer.IsEnd) {
                foreach (var prop in BagManager.Instance.ConsumePropList) {
                    UseProp(prop);
                }
                // Cleared after the loop so the list is not modified while it is being enumerated.
                BagManager.Instance.ConsumePropList.Clear();
                enableDelay = false;
            }
        }

        // The countdown stops while counterEnabled is false or while the recharge panel is open.
        if(!counterEnabled || EnableRechargePanel)
            return;

        if (tutorialMode && OverPropPanelEnable) {
            return;
        }

        timer.Update(deltaTime);
        TimeRemainRatio = timer.NormalizedTime;
        if (timer.IsEnd) {
            // The opening panel takes precedence if both flags are set.
            if (BeginPropPanelEnable) {
                ExitGameBeginPropPanel();
            } else if (OverPropPanelEnable) {
                ExitGameOverPropPanel();
            }
            if (PlayerController.Instance.skillManager.StartUpdateSkill) {
                PlayerController.Instance.skillManager.StartUpdateSkill = true;
            }
        }
    }

    public void DecreaseTimer() {
        // Tutorial countdowns cannot be shortened, matching Update's pause of the tutorial
        // game-over timer.
        if (tutorialMode) {
            return;
        }
        timer.IncreaseTimer(counterDuration * decreaseScale);
        // The displayed seconds are rounded from the timer's remaining time.
        gameResumeViewModel.SetDownCountWithoutGO(Mathf.RoundToInt(timer.RemainTime));
    }

    /// <summary>
    /// Skips the countdown and goes straight to the statistics flow.
    /// </summary>
    public void StatisticIgnoreTimer() {
        LevelStateMachine.GetInstance().ChangeState("NormalState");
        OverPropEnd();
    }

    /// <summary>
    /// 关卡开始，退出购买道具界面
    /// </summary>
    public void ExitGameBeginPropPanel() {
        // Clearing ConsumePropList first discards anything the delayed pass in Update has not yet
        // applied; only items selected in the panel are taken from the bag and applied.
        counterEnabled = false;
        timer.Reset();
        BagManager.Instance.ConsumePropList.Clear();
        foreach (GameShopPowerUpItemModel item in ManualPropList) {
            if (item.IsSelected) {
                BagManager.Instance.UsePowerUpItem(item, 1);
                UseProp(item);
            }
        }
        ManualPropList.Clear();
        counterEnabled = false;
        if (CounterEndNotify != null) {
            CounterEndNotify();
            CounterEndNotify = null;
        }
    }

    /// <summary>
    /// 游戏结束，退出使用道具界面
    /// </summary>
    public void ExitGameOverPropPanel() {
        // Runs when the game-over countdown expires without a revive: queued callbacks fire once,
        // then statistics are recorded.
        timer.Reset();
        counterEnabled = false;

        ManualPropList.Clear();
        counterEnabled = false;
        if (CounterEndNotify != null) {
            CounterEndNotify();
            CounterEndNotify = null;
        }
        OverPropEnd();
    }

    /// <summary>
    /// 游戏结束,双倍复活币
    /// </summary>
    public void OnGameOverPropClick() {
        // Ignores repeat clicks while a server revive is pending.
        if (pauseTimer)
            return;
        timer.Reset();

        ManualPropList.Clear();
        counterEnabled = false;

        // Re-reads GameData instead of using the field cached in Start.
        bool useExternalData = GameData.Instance ? GameData.Instance.UseExternalData : false;

        if (useExternalData) {
            if (enableViewAdRevive) {
                ClientService.Instance.ServerService.ViewAdFreeReviveCharacter();
            }
            else {
                ClientService.Instance.ServerService.ReviveCharacter();
            }
            // Held until DoGameOverPropEffect handles the server's reply.
            pauseTimer = true;
        } else {
            OverPropPanelEnable = false;
            UseGameOverProp();
        }
    }

    /// <summary>
    /// 充值事件
    /// </summary>
    void DoRechargeAction() {
        // Holds the countdown while productID is purchased; without a ServerService it releases
        // the hold and leaves the recharge panel.
        pauseTimer = true;
        if(ClientService.Instance.ServerService != null)
            ClientService.Instance.ServerService.BuyShopItem(productID);
        else {
            pauseTimer = false;
            ExitRechargePanel();
        }
    }

    void ExitRechargePanel() {
        EnableRechargePanel = false;
        OverPropEnd();
    }
    /// <summary>
    /// Handles the server's revive reply. On success the player revives. On insufficient gold or
    /// ruble both panels close and a package popup opens with time scale 0. Closing it restores
    /// scale 1 and, if nothing was bought, EndLevel ends the level unless a purchase reply already
    /// succeeded. On Fail the flow ends at once.
    /// </summary>
    void DoGameOverPropEffect(ReviveResult result) {
        pauseTimer = false;
        if(result == ReviveResult.Success) {
            EnableViewAdRevive = false;
            OverPropPanelEnable = false;
            UseGameOverProp();
        } else if(result == ReviveResult.NotEnoughRuble || result == ReviveResult.NotEnoughGold) {
            OverPropPanelEnable = false;
            EnableRechargePanel = false;

            PopManager.Instance.PopItemWithNoramlState(popPackageFlag, () => {
                ResetTimeScale(0);
                isPurchaseSuccess = false;
            }, (bool isBuySuccess) => {
                ResetTimeScale(1);
                if (!isBuySuccess) {
                    EndLevel();
                }
            });


        } else if(result == ReviveResult.Fail) {
            EndPropPop();
        }
    }

    void EndPropPop() {
        LevelStateMachine.GetInstance().ChangeState("NormalState");
        OverPropEnd();
    }

    void EndLevel() {
        // A purchase reply may already have set isPurchaseSuccess and retried the revive, in which
        // case the level is not ended.
        if (!isPurchaseSuccess) {
            EndPropPop();
        }
    }

    /// <summary>
    /// BindName identifies this manager's request to TimeController.
    /// </summary>
    void ResetTimeScale(float timeScale) {
        TimeController.GetInstance().SetTimeScale(BindName, timeScale);
    }

    /// <summary>
    /// 使用双倍复活币
    /// </summary>
    public void UseGameOverProp() {
        gameResumeViewModel.DisableDownCountWithoutGo();
        PlayerController.Instance.ReviveWithProp(reviveItem);
        TaskViewModel.Instance.AddData(1, KPIType.UseReviveEffect);
    }

    /// <summary>
    /// Only GameBegin props add an effect, using the prop's value. Offline the local count drops by
    /// one; with external data the count is left to the server.
    /// </summary>
    public void UseProp(GameShopPowerUpItemModel prop) {
        prop.IsSelected = false;

        if (prop.NestPowerUpItemData.effectOpportunity == EffectOpportunity.GameBegin) {
            ItemEffectManager ItemEffectManager = ItemEffectManager.Instance;
            var effect = ItemEffectManager.AddEffect(prop.NestPowerUpItemData.AbilityType, EffectDisplayType.Collected, prop.NestPowerUpItemData.value);
        }
        if (GameData.Instance && GameData.Instance.UseExternalData) {
        } else {
            prop.SimulateHandlePropNumber(-1);
        }
    }

    /// <summary>
    /// The result argument is ignored; any answer resumes NormalState and releases pauseTimer.
    /// </summary>
    public void MessageBoxResult(global::MessageBoxResult result) {
        LevelStateMachine.GetInstance().ChangeState("NormalState");
        pauseTimer = false;
    }

    /// <summary>
    /// Used for task levels, which skip the opening panel; it closes the panel flag and turns on
    /// hints.
    /// </summary>
    void BeginPropEnd() {
        BeginPropPanelEnable = false;
        GameData.Instance.EnableGameHint = true;
    }
    /// <summary>
    /// Records in-game statistics, marks a story-mode level as failed, and then loads the statistic
    /// level through TaskViewModel.
    /// </summary>
    void OverPropEnd() {
        InGameStatistic.InGameStatitic();
        GameDataManager gameDataManager = GameDataManager.GetInstance();
        if(gameDataManager && gameDataManager.statisticData.levelModel == GameLevelModeType.StoryMode)
            gameDataManager.statisticData.isSuccess = false;
        TaskViewModel.Instance.LoadStatisticLevel();
    }

    /// <summary>就用来在无限关显示复活币..
    /// </summary>
    public void SetEnableRevivePanel() {
        if (PlayerCharacter.Instance.PlayerMsg == null) {
            OverPropPanelEnable = true;
        } else {
            OverPropPanelEnable = true;

        }
    }

    /// <summary>
    /// Reuses the existing list. If the bag has no power-up list, propList is left empty.
    /// </summary>
    public void LoadExternalData() {
        if (propList == null)
            propList = new List<GameShopPowerUpItemModel>();
        else {
            propList.Clear();
        }
        if (BagManager.Instance.PowerUpItemList == null)
            return;
        propList.AddRange(BagManager.Instance.PowerUpItemList);
    }
}
