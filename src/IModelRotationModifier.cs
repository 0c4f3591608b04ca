/// <summary>
/// 模型旋转的角度修改器接口.
/// </summary>
using UnityEngine;

public interface IModelRotationModifier
{
    /// <summary>
    /// Returns a local rotation, relative to the parent rather than world space.
    /// </summary>
    Quaternion GetLocalRotation();
}
