/*
 * Character skill that enables an attack box while active and adds a DoubleScoreEffect with its
 * effect visuals turned off. When the skill ends, the box is disabled and every effect it added is
 * removed. Each damage event from the box gives bonus score for an enemy that is already dead,
 * scaled by SkillExtraScoreScale, and passes the target to the base class. Durations passed to
 * ModifyValue are extended by SkillExtraDuration.
 */
using System.Collections.Generic;
using Gravity.DravoRo;
using UnityEngine;

public class TornadoSkill : BaseCharacterSkill
{
    public AttackBox attackBox;
    private readonly string skillName = "TornadoSkill";

    private List<BaseEffect> effects = new List<BaseEffect>();

    public override string SkillName
    {
        get { return skillName; }
    }

    void Awake()
    {
        // The box stays off until the skill is taken and reports the player as the damage sender,
        // so PlayerController.Instance must exist by Awake.
        attackBox.SetEnable(false);
        attackBox.damage.sender = PlayerController.Instance.gameObject;
        base.OnAwake();
        attackBox.DamageEvent += DamageEvent;
    }

    protected override void OnTakeCharacterSkill()
    {
        attackBox.SetEnable(true);
        if (GameAudioManager.GetInstance())
        {
        }

        var effect = ItemEffectManager.Instance.AddEffect("DoubleScoreEffect", EffectDisplayType.None, false);
        effect.ModifyDuration(0f);      // zero for make it's duration to zero and trigger reset/add logic
        // Tracked so the skill's end removes exactly the effects this skill added.
        effects.Add(effect);

        // disable fx first
        var doubleScoreEffect = effect as DoubleScoreEffect;
        if (doubleScoreEffect)
        {
            doubleScoreEffect.DisableFx();
        }
    }

    protected override void OnCharacterSkillEnd()
    {
        attackBox.SetEnable(false);
        if (GameAudioManager.GetInstance())
        {
        }

        foreach (var effect in effects)
        {
            ItemEffectManager.Instance.RemoveEffect(effect);
        }
        effects.Clear();
    }

    private void DamageEvent(GameObject other)
    {
        var enemy = other.GetComponent<IEnemy>();
        var gameData = GameData.Instance;
        if (enemy != null && enemy.IsDead && gameData)
        {
            // The calculated score is multiplied by one plus the extra-score scale, e.g. 100 with
            // 0.2 adds 120.
            var value = GameData.CalculateFloatScore(enemy.Score) * (1.0 + gameData.DataSource.GetFloatParameter(ModifyDataType.SkillExtraScoreScale));
            gameData.Score += value;
        }

        var damageable = other.GetComponent<IDamageable>();
        // Called for every damage event, with null when the object has no IDamageable.
        OnDamagedTarget(damageable);
    }

    public override void ModifyValue(float newDuration)
    {
        var gameData = GameData.Instance;
        if (gameData)
        {
            // The extra duration is added before the base class applies it, e.g. 5 plus 2 gives 7
            // seconds.
            newDuration += gameData.DataSource.GetFloatParameter(ModifyDataType.SkillExtraDuration);
        }

        base.ModifyValue(newDuration);
    }
}
