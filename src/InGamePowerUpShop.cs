/*
 * MonoBehaviour that fills a bindable list of InGamePowerUpModel items from the bag at Start and
 * registers itself as the binding source "InGamePowerUpShop". Each item is given EnterPackagePanel
 * and BuyPowerupItemFinish. Opening a bundle popup therefore moves the level state machine to
 * PauseState, and closing it returns to NormalState. When a purchase succeeded, the return happens
 * only after the rewards are collected.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public class InGamePowerUpShop : BindableMonoBehaviour
{
    private const string BindName = "InGamePowerUpShop";
    public bool disableHand;
    private ObservableList<InGamePowerUpModel> itemList;
    private int currentIndex;
    private int shieldIndex;

    public ObservableList<InGamePowerUpModel> ItemList
    {
        get
        {
            return this.itemList;
        }
        set
        {
            this.SetProperty<ObservableList<InGamePowerUpModel>>(ref this.itemList, value, "ItemList");
        }
    }

    private void Start()
    {
        this.ItemList = new ObservableList<InGamePowerUpModel>();
        // Items are listed only when external data is used outside boss levels. Otherwise the list
        // stays empty and no hand hint is shown.
        if (GameData.Instance.UseExternalData && LevelManager.Instance.levelType != LevelType.BossLevel)
        {
            foreach (GameShopPowerUpItemModel powerUpItem in BagManager.Instance.PowerUpItemList)
            {
                // The item with ID PowerUp_0 is left out of the list.
                if (!(powerUpItem.ItemID == "PowerUp_0"))
                {
                    if (powerUpItem.NestPowerUpItemData.AbilityType == "ShieldEffect")
                        this.shieldIndex = this.ItemList.Count;
                    this.ItemList.Add(new InGamePowerUpModel(powerUpItem, new System.Action(this.EnterPackagePanel), new System.Action<PackageCategoryFlag, bool>(this.BuyPowerupItemFinish)));
                }
            }
        }
        ClientService.Instance.ReplyViewAdEvent += new System.Action<ViewAdResult, ViewAdReplyMessage>(this.Instance_ReplyViewAdEvent);
        BindUtility.AddSource(this, "InGamePowerUpShop");
        // Half the time the hint goes to the shield item, and otherwise currentIndex stays at 0.
        // If no shield item exists, both cases point at the first item.
        if ((double)Random.Range(0.0f, 1f) < 0.5)
            this.currentIndex = this.shieldIndex;
        if (this.ItemList.Count <= 0 || this.disableHand)
            return;
        this.ItemList[this.currentIndex].EnableHand = true;
    }

    private void Instance_ReplyViewAdEvent(ViewAdResult arg1, ViewAdReplyMessage arg2)
    {
    }

    private void OnDestroy()
    {
        ClientService.Instance.ReplyViewAdEvent -= new System.Action<ViewAdResult, ViewAdReplyMessage>(this.Instance_ReplyViewAdEvent);
        BindUtility.RemoveSource(this);
    }

    private void BuyPowerupItemFinish(PackageCategoryFlag flag, bool isBuySuccess)
    {
        // Every branch that cannot collect rewards still calls ExitPackagePanel, so the level
        // never stays paused after the popup closes.
        if (!isBuySuccess)
        {
            this.ExitPackagePanel();
        }
        else
        {
            InstanceManager instance = InstanceManager.Instance;
            if (instance == null)
            {
                this.ExitPackagePanel();
            }
            else
            {
                if (instance.collectReward == null)
                {
                    this.ExitPackagePanel();
                }
                else
                {
                    if (PopManager.Instance == null)
                    {
                        this.ExitPackagePanel();
                    }
                    else
                    {
                        // On success the reward list of the bundle for this category is collected.
                        // ExitPackagePanel is passed as the completion callback, so the state
                        // changes only after collection.
                        BaseBundleViewModel baseBundleViewModel = PopManager.Instance.GetBaseBundleViewModel(flag);
                        if (baseBundleViewModel == null)
                            this.ExitPackagePanel();
                        else
                            instance.collectReward.CollectRewardItems((System.Collections.Generic.IList<RewardItemModel>)baseBundleViewModel.RewardItemList, new System.Action(this.ExitPackagePanel));
                    }
                }
            }
        }
    }

    private void EnterPackagePanel()
    {
        LevelStateMachine.GetInstance().ChangeState("PauseState");
    }

    private void ExitPackagePanel()
    {
        LevelStateMachine.GetInstance().ChangeState("NormalState");
    }
}
