/*
 * Obstacle that breaks when an accepted attack hits it. Player boost, player special-skill and GPE
 * bomb attacks always qualify, plus any type listed in acceptAttackType. A successful hit applies
 * the lane-switch overrides from a GameElementExtension, spawns the broken effect and optionally
 * dropped coins. It then recycles itself through Kill and adds score and coins to GameData.
 */
using Gravity.DravoRo;
using UnityEngine;

public class BreakableEnement : Obstacle,IDamageable
{
	public float score = 1;

	public float multiplier = 1f;
	public GenericAttackType[] acceptAttackType;
	public GameObject brokenFx;
	public Material material;
	public Transform brokenFxPivot;//标记出特效Pivot，由于特效开发的位置不居中就用这种方式吧。
	internal GameElementExtension laneSwitchComponent;//用于修改车道

	public int dropCoinNumber = 3;

    /// <summary>
    /// Only looks the component up when nothing has already assigned the internal field.
    /// </summary>
    protected virtual void Start() {
        if (laneSwitchComponent == null)
            laneSwitchComponent = GetComponent<GameElementExtension>();
    }

	public bool Damage(DamageArgs args)
	{

		// A rejected attack returns false with no effect, lane override or score.
		if (!CheckAttackType(args))
		{
			return false;
		}

		if (laneSwitchComponent)
		{
			// Each override entry is forwarded to the player, so breaking this obstacle can change
			// the lanes the player may switch to.
			foreach (var item in laneSwitchComponent.laneSwitchItems)
			{
				PlayerController.Instance.OverrideLaneSwitch(item.overrideLaneSwitch, item.overrideSegment, item.overrideType);
			}
		}

		if (brokenFx)
		{
			Vector3 genPos = transform.position;
			if (brokenFxPivot)
			{
				genPos = brokenFxPivot.position;
			}

			// The effect copies the obstacle's rotation; the material is passed on only when both
			// the controller and the material exist.
			GameObject obj = ParticlePool.Instance.CreateFx(brokenFx, genPos, transform.rotation);

			WreckFxMaterialController wfc = obj ? obj.GetComponent<WreckFxMaterialController>() : null;
			if (wfc && material)
			{
				wfc.SetMaterial(material);
			}
		}

		if (args.additionalEffect == AdditionalEffect.DropCoinAttack)
		{
			
			if (GameElementSplineMove.Instance)
			{
				// args.overridedNumber replaces dropCoinNumber when the attack asks for it.
				if (args.overrideDropNumber)
				{
					GameElementSplineMove.Instance.StartInstantiateModel(args.overridedNumber, false);
				}
				else
				{
					GameElementSplineMove.Instance.StartInstantiateModel(dropCoinNumber, false);
				}
			}

		}




		// Kill runs before Statistic, so scoring happens after the obstacle has been recycled.
		Kill();
		Statistic();

		return true;
	}

	public override void ActiveInstance()
	{
		base.ActiveInstance();
		// multiplier is reset on each reuse, so a value changed during one life does not carry
		// into the next.
		multiplier = 1;
	}

	private bool CheckAttackType(DamageArgs args)
	{
		if (args.attackType == GenericAttackType.PlayerBoost)
		{
			return true;
		}

		//auto攻击
		if (args.attackType == GenericAttackType.PlayerSpecialSkill)
		{
			return true;
		}

		if (args.attackType == GenericAttackType.GPEBombAttack)
		{
			return true;
		}

		//GameplayElement 攻击
		foreach (var item in acceptAttackType)
		{
			if (args.attackType == item)
			{
				return true;
			}
		}

		return false;
	}

	void Statistic()
	{
		GameData gameData = GameData.Instance;
		if (gameData)
		{
			GameDataSourceModel model = gameData.DataSource;
			float s = model.GetFloatParameter(ModifyDataType.DamageObstacleExtraScore);
			// The configured extra is added on top of the base score, e.g. extra 2, score 1,
			// multiplier 3 gives 2 + CalculateFloatScore(3).
			gameData.Score += s + GameData.CalculateFloatScore(score * multiplier);
			float g = model.GetFloatParameter(ModifyDataType.DamageObstacleExtraCoin);
			gameData.GoldNumber += g;


			// Only the extras are shown, truncated by the int cast, e.g. 1.7 coins displays as 1.
			ScoreAddController.Instance.AddScoreItem((int)s);
			ScoreAddController.Instance.AddCoinItem((int)g);
		}
	}
}
