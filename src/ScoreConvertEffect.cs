/*
 * While active, turns small score items touched by its trigger into coins. The trigger handler
 * filters by tag and item type and spawns collectablePrefab at the item's position plus offset. It
 * then plays fx, kills the item and shakes the camera.
 */
using UnityEngine;
using Gravity.DravoRo;
using FluffyUnderware.Curvy;

public class ScoreConvertEffect : BaseEffect
{
    private readonly string effectName = "ScoreConvertEffect";
    public override string EffectName
    {
        get { return effectName; }
    }

    public override ModifyDataType ExtraDurationType
    {
        get
        {
            return ModifyDataType.None;
        }
    }

    public override void ResetData()
    {
        EffectDuration = effectDuration;
    }

    public GameObject collectablePrefab;
    public GameObject fx;
    public Vector3 offset;

    [Tag]
    public string[] targetTags;

    void OnTriggerEnter(Collider other)
    {
        // accepted stays true, and the method returns, unless the collider's tag matches one of
        // targetTags; an empty array rejects everything.
        bool accepted = true;
        for (int i = 0; i < targetTags.Length; i++)
        {
            if (other.CompareTag(targetTags[i]))
            {
                accepted = false;
                break;
            }
        }
        if (accepted)
        {
            return;
        }
        // The ScoreItem is looked up on the attached rigidbody when there is one, otherwise on the
        // collider itself.
        ScoreItem cItem = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<ScoreItem>() : other.GetComponent<ScoreItem>();
        if (cItem == null || cItem.gpeType != CollectableGPEType.ScoreSmall1)
        {
            return;
        }

        CollectableItemSpawner.Instance.SpawnCoin(collectablePrefab, other.transform.position + offset, true);

        ParticlePool.Instance.CreateFx(fx, other.transform.position, fx.transform.rotation);
        cItem.Kill();
        if (CameraEffectManager.GetInstance())
        {
            CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
        }
    }

    public override void OnAddEffect()
    {
        base.OnAddEffect();
        GameData data = GameData.Instance;
        if (data && this.EffectDuration != 0)
        {
            // A zero duration skips the extra time and the timer reset.
            EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.DangerConvertExtraDuration);
            CurrentTimer = EffectDuration;
        }
    }

    public override void ModifyValue(float newValue)
    {
    }

    public bool CombineEffect(BaseEffect other)
    {
        // Replaces the time left with the new pickup's full duration instead of adding to it: 2 s
        // left and a 6 s pickup give 6 s.
        CurrentTimer = other.EffectDuration;
        return true;
    }
}
