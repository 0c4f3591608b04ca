using UnityEngine;
using static PathFindGuid;

/// <summary>
/// 导航组件.
/// </summary>
public interface INavagationOwner
{
    /// <summary>
    /// ActionType here is the type from PathFindGuid.
    /// </summary>
    void OnNavagationAction(ActionType ation);

    /// <summary>
    /// 位移并旋转.
    /// </summary>
    void UpdateTransform(Vector3 motion, Quaternion rotation);
}
