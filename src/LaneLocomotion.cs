// LaneLocomotion: carries its owner along the lane splines of the track. It keeps a place on a spline that
// each UpdateLocomotion moves by Speed (negative: backwards), going on over the connection at a spline's end
// to the next spline (the next chunk); SwitchLane slides the place over to the neighbouring lane's spline
// (Lane.leftSpline / rightSpline of the current spline's Lane) in switchDuration. The owner reads
// WorldPosition and LocalRotation and moves itself there, most through a CharacterController.
// Init seats the place at a position on the next update, once the spline is ready (WaitInit until then).
using System;
using FluffyUnderware.Curvy;
using UnityEngine;

public class LaneLocomotion : MonoBehaviour
{
    public enum SwitchDirection
    {
        None,
        Left,
        Right,
    }

    public float switchDuration = 0.2f;
    // While set, the facing follows the spline whatever the sign of Speed; else a negative Speed turns it
    // round.
    public bool ignoreDirection;
    public bool overrideDeltaTime;
    public float deltaTime;
    // A lane-switch lock set while the player is in a LaneSwitchTrigger's zone.
    public LaneSegment.SegmentType triggerOverrideControl;

    public event Action SwitchEnd;
    public event Action<CurvySplineSegment> OnControlPointReached;

    [SerializeField]
    private float rotationSpeed = 10f;

    [SerializeField]
    private CurvySpline spline;
    private float tf;
    // A spline given alone (set here or in the scene), without a place, is followed from wherever the
    // owner stands.
    private bool followTransform = true;
    private Vector3 initPosition;
    private bool resetRotation;
    private LaneSegment currentLaneSegment;
    private CurvySpline targetSpline;
    private float targetTF;
    private float switchTimer;
    private Quaternion localRotation = Quaternion.identity;

    public float Speed { get; set; }

    public float AbsSpeed
    {
        get { return Mathf.Abs(Speed); }
    }

    public CurvySpline CurrentSpline
    {
        get { return spline; }
        set
        {
            spline = value;
            followTransform = true;
            WaitInit = false;
            CurrentSwitchDirection = SwitchDirection.None;
        }
    }

    public float CurrentTF
    {
        get { return followTransform ? NearestTF(spline, transform.position) : tf; }
    }

    public Lane CurrentLane
    {
        get { return spline ? spline.GetComponent<Lane>() : null; }
    }

    public Vector3 WorldPosition { get; private set; }

    public Quaternion LocalRotation
    {
        get { return localRotation; }
    }

    public bool WaitInit { get; private set; }

    public SwitchDirection CurrentSwitchDirection { get; private set; }

    public bool IsSwitching
    {
        get { return CurrentSwitchDirection != SwitchDirection.None; }
    }

    public bool LeftLaneSwitchable
    {
        get { return CanSwitch(SwitchDirection.Left); }
    }

    public bool RightLaneSwitchable
    {
        get { return CanSwitch(SwitchDirection.Right); }
    }

    public void Init(CurvySpline curvySpline, Vector3 worldPosition)
    {
        InitWithoutRotationReset(curvySpline, worldPosition);
        resetRotation = true;
    }

    /// <summary>
    /// Like Init, but the facing turns to the spline smoothly from where it was.
    /// </summary>
    public void InitWithoutRotationReset(CurvySpline curvySpline, Vector3 worldPosition)
    {
        spline = curvySpline;
        initPosition = worldPosition;
        followTransform = false;
        resetRotation = false;
        WaitInit = true;
        CurrentSwitchDirection = SwitchDirection.None;
    }

    /// <summary>
    /// Seats the place at once, keeping the facing.
    /// </summary>
    public void SetPosition(CurvySpline curvySpline, Vector3 worldPosition)
    {
        spline = curvySpline;
        followTransform = false;
        WaitInit = false;
        CurrentSwitchDirection = SwitchDirection.None;
        Seat(worldPosition);
    }

    public void UpdateCurrentLaneSegment(LaneSegment laneSegment)
    {
        currentLaneSegment = laneSegment;
    }

    public Quaternion GetCurrentRotationWithoutSmooth()
    {
        var tangent = spline.transform.TransformDirection(spline.GetTangentFast(CurrentTF));
        if (Speed < 0 && !ignoreDirection)
            tangent = -tangent;
        return Quaternion.LookRotation(tangent, Vector3.up);
    }

