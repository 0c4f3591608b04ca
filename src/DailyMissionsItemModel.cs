/*
 * Wraps one daily mission for binding and is built directly from its live MissionMessage. The
 * constructor looks up the static mission data by the message's MissionID, then loads the KPI
 * config and go-to-way item, and subscribes to the message before building the reward list. After
 * that, State changes refresh the done and claimed flags, re-sort the shared daily-mission list in
 * GameStateManager once a reward is claimed, and add or remove the daily-mission red point.
 * CurrentValue changes refresh only the progress values, and CompareTo supplies a claimed-last,
 * done-first order.
 */
using Gravity.DataBinding;
using System;
using System.Linq;
using UnityEngine;
using Gravity.DravoRo;

public class DailyMissionsItemModel
    : BindableObject
    , IMissionItemModel
    , IComparable
{
    //kpi数据
    KPIConfig nestKPIConfig;
    //每日任务初始数据
    DailyMissionData nestDailyMissionData;
    //后台同步更新数据
    MissionMessage nestMissionMsg;
    //奖励物品
    RewardItemModel rewardItemModel;
    //跳转任务至地点
    CollectWayItemModel nestWayItem;
    ObservableList<RewardItemModel> awardList;
    ICommand goToTaskMenu;
    ICommand getAwardCommand;
    ICommand showRewardDetailCommand;

    public DailyMissionsItemModel(MissionMessage msg)
    {
        // A null message returns at once, leaving every field null and making no subscription.
        if (msg == null)
            return;
        nestMissionMsg=msg;
        nestDailyMissionData = GameDataSet.Instance.GetDailyMissionData(nestMissionMsg.MissionID);
        nestKPIConfig = GameDataSet.Instance.GetKPIConfigData(nestDailyMissionData.Type);

        nestWayItem = new CollectWayItemModel(nestDailyMissionData.GotoWayItemID);

        nestMissionMsg.PropertyChanged += nestMissionMsg_PropertyChanged;

        //红点系统状态
        if (IsDone && !IsGetAward)
        {
            RedPointUtility.AddItem(BaseNodeType.DailyMissionItem, this);
        }

        InitAwardListData();
        // The shared list is re-sorted each time an item is built.
        GameStateManager.Instance.DailyMissionsItemModelList.Sort();

        // Tapping the mission's reward icon forwards to the detail command of its first reward.
        ShowRewardDetailCommand = new RelayCommand(ClickIconAction);
    }
    public CollectWayItemModel NestWayItem { get { return nestWayItem; } }
    public KPIConfig NestKPIConfig { get { return nestKPIConfig; } }
    public DailyMissionData NestDailyMissionData { get { return nestDailyMissionData; } }
    public MissionMessage NestMissionMsg { get { return nestMissionMsg; } }

    #region 界面绑定数据
    /// <summary>
    /// 服务器传送任务情况数据
    /// 根据不同type, CurrentValue,Progress,CurrentProgressFormatDesc的意义可能不同
    /// 具体意义在KPI表的备注栏说明
    /// </summary> 
    /// 任务描述
    public string ItemDesc
    {
        get { return nestDailyMissionData.Description; }
    }
    /// 目标数量
    public long ItemValue
    {
        get { return nestDailyMissionData.TargetValue; }
    }
    public int ActivityScore
    {
        get
        {
            return nestDailyMissionData.ActivityScore;
        }
    }
    /// <summary>
    /// 当前完成进度格式化描述
    /// </summary>
    public string CurrentProgressFormatDesc
    {
        get
        {
            return string.Format("{0}/{1}", Mathf.Min(ItemCurrentValue, ItemValue), ItemValue);
        }
    }
    /// <summary>
    /// 完成度进度
    /// </summary>
    public float Progress
    {
        get
        {
            // Zero or negative counts return 0.001 instead of 0; otherwise, for example, 4 of 5
            // gives 0.8.
            if (ItemCurrentValue <= 0)
            {
                return 0.001f;
            }
            return (((float)ItemCurrentValue) / ((float)ItemValue));
        }
    }
    public long ItemCurrentValue { get { return nestMissionMsg.CurrentValue;} }

    //奖励物品名
    public string RewardIconName
    {
        get { return rewardItemModel.IconName; }
    }
    //奖励物品数量
    public int RewardCount
    {
        get { return rewardItemModel.Count; }
    }
    /// 是否完成
    public bool IsDone
    {
        // Completed and Claimed both count as done; only Uncompleted does not.
        get { return nestMissionMsg.State!=MissionState.Uncompleted; }
    }
    /// 是否领取奖励
    public bool IsGetAward
    {
        get { return nestMissionMsg.State == MissionState.Claimed; }
    }
    //跳转至界面名
    public string GotoMenuName
    {
        get { return string.Empty; }
    }
    //跳转至界面枚举
    public OpenPageType OpenPageName
    {
        get { return OpenPageType.None; }
    }

    [Bindable]
    public ObservableList<RewardItemModel> AwardList
    {
        get { return awardList; }
        set { SetProperty(ref awardList, value); }
    }

    [Bindable]
    public ICommand GoToTaskMenu
    {
        get { return goToTaskMenu; }
        set { SetProperty(ref goToTaskMenu, value); }
    }

    [Bindable]
    public ICommand GetAwardCommand
    {
        get { return getAwardCommand; }
        set { SetProperty(ref getAwardCommand, value); }
    }

    [Bindable]
    public ICommand ShowRewardDetailCommand
    {
        get { return showRewardDetailCommand; }
        set { SetProperty(ref showRewardDetailCommand, value); }
    }
    #endregion

    #region 改变UI事件
    #endregion

    #region 内部函数
    private void nestMissionMsg_PropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "State")
        {
            NotifyPropertyChanged("IsDone");
            NotifyPropertyChanged("IsGetAward");

            //任务领取后排序
            if (IsGetAward)
            {
                // Sorting only after a claim moves the claimed item behind unclaimed ones;
                // completing a mission alone does not trigger a re-sort.
                GameStateManager.Instance.DailyMissionsItemModelList.Sort();
            }

            //红点系统状态
            if (IsDone && !IsGetAward)
            {
                // Done but unclaimed adds the red point and claimed removes it; Uncompleted leaves
                // it unchanged.
                RedPointUtility.AddItem(BaseNodeType.DailyMissionItem, this);
            }
            else if (IsGetAward)
            {
                RedPointUtility.RemoveItem(BaseNodeType.DailyMissionItem, this);
            }
        }
        else if (propertyName == "CurrentValue")
        {
            NotifyPropertyChanged("ItemCurrentValue");
            NotifyPropertyChanged("CurrentProgressFormatDesc");
            NotifyPropertyChanged("Progress");
        }
    }
    //初始化奖励领取物品列表
    private void InitAwardListData()
    {
        // Assigns the field directly, so no AwardList change notification is raised. The list gets
        // one reward view per configured reward, in table order.
        awardList = new ObservableList<RewardItemModel>();
        RewardItemModel tempModel = null;
        foreach (Reward r in nestDailyMissionData.Rewards)
        {
           tempModel=new RewardItemModel();
           tempModel.SetRewardItemInfo(r.ItemType,r.ItemID,r.Amount)   ;
           awardList.Add(tempModel);
        }
        // This first reward backs RewardIconName, RewardCount and the icon click; with no rewards
        // it is null.
        rewardItemModel = awardList.FirstOrDefault();
    }

    private void ClickIconAction()
    {
        rewardItemModel.ShowRewardDetailCommand.Execute();
    }

    /// <summary>
    /// Unclaimed items sort before claimed ones, then done before not done, giving Completed,
    /// Uncompleted, Claimed. Equal flag pairs return 0, and a non-matching argument ends in a
    /// rethrown plain Exception.
    /// </summary>
    public int CompareTo(object obj)
    {
        try
        {
            DailyMissionsItemModel item = obj as DailyMissionsItemModel;
            if (IsGetAward && (!item.IsGetAward))
            {
                return 1;
            }
            if ((!IsGetAward) && item.IsGetAward)
            {
                return -1;
            }
            if (IsDone && (!item.IsDone))
            {
                return -1;
            }
            if ((!IsDone) && item.IsDone)
            {
                return 1;
            }
            return 0;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }
    #endregion
}
