/*
 * Shields the player for a set time and registers itself as PlayerController's shieldEffect.
 * HandleDamage breaks the shield: it cuts the time left to delayBrokenTime, swaps the glow for the
 * broken fx, stops the audio and reports how long the shield was held. A later pickup merged
 * through CombineEffect extends the timer and turns the glow and registration back on.
 */
using Gravity.DravoRo;
using UnityEngine;

public class ShieldEffect : BaseEffect, IEffectCombinable
{
    public float delayBrokenTime;
    public float invicinbleTime;
    public GameObject glowFx;
    public ParticleSystem brokenFx;


    /// <summary>
    /// Seconds accumulated in OnUpdate; reported as the shield's held time when it breaks.
    /// </summary>
    private float ownTime;
    private readonly string effectName = "ShieldEffect";

    public override string EffectName
    {
        get { return effectName; }
    }

    public override void ModifyValue(float newValue)
    {
    }

    public override ModifyDataType ExtraDurationType
    {
        get
        {
            return ModifyDataType.ShieldExtraDuration;
        }
    }
    public override void ResetData()
    {
        combined = false;
        timerBeforeCombined = 0;
        EffectDuration = effectDuration;
    }

    public override void OnAddEffect()
    {
        base.OnAddEffect();

        GameData data = GameData.Instance;
        // A zero duration skips the extra time, the timer reset and the audio.
        if (data && this.EffectDuration != 0)
        {
            EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.ShieldExtraDuration);
            CurrentTimer = EffectDuration;

            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.Shield, this);
            }
        }
        // Registered even when the duration is zero.
        PlayerController.Instance.shieldEffect = this;
        glowFx.SetActive(true);
    }

    private bool combined = false;
    private float timerBeforeCombined;

    public override void OnUpdate()
    {
        base.OnUpdate();

        ownTime += Time.deltaTime;
    }

    public void HandleDamage()
    {
        // Both the duration and the timer become delayBrokenTime, so the shield ends that many
        // seconds after the hit; DisplayCount is switched on.
        EffectDuration = delayBrokenTime;
        CurrentTimer = delayBrokenTime;
        DisplayCount = true;

        glowFx.SetActive(false);
        ParticleSystemPlayHelper.PlayFx(brokenFx, true);

        TaskViewModel taskViewModel = TaskViewModel.Instance;
        if (taskViewModel)
        {
            taskViewModel.AddData(ownTime, KPIType.ShiledDuration);
        }

        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().StopMultipleAudio(AudioName.Shield, this);
        }
    }

    public bool CombineEffect(BaseEffect other)
    {
        combined = true;
        timerBeforeCombined = CurrentTimer;
        CurrentTimer = Mathf.Clamp(CurrentTimer + other.EffectDuration, 0, 999f);
        EffectDuration = CurrentTimer;
        // Re-registers and shows the glow again, which HandleDamage may have hidden.
        PlayerController.Instance.shieldEffect = this;
        glowFx.SetActive(true);
        return true;
    }

    public override void ModifyDuration(float newDuration)
    {
        if (!combined)
        {
            base.ModifyDuration(newDuration);
            return;
        }
        GameData data = GameData.Instance;
        if (data)
            newDuration *= data.DataSource.GetFloatParameter(ModifyDataType.EffectDurationScale);
        // Example: 4 s saved at merge plus 6 s scaled by 1.5 gives 13 s.
        CurrentTimer = Mathf.Clamp(timerBeforeCombined + newDuration, 0, float.MaxValue);
        EffectDuration = CurrentTimer;
    }
}
