/*
 * Holds the FPS enemy's state names as static readonly strings. Each value is spelled exactly like
 * its field name.
 */
using UnityEngine;

using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.Curvy;

public class FpsEnemyStateName
{
    public static readonly string IdleState = "IdleState";
    public static readonly string RushState = "RushState";
    public static readonly string DeadState = "DeadState";
    public static readonly string EscapeState = "EscapeState";
    public static readonly string JumpAttackState = "JumpAttackState";
}
