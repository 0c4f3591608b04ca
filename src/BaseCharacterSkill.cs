/*
 * Runs a character skill as a timed state machine driven by OnUpdate. TakeSkill enters
 * PrepareState, which sets the "CharacterSkill" time scale to zero, shows a hint and locks
 * pausing. After prepareDuration of unscaled time it enters TakingState for skillDuration, then
 * SkillEndState, then ExtraTimeState or CoolingState as CheckExtraDuration decides. Each entry
 * action lives in the SkillStateProperty setter, so states must be changed through the property,
 * not the field. Subclasses hook in through the virtual On* methods and CheckExtraDuration, while
 * the model's countdown fields drive a separate on-screen duration display.
 */
using Gravity.DravoRo;
using UnityEngine;

public class BaseCharacterSkill : BaseSkill
{
	public enum SkillState
	{
		None,
		CoolingState,
		PrepareState,
		TakingState,
		SkillEndState,
		ExtraTimeState
	}

	/// <summary>
	/// Used to set the scale to 0 in PrepareState and back to 1 when the skill starts or is
	/// cancelled.
	/// </summary>
	private const string TimeScaleTag = "CharacterSkill";

	public float skillDuration;

	public float prepareDuration;

	public ParticleSystem skillFx;

	public string animationName;

	internal string descName;

	/// <summary>
	/// Bonus cooldown added through ApplyCoolDownTime since the last TakeSkill; it limits how much
	/// can be added.
	/// </summary>
	protected float currentCoolingDown;

	private BaseCharacterSkill.SkillState skillState;

	/// <summary>
	/// Shared countdown for the prepare, taking and extra-time phases; each state entry reloads it.
	/// </summary>
	protected float timer;

	public float CharacterSkillCountDown
	{
		get
		{
			return this.model.CharacterSkillCountDown;
		}
		set
		{
			this.model.CharacterSkillCountDown = value;
		}
	}

	public bool EnableSkillDurationCount
	{
		get
		{
			return this.model.EnableSkillDurationCount;
		}
		set
		{
			this.model.EnableSkillDurationCount = value;
		}
	}

	/// <summary>
	/// Entry actions run only when the value changes, so assigning the current state again does
	/// nothing; None, CoolingState and ExtraTimeState have no entry action here.
	/// </summary>
	public BaseCharacterSkill.SkillState SkillStateProperty
	{
		get
		{
			return this.skillState;
		}
		set
		{
			if (this.skillState != value)
			{
				this.skillState = value;
				switch (this.skillState)
				{
				case BaseCharacterSkill.SkillState.SkillEndState:
					this.OnCharacterSkillEnd();
					break;
				case BaseCharacterSkill.SkillState.PrepareState:
				{
					TimeController.GetInstance().SetTimeScale(TimeScaleTag, 0f);
					this.timer = this.prepareDuration;
					HintViewModel hintViewModel = PlayerController.Instance.HintViewModel;
					hintViewModel.EnableSkillHint = true;
					hintViewModel.SkillAnimationEvent.SetTrigger();
					GameGUIInstance.Instance.pauseButton.SetActive(false);
					GamePropManager.Instance.gameResumeViewModel.lockPause = true;
					this.OnSkillPrepare();
					break;
				}
				// Undoes the pause lock and time-scale freeze from PrepareState before the
				// subclass starts the skill.
				case BaseCharacterSkill.SkillState.TakingState:
					GamePropManager.Instance.gameResumeViewModel.lockPause = false;
					GameGUIInstance.Instance.pauseButton.SetActive(true);
					TimeController.GetInstance().SetTimeScale(TimeScaleTag, 1f);
					this.OnTakeCharacterSkill();
					this.timer = this.skillDuration;
					break;
				}
			}
		}
	}

	public override string SkillName
	{
		get
		{
			return null;
		}
	}

	protected virtual void PrepareStateAction()
	{
	}

	protected virtual void OnSkillPrepare()
	{
	}

	/// <summary>
	/// Returns whether an extra phase follows the skill; the base never adds one, so skills go
	/// straight from SkillEndState to CoolingState.
	/// </summary>
	protected virtual bool CheckExtraDuration(ref float duration)
	{
		duration = 0f;
		return false;
	}

	protected virtual void OnTakeCharacterSkill()
	{
		PlayerController.Instance.TakeCharacterSkill(false);
	}

	protected virtual void OnCharacterSkillEnd()
	{
	}

	protected virtual void OnSkillTaking()
	{
	}

	public void OnDamagedTarget(IDamageable obj)
	{
		PlayerController.Instance.comboController.DamagedGameElements(obj);
	}

	public override void RefeshSkill()
	{
		base.RefeshSkill();
		GameGUIInstance.Instance.PlayCharacterSkillFx(true);
	}

	public override void ModifyValue(float newValue)
	{
		this.skillDuration = newValue;
	}

	public override void TakeSkill()
	{
		// In tutorial mode the call does nothing.
		if (!base.TutorialMode)
		{
			PlayerController player = PlayerController.Instance;
			if (player == null)
			{
				return;
			}
			if (player.IsDead || player.IsSkillLocked)
			{
				return;
			}
			// base.TakeSkill zeroes the cooldown timer and counts the use before the prepare phase
			// starts.
			base.TakeSkill();
			this.SkillStateProperty = BaseCharacterSkill.SkillState.PrepareState;
			this.currentCoolingDown = 0f;
		}
	}

