/*
 * Hands an implementer a list of Vector3 points as its path.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 路径设置接口.
/// </summary>
public interface IPathSetter
{
    void SetPathList(List<Vector3> position);
}
