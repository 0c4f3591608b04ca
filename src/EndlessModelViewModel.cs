/*
 * Runs the endless-mode panel as a binding source: while the panel state is active it offers the
 * power-ups whose effect starts with the run, buys them one request at a time and tracks which can
 * be cancelled. Starting a run is a two-step exchange: the start command asks the server, and the
 * reply either fires the fly trigger or re-enables the button and shows an error box. The fly
 * command then records the chosen power-ups and loads the level after a delay. The CanStartEndless
 * flag links these steps and blocks a second start request until the reply or the scene load
 * clears it.
 */
using System.Collections;
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;

/// <summary>
/// Endless-mode panel: picks and buys the power-ups that start with the run, then asks the server to start a run and
/// loads the level after the fly animation.
/// </summary>
public class EndlessModelViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// Name under which this view model is registered as a binding source in Start.
    /// </summary>
    private const string EndlessModelViewModelString = "EndlessModelViewModel";
    private bool canStartEndless;
    /// <summary>
    /// Set in Start only when no PlayerInfo source existed yet, so OnDestroy removes a shared
    /// source only if this instance added it; the bag manager flag below works the same way.
    /// </summary>
    private bool addedPlayerInfoSource;
    private bool addedBagManagerSource;
    /// <summary>
    /// The power-up whose buy request is waiting for a reply; only one is tracked, so a second buy
    /// before the first reply replaces it.
    /// </summary>
    private GameShopPowerUpItemModel propItemModel;
    /// <summary>
    /// Filled once on the first panel enter and reused afterwards, because the fill step returns
    /// early when the list is not empty.
    /// </summary>
    private ObservableList<GameShopPowerUpItemModel> consumePropList;
    private int clickStartButton;

    /// <summary>
    /// Seconds between the fly command and the scene load, during which the event system is
    /// switched off.
    /// </summary>
    public float delayTime = 1.3f;
    AnimatorTrigger flyEvent = new AnimatorTrigger();

    public string EndlessLevelName = "ForestScene";

    private void Start()
    {
        CanStartEndless = true;
        propItemModel = null;
        consumePropList = new ObservableList<GameShopPowerUpItemModel>();
        // Clears selection and cancel state on every bag power-up so the panel starts with nothing
        // chosen.
        LoadData();

        StartEndlessCommand = new RelayCommand(EnterEndlessLevel);
        FlyCommand = new RelayCommand(StartEndlessLevelSuccess);
        ExitEndlessCommand = new RelayCommand(ExitCurrentPanel);
        LadderGroupCommand = new RelayCommand(EnterRankPanel);
		RelayCommand = new RelayCommand (OpenRelayAction);
        BindUtility.AddSource(this, EndlessModelViewModelString);
		// Checked before AddSource, so the flag is true only if the source was absent; with no
		// BindingManager it stays false and OnDestroy never removes the source.
		addedPlayerInfoSource = BindingManager.Instance != null && BindingManager.Instance.GetSource("PlayerInfo") == null;
		BindUtility.AddSource (PlayerCharacter.Instance, "PlayerInfo");
		addedBagManagerSource = BindingManager.Instance != null && BindingManager.Instance.GetSource("GameBagManager") == null;
		BindUtility.AddSource (BagManager.Instance, "GameBagManager");
        var screenManger = ScreenManagerEx.Instance;
        if(screenManger != null)
        {
            // Buy and cancel reply handlers are attached in the enter callback and detached in the
            // exit callback, so they only react while the panel is open.
            screenManger.RegisterStateEvent("EndlessPanel", EnterEndlessModelPanel, ExitEndlessModelPanel);
        }

        var ws = ClientService.Instance;
        if(ws != null)
        {
            // Unlike the buy events, this stays subscribed for the object's whole life, so a reply
            // after leaving the panel still runs the fly or error path.
            ws.ReplyStartEndlessLevelEvent += OnReplyStartEndlessLevelEvent;
        }
    }

    private void OnDestroy()
    {
        SetPowerUpItemCancelState(false);

        var ws = ClientService.Instance;
        if(ws != null)
        {
            ws.ReplyStartEndlessLevelEvent -= OnReplyStartEndlessLevelEvent;
            // Removing a handler that was never added has no effect on a C# event, so this works
            // even if the panel was never entered.
            ws.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
            ws.ReplyCancelBuyShopItemEvent -= OnReplyCancelBuyShopItemEvent;
        }

        if(ScreenManagerEx.Instance != null)
        {
            ScreenManagerEx.Instance.UnregisterStateEvent("EndlessPanel", EnterEndlessModelPanel, ExitEndlessModelPanel);
        }
        BindUtility.RemoveSource(this);
		// The shared sources are removed only if this view model added them.
		if (addedPlayerInfoSource)
			BindUtility.RemoveSource(PlayerCharacter.Instance);
		if (addedBagManagerSource)
			BindUtility.RemoveSource (BagManager.Instance);
    }

    private void EnterEndlessModelPanel()
    {
        propItemModel = null;
        var ws = ClientService.Instance;
        if(ws != null)
        {
            ws.ReplyBuyShopItemEvent += OnReplyBuyShopItemEvent;
            ws.ReplyCancelBuyShopItemEvent += OnReplyCancelBuyShopItemEvent;
        }
        SetPowerUpItemCancelState(false);
        // Cancel state is reset before the fill, so items kept from an earlier visit lose their
        // cancel option too.
        SetConsumePropItemListData();
    }

    private void ExitEndlessModelPanel()
    {
        // Only items on this panel's list are deselected; bag items with other effect
        // opportunities keep their state.
        foreach (GameShopPowerUpItemModel item in consumePropList)
        {
            item.IsSelected = false;
            item.EnableCancelBuy = false;
        }
        var ws = ClientService.Instance;
        if(ws != null)
        {
            ws.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
            ws.ReplyCancelBuyShopItemEvent -= OnReplyCancelBuyShopItemEvent;
        }
        propItemModel = null;
    }

    private void OnReplyStartEndlessLevelEvent(LevelResult result)
    {
        if(result == LevelResult.Success)
        {
            // CanStartEndless stays false on success and is set back to true only when
            // DelayLoadScene runs.
            flyEvent.SetTrigger();
        }
        else// 进不去,放开
        {
            CanStartEndless = true;
            ScreenStates.PopLevelResultMessagebox(result);
        }
    }

    private void OnReplyBuyShopItemEvent(InventoryResult result, int itemID, string error)
    {
        if(result == InventoryResult.Success)
        {
            // A successful reply with no pending item changes nothing here.
            if(propItemModel == null) return;
            // A reply for a different shop item still clears the pending item below without
            // selecting anything.
            if(itemID == propItemModel.ShopItemID)
            {
                propItemModel.SelectedCommand.Execute();
                propItemModel.EnableCancelBuy = true;
            }
            propItemModel = null;
        }
    }

    private void OnReplyCancelBuyShopItemEvent(InventoryResult result, int itemID)
    {
        if(result == InventoryResult.Success)
        {
            var bagNestManager = BagManager.Instance;
            // The reply carries a shop item ID while PowerUpItemDic is keyed by the underlying
            // item ID, so the shop data translates it; an ID missing from the dictionary is
            // ignored.
            var nestItem = GameDataSet.Instance.GetShopItemData(itemID);
            GameShopPowerUpItemModel modelData = null;
            if(!bagNestManager.PowerUpItemDic.TryGetValue(nestItem.ItemRef.ItemID, out modelData)) return;
            modelData.EnableCancelBuy = false;
        }
    }

	private void OpenRelayAction()
	{
		InstanceManager.Instance.relay.OpenCharacterRelay ();
	}

    private void StartEndlessLevelSuccess()
    {
        if(GameDataManager.GetInstance())
        {
            GameDataManager.GetInstance().statisticData.levelModel = GameLevelModeType.EndlessMode;
        }

		var pc = PlayerCharacter.Instance;
		pc.LastLadderGroup = pc.PlayerLadderGroup;

        // Rebuilt from scratch: each selected power-up is used once and recorded, so the list
        // holds only this run's selection.
        BagManager.Instance.ConsumePropList.Clear();
        foreach(GameShopPowerUpItemModel item in consumePropList)
        {
            if(item.IsSelected)
            {
                BagManager.Instance.UsePowerUpItem(item, 1);
                BagManager.Instance.ConsumePropList.Add(item);
            }
        }
        // Input stays off until DelayLoadScene turns it back on just before loading, so nothing
        // can be clicked during the fly delay.
        InstanceManager.Instance.eventSystem.SetActive(false);
        LoadScene();
    }

    #region Command

    /// <summary>
    /// 请求进入无尽模式
    /// </summary>
    private void EnterEndlessLevel()
    {
        PlayConfirmAudio();
        // The confirm sound plays even when a start request is already pending.
        if(!CanStartEndless) return;
        ClickStartButton++;
        ClickStartButton = 0;
        // Without a client service no request is sent and CanStartEndless stays true.
        if(ClientService.Instance == null) return;
        ClientService.Instance.ServerService.StartEndlessLevel();
        // Cleared here so repeated clicks send no more requests until the server reply or the
        // scene load re-enables starting.
        CanStartEndless = false;
    }

    private void LoadScene()
    {
        StartCoroutine(DelayLoadScene(EndlessLevelName));
    }
    #endregion

    #region Consume Prop
    /// <summary>
    /// 设置可以消耗道具
    /// </summary>
    private void SetConsumePropItemListData()
    {
        ObservableList<GameShopPowerUpItemModel> nestPropList = BagManager.Instance.PowerUpItemList;
        if(consumePropList.Count > 0) return;

        foreach(GameShopPowerUpItemModel item in nestPropList)
        {
            // Only items whose effect starts with the run are offered on this panel.
            if(item.NestPowerUpItemData.effectOpportunity != EffectOpportunity.GameBegin) continue;
            ConsumePropList.Add(item);
            // Each lambda captures its own local, so every command buys the item of its own
            // iteration.
            var tempItem = item;
            item.UsePowerUpCommand = new RelayCommand(() => { BuyConsumePropItem(tempItem); });
            // Both commands send the same buy request; this one also gives the binding a
            // can-execute check.
            item.InGameBuyCommand = new RelayCommand(() => { BuyConsumePropItem(tempItem); }, () => { return CanBuyProp(tempItem); });
        }
    }

    private bool CanBuyProp(GameShopPowerUpItemModel powerUpItem)
    {
        return true;
    }

    private void BuyConsumePropItem(GameShopPowerUpItemModel propItem)
    {
        // Stored before sending so the buy reply handler can match the returned shop item ID
        // against it.
        propItemModel = propItem;
        ClientService.Instance.ServerService.BuyShopItem(propItem.ShopItemID);
    }

    /// <summary>
    /// 加载道具数据
    /// </summary>
    private void LoadData()
    {
        var bagNestManager = BagManager.Instance;
        foreach(GameShopPowerUpItemModel item in bagNestManager.PowerUpItemList)
        {
            item.IsSelected = false;
        }
        SetPowerUpItemCancelState(false);
    }

    /// <summary>
    /// 设置道具已经购买状态
    /// </summary>
    private void SetPowerUpItemCancelState(bool isActive)
    {
        var bagNestManager = BagManager.Instance;
        foreach(GameShopPowerUpItemModel item in bagNestManager.PowerUpItemList)
        {
            item.EnableCancelBuy = isActive;
        }
    }

    #endregion

    private void ExitCurrentPanel()
    {
        PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    private void EnterRankPanel()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("RankPanel");
    }

    IEnumerator DelayLoadScene(string sceneName)
    {
        // With the default delayTime of 1.3, the level loads 1.3 seconds after the fly command
        // ran.
        yield return new WaitForSeconds(delayTime);
        // Ends the start block set when the request was sent, before the scene changes.
        CanStartEndless = true;
        InstanceManager.Instance.eventSystem.SetActive(true);
        SceneLoaderManager.LoadScene(sceneName);
    }
    
    private void PlayConfirmAudio()
    {
        if(GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
    }
    private void PlayExitAudio()
    {
        if(GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
    }

    public int EndlessUseHeart
    {
        get
        {
            return 30;
        }
    }

    public bool CanStartEndless
    {
        get { return canStartEndless; }
        set { SetProperty(ref canStartEndless, value); }
    }

    public int ClickStartButton
    {
        get { return clickStartButton; }
        set { SetProperty(ref clickStartButton, value); }
    }

    public ObservableList<GameShopPowerUpItemModel> ConsumePropList 
    {
        get { return consumePropList; }
        set { SetProperty(ref consumePropList, value); }
    }

    public AnimatorTrigger FlyEvent
    {
        get { return flyEvent; }
        set { SetProperty(ref flyEvent, value); }
    }
    

    public ICommand ExitEndlessCommand { get; private set; }
    public ICommand StartEndlessCommand { get; private set; }
    public ICommand LadderGroupCommand { get; private set; }
    public ICommand FlyCommand { get; private set; }
	public ICommand RelayCommand { get;private set;}
}
