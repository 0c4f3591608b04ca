/*
 * Holds a Curvy spline that ISplineSetter can assign, plus a context-menu Test that logs how far
 * this object is from the nearest point on the spline, with both points in the spline's local
 * space.
 */
using UnityEngine;
using FluffyUnderware.Curvy;

public class SplineContainer : MonoBehaviour, ISplineSetter
{
    public CurvySpline curvySpline;

    public CurvySpline Spline
    {
        set
        {
            curvySpline = value;
        }
    }

    [ContextMenu("Test")]
    void Test()
    {
        Vector3 pos;
        Vector3 targetPosition = curvySpline.transform.InverseTransformPoint(transform.position);
        var point = curvySpline.GetNearestPointTF(targetPosition, out pos);
        // This is the squared distance, so a gap of 3 units logs 9.
        double distance = (pos - targetPosition).sqrMagnitude;
        Debug.Log(distance);
    }
}
