/*
 * When the skill is taken, it adds one effect type picked at random, with a fixed icon and a
 * duration of effectDuration, through the item effect manager. CancelSkill removes that effect
 * early while it is still active, and ModifyValue sets the duration for later takes.
 */
#pragma warning disable 0108
/// <summary>
/// 随机效果技能
/// </summary>
public class RandomEffectSkill : BaseSkill, ICancelableSkill
{
    /// <summary>
    /// 效果持续时间
    /// </summary>
    public float effectDuration;

    private BaseEffect effect;
    private const string skillName = "RandomEffectSkill";
    public override void TakeSkill()
    {
        base.TakeSkill();
 
        var manager = ItemEffectManager.Instance;

        if (manager)
        {
            // Unity's integer Random.Range excludes its maximum, so the value cast to EffectType
            // is from 0 to 17.
            EffectType type = (EffectType)UnityEngine.Random.Range(0, 18);
            effect = manager.AddEffect(type.ToString(), EffectDisplayType.Collected, false);

            // When the manager adds no effect for the picked type, the take ends here with the
            // icon and duration left unset.
            if (effect == null)
            {
                return;
            }
            IParaModifiable modifiable = effect;
            effect.IconName = "icon_skill_15";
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
        if (effect != null && !effect.IsTimeEnd)
        {
            ItemEffectManager.Instance.RemoveEffect(effect);
        }
    }
}
