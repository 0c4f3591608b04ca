/*
 * A BaseEffect that needs a sphere collider and carries an attack box whose damage is credited to
 * the player.
 */
using UnityEngine;
using Gravity.DravoRo;

[RequireComponent(typeof(SphereCollider))]
public class FuryAttackEffect : BaseEffect
{
    public AttackBox attackBox;

    private const string effectName = "FuryAttackEffect";

    public override string EffectName
    {
        get
        {
            return effectName;
        }
    }

    /// <summary>
    /// Sets the player's GameObject as the damage sender, so PlayerController.Instance must exist
    /// by Start.
    /// </summary>
    void Start()
    {
        attackBox.damage.sender = PlayerController.Instance.gameObject;
    }

    public override void OnRemoveEffect()
    {
        base.OnRemoveEffect();
        var taskViewModel = TaskViewModel.Instance;
        if (taskViewModel)
        {
        }
    }

    public override void ModifyValue(float newValue)
    {
    }
}
