/*
 * Timed effect that flags score items as doubled and plays their Scale animation when they touch a
 * detection collider enabled on add. Its duration gets extra seconds from
 * DoubleScoreExtraDuration, and its particle is shown while active.
 */
using Gravity.DravoRo;
using UnityEngine;

public class DoubleScoreEffect : BaseEffect {
    public ParticleSystem fx;
    public GameObject detectCollider;

    readonly string effectName = "DoubleScoreEffect";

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
            return ModifyDataType.DoubleScoreExtraDuration;
        }
    }

    public override void ResetData()
    {
        EffectDuration = effectDuration;
    }

    public override void OnAddEffect() 
	{
        base.OnAddEffect();

        var instance = GameData.Instance;
        if(instance && EffectDuration != 0) {
            EffectDuration += instance.DataSource.GetFloatParameter(ModifyDataType.DoubleScoreExtraDuration);
            CurrentTimer = EffectDuration;
        }

		PlayFx ();
		EnableCollider();	
	}

    /// <summary>
    /// Stops emission and hides the particle object; PlayFx reverses both.
    /// </summary>
    public void DisableFx() {
        fx.Stop();
        fx.gameObject.SetActive(false);
	}

    void OnTriggerEnter(Collider other) 
    {
        if (!other.CompareTag("Collectable")) 
            return;
        var item = other.attachedRigidbody.GetComponent<CollectableItem>();
        // Only ScoreItem instances react; other collectables are ignored.
        if (!(item is ScoreItem))
            return;
        // The animator is enabled on demand, triggered, and updated with zero delta so the trigger
        // is evaluated in this same frame.
        var animator = item.GetComponentInChildren<Animator>();
        animator.enabled = true;
        animator.SetTrigger("Scale");
        animator.Update(0);
        item.isDoubleScale = true;
    }

    public void PlayFx()
    {
        fx.gameObject.SetActive(true);
        fx.Play();
    }

	public void EnableCollider(){
        if (detectCollider != null) detectCollider.SetActive(true);
	}
}
