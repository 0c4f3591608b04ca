/*
 * Moves an owner along a LaneLocomotion at the player's speed. Each frame it advances the
 * locomotion and passes the displacement and rotation to the owner, which applies them itself.
 * Control points that carry a PathFindGuid send their action to the owner and can set a new speed.
 */
using DevTools;
using FluffyUnderware.Curvy;
using UnityEngine;
using DevTools.Extensions;

public class NavagationGuider : MonoBehaviour
{
    public LaneLocomotion locomotion;
    internal INavagationOwner owner;
    internal bool ignoreLocomotion = false;
    internal float MoveSpeed { get => locomotion.Speed; set => locomotion.Speed = value; }
    void Start()
    {
        locomotion.OnControlPointReached += OnPathGuidReached;
    }
    /// <summary>
    /// Enemy owners pause while the player is dead. The speed is resynced to the player's whenever
    /// the two differ by more than 0.001, including speeds set by a guid.
    /// </summary>
    void Update()
    {
        if (owner is IEnemy && PlayerController.Instance.IsDead)
        {
            return;
        }
        if (!MathUtility.Approximately(locomotion.Speed, PlayerController.Instance.MoveSpeed, 0.001f))
        {
            locomotion.Speed = PlayerController.Instance.MoveSpeed;
        }
        UpdateTransform();
    }
    void UpdateTransform()
    {
        if (ignoreLocomotion)
        {
            return;
        }
        var position = transform.position;

        locomotion.UpdateLocomotion();

        var newPosition = locomotion.WorldPosition;
        // This is a displacement, not a speed: the guider's position before the step minus the
        // locomotion's world position after it.
        var speed = newPosition - position;
        var rotation = locomotion.LocalRotation;

        owner?.UpdateTransform(speed, rotation);
    }

    /// <summary>
    /// Control points without a PathFindGuid are ignored, and guids do nothing while no owner is
    /// set.
    /// </summary>
    void OnPathGuidReached(CurvySplineSegment controlPoint)
    {
        var guid = controlPoint.GetComponent<PathFindGuid>();
        if (guid == null)
        {
            return;
        }
        if (owner != null)
        {
            owner.OnNavagationAction(guid.actionType);
            if (guid.overrideSpeed)
            {
                locomotion.Speed = guid.moveSpeed;
            }
        }
    }
}
