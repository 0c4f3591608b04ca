/*
 * A car that waits in place until triggered, then follows a spline through a LaneLocomotion,
 * copying the locomotion's position and rotation onto itself each frame. OnTriggered starts the
 * move, and Update then picks a speed in priority order: fixed default, player speed, or spline
 * metadata. The car is pooled: DeActiveInstance restores the local pose captured in Start and
 * hides it, and ActiveInstance shows it again and restarts its light effect and animators. Start
 * must run first, because ActiveInstance does nothing until the started flag is set.
 */
using DevTools;
using DevTools.Tuples;
using FluffyUnderware.Curvy;
using System;
using UnityEngine;

public class MoveableCar : MonoBehaviour, IRecyclableInstance, ITriggeredGameElement, ISplineMoveItem, IParticleUser, IMoveGameElement
{
    public float defaultSpeed;
    public bool useDefaultSpeed = false;
    public float disableDistance = 10f;
    public bool ignoreRotation = false;
    public LaneLocomotion locomotion;
    public CurvySpline spline;
    public Animator[] animators;
    public bool followPlayerSpeed = false;
    public GameObject carLightFx;
    public Transform carLightPivot;
    public GameObject carFlickerFx;
    public Transform carFlickerPivot;

    internal CurvySpline originalSpline;
    internal bool ignoreKillEvent = false;

    bool startMove = false;
    float startPostion = 0f;
    Vector3 originalPosition;
    Quaternion originalRotation;
    bool started = false;
    bool rotationInit = false;
    GameObject lightFx;

    public GameObject Trigger { get => null; }
    public bool IgoreKillEvent { set => ignoreKillEvent = value; }
    public GameObject GameObject { get => gameObject; }

    /// <summary>
    /// Assigning a spline sets the locomotion speed to zero, re-initialises it from the car's
    /// current world position and steps it once. The car then holds there until Update sets a speed
    /// after a trigger.
    /// </summary>
    public CurvySpline Spline
    {
        get => spline;
        set
        {
            spline = value;
            if (locomotion && spline)
            {
                locomotion.Speed = 0;
                locomotion.Init(spline, transform.position);
                locomotion.UpdateLocomotion();
            }
        }
    }

    /// <summary>
    /// The local pose recorded here is what DeActiveInstance restores on every recycle. Setting
    /// started lets later ActiveInstance calls take effect.
    /// </summary>
    void Start()
    {
        started = true;
        originalSpline = spline;
        originalPosition = transform.localPosition;
        originalRotation = transform.localRotation;
        lightFx = GameElementController.Instance.PlayParticle(carLightFx, carLightPivot);
    }
    /// <summary>
    /// Nothing runs while the player is dead, so the car freezes in place. An exception while
    /// moving recycles the car through Kill instead of propagating. The speed is chosen after the
    /// transform step, so it applies from the next frame.
    /// </summary>
    void Update()
    {
        if (PlayerController.Instance.IsDead)
        {
            return;
        }
        InitRotation();
        try
        {
            UpdateTransform();
        }

        catch (Exception)
        {
            Kill();
        }
        if (!startMove || !locomotion)
        {
            return;
        }
        if (useDefaultSpeed)
        {
            locomotion.Speed = defaultSpeed;
        }
        else if (followPlayerSpeed)
        {
            locomotion.Speed = PlayerController.Instance.MoveSpeed;
        }
        else
        {
            // With neither flag set, speed is read from the HeightMetaData interpolated at the
            // locomotion's current TF on its current spline.
            locomotion.Speed = locomotion.CurrentSpline.InterpolateMetadata<HeightMetaData, float>(locomotion.CurrentTF);
        }
    }

    /// <summary>
    /// Runs only after a trigger and with both locomotion and spline set. It advances the
    /// locomotion, then writes its world position and its LocalRotation onto the car's world
    /// transform.
    /// </summary>
    void UpdateTransform()
    {
        if (!startMove) return;
        if (locomotion == null || spline == null)
        {
            return;
        }

        locomotion.UpdateLocomotion();

        transform.position = locomotion.WorldPosition;
        transform.rotation = locomotion.LocalRotation;
    }

