/*
 * Holds the transforms that flying items head for and resolves a TargetType to a transform or a
 * position. A static instance is set in Awake and cleared in OnDestroy, and Instance searches the
 * scene for one when none is set. Four targets are fixed inspector transforms. Player is resolved
 * from PlayerController, and for positions it is projected from the main camera's world space into
 * the UI camera's space.
 */
using UnityEngine;
/// <summary>
/// 粒子块实例管理器
/// </summary>
public class ItemFlyManager : MonoBehaviour
{
    public Transform flyItemParent;
    /// <summary>
    /// 目标点
    /// </summary>
    [Header("Target")]
    public Transform heartTarget;
    public Transform collectTarget;
    public Transform coinTarget;
    public Transform fragmentTarget;

    private static ItemFlyManager instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public enum TargetType
    {
        Heart,
        Collect,
        Coin,
        Fragment,
        Player,
    }

    /// <summary>
    /// Falls back to FindObjectOfType when Awake has not run yet or the last instance was
    /// destroyed; it still returns null when no ItemFlyManager exists in the scene.
    /// </summary>
    public static ItemFlyManager Instance
    {
        get
        {
            if (!instance)
                instance = GameObject.FindObjectOfType<ItemFlyManager>();
            return instance;
        }
    }

    /// <summary>
    /// 飞行最大持续时间
    /// </summary>
    public float maxFlyDuration = 1f;

    /// <summary>
    /// 获取目标的变换组件
    /// </summary>
    /// <param name="targetType"></param>
    /// <returns></returns>
    public Transform GetTarget(TargetType targetType)
    {
        switch (targetType)
        {
            case TargetType.Heart:
                return heartTarget;
            case TargetType.Collect:
                return collectTarget;
            case TargetType.Coin:
                return coinTarget;
            case TargetType.Fragment:
                return fragmentTarget;
            // This is the player's world-space transform; GetTargetPosition converts its position
            // rather than returning it directly.
            case TargetType.Player:
                return PlayerController.Instance.transform;
        }
        // Unlisted values give null here and Vector3.zero from GetTargetPosition.
        return null;
    }
    /// <summary>
    /// 获取目标的位置
    /// </summary>
    /// <param name="targetType"></param>
    /// <returns></returns>
    public Vector3 GetTargetPosition(TargetType targetType)
    {
        switch (targetType)
        {
            case TargetType.Heart:
                return heartTarget.position;
            case TargetType.Collect:
                return collectTarget.position;
            case TargetType.Coin:
                return coinTarget.position;
            case TargetType.Fragment:
                return fragmentTarget.position;
            case TargetType.Player:
                Camera uiCamera = GameGUIInstance.Instance.uiCamera;
                Camera mainCamera = CameraEffectManager.GetInstance().mainCamera;
                // Adds the character controller's center offset to the transform position, so the
                // point is the controller's center rather than the transform origin.
                Vector3 playerPosition = PlayerController.Instance.transform.position + PlayerController.Instance.characterController.center;
                // 由世界坐标转换为屏幕坐标  屏幕 z值 为 0 在屏幕表面
                Vector3 screenPosition = mainCamera.WorldToScreenPoint(playerPosition);
                screenPosition.z = 0;
                // 将屏幕坐标进一步转换为 UI 坐标空间
                playerPosition = uiCamera.ScreenToWorldPoint(screenPosition);
                // UI 坐标空间 仍然保留在三维空间  Z 值需要设置合适 Z值 = Canvas与ui摄像机空间中的Z值 + 挂UI层级的新建虚拟根节点挂PopManager
                playerPosition.z = uiCamera.transform.position.z + 100;
                return playerPosition;
        }
        return Vector3.zero;
    }
}
