/*
 * Places this object at the target position plus offset after each frame's movement, in edit mode
 * as well. It can copy the target's rotation, keep the rotation captured in Start, or leave
 * rotation alone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowPlayer : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public bool ignoreOwnerRotation;
    public bool onlyFollowPosition;

    Quaternion rotation;
	// Use this for initialization
	void Start ()
    {
        rotation = transform.rotation;
    }
	
	// Update is called once per frame
	void LateUpdate ()
    {
        if (target == null)
            return;

        transform.position = target.transform.position + offset;

        if (onlyFollowPosition)
            return;

        if (ignoreOwnerRotation)
            transform.rotation = rotation;
        else
            transform.rotation = target.rotation;
    }
}
