/*
 * Holds the FPS mode controller's state names as static readonly strings. Each value is spelled
 * exactly like its field name.
 */
using UnityEngine;

public class FPSModeControllerStateName
{
    public static readonly string FpsState = "FpsState";
    public static readonly string ExitState = "ExitState";
    public static readonly string IdleState = "IdleState";
    public static readonly string PrepareState = "PrepareState";
    public static readonly string PauseAttackState = "PauseAttackState";
    public static readonly string ExitPauseAttackState = "ExitPauseAttackState";
    public static readonly string EnterPauseAttackState = "EnterPauseAttackState";
}