	public override bool SkillCanTake()
	{
		PlayerController player = PlayerController.Instance;
		// Replaces the base checks rather than extending them: it adds the skill lock and the
		// CanUseSkill-or-tutorial condition, and boss levels always refuse.
		bool canTake = !player.IsDead && GameInput.Instance.EnableInput && !player.IsSkillLocked && (player.CanUseSkill || this.tutorialMode);
		if (LevelManager.Instance && LevelManager.Instance.levelType == LevelType.BossLevel)
		{
			canTake = false;
		}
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
		this.IconName = ((!canTake) ? this.disabledSkillIcon : this.enabledSkillIcon);
		this.EnableSkillFx = canTake;
		return canTake;
	}

	public override void OnUpdate()
	{
		switch (this.skillState)
		{
		case BaseCharacterSkill.SkillState.CoolingState:
			// The cooldown timer only advances while cooling, so time spent preparing or taking
			// does not count toward it.
			base.OnUpdate();
			break;
		case BaseCharacterSkill.SkillState.PrepareState:
		{
			bool isPaused = LevelStateMachine.GetInstance() && LevelStateMachine.GetInstance().IsPaused;
			if (isPaused)
			{
				break;
			}
			// Uses Time.unscaledDeltaTime, which ignores Time.timeScale, so the prepare countdown
			// is measured in real time.
			this.timer -= Time.unscaledDeltaTime;
			if (this.timer < 0f)
			{
				// Entering TakingState resets timer to skillDuration; the displayed countdown adds
				// any extra phase, e.g. skillDuration 2 and an extra of 5 show 7.
				this.SkillStateProperty = BaseCharacterSkill.SkillState.TakingState;
				float extraDuration = 0f;
				this.CheckExtraDuration(ref extraDuration);
				this.CharacterSkillCountDown = this.skillDuration + extraDuration;
				this.EnableSkillDurationCount = true;
			}
			// Runs on every unpaused prepare frame, including the frame that leaves the state.
			this.PrepareStateAction();
			break;
		}
		case BaseCharacterSkill.SkillState.TakingState:
			this.timer -= Time.deltaTime;
			if (this.timer < 0f)
			{
				// Passing through SkillEndState runs OnCharacterSkillEnd before the next state is
				// picked.
				this.SkillStateProperty = BaseCharacterSkill.SkillState.SkillEndState;
				float extraDuration = 0f;
				if (this.CheckExtraDuration(ref extraDuration))
				{
					this.SkillStateProperty = BaseCharacterSkill.SkillState.ExtraTimeState;
					this.timer = extraDuration;
				}
				else
				{
					this.SkillStateProperty = BaseCharacterSkill.SkillState.CoolingState;
				}
			}
			break;
		case BaseCharacterSkill.SkillState.ExtraTimeState:
			this.timer -= Time.deltaTime;
			if (this.timer < 0f)
			{
				this.SkillStateProperty = BaseCharacterSkill.SkillState.CoolingState;
			}
			break;
		}
		// The display countdown uses scaled time, runs whatever the state, and stops and clamps at
		// zero once it goes negative.
		if (this.EnableSkillDurationCount)
		{
			this.CharacterSkillCountDown -= Time.deltaTime;
			if (this.CharacterSkillCountDown < 0f)
			{
				this.EnableSkillDurationCount = false;
				this.CharacterSkillCountDown = 0f;
			}
		}
	}

	public void CancelSkill()
	{
		if (this.SkillStateProperty != BaseCharacterSkill.SkillState.CoolingState && this.SkillStateProperty != BaseCharacterSkill.SkillState.None && this.SkillStateProperty != BaseCharacterSkill.SkillState.SkillEndState)
		{
			// Leaving PrepareState this way skips the TakingState entry, so its unfreeze and pause
			// unlock are done here.
			if (this.SkillStateProperty == BaseCharacterSkill.SkillState.PrepareState)
			{
				GamePropManager.Instance.gameResumeViewModel.lockPause = false;
				GameGUIInstance.Instance.pauseButton.SetActive(true);
				TimeController.GetInstance().SetTimeScale(TimeScaleTag, 1f);
			}
			PlayerController.Instance.TakeCharacterSkill(true);
			// Two assignments in a row make the SkillEndState entry run OnCharacterSkillEnd before
			// settling in CoolingState.
			this.SkillStateProperty = BaseCharacterSkill.SkillState.SkillEndState;
			this.SkillStateProperty = BaseCharacterSkill.SkillState.CoolingState;
			this.EnableSkillDurationCount = false;
			this.CharacterSkillCountDown = 0f;
		}
	}

	public virtual void ApplyCoolDownTime(float time)
	{
		// The total is checked after adding, so the add that reaches the cap is dropped too: with
		// a cap of 10, three adds of 4 advance the timer by 4 and 4, and the third is skipped at
		// 12.
		this.currentCoolingDown += time;
		if (!(this.currentCoolingDown >= GameData.MAX_COOL_DOWN_TIME))
		{
			this.CurrentTimer += time;
		}
	}
}
