/*
 * Runs a rocket-tube character skill in two stages. An animation event, or a timer in debug mode,
 * fires one large bullet forward. After delayDropTime, OnUpdate pools that bullet and drops up to
 * three small bullets from above onto points preComputeDistance ahead of the player, on the left,
 * right and current splines. Bullets come from recycleList, which RecycleBullet fills when
 * OnUpdate retires the big bullet or when a bullet raises BulletBoom, and GetBulletInstance
 * creates a new one only when that list is empty. Hits are scored through DamageTarget for
 * attack-box hits and DamageObstacle for bullet hits, both adding the extra scores that
 * SwitchParticleSystem reads from game data.
 */
using FluffyUnderware.Curvy.Controllers;
using Gravity.DravoRo;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 火箭筒效果
/// </summary>
public class RocketTubeSkill : BaseCharacterSkill, IAnimationEventReceiver
{
	public AttackBox attackBox;

	public GameObject bulletPrefab;

	public Transform bigBulletDirection;

	public GameObject boomfx;

	public GameObject overrideSkillFx;

	public Vector3 bigBulletScale = Vector3.one;

	public Vector3 smallBulletScale = Vector3.one;

	public float smallBulletInitHeight = 10;

	public float bigBulletSpeed;

	public float delayDropTime;

	public float smallBulletRandomRadius;

	[Header("Calculate Bullet Land Position")]
	public float preComputeDistance;

	public bool enableDebug;

	private readonly string skillName = "RocketTubeSkill";
	private float lastTime;

	/// <summary>
	/// Set by ShootBigBullet and cleared by OnUpdate once delayTimer passes delayDropTime; while it
	/// is set, the timer accumulates every frame.
	/// </summary>
	private bool bulletShooted;

	private float delayTimer;

	/// <summary>
	/// Pool of inactive bullets; RecycleBullet appends and GetBulletInstance takes index 0, so
	/// reuse is first in, first out.
	/// </summary>
	private List<RocketTubeBullet> recycleList;

	/// <summary>
	/// A second ShootBigBullet during the delay only swaps this reference; delayTimer keeps
	/// counting from the first shot, so OnUpdate recycles only the newer bullet.
	/// </summary>
	private RocketTubeBullet currentBigBullet;

	private bool fxPositionInit;

	private float damageObstacleExtraScore;
	private float killEnemyExtraScore;
	/// <summary>
	/// Explosion effect handed to each bullet as it is fired; SwitchParticleSystem chooses between
	/// overrideSkillFx and boomfx, and the field stays null until that runs.
	/// </summary>
	private GameObject currentBoomFx;
	public override string SkillName
	{
		get
		{
			return skillName;
		}
	}

	void Awake()
	{
		OnAwake();
		recycleList = new List<RocketTubeBullet>();
	}

	void Start()
	{
		lastTime = Time.time;
		// Hits from the attack box are credited to the player object and routed to DamageTarget
		// for scoring.
		attackBox.damage.sender = PlayerController.Instance.gameObject;
		attackBox.DamageEvent += DamageTarget;
	}

	protected override void OnTakeCharacterSkill()
	{
		attackBox.SetEnable(true);
	}

