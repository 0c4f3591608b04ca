/*
 * Only holds two assignable particle system references and has no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// 角色特效组件
/// </summary>
public class AttackFxOverrider : MonoBehaviour
{
    public ParticleSystem attackFx;
    public ParticleSystem airAttackFx;
}
