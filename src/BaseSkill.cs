/*
 * Base for every skill: keeps a cooldown timer, an optional use limit and a set of disable tags,
 * and mirrors their state into a BaseSkillModel that the UI binds to. Subclasses must call OnAwake
 * before using any model-backed property, since those all dereference model. OnUpdate advances the
 * timer in Time mode, and CheckIfSkillCoolDown raises OnCoolDown once when the timer reaches
 * CoolDownTime. TakeSkill resets the timer and clears the flag for the next cycle. SkillCanTake is
 * the command's can-execute check and also updates the icon and effect flags.
 */
using System;
using System.Collections.Generic;
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public abstract class BaseSkill : BindableMonoBehaviour, IParaModifiable
{
	public enum SkillCoolDownMode
	{
		Time,
		Energy
	}

	public const string ConstIconName = "Icon_equipment";

	public float coolDownTime;

	/// <summary>
	/// Zero means unlimited uses.
	/// </summary>
	public int canUseTimes;

	internal string enabledSkillIcon;

	internal string disabledSkillIcon;

	internal Vector3 moveStartPosition;

	protected bool tutorialMode;

	/// <summary>
	/// Only Time mode advances the timer in OnUpdate; in Energy mode it moves only through outside
	/// calls.
	/// </summary>
	protected BaseSkill.SkillCoolDownMode coolDownMode;

	protected int currentUseTimes;

	protected BaseSkillModel model;

	/// <summary>
	/// Maps each tag to whether it disables the skill; see SetEnableSkill.
	/// </summary>
	private Dictionary<string, bool> disableSkillTags = new Dictionary<string, bool>();

	private float currentTimer;

	public abstract string SkillName { get; }

	public bool TutorialMode
	{
		get
		{
			return this.tutorialMode;
		}
		set
		{
			this.tutorialMode = value;
		}
	}

	public BaseSkillModel Model
	{
		get
		{
			return this.model;
		}
	}

	public bool EnableSkillFx
	{
		get
		{
			return this.model.EnableSkillFx;
		}
		set
		{
			this.model.EnableSkillFx = value;
		}
	}

	public bool SkillCoolDown
	{
		get
		{
			return this.model.SkillCoolDown;
		}
		set
		{
			this.model.SkillCoolDown = value;
		}
	}

	public int CurrentRemainCount
	{
		get
		{
			return this.model.CurrentRemainCount;
		}
		set
		{
			this.model.CurrentRemainCount = value;
		}
	}

	public int CurrentUseTimes
	{
		get
		{
			return this.currentUseTimes;
		}
		set
		{
			if (this.currentUseTimes != value)
			{
				this.currentUseTimes = value;
				if (this.canUseTimes != 0)
				{
					// Example: canUseTimes 3 and 1 use leave 2 remaining; 5 uses clamp to 0.
					this.CurrentRemainCount = Mathf.Clamp(this.canUseTimes - this.currentUseTimes, 0, this.canUseTimes);
				}
			}
		}
	}

	public float CurrentTimer
	{
		get
		{
			return this.currentTimer;
		}
		set
		{
			if (this.currentTimer != value)
			{
				this.currentTimer = value;
				// A zero CoolDownTime skips the ratio to avoid dividing by zero.
				if (this.CoolDownTime != 0f)
				{
					// Example: CoolDownTime 10 and a timer of 2.5 give 0.25; a timer of 12 clamps
					// to 1.
					float normalized = Mathf.Clamp01(this.currentTimer / this.CoolDownTime);
					// Only pushes a new value when it differs from the current one beyond the
					// 0.001 tolerance, which limits binding updates.
					if (!MathUtility.Approximately(normalized, this.NormalizedCount, 0.001f))
					{
						this.NormalizedCount = normalized;
					}
				}
			}
		}
	}

	public float CoolDownTime
	{
		get
		{
			return this.coolDownTime;
		}
	}

	public float NormalizedCount
	{
		get
		{
			return this.model.NormalizedCount;
		}
		private set
		{
			this.model.NormalizedCount = value;
		}
	}

	public bool IsLocked
	{
		get
		{
			return this.model.IsLocked;
		}
		set
		{
			this.model.IsLocked = value;
		}
	}

	public string IconName
	{
		get
		{
			return this.model.IconName;
		}
		set
		{
			this.model.IconName = value;
		}
	}

	public ICommand TakeSkillCommand
	{
		get
		{
			return this.model.TakeSkillCommand;
		}
		set
		{
			this.model.TakeSkillCommand = value;
		}
	}

	public bool DisableSkill
	{
		get
		{
			return this.model.DisableSkill;
		}
		set
		{
			this.model.DisableSkill = value;
		}
	}

	public bool EnableSkillView
	{
		get
		{
			return this.model.EnableSkillView;
		}
	}

	internal event Action OnCoolDown;

	public virtual void TakeSkill()
	{
		this.CurrentTimer = 0f;
		// Unlimited skills keep the count at 0.
		this.CurrentUseTimes = ((this.canUseTimes != 0) ? (this.CurrentUseTimes + 1) : 0);
		this.SkillCoolDown = false;
		BaseCharacterSkill baseCharacterSkill = this as BaseCharacterSkill;
		if (baseCharacterSkill != null)
		{
			GameGUIInstance.Instance.PlayCharacterSkillFx(false);
		}
		TaskViewModel.Instance.AddData(1f, KPIType.UseSkillTimes);
	}

	public virtual void Init()
	{
		// Starting at CoolDownTime makes the skill ready at once.
		this.CurrentTimer = this.CoolDownTime;
	}

	public virtual void OnUpdate()
	{
		if (!this.IsLocked && this.coolDownMode == SkillCoolDownMode.Time && (this.canUseTimes == 0 || this.CurrentRemainCount > 0))
		{
			this.CurrentTimer += Time.deltaTime;
			// SkillCoolDown latches true, so OnCoolDown fires once per cycle until TakeSkill
			// clears it.
			this.CheckIfSkillCoolDown();
		}
	}

	public virtual bool SkillCanTake()
	{
		if (this.DisableSkill)
		{
			return false;
		}
		bool canTake = !(PlayerController.Instance.IsDead || !GameInput.Instance.EnableInput || PlayerController.Instance.IsGlideState);
		if (!canTake)
		{
			canTake = false;
		}
		if (!this.tutorialMode && this.IsLocked)
		{
			canTake = false;
		}
		if (this.canUseTimes != 0 && this.CurrentRemainCount <= 0)
		{
			canTake = false;
		}
		if (this.CurrentTimer < this.CoolDownTime)
		{
			canTake = false;
		}
		// Every call rewrites the icon and effect flag, so checking also refreshes the view.
		this.IconName = ((!canTake) ? this.disabledSkillIcon : this.enabledSkillIcon);
		this.EnableSkillFx = canTake;
		return canTake;
	}

	protected virtual void OnAwake()
	{
		this.model = new BaseSkillModel();
		// The command runs TakeSkill and uses SkillCanTake as its can-execute check.
		this.TakeSkillCommand = new RelayCommand(new Action(this.TakeSkill), new Func<bool>(this.SkillCanTake));
	}

	protected void CheckIfSkillCoolDown()
	{
		if (this.CurrentTimer >= this.CoolDownTime && !this.SkillCoolDown)
		{
			this.SkillCoolDown = true;
			if (this.OnCoolDown != null)
			{
				this.OnCoolDown();
			}
		}
	}

	public virtual void RefeshSkill()
	{
		// The property setter also restores CurrentRemainCount for use-limited skills.
		this.CurrentUseTimes = 0;
		this.CurrentTimer = this.coolDownTime;
		// Raises OnCoolDown if the skill was not already flagged as ready.
		this.CheckIfSkillCoolDown();
		this.EnableSkillFx = true;
	}

	public virtual void ModifyDuration(float newDuration)
	{
		// Changes the cooldown length; NormalizedCount is recalculated on the next timer change.
		this.coolDownTime = newDuration;
	}

	public abstract void ModifyValue(float newValue);

	public void SetEnableSkill(string tag, bool flag)
	{
		if (this.disableSkillTags.ContainsKey(tag))
		{
			this.disableSkillTags[tag] = flag;
		}
		else
		{
			this.disableSkillTags.Add(tag, flag);
		}
		// Any tag set to true disables the skill, and it is enabled again only when every tag is
		// false. Example: "A" true and "B" false disable it; setting "A" false re-enables it.
		foreach (KeyValuePair<string, bool> tagEntry in this.disableSkillTags)
		{
			if (tagEntry.Value)
			{
				this.DisableSkill = true;
				return;
			}
		}
		this.DisableSkill = false;
	}
}
