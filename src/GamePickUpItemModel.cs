/*
 * Presents one pickup item for display and upgrading. It combines the item's PickUpItemData, its
 * PickUpItemUpgradeData and a PickUpItem message that carries the player's Level. A model built
 * from a message listens for Level changes, which re-announce the level-dependent properties and
 * fire the upgrade effect trigger. A model built from data alone creates its own level-1 message
 * and does not listen. NextValue and CurrentValue are set from outside, and UpdateCurrentValue and
 * ForceUpdateInfo must be called to refresh properties that no event covers.
 */
using Gravity.DataBinding;
using Gravity.DravoRo;
using System;
using System.Linq;

public class GamePickUpItemModel : BindableObject
{
    //装备的具体信息
    PickUpItemData nestPickUpItemData;
    PickUpItemUpgradeData nestPickUpItemUpgradeData;
    PickUpItem nestPickUpItemMessage;

    /// <summary>
    /// msg supplies Level, and its PropertyChanged drives the upgrade notices; the caller also
    /// passes the upgrade data.
    /// </summary>
    public GamePickUpItemModel(PickUpItem msg, PickUpItemData pickUpItemData, PickUpItemUpgradeData pickUpItemUpgradeData)
    {
        nestPickUpItemData = pickUpItemData;
        nestPickUpItemUpgradeData = pickUpItemUpgradeData;

        nestPickUpItemMessage = msg;
        nestPickUpItemMessage.PropertyChanged += nestPickUpItemMessage_PropertyChanged;
    }

    /// <summary>
    /// 用于未获得的情况下
    /// </summary>
    /// <param name="pickUpItemData"></param>
    public GamePickUpItemModel(PickUpItemData pickUpItemData)
    {
        nestPickUpItemData = pickUpItemData;
        // The upgrade data is looked up by ItemID here, whereas the other constructor receives it
        // from the caller.
        nestPickUpItemUpgradeData = GameDataSet.Instance.GetPickUpItemUpgradeData(nestPickUpItemData.ItemID);

        // A new PickUpItem at level 1 is created so that Level-based properties have a value. No
        // handler is attached, so level changes on it raise no notices unless SetPickUpItemMessage
        // is called.
        nestPickUpItemMessage = new PickUpItem();
        nestPickUpItemMessage.Level = 1;
    }

    /// <summary>
    /// 掉落数据
    /// </summary>
    public PickUpItemData NestPickUpItemData
    {
        get
        {
            return nestPickUpItemData;
        }
    }

    /// <summary>
    /// 强化效果
    /// </summary>
    private AnimatorTrigger upgradeFxEvent = new AnimatorTrigger();

    /// <summary>
    /// 强化效果
    /// </summary>
    public AnimatorTrigger UpgradeFxEvent
    {
        get
        {
            return upgradeFxEvent;
        }
        set
        {
            this.SetProperty(ref upgradeFxEvent, value, "UpgradeFxEvent");
        }
    }

    /// <summary>
    /// 装备的强化信息
    /// </summary>
    public PickUpItem NestPickUpItemMessage
    {
        get
        {
            return nestPickUpItemMessage;
        }
    }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name
    {
        get
        {
            return nestPickUpItemData.Name;
        }
    }

    /// <summary>
    /// 图标名称
    /// </summary>

    public string IconName
    {
        get
        {
            return nestPickUpItemData.IconName;
        }
    }

    /// <summary>
    /// 选中的值
    /// </summary>
    private float nextValue;
    /// <summary>
    /// 选中的值
    /// </summary>

    public float NextValue
    {
        get
        {
            return nextValue;
        }
        set
        {
            this.SetProperty(ref nextValue, value, "NextValue");
        }
    }

    /// <summary>
    /// 当前已装备的值
    /// </summary>
    private float currentValue;
    /// <summary>
    /// 当前已装备的值
    /// </summary>

