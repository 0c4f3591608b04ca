// SafeSegment: marks a control point of a lane spline as a safe place to revive the player on.
using UnityEngine;

public class SafeSegment : MonoBehaviour
{
}
