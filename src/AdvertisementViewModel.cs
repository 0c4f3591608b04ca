/*
 * Manages rewarded video ads for free hearts, free gold and a free advanced gacha box: three
 * commands start a view request and a wait timeout, and OnReplyViewAdEvent ends the timeout,
 * collects rewards for some categories and refreshes the enable flags. A timer polled in Update
 * periodically requests ad countdowns from the server, and the reply formats each item's remaining
 * cool-down. The timeout opens a mask message box, and a scheduled action closes it after waitTime
 * seconds unless a reply stops it first. One instance is exposed through Instance, set in Awake
 * and cleared in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;


public class AdvertisementViewModel : BindableMonoBehaviour
{
	const string BindName = "AdvertisementViewModel";

	private bool enableFreeHeart;
	private bool enableFreeGold;
	private bool enableViewAdGachabox;
	private GameStateManager gsm;

	/// <summary>
	/// Non-null while a timeout is scheduled; StartTimeout uses it to ignore repeat calls and
	/// StopTimeout clears it.
	/// </summary>
	private IEnumerator timeoutTask = null;

    /// <summary>
    /// Seconds before WaitTimeoutShowVideoAd closes the mask; serialized, so it can be set on the
    /// scene object, 10 by default.
    /// </summary>
    [SerializeField]
    private float waitTime = 10f;

	/// <summary>
	/// Drives the periodic countdown query and flag refresh in Update.
	/// </summary>
	private Timer timer;

	public bool EnableAdBtns {
		get {
			return false;
		}
	}

	public bool EnableFreeHeart
    {
        get
        {
            return enableFreeHeart;
        }
        set
        {
            SetProperty(ref enableFreeHeart, value, "EnableFreeHeart");
        }
    }

    public bool EnableFreeGold
    {
        get
        {
            return enableFreeGold;
        }
        set
        {
            SetProperty(ref enableFreeGold, value, "EnableFreeGold");
        }
    }

    public bool EnableViewAdGachabox {
		get {
			return enableViewAdGachabox;
		}
		set {
			SetProperty(ref enableViewAdGachabox, value , "EnableViewAdGachabox");
		}
	}

	#region Commands
    public ICommand FreeHeartCommand
    {
        get;
        private set;
    }

    public ICommand FreeGoldCommand
    {
        get;
        private set;
    }

    public ICommand FreeAdvancedGachaboxCommand
    {
        get;
        private set;
    }
	#endregion

    private static AdvertisementViewModel instance;
    public static AdvertisementViewModel Instance 
    {
        get 
        {
            // Falls back to a scene search when Awake has not run yet or the instance was cleared
            // in OnDestroy.
            if (instance == null)
            {
                instance = FindObjectOfType<AdvertisementViewModel>();
            }
            return instance;
        }
    }

	void Awake() {
		instance = this;
	}

    void Start()
    {
		timer = new Timer(1f, false);
		timeoutTask = null;
		gsm = GameStateManager.Instance;

        // Each command calls ViewAd, which already starts the timeout, so the second StartTimeout
        // call returns early because timeoutTask is set; the can-execute check goes through
        // CanViewAd.
        FreeHeartCommand = new RelayCommand(
            () =>
            {
                ViewAd(AdCategory.FreeHeart);
				StartTimeout();
            },
			() => {
				return CanViewAd(AdCategory.FreeHeart);
			});

        FreeGoldCommand = new RelayCommand(
            () =>
            {
                ViewAd(AdCategory.FreeGold);
				StartTimeout();
            },
			() => {
				return CanViewAd(AdCategory.FreeGold);
			});

        FreeAdvancedGachaboxCommand = new RelayCommand(
            () =>
            {
                ViewAd(AdCategory.FreeAdvancedGachabox);
				StartTimeout();
            },
			() => {
				return CanViewAd(AdCategory.FreeAdvancedGachabox);
			});
        
        LoadData();

        // Each ad item model is registered only if GameStateManager has a model for its configured
        // item ID.
        AdvertisementItemModel adItem = GetAdvertisementItem(AdCategory.FreeGold);
        if (adItem != null)
        {
            BindUtility.AddSource(adItem, "ViewAdsFreeGold");
        }

        adItem = GetAdvertisementItem(AdCategory.FreeHeart);
        if (adItem != null)
        {
            BindUtility.AddSource(adItem, "ViewAdsFreeHeart");
        }

        adItem = GetAdvertisementItem(AdCategory.FreeAdvancedGachabox);
        if (adItem != null)
        {
            BindUtility.AddSource(adItem, "ViewAdsFreeAdvancedGachabox");
        }

        BindUtility.AddSource(this, BindName);

		// 广告查询事件回复
		ClientService.Instance.ReplyViewAdEvent += OnReplyViewAdEvent;
		ClientService.Instance.ReplyGetViewAdCountDownEvent += OnReplyGetViewAdCountDownEvent;
    }

    void OnDestroy()
    {
		// 查询回复
		ClientService.Instance.ReplyViewAdEvent -= OnReplyViewAdEvent;
		ClientService.Instance.ReplyGetViewAdCountDownEvent -= OnReplyGetViewAdCountDownEvent;

		// Stops any scheduled timeout without closing the mask, and also restores the sound
		// setting.
		StopTimeout(false);

        BindUtility.RemoveSource(this);

        AdvertisementItemModel adItem = GetAdvertisementItem(AdCategory.FreeGold);
        BindUtility.RemoveSource(adItem);
        adItem = GetAdvertisementItem(AdCategory.FreeHeart);
        BindUtility.RemoveSource(adItem);
        adItem = GetAdvertisementItem(AdCategory.FreeAdvancedGachabox);
        BindUtility.RemoveSource(adItem);
        instance = null;
    }

	void Update() {
		timer.Update();

		// Each time the timer ends, fresh countdowns are requested, the timer restarts, and the
		// three enable flags are recomputed.
		if (timer.IsEnd) {
			ClientService.Instance.ServerService.GetViewAdCountDown();
			timer.Reset();

			EnableFreeHeart = CheckEnableVideoAD(AdCategory.FreeHeart);
			EnableFreeGold = CheckEnableVideoAD(AdCategory.FreeGold);
			EnableViewAdGachabox = CheckEnableVideoAD(AdCategory.FreeAdvancedGachabox);
		}
	}

	public bool EnableInterstitialAD(string tag) {
		return false;
	}

	public bool EnableVideoAD(string tag) {
		return false;
	}

    private bool CanViewAd(AdCategory category) {
        AdvertisementItemModel adItemModel = GetAdvertisementItem(category);
        if (adItemModel == null) {
            return false;
        }

		// An ad can be viewed only when video ads are enabled for its unit, the item allows
		// viewing, and no cool-down countdown is running.
		return EnableVideoAD(adItemModel.AdsUnitID) && adItemModel.CanViewAdItem && !adItemModel.EnableCountDown;
    }

	private bool CheckEnableVideoAD(AdCategory category) {
		AdvertisementItemModel adItemModel = GetAdvertisementItem(category);
		if (adItemModel == null) {
			return false;
		}

		// Unlike CanViewAd, this ignores the item's view permission and countdown.
		return EnableVideoAD(adItemModel.AdsUnitID);
	}

    AdvertisementItemModel GetAdvertisementItem(AdCategory category)
    {
		Gravity.DravoRo.AdvertisementItem adItem = GameDataSet.Instance.GetAdvertisementItemData (category);
        AdvertisementItemModel adItemModel;
        // Config data gives the item ID for the category; null is returned when GameStateManager
        // holds no model for it.
        if (!gsm.AdItemModelDic.TryGetValue(adItem.ItemID, out adItemModel))
        {
            return null;
        }
        return adItemModel;
    }

    private void LoadData()
    {
    }

    /// <summary>
    /// 观看广告
    /// </summary>
    /// <param name="category">广告类别</param>
    public static void ViewAd(AdCategory category)
    {
		// The Instance getter may find and cache the scene object, so the instance field is set by
		// the time it is used below.
		if (Instance == null) {
			return;
		}
		instance.StartTimeout();
    }

	private void OnReplyGetViewAdCountDownEvent(bool result) {
		if (!result) {
			return;
		}
		FormatCountdown(AdCategory.FreeGold);
		FormatCountdown(AdCategory.FreeHeart);
		FormatCountdown(AdCategory.FreeAdvancedGachabox);
	}

	private void FormatCountdown(AdCategory category) {
		AdvertisementItem item = GameDataSet.Instance.GetAdvertisementItemData(category);
		// Items without an interval never get a countdown update.
		if (!item.EnableInterval) {
			return;
		}

		AdvertisementItemModel itemModel = gsm.AdItemModelDic[item.ItemID];

		// Any state other than CountDown hides the countdown.
		if (itemModel.NestState.ItemState != AdsItemSate.CountDown) {
			itemModel.EnableCountDown = false;
			return;
		}
		// Remaining time is CDTime minus the time elapsed since StartTime, e.g. a 2-hour CDTime
		// started 30 min 15 s ago leaves 1:29:45.
		TimeSpan timespan = TimeUtility.Now() - itemModel.NestState.StartTime;
		TimeSpan timespanResult = item.CDTime - timespan;

		// Hours come from TotalHours cast to int, so spans over a day are not wrapped; D2 pads
		// each part to at least two digits, giving 01:29:45 for that example.
		itemModel.Countdown = string.Format("{0:D2}:{1:D2}:{2:D2}" , (int)timespanResult.TotalHours , timespanResult.Minutes , timespanResult.Seconds);
		itemModel.EnableCountDown = true;
	}

	private void OnReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage replyMsg) {
		// On every reply the timeout and mask end and the orientation is forced back to portrait,
		// before the result is checked.
		StopTimeout(true);

		if (Screen.orientation != ScreenOrientation.Portrait) {
			Screen.orientation = ScreenOrientation.Portrait;
		}
		
		// Only finished views with a reply message change game state.
		if (result != ViewAdResult.Finished) {
			return;
		}

		if (replyMsg == null) {
			return;
		}
		// ClearLevelFailed resets the failure counter; FreeGold and FreeHeart collect the item's
		// configured rewards; other categories, including FreeAdvancedGachabox, only refresh the
		// flags.
		if (replyMsg.Category == AdCategory.ClearLevelFailed) {
			gsm.ClearLevelFailedCount = 0;
		}
        else if (replyMsg.Category == AdCategory.FreeGold || replyMsg.Category == AdCategory.FreeHeart) {
            AdvertisementItemModel item = GetAdvertisementItem(replyMsg.Category);

            List<Gravity.DravoRo.Reward> rewardItems = item.NestData.RewardItems;
            InstanceManager instance = InstanceManager.Instance;
            if (rewardItems != null && instance != null && instance.collectReward != null) {
                instance.collectReward.CollectRewardItems(rewardItems, null);
            }
        }

        // Flags and then all bound properties are refreshed so the buttons reflect the new state.
        EnableFreeHeart = CheckEnableVideoAD(AdCategory.FreeHeart);
        EnableFreeGold = CheckEnableVideoAD(AdCategory.FreeGold);
        EnableViewAdGachabox = CheckEnableVideoAD(AdCategory.FreeAdvancedGachabox);

		// 刷新视图
		NotifyAllPropertiesChanged();
	}

	//--------------------------
	//| 广告超时，更改广告状态并发送查询广告结果
	//

	/// <summary>
	/// 开始超时
	/// </summary>
	private void StartTimeout() {
		// A timeout already in progress is kept, so repeated calls do not stack tasks or masks.
		if (timeoutTask != null) {
			return;
		}

		MessageBoxManager messageBoxManager = MessageBoxManager.Instance;
		// The mask is opened only if a MaskMessageBox item is registered.
		if (messageBoxManager != null && messageBoxManager.GetMessageBoxItem("MaskMessageBox") != null) {
			MessageBoxManager.Instance.Open("MaskMessageBox" , new MessageBoxManager.MessageBoxArgs());
		}
		
		// The task reference is kept so StopTimeout can cancel it.
		timeoutTask = TimeService.Instance.CreateScheduledAction(WaitTimeoutShowVideoAd , TimeSpan.FromSeconds(waitTime));
		TimeService.Instance.StartTask(timeoutTask);
	}

	/// <summary>
	/// 超时后展示视频
	/// </summary>
	private void WaitTimeoutShowVideoAd() {
		// timeoutTask is not cleared here; only StopTimeout clears it.
		MessageBoxManager messageBoxManager = MessageBoxManager.Instance;
		if (messageBoxManager != null && messageBoxManager.GetMessageBoxItem("MaskMessageBox") != null) {
			MessageBoxManager.Instance.Close("MaskMessageBox", true);
		}
	}

	/// <summary>
	/// 停止超时，关闭等待超时
	/// </summary>
	/// <param name="closeMask">是否关闭局部遮盖.</param>
	private void StopTimeout(bool closeMask) {
        // closeMask is false from OnDestroy and true for ad replies.
        if (closeMask) {
            MessageBoxManager messageBoxManager = MessageBoxManager.Instance;
            if (messageBoxManager != null && messageBoxManager.GetMessageBoxItem("MaskMessageBox") != null) {
                MessageBoxManager.Instance.Close("MaskMessageBox", true);
            }
        }

		// Sound is restored from the saved preference whether or not a task was running.
		ResumeGameAudio();

		if(timeoutTask != null) {
			TimeService.Instance.StopTask(timeoutTask);
			timeoutTask = null;
		}
	}

	/// <summary>
	/// 广告静音
	/// </summary>
	public void MuteGameAudio() {
		if (GameAudioManager.GetInstance()) {
			GameAudioManager.GetInstance().SetSoundSwitch(false);
		}
	}

	/// <summary>
	/// 广告关闭停止静音
	/// </summary>
	void ResumeGameAudio() {
		// Uses the player's saved SoundSwitch preference instead of assuming sound was on before
		// muting.
		bool gameSound = GameSettingViewModel.PlayerPrefsGetBool("SoundSwitch");
		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().SetSoundSwitch(gameSound);
		}
	}
}
