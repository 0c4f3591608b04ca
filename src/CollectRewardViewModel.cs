/*
 * Drives the reward popup, which shows either a single accessory item or a list of general reward
 * items, with an optional VIP flag and level. Public CollectRewardItems overloads convert their
 * input to RewardItemModel instances, fill rewardItemList and open "CollectRewardMessageBox".
 * Items then play a staggered scale animation. Confirming triggers each item's fly effect, and the
 * last item's fly-finish command calls FinishCollect, which clears the list, closes the box and
 * runs an optional exit callback. While rewardItemList is non-empty, new general reward requests
 * are ignored.
 */
using UnityEngine;
using System.Collections;
using Gravity.DataBinding;
using Gravity.DravoRo;
using System.Collections.Generic;

public class CollectRewardViewModel : BindableMonoBehaviour
{
    private string BindName = "CollectRewardViewModel";
    /// <summary>
    /// 停顿间隔时间
    /// </summary>
    public float intervalTime;
    /// <summary>
    /// 退出消息弹窗操作方法
    /// </summary>
    private System.Action exitAction;
    /// <summary>
    /// 是否是VIP奖励
    /// </summary>
    private bool isVipReward;
    /// <summary>
    /// 奖励状态
    /// </summary>
    private RewardState currentRewardState;
    /// <summary>
    /// 符文预览需要VIP等级
    /// </summary>
    private int vipLevel;

    #region 绑定属性
    public bool IsVipReward
    {
        get { return isVipReward; }
        set { SetProperty(ref isVipReward, value); }
    }
    public RewardState CurrentRewardState
    {
        get { return currentRewardState; }
        set { SetProperty(ref currentRewardState, value); }
    }
    public int VipLevel
    {
        get { return vipLevel; }
        set { SetProperty(ref vipLevel, value); }
    }

    /// <summary>
    /// 奖励物品附加物品列表
    /// </summary>
    private ObservableList<AccessoryItemModel> accessoryItemList;
    /// <summary>
    /// 奖励物品列表
    /// </summary>
    private ObservableList<RewardItemModel> rewardItemList;

    /// <summary>
    /// 奖励物品附加物品列表
    /// </summary>
    public ObservableList<AccessoryItemModel> AccessoryItemList
    {
        get { return accessoryItemList; }
        set { SetProperty(ref accessoryItemList, value); }
    }
    /// <summary>
    /// 奖励物品列表
    /// </summary>
    public ObservableList<RewardItemModel> RewardItemList
    {
        get { return rewardItemList; }
        set { SetProperty(ref rewardItemList, value); }
    }
    #endregion

    #region 绑定命令
    /// <summary>
    /// 收取物品命令
    /// </summary>
    public ICommand CollectCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// 收取附加物品命令
    /// </summary>
    public ICommand CollectAccessoryCommand
    {
        get;
        private set;
    }
    /// <summary>
    /// 退出命令
    /// </summary>
    public ICommand ExitCommand
    {
        get;
        private set;
    }
    #endregion

