/*
 * Holds skill state as bindable properties, each written through SetProperty under its own name so
 * bound views get change notices. EnableSkillView is computed from disableSkill and isLocked, so
 * the setters of those two fields also announce EnableSkillView when SetProperty reports a change.
 * The model stores values as given with no range checks; BaseSkill and BaseCharacterSkill compute
 * them.
 */
using Gravity.DataBinding;

public class BaseSkillModel : BindableObject
{
	private float characterSkillCountDown;

	private bool enableSkillDurationCount;

	private float normalizedCount;

	private bool isLocked;

	private string iconName;

	private int currentRemainCount;

	private bool skillCoolDown;

	private bool disableSkill;

	private bool enableSkillFx;

	private ICommand takeSkillCommand;

	public bool EnableSkillFx
	{
		get
		{
			return this.enableSkillFx;
		}
		set
		{
			base.SetProperty<bool>(ref this.enableSkillFx, value, "EnableSkillFx");
		}
	}

	public bool SkillCoolDown
	{
		get
		{
			return this.skillCoolDown;
		}
		set
		{
			base.SetProperty<bool>(ref this.skillCoolDown, value, "SkillCoolDown");
		}
	}

	public int CurrentRemainCount
	{
		get
		{
			return this.currentRemainCount;
		}
		set
		{
			base.SetProperty<int>(ref this.currentRemainCount, value, "CurrentRemainCount");
		}
	}

	public float NormalizedCount
	{
		get
		{
			return this.normalizedCount;
		}
		set
		{
			base.SetProperty<float>(ref this.normalizedCount, value, "NormalizedCount");
		}
	}

	public bool IsLocked
	{
		get
		{
			return this.isLocked;
		}
		set
		{
			if (base.SetProperty<bool>(ref this.isLocked, value, "IsLocked"))
			{
				base.NotifyPropertyChanged("EnableSkillView");
			}
		}
	}

	public string IconName
	{
		get
		{
			return this.iconName;
		}
		set
		{
			base.SetProperty<string>(ref this.iconName, value, "IconName");
		}
	}

	public ICommand TakeSkillCommand
	{
		get
		{
			return this.takeSkillCommand;
		}
		set
		{
			base.SetProperty<ICommand>(ref this.takeSkillCommand, value, "TakeSkillCommand");
		}
	}

	public bool DisableSkill
	{
		get
		{
			return this.disableSkill;
		}
		set
		{
			if (base.SetProperty<bool>(ref this.disableSkill, value, "DisableSkill"))
			{
				base.NotifyPropertyChanged("EnableSkillView");
			}
		}
	}

	public bool EnableSkillView
	{
		get
		{
			// Visible only when the skill is neither disabled nor locked.
			return !this.disableSkill && !this.isLocked;
		}
	}

	/// <summary>
	/// Remaining time of a running character skill, including any extra phase, counted down in
	/// BaseCharacterSkill.OnUpdate.
	/// </summary>
	public float CharacterSkillCountDown
	{
		get
		{
			return this.characterSkillCountDown;
		}
		set
		{
			base.SetProperty<float>(ref this.characterSkillCountDown, value, "CharacterSkillCountDown");
		}
	}

	public bool EnableSkillDurationCount
	{
		get
		{
			return this.enableSkillDurationCount;
		}
		set
		{
			base.SetProperty<bool>(ref this.enableSkillDurationCount, value, "EnableSkillDurationCount");
		}
	}
}
