using UnityEngine;

/// <summary>
/// 触发游戏元素.
/// </summary>
public interface ITriggeredGameElement
{
    /// <summary>
    /// Exposes the trigger GameObject plus a callback for when it fires.
    /// </summary>
    GameObject Trigger { get; }

    void OnTriggered();
}
