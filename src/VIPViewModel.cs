/*
 * Drives the VIP screen. It shows one selected entry from the game state's list of VIP entries,
 * the player's payment progress toward the next level, and commands to switch tabs, scroll, claim
 * rewards, open the shop and leave. Start wires the commands, registers this object and the game
 * state as binding sources, hooks the screen's enter and exit events and player-data changes, and
 * flags entries with an unclaimed daily reward for the red-point indicator. Entering the screen
 * subscribes to claim and purchase replies and selects the tab for the player's VIP level. Leaving
 * the screen unsubscribes and clears the finger hints. Each tab action swaps the current entry,
 * rebuilds the claim commands around it and refreshes every bound property.
 */
using Gravity;
using Gravity.DravoRo;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Gravity.DataBinding;

public class VIPViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// True only when this instance registered the shared "GameStateManager" binding source itself,
    /// as decided in Start.
    /// </summary>
    private bool addedGameStateSource;
    /// <summary>
    /// There is one value per VIP level from 0 to 5, matching the six tab commands.
    /// </summary>
    public enum VipTabState
    {
        Vip0,
        Vip1,
        Vip2,
        Vip3,
        Vip4,
        Vip5
    }

    private const string GameVIPViewModelString = "VIPViewModel";

    // 当前列表内容改变，使用该变量进行跳转
    #region Binding Properties

    public VIPViewModel.VipTabState CurrentVipTabState
    {
        // Maps the current entry's level to its tab. Any level outside 0 to 5 falls back to Vip0,
        // so a level of 7 shows the Vip0 tab.
        get
        {
            if ( currentVIPItemModel.VipLevel == 0 )
            {
                return VipTabState.Vip0;
            }
            else if ( currentVIPItemModel.VipLevel == 1 )
            {
                return VipTabState.Vip1;
            }
            else if ( currentVIPItemModel.VipLevel == 2 )
            {
                return VipTabState.Vip2;
            }
            else if ( currentVIPItemModel.VipLevel == 3 )
            {
                return VipTabState.Vip3;
            }
            else if ( currentVIPItemModel.VipLevel == 4 )
            {
                return VipTabState.Vip4;
            }
            else if ( currentVIPItemModel.VipLevel == 5 )
            {
                return VipTabState.Vip5;
            }
            return VipTabState.Vip0;
        }
    }

    /// <summary>
    /// The left-scroll command raises this with true and the right-scroll command with false. Its
    /// listeners do the actual page movement.
    /// </summary>
    private BoolUnityEvent switchPage = new BoolUnityEvent();
    public BoolUnityEvent SwitchPage
    {
        get { return switchPage; }
        set { this.SetProperty( ref switchPage, value ); }
    }

    /// <summary>
    /// This and the other pass-through properties read currentVIPItemModel, so they need a tab
    /// action to have set it first. The NotifyAllPropertiesChanged call after each tab switch
    /// refreshes them.
    /// </summary>
    public ObservableList<RewardItemModel> ForeverRewardItems
    {
        get
        {
            return currentVIPItemModel.ForeverRewardItems;
        }
    }

    public bool IsForeverRewardEmpty
    {
        get
        {
            return currentVIPItemModel.ForeverRewardItems.Count <= 0;
        }
    }

    public ObservableList<RewardItemModel> DailyRewardItems
    {
        get
        {
            return currentVIPItemModel.DailyRewardItems;
        }
    }

    public ObservableList<RewardItemModel> PackageAwardList
    {
        get
        {
            return currentVIPItemModel.PackageAwardList;
        }
    }

    public bool CanGetReward
    {
        get { return currentVIPItemModel.CanGetReward; }
    }

    public bool EnableDailyFinger
    {
        get { return currentVIPItemModel.EnableDailyFinger; }
    }

    public bool EnableBuyFinger
    {
        get { return currentVIPItemModel.EnableBuyFinger; }
    }

    public string CurrentVipTitle
    {
        get
        {
            return currentVIPItemModel.VipTitle;
        }
    }

    public int CurrentIndexVipLevel
    {
        get
        {
            // This is the VipLevel of the current entry's NestVipData, not the player's level.
            // CurrentVIPLevel below reads the player's own level.
            return currentVIPItemModel.NestVipData.VipLevel;
        }
    }

    public int CurrentVIPLevel
    {
        get
        {
            return playerMsg.VipLevel;
        }
    }

    public int PayDoneCount
    {
        get
        {
            return currentVIPItemModel.NestMissionMessage.CurrentValue;
        }
    }

    public string RemainNeedPayCount
    {
        get
        {
            // The target level is the player's level plus one, clamped between 1 and the last
            // entry's level. With a last level of 5, level 0 targets 1 and level 5 stays at 5. The
            // remaining amount is NeedPayCount minus the paid amount, floored at 0, so 100 needed
            // and 30 paid gives 70. The remaining amount and the target level are passed to the
            // RemainPayDesc hint text in that order.
            int maxVipLevel = gsm.VipItemModelList.Last().VipLevel;
            int tempVipLevel = Mathf.Clamp( CurrentVIPLevel + 1, 1, maxVipLevel );
            VipItemModel tempVipItemModel = gsm.VipItemModelDic[tempVipLevel];
            int stage = 0;
            if ( tempVipItemModel.NeedPayCount > tempVipItemModel.NestMissionMessage.CurrentValue )
                stage = tempVipItemModel.NeedPayCount - tempVipItemModel.NestMissionMessage.CurrentValue;
            return string.Format( GameDataSet.GetHintText( "RemainPayDesc" ), stage, tempVipLevel );
        }
    }

    public int NeedPayCount
    {
        get
        {
            int maxVipLevel = gsm.VipItemModelList.Last().VipLevel;
            // Uses the same target-level rule as RemainNeedPayCount.
            int tempVipLevel = Mathf.Clamp( CurrentVIPLevel + 1, 1, maxVipLevel );
            VipItemModel tempVipItemModel = gsm.VipItemModelDic[tempVipLevel];
            return tempVipItemModel.NeedPayCount;
        }
    }

    public float PayProgress
    {
        get
        {
            int maxVipLevel = gsm.VipItemModelList.Last().VipLevel;
            int tempVipLevel = Mathf.Clamp( CurrentVIPLevel + 1, 1, maxVipLevel );
            VipItemModel tempVipItemModel = gsm.VipItemModelDic[tempVipLevel];
            int tempCurrentValue = tempVipItemModel.NestMissionMessage.CurrentValue;
            // A paid amount of zero returns 0.001 rather than 0. Otherwise the result is paid
            // divided by NeedPayCount, so 30 of 100 gives 0.3, and a paid amount above the
            // requirement gives a value above 1.
            if ( tempCurrentValue == 0 )
                return 0.001f;
            return tempVipItemModel.NestMissionMessage.CurrentValue * 1.0f / NeedPayCount;
        }
    }

    public string PayProgressDesc
    {
        get
        {
            int maxVipLevel = gsm.VipItemModelList.Last().VipLevel;
            int tempVipLevel = Mathf.Clamp( CurrentVIPLevel + 1, 1, maxVipLevel );
            VipItemModel tempVipItemModel = gsm.VipItemModelDic[tempVipLevel];
            int tempCurrentValue = tempVipItemModel.NestMissionMessage.CurrentValue;
            // The shown paid amount is capped at NeedPayCount, so 150 paid against 100 needed
            // displays "100/100".
            return string.Format( "{0}/{1}", Mathf.Min( tempCurrentValue, NeedPayCount ), NeedPayCount );
        }
    }

    public bool CanGetAward
    {
        // True for every mission state except Uncompleted.
        get { return !( currentVIPItemModel.NestMissionMessage.State == MissionState.Uncompleted ); }
    }

    /// <summary>
    /// 获得当日活动
    /// </summary>
    public bool IsGetDialyAward
    {
        get
        {
            // Uses the player's level as a list index, clamped to the list bounds; with six
            // entries, level 9 reads index 5. It checks the player's own entry, not the selected
            // tab.
            int tempVipLevel = Mathf.Clamp( CurrentVIPLevel, 0, gsm.VipItemModelList.Count - 1 );
            return gsm.VipItemModelList[tempVipLevel].NestMissionMessage.State == MissionState.Claimed;
        }
    }

    public bool AlreadyBuyPackage
    {
        get { return currentVIPItemModel.AlreadyBuyPackage; }
    }

    public ObservableList<VipItemModel> VipItemModelList
    {
        get
        {
            return gsm.VipItemModelList;
        }
    }

    #endregion 属性

    #region Command

    public ICommand GotoPayCommand
    {
        get;
        private set;
    }

    public ICommand ExitVIPPanelCommand
    {
        get;
        private set;
    }

    public ICommand ClaimDailyCommand
    {
        get;
        private set;
    }

    public ICommand ClaimPackageCommand
    {
        get;
        private set;
    }

    public ICommand LeftScrollCommand
    {
        get;
        private set;
    }

    public ICommand RightScrollCommand
    {
        get;
        private set;
    }

    public ICommand VipATabCommand
    {
        get;
        private set;
    }

    public ICommand VipBTabCommand
    {
        get;
        private set;
    }

    public ICommand VipCTabCommand
    {
        get;
        private set;
    }

    public ICommand VipDTabCommand
    {
        get;
        private set;
    }

    public ICommand VipETabCommand
    {
        get;
        private set;
    }

    public ICommand VipFTabCommand
    {
        get;
        private set;
    }

    #endregion Command

    private GameStateManager gsm;
    private PlayerMessage playerMsg;
    private VipItemModel currentVIPItemModel;
    private int currentIndex;
    private int nextLevel;
    private VipTabState currentVipTabState;

    #region MonoBehaviour Function

    private void Start()
    {
        gsm = GameStateManager.Instance;
        playerMsg = PlayerCharacter.Instance.PlayerMsg;
        GameDataManager gdm = GameDataManager.GetInstance();
        currentIndex = 0;

        ExitVIPPanelCommand = new RelayCommand( ExitCurrentPanel );
        GotoPayCommand = new RelayCommand( GotoShopPanel );
        // The second delegate decides whether each scroll command can run; see CanLeftScroll and
        // CanRightScroll.
        LeftScrollCommand = new RelayCommand( LeftScrollHandler, CanLeftScroll );
        RightScrollCommand = new RelayCommand( RightScrollHandler, CanRightScroll );

        VipATabCommand = new RelayCommand( ClickVipAAction );
        VipBTabCommand = new RelayCommand( ClickVipBAction );
        VipCTabCommand = new RelayCommand( ClickVipCAction );
        VipDTabCommand = new RelayCommand( ClickVipDAction );
        VipETabCommand = new RelayCommand( ClickVipEAction );
        VipFTabCommand = new RelayCommand( ClickVipFAction );
        BindUtility.AddSource( this, GameVIPViewModelString );
        // This is checked before the AddSource call below, so it records whether the shared source
        // was absent beforehand. OnDestroy removes the source only in that case, leaving it in
        // place for whoever registered it first.
        addedGameStateSource = BindingManager.Instance != null && BindingManager.Instance.GetSource("GameStateManager") == null;
        BindUtility.AddSource( GameStateManager.Instance, "GameStateManager" );

        // The claim and purchase reply handlers are attached in EnterVIPPanel and detached in
        // ExitVIPPanel, so they run only while the screen is active.
        ScreenStates.RegisterStateEvent( "VIPPanel", EnterVIPPanel, ExitVIPPanel );
        playerMsg.PropertyChanged += PlayerMsgPropertyChanged;
        playerMsg.PaymentState.PropertyChanged += OnPaymentStatePropertyChanged;

        // Red points for unclaimed daily rewards are marked once, at startup.
        LoadData();


        var service = ClientService.Instance;
    }

    private void OnDestroy()
    {
        var service = ClientService.Instance;
        if ( service != null )
        {
            // Covers the case where the object is destroyed while the claim handler is still
            // attached.
            service.ReplyClaimVipRewardEvent -= OnReplyClaimVipRewardEvent;
        }

        if ( playerMsg != null )
        {
            playerMsg.PropertyChanged -= PlayerMsgPropertyChanged;
            playerMsg.PaymentState.PropertyChanged -= OnPaymentStatePropertyChanged;
        }
        ScreenStates.UnregisterStateEvent( "VIPPanel", EnterVIPPanel, ExitVIPPanel );
        BindUtility.RemoveSource( this );
        // The shared source is removed only if this view model added it.
        if ( addedGameStateSource )
            BindUtility.RemoveSource( GameStateManager.Instance );
    }
    #endregion MonoBehaviour Function

    #region Public Function

    public void EnterVIPPanel()
    {
        var service = ClientService.Instance;
        if ( service != null )
        {
            // Each entry adds one more subscription, so ExitVIPPanel has to run between two
            // entries or every reply would reach the handlers twice.
            service.ReplyClaimVipRewardEvent += OnReplyClaimVipRewardEvent;
            service.ReplyBuyShopItemEvent += OnReplyBuyShopItemEvent;
        }

        // Reselects the tab for the player's current level, then raises change notices for the two
        // payment properties.
        UpdateVIPInfoWithCurrentIndex();
        NotifyPropertyChanged( "RemainNeedPayCount" );
        NotifyPropertyChanged( "PayProgress" );
    }

    private void ExitVIPPanel()
    {
        var service = ClientService.Instance;
        if ( service != null )
        {
            service.ReplyClaimVipRewardEvent -= OnReplyClaimVipRewardEvent;
            service.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
        }

        if ( currentVIPItemModel != null )
        {
            // Clears the current entry's finger hints when the screen is left.
            currentVIPItemModel.pakcageFingerLocked = false;
            currentVIPItemModel.EnableDailyFinger = false;
        }
    }
    #endregion Public Function

    #region Private Function

    #region Player Message Changed Handler

    private void PlayerMsgPropertyChanged( object sender, string propertyName )
    {
        if ( propertyName == "VipLevel" )
        {
            // A level change can alter which entries give rewards, so every entry refreshes its
            // reward state before rewards are collected for the new level and the tab is
            // reselected.
            foreach ( VipItemModel temp in gsm.VipItemModelList )
            {
                temp.UpdateGetRewardState();
            }
            InstanceManager.Instance.collectReward.CollectVipRewardItem( CurrentVIPLevel );

            UpdateVIPInfoWithCurrentIndex();
        }
    }

    private void OnPaymentStatePropertyChanged( object sender, string propertyName )
    {
        if ( propertyName == "PackageFlag" )
        {
            // Each entry refreshes its package state, then the bound purchase flag is re-read.
            foreach ( VipItemModel temp in gsm.VipItemModelList )
            {
                temp.UpdatePackageState();
            }

            NotifyPropertyChanged( "AlreadyBuyPackage" );
        }
    }

    #endregion Player Message Changed Handler

    #region Mission State Changed Handler

    private void OnReplyClaimVipRewardEvent( MissionResult result )
    {
        if ( result == MissionResult.Success )
        {
            CollectRewardViewModel tempCollectReward = InstanceManager.Instance.collectReward;
            // On success, the selected entry's daily rewards are shown as collected, all bound
            // properties refresh and the daily finger hint moves on. The entry used is whichever
            // one is selected when the reply arrives.
            tempCollectReward.CollectRewardItems( currentVIPItemModel.DailyRewardItems );
            NotifyAllPropertiesChanged();
            currentVIPItemModel.EnableDailyFinger = false;
            currentVIPItemModel.ForceNextFingerState();
        }
        else
        {
            // Any other result shows that result's hint text as a toast, provided the instance
            // manager exists.
            InstanceManager tempIns = InstanceManager.Instance;
            if ( tempIns )
                tempIns.toast.ShowGeneralText( GameDataSet.Instance.GetMissionResultHintText( result ) );
        }
    }

    private void OnReplyBuyShopItemEvent( InventoryResult result, int id, string error )
    {
        if ( result != InventoryResult.Success )
            return;

        GameDataSet gds = GameDataSet.Instance;

        // Maps the shop item id to an item id, then to package data. A purchase with no package
        // data returns without collecting anything.
        string itemId = gds.GetShopItemData( id ).ItemRef.ItemID;
        PackageItemData tempPackageItemData = gds.GetPackageItemData( itemId );
        if ( tempPackageItemData == null )
            return;

        InstanceManager.Instance.collectReward.CollectRewardItems( tempPackageItemData.Data );
    }

    #endregion Mission State Changed Handler

    // 内部业务逻辑代码
    private void UpdateVIPInfoWithCurrentIndex()
    {
        // The selection has to happen first, because ForceNextFingerState runs on the newly
        // selected entry.
        InitCurrentVIPItem();
        currentVIPItemModel.ForceNextFingerState();
    }

    private void InitCurrentVIPItem()
    {
        PlayerMessage tempPlayerMsg = PlayerCharacter.Instance.PlayerMsg;
        int tempIndex = 0;
        if ( tempPlayerMsg != null )
        {
            // With no player message the index stays 0 and the Vip0 tab is chosen. Levels outside
            // 0 to 5 also fall back to that tab.
            tempIndex = tempPlayerMsg.VipLevel;
        }
        switch ( tempIndex )
        {
            case 0:
                ClickVipAAction();
                break;
            case 1:
                ClickVipBAction();
                break;
            case 2:
                ClickVipCAction();
                break;
            case 3:
                ClickVipDAction();
                break;
            case 4:
                ClickVipEAction();
                break;
            case 5:
                ClickVipFAction();
                break;
            default:
                ClickVipAAction();
                break;
        }
    }

    #region Handler

    private void LeftScrollHandler()
    {
        PlayConfirmAudio();
        SwitchPage.Invoke( true );
    }

    private bool CanLeftScroll()
    {
        // currentIndex is set to 0 in Start, so left scrolling starts out disabled.
        return currentIndex > 0;
    }

    private void RightScrollHandler()
    {
        PlayConfirmAudio();
        SwitchPage.Invoke( false );
    }

    private bool CanRightScroll()
    {
        // Allowed while currentIndex is below the last list index; with six entries, indices 0
        // through 4 allow it.
        return currentIndex < GameStateManager.Instance.VipItemModelList.Count - 1;
    }

    private void GotoShopPanel()
    {
        PlayConfirmAudio();
        // Opens the shop on the diamond page.
        InstanceManager.Instance.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopDiamond;
        ScreenManagerEx.Instance.PushState( "ShopPanel" );
    }

    private void ExitCurrentPanel()
    {
        PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    private void PlayConfirmAudio()
    {
        if ( GameAudioManager.GetInstance() )
        {
            GameAudioManager.GetInstance().PlaySingleAudio( AudioName.Confirm_Click );
        }
    }

    private void PlayExitAudio()
    {
        if ( GameAudioManager.GetInstance() )
        {
            GameAudioManager.GetInstance().PlaySingleAudio( AudioName.Exit_Click );
        }
    }

    #endregion Handler

    #region Vip Info Change

    private void LoadData()
    {
        foreach ( VipItemModel model in gsm.VipItemModelList )
        {
            // An entry gets a red point only when it can give a reward, is done and its daily
            // award has not been taken.
            if ( model.CanGetReward && model.IsDone && !model.IsGetDialyAward )
            {
                RedPointUtility.AddItem( BaseNodeType.VIPDailyReward, model );
            }
        }
    }

    private void ClaimDailyAction( VipItemModel itemModel )
    {
        // Delegates to the entry's own command, so the claim itself is handled by VipItemModel.
        itemModel.ClaimDailyCommand.Execute();
    }

    private void ClaimPackageAction( VipItemModel itemModel )
    {
        itemModel.ClaimPackageCommand.Execute();
    }

    // 业务逻辑
    private void ClickVipAAction()
    {
        // Each tab action reads a fixed list position: A reads index 0 and B to F read indices 1
        // to 5.
        currentVIPItemModel = gsm.VipItemModelList[0];
        VipItemModel currentItem = currentVIPItemModel;     //中间变量用以解决闭包

        // The claim commands are rebuilt on every switch so that they act on the entry captured
        // here.
        ClaimDailyCommand = new RelayCommand( () => { ClaimDailyAction( currentItem ); } );
        ClaimPackageCommand = new RelayCommand( () => { ClaimPackageAction( currentItem ); } );

        // Refreshes every bound property, so bindings pick up the new entry and the new commands.
        NotifyAllPropertiesChanged();
    }

    // 业务逻辑
    private void ClickVipBAction()
    {
        // Same steps as ClickVipAAction, using list index 1.
        currentVIPItemModel = gsm.VipItemModelList[1];
        VipItemModel currentItem = currentVIPItemModel;

        ClaimDailyCommand = new RelayCommand( () => { ClaimDailyAction( currentItem ); } );
        ClaimPackageCommand = new RelayCommand( () => { ClaimPackageAction( currentItem ); } );

        NotifyAllPropertiesChanged();
    }

    // 业务逻辑
    private void ClickVipCAction()
    {
        // Same steps as ClickVipAAction, using list index 2.
        currentVIPItemModel = gsm.VipItemModelList[2];
        VipItemModel currentItem = currentVIPItemModel;

        ClaimDailyCommand = new RelayCommand( () => { ClaimDailyAction( currentItem ); } );
        ClaimPackageCommand = new RelayCommand( () => { ClaimPackageAction( currentItem ); } );

        NotifyAllPropertiesChanged();
    }

    // 业务逻辑
    private void ClickVipDAction()
    {
        // Same steps as ClickVipAAction, using list index 3.
        currentVIPItemModel = gsm.VipItemModelList[3];
        VipItemModel currentItem = currentVIPItemModel;

        ClaimDailyCommand = new RelayCommand( () => { ClaimDailyAction( currentItem ); } );
        ClaimPackageCommand = new RelayCommand( () => { ClaimPackageAction( currentItem ); } );

        NotifyAllPropertiesChanged();
    }

    // 业务逻辑
    private void ClickVipEAction()
    {
        // Same steps as ClickVipAAction, using list index 4.
        currentVIPItemModel = gsm.VipItemModelList[4];
        VipItemModel currentItem = currentVIPItemModel;

        ClaimDailyCommand = new RelayCommand( () => { ClaimDailyAction( currentItem ); } );
        ClaimPackageCommand = new RelayCommand( () => { ClaimPackageAction( currentItem ); } );

        NotifyAllPropertiesChanged();
    }

    // 业务逻辑
    private void ClickVipFAction()
    {
        // Same steps as ClickVipAAction, using list index 5.
        currentVIPItemModel = gsm.VipItemModelList[5];
        VipItemModel currentItem = currentVIPItemModel;

        ClaimDailyCommand = new RelayCommand( () => { ClaimDailyAction( currentItem ); } );
        ClaimPackageCommand = new RelayCommand( () => { ClaimPackageAction( currentItem ); } );

        NotifyAllPropertiesChanged();
    }

    #endregion Vip Info Change

    #region Pop VIP

    // 外部强制顶弹
    private void BeginGamePop()
    {
        // While the tutorial is enabled, the VIP pop is recorded as shown without opening the
        // screen.
        if ( TutorialGuideManagerZMCYB.Instance.CheckTutorialEnabled() )
        {
            GameStateManager.Instance.AddPopItemState( BeginGamePopItem.VIPPopItem );
            return;
        }
        // Once the pop has been recorded, later calls return here without opening the screen
        // again.
        if ( GameStateManager.Instance.CheckHasPoped( BeginGamePopItem.VIPPopItem ) )
        {
            return;
        }
        // The pop is recorded before the push, so a repeat call stops at the check above.
        GameStateManager.Instance.AddPopItemState( BeginGamePopItem.VIPPopItem );

        ScreenManagerEx.Instance.PushState( "VIPPanel" );
    }

    #endregion Pop VIP

    #endregion Private Function
}
