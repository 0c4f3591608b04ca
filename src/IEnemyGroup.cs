using UnityEngine;

/// <summary>
/// 敌人群组接口.
/// </summary>
public interface IEnemyGroup
{
    /// <summary>
    /// 重置重力加速度.
    /// </summary>
    void ResetGravitySpeed(float speed);

    /// <summary>
    /// 在Config中创建GroupItem.
    /// </summary>
    void SetupGroupItem();

    /// <summary>
    /// 群组已部署完毕.
    /// </summary>
    void GroupDeployed(Vector3 targetPosition, Vector3 speed);
}
