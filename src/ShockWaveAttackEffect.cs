/*
 * Names the effect "ShockWaveAttackEffect" and ignores ModifyValue; everything else comes from
 * BaseEffect.
 */
using Gravity.DravoRo;
using UnityEngine;

public class ShockWaveAttackEffect : BaseEffect
{
    public override string EffectName
    {
        get { return "ShockWaveAttackEffect"; }
    }

    public override void ModifyValue(float newValue)
    {
    }
}
