/*
 * Wraps one day's DailyRewardData as a bindable view model for a daily sign-in list. It reads the
 * player's sign-in count, last sign time and reward factor from
 * PlayerCharacter.Instance.PlayerMsg. The constructor picks a reward for the current Round and
 * subscribes to PlayerMsg and its PaymentState, so a change of SignDays or DailyRewardFactor
 * becomes change notices for the dependent properties. Clear removes both subscriptions and should
 * be called before the model is dropped, since the player objects hold references to its handlers.
 */
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;

public class DailyRewardItemModel:BindableObject
{
    //天奖励强依赖
    private DailyRewardData nestDailyRewardData;
    //关联奖励
    private RewardItemModel nestRewardItemModel;


    /// <summary>
    /// Rewards is indexed by Round, so each entry covers one seven-day round. When the entry for
    /// the current round is out of range or null, Rewards[0] is used, and when Rewards is empty
    /// nestRewardItemModel stays null.
    /// </summary>
    public DailyRewardItemModel(DailyRewardData data)
    {
        nestDailyRewardData = data;

        if (data.Rewards.Count>0)
        {
            nestRewardItemModel = new RewardItemModel();
            // The Instance check comes first so that Round, which reads Instance without a check,
            // is only evaluated when a player exists. With SignDays 9, Round is 1 and Rewards[1]
            // is taken if present.
            if (PlayerCharacter.Instance != null && Round < data.Rewards.Count && data.Rewards[Round] != null)
            {
                nestRewardItemModel.SetRewardItemInfo(data.Rewards[Round].ItemType, data.Rewards[Round].ItemID, data.Rewards[Round].Amount, false);
            }
            else
            {
                //如果找不到对应的角标奖励取写死的
                nestRewardItemModel.SetRewardItemInfo(data.Rewards[0].ItemType, data.Rewards[0].ItemID, data.Rewards[0].Amount, false);
            }
        }
        

        // Both handlers are attached here and detached only in Clear.
        if (PlayerCharacter.Instance!=null)
        {
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged += PlayerMsg_PropertyChanged;
            PlayerCharacter.Instance.PlayerMsg.PaymentState.PropertyChanged += PaymentState_PropertyChanged;
        }
    }



    /// <summary>
    /// 签到触发器
    /// </summary>
    private AnimatorTrigger signInEvent = new AnimatorTrigger();

    /// <summary>
    /// 签到触发器
    /// </summary>
    public AnimatorTrigger SignInEvent
    {
        get
        {
            return signInEvent;
        }
        set
        {
            this.SetProperty(ref signInEvent, value, "SignInEvent");
        }
    }

    /// <summary>
    /// 奖励的强依赖
    /// </summary>
    public RewardItemModel NestRewardItemModel
    {
        get
        {
            return nestRewardItemModel;
        }
    }

    /// <summary>
    /// 数据的强依赖
    /// </summary>
    public DailyRewardData NestDailyRewardData
    {
        get
        {
            return nestDailyRewardData;
        }
    }

    /// <summary>
    /// 当前的天数
    /// </summary>
    public int Day
    {
        get
        {
            return nestDailyRewardData.Day;
        }
    }

    /// <summary>
    /// 标题
    /// </summary>
    public string Title
    {
        get
        {
           return nestDailyRewardData.Title;
        }
    }

    /// <summary>
    /// 描述
    /// </summary>
    public string Desc
    {
        get
        {
            return nestDailyRewardData.Description;
        }
    }

    /// <summary>
    /// 奖励背景
    /// </summary>
    public string AwardIconBgName
    {
        get
        {
            // This and the next two properties read the reward model chosen at construction, so
            // they keep that round's reward even if Round later changes, and they are not
            // re-announced on SignDays.
            return nestRewardItemModel.IconBGName;
        }
    }

    /// <summary>
    /// 奖励图标
    /// </summary>
    public string AwardIconName
    {
        get
        {
            return nestRewardItemModel.IconName;
        }
    }

    /// <summary>
    /// 奖励名
    /// </summary>
    public string AwardName
    {
        get
        {
            return nestRewardItemModel.Name;
        }
    }

