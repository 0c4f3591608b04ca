using UnityEngine;

/// <summary>
/// 射击点设置接口.
/// </summary>
interface IShootPointSetter
{
    /// <summary>
    /// Internal by default, so only this assembly can implement or call it.
    /// </summary>
    void SetShootPoint(Vector3 position);
}
