using UnityEngine;

/// <summary>
/// 终点设置接口.
/// </summary>
interface IEndPointSetter
{
    /// <summary>
    /// Internal by default, so only this assembly can implement or call it.
    /// </summary>
    void SetEndPoint(Vector3 position);
}
