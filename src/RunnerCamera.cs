using UnityEngine;
using System;

/// <summary>
/// Calculates a roll effect for extra dynamic/action feeling driving by the player.
/// </summary>
public class RunnerCamera : MonoBehaviour
{
    public bool autoTargetPlayer;
    public bool autoSnap;
    public Transform target;

    public System.Action OnCameraUpdated;

    /// <summary>
    /// The speed for how quick the camera is following the target.
    /// </summary>
    public float horizontalMoveSpeed = 1.0f;
    public float verticalMoveSpeed = 1.0f;

    /// <summary>
    /// The speed for how fast the camera is turning to target direction
    /// </summary>
    public float turnSpeed = 1.0f;

    /// <summary>
    /// The roll speed which is used to adjust camera rolls
    /// </summary>
    public float rollSpeed = 0.2f;
    

    /// <summary>
    /// Simple amount of tilt that the camera should turn with.
    /// </summary>
    private float currentTurnAmount = 1.0f;

    /// <summary>
    /// Internal variables for calculate a smooth turning
    /// </summary>
    private float turnSpeedVelocityChange = 0;
    private Vector3 rollUp = Vector3.up;

    /// <summary>
    /// Smooth turn time for camera following to target
    /// </summary>
    public float smoothTurnTime = 0.2f;

    //"internal only"
    internal Transform cameraNode;
    //damper for pivot camera node
    internal Transform pivotNode;

    private float inertiaFollowSpeed;
    private bool enableIntertialFollow;

    [NonSerialized]
    private Rigidbody targetRigidbody;

    [NonSerialized]
    private ICameraTarget targetComponent;

    private static RunnerCamera instance;

    /// <summary>
    /// Lazily finds the instance when Awake has not run or OnDisable cleared it.
    /// </summary>
    public static RunnerCamera Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(RunnerCamera)) as RunnerCamera;
            }
            return instance;
        }
    }

    void Awake()
    {
        // Requires a Camera among the children; its parent becomes the pivot node.
        cameraNode = GetComponentInChildren<Camera>().transform;
        pivotNode = cameraNode.parent;
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }
    // Use this for initialization
    void Start()
    {
        if (autoTargetPlayer)
        {
            FindAndTargetPlayer();
        }

        if (autoSnap)
        {
            SnapToTarget();
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        this.FollowTarget();
        if (OnCameraUpdated != null)
            OnCameraUpdated();
    }

    public void SnapToTarget()
    {
        if (target == null)
        {
            return;
        }

        var cForward = target.forward;
        var cUp = target.up;

        this.turnSpeedVelocityChange = 0f;
        this.currentTurnAmount = 1f;

        transform.position = target.position;
        // With rollSpeed zero or below the up vector is world up; otherwise the target's up.
        this.rollUp = rollSpeed > 0 ? cUp : Vector3.up;
        transform.rotation = Quaternion.LookRotation(cForward, this.rollUp);
    }

    private void InertialFollowTarget()
    {
        // While inertial follow is on, the rig coasts forward at a fixed speed and ignores the
        // target.
        this.transform.position += transform.forward * this.inertiaFollowSpeed * Time.deltaTime;
    }

    private void FollowTarget()
    {
        if (this.enableIntertialFollow)
        {
            InertialFollowTarget();
            return;
        }
        // targetComponent is fetched from the target when it was not set through SetTarget.
        if (target != null && this.targetComponent == null)
        {
            this.targetComponent = target.GetComponent<ICameraTarget>();
        }
        // Follow pauses without ICameraTarget and in the dead and waiting-revive states.
        if (target == null || this.targetComponent == null || this.targetComponent.TargetState == "CounterDeadState" || this.targetComponent.TargetState == "WaittingReviveState")
        {
            return;
        }

        var cachedUp = Vector3.up;

        // Eases currentTurnAmount back to 1; SnapToTarget resets it to 1.
        currentTurnAmount = Mathf.SmoothDamp(currentTurnAmount, 1, ref turnSpeedVelocityChange, smoothTurnTime);
        //目标值
        Vector3 targetPosition = this.targetComponent.TargetPosition;
        //pivot camera momimum position

        var cPosition = Vector3.Lerp(transform.position, targetPosition, Time.smoothDeltaTime * horizontalMoveSpeed);
        // Height uses its own speed, overriding the y from the horizontal lerp.
        cPosition.y = Mathf.Lerp(transform.position.y, targetPosition.y, Time.smoothDeltaTime * verticalMoveSpeed);

        transform.position = cPosition;
        //cache目标
        var cTargetForward = this.targetComponent.TargetForward;
        // Flattening keeps the camera level; a near-vertical forward falls back to the current
        // forward.
        cTargetForward.y = 0;

        if (cTargetForward.sqrMagnitude < float.Epsilon)
        {
            cTargetForward = transform.forward;
        }

        // The look rotation uses the up vector from the previous frame, before it is updated
        // below.
        var rollRotation = Quaternion.LookRotation(cTargetForward, this.rollUp);

        //if use gravity we need to recalculate our roll up vector
        this.rollUp = rollSpeed > 0 ?
            Vector3.Slerp(this.rollUp, cachedUp,
                    this.rollSpeed * Time.deltaTime) : Vector3.up;

        //add smooth turn in towards the target forward and adjust roll up 
        //towards the players normal
        transform.rotation = Quaternion.Lerp(transform.rotation, rollRotation, this.turnSpeed * currentTurnAmount * Time.deltaTime);
    }

    public void FindAndTargetPlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            SetTarget(player.transform);
        }
    }

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
        targetRigidbody = target.GetComponent<Rigidbody>();
        targetComponent = target.GetComponent<ICameraTarget>();
    }

    public void EnableInertialFollow(float speed)
    {
        this.inertiaFollowSpeed = speed;
        this.enableIntertialFollow = true;
    }

    /// <summary>
    /// Leaving inertial mode snaps to the given position; the rotation is left unchanged.
    /// </summary>
    public void DisableInertialFollow(Vector3 position)
    {
        this.transform.position = position;
        this.enableIntertialFollow = false;
    }
}
