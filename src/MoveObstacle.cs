/*
 * A breakable obstacle that follows a Curvy spline through LaneLocomotion and can hop to a
 * neighbouring lane after its switch sensor fires. DoChangeLane starts a switch in the configured
 * direction, resets the timer and records the starting height. While the switch lasts, Update
 * advances the timer and UpdateTransform each frame, laying jumpCurve over a height blend between
 * lanes. ActiveInstance re-enables the sensor for reuse.
 */
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;

public class MoveObstacle : BreakableEnement, ISplineMoveItem
{
    public SensorController switchLaneSensor;
    public AnimationCurve jumpCurve;
    public float heightScale;
    public EenemySwitchDirection switchLane;
    public LaneLocomotion laneLocomotion;
    private Timer timer;
    private float previousHeight;
    private Animator animator;

    private CurvySpline spline;

    public CurvySpline Spline
    {
        get { return spline; }
        // Setting a spline initializes locomotion at the current position; a null spline or
        // missing laneLocomotion leaves locomotion untouched.
        set
        {
            spline = value;
            if (laneLocomotion && spline)
            {
                laneLocomotion.Init(spline, transform.position);
            }
        }
    }

    private float baseHeight;

    protected override void Start()
    {
        base.Start();
        switchLaneSensor.TriggerEnter += DoChangeLane;
        // The hop timer lasts as long as the lane switch, so its normalized time tracks switch
        // progress.
        timer = new Timer(laneLocomotion.switchDuration , false);
        animator = GetComponentInChildren<Animator>();
    }

    void Update()
    {
        if(laneLocomotion.WaitInit)
        {
            laneLocomotion.UpdateLocomotion();
        }
        if( !laneLocomotion.IsSwitching)
            return;

        timer.Update();
        UpdateTransform();
    }

    private void UpdateTransform()
    {
        var deltaPos = Vector3.zero;
        var oldPos = transform.position;

        laneLocomotion.UpdateLocomotion();
        // The horizontal step follows the locomotion, but height is replaced by a blend from
        // baseHeight to the lane height plus jumpCurve * heightScale. Only the change since
        // previousHeight is applied, e.g. heights 1.0 then 1.4 move y by 0.4.
        deltaPos = laneLocomotion.WorldPosition - oldPos;

        var deltaHeight = Mathf.Lerp(baseHeight, laneLocomotion.WorldPosition.y, timer.NormalizedTime);
        var interpolationHeight = jumpCurve.Evaluate(timer.NormalizedTime) * heightScale + deltaHeight;

        deltaPos.y = (interpolationHeight - previousHeight);
        previousHeight = interpolationHeight;
        transform.position += deltaPos;
    }

    private void DoChangeLane(Collider other)
    {
        if( laneLocomotion.IsSwitching )
        {
            return;
        }
        if( switchLane == EenemySwitchDirection.None )
        {
            return;
        }
        // The sensor stays off until ActiveInstance. If the current lane has no spline on the
        // requested side, no switch starts, but the sensor still stays off.
        switchLaneSensor.SetEnable(false);
        if( laneLocomotion.CurrentLane.leftSpline && switchLane == EenemySwitchDirection.Left)
        {
            laneLocomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
            animator.Play("Move_L", 0);
        }
        else if( laneLocomotion.CurrentLane.rightSpline && switchLane == EenemySwitchDirection.Right )
        {
            laneLocomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
            animator.Play("Move_R", 0);
        }
        timer.Reset();
        // Both height references start at the current y, so the first frame adds no vertical jump.
        previousHeight = transform.position.y;
        baseHeight = previousHeight;
    }
    public override void ActiveInstance()
    {
        base.ActiveInstance();
        switchLaneSensor.SetEnable(true);
    }
}
