/*
 * Grants a shield through ItemEffectManager when the skill is taken, stretches it to
 * shiledDuration, and lets the skill end that shield early. ModifyValue sets the duration used by
 * the next TakeSkill.
 */
using UnityEngine;

/// <summary>
/// 护盾技能
/// </summary>
public class ShieldCreatorSkill : BaseSkill, ICancelableSkill
{
	public float shiledDuration;

	private BaseEffect effect;

	const string skillName = "ShieldCreatorSkill";
	public override string SkillName
	{
		get
		{
			return skillName;
		}
	}

	public override void TakeSkill()
	{
		base.TakeSkill();
		var effectManager = ItemEffectManager.Instance;
		if (effectManager)
		{
			this.effect = effectManager.AddEffect("ShieldEffect", EffectDisplayType.Collected, false);
			var modifiable = effect as IParaModifiable;
			effect.IconName = ConstIconName;
			if (modifiable != null)
			{
				modifiable.ModifyDuration(shiledDuration);
			}
		}
	}

	void Awake()
	{
		OnAwake();
	}

	public override void ModifyValue(float newValue)
	{
		this.shiledDuration = newValue;
	}

	public void CancelSkill()
	{
		// Removes the shield only while it is still running, so cancelling after it expires, or
		// before any TakeSkill, does nothing.
		if (effect != null && !effect.IsTimeEnd)
			ItemEffectManager.Instance.RemoveEffect(effect);
	}
}
