/*
 * Damage event payload whose Clone is a shallow MemberwiseClone, so sender and additionalEffect
 * references are shared with the original.
 */
using System;
using UnityEngine;

[Serializable]
public class DamageArgs : ICloneable<DamageArgs> {
    public float damagePoint;
    public GameObject sender;
    public GenericAttackType attackType;
    public AdditionalEffect additionalEffect;


    internal bool overrideDropNumber;
    internal int overridedNumber;

    public DamageArgs Clone() {
       var result = (DamageArgs)this.MemberwiseClone();
        return result;
    }
}
