/*
 * Computes a spawn pose at a given distance along a spline from a start point, facing along the
 * spline's tangent at that spot.
 */
using System;
using FluffyUnderware.Curvy;
using UnityEngine;

public class SummonPoint
{
    public CurvySpline spline;
    public Vector3 position;
    public Quaternion rotation;
    /// <summary>
    /// The constructor leaves isPowerUp and prefab at their defaults.
    /// </summary>
    public bool isPowerUp;
    public GameObject prefab;

    private SummonPoint(){}

    public SummonPoint(CurvySpline _spline, Vector3 _position,float distance)
    {
        // The spline field is filled from the helper's out value, and the tangent below is read
        // from that spline.
        position = CurvySplineHelper.GetTargetPositionByDistance(_spline, _position, distance, out spline);
        var localPos = spline.transform.InverseTransformPoint(position);
        var outT = spline.GetNearestPointTF(localPos);
        var localForward = spline.GetTangentFast(outT);
        localForward = spline.transform.TransformDirection(localForward);
        localForward.Normalize();
        rotation = Quaternion.LookRotation(localForward, Vector3.up);
    }
}
