/*
 * Plays a short boost animation as a character skill, then hands off to a lasting effect.
 * ModifyValue stores the effect length and pins skillDuration to animationTime. CheckExtraDuration
 * always reports that length, so the skill always enters ExtraTimeState and the countdown shows
 * both, e.g. 1 + 5 = 6. On end it swaps the player's boost effect and adds a
 * BoostPlayerStateEffect for effectDuration.
 */
using Gravity.DravoRo;
using UnityEngine;

public class BoostCharacterSkill : BaseCharacterSkill
{
	public AttackBox attackBox;

	public float animationTime;

	public ParticleSystem overrideFx;

	private float effectDuration;

	private readonly string skillName = "BoostCharacterSkill";

	public override string SkillName
	{
		get
		{
			return this.skillName;
		}
	}

	private void Awake()
	{
		this.OnAwake();
	}

	public override void ModifyValue(float newValue)
	{
		this.effectDuration = newValue;
		this.skillDuration = this.animationTime;
	}

	protected override bool CheckExtraDuration(ref float duration)
	{
		duration = this.effectDuration;
		return true;
	}

	protected override void OnCharacterSkillEnd()
	{
		ItemEffectManager instance = ItemEffectManager.Instance;
		PlayerController.Instance.boostController.runningTimeBoostFx = this.overrideFx;
		if (instance)
		{
			BaseEffect baseEffect = instance.AddEffect("BoostPlayerStateEffect", EffectDisplayType.None, false);
			IParaModifiable paraModifiable = baseEffect;
			if (paraModifiable != null)
			{
				paraModifiable.ModifyDuration(this.effectDuration);
			}
		}
	}
}
