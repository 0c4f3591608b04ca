/*
 * Models one level task as a bindable object. It tracks a float progress against maxProgress,
 * judges completion with a configurable comparison, and builds rich-text labels for the UI.
 * Progress arrives through DataUpdateNotify or DataAddNotify. It then passes through the
 * CurrentDoneProgress setter to CheckDone and IsDone, whose change fires FxPlayEvent, and finally
 * to ProgressDesc. An optional dependencyTarget means completion is granted only when both tasks
 * pass, and then both are marked done. UpdateDescIconName stores a format string that wraps later
 * progress text.
 */
using UnityEngine;
using Gravity.DataBinding;
using Gravity.DravoRo;

[System.Serializable]
public class GameTaskModel : BindableObject
{
    const string HasDoneDesc = "<color=#00FF36FF>已完成</color>";
    public KPIType dataType;
    public KPICompleteFunction completeFunction;
    public string descFormater;
    [SerializeField]
    private string taskName;
    public string TaskName
    {
        get { return taskName; }
        set { SetProperty(ref taskName, value); }
    }

    [SerializeField]
    private string iconName;
    public string IconName
    {
        get { return iconName; }
        set { SetProperty(ref iconName, value); }
    }

    private bool isDone = false;
    private float doneRatio = 0;
    [SerializeField]
    private float currentDoneProgress = 0;
    private AnimatorTrigger fxPlayEvent = new AnimatorTrigger();
    public AnimatorTrigger FxPlayEvent
    {
        get { return fxPlayEvent; }
        set { SetProperty(ref fxPlayEvent, value); }
    }
    float totalProgress;
    public float TotalProgress
    {
        get { return totalProgress; }
        set { SetProperty(ref totalProgress, value); }
    }
    public bool IsDone
    {
        get { return isDone; }
        set
        {
            if (SetProperty(ref isDone, value))
            {
                FxPlayEvent.SetTrigger();
            }
		}
	}

	public string TaskIconName {
		get {
			return taskIconName;
		}
		set {
			SetProperty(ref taskIconName,value);
		}
	}

