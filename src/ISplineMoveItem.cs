using FluffyUnderware.Curvy;

/// <summary>
/// 跟随样条曲线移动的物体.
/// </summary>
public interface ISplineMoveItem
{
    /// <summary>
    /// Read-write, unlike ISplineSetter, which can only set the spline.
    /// </summary>
    CurvySpline Spline { get; set; }
}