	protected override void OnCharacterSkillEnd()
	{
		attackBox.SetEnable(false);
		float duration = 0;
		// CheckHasAbility fills duration by ref; when the ability is owned, a shield effect is
		// added at skill end and stretched to that duration if it supports IParaModifiable.
		if (GameData.Instance.DataSource.CheckHasAbility(ModifyDataType.SkillShieldDuration, ref duration))
		{
			var effect = ItemEffectManager.Instance.AddEffect(EffectType.ShieldEffect.ToString(), EffectDisplayType.Collected, false);
			IParaModifiable modifiable = effect as IParaModifiable;
			if (modifiable != null)
			{
				modifiable.ModifyDuration(duration);
			}
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (bulletShooted)
		{
			delayTimer += Time.deltaTime;
			if (delayTimer > delayDropTime)
			{
				// With delayDropTime 0.5, the first frame whose accumulated delta exceeds 0.5
				// hides the big bullet and fires the drops; it then resets the timer and flag, so
				// this block runs once per big shot.
				RecycleBullet(currentBigBullet);
				var lane = PlayerController.Instance.locomotion.CurrentLane;
				var currentSpline = PlayerController.Instance.locomotion.CurrentSpline;
				GetCenterLane(currentSpline, lane);
				// Only the bullet on the current spline enables its damage box; the side-lane
				// bullets still use physics detection and carry the damage args.
				ShootSmallBullet(lane.leftSpline, false);
				ShootSmallBullet(lane.rightSpline, false);
				ShootSmallBullet(currentSpline, true);
				delayTimer = 0;
				bulletShooted = false;
			}
		}
		if (enableDebug)
		{
			// Debug mode fires a big bullet about once per second, measured from the lastTime set
			// in Start.
			if (Time.time - lastTime > 1)
			{
				lastTime = Time.time;
				ShootBigBullet();
			}
		}

	}

	private void RecycleBullet(RocketTubeBullet bullet)
	{
		// The bullet is deactivated before pooling so it leaves the scene until GetBulletInstance
		// reactivates it.
		bullet.gameObject.SetActive(false);
		recycleList.Add(bullet);
	}

	private void ShootSmallBullet(FluffyUnderware.Curvy.CurvySpline spline, bool enableDamageBox = false)
	{
		if (spline == null)
		{
			return;
		}
		var instance = GetBulletInstance();

		Vector3 direction = Vector3.down;
		Vector3 landPosition = Vector3.zero;
		Vector3 position = CalculateSmallBulletShootPosition(ref landPosition, ref direction, spline);
		instance.transform.position = position;
		instance.transform.forward = direction;
		// Zero starting speed with useGravitySpeed set lets the small bullet fall from rest toward
		// landPosition.
		instance.currentSpeed = 0.0f;
		instance.landPosition = landPosition;
		instance.transform.localScale = smallBulletScale;
		instance.useGravitySpeed = true;
		instance.boomFx = currentBoomFx;
		instance.usePhysicsDetect = true;
		instance.args = attackBox.damage;
		instance.enableDamgeBox = enableDamageBox;
	}

	Vector3 CalculateSmallBulletShootPosition(ref Vector3 landPosition, ref Vector3 direction, FluffyUnderware.Curvy.CurvySpline spline)
	{
		landPosition = CalculateSmallBulletLandPosition(spline);
		var randomPosition = UnityEngine.Random.insideUnitSphere * smallBulletRandomRadius;
		// With the land point at the origin, height 10 and a random offset of (1, -1.5, 0.5), the
		// shoot point is (1, 8.5, -1.5) before clamping; the random y feeds both the height and z.
		var shootPosition = landPosition + new Vector3(randomPosition.x, smallBulletInitHeight + randomPosition.y, randomPosition.y);
		// The clamp uses the absolute height smallBulletInitHeight, so the example above rises to
		// (1, 10, -1.5), and the direction is then the normalized vector down to the land point.
		shootPosition.y = Mathf.Clamp(shootPosition.y, smallBulletInitHeight, float.MaxValue);
		direction = (landPosition - shootPosition).normalized;
		return shootPosition;

	}

	Vector3 CalculateSmallBulletLandPosition(FluffyUnderware.Curvy.CurvySpline currentSpline)
	{
		var targetSpline = currentSpline;
		float tf = PlayerController.Instance.locomotion.CurrentTF;
		// The player's current TF is converted to a distance on the given spline, then pushed
		// preComputeDistance ahead.
		float currentDistance = targetSpline.TFToDistance(tf);
		float targetDistance = currentDistance + preComputeDistance;
		// Example: with length 100, current distance 90 and preComputeDistance 20, the target is
		// 110, which becomes distance 10 on the next spline; if there is no next spline, distance
		// 10 is used on the current one.
		if (targetDistance > currentSpline.Length)
		{
			targetSpline = CurvySplineHelper.GetNextSpline(currentSpline);
			targetDistance -= currentSpline.Length;
		}

		if (targetSpline == null)
		{
			targetSpline = currentSpline;
		}

		var targetPosition = targetSpline.InterpolateByDistance(targetDistance);
		// InterpolateByDistance gives a spline-local point, which is converted to world space
		// here.
		return targetSpline.transform.TransformPoint(targetPosition);
	}

	private void GetCenterLane(FluffyUnderware.Curvy.CurvySpline centerSpline, Lane lane)
	{
		if (lane.leftSpline == null)
		{
			centerSpline = lane.rightSpline;
		}
		else if (lane.rightSpline == null)
		{
			centerSpline = lane.leftSpline;
		}

		lane = centerSpline.GetComponent<Lane>();
	}

	private RocketTubeBullet GetBulletInstance()
	{
		RocketTubeBullet bullet = null;
		if (recycleList.Count > 0)
		{
			bullet = recycleList[0];
			bullet.gameObject.SetActive(true);
			bullet.ResetLifeTimer();
			// Remove drops the first equal element, which is the index 0 bullet taken above.
			recycleList.Remove(bullet);
		}
		else
		{
			var boom = GameObject.Instantiate(bulletPrefab);
			bullet = boom.GetComponent<RocketTubeBullet>();
			// Handlers are attached once, when a bullet is created, so pooled bullets keep them
			// and BulletBoom returns them to recycleList.
			bullet.BulletBoom += RecycleBullet;
			bullet.DamagedEnemy += DamageObstacle;

		}
		return bullet;
	}


	void SwitchParticleSystem()
	{
		bool useOverrideFx = false;
		// killEnemyExtraScore is filled by ref from this ability check, and the override effect is
		// used only when that ability is owned.
		if (GameData.Instance != null)
			useOverrideFx = GameData.Instance.DataSource.CheckHasAbility(ModifyDataType.SkillKillExtraScore, ref killEnemyExtraScore);

		currentBoomFx = useOverrideFx ? overrideSkillFx : boomfx;
		damageObstacleExtraScore = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SkillDamageObstacleScore);
	}

