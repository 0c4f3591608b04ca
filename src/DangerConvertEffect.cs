/*
 * Timed effect that turns touched enemies into collectables. A collider whose tag is in enemyTags
 * and that has an IEnemy that is not an IBossBattleElement gets a coin spawned above it, a
 * particle burst, a Kill message and a camera shake. Stacking adds the other effect's full
 * duration and saves the timer from before the stack, so a later ModifyDuration recomputes from
 * that saved point rather than from the stacked total.
 */
using Gravity.DravoRo;
using UnityEngine;

public class DangerConvertEffect : BaseEffect, IEffectCombinable
{
    const string effectName = "DangerConvertEffect";
    public override string EffectName
    {
        get { return effectName; }
    }

    public GameObject collectablePrefab;
    public GameObject fx;
    public Vector3 offset;
    public string[] enemyTags;

    bool combined = false;
    float timerBeforeCombined = 0;

    public override ModifyDataType ExtraDurationType
    {
        get
        {
            return ModifyDataType.DangerConvertExtraDuration;
        }
    }

    /// <summary>
    /// Clears the saved pre-stack timer and restores the inspector duration.
    /// </summary>
    public override void ResetData()
    {
        timerBeforeCombined = 0;
        EffectDuration = effectDuration;
    }
    void OnTriggerEnter(Collider other)
    {
        // valid stays true when no enemy tag matches, and such colliders are ignored.
        bool valid = true;
        for (int i = 0; i < enemyTags.Length; ++i)
        {
            if (other.CompareTag(enemyTags[i]))
            {
                valid = false;
                break;
            }
        }
        if (valid)
            return;
        var enemy = other.GetComponent<IEnemy>();
        // Boss elements are never converted.
        if (enemy == null || enemy is IBossBattleElement)
        {
            return;
        }
       
        CollectableItemSpawner.Instance.SpawnCoin(collectablePrefab, other.transform.position + offset, true);
        ParticlePool.Instance.CreateFx(fx, other.transform.position, fx.transform.rotation);
        // Kill is sent as a message, so colliders without that method are skipped silently.
        other.SendMessage("Kill", null, SendMessageOptions.DontRequireReceiver);
        if (CameraEffectManager.GetInstance())
        {
            CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
        }
    }

    public override void OnAddEffect()
    {
        base.OnAddEffect();

        var instance = GameData.Instance;
        if (instance && EffectDuration != 0)
        {
            EffectDuration += instance.DataSource.GetFloatParameter(ModifyDataType.DangerConvertExtraDuration);
            CurrentTimer = EffectDuration;
        }
    }

    public override void ModifyValue(float newValue)
    {
    }

    /// <summary>
    /// E.g. 4 s remaining plus an incoming 10 s gives a 14 s timer and duration, with 4 saved.
    /// </summary>
    public bool CombineEffect(BaseEffect other)
    {
        combined = true;
        timerBeforeCombined = CurrentTimer;
        CurrentTimer = Mathf.Clamp(CurrentTimer + other.EffectDuration, 0, float.MaxValue);
        EffectDuration = CurrentTimer;

        return true;
    }

    /// <summary>
    /// After a stack, the scaled new duration is added to the timer saved at stacking time, e.g. a
    /// saved 4 s plus 10 s at scale 1 gives 14 s. An effect that was never stacked uses the base
    /// restart instead.
    /// </summary>
    public override void ModifyDuration(float newDuration)
    {
        if (!combined)
        {
            base.ModifyDuration(newDuration);
            return;
        }

        var instance = GameData.Instance;
        if (instance)
        {
            newDuration *= instance.DataSource.GetFloatParameter(ModifyDataType.EffectDurationScale);
        }

        CurrentTimer = Mathf.Clamp(timerBeforeCombined + newDuration, 0, float.MaxValue);
        EffectDuration = CurrentTimer;
    }
}
