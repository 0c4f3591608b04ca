// HeightMetaData: the value a bumper or jump spline carries on each control point (the speed along it),
// blended between neighbouring control points by CurvySpline.InterpolateMetadata.
using FluffyUnderware.Curvy;
using UnityEngine;

public class HeightMetaData : MonoBehaviour, ICurvyInterpolatableMetadata<float>
{
    [SerializeField]
    private float floatValue;

    public float FloatValue
    {
        get { return floatValue; }
        set { floatValue = value; }
    }

    public object Value
    {
        get { return floatValue; }
    }

    public object InterpolateObject(ICurvyMetadata b, float f)
    {
        return Interpolate(b, f);
    }

    public float Interpolate(ICurvyMetadata b, float f)
    {
        var next = b as HeightMetaData;
        return next ? Mathf.Lerp(floatValue, next.floatValue, f) : floatValue;
    }
}
