using UnityEngine;

/// <summary>
/// 摄像机的目标接口.
/// </summary>
public interface ICameraTarget
{
    /// <summary>
    /// 摄像机目标所在的世界坐标.
    /// </summary>
    Vector3 TargetPosition { get; }

    /// <summary>
    /// 摄像机目标朝向.
    /// </summary>
    Vector3 TargetForward { get; }

    /// <summary>
    /// The state is reported as a string rather than an enum.
    /// </summary>
    string TargetState { get; }   
}
