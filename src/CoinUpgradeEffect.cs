/*
 * Timed effect that multiplies the value of coins it touches by an integer factor and can swap
 * their mesh material. It gains extra duration from a game parameter and is extended by half the
 * incoming duration when stacked.
 */
using Gravity.DravoRo;
using UnityEngine;

public class CoinUpgradeEffect : BaseEffect ,IEffectCombinable {

    const string effectName = "CoinUpgradeEffect";

    public int value;

    public Material material;

    public override string EffectName {
        get {
            return effectName;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (!other.CompareTag("Collectable"))
            return;
        var coinItem = other.attachedRigidbody.GetComponent<CoinItem>();
        if (coinItem == null) 
            return;
        // Each entry multiplies again, e.g. a factor of 2 turns a coin worth 5 into 10.
        coinItem.value *= value;
        var renderer = other.GetComponentInChildren<MeshRenderer>();
        if (material && renderer) {
            renderer.sharedMaterial = material;
        }
    }

    public override void OnAddEffect() {
        base.OnAddEffect();

        var instance = GameData.Instance;
        if(instance && EffectDuration != 0) {
            EffectDuration += instance.DataSource.GetFloatParameter(ModifyDataType.CoinUpgradeExtraDuration);
            CurrentTimer = EffectDuration;
        }
    }

    public bool CombineEffect(BaseEffect other)
    {
        // Stacking adds half the incoming effect's duration, e.g. 10 s extends the remaining timer
        // by 5 s.
        CurrentTimer += other.EffectDuration / 2f;
        return true;
    }

    public override void ModifyValue(float newValue)
    {
        // The cast truncates fractional values toward zero.
        value = (int)newValue;
    }
}
