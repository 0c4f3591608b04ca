using FluffyUnderware.Curvy;

/// <summary>
/// 样条曲线设置器.
/// </summary>
public interface ISplineSetter
{
    /// <summary>
    /// Write-only, so the spline can be assigned but not read back.
    /// </summary>
    CurvySpline Spline { set; }
}
