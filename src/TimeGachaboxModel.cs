/*
 * Drives one timed gacha box slot in the UI from a GachaboxSlotState and the TimeGachaboxConfig
 * for its box type. Property changes on the state are turned into notifications for the derived
 * flags. State changes also re-run CheckRedPoint, which adds or removes this model as a red-point
 * item. The claim command routes by occupancy and state: an empty slot leads to the endless panel,
 * a pending box is paid for or started, and a complete one is claimed. Otherwise PayGachabox
 * offers to skip the wait for a currency cost. UpdateCountDown requests the remaining time from
 * the server, and FormatCountDown renders a remaining time into CountDown.
 */
using System;
using Gravity;
using Gravity.DataBinding;
using Gravity.DravoRo;

public class TimeGachaboxModel : BindableObject
{
    public TimeGachaboxModel(GachaboxSlotState state)
    {
        nestState = state;
        nestConfig = GameDataSet.Instance.GetTimeGachaboxConfig(state.GachaboxType);
        ClaimCommnad = new RelayCommand(ClaimGachabox);
        RuleCommand = new RelayCommand(OpenGachaBoxRule);
        // Sends a view-ad request for this slot's item ID to the server service.
        ViewAdsCommand = new RelayCommand(()=> { ClientService.Instance.ServerService.ViewAdTimeGachabox(nestState.ItemID); }, () =>
        {
            AdvertisementItem item = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.CutdownEndlessBoxCountdown);
            AdvertisementItemModel model;
            if (!GameStateManager.Instance.AdItemModelDic.TryGetValue(item.ItemID, out model))
            {
                return false;
            }
            return false;
        });

