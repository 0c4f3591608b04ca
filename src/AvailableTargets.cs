// AvailableTargets: the player's target lock. A trigger ahead of the player keeps the slicable targets in
// it. CheckHasTargetToAttack locks the nearest valid one ahead in the lane the input points to (the player's
// own for a jump or slide, the neighbouring one for left or right), UpdateRollTarget locks one seen right in
// front. OnDamageTarget strikes the target at the given place with args and the input's attack type, judged
// by the player's perfect-attack and combo controllers.
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;

public class AvailableTargets : MonoBehaviour
{
    // By InputDirectionType: Left, Right, Jump, Down.
    private static readonly GenericAttackType[] AttackTypes =
    {
        GenericAttackType.LeftSliceAttack, GenericAttackType.RightSliceAttack, GenericAttackType.PlayerAirAttack, GenericAttackType.PlayerSlide,
    };

    public DamageArgs args;

    // How long the air pre-attack animation runs at speed 1.
    [SerializeField]
    private float airPreAttackAnimationLength = 0.5f;

    private List<Indicator> indicators = new List<Indicator>();

    public Indicator CurrentLockedIndicator { get; private set; }

    void OnTriggerEnter(Collider other)
    {
        var target = GetTarget(other);
        if (target != null)
            GetIndicator(target);
    }

    void OnTriggerExit(Collider other)
    {
        var target = GetTarget(other);
        indicators.RemoveAll(x => x.slicableTarget == target);
        if (CurrentLockedIndicator != null && CurrentLockedIndicator.slicableTarget == target)
            CurrentLockedIndicator = null;
    }

    public bool CheckHasTargetToAttack(InputDirectionType direction)
    {
        var player = PlayerController.Instance;
        var locomotion = player.locomotion;
        var lane = locomotion.CurrentLane;
        CurvySpline spline = locomotion.CurrentSpline;
        if (direction == InputDirectionType.Left || direction == InputDirectionType.Right)
            spline = !lane ? null : direction == InputDirectionType.Left ? lane.leftSpline : lane.rightSpline;

        DropGoneTargets();
        Indicator nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (var indicator in indicators)
        {
            var targetLocomotion = indicator.slicableTarget.Locomotion;
            if (!spline || !indicator.CheckTargetValid() || indicator.damageable == null || !targetLocomotion
                || targetLocomotion.CurrentSpline != spline && targetLocomotion.CurrentSpline != spline.NextSpline)
                continue;
            float distance = Vector3.Dot(indicator.slicableTarget.CurrentPosition - player.transform.position, player.transform.forward);
            if (distance > 0 && distance < nearestDistance)
            {
                nearest = indicator;
                nearestDistance = distance;
            }
        }
        CurrentLockedIndicator = nearest;
        return nearest != null;
    }

    public void UpdateRollTarget(ISlicableTarget target)
    {
        CurrentLockedIndicator = GetIndicator(target);
    }

    public void OnDamageTarget(Vector3 position, InputDirectionType direction)
    {
        DropGoneTargets();
        Indicator target = null;
        float nearestDistance = float.MaxValue;
        foreach (var indicator in indicators)
        {
            float distance = (indicator.slicableTarget.CurrentPosition - position).sqrMagnitude;
            if (indicator.CheckTargetValid() && indicator.damageable != null && distance < nearestDistance)
            {
                target = indicator;
                nearestDistance = distance;
            }
        }
        if (target == null)
            return;

        var player = PlayerController.Instance;
        var damage = args.Clone();
        damage.sender = player.gameObject;
        damage.attackType = AttackTypes[(int)direction];
        bool perfect = target.mustPerfect || player.perfectAttackController.PerfectAttackCheck();
        target.mustPerfect = false;
        if (perfect)
            damage.additionalEffect = AdditionalEffect.PerfectAttack;
        if (!target.damageable.Damage(damage))
            return;
        player.comboController.DamagedTarget(target.obj);
        if (target.enemy != null)
            player.perfectAttackController.ApplyPerfectAttack(perfect, target.enemy.IsDead);
    }

    /// <summary>
    /// The speed that makes the air pre-attack animation last duration.
    /// </summary>
    public void InitAirPreAttackAnimationSpeed(float duration, out float speed)
    {
        speed = airPreAttackAnimationLength / duration;
    }

    /// <summary>
    /// A target put away (back to its pool) leaves without a trigger exit.
    /// </summary>
    void DropGoneTargets()
    {
        indicators.RemoveAll(x => !x.obj || !x.obj.activeInHierarchy);
    }

    static ISlicableTarget GetTarget(Collider other)
    {
        return other.attachedRigidbody ? other.attachedRigidbody.GetComponent<ISlicableTarget>() : other.GetComponent<ISlicableTarget>();
    }

    Indicator GetIndicator(ISlicableTarget target)
    {
        var indicator = indicators.Find(x => x.slicableTarget == target);
        if (indicator == null)
        {
            var component = target as Component;
            indicator = new Indicator
            {
                obj = component ? component.gameObject : null,
                slicableTarget = target,
                enemy = target as IEnemy,
                damageable = target as IDamageable,
                moveable = target as IMoveable,
            };
            indicators.Add(indicator);
        }
        return indicator;
    }
}
