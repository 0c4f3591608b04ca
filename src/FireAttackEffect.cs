/*
 * A BaseEffect identified by one constant name, which EffectName returns so the effect can be
 * looked up.
 */
using UnityEngine;

public class FireAttackEffect : BaseEffect
{
    private const string effectName = "FireAttackEffect";

    public override string EffectName
    {
        get
        {
            return effectName;
        }
    }

    public override void ModifyValue(float newValue)
    {
        
    }
}
