using Gravity.DravoRo;
using UnityEngine;

/// <summary>
/// 可被攻击对象(左右攻击区域).
/// </summary>
public interface ISlicableTarget
{
    /// <summary>
    /// UpdateSliceDeadTask's note says both Enemy and GPE implement this interface.
    /// </summary>
    Vector3 CurrentPosition { get; }

    bool IsValidTarget { get; }

    /// <summary>
    /// HACK:Enemy, GPE 都实现了该接口, 需要在外面在加一层.
    /// </summary>
    void UpdateSliceDeadTask();

    LaneLocomotion Locomotion { get; }
}