    /// <summary>
    /// Both lists are created here, so the public collect methods rely on Start having run first.
    /// </summary>
    void Start()
    {
        rewardItemList = new ObservableList<RewardItemModel>();
        accessoryItemList = new ObservableList<AccessoryItemModel>();
        CollectCommand = new RelayCommand(ConfirmCollectItems);
        ExitCommand = new RelayCommand(FinishCollect);
        CollectAccessoryCommand = new RelayCommand(ConfirmCollectAccessoryItems);

        BindUtility.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    public enum RewardState
    {
        AccessoryReward,
        GeneralReward
    }

    /// <summary>
    /// 收取附加物品
    /// </summary>
    /// <param name="item"></param>
    public void CollectAccessoryItems(AccessoryItemModel item)
    {
        // The accessory path does not check whether a reward is already showing; it always
        // replaces the single accessory entry and opens the box.
        CurrentRewardState = RewardState.AccessoryReward;
        accessoryItemList.Clear();
        accessoryItemList.Add(item);
        var eventArgs = new MessageBoxManager.MessageBoxArgs();
        MessageBoxManager.Instance.Open("CollectRewardMessageBox", eventArgs);
    }

    /// <summary>
    /// 收取奖励物品
    /// </summary>
    /// <param name="item">奖励物品</param>
    public void CollectRewardItems(RewardItemModel item)
    {
        CurrentRewardState = RewardState.GeneralReward;
        List<RewardItemModel> list = new List<RewardItemModel>();
        list.Add(item);
        // A List<RewardItemModel> binds to the IList overload without the optional action, because
        // C# prefers the candidate that needs no default arguments.
        CollectRewardItems(list);
    }

    /// <summary>
    /// 收取奖励物品列表
    /// </summary>
    /// <param name="otherList">奖励物品模型列表</param>
    public void CollectRewardItems(IList<RewardItemModel> otherList)
    {
        CurrentRewardState = RewardState.GeneralReward;
        // A non-empty list means a popup is still showing; it is emptied only by FinishCollect or
        // one frame after ConfirmCollectItems.
        if (rewardItemList.Count > 0)
        {
            return;
        }

        SetRewardItemList(otherList);

        var eventArgs = new MessageBoxManager.MessageBoxArgs();
        MessageBoxManager.Instance.Open("CollectRewardMessageBox", eventArgs);
    }

    /// <summary>
    /// 收取奖励物品弹窗
    /// </summary>
    /// <param name="rewards">奖励物品</param>
    /// <param name="action">退出消息弹窗的方法</param>
    public void CollectRewardItems(List<Reward> rewards, System.Action action = null)
    {
        CurrentRewardState = RewardState.GeneralReward;
        if (rewardItemList.Count > 0)
        {
            return;
        }

        // Each Reward becomes a new model built from its type, ID and amount, with false passed as
        // the last argument.
        List<RewardItemModel> items = new List<RewardItemModel>();
        foreach (var reward in rewards)
        {
            var model = new RewardItemModel();
            model.SetRewardItemInfo(reward.ItemType, reward.ItemID, reward.Amount, false);
            items.Add(model);
        }

        // An empty rewards input opens nothing, but the exit action below is still stored.
        if (items.Count > 0)
        {
            CollectRewardItems(items);
        }
        // Assigned after the box is opened, which works because the action is only read later in
        // FinishCollect.
        this.exitAction = action;
    }

    /// <summary>
    /// 收取奖励物品列表
    /// </summary>
    /// <param name="rewards">奖励物品</param>
    /// <param name="action">退出消息弹窗的方法</param>
    public void CollectRewardItems(IList<RewardItemModel> rewards, System.Action action = null)
    {
        CurrentRewardState = RewardState.GeneralReward;
        if (rewardItemList.Count > 0)
        {
            return;
        }
        // Each input model is used to fill a new model, and SetRewardItemList builds another new
        // model from each of those.
        List<RewardItemModel> items = new List<RewardItemModel>();
        foreach (var reward in rewards)
        {
            var model = new RewardItemModel();
            model.SetRewardItemInfo(reward);
            items.Add(model);
        }

        if (items.Count > 0)
        {
            CollectRewardItems(items);
        }
        this.exitAction = action;
    }

    /// <summary>
    /// 收取Vip奖励物品
    /// </summary>
    /// <param name="level">vip等级</param>
    public void CollectVipRewardItem(int level)
    {
        IsVipReward = true;
        VipLevel = level;
        // Raises change notifications for every bound property, not only the two set here.
        NotifyAllPropertiesChanged();
    }

    /// <summary>
    /// 确认收取物品
    /// </summary>
    private void ConfirmCollectItems()
    {
        foreach (var item in rewardItemList)
        {
            item.FlyEvent.SetTrigger();
        }

        // Clearing waits one frame so the fly triggers set above are processed before the list is
        // emptied.
        StartCoroutine(SkipOneFrame(() =>
        {
            rewardItemList.Clear();
        }));
    }

    /// <summary>
    /// 确认收取附加物品
    /// </summary>
    private void ConfirmCollectAccessoryItems()
    {
        // Accessory confirmation takes the same path as exit, so it plays the reward sound and
        // closes the box.
        ExitCommand.Execute();
    }

    /// <summary>
    /// 完成收取
    /// </summary>
    private void FinishCollect()
    {
        PlayGetRewardAudio();
        IsVipReward = false;
        rewardItemList.Clear();
        MessageBoxManager.Instance.Close("CollectRewardMessageBox", true);

        if (exitAction != null)
        {
            exitAction();
        }
        exitAction = null;
    }


    private void SetRewardItemList(IList<RewardItemModel> otherList)
    {
        // Without this check model would stay null below and assigning FlyFinishCommand would
        // fail.
        if (otherList.Count < 1)
        {
            return;
        }

        if (rewardItemList.Count > 0)
        {
            return;
        }

        RewardItemModel model = null;
        foreach (var item in otherList)
        {
            model = new RewardItemModel();

            model.SetRewardItemInfo(item);

            rewardItemList.Add(model);
        }

        // Only the last model gets the finish command, so the popup closes when the final item's
        // fly effect completes.
        model.FlyFinishCommand = new RelayCommand(FinishCollect);
        //添加视觉效果
        StartCoroutine(WaitSecondAdditem(rewardItemList));
    }

    /// <summary>
    /// 防止出现每个物品在同一时间
    /// </summary>
    /// <param name="otherList"></param>
    /// <returns></returns>
    private IEnumerator WaitSecondAdditem(ObservableList<RewardItemModel> otherList)
    {
        // With intervalTime 0.2 and three items, the triggers fire at about 0.2, 0.4 and 0.6
        // seconds.
        yield return new WaitForSeconds(intervalTime);

        foreach (var item in otherList)
        {
            item.IsScaleAnimate.SetTrigger();
            yield return new WaitForSeconds(intervalTime);
        }
    }

    /// <summary>
    /// 跳过一帧
    /// </summary>
    /// <param name="callBack"></param>
    /// <returns></returns>
    private IEnumerator SkipOneFrame(System.Action callBack)
    {
        yield return null;
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// 播放退出音效
    /// </summary>
    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

    /// <summary>
    /// 播放获取奖励音效
    /// </summary>
    private void PlayGetRewardAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Acquire);
        }
    }
}