    public float DoneRatio
    {
        get { return doneRatio; }
        set { SetProperty(ref doneRatio, value); }
    }
    /// <summary>
    /// When set, this task only becomes done together with the target, and completing it also marks
    /// the target done.
    /// </summary>
    internal GameTaskModel dependencyTarget = null;
    float maxProgress;
	public int TargetValue{
		get{return targetValue;}
		set{SetProperty(ref targetValue,value);}
	}
	int targetValue;
    public ObservableList<RewardItemModel> RewardsList
    {
        get { return rewardsList; }
        set { SetProperty(ref rewardsList, value); }
    }
    public float CurrentDoneProgress
    {
        get { return currentDoneProgress; }
        set
        {
            if (SetProperty(ref currentDoneProgress, value))
            {
                if (CheckDone())
                {
                    // If this task passes but its dependency does not, IsDone is left unchanged
                    // rather than set to false.
                    if (dependencyTarget == null)
                    {
                        IsDone = true;
                    }
                    else
                    {
                        if (dependencyTarget.CheckDone())
                        {
                            IsDone = true;
                            dependencyTarget.IsDone = true;
                        }
                    }
                }
                else
                {
                    IsDone = false;
                }

				// When no TaskViewModel exists the text is still refreshed. It is skipped only
				// when a view model exists and lacks this task type.
				bool shouldDisplayTask = TaskViewModel.Instance?TaskViewModel.Instance.CheckContainsTask(dataType):true;
                if(!shouldDisplayTask)
                    return;
                {
                    if(dataType == KPIType.GoalZone)
                    {
                        // Goal-zone tasks show their plain description instead of a count.
                        ProgressDesc = Description;
                    }
                    else
                    {
                        bool isDone = CheckDone();
                        string formatStr = string.Empty;
                        if(dataType == KPIType.TimeTicks && isDone)
                        {
                            formatStr = "<color=white>{0:}</color>/{1}";
                        }
                        else
                        {
                            // Unfinished tasks show only the count in red, while finished ones
                            // show the whole fraction in green. For progress 3.6 of 10 under
                            // GreaterEqual, the count is red, showing "4" over 10.
                            formatStr = !isDone ? "<color=red>{0:}</color>/{1}" : "<color=#00ff36ff>{0:}/{1}</color>";
                        }
                    
                        ProgressDesc = string.Format(formatStr, Mathf.RoundToInt(currentDoneProgress), Mathf.RoundToInt(maxProgress));
                        if(!string.IsNullOrEmpty(formater))
                        {
                            // Wraps the fraction in the format from UpdateDescIconName. With
                            // "Collect {0}", the label becomes "Collect " followed by the coloured
                            // fraction.
                            ProgressDesc = string.Format(formater, ProgressDesc);
                        
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Uses the same comparisons as CheckDone(), but against the given value instead of
    /// maxProgress. Equal and NotEqual compare floats exactly, and an unknown function returns
    /// false.
    /// </summary>
    public bool CheckDone(float overrideTargetValue)
    {
        switch (completeFunction)
        {
            case KPICompleteFunction.Never:
                return false;
            case KPICompleteFunction.Less:
                return currentDoneProgress < overrideTargetValue;
            case KPICompleteFunction.LessEqual:
                return currentDoneProgress <= overrideTargetValue;
            case KPICompleteFunction.Greater:
                return currentDoneProgress > overrideTargetValue;
            case KPICompleteFunction.GreaterEqual:
                return currentDoneProgress >= overrideTargetValue;
            case KPICompleteFunction.Equal:
                return currentDoneProgress == overrideTargetValue;
            case KPICompleteFunction.NotEqual:
                return currentDoneProgress != overrideTargetValue;
            case KPICompleteFunction.Always:
                return true;
            default:
                break;
        }
        return false;
    }

	public bool CheckDone()
	{
		switch (completeFunction)
		{
		case KPICompleteFunction.Never:
			return false;
		case KPICompleteFunction.Less:
			return currentDoneProgress < maxProgress;
		case KPICompleteFunction.LessEqual:
			return currentDoneProgress <= maxProgress;
		case KPICompleteFunction.Greater:
			return currentDoneProgress > maxProgress;
		case KPICompleteFunction.GreaterEqual:
			return currentDoneProgress >= maxProgress;
		case KPICompleteFunction.Equal:
			return currentDoneProgress == maxProgress;
		case KPICompleteFunction.NotEqual:
			return currentDoneProgress != maxProgress;
		case KPICompleteFunction.Always:
			return true;
		default:
			break;
		}
		return false;
	}
    public float MaxProgress
    {
        get { return maxProgress; }
        set
        {
            if (SetProperty(ref maxProgress, value))
            {
                // Description is just the new maximum as text until UpdateDescIconName formats it.
                Description = string.Format("{0}", maxProgress);
                string formatStr = "<color=yellow>{0}</color>/{1}";
                // Casting to int truncates, so 3.6 shows as 3 here, while the progress setter
                // rounds it to 4.
                ProgressDesc = string.Format(formatStr, (int)currentDoneProgress, (int)maxProgress);
            }
        }
    }
    bool shouldDisplay = false;
    public bool ShouldDisplay
    {
        get { return shouldDisplay; }
        set { SetProperty(ref shouldDisplay, value); }
    }
    string description;
    public string Description
    {
        get { return description; }
        set { SetProperty(ref description, value); }
    }
    public GameTaskModel()
    {
    }
    public GameTaskModel(KPIConfig config, float targetValue)
    {
        // With a null config all defaults are kept and RewardsList stays null.
        if (config == null) return;
        dataType = config.Type;
        completeFunction = config.Function;
        // Set through the property so Description and ProgressDesc are filled at construction. The
        // targetValue argument becomes MaxProgress, not TargetValue.
        MaxProgress = targetValue;
        RewardsList = new ObservableList<RewardItemModel>();
    }
	string taskIconName;
    ObservableList<RewardItemModel> rewardsList;


	string progressDesc;
    public string ProgressDesc
    {
        get { return progressDesc; }
        set { SetProperty(ref progressDesc, value); }
    }
    public void DataUpdateNotify(float data, bool onlyApplyMax = false)
    {
        if (!onlyApplyMax)
        {
            CurrentDoneProgress = data;
        }
        else
        {
            // Keeps the larger value. With current 5 and data 3, progress stays at 5.
            CurrentDoneProgress = data > CurrentDoneProgress ? data : CurrentDoneProgress;
        }
    }
    public void DataAddNotify(float data)
    {
        // Adds through the setter, so the done check and text refresh run as well.
        CurrentDoneProgress += data;
    }
    string formater;
    public void UpdateDescIconName(string desc,string iconName)
    {
        if(dataType == KPIType.GoalZone)
        {
            // Goal-zone text is used exactly as given, with no count inserted.
            ProgressDesc = desc;
        }
        else if(dataType == KPIType.TimeTicks)
        {
            ProgressDesc = string.Format("<color=white>{0:}</color>/{1}", currentDoneProgress, MaxProgress);
            // The desc string must hold a {0} slot, which receives the coloured fraction.
            ProgressDesc = string.Format(desc,ProgressDesc);
        }
        else
        {
            ProgressDesc = string.Format("<color=red>{0:}</color>/{1}", currentDoneProgress, MaxProgress);
            ProgressDesc = string.Format(desc,ProgressDesc);
        }
		Description = string.Format(desc, MaxProgress);
        IconName = iconName;
		TaskIconName = iconName;
        // Kept so that later progress changes wrap their fraction in this same text.
        formater = desc;
    }
	public void UpdateTargetValue(int targetValue)
	{
		TargetValue = targetValue;
	}
}
