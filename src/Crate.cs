/*
 * Crate element whose behaviour depends on crateType. A BombCrate detonates when the player enters
 * its trigger or when it is damaged: it hides its renderers, waits delayBombTime in Update, then
 * BombAction damages each IDamageable in damageRadius once and recycles the crate. A
 * BreakableCrate loses HP per hit; at zero or below it drops items, scores, counts KPIs and
 * breaks, either at once or after a hurt animation and delay. Its attack box also breaks it when
 * it hits a target. A SummonCrate raises TrapAvoided when its avoid-detect boxes fire; the other
 * types return false from Damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;

public class Crate : MonoBehaviour, IDamageable, IRecyclableInstance, IMultipleElement, IDynamicGroupElement, IJumpOverElement, ISlicableTarget,IEnemy,ISplineMoveItem
{
	public enum CrateType
	{
		Normal,
		SummonCrate,
		BreakableCrate,
		BombCrate,
	}

	public CrateType crateType;

	public LayerMask bombTargetMask;
	public float damageRadius;
	public event Action<GameObject> TrapAvoided;
	public CollisionBox[] avoidDetectBox;//可用于设置陷阱
	public float fxVisibleDistance = 30;

	public float score = 1;

	public int elementCount = 1;

	public float delayBombTime = 0.1f;
	public AttackBox attackBox;

	public GameObject bombFxPrefab;
	public GameObject wreckPrefab;
	public GameObject brokenFx;
	public Material material;
	public GameObject glowFx;

	public int dropCoinNumber = 3;

	public CurvySpline spline;
	public LaneLocomotion laneLocomotion;
	public float energy;//被消灭后提供的融合数据

	public float delayDeadTime = 0f;//处理死亡的时候进行延迟，有可能播放破碎的动画
	public Animator hurtFlicker;//处理动画

	public int ElementCount
	{
		get
		{
			return elementCount;
		}
	}

	public GameObject GameObject
	{
		get
		{
			return this.gameObject;
		}
	}


	public bool CanJumpOver
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Set when the player's trigger starts a detonation and cleared in ActiveInstance. It stops
	/// the trigger from starting a second detonation and skips the bomb branch of Damage.
	/// </summary>
	bool hasBombed = false;
	/// <summary>
	/// Start是乱序执行的，不能保证，A.Start中关闭B，B.Start中检查A
	/// 差别：Game.Start之前激活对象而已
	/// </summary>
	bool init = false;
	public Vector3 CurrentPosition
	{
		get
		{
			// Aims half a unit above the pivot.
			return transform.position + new Vector3(0, 0.5f, 0);
		}
	}

	public bool IsValidTarget
	{
		get
		{
			// The crate can only be targeted while it has a spline and locomotion and has not
			// died.
			return spline && laneLocomotion && !isDead;
		}
	}

	public LaneLocomotion Locomotion
	{
		get
		{
			return laneLocomotion;
		}
	}
	public float HP
	{
		get
		{
			// hp starts at 0 and is only set through this setter or reduced by Damage, so an unset
			// breakable crate breaks on its first hit.
			return hp;
		}

		set
		{
			hp = value;
		}
	}

	public float Score
	{
		get
		{
			return score;
		}

		// Writes are ignored; the value always comes from the score field.
		set
		{
		}
	}

	public float FeverEnergy
	{
		get
		{
			return energy;
		}

		// Writes are ignored; the value always comes from the energy field.
		set
		{
		}
	}

	public float Exp
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public bool IsDead
	{
		get
		{
			return isDead;
		}
	}

	public AttackBox CurrentAttackBox
	{
		get
		{
			return attackBox;
		}
	}

	public bool IsPreparingAttack
	{
		get
		{
			return false;
		}
	}

	public CurvySpline Spline
	{
		get
		{
			return spline;
		}

		// Assigning a spline re-initialises the locomotion at the crate's current position, as
		// ActiveInstance also does.
		set
		{
			spline = value;

			if (laneLocomotion && spline)
			{
				laneLocomotion.Init(spline, transform.position);
			}
		}
	}

	public EnemyInfoItem enemyInfo;

	float hpTotal = 0f;

	float hpFillAmount = 0f;

	float hp = 0f;

	bool isDead = false;

	protected virtual void Start()
	{
		// Subscriptions are made once, in Start, and never removed, because a pooled crate keeps
		// its components across reuse.
		for (int i = 0; i < avoidDetectBox.Length; ++i)
		{
			avoidDetectBox[i].TriggerEnter += AvoidDetected;
		}

		attackBox.DamageEvent += DamagedTarget;
		// A bomb crate hurts things through its blast, not through the attack box.
		if (crateType == CrateType.BombCrate)
			attackBox.SetEnable(false);

		init = true;
		// bombArgs is built once and reused by every blast. Its sender is this crate, so Damage
		// ignores the crate's own blast.
		bombArgs = new DamageArgs();
		bombArgs.sender = this.gameObject;
		bombArgs.additionalEffect = AdditionalEffect.None;
		bombArgs.damagePoint = attackBox.damage.damagePoint;
		bombArgs.attackType = GenericAttackType.GPEBombAttack;

		// 用于快速设置
		renders = GetComponentsInChildren<Renderer>(true);
	}

	protected virtual void Update()
	{
		UpdateBombAction();
		if (glowFx == null)
			return;

		// Viewport z is the distance in front of the camera in world units, so the glow hides past
		// fxVisibleDistance.
		Camera mainCam = CameraEffectManager.GetInstance().mainCamera;
		if (mainCam.WorldToViewportPoint(transform.position).z > fxVisibleDistance)
		{
			glowFx.SetActive(false);
		}
		else
		{
			glowFx.SetActive(true);
		}
	}

	void UpdateDataToTask(GenericAttackType attackType)
	{
		// 只有破碎的盒子才可以

		if (crateType != CrateType.BreakableCrate)
			return;

		// Every attack adds ElementCount to BrokenCrate; boost and special-skill attacks also add
		// it to their own KPI.
		TaskViewModel taskViewModel = TaskViewModel.Instance;
		if (taskViewModel)
		{
			switch (attackType)
			{
				case GenericAttackType.PlayerBoost:
					taskViewModel.AddData(ElementCount, KPIType.BoostBrokenCrate);
					break;
				case GenericAttackType.PlayerSpecialSkill:
					taskViewModel.AddData(ElementCount, KPIType.AutoBrokenCrate);
					break;
				case GenericAttackType.PlayerSkill:
					break;
				default:
					break;
			}

			taskViewModel.AddData(ElementCount, KPIType.BrokenCrate);

		}

	}

	void DamagedTarget(GameObject target)
	{
		//应该是破碎攻击
		if (crateType == CrateType.BreakableCrate)
		{
			if (wreckPrefab)
			{
				// Adding to the wreck's position keeps the prefab's own position as an offset from
				// the crate.
				GameObject wreck = Instantiate<GameObject>(wreckPrefab);
				wreck.transform.position += transform.position;
				wreck.transform.localRotation = transform.localRotation;
			}

			if (brokenFx)
			{
				// The effect faces along the player's forward direction.
				Quaternion locationRotation = Quaternion.LookRotation(PlayerController.Instance.transform.forward, Vector3.up);
				GameObject obj = ParticlePool.Instance.CreateFx(brokenFx, transform.position, locationRotation);

				WreckFxMaterialController wfc = obj ? obj.GetComponent<WreckFxMaterialController>() : null;
				if (wfc && material)
				{
					wfc.SetMaterial(material);
				}
			}

			if (GameAudioManager.GetInstance())
			{
			}



			Kill();
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// Only a bomb crate that has finished Start and has not yet detonated reacts to the
		// player.
		if (!init)
			return;

		if (crateType != CrateType.BombCrate)
			return;

		if (!other.CompareTag("Player"))
			return;

		if (hasBombed)
			return;

		if (bombFxPrefab)
		{
			Quaternion locationRotation = Quaternion.LookRotation(PlayerController.Instance.transform.forward, Vector3.up);
			GameObject obj = ParticlePool.Instance.CreateFx(bombFxPrefab, transform.position, locationRotation);
		}

		// The blast itself runs later from Update once delayBombTime has passed.
		startBombAction = true;
		bombTimer = 0;
		hasBombed = true;

		if (renders != null)
		{
			foreach (var renderer in renders)
			{
				renderer.gameObject.SetActive(false);
			}
		}

	}

	void AvoidDetected(Collider other)
	{
		if (crateType == CrateType.SummonCrate)
		{
			if (TrapAvoided == null)
				return;

			TrapAvoided(other.gameObject);
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (crateType != CrateType.BombCrate)
			return;

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, damageRadius);
	}

	void UpdateBombAction()
	{
		if (!startBombAction)
			return;

		// Fires on the first frame the accumulated time exceeds delayBombTime, e.g. 0.1 with
		// 0.04-second frames fires on the third frame, at 0.12.
		bombTimer += Time.deltaTime;
		if (bombTimer > delayBombTime)
		{
			startBombAction = false;
			bombTimer = 0;
			BombAction();
		}
	}

	/// <summary>
	/// 被攻击的统计
	/// </summary>
	void Statistic()
	{
		if (crateType == CrateType.BreakableCrate)
		{
			// Only breakable crates drop items, and only when they carry a DropController.
			DropController dc = GetComponent<DropController>();
			if (dc)
				dc.Drop();
		}

		GameData gameData = GameData.Instance;
		if (gameData)
		{
			GameDataSourceModel model = gameData.DataSource;
			// The scale's extra score is added to the converted base score, and the rounded sum is
			// what is displayed.
			float scoreInc = GameData.CalculateFloatScore(score) + model.GetFloatParameter(ModifyDataType.DamageObstacleExtraScore);
			gameData.Score += scoreInc;
			gameData.GoldNumber += model.GetFloatParameter(ModifyDataType.DamageObstacleExtraCoin);

			ScoreAddController.Instance.AddScoreItem(Mathf.RoundToInt(scoreInc));
		}

		// Energy collection runs for every crate type that reaches Statistic.
		GameElementSplineMove.Instance.OnCollectEnergy(transform.position);
	}

	/// <summary>
	/// 有的破碎动画会延迟死亡
	/// </summary>
	/// <returns></returns>
	IEnumerator DelayDead()
	{
		// Waits so the hurt animation started in Damage can play before the wreck, effect and
		// recycling happen.
		yield return new WaitForSeconds(delayDeadTime);

		if (wreckPrefab)
		{
			GameObject wreck = Instantiate<GameObject>(wreckPrefab);
			wreck.transform.position += transform.position;
			wreck.transform.localRotation = transform.localRotation;
		}

		if (brokenFx)
		{
			GameObject obj = ParticlePool.Instance.CreateFx(brokenFx, transform.position, Quaternion.identity);

			WreckFxMaterialController wfc = obj ? obj.GetComponent<WreckFxMaterialController>() : null;
			if (wfc && material)
			{
				wfc.SetMaterial(material);
			}
		}

		//修改标记位，然后在死亡前的判定就无法生效
		isDead = true;
		if (GameElementController.Instance)
		{
			GameElementController.Instance.pool.SetFreeObject(gameObject);
		}
		else
		{
			DeActiveInstance();
		}

		if (GameAudioManager.GetInstance())
		{
			// Only breakable crates play a sound here.
			switch (crateType)
			{
				case CrateType.Normal:
					break;
				case CrateType.SummonCrate:
					break;
				case CrateType.BreakableCrate:
					GameAudioManager.GetInstance().PlaySingleAudio(AudioName.BrakePot);
					break;
				case CrateType.BombCrate:
					break;
				default:
					break;
			}
		}
	}

	void UpdateInfoDisplay(bool enableFill)
	{
		if (enemyInfo == null)
			return;

		// The fill is hp over hpTotal, clamped, e.g. 5 of 10 gives 0.5. The panel is hidden once
		// HP is zero or below.
		if (HP > 0)
		{
			enemyInfo.HP = Mathf.RoundToInt(hp);
			enemyInfo.FillAmount = Mathf.Clamp01((float)hp / (float)hpTotal);
			enemyInfo.gameObject.SetActive(enableFill);
		}
		else
		{
			enemyInfo.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Resets the per-life flags, re-enables the breakable attack box, shows renderers hidden by a
	/// detonation and re-attaches the crate to its spline.
	/// </summary>
	public virtual void ActiveInstance()
	{
		this.gameObject.SetActive(true);
		hasBombed = false;
		isDead = false;
		if (crateType == CrateType.BreakableCrate)
			attackBox.SetEnable(true);

		if (renders != null)
		{
			foreach (var renderer in renders)
			{
				renderer.gameObject.SetActive(true);
			}
		}

		if (laneLocomotion && spline)
		{
			laneLocomotion.Init(spline, transform.position);
		}
	}

	//use by bomb and summon crate for now
	public bool Damage(DamageArgs args)
	{
		// Order of the guards: a dead or uninitialised crate, or the crate's own blast, is refused
		// before any state changes.
		if (isDead)
			return false;

		if (!init)
			return false;

		if (args.sender == this.gameObject)
			return false;//防止重复打破

		// Marked dead first so repeat hits are refused. A breakable crate that survives is
		// switched back to alive below.
		isDead = true;



		UpdateDataToTask(args.attackType);
		// A damaged bomb crate scores at once; its blast follows after delayBombTime through
		// Update.
		if (crateType == CrateType.BombCrate && !hasBombed)
		{
			if (bombFxPrefab)
			{
				GameObject obj = ParticlePool.Instance.CreateFx(bombFxPrefab, transform.position, Quaternion.identity);
			}
			Statistic();
			startBombAction = true;
			bombTimer = 0;
			if (renders != null)
			{
				foreach (var renderer in renders)
				{
					renderer.gameObject.SetActive(false);
				}
			}

			if (args.additionalEffect == AdditionalEffect.DropCoinAttack)
			{
				if (GameElementSplineMove.Instance)
				{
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

			return true;
		}

		if (crateType != CrateType.BreakableCrate)
		{
			return false;
		}

		// Example: HP 3 and damagePoint 1 leaves 2, which plays the hurt flicker on layer 1 and
		// keeps the crate alive.
		HP -= args.damagePoint;
		if (HP > 0)
		{
			isDead = false;
			if (hurtFlicker)
				hurtFlicker.Play("Hurt", 1);
			return true;
		}

		// Stops the breaking crate's attack box from raising DamagedTarget again.
		attackBox.SetEnable(false);

		if (args.additionalEffect == AdditionalEffect.DropCoinAttack)
		{
			if (GameElementSplineMove.Instance)
			{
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



		Statistic();

		//优先调用动画
		if (hurtFlicker)
		{
			// With an animator, breaking is handed to DelayDead; Kill is not called on this path.
			hurtFlicker.Play("Hurt", 0);
			StartCoroutine(DelayDead());
		}
		else//进行移除 和 生成碎屑
		{
			if (wreckPrefab)
			{
				GameObject wreck = Instantiate<GameObject>(wreckPrefab);
				wreck.transform.position += transform.position;
				wreck.transform.localRotation = transform.localRotation;
			}

			if (brokenFx)
			{
				GameObject obj = ParticlePool.Instance.CreateFx(brokenFx, transform.position, Quaternion.identity);

				WreckFxMaterialController wfc = obj ? obj.GetComponent<WreckFxMaterialController>() : null;
				if (wfc && material)
				{
					wfc.SetMaterial(material);
				}
			}

			Kill();
		}

		return true;
	}

	public void UpdateSliceDeadTask()
	{
	}

	public void Init(InitConfig config)
	{

	}

	public void DeActiveInstance()
	{
		this.gameObject.SetActive(false);
	}

	public void UpdateSlideTask()
	{
	}



	/// <summary>
	/// A shared buffer, so one blast collects at most 20 colliders. Every crate uses it, and each
	/// blast reads it before returning.
	/// </summary>
	public static readonly Collider[] MemoryCached = new Collider[20];

	float bombTimer;

	bool startBombAction;

	DamageArgs bombArgs;

	Renderer[] renders = null;

	[ContextMenu("Test")]
	public void BombAction()
	{
		CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);

		var size = Physics.OverlapSphereNonAlloc(transform.position, damageRadius, MemoryCached, bombTargetMask);
		var damaged = new HashSet<IDamageable>();
		for (var i = 0; i < size; i++)
		{
			var col = MemoryCached[i];

			// Going through the attached rigidbody maps several colliders of one body to the same
			// component; the set then damages each target only once.
			IDamageable damageable = col.attachedRigidbody ? col.attachedRigidbody.GetComponent<IDamageable>() : col.GetComponent<IDamageable>();
			if (damageable == null || damageable == this || !damaged.Add(damageable))
			{
				continue;
			}

			//一下子就被消灭
			if (col.CompareTag("Enemy") || col.CompareTag("FlyingEnemy"))
				bombArgs.damagePoint = 999999;
			else
				bombArgs.damagePoint = attackBox.damage.damagePoint;

			damageable.Damage(bombArgs);
		}

		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Explosion);
		}

		Kill();
	}

	/// <summary>
	/// StopAllCoroutines cancels a pending DelayDead, so a crate killed this way is not recycled
	/// twice.
	/// </summary>
	public void Kill()
	{
		isDead = true;
		if (GameElementController.Instance)
		{
			GameElementController.Instance.pool.SetFreeObject(gameObject);
		}
		else
		{
			DeActiveInstance();
		}
		StopAllCoroutines();

	}
}
