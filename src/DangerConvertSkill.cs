/*
 * When the skill is taken, it adds a DangerConvertEffect with this skill's icon and a duration of
 * effectDuration through the item effect manager. It keeps a reference so CancelSkill can remove
 * the effect early while it is still running. ModifyValue only changes the duration used by the
 * next take.
 */
using UnityEngine;
#pragma warning disable 0108
/// <summary>
/// 危险回转技能
/// </summary>
public class DangerConvertSkill : BaseSkill, ICancelableSkill
{
    /// <summary>
    /// 作用时间
    /// </summary>
    public float effectDuration;
    /// <summary>
    /// 添加的能力效果
    /// </summary>
    private BaseEffect effect;
    const string skillName = "DangerConvertSkill";
    public override void TakeSkill()
    {
        base.TakeSkill();

        var manager = ItemEffectManager.Instance;
        if (manager)
        {
            EffectType type = EffectType.DangerConvertEffect;
            effect = manager.AddEffect(type.ToString(), EffectDisplayType.Collected, false);            
            IParaModifiable modifiable = effect;
            effect.IconName = ConstIconName;
            if (modifiable != null)
            {
                modifiable.ModifyDuration(effectDuration);
            }
        }
    }
    public override string SkillName
    {
        get { return skillName; }
    }
    public override void ModifyValue(float newValue)
    {
        effectDuration = newValue;     
    }
    private void Awake()
    {
        OnAwake();
    }
    public void CancelSkill()
    {
        // Removal happens only for an effect that was added and has not yet run out; otherwise
        // cancelling does nothing.
        if (effect != null && !effect.IsTimeEnd)
        {
            ItemEffectManager.Instance.RemoveEffect(effect);
        }
    }
}
