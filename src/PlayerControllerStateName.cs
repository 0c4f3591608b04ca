/*
 * Holds the player controller's state names as static readonly strings, and each string is spelled
 * exactly like its field name. Callers compare or look up states through these fields, so the
 * strings must match the names the state machine uses. Because these are readonly fields and not
 * const, the values are read at run time and are not copied into the code that uses them.
 */
using UnityEngine;

public class PlayerControllerStateName
{
    public static readonly string JumpState = "JumpState";
    public static readonly string FallState = "FallState";
    public static readonly string IdleState = "IdleState";
    public static readonly string DeadState = "DeadState";
    public static readonly string GlideState = "GlideState";
    public static readonly string SlideState = "SlideState";
    public static readonly string CrashState = "CrashState";
    public static readonly string TauntState = "TauntState";
    public static readonly string IntroState = "IntroState";
    public static readonly string FlyingState = "FlyingState";
    public static readonly string ImpactState = "ImpactState";
    public static readonly string CounterState = "CounterState";
    public static readonly string VictoryState = "VictoryState";
    public static readonly string AirJumpState = "AirJumpState";
    public static readonly string RollFallState = "RollFallState";
    public static readonly string StepLeftState = "StepLeftState";
    public static readonly string RevivingState = "RevivingState";
    public static readonly string KnockAirState = "KnockAirState";
    public static readonly string BowAttackState = "BowAttackState";
    public static readonly string KnockFallState = "KnockFallState";
    public static readonly string StepRightState = "StepRightState";
    public static readonly string KnockBackState = "KnockBackState";
    public static readonly string SpringRunState = "SpringRunState";
    public static readonly string SplineJumpState = "SplineJumpState";
    public static readonly string SpringJumpState = "SpringJumpState";
    public static readonly string PrepareFlyState = "PrepareFlyState";
    public static readonly string SplineMoveState = "SplineMoveState";
    public static readonly string SpringIdleState = "SpringIdleState";
    public static readonly string CounterDeadState = "CounterDeadState";
    public static readonly string DoBowAttackState = "DoBowAttackState";
    public static readonly string WallRunFadeState = "WallRunFadeState";
    public static readonly string SpecialMoveState = "SpecialMoveState";
    public static readonly string PreAirComboState = "PreAirComboState";
    public static readonly string PreAirAttackState = "PreAirAttackState";
    public static readonly string RevivingShowState = "RevivingShowState";
    public static readonly string AirAttackFallState = "AirAttackFallState";
    public static readonly string BowAttackIdleState = "BowAttackIdleState";
    /// <summary>
    /// The string keeps the field's spelling, with a double t. Any lookup by this state name must
    /// use the same spelling.
    /// </summary>
    public static readonly string WaittingReviveState = "WaittingReviveState";
    public static readonly string BossCounterExitState = "BossCounterExitState";
    public static readonly string PrepareDizzyBattleState = "PrepareDizzyBattleState";
    public static readonly string TutorialSlideAttackState = "TutorialSlideAttackState";
}
