/*
 * Pick-up that, when collected, adds an effect by name through ItemEffectManager and can override
 * that effect's duration with shop bonuses. It also grants parameter-driven bonus coins and fever
 * energy, and counts task KPIs for some effect types. After pick-up it flies toward a UI position
 * through GameElementSplineMove, shrinking on the way, or is killed at once when flying is not
 * possible. While idle, OnUpdate bobs the child model up and down along an animation curve.
 */
using Gravity.DravoRo;
using UnityEngine;

public class CollectableEffectItem : CollectableItem {
    public EffectType itemType;

    public bool overrideEffectDuration = false;

    public float effectDuration;

    public Vector3 targetScale;

    public Vector3 offset;

    public AnimationCurve curve;
    public float duration;
    public Transform model;    
    protected float timer = 0;

    protected override void CollectionAction() {
        var player = PlayerController.Instance;
        // A dead player gets nothing; the item is just removed.
        if (player && player.IsDead) {
            Kill();
            return;
        }
        // Apply effect
        var effectInstance = ItemEffectManager.Instance;

        if (effectInstance)
        {
            // GetEffectType resolves Random to a concrete type before the name string is built.
            var effect = effectInstance.AddEffect(GetEffectType().ToString(), EffectDisplayType.Collected, false);
            // With the override on, matching shop pick-up bonuses are added to this item's
            // duration before it is pushed into the effect.
            if (overrideEffectDuration)
            {
                var paraEffect = effect.GetComponent<IParaModifiable>();
                if (paraEffect != null)
                {
                    BaseEffect.ApplyExtraData(ref effectDuration, effect.ExtraDurationType);
                    paraEffect.ModifyDuration(effectDuration);
                }
            }
            Kill();
        }

        var data = GameData.Instance;
        // Bonus coins and fever energy are rounded to whole numbers and are granted even when no
        // effect manager is present.
        data.GoldNumber += Mathf.RoundToInt(data.DataSource.GetFloatParameter(ModifyDataType.EffectCollectExtraCoin));

        var feverData = FeverTimeViewModel.Instance;
        feverData.CurrentValue += Mathf.Round(data.DataSource.GetFloatParameter(ModifyDataType.EffectCollectExtraFeverEnergy));
        UpdateDataToTask();
    }

    /// <summary>
    /// World position taken from the UI target; TargetPosition adds offset to it.
    /// </summary>
    Vector3 splineMovePositionRef;
    protected override Vector3 TargetPosition {
        get  { return splineMovePositionRef + offset; }
    }

    /// <summary>
    /// Flies the item toward the UI target only when the fly controller allows flying. Glow
    /// particles are stopped first, and the fly scales from one to targetScale outside the effects
    /// camera.
    /// </summary>
    protected override void DoSplineMove() { //eff飞入动画
        // enable move
        splineMove = true;
        GameElementSplineMove splineMoveControl = GameElementSplineMove.Instance;

        if (IsCollectPop && splineMoveControl && splineMoveControl.CanFlying()) {
            splineMoveControl.OnCollectItem(transform, PlayScaleRotation, TargetPosition , true);
			
			// remove fx
			if(glowFx && GameElementController.Instance) {
				GameElementController.Instance.StopParticle(glowFx);
				glowFx = null;
			}
            var splineMoveItem = GetComponent<SplineMoveItem>();
            if (splineMoveItem == null)
                return;

            //暂时把eff的大小变小
            splineMoveItem.moveInFxCamera = false;
            splineMoveItem.overrideScale = true;
            splineMoveItem.startScale = Vector3.one;
            splineMoveItem.targetScale = targetScale;
		}
		else {
			Kill();
		}
    }
    void PlayScaleRotation() {
    }

    /// <summary>
    /// Records the target RectTransform's world position and starts the fly; a missing target just
    /// removes the item.
    /// </summary>
    void InitSplineMovePosition(RectTransform rectTransform) {
        if (rectTransform == null) {
            Kill();
            return;
        }
        splineMovePositionRef = rectTransform.position;
        DoSplineMove();
    }

    void UpdateDataToTask() {
        // update data
        var task = TaskViewModel.Instance;
        if (!task) return;

        // Only magnet and shield pick-ups count toward tasks, each adding one to its KPI.
        switch (itemType) {  
            case EffectType.MagnetEffect  :
                task.AddData(1, KPIType.UseMagnetEffect);
                break;
            case EffectType.ShieldEffect :
                task.AddData(1, KPIType.UseShieldEffect);
                break;
			case EffectType.GaintPlayerStateEffect :
				break;
			case EffectType.DrivingPlayerStateEffect :
				break;
			case EffectType.FlyingPlayerStateEffect :
				break;
			case EffectType.SpringPlayerStateEffect :
				break;

            default:
                break;
        }
    }

    protected override bool IsCollectPop {
        get {
            return true;
        }
    }

    private EffectType GetEffectType() {
        if (itemType == EffectType.Random) {
            // The int overload of Random.Range excludes its upper bound, so this yields enum
            // values 0 through 17.
            int count = 18;
            return (EffectType)Random.Range(0, count);
        }
        return itemType;
    }

    protected override void OnUpdate() {
        if (model == null || markedAsMagnetEffected)
            return ;

        // The timer loops over duration seconds. E.g. 0.5 s into a 2 s cycle samples the curve at
        // 0.25, and that value becomes the model's local height.
        timer += Time.deltaTime;

		float time = Mathf.Clamp01(timer / duration);

        var nextPosition = model.localPosition;
        nextPosition.y = curve.Evaluate(time);
        model.localPosition = nextPosition;

        // Wrapping to zero repeats the bob.
        if (timer > duration)
            timer = 0;
    }
}
