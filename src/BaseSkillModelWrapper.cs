/*
 * Bindable proxy that exposes a BaseSkillModel's read-only properties and relays its
 * PropertyChanged notifications, so views stay bound while the skill model behind them is swapped.
 * A null source is replaced by a fresh placeholder model, which keeps every getter from
 * dereferencing null; ValidSource reports which of the two cases applies.
 */
using Gravity.DataBinding;
using UnityEngine;

public class BaseSkillModelWrapper : BindableObject
{
	BaseSkillModel sourceModel;
	
	bool isDummySource;
	
	public BaseSkillModelWrapper(BaseSkillModel source)
	{
		ReplaceSource(source);
	}
	
	public bool ValidSource
	{
		get
		{
			return !isDummySource;
		}
	}
	
	public BaseSkillModel SourceModel
	{
		get
		{
			return sourceModel;
		}
	}
	
	public bool EnableSkillFx
	{
		get
		{
			return sourceModel.EnableSkillFx;
		}
	}
	public bool SkillCoolDown
	{
		get
		{
			return sourceModel.SkillCoolDown;
		}
	}
	public int CurrentRemainCount
	{
		get
		{
			return sourceModel.CurrentRemainCount;
		}
	}
	public float NormalizedCount
	{
		get
		{
			return sourceModel.NormalizedCount;
		}
	}
    public bool IsLocked
	{
		get
		{
            return sourceModel.IsLocked;
		}
	}

    public string IconName
    {
        get { return sourceModel.IconName; }
    }

	public Gravity.DataBinding.ICommand TakeSkillCommand
	{
		get
		{
			return sourceModel.TakeSkillCommand;
		}
	}

	public bool DisableSkill
	{
		get
		{
			return sourceModel.DisableSkill;
		}
	}
	
	public bool EnableSkillView
	{
		get
		{
			return sourceModel.EnableSkillView;
		}
	}
	public float CharacterSkillCountDown
	{
		get
		{
			return sourceModel.CharacterSkillCountDown;
		}
	}
    public bool EnableSkillDurationCount
    {
        get { return sourceModel.EnableSkillDurationCount; }
    }

	/// <summary>
	/// Adapts the model's (sender, name) event to BindableObject's single-name notification.
	/// </summary>
	void NotifyPropertyChanged(object arg1, string arg2) {
		NotifyPropertyChanged(arg2);
	}
	
	/// <summary>
	/// Unhooks the old model before hooking the new one, so a replaced model no longer raises
	/// changes here. It ends by notifying all properties because every getter now reads a different
	/// source.
	/// </summary>
	public void ReplaceSource(BaseSkillModel source)
	{
		if(sourceModel != null)
		{
			sourceModel.PropertyChanged -= NotifyPropertyChanged;
		}
		sourceModel = source;
		if(sourceModel == null)
		{
			isDummySource = true;
			sourceModel = new BaseSkillModel();
		}
		else
		{
			isDummySource = false;
		}
		if(sourceModel != null)
		{
			sourceModel.PropertyChanged += NotifyPropertyChanged;
		}
		NotifyAllPropertiesChanged();
	}
}
