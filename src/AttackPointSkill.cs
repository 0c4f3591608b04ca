/*
 * When taken, the skill asks ItemEffectManager for an "AttackPointModifyEffect", gives it the
 * skill's icon and, if the effect accepts parameters, sets its duration from attackPointDuration
 * and its amount from attackPointAdd. CancelSkill removes that effect if it has not yet timed out.
 */
using UnityEngine;

public class AttackPointSkill : BaseSkill, ICancelableSkill
{
    public float attackPointDuration;  //持续时间
    public float attackPointAdd = 1;

    private BaseEffect effect;

    public override string SkillName
    {
        get
        {
            return skillName;
        }
    }

    const string skillName = "AttackPointSkill";

    public override void TakeSkill()
    {
        base.TakeSkill();

        ItemEffectManager itemEffect = ItemEffectManager.Instance;
        if (itemEffect)
        {
            effect = itemEffect.AddEffect("AttackPointModifyEffect", EffectDisplayType.Collected, false);
            IParaModifiable iModifiable = effect as IParaModifiable;
            effect.IconName = ConstIconName;
            if (iModifiable != null)
            {
                iModifiable.ModifyDuration(attackPointDuration);
                iModifiable.ModifyValue(attackPointAdd);
            }
        }

    }

    /// <summary>
    /// Only the duration is replaced here and attackPointAdd keeps its value. The new duration is
    /// read on the next TakeSkill, so an effect that already exists is not changed.
    /// </summary>
    public override void ModifyValue(float newValue)
    {
        attackPointDuration = newValue;
    }

    void Awake()
    {
        OnAwake();
    }

    public void CancelSkill()
    {
        //取消技能，取消随之而来的效果
        if (effect != null && !effect.IsTimeEnd)
        {
            ItemEffectManager.Instance.RemoveEffect(effect);
        }
    }
}
