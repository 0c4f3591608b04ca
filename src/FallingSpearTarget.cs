/*
 * Gives a spear target that follows owner plus offset with x pinned to roadOffset, until
 * SetTargetLocked freezes the current position for good.
 */
using FluffyUnderware.DevTools.Extensions;
using UnityEngine;

public class FallingSpearTarget
{
    public Transform owner;
    public Vector3 offset;
    private bool targetLocked;
    private Vector3 lockedTargetPosition;

    private float roadOffset;

    public FallingSpearTarget(Vector3 _offset, Transform _owner,float _roadOffset)
    {
        owner = _owner;
        offset = _offset;
        roadOffset = _roadOffset;
        targetLocked = false;
    }

    public void SetTargetLocked()
    {
        targetLocked = true;
        lockedTargetPosition = owner.position + offset;
        lockedTargetPosition.x = roadOffset;
    }

    public Vector3 TargetPosition()
    {
        if (targetLocked)
        {
            return lockedTargetPosition;
        }

        var position = owner.position + offset;
        // Example: owner at (3, 0, 50), offset (0, 0, 10) and roadOffset -2 give (-2, 0, 60).
        position.x = roadOffset;
        return position;
    }
}
