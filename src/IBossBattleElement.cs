/*
 * What a boss exposes to battle flow: camera points and hold time, taunt, HP fill, enemy instance,
 * attack and movement commands.
 */
using System;

public interface IBossBattleElement
{
    float CameraHoldTime { get; }

    /// <summary>
    /// Boss的嘲讽时间.
    /// </summary>
    float TauntDuration { get; }

    IEnemy EnemyInstance { get; }

    UnityEngine.Transform CameraFollowPoint { get; }

    UnityEngine.Transform[] CameraPoints { get; }

    UnityEngine.Transform EnemyTransform { get; }

    float HpFillAmount { get; }

    void Attack();

    void ChangeToMoveState();

    void StartTaunt(bool enableTaunt);

    void MoveIn();

    void ResetBossAI();

    /// <summary>
    /// Settable callback that receives a string argument.
    /// </summary>
    Action<string> NotifyPropertyChanged { get; set; }
}