    public float CurrentValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            this.SetProperty(ref currentValue, value, "CurrentValue");
        }
    }

    /// <summary>
    /// 强化材料(碎片)的ID
    /// </summary>
    public string FragmentID
    {
        get
        {
            return nestPickUpItemUpgradeData.FragmentID;
        }
    }

    /// <summary>
    /// 装备的属性类型
    /// </summary>
    public string AbilityType
    {
        get
        {
            return nestPickUpItemData.AbilityType;
        }
    }

    /// <summary>
    /// 等级增益
    /// </summary>
    public string Description
    {
        get
        {
            // The configured Description is a format string whose {0} is filled with the equipped
            // value. It is re-announced on Level changes, but its text changes only when
            // CurrentValue has been updated.
            return string.Format(nestPickUpItemData.Description, EquipValue);
        }
    }

    /// <summary>
    /// 当前选择的装备的属性值
    /// </summary>
    public float SelectValue
    {
        get
        {
            return nextValue;
        }
    }

    /// <summary>
    /// 当前已装备的属性值
    /// </summary>
    public float EquipValue
    {
        get
        {
            return currentValue;
        }
    }

    /// <summary>
    /// 属性差值
    /// </summary>
    public float DiffrentValue
    {
        get
        {
            // Absolute gap for display: a select value of 12 and an equipped value of 15 give 3.
            // CharacterDiffrentValue below keeps the sign and gives -3.
            var absValue = Math.Abs(SelectValue - EquipValue);
            return absValue;
        }
    }

    public CompareState CompareValueState
    {
        get
        {
            // Same comparison as CharacterCompareState; the example above yields Less.
            if (SelectValue - EquipValue > 0)
            {
                return CompareState.Greater;
            }
            else if (SelectValue - EquipValue < 0)
            {
                return CompareState.Less;
            }
            else
            {
                return CompareState.Equal;
            }
        }
    }

    public enum CompareState
    {
        Less,
        Equal,
        Greater,
    }

    /// <summary>
    /// 弹出角色信息详情界面的数值
    /// </summary>
    public float CharacterSelectValue
    {
        get
        {
            return nextValue;
        }
    }

    public float CharacterEquipValue
    {
        get
        {
            return currentValue;
        }
    }

    public float CharacterDiffrentValue
    {
        get
        {
            // Signed difference, positive when the selected value is higher.
            return CharacterSelectValue - CharacterEquipValue;
        }
    }

    public CompareState CharacterCompareState
    {
        get
        {
            if ((CharacterSelectValue - CharacterEquipValue) > 0)
            {
                return CompareState.Greater;
            }
            else if ((CharacterSelectValue - CharacterEquipValue) < 0)
            {
                return CompareState.Less;
            }
            else
            {
                return CompareState.Equal;
            }
        }
    }



    /// <summary>
    /// 拥有的碎片数量
    /// </summary>
    public int OwnFragmentCount
    {
        get
        {
            // Read from BagManager on every get with no change event, so bindings see a new count
            // only after ForceUpdateInfo.
            return BagManager.Instance.GetFragmentItemCount(nestPickUpItemUpgradeData.FragmentID);
        }
    }



    /// <summary>
    /// 强化消耗的碎片图标
    /// </summary>
    public string UpGradeCostName
    {
        get
        {
             var fragmentItemdata = GameDataSet.Instance.GetFragmentItemData(nestPickUpItemUpgradeData.FragmentID);
             return fragmentItemdata.IconName;
        }
    }

    /// <summary>
    /// 强化消耗的碎片数量
    /// </summary>
    public int UpGradeCost
    {
        get
        {
            // Compares the one-based message Level with MaxLevel, then passes the zero-based Level
            // to the cost column. With message Level 3 and MaxLevel 5, the cost is the column
            // value at 2; at Level 5 the cost is 0.
            if (nestPickUpItemMessage.Level >= nestPickUpItemUpgradeData.MaxLevel)
            {
                return 0;
            }
            else
            {
                return nestPickUpItemUpgradeData.CostColumn.GetValue(Level);
            }
        }
    }

    /// <summary>
    /// 当前的等级
    /// </summary>
    public int Level
    {
        get
        {
            // Zero-based: a message Level of 1 gives 0.
            return nestPickUpItemMessage.Level - 1;
        }
    }

    /// <summary>
    /// 下一级
    /// </summary>
    public int NextLevel
    {
        get
        {
            // Level + 1 equals the message Level, capped at MaxLevel: message Level 3 gives 3, and
            // with MaxLevel 5 the result never exceeds 5.
            return Math.Min(Level + 1, nestPickUpItemUpgradeData.MaxLevel);
        }
    }

    /// <summary>
    /// 最大等级
    /// </summary>
    public int MaxLevel
    {
        get
        {
            return nestPickUpItemUpgradeData.MaxLevel;
        }
    }

    /// <summary>
    /// 最大等级的点数
    /// </summary>
    public int MaxLevelPoint
    {
        get
        {
            // Matches the zero-based Level scale, so Level reaches MaxLevelPoint exactly when
            // IsMaxLevel is true.
            return nestPickUpItemUpgradeData.MaxLevel - 1;
        }
    }

    /// <summary>
    /// 是否满级
    /// </summary>
    public bool IsMaxLevel
    {
        get
        {
            // Uses the one-based message Level, unlike Level.
            return nestPickUpItemMessage.Level == nestPickUpItemUpgradeData.MaxLevel;
        }
    }

    private bool enableDetail;

    /// <summary>
    /// 启用细节
    /// </summary>
    public bool EnableDetail
    {
        get
        {
            return enableDetail;
        }
        set
        {
            this.SetProperty(ref enableDetail, value, "EnableDetail");
        }
    }

    private bool useDetailExtend;
    /// <summary>
    /// 是否使用细节扩展
    /// </summary>
    public bool UseDetailExtend
    {
        get
        {
            return useDetailExtend;
        }
        set
        {
            this.SetProperty(ref useDetailExtend, value, "UseDetailExtend");
        }
    }

    private ICommand clickEnableDetail;
    /// <summary>
    /// 启用技能细节
    /// </summary>
    public ICommand ClickEnableDetail
    {
        get
        {
            return clickEnableDetail;
        }
        set
        {
            this.SetProperty(ref clickEnableDetail, value, "ClickEnableDetail");
        }
    }

    private ICommand buyCommand;
    /// <summary>
    /// 强化按钮
    /// </summary>
    public ICommand BuyCommand
    {
        get
        {
            return buyCommand;
        }
        set
        {
            this.SetProperty(ref buyCommand, value, "BuyCommand");
        }
    }

    /// <summary>
    /// A null message leaves the current one in place. Otherwise the new message replaces it, and
    /// its Level changes start driving notices.
    /// </summary>
    public void SetPickUpItemMessage(PickUpItem msg)
    {
        if (msg == null)
        {
            return;
        }

        nestPickUpItemMessage = msg;
        nestPickUpItemMessage.PropertyChanged += nestPickUpItemMessage_PropertyChanged;
    }

    void nestPickUpItemMessage_PropertyChanged(object arg1, string propertyName)
    {
        // Only Level is handled. It re-announces the listed properties, then fires UpgradeFxEvent
        // so the bound animator plays the upgrade effect.
        if (propertyName == "Level")
        {
            this.NotifyPropertyChanged("Level");
            this.NotifyPropertyChanged("Description");
            this.NotifyPropertyChanged("UpGradeCostName");
            this.NotifyPropertyChanged("UpGradeCost");
            this.NotifyPropertyChanged("IsMaxLevel");
            this.NotifyPropertyChanged("NextLevel");
            UpgradeFxEvent.SetTrigger();
        }
    }

    public void UpdateCurrentValue()
    {
        // The CurrentValue setter announces only CurrentValue, not DiffrentValue or
        // CompareValueState, so call this after changing the compared values. The Character*
        // properties are not announced here.
        this.NotifyPropertyChanged("DiffrentValue");
        this.NotifyPropertyChanged("CompareValueState");
        this.NotifyPropertyChanged("CurrentValue");
    }

    /// <summary>
    /// 强制更新信息
    /// </summary>
    public void ForceUpdateInfo()
    {
        this.NotifyPropertyChanged("OwnFragmentCount");
    }




}
