/*
 * Taking the skill adds a DoubleCoinEffect with this skill's icon for coinScaleDuration and keeps
 * it so that CancelSkill can remove it before it expires. ModifyValue replaces the duration that
 * later takes will use.
 */
using UnityEngine;
using Gravity.DravoRo;
#pragma warning disable 0108
/// <summary>
/// 双倍金币技能
/// </summary>
public class DoubleCoinSkill : BaseSkill, ICancelableSkill
{
    /// <summary>
    /// 双倍金币技能作用时间
    /// </summary>
    public float coinScaleDuration;
    /// <summary>
    /// 双倍金币能力效果
    /// </summary>
    private BaseEffect effect;
    
    private const string skillName = "DoubleCoinSkill";
    public override void TakeSkill()
    {
        base.TakeSkill();
        
        var manager = ItemEffectManager.Instance;
        if (manager)
        {
            effect = manager.AddEffect("DoubleCoinEffect", EffectDisplayType.Collected, false);
            IParaModifiable modifiable = effect;
            effect.IconName = ConstIconName;
            if (modifiable != null)
            {
                modifiable.ModifyDuration(coinScaleDuration);
            }
        }
    }

    public override string SkillName
    {
        get { return skillName; }
    }
    
    public override void ModifyValue(float newValue)
    {
        coinScaleDuration = newValue;

    }
    private void Awake()
    {
        OnAwake();
    }
    public void CancelSkill()
    {
        // Nothing is removed if the skill was never taken or its effect has already ended.
        if (effect != null && !effect.IsTimeEnd)
        {
            ItemEffectManager.Instance.RemoveEffect(effect);
        }
    }
}