	void DamageTarget(GameObject other)
	{
		if (GameData.Instance == null)
			return;
		IEnemy target = other.GetComponent<IEnemy>();
		// Targets with an IEnemy component earn killEnemyExtraScore, and anything else earns
		// damageObstacleExtraScore. The popup gets the value truncated to int while the score gets
		// the float, so 2.7 shows 2 and adds 2.7.
		float score = target != null ? killEnemyExtraScore : damageObstacleExtraScore;
		if (ScoreAddController.Instance != null)
		{
			ScoreAddController.Instance.AddScoreItem((int)score);
		}
		if (target == null)
		{
			GameData.Instance.Score += damageObstacleExtraScore;
		}
		else
		{
			GameData.Instance.Score += killEnemyExtraScore;
		}
	}

	public void DamageObstacle(IDamageable instance)
	{
		if (GameData.Instance == null)
			return;
		// Same scoring as DamageTarget, but the bullet passes the damaged IDamageable directly.
		float score = instance is IEnemy ? killEnemyExtraScore : damageObstacleExtraScore;
		if (ScoreAddController.Instance != null)
		{
			ScoreAddController.Instance.AddScoreItem((int)score);
		}
		if (instance is IEnemy)
		{
			GameData.Instance.Score += killEnemyExtraScore;
		}
		else
		{
			GameData.Instance.Score += damageObstacleExtraScore;
		}
	}
	[ContextMenu("ShootBigBullet")]
	public void ShootBigBullet()
	{
		var instance = GetBulletInstance();
		var trans = transform;
		// The big bullet starts at this object and flies along bigBulletDirection at
		// bigBulletSpeed with physics detection off.
		instance.transform.position = trans.position;
		instance.transform.forward = bigBulletDirection.forward;
		instance.currentSpeed = bigBulletSpeed;
		instance.transform.localScale = bigBulletScale;
		instance.useGravitySpeed = true;
		instance.boomFx = currentBoomFx;
		instance.usePhysicsDetect = false;
		bulletShooted = true;
		currentBigBullet = instance;
	}

	public void OnNotifyAnimationEvent(string message)
	{
		// Animation events drive this skill: Shoot launches the big bullet, PlayShootFx shows and
		// plays skillFx, and other messages are ignored.
		if (message == "Shoot")
		{
			ShootBigBullet();
		}
		else if (message == "PlayShootFx")
		{
			skillFx.gameObject.SetActive(true);
			skillFx.Play();
		}
	}
}
