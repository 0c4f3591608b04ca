/*
 * Enemy contract: settable HP, score, fever energy and experience, death and attack-preparation
 * flags, initialization and a slide update.
 */
using UnityEngine;

public interface IEnemy
{
    float HP { get; set; }

    float Score { get; set; }

    float FeverEnergy { get; set; }

    float Exp { get; set; }

    bool IsDead { get; }

    AttackBox CurrentAttackBox { get; }

    /// <summary>
    /// 初始化敌人.
    /// </summary>
    void Init(InitConfig config);

    /// <summary>
    /// 敌人将发起攻击.
    /// </summary>
    bool IsPreparingAttack { get; }

    void UpdateSlideTask();
}