    /// <summary>
    /// Ignored while a switch runs or when that side is closed.
    /// </summary>
    public void SwitchLane(SwitchDirection direction)
    {
        if (IsSwitching || WaitInit || !CanSwitch(direction))
            return;
        var lane = CurrentLane;
        targetSpline = direction == SwitchDirection.Left ? lane.leftSpline : lane.rightSpline;
        targetTF = NearestTF(targetSpline, WorldPosition);
        switchTimer = 0;
        CurrentSwitchDirection = direction;
    }

    public void UpdateLocomotion()
    {
        if (!spline)
            return;
        if (WaitInit)
        {
            if (!spline.IsInitialized)
                return;
            WaitInit = false;
            Seat(initPosition);
            if (resetRotation)
                localRotation = GetCurrentRotationWithoutSmooth();
            return;
        }

        float dt = overrideDeltaTime ? deltaTime : Time.deltaTime;
        if (followTransform)
            tf = NearestTF(spline, transform.position);
        float distance = Speed * dt;
        var position = Move(ref spline, ref tf, distance, true);
        if (IsSwitching)
        {
            var target = Move(ref targetSpline, ref targetTF, distance, false);
            switchTimer += dt;
            float progress = switchDuration > 0 ? Mathf.Clamp01(switchTimer / switchDuration) : 1f;
            position = Vector3.Lerp(position, target, progress);
            if (progress >= 1f)
            {
                spline = targetSpline;
                tf = targetTF;
                currentLaneSegment = null;
                CurrentSwitchDirection = SwitchDirection.None;
                if (SwitchEnd != null)
                    SwitchEnd();
            }
        }
        WorldPosition = position;
        localRotation = Quaternion.Slerp(localRotation, GetCurrentRotationWithoutSmooth(), rotationSpeed * dt);
    }

    bool CanSwitch(SwitchDirection direction)
    {
        var lane = CurrentLane;
        if (!lane || !(direction == SwitchDirection.Left ? lane.leftSpline : lane.rightSpline))
            return false;
        return !Locks(triggerOverrideControl, direction)
            && !(currentLaneSegment && Locks(currentLaneSegment.type, direction));
    }

    static bool Locks(LaneSegment.SegmentType type, SwitchDirection direction)
    {
        return type == LaneSegment.SegmentType.OverrideBoth
            || type == (direction == SwitchDirection.Left ? LaneSegment.SegmentType.OverrideLeft : LaneSegment.SegmentType.OverrideRight);
    }

    static float NearestTF(CurvySpline curvySpline, Vector3 worldPosition)
    {
        return curvySpline.GetNearestPointTF(curvySpline.transform.InverseTransformPoint(worldPosition));
    }

    void Seat(Vector3 worldPosition)
    {
        tf = NearestTF(spline, worldPosition);
        WorldPosition = spline.transform.TransformPoint(spline.Interpolate(tf));
        currentLaneSegment = spline.TFToSegment(tf).GetComponent<LaneSegment>();
    }

    /// <summary>
    /// Walks distance from t, over connections at the ends; the world point reached. With notify the
    /// control points passed are reported, and the lane segment follows them.
    /// </summary>
    Vector3 Move(ref CurvySpline curvySpline, ref float t, float distance, bool notify)
    {
        int direction = distance < 0 ? -1 : 1;
        float left = Mathf.Abs(distance);
        while (true)
        {
            float from = curvySpline.TFToDistance(t);
            curvySpline.MoveBy(ref t, ref direction, left, CurvyClamping.Clamp);
            float to = curvySpline.TFToDistance(t);
            left -= Mathf.Abs(to - from);
            if (notify)
                ReachControlPoints(curvySpline, from, to);
            bool atEnd = direction > 0 ? t >= 1f : t <= 0f;
            if (!atEnd || left <= 0f)
                break;
            var next = direction > 0 ? curvySpline.NextSpline : CurvySplineHelper.GetPreviousSpline(curvySpline);
            if (!next)
                break;
            curvySpline = next;
            t = direction > 0 ? 0f : 1f;
        }
        return curvySpline.transform.TransformPoint(curvySpline.Interpolate(t));
    }

    /// <summary>
    /// The control points after from up to to (a spline's end one included), in either direction.
    /// </summary>
    void ReachControlPoints(CurvySpline curvySpline, float from, float to)
    {
        foreach (var controlPoint in curvySpline.ControlPoints)
        {
            float d = controlPoint.Distance;
            if (from < to ? d > from && d <= to : d < from && d >= to)
            {
                currentLaneSegment = controlPoint.GetComponent<LaneSegment>();
                if (OnControlPointReached != null)
                    OnControlPointReached(controlPoint);
            }
        }
    }
}
