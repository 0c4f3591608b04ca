/*
 * A crate that hops to a neighbouring lane when its sensor is touched. DoChangeLane starts the
 * lane switch, resets the timer and records the starting height. While the locomotion reports
 * switching, Update advances the timer and moves the transform by the horizontal lane delta plus a
 * jump-curve height.
 */
using UnityEngine;

public class MoveEgg : Crate
{
	public SensorController switchLaneSensor;
	public AnimationCurve jumpCurve;
	public float heightScale;
	public EenemySwitchDirection switchLane;
	
	Timer timer;

	float previousHeight;
	
	Animator animator;			
	float baseHeight;

	protected override void Start()
	{
		base.Start();
		switchLaneSensor.TriggerEnter += DoChangeLane;
		// The timer spans the lane switch duration, so NormalizedTime tracks switch progress.
		timer = new Timer(laneLocomotion.switchDuration, false);
		animator = GetComponentInChildren<Animator>();
	}

	protected override void Update()
	{
		base.Update();
		// Locomotion is stepped while it waits for initialisation, even when no switch is running.
		if (laneLocomotion.WaitInit)
		{
			laneLocomotion.UpdateLocomotion();
		}

		if (!laneLocomotion.IsSwitching)
		{
			return;
		}
		
		timer.Update();
		
		UpdateTransform();
	}
	
	void UpdateTransform()
	{
		Vector3 localOffset = Vector3.zero;
		
		var previousPos = transform.position;
		Locomotion.UpdateLocomotion();
		localOffset = Locomotion.WorldPosition - previousPos;
		// Blends the base from the start height to the lane height. For example, at time 0.5 from
		// 0 to 2 the base is 1; a curve value of 0.8 times heightScale 1.5 then gives height 2.2.
		var baseHeight = Mathf.Lerp(this.baseHeight, Locomotion.WorldPosition.y, timer.NormalizedTime);
		var currentHeight = jumpCurve.Evaluate(timer.NormalizedTime) * heightScale + baseHeight;
		// Moves by the height change since last frame, since position is applied as an increment.
		localOffset.y = currentHeight - previousHeight;
		previousHeight = currentHeight;
		transform.position += localOffset;
	}

	void DoChangeLane(Collider other)
	{	
		if (laneLocomotion.IsSwitching) return;
		// None disables lane changes for this egg.
		if (switchLane == EenemySwitchDirection.None)
		{
			return;
		}
		
		// The sensor stays off until ActiveInstance turns it back on.
		switchLaneSensor.SetEnable(false);
		
		// A direction is taken only if that neighbour spline exists; the timer and heights are
		// reset either way.
		if (Locomotion.CurrentLane.leftSpline && switchLane == EenemySwitchDirection.Left)
		{
			Locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
			animator.Play("Move_L", 0);
		}
		else if (Locomotion.CurrentLane.rightSpline && switchLane == EenemySwitchDirection.Right)
		{
			Locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
			animator.Play("Move_R", 0);
		}

		timer.Reset();
		previousHeight = transform.position.y;
		baseHeight = previousHeight;
	}

	public override void ActiveInstance()
	{
		base.ActiveInstance();
		switchLaneSensor.SetEnable(true);
	}
}
