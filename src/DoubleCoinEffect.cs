/*
 * Timed effect that, through a detection collider enabled on add, marks touched coins as doubled,
 * enlarges them to 1.5 times scale and replays a particle burst at each. Stacking and duration
 * changes use the same saved-timer scheme as DangerConvertEffect, except that the stacked timer is
 * capped at 999 seconds.
 */
using Gravity.DravoRo;
using UnityEngine;

public class DoubleCoinEffect : BaseEffect, IEffectCombinable {
    public ParticleSystem fx;
    public GameObject detectCollider;
    public Vector3 fxOffset;

    readonly string effectName = "DoubleCoinEffect";
    bool combined = false;
    float timerBeforeCombined = 0;

    public override string EffectName {
        get {
            return effectName;
        }
    }

    public override void ModifyValue(float newValue)
    {
    }

    public override ModifyDataType ExtraDurationType
    {
        get
        {
            return ModifyDataType.DoubleCoinExtraDuration;
        }
    }

    /// <summary>
    /// Clears the saved stacking timer and restores the inspector duration.
    /// </summary>
    public override void ResetData()
    {
        timerBeforeCombined = 0;
        EffectDuration = effectDuration;
    }

    public override void OnAddEffect() 
	{
        base.OnAddEffect();

        var instance = GameData.Instance;
        if(instance && EffectDuration != 0) {
            EffectDuration += instance.DataSource.GetFloatParameter(ModifyDataType.DoubleCoinExtraDuration);
            CurrentTimer = EffectDuration;
        }

		EnableCollider();	
	}

	public override void OnRemoveEffect()
    {
		base.OnRemoveEffect();
	}

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Collectable"))
            return;
        var coinItem = other.attachedRigidbody.GetComponent<CoinItem>();
        // Coins with effectByDoubleEffect unset are left alone.
        if (coinItem == null || !coinItem.effectByDoubleEffect) 
            return;
        coinItem.isDoubleScale = true;
        coinItem.transform.localScale = Vector3.one * 1.5f;
        PlayFx(coinItem.transform.position + fxOffset);
    }

    public void PlayFx(Vector3 position)
    {
        // Detaching from the parent keeps the burst from following this effect's transform; Clear
        // restarts it, so a new hit cuts off the previous burst.
        fx.transform.SetParent(null);
        fx.transform.position = position;
        fx.Clear();
        fx.gameObject.SetActive(true);
        fx.Play();
    }
	

	public void EnableCollider(){
        if (detectCollider != null) detectCollider.SetActive(true);
	}

    public bool CombineEffect(BaseEffect other)
    {
        combined = true;
        timerBeforeCombined = CurrentTimer;
        // E.g. 990 s remaining plus 20 s is clamped to 999.
        CurrentTimer = Mathf.Clamp(CurrentTimer + other.EffectDuration, 0, 999);
        EffectDuration = CurrentTimer;
        return true;
    }

    /// <summary>
    /// Unlike CombineEffect, this path is capped only at float.MaxValue.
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
