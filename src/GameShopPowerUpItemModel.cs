/*
 * Wraps one shop entry for a power-up, combining its static table data with a live message whose
 * Count is the amount the player owns. SelectedCommand routes clicks to SelectPowerUpItem. With
 * none owned, that runs the in-game buy command. Otherwise it toggles selection and may send a
 * cancel-buy request to the server. Once SetPowerUpItemMessage has subscribed to the message,
 * every Count change is re-raised as this model's count properties, fires PropCountChangeEvent and
 * keeps the item's membership in the BagManager list in step. All other commands are assigned from
 * outside through their setters.
 */
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;

public class GameShopPowerUpItemModel : GameShopItemModel, IBagItemCollect, IItem
{
    /// <summary>
    /// Static table data for the power-up; the name, icon, description, ID and sell-price getters
    /// all read from it.
    /// </summary>
    private PowerUpItemData nestPowerUpItemData;
    /// <summary>
    /// Live message holding the owned amount behind OwnCount, Count and IsShowCount; the second
    /// constructor starts it as a fresh PowerUpItem so those getters have an object to read.
    /// </summary>
    private PowerUpItem nestPowerUpItemMessage;
    private bool enableDetail = false;
    private ICommand clickEnableDetail = null;
    private ICommand inGameBuyCommand = null;
    private bool useDetailExtend = false;
    private bool isSelected;
    //该字段控制 商店道具点击激活，取消激活请求，激活状态转化为购买的状态。
    // 当点击取消时，不请求服务器，直接回退数量，select 状态转化失败
    // 当不点击回退时，发送服务器取消请求
    private bool enableCancelBuy = false;
    private ICommand gotoCommand;
    private ICommand clickCommand;
    private ICommand clickIconCommand;
    private ICommand usePowerUpCommand;
    private BoolUnityEvent propCountChangeEvent = new BoolUnityEvent();

    /// <summary>
    /// Neither constructor subscribes to the message's PropertyChanged, so a model built here
    /// raises no count notifications until SetPowerUpItemMessage is called with a message.
    /// </summary>
    public GameShopPowerUpItemModel(int shopItemID, ShopItemData shopItemData, PowerUpItemData powerUpItemData,PowerUpItem msg) : base(shopItemID, shopItemData)
    {
        nestPowerUpItemData = powerUpItemData;
        nestPowerUpItemMessage = msg;
        SelectedCommand = new RelayCommand(SelectPowerUpItem);
    }

    public GameShopPowerUpItemModel(int shopItemID, ShopItemData shopItemData, PowerUpItemData powerUpItemData) : base(shopItemID, shopItemData)
    {
        nestPowerUpItemData = powerUpItemData;
        nestPowerUpItemMessage = new PowerUpItem();
        SelectedCommand = new RelayCommand(SelectPowerUpItem);
    }

    #region properties

    /// <summary>
    /// 获取 道具数据
    /// </summary>
    public PowerUpItemData NestPowerUpItemData
    {
        get
        {
            return nestPowerUpItemData;
        }
    }
    public string Name
    {
        get
        {
            return nestPowerUpItemData.Name;
        }
    }
    public string IconName
    {
        get
        {
            return nestPowerUpItemData.IconName;
        }
    }
    public string Description
    {
        get
        {
            return nestPowerUpItemData.Description;
        }
    }

