/*
 * Presents one levelled achievement for binding: the constructor loads the KPI config for its
 * type, a go-to-way item and the current level's reward, and SetAchievementMissionItemModelMsg
 * then swaps in the live LevelMissionMessage. Target value, activity score and description are
 * read from per-level tables using the message's Level. Message events drive targeted change
 * notifications and the achievement red point, and CompareTo orders items for sorting. The event
 * handler never calls UpdateAwardData, so the reward follows a level change only when that method
 * is called again.
 */
using Gravity.DataBinding;
using System;
using System.Linq;
using UnityEngine;
using Gravity.DravoRo;
//成就模型

public class AchievementMissionItemModel
    : BindableObject
    , IMissionItemModel
    , IComparable
{
    //kpi数据
    KPIConfig nestKPIConfig;
    //成就任务初始数据
    AchievementMissionData nestMissionData;
    //后台同步更新数据
    LevelMissionMessage nestMissionMsg;
    RewardItemModel nestRewardItem;

    ObservableList<RewardItemModel> awardList;
    //跳转任务至地点
    CollectWayItemModel nestWayItem;
    ICommand goToTaskMenu;
    ICommand getAwardCommand;
    ICommand showRewardDetailCommand;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="data">成就任务初始化数据</param>
    public AchievementMissionItemModel(AchievementMissionData data)
    {

        awardList = new ObservableList<RewardItemModel>();
        nestMissionData = data;
        nestKPIConfig = GameDataSet.Instance.GetKPIConfigData(nestMissionData.Type);
        nestMissionMsg = new LevelMissionMessage();
        nestWayItem = new CollectWayItemModel(data.GotoWayItemID);
        // Runs against the message created just above, so the first reward comes from that
        // message's level.
        UpdateAwardData();
    }
    public CollectWayItemModel NestWayItem { get { return nestWayItem; } }
    public KPIConfig NestKPIConfig { get { return nestKPIConfig; } }
    public AchievementMissionData NestArrestMissionData { get { return nestMissionData; } }
    public LevelMissionMessage NestMissionMsg { get { return nestMissionMsg; } }

    public ObservableList<RewardItemModel> AwardList { get { return awardList;} }

    #region 界面绑定数据
    //成就名字
    public string ItemName
    {
        get { return nestMissionData.AchievmentName; }
    }
    public string ItemDesc
    {
        get
        {
            // Description is a format string whose {0} receives the target value for the current
            // level.
            return string.Format(nestMissionData.Description,ItemValue);
        }
    }
    //目标数量
    public long ItemValue
    {
        get
        {
            return nestMissionData.TargetValues.GetValue(nestMissionMsg.Level);
        }
    }
    public int ActivityScore
    {
        get
        {
            return nestMissionData.ActivityScores.GetValue(nestMissionMsg.Level);
        }
    }
    //当前完成进度格式化描述
    public string CurrentProgressFormatDesc
    {
        get
        {
            // The shown count is capped at the target, so 12 done of a target of 10 displays as
            // 10/10.
            return string.Format("{0}/{1}", Mathf.Min(ItemCurrentValue, ItemValue), ItemValue);
        }
    }

    //完成度进度
    public float Progress
    {
        get
        {
            // Only an exact zero takes this branch and returns 0.001 instead of 0; otherwise, for
            // example, 3 of 10 gives 0.3.
            if (ItemCurrentValue == 0)
            {
                return 0.001f;
            }
            return (((float)ItemCurrentValue) / ((float)ItemValue));
        }
    }
    //当前完成量
    public long ItemCurrentValue { get { return nestMissionMsg.CurrentValue; } }
    //是否完成
    public bool IsDone
    {
        get { return nestMissionMsg.State != MissionState.Uncompleted; }
    }

    public bool IsGetAward
    {
        get { return nestMissionMsg.State == MissionState.Claimed; }
    }
    //跳转到菜单名 (需要跳转的时候使用)
    public string GotoMenuName
    {
        get { return string.Empty ; }  
    }
    //跳转菜单枚举值
    public OpenPageType OpenPageName
    {
        get { return OpenPageType.None ; }  
    }
    //奖励图片
    public string RewardIconName
    {
        get { return nestRewardItem.IconName; }
    }
    //奖励数量
    public int RewardCount
    {
        get { return nestRewardItem.Count; }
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
    public void SetAchievementMissionItemModelMsg(LevelMissionMessage msg)
    {
        nestMissionMsg = msg;
        // Handlers are attached to the new message only. The notifications below fire for its
        // later updates, not for the swap itself.
        nestMissionMsg.PropertyChanged += OnMissionMsgPropertyChanged;
    }
    private void OnMissionMsgPropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "State")
        {
            NotifyPropertyChanged("IsDone");
            NotifyPropertyChanged("IsGetAward");
            // Completed adds the red point; every other state, Uncompleted included, removes it.
            if (nestMissionMsg.State == MissionState.Completed)
            {
                RedPointUtility.AddItem(BaseNodeType.AchievementMissionItem, this);
            }
            else
            {
                RedPointUtility.RemoveItem(BaseNodeType.AchievementMissionItem, this);
            }
        }
        else if ((propertyName == "CurrentValue")
            ||(propertyName=="Level"))
        {
            NotifyPropertyChanged("ItemCurrentValue");
            NotifyPropertyChanged("CurrentProgressFormatDesc");
            NotifyPropertyChanged("Progress");

            // Level feeds ItemDesc (through ItemValue) and ActivityScore, so both are refreshed
            // along with the progress values.
            NotifyPropertyChanged("ItemDesc");
            NotifyPropertyChanged("ActivityScore");
        }
    }

    public void UpdateAwardData()
    {
        awardList.Clear();
        // Clamps the level into the reward table: with three reward IDs, level 5 uses index 2 and
        // level -1 uses index 0.
        int level = Mathf.Clamp(nestMissionMsg.Level, 0, nestMissionData.RewardIDList.Count - 1);
        string rewardKey = nestMissionData.RewardIDList[level];
        AchievementRewardData itemData = GameDataSet.Instance.GetAchievementRewardData(rewardKey);
        if (rewardKey == null)
        {
            return;
        }
        Reward reward = itemData.RewardData;
        nestRewardItem = new RewardItemModel();
        nestRewardItem.SetRewardItemInfo(reward.ItemType, reward.ItemID, reward.Amount);
        // After this call the list holds at most this one reward, which is also what
        // RewardIconName and RewardCount read.
        awardList.Add(nestRewardItem);
        //刷新奖励文本显示
        NotifyPropertyChanged("RewardIconName");
        NotifyPropertyChanged("RewardCount");
    }
    #endregion

    #region 内部函数
    /// <summary>
    /// Unclaimed items sort before claimed ones, and among unclaimed items, done ones come before
    /// not-done ones. The result is Completed, then Uncompleted, then Claimed. Two items with the
    /// same pair of flags compare equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        try
        {
            AchievementMissionItemModel item = obj as AchievementMissionItemModel;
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
            // An argument that is not an AchievementMissionItemModel leaves item null. The
            // resulting exception is rethrown as a plain Exception carrying only its message.
            throw new Exception(ex.Message);
        }
    }
    #endregion
}
