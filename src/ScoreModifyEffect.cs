/*
 * Changes one GameData parameter, chosen by modifyType, by adding or multiplying value while the
 * effect runs. OnAddEffect registers the effect with GameData as a modifier, and its Modify call
 * rewrites the parameter; OnRemoveEffect unregisters it. Its trigger marks collectables of the
 * matching kind for the double-scale animation. Combining and rescaling durations follow the same
 * timer-snapshot scheme as the other combinable effects.
 */
using Gravity.DravoRo;
using UnityEngine;

public class ScoreModifyEffect : BaseEffect, IDataModifier, IParaModifiable, IEffectCombinable
{
    public enum OprationType
    {
        Add, Multiple
    }

    public OprationType oprationType;
    public ModifyDataType modifyType;
    public float value;
    private const string effectName = "ModifyEffect";
    public override string EffectName
    {
        get
        {            
            // Hp gets a fixed name; other types use the enum name plus "ModifyEffect", e.g.
            // "ScoreScaleModifyEffect".
            if(modifyType == ModifyDataType.Hp)
            {
                return "HPModifyEffect";
            }
            return modifyType.ToString()+ effectName;
        }
    }

    private bool combined = false;
    private float timerBeforeCombined;

    public override ModifyDataType ExtraDurationType
    {
        get
        {
            if (modifyType == ModifyDataType.ScoreScale)
            {
                return ModifyDataType.ScoreScaleExtraDuration;
            }
            if (modifyType == ModifyDataType.CoinScale)
            {
                return ModifyDataType.CoinScaletExtraDuration;
            }
            return base.ExtraDurationType;
        }
    }

    public override void ResetData()
    {
        combined = false;
        timerBeforeCombined = 0;
        EffectDuration = effectDuration;
    }
    
    public void Modify(GameDataSourceModel sourceModel)
    {
        // Reads the current value and writes it back changed: a parameter at 1 with value 2
        // becomes 3 for Add or 2 for Multiple.
        float floatValue = sourceModel.GetFloatParameter(modifyType);
        if (oprationType == OprationType.Add)
        {
            sourceModel.SetFloatParameter(floatValue + value, modifyType);
        }
        else
        if (oprationType == OprationType.Multiple)
        {
            sourceModel.SetFloatParameter(floatValue * value, modifyType);
        }
    }

    public override void OnRemoveEffect()
    {
        base.OnRemoveEffect();
        if (GameData.Instance)
        {
            GameData.Instance.RemoveModifier(this);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Collectable"))
            return;
        CollectableItem collecatable = other.attachedRigidbody.GetComponent<CollectableItem>();
        // ScoreScale affects only ScoreItems and CoinScale only CoinItems; other modify types mark
        // any collectable.
        if (modifyType == ModifyDataType.ScoreScale && !(collecatable is ScoreItem))
        {
            return;
        }

        if (modifyType == ModifyDataType.CoinScale && !(collecatable is CoinItem))
        {
            return;
        }

        Animator anim = collecatable.GetComponentInChildren<Animator>();
        // Plays the "Scale" trigger and flags the item as double scale.
        anim.SetTrigger("Scale");
        collecatable.isDoubleScale = true;
    }

    public override void OnAddEffect()
    {
        base.OnAddEffect();
        if (GameData.Instance)
        {
            GameData.Instance.AddModifier(this);

        }

        GameData data = GameData.Instance;
        // A zero duration skips the extra time and the timer reset.
        if (data && this.EffectDuration !=0)
        {
            if (modifyType == ModifyDataType.ScoreScale)
            {
                EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.ScoreScaleExtraDuration);
            }else
            if (modifyType == ModifyDataType.CoinScale)
            {
                EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.CoinScaletExtraDuration);
            }
            CurrentTimer = EffectDuration;
        }
    }

    public override void ModifyValue(float newValue)
    {
        // Modify reads value each time it runs; GameData.Refresh is called after the change when
        // GameData exists.
        value = newValue;
        if(GameData.Instance)
        GameData.Instance.Refresh();
    }

    public bool CombineEffect(BaseEffect other)
    {
        combined = true;
        timerBeforeCombined = CurrentTimer;
        // Example: 5 s left plus 10 s gives 15 s, capped at 999. The pre-merge 5 s is kept for
        // ModifyDuration.
        CurrentTimer = Mathf.Clamp(CurrentTimer + other.EffectDuration, 0, 999f);
        EffectDuration = CurrentTimer;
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
        // When combined, the scaled newDuration is added to the pre-merge timer, e.g. 5 s + 10 s ×
        // 2 = 25 s.
        CurrentTimer = Mathf.Clamp(timerBeforeCombined + newDuration, 0, float.MaxValue);
        EffectDuration = CurrentTimer;
    }
}
