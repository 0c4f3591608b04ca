/*
 * Holds a bullet's spawn pose; the spline constructor snaps the given point onto the nearest point
 * of the spline but keeps its original height.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class BulletItem
{
    public CurvySpline spline;
    public Vector3 position;
    public Quaternion rotation;
    public bool isCenterItem;

    private BulletItem(){}

    public BulletItem(CurvySpline pSpline, Vector3 pPosition, Quaternion pRotation,bool centerItem = true)
    {
        isCenterItem = centerItem;
        rotation = pRotation;

        var localPosition = pSpline.transform.InverseTransformPoint(pPosition);
        float outT = pSpline.GetNearestPointTF(localPosition, out position);
        position = pSpline.transform.TransformPoint(position);
        spline = pSpline;
        position.y = pPosition.y;
    }

    /// <summary>
    /// Leaves spline null, rotation at its default and isCenterItem false.
    /// </summary>
    public BulletItem(Vector3 position)
    {
        this.position = position;
    }
}
