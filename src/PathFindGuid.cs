// PathFindGuid: on a control point of a navigation spline, what an enemy following the spline does when it
// reaches the point, and the speed it takes from there.
using UnityEngine;

public class PathFindGuid : MonoBehaviour
{
    public enum ActionType
    {
        None,
        StepLeft,
        StepRight,
        Jump,
        Slide,
        GoAway,
    }

    public ActionType actionType;
    public bool overrideSpeed;
    public float moveSpeed;
}