    /// <summary>
    /// 货币数量
    /// </summary>
    public int AwardValue
    {
        get
        {
            // Uses the same round lookup and fallback as the constructor but runs it on every
            // read. After the SignDays notice from PlayerMsg_PropertyChanged it yields the amount
            // for the new round; an empty Rewards list gives 0.
            if (nestDailyRewardData.Rewards.Count>0)
            {
                if (Round < nestDailyRewardData.Rewards.Count && nestDailyRewardData.Rewards[Round] != null)
                {
                    return nestDailyRewardData.Rewards[Round].Amount;
                }
                else
                {
                    return nestDailyRewardData.Rewards[0].Amount;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// vip信息
    /// 签到奖励倍数大于1时为vip
    /// </summary>
    public bool IsVip
    {
        get
        {
            // A factor of exactly 1 counts as not VIP; the value is re-announced whenever
            // PaymentState reports DailyRewardFactor.
            return PlayerCharacter.Instance.PlayerMsg.PaymentState.DailyRewardFactor > 1;
        }
    }

    /// <summary>
    /// vip需求等级
    /// </summary>
    public int NeedVipLevel
    {
        get
        {
            return nestDailyRewardData.MinVipLevel;
        }
    }

    /// <summary>
    /// 是否可以领取
    /// </summary>
    public bool CanSign
    {
        get
        {
            // True while LastSignTime falls on a different calendar day than today, so once the
            // player signs today every item reports false until the date changes.
            return !TimeUtility.IsSameDay(PlayerCharacter.Instance.PlayerMsg.LastSignTime,DateTime.Today);
        }
    }

    /// <summary>
    /// 是否已经领取
    /// </summary>
    public bool IsSignIn
    {
        get
        {
            // The getter returns this flag, which is true for days after the player's SignDays:
            // with SignDays 3, day 5 gives true and days 2 and 3 give false.
            bool isSmall = nestDailyRewardData.Day > PlayerCharacter.Instance.PlayerMsg.SignDays;

         
            // The getter also fires SignInEvent when this item's Day equals SignDays. Each read,
            // including the one bindings make after the SignDays notice, replays the sign-in
            // animation on the most recently signed day; the !isSmall test always holds when
            // isSelftDay does.
            bool isSelftDay = NestDailyRewardData.Day == PlayerCharacter.Instance.PlayerMsg.SignDays;
            //有一些特殊情况需要显示动画
            //比如外面当前进度改变时，如果想要执行签到动画,
            //比如为当前进度且签过到,但登录时未显示
            if (isSelftDay && !isSmall)
            {
                SignInEvent.SetTrigger();
            }

            return isSmall;
        }
    }

    /// <summary>
    /// 是否是当前的签到日期
    /// </summary>
    public bool IsCurrentSign
    {
        get
        {
            if (!CanSign)
            {
                return false;
            }
            // The current item is the one right after the signed count: with SignDays 3 and
            // signing still open today, only Day 4 returns true.
            int checkDay = nestDailyRewardData.Day - 1;
            return checkDay == PlayerCharacter.Instance.PlayerMsg.SignDays;
        }
    }

    /// <summary>
    /// 轮次
    /// </summary>
    public int Round
    {
        get
        {
            int currentSignNumber = PlayerCharacter.Instance.PlayerMsg.SignDays;
            // Integer division truncates toward zero, so SignDays 1 to 7 give round 0 and 8 to 14
            // give round 1. SignDays 0 gives (-1)/7, which is also 0.
            int round = (currentSignNumber - 1) / 7;//7为一周
            return round;
        }
    }


    /// <summary>
    /// 是否为每周最后一天标识，及看CSV配表中的day值
    /// </summary>
    public bool IsSpecialDay
    {
        get
        {
            // Days 7, 14, 21 and so on are flagged; the value depends only on the configured Day,
            // not on progress.
            return Day%7==0;
        }
    }

    /// <summary>
    /// 签到命令
    /// </summary>
    private ICommand signCommand;
    /// <summary>
    /// 签到命令
    /// </summary>

    public ICommand SignCommand
    {
        get
        {
            return signCommand;
        }
        set
        {
            this.SetProperty(ref signCommand, value, "SignCommand");
        }
    }

    /// <summary>
    /// 解绑
    /// </summary>
    public void Clear()
    {
        // Mirrors the constructor's subscription; removing a handler that is not attached has no
        // effect, so a second call changes nothing.
        if (PlayerCharacter.Instance != null)
        {
            PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= PlayerMsg_PropertyChanged;
            PlayerCharacter.Instance.PlayerMsg.PaymentState.PropertyChanged -= PaymentState_PropertyChanged;
        }
    }

    /// <summary>
    /// 属性变化
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="propertyName"></param>
    private void PlayerMsg_PropertyChanged(object obj, string propertyName)
    {
        // SignDays drives all five of these properties, so each is re-announced; the award icon,
        // background and name properties are not in this list.
        if (propertyName=="SignDays")
        {
            this.NotifyPropertyChanged("CanSign");
            this.NotifyPropertyChanged("IsSignIn");
            this.NotifyPropertyChanged("IsCurrentSign");
            this.NotifyPropertyChanged("Round");
            this.NotifyPropertyChanged("AwardValue");
        }
    }

    /// <summary>
    /// 商店的Vip
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="propertyName"></param>
    private void PaymentState_PropertyChanged(object sender, string propertyName)
    {
        if (propertyName== "DailyRewardFactor")
        {
            this.NotifyPropertyChanged("IsVip");
        }
    }
}
