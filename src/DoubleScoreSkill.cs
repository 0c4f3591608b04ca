/*
 * When the skill is taken, it adds a DoubleScoreEffect with this skill's icon, lasting
 * scoreScaleDuration, through the item effect manager. CancelSkill removes that same effect early
 * if it is still active, and ModifyValue sets the duration for later takes.
 */
using UnityEngine;
#pragma warning disable 0108
/// <summary>
/// 双倍得分技能
/// </summary>
public class DoubleScoreSkill : BaseSkill, ICancelableSkill
{
    /// <summary>
    /// 双倍得分技能作用时间
    /// </summary>
    public float scoreScaleDuration;

    private BaseEffect effect;
    private const string skillName = "DoubleScoreSkill";
    public override void TakeSkill()
    {
        base.TakeSkill();

        var manager = ItemEffectManager.Instance;
        if (manager)
        {
            effect = manager.AddEffect("DoubleScoreEffect", EffectDisplayType.Collected, false);
            effect.IconName = ConstIconName;
           
            IParaModifiable modifiable = effect;
            if (modifiable != null)
            {
                modifiable.ModifyDuration(scoreScaleDuration);
            }

        }
    }
    public override string SkillName
    {
        get { return skillName; }
    }

    public override void ModifyValue(float newValue)
    {
        scoreScaleDuration = newValue;
    }
    private void Awake()
    {
        OnAwake();
    }
    public void CancelSkill()
    {
        // A missing or already finished effect makes cancelling a no-op.
        if (effect != null && !effect.IsTimeEnd)
        {
            ItemEffectManager.Instance.RemoveEffect(effect);
        }
    }
}
