/*
 * Holds the flying FPS enemy's state names as static readonly strings. Each matches its field
 * name, and several match names in FpsEnemyStateName.
 */
using UnityEngine;

using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.Curvy;

public class FpsFlyingEnemyStateName
{
    public static readonly string RushState = "RushState";
    public static readonly string IdleState = "IdleState";
    public static readonly string DeadState = "DeadState";
    public static readonly string FlyInState = "FlyInState";
    public static readonly string EscapeState = "EscapeState";
    public static readonly string FlyToPlayerState = "FlyToPlayerState";
}