    /// <summary>
    /// A one-shot alignment per activation, because Kill and ActiveInstance clear rotationInit. It
    /// waits until the locomotion no longer reports WaitInit and its spline is initialised, then
    /// uses the unsmoothed rotation so the car does not start turned.
    /// </summary>
    void InitRotation()
    {
        if (ignoreRotation)
        {
            return;
        }
        if (!rotationInit && locomotion && !locomotion.WaitInit && locomotion.CurrentSpline && locomotion.CurrentSpline.IsInitialized)
        {
            transform.rotation = locomotion.GetCurrentRotationWithoutSmooth();
            transform.position = locomotion.WorldPosition;
            rotationInit = true;
        }
    }

    /// <summary>
    /// The move sound is stopped even when ignoreKillEvent blocks the recycle.
    /// </summary>
    public void Kill()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().StopMultipleAudio(AudioName.MoveCar, this);
        }
        if (ignoreKillEvent)
        {
            return;
        }
        rotationInit = false;
        DeActiveInstance();
    }
    void TargetInSight(Collider other)
    {
        OnTriggered();
    }

    /// <summary>
    /// Editor helper. It projects the car's position into the spline's local space, finds the
    /// nearest TF, moves the car onto that point and keeps only the yaw of the spline orientation
    /// there.
    /// </summary>
    [ContextMenu("Snap")]
    void SnapWithSpline()
    {
        if (!spline.IsInitialized)
        {
            return;
        }
        var stationSpaceProjectedPoint = Vector3.zero;
        var localize = spline.transform.InverseTransformPoint(transform.position);
        var dist = spline.GetNearestPointTF(localize, out stationSpaceProjectedPoint, 0, -1);

        transform.position = spline.transform.TransformPoint(stationSpaceProjectedPoint);
        var orien = spline.GetOrientationFast(dist);
        var euler = orien.eulerAngles;
        euler.x = euler.z = 0;
        transform.localRotation = Quaternion.Euler(euler);
    }
    public void StopMove()
    {
        startMove = false;
    }

    /// <summary>
    /// Repeated triggers while moving are ignored, so animators, flicker effect and sound start
    /// once per run.
    /// </summary>
    public void OnTriggered()
    {
        if (startMove)
        {
            return;
        }
        startMove = true;
        gameObject.SetActive(true);
        foreach (var morph in animators)
        {
            morph.SetTrigger("StartMove");
        }
        if (carFlickerFx)
        {
            ParticlePool.Instance.CreateFx(carFlickerPivot, carFlickerFx);
        }
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.MoveCar, this);
        }
    }

    /// <summary>
    /// Before Start has run, this returns without doing anything. Animators are reset to "Idle" so
    /// a reused car does not replay a pending StartMove.
    /// </summary>
    public void ActiveInstance()
    {
        if (!started)
        {
            return;
        }
        rotationInit = false;
        locomotion.gameObject.SetActive(true);
        gameObject.SetActive(true);
        lightFx = GameElementController.Instance.PlayParticle(carLightFx, carLightPivot);
        foreach (var morph in animators)
        {
            morph.ResetTrigger("StartMove");
             morph.Play("Idle",0);
        }
    }

    /// <summary>
    /// Restores the pose recorded in Start, stops movement and releases the light effect so a later
    /// ActiveInstance can create a fresh one.
    /// </summary>
    public void DeActiveInstance()
    {
        transform.localPosition = originalPosition;
        transform.localRotation = originalRotation;
        startMove = false;
        gameObject.SetActive(false);
        if (lightFx)
        {
            GameElementController.Instance.StopParticle(lightFx);
            lightFx = null;
        }
    }

    public void RecycleParticle()
    {
        if (lightFx)
        {
            GameElementController.Instance.StopParticle(lightFx);
            lightFx = null;
        }
    }
}
