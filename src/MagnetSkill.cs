/*
 * Taking the skill adds a MagnetEffect with this skill's icon for magnetDuration and keeps the
 * effect for CancelSkill, which removes it only while it has not ended. ModifyValue changes the
 * duration used by the next take.
 */
using UnityEngine;
#pragma warning disable 0108
/// <summary>
/// 磁场技能
/// </summary>
public class MagnetSkill : BaseSkill, ICancelableSkill
{
    /// <summary>
    /// 磁场技能作用时间
    /// </summary>
    public float magnetDuration;

    private BaseEffect effect;
    private const string skillName = "MagnetSkill";

    public override void TakeSkill()
    {
        base.TakeSkill();
        
        var manager = ItemEffectManager.Instance;
        if (manager)
        {
            effect = manager.AddEffect("MagnetEffect", EffectDisplayType.Collected, false);
            IParaModifiable modifiable = effect;
            effect.IconName = ConstIconName;
            if (modifiable != null)
            {
                modifiable.ModifyDuration(magnetDuration);
            }

        }

    }
    public override string SkillName
    {
        get { return skillName; }
    }
    public override void ModifyValue(float newValue)
    {
        magnetDuration = newValue;
    }
    private void Awake()
    {
        
        OnAwake();
    }
    public void CancelSkill()
    {
        // Cancelling does nothing when no effect was added or it has already run out.
        if (effect != null && !effect.IsTimeEnd)
        {
            ItemEffectManager.Instance.RemoveEffect(effect);
        }
    }
}
