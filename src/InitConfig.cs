/*
 * Holds serializable spawn settings: a spline, a jump point and curve, an escape move speed and a
 * shield HP. Unity does not serialize the internal fields, so code has to set position and
 * shieldHpScale.
 */
using System;
using UnityEngine;

using FluffyUnderware.Curvy;

[Serializable]
public class InitConfig
{
    internal Vector3 position;

    public CurvySpline curvySpline;
    public bool useLocalCurve;
    public Transform jumpPoint;
    public AnimationCurve jumpCurve;

    [Header("Escape Enemy")]
    public float moveSpeed = 2f;
    [Header("Rush Enemy Shield")]
    public float shiledHp = 1f;

    internal float shieldHpScale = 1f;
}
