/*
 * Pooled obstacles that show and hide a root object, which is rootNode when assigned and the
 * obstacle itself otherwise. Kill hands the root back to the GameElementController pool when one
 * exists and otherwise deactivates it directly. ActiveInstance re-shows the root only after a
 * DeActiveInstance has marked it recycled, so a first activation leaves it as placed. PatrolDog
 * walks a model back and forth on local x once triggered. RotateObstacle rotates a target when its
 * sensor fires, then shakes it.
 */
using System;
using UnityEngine;
using DevTools;
using FluffyUnderware.Curvy;


[DisallowMultipleComponent]
public class Obstacle : MonoBehaviour, IRecyclableInstance, IMultipleElement, IDynamicGroupElement, IJumpOverElement
{
    public BlockType blockType;
    public bool canJumpOver = false;
    public PlayerController.DeadType effectPlayerDeadType;
    public bool reviveWithSafePoint;
    [Header("Set If Override Safe Spline")]
    public CurvySpline overridedReviveSpline;
    public int elementCount = 1;
    public int safePointDirection = 1;

    public bool ignoreKillEvent = false;
    public GameObject rootNode;
    bool markedRecycled = false;

    public virtual void ActiveInstance()
    {
        if (!markedRecycled)
        {
            return;
        }
        var targetRoot = rootNode ? rootNode : gameObject;
        targetRoot.SetActive(true);
    }

    public void Kill()
    {
        if (ignoreKillEvent)
        {
            return;
        }
        if (GameElementController.Instance)
        {
            GameElementController.Instance.pool.SetFreeObject(rootNode ? rootNode : gameObject);
        }
        else
        {
            DeActiveInstance();
        }
    }

    public virtual void DeActiveInstance()
    {
        markedRecycled = true;
        var targetRoot = rootNode ? rootNode : gameObject;
        targetRoot.SetActive(false);
    }

    public int ElementCount { get => elementCount; }

    public GameObject GameObject => rootNode ? rootNode : gameObject;

    public bool CanJumpOver => canJumpOver;
}

public class PatrolDog : Obstacle, ITriggeredGameElement, IMoveGameElement
{
    public float moveSpeed;
    public Vector2 moveRange = new Vector2(-2.5f, 2.5f);
    public Transform moveModel;
    public bool alwaysRun = false;
    float currentSpeed = 0;
    bool enableMove = false;

    /// <summary>
    /// The direction flips only once the model is past a bound, so it can overshoot by one frame's
    /// step. For example, with moveSpeed 2 and range (-2.5, 2.5), at x 2.6 the speed becomes -2 and
    /// the model faces -90 degrees. Inside the range the current direction is kept.
    /// </summary>
    void Update()
    {
        if (!enableMove)
        {
            return;
        }
        if (moveModel.localPosition.x < moveRange.x)
        {
            currentSpeed = moveSpeed;
            moveModel.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }
        else if (moveModel.localPosition.x > moveRange.y)
        {
            currentSpeed = -moveSpeed;
            moveModel.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
        }
        moveModel.localPosition += currentSpeed * Vector3.right * Time.deltaTime;
    }

    public bool IgoreKillEvent { set => ignoreKillEvent = value; }
    public GameObject Trigger { get => gameObject; }

    public void OnTriggered()
    {
        enableMove = true;
    }

    public override void DeActiveInstance()
    {
        base.DeActiveInstance();
        enableMove = false;
    }

    /// <summary>
    /// Each reuse starts the model at the centre, facing either way with equal chance. alwaysRun
    /// starts walking without waiting for a trigger.
    /// </summary>
    public override void ActiveInstance()
    {
        base.ActiveInstance();
        moveModel.localPosition = Vector3.zero;
        var rand = UnityEngine.Random.Range(0f, 1f);
        if (rand < 0.5f)
        {
            moveModel.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
            currentSpeed = moveSpeed;
        }
        else
        {
            moveModel.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
            currentSpeed = -moveSpeed;
        }
        if (alwaysRun)
        {
            enableMove = true;
        }
    }

    public void StopMove()
    {
        enableMove = false;
    }
}

public class RotateObstacle : Obstacle, IRecyclableInstance
{
    public Vector3 rotateTargetEuler;
    public AnimationCurve curve;

    public float animationLength;

    public float shakeDuration;
    public Vector3 shakeDirection;
    public float shakeOffset;
    public AnimationCurve shakeCurve;
    public Transform rotateTarget;
    public SensorController sensor;

    bool animationEnabled = false;
    bool enableShake = false;

    /// <summary>
    /// One timer is shared by both phases: it runs the rotation first, then it is replaced for the
    /// shake.
    /// </summary>
    Timer timer;

    Quaternion originalRotation;
    Quaternion targetRotation;

    Transform cacheTransform;

    Quaternion shakeOriginalRotation;
    void Start()
    {
        cacheTransform = rotateTarget == null ? transform : rotateTarget.transform;
        originalRotation = cacheTransform.localRotation;
        targetRotation = Quaternion.Euler(rotateTargetEuler);
        timer = new Timer(animationLength, false);
        sensor.TriggerEnter += SensorTriggerEnter;
    }


    void Update()
    {
        DoRotateAnimation();
        DoShake();

    }
    /// <summary>
    /// Each sensor entry restarts the rotation. Because the Slerp starts from the rotation cached
    /// in Start, the target jumps back to its original pose even mid-shake.
    /// </summary>
    void SensorTriggerEnter(Collider obj)
    {
        timer = new Timer(animationLength, false);
        animationEnabled = true;
        enableShake = false;
    }

    void DoRotateAnimation()
    {
        if (!animationEnabled)
        {
            return;
        }
        timer.Update();
        var normalized = timer.NormalizedTime;
        cacheTransform.localRotation = Quaternion.Slerp(originalRotation, targetRotation, curve.Evaluate(normalized));
        if (timer.IsEnd)
        {
            animationEnabled = false;
            enableShake = true;
            timer = new Timer(shakeDuration, false);
            shakeOriginalRotation = cacheTransform.localRotation;
        }
    }

    /// <summary>
    /// Each frame a random angle within plus or minus the curve value is applied along
    /// shakeDirection on top of the pose reached by the rotation. For example, a curve value of 3
    /// gives between -3 and 3 times shakeDirection in degrees.
    /// </summary>
    void DoShake()
    {
        if (!enableShake)
        {
            return;
        }
        timer.Update();
        var shake = shakeCurve.Evaluate(timer.NormalizedTime);
        var rotation = UnityEngine.Random.Range(-shake, shake);
        var shakeRotation = shakeOriginalRotation.eulerAngles + rotation * shakeDirection;
        cacheTransform.localRotation = Quaternion.Euler(shakeRotation);
        if (timer.IsEnd)
        {
            enableShake = false;
            timer.Reset();
        }
    }
}
