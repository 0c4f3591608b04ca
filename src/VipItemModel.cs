/*
 * Represents one VIP level for the VIP screen. The constructor builds three reward lists and two
 * commands, then InitData finds the level's shop package in the player's bag and fills the lists.
 * The MissionMessage attached by SetVIPItemModelMsg tracks the daily reward, and its State changes
 * refresh the claim flags and the VIP daily red point, but only for the level the player holds.
 * The package command buys the bag package unless it is missing or owned, and CompareTo orders
 * items by VIP level.
 */
using Gravity.DataBinding;
using System;
using System.Linq;
using UnityEngine;
using Gravity.DravoRo;
public class VipItemModel
     : BindableObject
     , IComparable
{
    VipData nestVipData;
    MissionMessage nestMissionMessage;

    GamePackageItemModel packageItemModel;
    int clickDailyReward;
    int clickPackage;
    bool enableBuyFinger;
    ObservableList<RewardItemModel> packageAwardList;
    ObservableList<RewardItemModel> dailyRewardItems;
    ObservableList<RewardItemModel> foreverRewardItems;
    internal bool pakcageFingerLocked=false;
    public VipItemModel(VipData data)
    {
        nestVipData = data;
        nestMissionMessage = new MissionMessage();

        packageAwardList = new ObservableList<RewardItemModel>();
        dailyRewardItems = new ObservableList<RewardItemModel>();
        foreverRewardItems = new ObservableList<RewardItemModel>();


        // CanGetReward is the command's can-execute test, so the daily claim is available only on
        // the item whose level equals the player's VIP level.
        ClaimDailyCommand = new RelayCommand(ClaimDailyReward,delegate
        {
            return CanGetReward;
        });
        ClaimPackageCommand = new RelayCommand(ClaimPackage);
        // InitData reads nestVipData, so it must run after that field is set.
        InitData();
    }

    #region 界面绑定数据
    [Bindable]
    public int ClickDailyReward
    {
        get { return clickDailyReward; }
        set { SetProperty(ref clickDailyReward, value); }
    }

    [Bindable]
    public int ClickPackage
    {
        get { return clickPackage; }
        set { SetProperty(ref clickPackage, value); }
    }

    public VipData NestVipData { get { return nestVipData; } }
    public MissionMessage NestMissionMessage { get { return nestMissionMessage; } }

    //vip描述
    public string VipDesc { get { return nestVipData.Description; } }
    //vip等级
    public int VipLevel { get { return nestVipData.VipLevel; } }
    //vip名字
    public string VipTitle { get { return nestVipData.VipTitle; } }
    //vip图片名
    public string VipIcon { get { return nestVipData.VipIcon; } }
    //vip任务需要花费
    public int NeedPayCount { get { return nestVipData.TargetValue; } }
    //判断是否领取了vip每日奖励
    public bool IsGetDialyAward
    {
        get { return nestMissionMessage.State == MissionState.Claimed; }
    }
    //判断是否达成条件
    public bool IsDone
    {
        get { return nestMissionMessage.State != MissionState.Uncompleted; }
    }

    /// <summary>
    /// 判断是否有资格
    /// </summary>
     public bool CanGetReward
     {
         get
         {
             PlayerMessage playerMsg = PlayerCharacter.Instance.PlayerMsg;
             
             // This is an exact match: a player at VIP 3 can claim on the level-3 item but not on
             // level 2 or 4.
             return playerMsg.VipLevel == VipLevel;
         }
     }

     [Bindable]
     public bool EnableDailyFinger
     {
         // EnableDailyFinger is stored in enableBuyFinger. EnableBuyFinger below has no field of
         // its own and reads this value.
         get { return enableBuyFinger; }
         set { SetProperty(ref enableBuyFinger,value); }
     }

     [Bindable]
     public bool EnableBuyFinger
     {
         // True only when the daily reward is claimed, pakcageFingerLocked is set, the package is
         // not owned and the daily finger is off. It has no setter, so it changes only through
         // explicit notifications such as ForceNextFingerState.
         get { return IsGetDialyAward && pakcageFingerLocked && !AlreadyBuyPackage && !enableBuyFinger; }
     }

     public string PriceTopDes
     {
         get
         {
             string topdes = GameDataSet.GetHintText("InfoCost_Text");
             // Falls back to a price of 0 when no bag package was found, so the text still
             // formats.
             return string.Format(topdes, packageItemModel == null ? 0 : packageItemModel.NestedShopItemData.IntPrice);
         }
     }

     public string PriceDescription
     {
         get
         {
             string price = GameDataSet.GetHintText("NormalBuyButton_Text");
             return string.Format(price, packageItemModel == null ? 0 : packageItemModel.NestedShopItemData.IntPrice);
         }
     }

    [Bindable]
    public ObservableList<RewardItemModel> PackageAwardList
    {
        get { return packageAwardList; }
        set { SetProperty(ref packageAwardList, value); }
    }
     [Bindable]
     public ObservableList<RewardItemModel> DailyRewardItems
     {
         get { return dailyRewardItems; }
         set { SetProperty(ref dailyRewardItems, value); }
     }
     [Bindable]
     public ObservableList<RewardItemModel> ForeverRewardItems
     {
         get { return foreverRewardItems; }
         set { SetProperty(ref foreverRewardItems, value); }
     }

     public bool AlreadyBuyPackage
     {
         // False when InitData found no matching package.
         get { return packageItemModel != null && packageItemModel.IsOwnPackage; }
     }

     public int ShopItemID { get { return nestVipData.ShopPackageID; } }
    #endregion

    #region 事件绑定
     [Bindable]
     public ICommand ClaimDailyCommand { get; private set; }
    #endregion
     //点击vip惊喜礼包
     [Bindable]
     public ICommand ClaimPackageCommand { get; private set; }

    #region 数据接口
    public void SetVIPItemModelMsg(MissionMessage msg)
    {
        nestMissionMessage = msg;
        nestMissionMessage.PropertyChanged += OnMissionMessagePropertyChanged;
        // Raised here because the handler reports only later State changes, not the swap to a new
        // message.
        NotifyPropertyChanged("IsGetDialyAward");
        NotifyPropertyChanged("CanGetReward");
    }
    #endregion
    #region 内部实现
    private void InitData()
    {
        BagManager bag = BagManager.Instance;
        GameDataSet gameData = GameDataSet.Instance;

        ShopItemData shopItemData = gameData.GetShopItemData(ShopItemID);
        // With no shop entry, packageItemModel stays null and all three reward lists stay empty.
        if (shopItemData == null)
        {
            Debug.LogError("Vip reward load fail");
            return;
        }
        string packageID=shopItemData.ItemRef.ItemID;
        // Matches the bag package whose PackageID equals the shop item's referenced item ID;
        // FirstOrDefault gives null when the bag has none.
        packageItemModel = bag.PackageItemList.FirstOrDefault(x => { return x.PackageID == packageID; });
        InitVipItemAwardData();

    }

    private void InitVipItemAwardData()
    {
        RewardItemModel tempModel = null;
        // Package rewards are copied into new views only when a bag package exists; the forever
        // and daily rewards below are filled either way.
        if (packageItemModel != null)
        foreach (RewardItemModel model in packageItemModel.RewardList)
        {
            tempModel = new RewardItemModel();
            tempModel.SetRewardItemInfo(model.ItemType,model.ItemID, model.Count);
            packageAwardList.Add(tempModel);
        }
        PackageItemData packageItemData = GameDataSet.Instance.GetPackageItemData(nestVipData.ForeverPackageID);
        foreach (Reward item in packageItemData.Data)
        { 
             tempModel = new RewardItemModel();
             tempModel.SetRewardItemInfo(item.ItemType, item.ItemID, item.Amount);
             foreverRewardItems.Add(tempModel);
        }
        foreach (Reward item in nestVipData.DailyRewards)
        {    
           tempModel = new RewardItemModel();
           tempModel.SetRewardItemInfo(item.ItemType, item.ItemID, item.Amount);
           dailyRewardItems.Add(tempModel);
        }
    }
    private void OnPackageMissionMsgPropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "State")
        {
            NotifyPropertyChanged("AlreadyBuyPackage");
        }
    }

    private void OnMissionMessagePropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "State")
        {
            NotifyPropertyChanged("IsGetDialyAward");
            NotifyPropertyChanged("IsDone");
            NotifyPropertyChanged("EnableBuyFinger");
            NotifyPropertyChanged("CanGetReward");
            //奖励领取、购买成功时刷新红点系统
            if (CanGetReward)
            {
                // This runs only for the level the player holds, so items for other levels leave
                // the red point as it is. Here, done and unclaimed adds the red point, and
                // anything else removes it.
                if (IsDone && !IsGetDialyAward)
                {
                    RedPointUtility.AddItem(BaseNodeType.VIPDailyReward, this);
                }
                else
                {
                    RedPointUtility.RemoveItem(BaseNodeType.VIPDailyReward, this);
                }
            }
        }
    }

    //领取每日奖励
    private void ClaimDailyReward()
    {
        // The click sound plays first, whatever the outcome.
        PlayPayAudio();
        // 重复点击的判定是放在客户端不是服务端
        ClickDailyReward++;
        // Raising and then resetting the counter passes two values through SetProperty while
        // leaving it stored as 0.
        ClickDailyReward = 0;
        //领取奖励
        if (ClientService.Instance != null)
            ClientService.Instance.ServerService.ClaimVipReward(this.VipLevel);
    }

    void ClaimPackage()
    {
        PlayPayAudio();
        // 重复点击的判定是放在客户端不是服务端
        ClickPackage ++;
        ClickPackage = 0;
        // A missing or already owned package ends the click after the sound; otherwise the
        // package's own BuyCommand carries out the purchase.
        if (packageItemModel == null)
        {
            return;
        }
        if (packageItemModel.IsOwnPackage)
        {
            return;
        }
        packageItemModel.BuyCommand.Execute();

    }

    /// <summary>
    /// These public hooks only raise change notifications and recompute nothing.
    /// </summary>
    public void UpdateGetRewardState()
    {
        NotifyPropertyChanged("CanGetReward");
    }

    public void UpdatePackageState()
    {
        NotifyPropertyChanged("AlreadyBuyPackage");
    }

    public void ForceNextFingerState()
    {
        // Lets outside code refresh both finger flags after changing enableBuyFinger or
        // pakcageFingerLocked.
        NotifyPropertyChanged("EnableDailyFinger");
        NotifyPropertyChanged("EnableBuyFinger");
    }

    void OnStoreInitCompleted()
    {
        NotifyPropertyChanged("BuyCostDesc");
    }

    #endregion

    #region 排序接口
    /// <summary>
    /// 比较大小
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int CompareTo(object obj)
    {
        try
        {
            VipItemModel item = obj as VipItemModel;
            // Sorts ascending by VIP level, so level 2 against level 5 gives -1. A
            // non-VipItemModel argument ends in a rethrown plain Exception.
            if (nestVipData.VipLevel < item.nestVipData.VipLevel)
            {
                return -1;
            }
            else if (nestVipData.VipLevel > item.nestVipData.VipLevel)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    #endregion

    #region 播放购买音效
    private void PlayPayAudio()
    {
        // Plays the confirm sound only when GetInstance returns an instance.
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
    #endregion
}