    /// <summary>
    /// 是否使用该道具
    /// </summary>
    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            SetProperty(ref isSelected, value, "IsSelected");
        }
    }
    /// <summary>
    /// 使用购买时决定当前状态
    /// </summary>
    public bool EnableCancelBuy
    {
        // Plain field with no change notification; SelectPowerUpItem reads it when a click
        // deselects the item.
        get { return enableCancelBuy; }
        set { enableCancelBuy = value; }
    }
    /// <summary>
    /// 当前拥有数量
    /// </summary>
    public int OwnCount
    {
        get
        {
            return nestPowerUpItemMessage.Count;
        }
    }
    public bool IsShowCount
    {
        get
        {
            // Only a strictly positive count shows; zero and negative counts hide it.
            return nestPowerUpItemMessage.Count > 0;
        }
    }

    /// <summary>
    /// 添加在道具详情窗口中 显示满屏道具详情控制属性
    /// false则不可用
    /// </summary>
    public bool EnableDetail
    {
        get { return enableDetail; }
        set
        {
            SetProperty(ref enableDetail, value, "EnableDetail");
        }
    }

    public ICommand ClickEnableDetail
    {
        get { return clickEnableDetail; }
        set
        {
            SetProperty(ref clickEnableDetail, value, "ClickEnableDetail");
        }
    }

    /// <summary>
    /// 游戏内商店使用商店购买使用命令
    /// </summary>
    public ICommand InGameBuyCommand
    {
        get { return inGameBuyCommand; }
        set
        {
            SetProperty(ref inGameBuyCommand, value, "InGameBuyCommand");
        }
    }
    /// <summary>
    /// 展开详情页面
    /// </summary>
    public bool UseDetailExtend
    {
        get { return useDetailExtend; }
        set
        {
            SetProperty(ref useDetailExtend, value, "UseDetailExtend");
        }
    }

    public BoolUnityEvent PropCountChangeEvent
    {
        get { return propCountChangeEvent; }
        set
        {
            SetProperty(ref propCountChangeEvent, value, "PropCountChangeEvent");
        }
    }
    #endregion
    #region extends

    #region IBagItemCollect

    /// <summary>
    /// 物品类型
    /// </summary>
    public ItemType ItemType
    {
        // Fixed value, so the bag treats every instance as a power-up whatever its data.
        get { return ItemType.PowerUpItem; }
    }

    /// <summary>
    ///物品id 
    /// </summary>
    public string ItemID
    {
        get { return nestPowerUpItemData.ItemID; }
    }
    /// <summary>
    /// These icon and grade values are constants, independent of the item data; only the frame has
    /// a non-empty name.
    /// </summary>
    public string IconBgName { get { return string.Empty; } }
    /// <summary>
    /// 物品备注
    /// </summary>
    public string Desc { get { return nestPowerUpItemData.Description; } }
    /// <summary>
    /// 背包描述
    /// </summary>
    public string BagDesc { get { return nestPowerUpItemData.BagDescription; } }
    public int Count { get { return nestPowerUpItemMessage.Count; } }
    public bool IsUseGradeIcon { get { return false; } }
    public string GradeIconName { get { return string.Empty; } }
    public string GradeImageName { get { return string.Empty; } }
    public string FrameBgName { get { return "icon_bg"; } }
    #endregion
    #region ISellItem

    public int SellPrices { get { return nestPowerUpItemData.SellPrice; } }
    #endregion
    public string GotoLotteryTitle { get { return string.Empty; } }
    public string GotoLotteryDesc { get { return string.Empty; } }
   
    public string GotoStoryModelTitle { get { return string.Empty; } }
    public string GotoStoryModelDesc { get { return string.Empty; } }
    public ICommand GotoCommand
    {
        get { return gotoCommand; }
        set
        {
            SetProperty(ref gotoCommand, value, "GotoCommand");
        }
    }
    public ICommand ClickCommand
    {
        get { return clickCommand; }
        set
        {
            SetProperty(ref clickCommand, value, "ClickCommand");
        }
    }
    public ICommand ClickIconCommand
    {
        get { return clickIconCommand; }
        set
        {
            SetProperty(ref clickIconCommand, value, "ClickIconCommand");
        }
    }

    public ICommand UsePowerUpCommand
    {
        get
        {
            return usePowerUpCommand;
        }
        set
        {
            SetProperty(ref usePowerUpCommand, value, "UsePowerUpCommand");
        }
    }
    /// <summary>
    /// Assigned once in each constructor and never replaced, since the setter is private.
    /// </summary>
    public ICommand SelectedCommand { get; private set; }

    #endregion

    /// <summary>
    /// 设置消息数据
    /// </summary>
    /// <param name="msg"></param>
    public void SetPowerUpItemMessage(PowerUpItem msg)
    {
        // A null message is ignored, keeping the current message and any handler already attached.
        if (msg == null)
        {
            return;
        }
        nestPowerUpItemMessage = msg;
        // This subscription is what links the message's Count to this model's notifications and to
        // the BagManager list.
        nestPowerUpItemMessage.PropertyChanged += nestPowerUpItemMessage_PropertyChanged;
    }

    /// <summary>
    /// 是否能够使用道具 显示是否有道具倾向
    /// </summary>
    /// <returns></returns>
    public bool CanUsePowerUpItem()
    {
        // Same test as IsShowCount: true only for a count above zero.
        return OwnCount > 0;
    }

    /// <summary>
    /// Trace: with OwnCount 0, the buy command runs, the item is forced unselected and the confirm
    /// sound plays. With OwnCount 2, the first click selects and the second deselects, and the exit
    /// sound plays both times. A negative count matches neither branch, so nothing happens.
    /// </summary>
    public void SelectPowerUpItem()
    {
        //当没有道具后 自动激活商店购买 简短购买流程 特殊商店界面中表现因各种因素不显示
        if (OwnCount == 0)
        {
            InGameBuyCommand.Execute();
            IsSelected = false;
            PlayConfirmAudio();
        }
        else if (OwnCount > 0)
        {
            IsSelected = !IsSelected;
            //当转化成购买状态失败后 取消激活效果
            if (!isSelected && enableCancelBuy)
            {
                ClientService.Instance.ServerService.CancelBuyShopItem(ShopItemID);
            }
            PlayExitAudio();
        }
    }

    /// <summary>
    /// 在离线处理下修改道具数量
    /// </summary>
    /// <param name="number"></param>
    public void SimulateHandlePropNumber(int number)
    {
        // Changes the count locally with no server call; for example, Count 3 with number -1 gives
        // 2, and reaching 0 turns IsShowCount false.
        nestPowerUpItemMessage.Count += number;
        NotifyPropertyChanged("OwnCount");
        NotifyPropertyChanged("IsShowCount");
    }

    private void nestPowerUpItemMessage_PropertyChanged(object arg1, string propertyName)
    {
        // Only a Count change re-raises the count properties and fires PropCountChangeEvent with
        // true; Count is raised as well because the bag reads that name.
        if (propertyName == "Count")
        {
            NotifyPropertyChanged("OwnCount");
            NotifyPropertyChanged("Count");
            NotifyPropertyChanged("IsShowCount");
            PropCountChangeEvent.Invoke(true);
        }
        // This bag sync runs on every property change of the message, not only Count. List
        // membership mirrors Count > 0, and the Contains checks keep this item in the list at most
        // once. The step is skipped when no BagManager instance exists.
        BagManager bagManager = BagManager.Instance;
        if (bagManager != null)
        {
            if (Count > 0)
            {
                if (!bagManager.PowerUpAlreadHaveItemList.Contains(this))
                {
                    bagManager.PowerUpAlreadHaveItemList.Add(this);
                }
            }
            else
            {
                if (bagManager.PowerUpAlreadHaveItemList.Contains(this))
                {
                    bagManager.PowerUpAlreadHaveItemList.Remove(this);
                }
            }
        }
    }

    private void PlayConfirmAudio()
    {
        // The instance is tested before use, so no sound plays when there is no audio manager.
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
}
