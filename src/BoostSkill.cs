/*
 * Instant boost with no prepare phase: TakeSkill runs the shared cooldown and use bookkeeping,
 * then adds a BoostPlayerStateEffect lasting boostDuration and keeps it, so CancelSkill can remove
 * it while it is still running.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostSkill : BaseSkill, ICancelableSkill
{
	public float boostDuration;

	private BaseEffect effect;

	private readonly string skillName = "BoostSkill";

	public override string SkillName
	{
		get
		{
			return this.skillName;
		}
	}

	public override void ModifyValue(float newValue)
	{
		this.boostDuration = newValue;
	}

	public override void TakeSkill()
	{
		base.TakeSkill();
		ItemEffectManager instance = ItemEffectManager.Instance;
		if (instance)
		{
			this.effect = instance.AddEffect("BoostPlayerStateEffect", EffectDisplayType.Collected, false);
			IParaModifiable paraModifiable = this.effect;
			if (paraModifiable != null)
			{
				paraModifiable.ModifyDuration(this.boostDuration);
			}
		}
	}

	private void Awake()
	{
		this.OnAwake();
	}

	public void CancelSkill()
	{
		if (this.effect != null && !this.effect.IsTimeEnd)
		{
			ItemEffectManager.Instance.RemoveEffect(this.effect);
		}
	}
}
