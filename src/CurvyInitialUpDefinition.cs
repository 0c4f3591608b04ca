/// <summary>
/// This Enum is Obsolete.
/// </summary>
[System.Obsolete]
public enum CurvyInitialUpDefinition
{
    /// <summary>
    /// The spline element's up axis is initially defined by the control point.
    /// All following elements' up axes will be defined by the direction of the next control point relative to the preceding control point.
    /// This results in same up axis direction for all elements and might be most suited for straight spline parts
    /// </summary>
    ControlPoint = 0,
    /// <summary>
    /// Takes the array of the direction between two orientations nodes and finds the minor space.
    /// </summary>
    MinAxis = 1
}
