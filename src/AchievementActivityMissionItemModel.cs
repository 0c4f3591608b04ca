/*
 * Wraps one achievement-activity mission for UI binding: the constructor keeps the static mission
 * data and builds a reward view from its first reward. SetMissionMessage later attaches the live
 * mission message. Changes to that message's progress or state refresh every bound property and
 * add or remove this item in the achievement-score red-point group. Until SetMissionMessage is
 * called, the item reads its state from the empty message created in the constructor.
 */
using Gravity.DataBinding;
using UnityEngine;
using Gravity.DravoRo;
public class AchievementActivityMissionItemModel
   : BindableObject
{
    AchievementActivityMissionData nestActivityMissionData;

    MissionMessage nestMissionMessage;
    RewardItemModel nestRewardItemInfo;
    ICommand clickGetRewardCommand;
    ICommand showRewardCommand;

    public AchievementActivityMissionItemModel(AchievementActivityMissionData data)
    {
        nestActivityMissionData = data;
        nestMissionMessage = new MissionMessage();

        // Only the first reward is shown. With no rewards, nestRewardItemInfo stays null, and
        // CollectCount and IconName both read it.
        if (nestActivityMissionData.Rewards.Count > 0)
        {
            Reward reward = nestActivityMissionData.Rewards[0];
            nestRewardItemInfo = new RewardItemModel();
            nestRewardItemInfo.SetRewardItemInfo(reward.ItemType, reward.ItemID, reward.Amount);
        }
    }

    public MissionMessage NestMissionMessage { get { return nestMissionMessage; } }
    public AchievementActivityMissionData NestActivityMissionData { get { return  nestActivityMissionData; } }
    public int CollectCount
    {
        get
        {
            return nestRewardItemInfo.Count;
        }
    }
    public string IconName
    {
        get
        {
            return nestRewardItemInfo.IconName;
        }
    }
    public int TargetValue { get { return nestActivityMissionData.TargetValue; } }

    public MissionState CurrentMissionState { get { return nestMissionMessage.State; } }


    #region 界面绑定
    [Bindable]
    public ICommand ClickGetRewardCommand
    {
        get
        {
            return clickGetRewardCommand;
        }
        set
        {
            SetProperty(ref clickGetRewardCommand, value);
        }
    }

    [Bindable]
    public ICommand ShowRewardCommand
    {
        get
        {
            return showRewardCommand;
        }
        set
        {
            SetProperty(ref showRewardCommand, value);
        }
    }
    #endregion

    #region 数据接口
    public void SetMissionMessage(MissionMessage msg)
    {
        nestMissionMessage = msg;
        // Only the newly set message is subscribed. The handler keeps the bound properties and the
        // red point in step with its later changes.
        nestMissionMessage.PropertyChanged += nestMissionMessage_PropertyChanged;
    }
    #endregion
    #region 内部实现
    private void nestMissionMessage_PropertyChanged(object obj, string propertyName)
    {
        // Any other property name is ignored. Completed adds the item to the red-point group,
        // Claimed removes it, and any other state leaves the group as it is.
        if (propertyName == "CurrentValue" || propertyName == "State")
        {
            NotifyAllPropertiesChanged();
            if (nestMissionMessage.State == MissionState.Completed)
            {
                RedPointUtility.AddItem(BaseNodeType.AchievementScoreItem, this);
            }
            else if (nestMissionMessage.State == MissionState.Claimed)
            {
                RedPointUtility.RemoveItem(BaseNodeType.AchievementScoreItem, this);
            }
        }
    }
    #endregion
}
