using FluffyUnderware.Curvy;
using UnityEngine;

/// <summary>
/// 可召唤接口.
/// </summary>
public interface ISummonable
{
    /// <summary>
    /// Summons the implementer onto a given spline at a given position.
    /// </summary>
    void DoSummon(CurvySpline spline,Vector3 position);
}
