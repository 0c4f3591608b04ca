/*
 * Wraps one advertisement entry for data binding. A constructor loads its static data from
 * GameDataSet, by item ID or by category, and pairs it with a blank AdvertisementItemState.
 * InitRewardDataInfo totals the reward amounts once, at construction. SetItemState later swaps in
 * the real state, listens to it and re-announces every property, so the daily-view limit in
 * CanViewAdItem follows ViewCount changes. Countdown, EnableCountDown and ClaimCommand are set
 * from outside and raise their own change notices.
 */
using System.Linq;
using Gravity.DataBinding;
using Gravity.DravoRo;
using System.Linq.Expressions;

/// <summary>
/// 广告界面显示项
/// </summary>
public class AdvertisementItemModel : BindableObject
{
    private AdvertisementItem nestData;                 //广告界面显示项
    private AdvertisementItemState nestState;         //广告界面状态显示项
    private int sellAmount;                           //出售金额
    private string countdown;                         //倒计时显示
    private bool enableCountDown;                     //用于显示倒计时UI标签
    private ICommand claimCommand;                    //环境广告物品领取条随机倒计时到0后，发送的领取物品命令
    /// <summary>
    /// 初始化单个广告物品
    /// </summary>
    /// <param name="itemID"></param>
    public AdvertisementItemModel(string itemID)
    {
        //load data
        this.nestData = GameDataSet.Instance.GetAdvertisementItemData(itemID);
        // A placeholder state lets CanViewAdItem read a state before SetItemState supplies the
        // real one.
        this.nestState = new AdvertisementItemState();

        ///初始化物品信息
        InitRewardDataInfo();
    }
    /// <summary>
    /// 初始化某类广告物品
    /// </summary>
    /// <param name="itemCategory"></param>
    public AdvertisementItemModel(AdCategory itemCategory)
    {
        //load data
        this.nestData = GameDataSet.Instance.GetAdvertisementItemData(itemCategory);
        this.nestState = new AdvertisementItemState();
        ///初始化物品信息
        InitRewardDataInfo();
    }

    public AdvertisementItem NestData{get { return nestData; } }

    public AdvertisementItemState NestState { get { return this.nestState; } }
    
    /// <summary>
    /// 显示图片
    /// </summary>
    public string IconName
    {
        get { return this.nestData.IconName; }
    }
    /// <summary>
    /// 显示名字
    /// </summary>
    public string TitleName
    {
        get { return this.nestData.Title; }
    }
    /// <summary>
    /// 显示单个物品的价格
    /// </summary>
    public int SellAmount { get { return sellAmount; } }
    /// <summary>
    /// 显示描述
    /// </summary>
    public string Description
    {
        get { return this.nestData.Desc; }
    }
    /// <summary>
    /// 是否可以查看
    /// </summary>
    public bool CanViewAdItem
    {
        get
        {
            if (this.nestData.EnableDailyCount)
            {
                // With a daily limit, viewing is allowed while views stay below it: DailyCount 3
                // allows a view at counts 0, 1 and 2 and refuses it at 3.
                return this.nestState.ViewCount < this.nestData.DailyCount;
            }
            else
            {
                return true; 
            }
        }
    }
    /// <summary>
    /// 广告对应的ID
    /// </summary>
    public string AdsUnitID
    {
        get
        {
            return this.nestData.AdsUnitId;
        }
    }
    /// <summary>
    /// 显示的物品数量
    /// </summary>
    public int RewardCount
    {
        get
        {
            if (this.nestData.RewardItems == null)
            {
                return 0;
            }
            //暂时只考虑单个物品的情况
            Reward reward =  this.nestData.RewardItems.FirstOrDefault();
            if (reward == null)
            {
                return 0;
            }
            return reward.Amount;
        }
    }
    /// <summary>
    /// 显示倒计时
    /// </summary>
    public string Countdown 
    {
        get { return this.countdown; }
        set
        {
            this.SetProperty(ref this.countdown, value, "Countdown");
        }
    }

    /// <summary>
    /// 标签是否可见
    /// </summary>
    public bool EnableCountDown
    {
        get { return this.enableCountDown; }
        set
        {
            this.SetProperty(ref this.enableCountDown, value, "EnableCountDown");
        }
    }
    /// <summary>
    /// 领取环境广告物品的命令
    /// </summary>
    public ICommand ClaimCommand
    {
        get { return this.claimCommand; }
        set
        {
            this.SetProperty(ref this.claimCommand, value, "ClaimCommand");
        }
    }
    /// <summary>
    /// 广告类型
    /// </summary>
    public AdCategory Category
    {
        get
        {
            return nestData.Category;
        }
    }
    ///初始化广告物品信息
    private void InitRewardDataInfo()
    {
        if (this.nestData.RewardItems == null)
        {
            return;
        }
        // Sums all reward amounts, so 5 and 20 give 25. This runs only from the constructors, so
        // SellAmount does not follow later changes to RewardItems.
        foreach (Reward reward in this.nestData.RewardItems)
        {
            sellAmount += reward.Amount;
        }
    }
    //取得物品状态
    public void SetItemState(AdvertisementItemState msg)
    {
        this.nestState = msg;
        // The new state's changes are routed to OnStatePropertyChanged, and every bound property
        // is then refreshed because any state-backed value may differ.
        this.nestState.PropertyChanged += OnStatePropertyChanged;
        NotifyAllPropertiesChanged();
    }
    private void OnStatePropertyChanged(object obj, string propertyName)
    {
        // CanViewAdItem depends on ViewCount, so a view-count change is re-raised under that name
        // for bindings.
        if (propertyName == "ViewCount")
        {
            NotifyPropertyChanged("CanViewAdItem");
        }
        else if (propertyName == "ItemState")
        {
        }
    }
}
