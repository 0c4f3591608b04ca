// LaneSegment: on a control point of a lane spline, the sides the player may not switch to while on the
// segment that starts there (an obstacle beside the lane); breaking the obstacle lifts the override.
using UnityEngine;

public class LaneSegment : MonoBehaviour
{
    public enum SegmentType
    {
        None,
        OverrideLeft,
        OverrideRight,
        OverrideBoth,
    }

    public SegmentType type;
}
