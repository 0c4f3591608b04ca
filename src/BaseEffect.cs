/*
 * Abstract base for timed effects attached as components. Most live state (duration, remaining
 * timer, icon and display flags) sits in an ItemEffectModel that views read, while the public
 * fields hold defaults set in the inspector. OnAddEffect scales the default duration by the global
 * EffectDurationScale parameter and starts the countdown, OnUpdate ticks the timer down each
 * frame, and OnRemoveEffect raises EffectEnd and hands the game object back to ItemEffectManager
 * under EffectName. Shop pick-ups extend a duration when their AbilityType string equals the name
 * of a ModifyDataType.
 */
using Gravity.DravoRo;
using UnityEngine;
using System;
using Gravity.DataBinding;

public abstract class BaseEffect : MonoBehaviour,IParaModifiable {

    public string iconName;

    /// <summary>
    /// Inspector default duration in seconds; OnAddEffect scales this field in place, and the
    /// model's EffectDuration, not this field, is the value the countdown uses.
    /// </summary>
    public float effectDuration;

    public bool isDeadRemove;

    public ParticleSystem effectFx;

    public abstract string EffectName { get; }

    public bool markedAsRemoved = false;

    /// <summary>
    /// Backing model that bindings read; each effect instance creates its own together with the
    /// component.
    /// </summary>
    ItemEffectModel model = new ItemEffectModel();

    bool disableSplineMove = false;

    public abstract void ModifyValue(float newValue);

    protected bool flickerEnabled = false;
    public float flickerTime = 2;

    public event Action EffectEnd;

    public ItemEffectModel Model
    {
        get { return model; }
    }
    public AnimatorTrigger HintAnimation {
        get { return model.HintAnimation; }
        set { model.HintAnimation = value; }
    }

    public Color DownCountColor {
        get { return model.DownCountColor;}
        set { model.DownCountColor = value; }
    }
        
    public bool DisableSplineMove {
        get { return disableSplineMove; }
        set { disableSplineMove = value; }
    }
    public RectTransform IconPosition {
        get { return model.IconPosition; }
        set { model.IconPosition = value; }
    }

    /// <summary>
    /// Subclasses override this to name the ModifyDataType that a shop pick-up's AbilityType must
    /// match, by string, to extend this effect.
    /// </summary>
    public virtual ModifyDataType ExtraDurationType 
    { 
        get { return ModifyDataType.None; } 
    }

    public bool DisableIconView {
        get { return model.DisableIconView; }
        set { model.DisableIconView = value; }
    }

    public string IconName {
        get { return model.IconName; }
        set { model.IconName = iconName; }
    }

    public float EffectDuration {
        get { return model.EffectDuration; }
        set { model.EffectDuration = value; }
    }

    public bool IsDeadRemove {
        get { return isDeadRemove; }
    }

    public bool IsTimeEnd {
        get { return model.IsTimeEnd; }
        protected set { model.IsTimeEnd = value; }
    }

    public float CurrentTimer {
        get { return model.CurrentTimer; }
        set { model.CurrentTimer = value; }
    }


    public bool DisplayCount {
        get { return model.DisplayCount; }
        set { model.DisplayCount = value; }
    }

    public virtual bool WillCancelOnSpecailState
    {
        get
        {
            return false;
        }
    }

    public virtual void ResetData()
    {

    }

    /// <summary>
    /// Replaces the running duration and restarts the countdown from it, after multiplying by
    /// EffectDurationScale when GameData exists. E.g. 10 at a scale of 1.5 gives a 15 s duration
    /// and timer.
    /// </summary>
    public virtual void ModifyDuration(float newDuration) {
        var instance = GameData.Instance;
        if(instance) {
            newDuration *= instance.DataSource.GetFloatParameter(ModifyDataType.EffectDurationScale);
        }

        EffectDuration = newDuration;
        CurrentTimer = EffectDuration;
    }  

    /// <summary>
    /// Adds the CurrentValue of every shop pick-up whose AbilityType equals ExtraDurationType's
    /// name, then copies the result back into the inspector field.
    /// </summary>
    public virtual void OnLoadData() {
        var pickupItems = BagManager.Instance.ShopPickUpItemList;
        if(pickupItems != null)
        {
            foreach(var shopPickUp in pickupItems) {
                if(shopPickUp.AbilityType != this.ExtraDurationType.ToString())
                {
                    continue;
                }
                EffectDuration += shopPickUp.CurrentValue;
                CurrentTimer += EffectDuration;
            }
        }
        effectDuration = EffectDuration;
    }

    /// <summary>
    /// Static form for use before an effect exists: adds the CurrentValue of every matching pick-up
    /// to duration by reference, e.g. 8 with pick-ups of 2 and 3 gives 13. It leaves duration
    /// unchanged when the list is null or nothing matches.
    /// </summary>
    public static void ApplyExtraData(ref float duration, ModifyDataType dataType) {
        var pickupItems = BagManager.Instance.ShopPickUpItemList;
        if (pickupItems != null)
        {
            foreach (var shopPickUp in pickupItems)
            {
                if (shopPickUp.AbilityType != dataType.ToString())
                {
                    continue;
                }
                duration += shopPickUp.CurrentValue;
            }
        }
    }

    public virtual void OnUpdate() {
        // A zero duration marks an untimed effect, so its timer is never counted down.
        if (EffectDuration == 0) return;
        
        CurrentTimer -= Time.deltaTime;
    }

	public virtual void OnAddEffect() {
        var instance = GameData.Instance;
        if(instance) {
            effectDuration *= instance.DataSource.GetFloatParameter(ModifyDataType.EffectDurationScale);
        }

        EffectDuration = effectDuration;
		// Only timed effects show a countdown.
		DisplayCount = (EffectDuration != 0);
		CurrentTimer = EffectDuration;

        // The inspector icon name is used only when nothing has set the model's icon name earlier.
        if (string.IsNullOrEmpty(IconName))
            IconName = iconName;

        ParticleSystemPlayHelper.PlayFx (effectFx , true);
	}
    
	/// <summary>
	/// Listeners are notified before the object returns to the pool under its EffectName.
	/// </summary>
	public virtual void OnRemoveEffect() 
	{
        OnEffectEnd();
		ItemEffectManager.Instance.SetFreeInstance (EffectName , this.gameObject);
	}

    protected void OnEffectEnd()
    {
        if (EffectEnd != null)
            EffectEnd();
    }
}