        // The subscription keeps the red point in step with later state changes, and the direct
        // call sets it for the initial state.
        nestState.PropertyChanged += StatePropertyChanged;
        CheckRedPoint();
    }

    #region Properties
    public int ClickOpenButton
    {
        get
        {
            return this.clickOpenButton;
        }
        set
        {
            this.SetProperty<int>(ref this.clickOpenButton, value, "ClickOpenButton");
        }
    }

    /// <summary>
    /// Exposes the box state as its enum's int value; OpenState returns the same number.
    /// </summary>
    public int TutorialCondition
    {
        get 
        {
            return (int)(nestState.State);
        }
    }

    public GachaboxSlotState NestState
    {
        get
        {
            return nestState;
        }
    }

    public TimeGachaboxConfig NestConfig
    {
        get
        {
            return nestConfig;
        }
    }

    public string TotalTime
    {
        get
        {
            // Formats the full configured duration with unwrapped hours: 90 minutes gives 01:30:00
            // and 30 hours gives 30:00:00.
            var total = nestConfig.countDown;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)(total).TotalHours, total.Minutes, total.Seconds);
        }
    }

    public string CountDown
    {
        get
        {
            return countDown;
        }
        set
        {
            SetProperty(ref countDown, value, "CountDown");
        }
    }

    public GachaboxOpenState GachaboxState
    {
        get
        {
            return nestState.State;
        }
    }

    public bool CanClaim
    {
        get
        {
            // True only in the Complete state, which is the same test CanGetReward uses.
            return nestState.State == GachaboxOpenState.Complete;
        }
    }

    public bool IsOwnItem
    {
        get
        {
            return nestState.IsOccupy;
        }
    }

    public bool IsPendingState
    {
        get
        {
            return nestState.State == GachaboxOpenState.Pending;
        }
    }

    public bool IsCountdown
    {
        get
        {
            return nestState.State == GachaboxOpenState.Countdown;
        }
    }

    public bool IsViewAds
    {
        get
        {
            return false;
        }
    }

    public bool CanGetReward
    {
        get
        {
            return nestState.State == GachaboxOpenState.Complete;
        }
    }

    public int OpenState
    {
        get
        {
            return (int)nestState.State;
        }
    }

    public int Price
    {
        get
        {
            return nestConfig.payment.Price;
        }
    }

    public string CostDesc
    {
        get
        {
            string currency = PlayerCharacter.ConvertMoneyTypeToIconName(nestConfig.payment.Currency);

            var text = GameDataSet.GetHintText("BtnBuyEmojiText");

            // The hint text is used as a format string, with the currency icon name as argument 0
            // and the price as argument 1.
            return string.Format(text, currency, Price);
        }
    }

    public string CurrencyIcon
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(nestConfig.payment.Currency);
        }
    }

    #endregion


    public ICommand ClaimCommnad { get; private set; }

    public ICommand RuleCommand { get; private set; }

    public ICommand ViewAdsCommand { get; private set; }

    private void StatePropertyChanged(object sender, string propertyName)
    {
        // Maps the state's property names to the derived properties that read them. A State change
        // raises every state-based flag and re-runs CheckRedPoint. IsOccupy and IsViewAd changes
        // only raise notifications.
        if (propertyName == "IsOccupy")
        {
            NotifyPropertyChanged("IsOwnItem");
            NotifyPropertyChanged("IsViewAds");
        }
        else if (propertyName == "State")
        {
            NotifyPropertyChanged("IsPendingState");
            NotifyPropertyChanged("CanClaim");
            NotifyPropertyChanged("IsCountdown");
            NotifyPropertyChanged("CanGetReward");
            NotifyPropertyChanged("OpenState");

            NotifyPropertyChanged("GachaboxState");
            NotifyPropertyChanged("TutorialCondition");
            NotifyPropertyChanged("IsViewAds");
            CheckRedPoint();
        }
        else if (propertyName == "IsViewAd")
        {
            NotifyPropertyChanged("IsViewAds");
        }
    }

    public void UpdateCountDown()
    {
        // No request is sent outside the Countdown state. Free and normal slots use different
        // server calls, and purchase slots send none.
        if (nestState.State != GachaboxOpenState.Countdown)
        {
            return;
        }

        IServerService service = ClientService.Instance.ServerService;

        switch(nestState.Slot)
        {
            case TimeGachaboxSlot.FreeSlot:
                {
                    service.GetFreeSlotGachaboxCountDown(nestState.ItemID);
                }
                break;
            case TimeGachaboxSlot.NormalASlot:
            case TimeGachaboxSlot.NormalBSlot:
            case TimeGachaboxSlot.NormalCSlot:
            case TimeGachaboxSlot.NormalDSlot:
                {
                    service.GetNormalSlotGachaboxCountDown(nestState.ItemID);
                }
                break;
            case TimeGachaboxSlot.PurchaseASlot:
            case TimeGachaboxSlot.PurchaseBSlot:
                break;
            default:
                break;
        }
    }

    public void FormatCountDown( TimeSpan remainTime )
    {
        // Pending shows the full configured time and Complete shows zero. Both then return at the
        // next check, so remainTime is used only while counting down. Any other state leaves
        // CountDown unchanged.
        if (nestState.State == GachaboxOpenState.Pending)
        {
            CountDown = TotalTime;
        }
        else if (nestState.State == GachaboxOpenState.Complete)
        {
            CountDown = "00:00:00";
        }

        if (nestState.State != GachaboxOpenState.Countdown)
        {
            return;
        }

        // Hours are not wrapped at a day, so 25 h 5 min 0 s reads 25:05:00.
        CountDown = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)(remainTime).TotalHours, remainTime.Minutes, remainTime.Seconds);
    }

    private void OpenGachaBoxRule()
    {
        // Only the free slot and the two purchase slots have rule text; normal slots show nothing.
        switch (nestState.Slot)
        {
            case TimeGachaboxSlot.FreeSlot:
                {
                    InstanceManager.Instance.ruleViewModel.PopRuleMessageBox(GameDataSet.GetHintText("GachaBoxRule_Free"));
                }
                break;
            case TimeGachaboxSlot.PurchaseASlot:
                {
                    InstanceManager.Instance.ruleViewModel.PopRuleMessageBox(GameDataSet.GetHintText("GachaBoxRule_Gold"));
                }
                break;
            case TimeGachaboxSlot.PurchaseBSlot:
                {
                    InstanceManager.Instance.ruleViewModel.PopRuleMessageBox(GameDataSet.GetHintText("GachaBoxRule_Diamond"));
                }
                break;
            default:
                break;
        }
    }

    private void ClaimGachabox()
    {
        // The sound plays before any checks, so it is heard even when the tap ends in the locked
        // toast.
        PlayPayAudio();

        var service = ClientService.Instance;
        var tutorial = TutorialGuideManagerZMCYB.Instance;
        // An unoccupied slot shows a hint while endless mode is locked. Otherwise it opens the
        // endless panel instead of acting on the box.
        if (!nestState.IsOccupy && !tutorial.CheckIsUnlocked(ConditionTutorialStage.UnlockEndlessMode))
        {
            InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("EndlessTreasureLocked"));
            return;
        }

        if (!nestState.IsOccupy)
        {
            ScreenManagerEx.Instance.PushState("EndlessPanel");
            return;
        }

        // Bumping then resetting the counter leaves it at 0 while passing two changes through
        // SetProperty, giving bindings a per-tap pulse. This only happens for occupied slots.
        this.ClickOpenButton++;
        this.ClickOpenButton = 0;

        if (IsPendingState)
        {
            // A pending box is paid for in purchase slots and has its countdown started in normal
            // slots. A pending free slot does nothing here.
            switch (nestState.Slot)
            {
                case TimeGachaboxSlot.PurchaseASlot:
                case TimeGachaboxSlot.PurchaseBSlot:
                    {
                        service.ServerService.PayTimeGachabox(nestState.ItemID);
                    }
                    break;
                case TimeGachaboxSlot.NormalASlot:
                case TimeGachaboxSlot.NormalBSlot:
                case TimeGachaboxSlot.NormalCSlot:
                case TimeGachaboxSlot.NormalDSlot:
                    {
                        service.ServerService.StartTimeGachaboxCountdown(nestState.ItemID);
                    }
                    break;
                default:
                    break;
            }
        }
        else if (CanClaim)
        {
            service.ServerService.ClaimTimeGachabox(nestState.ItemID);
        }
        else
        {
            // Reached only when the box is neither Pending nor Complete, so inside PayGachabox
            // only its Countdown branch or its early return can apply.
            PayGachabox();
        }
    }

    private void PayGachabox()
    {
        MessageBoxManager.MessageBoxArgs arg = new MessageBoxManager.MessageBoxArgs();

        string str;

        float totalUnlockTime;
        int totalNeedGold;

        string goldIconName = PlayerCharacter.ConvertMoneyTypeToIconName(nestConfig.unitPayment.Currency);

        if (nestState.State == GachaboxOpenState.Countdown)
        {
            // Remaining time is the configured duration minus the time since StartTime, and the
            // cost rounds up. For example, 60 configured minutes with 45.5 passed leaves 14.5; at
            // a unit price of 2 that costs 29 and is shown as 15 minutes.
            var passedOpenTime = TimeUtility.Now() - nestState.StartTime;
            var remainTime = nestConfig.countDown - passedOpenTime;

            totalUnlockTime = (float)remainTime.TotalMinutes;
            totalNeedGold = UnityEngine.Mathf.CeilToInt(totalUnlockTime * nestConfig.unitPayment.Price);
            str = GameDataSet.GetHintText("EndlessGachaboxOpenSecond");
            arg.messageText = string.Format(str, UnityEngine.Mathf.CeilToInt((float)remainTime.TotalMinutes), goldIconName, totalNeedGold).ToString();

            arg.titleText = GameDataSet.GetHintText("Messagebox_Tip_TitleText");
            arg.noText = GameDataSet.GetHintText("Btn_Text_Wait");
            arg.yesText = GameDataSet.GetHintText("Btn_Text_Confirm");
        }
        else if (nestState.State == GachaboxOpenState.Pending)
        {
            // A pending box charges for the whole duration rounded up, while the message shows the
            // minutes truncated. For example, 90.5 minutes at a unit price of 2 costs 181 and
            // reads as 90.
            totalUnlockTime = (float)nestConfig.countDown.TotalMinutes;
            totalNeedGold = UnityEngine.Mathf.CeilToInt(totalUnlockTime * nestConfig.unitPayment.Price);
            str = GameDataSet.GetHintText("EndlessGachaboxPayUnlock");
            arg.messageText = string.Format(str, (int)nestConfig.countDown.TotalMinutes, goldIconName, totalNeedGold).ToString();

            arg.titleText = GameDataSet.GetHintText("Messagebox_Tip_TitleText");
            arg.noText = GameDataSet.GetHintText("Btn_Text_Wait");
            arg.yesText = GameDataSet.GetHintText("Btn_Text_Confirm");
        }
        else
        {
            return;
        }

        // Payment is requested only after the player picks Yes in the message box; any other
        // result sends nothing.
        arg.resultCallback = OnPayGachabox;

        MessageBoxManager.Instance.Open("GeneralTextMessagebox", arg);
    }

    private void OnPayGachabox(MessageBoxResult result)
    {
        if (result == MessageBoxResult.Yes)
        {
            ClientService.Instance.ServerService.PayTimeGachabox(nestState.ItemID);
        }
    }

    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance() != null)
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayPayAudio()
    {
        if (GameAudioManager.GetInstance() != null)
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    /// <summary>
    /// Collect boxes show a red point when held and not counting down; free boxes whenever not
    /// counting down; other types only when the reward can be taken.
    /// </summary>
    private void CheckRedPoint()
    {
        // Runs from the constructor and after every State change. AddItem and RemoveItem are both
        // keyed by this model instance.
        if (nestConfig.type == TimeGachaboxType.CollectGachabox)
        {
            if (IsOwnItem && !IsCountdown)
            {
                RedPointUtility.AddItem(BaseNodeType.TimeGachaboxItem, this);
            }
            else
            {
                RedPointUtility.RemoveItem(BaseNodeType.TimeGachaboxItem, this);
            }
        }
        else if (nestConfig.type == TimeGachaboxType.FreeGachabox)
        {
            if (IsCountdown)
            {
                RedPointUtility.RemoveItem(BaseNodeType.TimeGachaboxItem, this);
            }
            else
            {
                RedPointUtility.AddItem(BaseNodeType.TimeGachaboxItem, this);
            }
        }
        else
        {
            if (CanGetReward)
            {
                RedPointUtility.AddItem(BaseNodeType.TimeGachaboxItem, this);
            }
            else
            {
                RedPointUtility.RemoveItem(BaseNodeType.TimeGachaboxItem, this);
            }
        }
    }

    #region Private Field
    private GachaboxSlotState nestState;
    private TimeGachaboxConfig nestConfig;

    private int clickOpenButton;
    private string countDown;
    #endregion
}
