/*
 * Drives a lane-running boss enemy through a hierarchical state machine: Awake registers the
 * top-level states, Init places the boss on a spline and resets its health, and each Update ticks
 * the machine, the invincibility timer and the spline locomotion. While moving, the boss keeps
 * about battleDitance from the player, and each time attackCoolDownTimer runs out
 * ChooseAttackPattern enters a shooting, summoning or water-cannon composite state, writing that
 * pattern's numbers into the shared config objects first. Every attack returns through
 * HandleAttackEnd, which restarts the cooldown and picks MoveState or ForwardState. Damage lowers
 * HP, whose setter publishes a fill ratio through NotifyPropertyChanged. Zero HP leads through
 * CounterHurtState or PreDeadState to DeadState and Kill, while EscapeState and RelaxState hide
 * the boss and make it ignore damage.
 */
using Gravity.DravoRo;
using System;
using System.Collections.Generic;
using System.Linq;
using Central;
using DorbeBex;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator;
using UnityEngine;

public class BossEnemy : MonoBehaviour, IEnemy, ISupportCounter, IDamageable, IBossBattleElement, IBossEnemy, ISlicableTarget {

	#region Enums

	/// <summary>
	/// Lane of a shot. The numeric order matters: GetShootPoint casts the value to index a list
	/// built as left spline, current spline, right spline.
	/// </summary>
	public enum BulletPosition {

		Left,
		Center,
		Right
	}
	#endregion

	#region inner Class

	/// <summary>
	/// Spawn data for one bullet: a point snapped onto a spline, plus the rotation and spline to
	/// start it with.
	/// </summary>
	public class BulletItem {

		private BulletItem() {

		}

		public BulletItem(CurvySpline pSpline, Vector3 pPosition, Quaternion pRotation, bool centerItem = true) {

			isCenterItem = centerItem;
			rotation = pRotation;

			// GetNearestPointTF works in the spline's local space, so the point goes into local
			// space and the result comes back out to world space.
			var localPosition = pSpline.transform.InverseTransformPoint(pPosition);
			var f = pSpline.GetNearestPointTF(localPosition, out position);
			position = pSpline.transform.TransformPoint(position);
			spline = pSpline;
			// Only the horizontal placement comes from the spline. The height of the requested
			// point is kept, so the bullet appears at the shooter's height above the lane.
			position.y = pPosition.y;
		}

		public CurvySpline spline;

		public Vector3 position;

		public Quaternion rotation;

		public bool isCenterItem;
	}

	#endregion

	#region inner class

	/// <summary>
	/// Spawn point for one summoned element, placed a given distance along a spline and facing
	/// along it.
	/// </summary>
	public class SummonPoint {

		private SummonPoint() {


		}

		public SummonPoint(CurvySpline _spline, Vector3 _position, float distance) {

			// The helper also reports through out which spline the point ended on. That spline,
			// not the one passed in, is used for the facing.
			position = CurvySplineHelper.GetTargetPositionByDistance(_spline, _position, distance, out spline);
			var localScale = spline.transform.InverseTransformPoint(position);
			var t = spline.GetNearestPointTF(localScale);
			var tangent = spline.GetTangentFast(t);
			tangent = spline.transform.TransformDirection(tangent);
			tangent.Normalize();
			// The tangent at the nearest point is moved to world space and normalized, so the
			// element looks along the spline with world up kept upright.
			rotation = Quaternion.LookRotation(tangent, Vector3.up);
		}

		public CurvySpline spline;

		public Vector3 position;

		public Quaternion rotation;

		public bool isPowerUp;

		public GameObject prefab;
	}

	#endregion

	#region inner class

	/// <summary>
	/// Settings for the shooting attack. ChooseAttackPattern and Attack overwrite the wave range,
	/// wait time and bullet prefab from the chosen pattern before each attack.
	/// </summary>
	[Serializable]
	public class JumpAttackConfig {

		public AnimationCurve jumpCurve;

		public float heightScale;

		public float attackInterval = .25f;

		public float jumpAttackWaitTime;

		public int attackWaveMin;

		public int attackWaveMax;

		public GameObject bulletPrefab;

		public float horizontalShootProbability = .5f;

		public float delayAttackTime = .25f;

		public GameObject jumpAttackFx;

		public Transform horizontalShootPoint;

		public Transform verticalShootPoint;


		/// <summary>
		/// Shots fired in the current attack. ShootAttackState zeroes it on entry and
		/// DoShootAttackState counts it up.
		/// </summary>
		internal int currentWaveCount;

		/// <summary>
		/// Number of shots this attack will fire, drawn on entry from attackWaveMin up to, but not
		/// including, attackWaveMax.
		/// </summary>
		internal int runningTimeWaveMax;
	}

	/// <summary>
	/// Settings for the summoning attack. The wave range, wait time and element prefabs are
	/// overwritten from the chosen pattern each time it is picked.
	/// </summary>
	[Serializable]
	public class SummonAttackConfig {

		public GameObject[] elementPrefabs;

		/// <summary>
		/// Upper bound, exclusive, for the row draw in GetSummonPoint. The loop then makes one more
		/// row than drawn, so 3 gives two or three rows.
		/// </summary>
		public int maxSummonCount = 3;

        /// <summary>
        /// Extra distance added per row in GetSummonPoint, so each later row lies farther ahead.
        /// </summary>
        public float step = 4f;

		public float summonAttackWaitTime;

		public float doSummonDuration;

		public int attackWaveMin;

		public int attackWaveMax;

		/// <summary>
		/// Bomb prefabs probability
		/// </summary>
		public float bombPropbability;

		/// <summary>
		/// Random base distance ahead of the boss for a summon point, x as minimum and y as
		/// maximum.
		/// </summary>
		public Vector2 summonDistanceRange;

		public GameObject summonPointFx;

		public ParticleSystem attackFx;

		internal int currentWaveCount;

		internal int runningTimeWaveMax;

		internal int currentAccelerationCount;
	}

	/// <summary>
	/// Settings for the water-cannon sweep. Only the wave range is refreshed per attack; the
	/// durations are read once, when the states are built in Awake.
	/// </summary>
	[Serializable]
	public class CannonAttackConfig {

		public float attackDuration;

		public float prepareDuration;

		public float endDuration;

		public ParticleSystem attackFx;

		public ParticleSystem prepareFx;

		public Animator attackFxAnimator;

		public AttackBox attackBox;

		/// <summary>
		/// The attack box turns between leftRotation and rightRotation on each sweep.
		/// </summary>
		[Rotation]
		public Quaternion leftRotation;

		[Rotation]
		public Quaternion rightRotation;

		public int attackWaveMin;

		public int attackWaveMax;

		/// <summary>
		/// Sweeps still to run. CannonAttackingState sets it on entry and counts it down after each
		/// sweep.
		/// </summary>
		internal int attckCount;
	}

	[Serializable]
	public class SpearAttackConfig {

		public float prepareDuration;

		public float attackDuration;

		public GameObject spearBullet;

		public GameObject attackHint;

		public int attackWaveMin;

		public int attackWaveMax;

		internal int attckCount;
	}

	#endregion

	#region inner class

	/// <summary>
	/// Resting state. Locomotion is switched off on entry and restored on exit, because
	/// EnemyHelper.EnemyUpdateTransform receives disableLocomotion every frame.
	/// </summary>
	class IdleState : State<BossEnemy> {

		public IdleState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			owner.disableLocomotion = true;
		}

		public override void OnExit() {

			owner.disableLocomotion = false;
		}
	}

	/// <summary>
	/// Drop-in entry: the model appears raised by moveInHeight and falls under downGravity until it
	/// reaches world height zero.
	/// </summary>
	class MoveInState : State<BossEnemy> {

		public MoveInState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		float velocity;

		public override void OnEnter() {

			owner.modelRoot.SetActive(true);
			owner.disableLocomotion = true;
			velocity = owner.initVelocity;

			// Starting height for the fall. Update brings it back down to y = 0.
			owner.transform.position += new Vector3(0f, owner.moveInHeight, 0f);

			owner.animator.Play("Attack", 1);
		}

		public override void Update() {

			// Explicit Euler step: the position moves by the velocity from before this frame's
			// gravity is added. With initVelocity 0, downGravity -20 and 0.02 s frames, the first
			// frame moves 0 and the velocity becomes -0.4.
			var v = new Vector3(0f, velocity, 0f);

			v *= Time.deltaTime;

			velocity = velocity + owner.downGravity * Time.deltaTime;

			owner.transform.position += v;

			// Ground is taken as world y = 0. The fall is clamped there instead of passing
			// through.
			if (owner.transform.position.y < 0f) {
				owner.transform.position = new Vector3(owner.transform.position.x, 0f, owner.transform.position.z);
			}
		}

		public override void OnExit() {

			owner.disableLocomotion = false;
		}
	}

	/// <summary>
	/// Normal chase. The boss runs with the player and attacks whenever the cooldown allows and the
	/// player is within battleDitance.
	/// </summary>
	class MoveState : State<BossEnemy> {

		public MoveState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			owner.disableLocomotion = false;
			owner.MoveSpeed = PlayerController.Instance.MoveSpeedBake;
			owner.animator.SetInteger("Speed", 1);
		}

		public override void Update() {

			var playerSpeed = PlayerController.Instance.MoveSpeed;
			// Match the player's speed but stay within 0 and the player's baked speed. With a
			// baked speed of 25, a player at 30 gives 25, and a negative speed gives 0.
			var speed = Mathf.Clamp(playerSpeed, 0f, PlayerController.Instance.MoveSpeedBake);
			owner.locomotion.Speed = speed;
			owner.attackCoolDownTimer.Update();
			// The cooldown keeps counting here, so the boss attacks again as soon as it ends;
			// ChooseAttackPattern switches the state itself.
			if (owner.attackCoolDownTimer.IsEnd) {

				var distance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
				// If the gap has grown past battleDitance, the boss first waits in ForwardState
				// for the player to close in, and attacks only after that.
				if (distance > owner.battleDitance) {
					hsm.ChangeState("ForwardState");
				}
				else {
					owner.ChooseAttackPattern();
				}
			}
		}
	}

	class TauntState : State<BossEnemy> {

		public TauntState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			owner.animator.SetTrigger("StartTaunt");
			owner.locomotion.Speed = 0f;
		}
	}

	/// <summary>
	/// Pulls the boss away from the player: its speed is the player's speed plus backForwardSpeed,
	/// until the gap exceeds battleDitance.
	/// </summary>
	class BackState : State<BossEnemy> {

		public BackState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			owner.animator.SetInteger("Speed", 1);

			owner.locomotion.Speed = owner.backForwardSpeed;
		}

		public override void Update() {

			// Re-read every frame so the boss keeps a fixed margin over the player's current
			// speed.
			owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;
			var distance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
			if (distance > owner.battleDitance) {
				hsm.ChangeState("MoveState");
			}
		}
	}

	/// <summary>
	/// Waits for the player to catch up. The boss stands still, showing the Speed -1 animation,
	/// until the gap drops under battleDitance.
	/// </summary>
	class ForwardState : State<BossEnemy> {

		public ForwardState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			owner.animator.SetInteger("Speed", -1);
			// With the boss stopped, only the player's own movement closes the gap.
			owner.locomotion.Speed = 0f;
		}

		public override void OnExit() {

			owner.animator.SetInteger("Speed", 1);
		}

		public override void Update() {

			var distance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
			// The exit restores the Speed parameter to 1 before MoveState takes over.
			if (distance < owner.battleDitance) {
				hsm.ChangeState("MoveState");
			}
		}
	}

	/// <summary>
	/// Reaction to a killing QTE or acceleration hit. The boss is pushed ahead of the player, then
	/// dies, escapes or resumes once the gap exceeds battleDitance.
	/// </summary>
	class CounterHurtState : State<BossEnemy> {

		public CounterHurtState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			owner.animator.SetTrigger("Hurt");
			// backForwardSpeed on top of the player's speed makes the boss outrun the player, so
			// the gap opens.
			owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;
			ParticleSystemPlayHelper.PlayFx(owner.hurtFx, true);
			if (CameraEffectManager.GetInstance() != null) {
				CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
			}
			// isDead is already set by Damage before this state is entered. On a killing hit the
			// dead effect starts here and the battle ticks stop.
			if (owner.isDead) {
				ParticleSystemPlayHelper.PlayFx(owner.deadFx, true);
				BossBattleController.Instance.DisableTicks();
			}
		}

		public override void OnExit() {

			ParticleSystemPlayHelper.PlayFx(owner.deadFx, false);
		}

		public override void Update() {

			owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;
			var distance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
			// The gap check runs first, so the boss only leaves this state once it is far enough
			// ahead.
			if (distance > owner.battleDitance) {
				if (owner.IsDead) {
					hsm.ChangeState("DeadState");
				}
				else if (owner.escapeCount != 0 && owner.hurtCount % owner.escapeCount == 0) {
					hsm.ChangeState("EscapeState");
				}
				else {
					hsm.ChangeState("MoveState");
				}
			}
		}
	}

	/// <summary>
	/// Ordinary hurt reaction. The boss slows to slowMoveSpeed until the Hurt-tagged animation
	/// ends, then escapes, backs away or waits for the player.
	/// </summary>
	class HurtState : State<BossEnemy> {

		public HurtState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			owner.locomotion.Speed = owner.slowMoveSpeed;
			owner.animator.SetTrigger("Hurt");
			ParticleSystemPlayHelper.PlayFx(owner.hurtFx, true);
			if (CameraEffectManager.GetInstance() != null) {
				CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
			}
		}

		public override void Update() {

			owner.attackCoolDownTimer.Update();
			// IsExit uses the Hurt tag hash that Start binds to animator layer 1.
			if (owner.animatorStateController.IsExit(HurtTagHash)) {

				var distance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
				// The escape check comes before the distance check, so a qualifying hurt count
				// always escapes, whatever the gap.
				if (owner.escapeCount != 0 && owner.hurtCount % owner.escapeCount == 0) {
					hsm.ChangeState("EscapeState");
				}
				else if (distance < owner.battleDitance) {
					hsm.ChangeState("BackState");
				}
				else {
					hsm.ChangeState("ForwardState");
				}
			}
		}
	}

	/// <summary>
	/// Non-counter death: the boss stops, plays the death animation and runs the dead time scale
	/// for preDeadDuration before DeadState.
	/// </summary>
	class PreDeadState : State<BossEnemy> {

		Timer timer;

		public PreDeadState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			// The duration is copied into the Timer when Awake builds the state, so later changes
			// to preDeadDuration have no effect on it.
			timer = new Timer(owner.preDeadDuration);
		}

		public override void OnEnter() {

			owner.locomotion.Speed = 0f;
			owner.animator.SetTrigger("Die");
			owner.deadTimeScale.EnableTimeScale(true);
			timer.Reset();
		}

		public override void OnExit() {

			owner.deadTimeScale.EnableTimeScale(false);
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {
				hsm.ChangeState("DeadState");
			}
		}
	}

	/// <summary>
	/// Final state. It records the kill, hides the boss, drops loot and audio, then calls Kill
	/// after deadDuration.
	/// </summary>
	class DeadState : State<BossEnemy> {

		Timer timer;

		public DeadState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			timer = new Timer(owner.deadDuration);
		}

		public override void OnEnter() {

			owner.locomotion.Speed = 0f;
			EnemyHelper.EnemyStatistic(owner, owner.connectTaskType);
			ParticleSystemPlayHelper.PlayFx(owner.deadFx, true);
			BossBattleController.Instance.EnableBossHP = false;
			BossBattleController.Instance.DisableTicks();
			owner.bossRoot.SetActive(false);
			timer.Reset();

			if (owner.dropController != null) {

				owner.dropController.Drop();
			}

			// The boss music fades back to level music only in endless levels or the tutorial boss
			// level.
			bool bossLevel = LevelManager.Instance.levelType == LevelType.EndlessLevel || ChunkManager.Instance.tutorialBossLevel;

			if (GameAudioManager.GetInstance() != null) {
				GameAudioManager.GetInstance().PlaySingleAudio(AudioName.BossDead);
				if (bossLevel) {
					GameAudioManager.GetInstance().FadeAudio(3, AudioName.BOSS_BGM, AudioName.Level_BGM);
				}
			}
		}

		public override void Update() {

			timer.Update();

			// Kill runs once the timer ends and returns early while the boss is in RelaxState or
			// EscapeState.
			if (timer.IsEnd) {
				owner.Kill();
			}
		}
	}

	/// <summary>
	/// Shooting attack made of a wait state and a fire state. It starts in the fire state, so the
	/// first shot only waits for delayAttackTime.
	/// </summary>
	class ShootAttackState : CompositeState<BossEnemy> {

		public ShootAttackState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			var containers = new List<IState>();
			containers.Add(new ShootAttackWaitState(owner, hsm));
			containers.Add(new DoShootAttackState(owner, hsm));
			// Child states are addressed by the composite name, as in
			// "ShootAttackState::DoShootAttackState".
			Init(containers, "DoShootAttackState");
		}

		public override void OnEnter() {

			var config = owner.jumpAttackConfig;
			config.currentWaveCount = 0;

			// Unity's integer Random.Range excludes the maximum, so min 2 and max 4 give 2 or 3
			// shots.
			int count = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
			config.runningTimeWaveMax = count;

			base.OnEnter();
		}

		public override void Update() {
			var playerSpeed = PlayerController.Instance.MoveSpeed;
			var speed = Mathf.Clamp(playerSpeed, 0f, PlayerController.Instance.MoveSpeedBake);
			owner.locomotion.Speed = speed;

			base.Update();
		}

		public override void OnExit() {

			base.OnExit();
		}
	}

	/// <summary>
	/// Pause between shots of a shooting attack.
	/// </summary>
	class ShootAttackWaitState : State<BossEnemy> {

		Timer timer;

		public ShootAttackWaitState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			timer = new Timer(owner.jumpAttackConfig.jumpAttackWaitTime);
		}

		public override void OnEnter() {

			// The Timer is rebuilt on each entry, so a jumpAttackWaitTime written by
			// ChooseAttackPattern or Attack takes effect. A Timer built only in the constructor
			// would keep the Awake value.
			timer = new Timer(owner.jumpAttackConfig.jumpAttackWaitTime);
			timer.Reset();
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {
				hsm.ChangeState("ShootAttackState::DoShootAttackState");
			}
		}
	}

	/// <summary>
	/// Fires one bullet per entry, after delayAttackTime, in a lane drawn from a shuffle bag, then
	/// goes back to waiting or ends the attack.
	/// </summary>
	class DoShootAttackState : State<BossEnemy> {

		Timer timer;

		int bulletShooted;

		bool markExitAttack;

		List<BulletEx> bullets;

		Timer delayTimer;

		BulletPosition bulletPosition;

		List<BulletPosition> positionContainer;

		List<BulletPosition> runningTimeContainer;

		public DoShootAttackState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			timer = new Timer(owner.jumpAttackConfig.attackInterval);
			bullets = new List<BulletEx>();
			delayTimer = new Timer(owner.jumpAttackConfig.delayAttackTime);
			positionContainer = new List<BulletPosition> { BulletPosition.Left, BulletPosition.Center, BulletPosition.Right };
			runningTimeContainer = new List<BulletPosition>();
		}

		public override void OnEnter() {

			delayTimer.Reset();

			bulletShooted = 0;
			bullets.Clear();

			// Shuffle bag of lanes, kept across entries and across attacks: each of Left, Center
			// and Right is drawn once before any repeats.
			if (runningTimeContainer.Count == 0) {
				runningTimeContainer.AddRange(positionContainer);
			}

			// Draw a random remaining lane and remove it from the bag, so three shots in a row hit
			// three different lanes.
			bulletPosition = runningTimeContainer[UnityEngine.Random.Range(0, runningTimeContainer.Count)];
			runningTimeContainer.Remove(bulletPosition);

			if (bulletPosition == BulletPosition.Right) {
				owner.animator.Play("Attack_R", 1, 0f);
			}
			else if (bulletPosition == BulletPosition.Left) {
				owner.animator.Play("Attack_L", 1, 0f);
			}
			else {
				// Center shots have no animation of their own, so one of the two side animations
				// is chosen at even odds.
				if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
					owner.animator.Play("Attack_R", 1, 0f);
				}
				else {
					owner.animator.Play("Attack_L", 1, 0f);
				}
			}
		}

		public override void Update() {

			delayTimer.Update();
			// Nothing fires until delayTimer ends. From then on the state changes in the same
			// frame, so only one bullet is created per entry.
			if (delayTimer.IsEnd) {

				var config = owner.jumpAttackConfig;
				config.currentWaveCount++;

				Shoot();

				// OnEnter sets bulletShooted to 0, so this is the bullet Shoot just added. It is
				// made to stop following the boss right away.
				bullets[bulletShooted].FollowOwner = false;

				bulletShooted++;
				// Example with runningTimeWaveMax 3: counts 1 and 2 return to the wait state, and
				// count 3 ends the attack.
				if (config.currentWaveCount >= config.runningTimeWaveMax) {
					markExitAttack = true;
				}
				else {
					markExitAttack = false;
				}

				SwitchState();
			}
		}

		void SwitchState() {

			if (markExitAttack) {
				owner.HandleAttackEnd();
			}
			else {
				hsm.ChangeState("ShootAttackState::ShootAttackWaitState");
			}
		}

		void Shoot() {

			var bulletItem = owner.GetShootPoint(bulletPosition);
			Shoot(bulletItem, true, bulletPosition);
			if (GameAudioManager.GetInstance() != null) {
				GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.BossSkillShake, this);
			}
		}

		void Shoot(BulletItem bulletItem, bool followOwner, BulletPosition bulletPosition) {

			var config = owner.jumpAttackConfig;
			var bulletObj = UnityEngine.Object.Instantiate(config.bulletPrefab);
			var bullet = bulletObj.GetComponent<BulletEx>();
			bullet.ownerLocomotion = owner.locomotion;
			bullet.FollowOwner = followOwner;
			bullet.isBigBullet = false;
			// Only Left gets the negative x offset; Center and Right both get +1.5.
			bullet.bigBulletOffset = bulletPosition == BulletPosition.Left ? new Vector3(-1.5f, 0, 0) : new Vector3(1.5f, 0f, 0f);
			// The bullet starts on the snapped spline point with identity rotation; the rotation
			// stored in bulletItem is not passed on.
			bullet.Init(bulletItem.spline, bulletItem.position, Quaternion.identity, null, null);
			bullet.damage.damagePoint = owner.damage.damagePoint;
			bullets.Add(bullet);
		}
	}

	/// <summary>
	/// Summoning attack made of a wait state and a summon state. It starts with a summon and keeps
	/// attackFx playing until it exits.
	/// </summary>
	class SummonState : CompositeState<BossEnemy> {

		public SummonState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			var containers = new List<IState>();
			containers.Add(new SummonWaitState(owner, hsm));
			containers.Add(new DoSummonState(owner, hsm));
			Init(containers, "DoSummonState");
		}

		public override void OnEnter() {

			var config = owner.summonAttackConfig;
			config.currentWaveCount = 0;
			config.currentAccelerationCount = 0;

			// Integer Random.Range excludes attackWaveMax, so the number of summon waves lies in
			// the range from min up to max minus one.
			int count = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
			config.runningTimeWaveMax = count;
			ParticleSystemPlayHelper.PlayFx(config.attackFx, true);
			base.OnEnter();
		}

		public override void Update() {

			var playerSpeed = PlayerController.Instance.MoveSpeed;
			var speed = Mathf.Clamp(playerSpeed, 0f, PlayerController.Instance.MoveSpeedBake);
			owner.locomotion.Speed = speed;

			base.Update();
		}

		public override void OnExit() {

			var config = owner.summonAttackConfig;
			ParticleSystemPlayHelper.PlayFx(config.attackFx, false);
			base.OnExit();
		}
	}

	class SummonWaitState : State<BossEnemy> {

		Timer timer;

		public SummonWaitState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			timer = new Timer(owner.summonAttackConfig.summonAttackWaitTime);
		}

		public override void OnEnter() {

			// Rebuilt on entry so the per-pattern summonAttackWaitTime set by ChooseAttackPattern
			// is used.
			timer = new Timer(owner.summonAttackConfig.summonAttackWaitTime);
			timer.Reset();
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {
				hsm.ChangeState("SummonState::DoSummonState");
			}
		}
	}

	/// <summary>
	/// One summon wave: markers appear at freshly chosen points, and after doSummonDuration a
	/// random element spawns at each one.
	/// </summary>
	class DoSummonState : State<BossEnemy> {

		Timer timer;

		Queue<SummonPoint> summonPoints;

		public DoSummonState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			// doSummonDuration is copied once, when Awake builds the state.
			timer = new Timer(owner.summonAttackConfig.doSummonDuration);
		}

		public override void OnEnter() {

			timer.Reset();
			var config = owner.summonAttackConfig;
			summonPoints = owner.GetSummonPoint();
			PlayFx();

			owner.animator.Play("Attack", 1);
		}

		void PlayFx() {

			var config = owner.summonAttackConfig;
			foreach (var item in summonPoints) {

				// Each marker is lifted 0.1 units above its summon point.
				var fxObj = ParticlePool.Instance.CreateFxWithoutDynamicGroup(config.summonPointFx, item.position + new Vector3(0, .1f, 0f), Quaternion.identity);
				ParticleSystemPlayHelper.PlayFx(fxObj, true);
			}

			if (GameAudioManager.GetInstance() != null) {
				GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.BossSkillSummon,this);
			}
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {

				var config = owner.summonAttackConfig;
				config.currentWaveCount++;

				// The same point list is used for the markers and the spawns, so every element
				// appears where its marker was shown.
				foreach (var item in summonPoints) {
					// elementPrefabs needs at least one entry; with an empty array the index 0
					// would be out of range.
					var index = UnityEngine.Random.Range(0, config.elementPrefabs.Length);
					owner.SummonGameElement(item, config.elementPrefabs[index]);
				}

				// The last wave ends the attack through HandleAttackEnd; earlier waves wait and
				// then summon again.
				if (config.currentWaveCount >= config.runningTimeWaveMax) {
					owner.HandleAttackEnd();
				}
				else {
					hsm.ChangeState("SummonState::SummonWaitState");
				}
			}
		}

		public override void OnExit() {

			summonPoints = null;
		}
	}

	/// <summary>
	/// Water-cannon attack: prepare, then a number of sweeps of the attack box, then a wind-down
	/// before the attack ends.
	/// </summary>
	class WaterCannonState : CompositeState<BossEnemy> {

		public WaterCannonState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			var states = new List<IState>();
			states.Add(new PrepareCannonAttackState(owner, hsm));
			states.Add(new CannonAttackExitState(owner, hsm));
			states.Add(new CannonAttackingState(owner, hsm));
			Init(states, "PrepareCannonAttackState");
		}

		public override void OnEnter() {

			base.OnEnter();
		}

		public override void OnExit() {

			base.OnExit();
		}

		public override void Update() {

			var playerSpeed = PlayerController.Instance.MoveSpeed;
			var speed = Mathf.Clamp(playerSpeed, 0f, PlayerController.Instance.MoveSpeedBake);
			owner.locomotion.Speed = speed;

			base.Update();
		}
	}

	/// <summary>
	/// Plays the wind-up trigger and effect for prepareDuration before the sweeps start.
	/// </summary>
	class PrepareCannonAttackState : State<BossEnemy> {

		Timer timer;

		public PrepareCannonAttackState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			timer = new Timer(owner.cannonAttackConfig.prepareDuration);
		}

		public override void OnEnter() {

			timer.Reset();
			owner.animator.SetTrigger("StartAttack");
			ParticleSystemPlayHelper.PlayFx(owner.cannonAttackConfig.prepareFx, true);
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {
				hsm.ChangeState("WaterCannonState::CannonAttackingState");
			}
		}
	}

	/// <summary>
	/// Turns the attack box from one side rotation to the other once per sweep, reversing direction
	/// between sweeps.
	/// </summary>
	class CannonAttackingState : State<BossEnemy> {

		Timer timer;

		Quaternion startRotation;

		Quaternion endRotation;

		public CannonAttackingState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			// attackDuration is the length of one sweep, copied when Awake builds the state.
			timer = new Timer(owner.cannonAttackConfig.attackDuration);
		}

		public override void OnEnter() {

			timer.Reset();

			var config = owner.cannonAttackConfig;
			// The exclusive maximum gives between min and max minus one. A result of 0 still gives
			// one sweep, because the countdown is only checked after a sweep ends.
			config.attckCount = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);

			config.attackBox.SetEnable(true);
			ParticleSystemPlayHelper.PlayFx(config.attackFx, true);

			// A player lane without a left neighbour starts the sweep from leftRotation and turns
			// toward rightRotation; otherwise the sweep starts from the right.
			if (PlayerController.Instance.locomotion.CurrentLane.leftSpline == null) {
				startRotation = config.leftRotation;
				endRotation = config.rightRotation;
			}
			else {
				startRotation = config.rightRotation;
				endRotation = config.leftRotation;
			}
			config.attackBox.transform.localRotation = startRotation;

			// The first sweep starts now and counts as one. A draw of 3 gives three sweeps: 3 to 2
			// here, then 2 to 1 and 1 to 0 at the next two ends.
			config.attckCount--;

			if (GameAudioManager.GetInstance() != null) {
				GameAudioManager.GetInstance().PlaySingleAudio(AudioName.BossWater);
			}
		}

		public override void Update() {

			timer.Update();
			var config = owner.cannonAttackConfig;
			if (timer.IsEnd) {

				// Swapping the ends and resetting the timer sends the next sweep back the other
				// way.
				if (config.attckCount > 0) {
					var temp = startRotation;
					startRotation = endRotation;
					endRotation = temp;

					config.attckCount--;
					timer.Reset();
				}
				else {

					hsm.ChangeState("WaterCannonState::CannonAttackExitState");
				}
			}

			// The timer's normalized time drives the turn, so each sweep covers the whole arc in
			// attackDuration.
			var p = timer.NormalizedTime;
			config.attackBox.transform.localRotation = Quaternion.Lerp(startRotation, endRotation, p);
		}

		public override void OnExit() {

			owner.cannonAttackConfig.attackBox.SetEnable(false);
			ParticleSystemPlayHelper.PlayFx(owner.cannonAttackConfig.attackFx, false);
			ParticleSystemPlayHelper.PlayFx(owner.cannonAttackConfig.prepareFx, false);

			if (GameAudioManager.GetInstance() != null) {
				GameAudioManager.GetInstance().StopSingleAudio(AudioName.BossWater);
			}
		}
	}

	/// <summary>
	/// Plays the end trigger and waits endDuration before the attack ends.
	/// </summary>
	class CannonAttackExitState : State<BossEnemy> {

		Timer timer;

		public CannonAttackExitState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			timer = new Timer(owner.cannonAttackConfig.endDuration);
		}

		public override void OnEnter() {

			timer.Reset();
			owner.animator.SetTrigger("EndAttack");
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {
				owner.HandleAttackEnd();
			}
		}
	}

	class SpearAttackState : CompositeState<BossEnemy> {

		public SpearAttackState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			var states = new List<IState>();
			states.Add(new PrepareSpearAttackState(owner, hsm));
			states.Add(new SpearAttackingState(owner, hsm));
			states.Add(new SpearAttackExitState(owner, hsm));
			Init(states, "PrepareSpearAttackState");
		}
	}

	class PrepareSpearAttackState : State<BossEnemy> {

		public PrepareSpearAttackState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }
	}

	class SpearAttackingState : State<BossEnemy> {

		public SpearAttackingState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }
	}

	class SpearAttackExitState : State<BossEnemy> {

		public SpearAttackExitState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }
	}

	/// <summary>
	/// Runs the boss off at escapeSpeed for escapeTime, then hides it in RelaxState. Damage, Kill
	/// and IsValidTarget treat this state and RelaxState as out of play.
	/// </summary>
	class EscapeState : State<BossEnemy> {

		Timer timer;

		public EscapeState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) {

			timer = new Timer(owner.escapeTime);
		}

		public override void OnEnter() {

			// Rebuilt on entry so an escapeTime loaded by SetupBossEnemy after Awake is used.
			timer = new Timer(owner.escapeTime);
			timer.Reset();
			owner.locomotion.Speed = owner.escapeSpeed;
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {
				hsm.ChangeState("RelaxState");
			}
		}
	}

	/// <summary>
	/// Keeps the boss hidden and stopped for a random time, then puts it back ahead of the player
	/// and resumes the chase.
	/// </summary>
	class RelaxState : State<BossEnemy> {

		Timer timer;

		public RelaxState(BossEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm) { }

		public override void OnEnter() {

			// Float Random.Range, so a relaxTime of (10, 20) gives any duration from 10 to 20
			// seconds.
			var time = UnityEngine.Random.Range(owner.relaxTime.x, owner.relaxTime.y);
			timer = new Timer(time);

			BossBattleController.Instance.BossVisible = false;
			BossBattleController.Instance.EnableBossHP = false;

			timer.Reset();
			owner.locomotion.Speed = 0f;

			// Switches off the character controller and bossRoot while hidden. OnExit turns both
			// back on.
			owner.SetBossVisible(false);
		}

		public override void Update() {

			timer.Update();
			if (timer.IsEnd) {
				var nextSpline = PlayerController.Instance.GetCenterSpline();
				var position = PlayerController.Instance.transform.position;
				CurvySpline targetSpline = null;
				// The new place is visibleDistance along the player's center spline from the
				// player. The helper reports the spline it landed on, and locomotion is
				// re-initialised there.
				position = CurvySplineHelper.GetTargetPositionByDistance(nextSpline, position, GameElementController.Instance.visibleDistance, out targetSpline);
				owner.transform.position = position;
				owner.locomotion.Init(targetSpline, position);
				hsm.ChangeState("MoveState");
			}
		}

		public override void OnExit() {

			owner.SetBossVisible(true);

			BossBattleController.Instance.EnableBossHP = true;
			BossBattleController.Instance.BossVisible = true;
		}
	}

	#endregion



	#region Public Fields

	/// <summary>
	/// Overwritten in Awake with the boss-kill and enemy-kill types, which DeadState reports.
	/// </summary>
	public KPIType[] connectTaskType;

	public LaneLocomotion locomotion;

	public SensorController moveSensor;

	public DropController dropController;

	public float escapeTime = 2f;

	public float escapeSpeed = 60f;

	/// <summary>
	/// Every escapeCount-th hurt, counted by hurtCount, sends the boss into EscapeState. 0 disables
	/// escaping. SetupBossEnemy overwrites it.
	/// </summary>
	public int escapeCount = 3;

	/// <summary>
	/// Relax duration range in seconds, x as minimum and y as maximum. SetupBossEnemy overwrites
	/// it.
	/// </summary>
	public Vector2 relaxTime = new Vector2(10, 20);

	public DamageArgs damage;

	public Transform[] cameraPoints;

	public Transform cameraFollowPoint;

	/// <summary>
	/// Exposed through ISupportCounter as CounterMaxCount.
	/// </summary>
	public int counterMaxCount = 10;

	public float counterTimeSpan = .25f;

	/// <summary>
	/// Passed to EnemyHelper.EnemyUpdateTransform every frame together with the character
	/// controller.
	/// </summary>
	public float gravitySpeed = -11;

	/// <summary>
	/// Minimum time between accepted hits. Init turns it into invincibleTimer.
	/// </summary>
	public float invincibleTime = .25f;

	public float attackCoolDownTime = 1f;

	public float slowMoveSpeed = 5f;

	public float preDeadDuration = 2f;

	public float deadDuration = 2f;

	/// <summary>
	/// Radius of the random offset applied to the hurt effect on each accepted hit.
	/// </summary>
	public float hurtFxRange = 1f;

	public TimeScaleController attackTimeScale;

	public TimeScaleController deadTimeScale;

	public float cameraHoldTime;

	public float tauntDuration;

	public GameObject bossRoot;

	public GameObject modelRoot;

	public Vector3 wreckOffset = new Vector3(0f, 4f, 0f);

	public JumpAttackConfig jumpAttackConfig;

	public SummonAttackConfig summonAttackConfig;

	public CannonAttackConfig cannonAttackConfig;

	public ParticleSystem hurtFx;

	public ParticleSystem deadFx;

	public ParticleSystem tauntFx;

	public float moveInHeight;

	public float downGravity;

	public float initVelocity;

	public float backForwardSpeed;

	public float boostSpeed;

	/// <summary>
	/// Gap threshold used by the movement and hurt states and by HandleAttackEnd to choose between
	/// chasing, backing off and waiting.
	/// </summary>
	public float battleDitance;

	/// <summary>
	/// Patterns ChooseAttackPattern can pick from, rebuilt by SetupBossEnemy. Each one must have a
	/// matching entry in attackConfigContainer.
	/// </summary>
	public List<BossAttackPattern> attackConfig;

	public bool isWaterBoss;

    public bool enableDebug = false;

	#endregion

	#region Private Fields

	readonly string JumpAttackFxMsg = "JumpAttack";

	readonly string DeadFxMsg = "Dead";

	readonly string TauntMsg = "Taunt";
	#endregion

	/// <summary>
	/// Health at Init, used as the denominator for HpFillAmount.
	/// </summary>
	internal float hpTotal;

	internal event Action<string> NotifyPropertyChanged;

	#region IEnemy

	public float MoveSpeed {
		get { return locomotion.Speed; }
		set { locomotion.Speed = value; }
	}

	public float HP {
		get { return hp; }
		set {

			if (hp == value) {
				return;
			}

			hp = value;
			// Fill ratio in 0..1. With hpTotal 200 and hp 50 it gives 0.25; an hpTotal of 0 shows
			// a full bar instead of dividing by zero.
			HpFillAmount = hpTotal == 0 ? 1 : Mathf.Clamp01(hp / hpTotal);
		}
	}

	public float Score {
		get { return score; }
		set {

			if (score == value) {
				return;
			}

			score = value;
		}
	}

	public float FeverEnergy {
		get { return feverEnergy; }
		set {

			if (feverEnergy == value) {
				return;
			}

			feverEnergy = value;
		}
	}

	public float Exp {
		get { return exp; }
		set {

			if (exp == value) {
				return;
			}

			exp = value;
		}
	}

	public bool IsDead {
		get { return isDead; }
	}

	public AttackBox CurrentAttackBox {
		get { return null; }
	}
	#endregion

	float hpFillAmount;

	/// <summary>
	/// Health-bar ratio. It raises NotifyPropertyChanged("HpFillAmount") only when the value really
	/// changes.
	/// </summary>
	public float HpFillAmount {
		get { return hpFillAmount; }
		set {

			if (hpFillAmount == value) {
				return;
			}

			hpFillAmount = value;
			if (NotifyPropertyChanged != null) {
				NotifyPropertyChanged("HpFillAmount");
			}
		}
	}

	public bool IsPreparingAttack {
		get { return false; }
	}


	AnimatorStateController animatorStateController;

	Animator animator;

	HierarchicalStateMachine hsm;

	CharacterController characterController;

	Timer invincibleTimer;

	float hp;

	float score;

	float feverEnergy;

	float exp;

	bool isDead;

	bool isCountered;

	/// <summary>
	/// Animator tag hashes that Start binds to layers. HurtState uses the Hurt tag to tell when the
	/// hurt animation has finished.
	/// </summary>
	static readonly int DeathTagHash = Animator.StringToHash("Death");

	static readonly int AttackTagHash = Animator.StringToHash("Attack");

	static readonly int HurtTagHash = Animator.StringToHash("Hurt");

	static readonly int CounterHurtTagHash = Animator.StringToHash("CounterHurt");

	BossAttackPattern currentAttackPattern;

	/// <summary>
	/// Counts hits that did not kill, for the escape check in the hurt states.
	/// </summary>
	int hurtCount;

	Vector3 jumpAttackFxPosition;

	Vector3 hurtFxPosition;

	Vector3 jumpAttackFxLocalPosition;

	/// <summary>
	/// Upper bound, exclusive, for points per summon row, so each row has one or two points.
	/// </summary>
	static readonly int MaxVerticalShootCount = 3;

	/// <summary>
	/// Gap between attacks. Ticked in MoveState and HurtState and reset by Attack and
	/// HandleAttackEnd.
	/// </summary>
	Timer attackCoolDownTimer;

	/// <summary>
	/// Scratch list of lanes still free in the current summon row.
	/// </summary>
	List<CurvySpline> runningTimeSplineContainer;

	/// <summary>
	/// Pattern settings keyed by pattern, filled by SetupBossEnemy and looked up by Attack and
	/// ChooseAttackPattern.
	/// </summary>
	Dictionary<BossAttackPattern, BossEnemyConfig.AttackConfig> attackConfigContainer;

	/// <summary>
	/// Passed to EnemyHelper.EnemyUpdateTransform every frame. IdleState and MoveInState set it
	/// while they are active.
	/// </summary>
	bool disableLocomotion;
	#region IEnemy

	public IDamageable DamageInstance {
		get { return this; }
	}
	#endregion

	#region ISupportCounter

	public int CounterMaxCount {
		get { return counterMaxCount; }
	}

	public float CounterTimeSpan {
		get { return counterTimeSpan; }
	}

	public CounterInputType InputType {
		get { return CounterInputType.MultipleTouch; }
	}

	public bool IsCountered {
		get { return isCountered; }
		set {

			if (isCountered == value) {
				return;
			}

			isCountered = value;
		}
	}

	public float CameraHoldTime {
		get { return cameraHoldTime; }
	}

	public float TauntDuration {
		get { return tauntDuration; }
	}

	public IEnemy EnemyInstance {
		get { return this; }
	}

	public Transform CameraFollowPoint {
		get { return cameraFollowPoint; }
	}

	public Transform[] CameraPoints {
		get { return cameraPoints; }
	}

	public Transform EnemyTransform {
		get { return transform; }
	}
	#endregion

	#region IBossBattleElement
	Action<string> IBossBattleElement.NotifyPropertyChanged {
		get {
			return NotifyPropertyChanged;
		}
		set {
			NotifyPropertyChanged = value;
		}
	}
	#endregion

	#region ISlicableTarget

	public Vector3 CurrentPosition {
		get {
			// The character controller's center is added to the position, so the target point is
			// the controller's center rather than the object's pivot.
			return transform.position + characterController.center;
		}
	}

	public bool IsValidTarget {
		get {
			// The boss cannot be targeted while dead or while escaping or relaxing.
			return !hsm.In("RelaxState", "EscapeState") && !isDead;
		}
	}

	public LaneLocomotion Locomotion {
		get {
			return locomotion;
		}
	}
	#endregion

	#region Unity Lifecycle

	void Awake() {
		// Any value set in the Inspector is replaced here.
		this.connectTaskType = new KPIType[]{
			KPIType.KillBossEnemy,
			KPIType.KillEnemy
		};

		// Built from attackCoolDownTime at Awake, so later changes to that field do not alter the
		// cooldown length.
		attackCoolDownTimer = new Timer(attackCoolDownTime);
		animatorStateController = GetComponentInChildren<AnimatorStateController>();
		animator = GetComponentInChildren<Animator>();
		characterController = GetComponent<CharacterController>();
		// State names passed to ChangeState must match these class names. Child states use the
		// "Parent::Child" form.
		hsm = new HierarchicalStateMachine(enableDebug, gameObject);
		var states = new List<IState>();
		states.Add(new IdleState(this, hsm));
		states.Add(new MoveState(this, hsm));
		states.Add(new ShootAttackState(this, hsm));
		states.Add(new SummonState(this, hsm));
		states.Add(new BackState(this, hsm));
		states.Add(new ForwardState(this, hsm));
		states.Add(new HurtState(this, hsm));
		states.Add(new DeadState(this, hsm));
		states.Add(new CounterHurtState(this, hsm));
		states.Add(new TauntState(this, hsm));
		states.Add(new PreDeadState(this, hsm));
		states.Add(new EscapeState(this, hsm));
		states.Add(new RelaxState(this, hsm));
		states.Add(new MoveInState(this, hsm));
		states.Add(new WaterCannonState(this, hsm));

		hsm.Init(states, "IdleState");

		// The first trigger on moveSensor starts the battle. StartMove then turns the sensor off,
		// and Init turns it back on.
		moveSensor.TriggerEnter += StartMove;

		runningTimeSplineContainer = new List<CurvySpline>();
	}

	void Start() {

		// Tags map to animator layers 2 and 1. Start runs after Awake, when
		// animatorStateController is set.
		animatorStateController.BindTagLayer(DeathTagHash, 2);
		animatorStateController.BindTagLayer(AttackTagHash, 1);
		animatorStateController.BindTagLayer(HurtTagHash, 1);
		animatorStateController.BindTagLayer(CounterHurtTagHash, 1);
		hurtFxPosition = hurtFx.transform.localPosition;
	}

	void Update() {


		hsm.Update();
		// invincibleTimer is created in Init, so Init must run before the first Update.
		invincibleTimer.Update();
		EnemyHelper.EnemyUpdateTransform(locomotion, disableLocomotion, characterController, gravitySpeed);

		// If the player dies during a shooting or summoning attack, the attack is ended at once.
		// ChooseAttackPattern then starts no new one while the player stays dead.
		if (PlayerController.Instance.IsDead && hsm.In("ShootAttackState", "SummonState")) {
			HandleAttackEnd();
		}
	}
	#endregion

	/// <summary>
	/// Ends the fight: schedules leaving the boss zone, recycles the object through EnemySpawner
	/// and clears the boss from BossBattleController.
	/// </summary>
	void Kill() {

		if (hsm.In("RelaxState", "EscapeState")) {//stop recycle king boss when in zero state
			return;
		}

		BossBattleController.Instance.DelayExitBossZone();
		EnemySpawner.Instance.RecycleEnemy(gameObject);
		BossBattleController.Instance.SetupBoss(null);

		//remove all events when enemy dead
		this.NotifyPropertyChanged = null;
	}

	/// <summary>
	/// Handles message strings: JumpAttack spawns the jump effect at the boss and shakes the
	/// camera, Taunt plays tauntFx, and Dead does nothing.
	/// </summary>
	void PlayFx(string message) {

		if (message == JumpAttackFxMsg) {

			ParticlePool.Instance.CreateFx(jumpAttackConfig.jumpAttackFx, transform.position, Quaternion.identity);
			if (CameraEffectManager.GetInstance() != null) {
				CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
			}
		}
		else if (message == DeadFxMsg) {
		}
		else if (message == TauntMsg) {
			ParticleSystemPlayHelper.PlayFx(tauntFx);
		}
	}

	/// <summary>
	/// Takes an object for the prefab from GameElementController and places it at the summon
	/// point's position and facing, with scale reset to one.
	/// </summary>
	void SummonGameElement(SummonPoint point, GameObject prefab) {

		var element = GameElementController.Instance.GetFreeObject(prefab);
		element.transform.position = point.position;
		element.transform.rotation = point.rotation;
		element.transform.localScale = Vector3.one;
	}

	public void UpdateSlideTask() {
	}

	public void MoveIn() {

		hsm.ChangeState("MoveInState");
	}

	public void UpdateSliceDeadTask() {

	}

	/// <summary>
	/// Starts a shooting attack using the current pattern's numbers, whatever that pattern is, and
	/// turns on the attack time scale.
	/// </summary>
	public void Attack() {

		attackCoolDownTimer.Reset();
		attackTimeScale.EnableTimeScale(true);
		var config = attackConfigContainer[currentAttackPattern];

		jumpAttackConfig.attackWaveMax = config.attackWaveMax;
		jumpAttackConfig.attackWaveMin = config.attackWaveMin;
		jumpAttackConfig.jumpAttackWaitTime = config.bossWaveWaitTime;
		jumpAttackConfig.bulletPrefab = config.bulletPrefab;
		hsm.ChangeState("ShootAttackState");
	}

	/// <summary>
	/// Does nothing while the player is dead, so MoveState keeps running until the player is back.
	/// </summary>
	void ChooseAttackPattern() {
		if (PlayerController.Instance.IsDead) return;
		var attacks = new List<BossAttackPattern>();
		attacks.AddRange(attackConfig);

		// The current pattern is removed from the candidates, so with two or more patterns the
		// same one never runs twice in a row. With a single pattern it is kept.
		attacks.Remove(currentAttackPattern);

		if (attacks.Count > 0) {

			var index = UnityEngine.Random.Range(0, attacks.Count);
			var pattern = attacks[index];
			currentAttackPattern = pattern;
		}

		// Indexing the Dictionary throws if the pattern has no entry, so SetupBossEnemy must have
		// run first.
		var patternConfig = attackConfigContainer[currentAttackPattern];

		// Each pattern value copies its settings into one config and enters one state:
		// FallingSpear uses the shooting state, ThrowSpear the summoning state and Summon the
		// water cannon. Any other value changes no state.
		switch (currentAttackPattern) {
			case BossAttackPattern.FallingSpear:
				jumpAttackConfig.attackWaveMax = patternConfig.attackWaveMax;
				jumpAttackConfig.attackWaveMin = patternConfig.attackWaveMin;
				jumpAttackConfig.jumpAttackWaitTime = patternConfig.bossWaveWaitTime;
				jumpAttackConfig.bulletPrefab = patternConfig.bulletPrefab;

				hsm.ChangeState("ShootAttackState");
				break;
			case BossAttackPattern.ThrowSpear:
				summonAttackConfig.attackWaveMax = patternConfig.attackWaveMax;
				summonAttackConfig.attackWaveMin = patternConfig.attackWaveMin;
				summonAttackConfig.summonAttackWaitTime = patternConfig.bossWaveWaitTime;
				summonAttackConfig.elementPrefabs = patternConfig.summonPrefab;

				hsm.ChangeState("SummonState");
				break;
			case BossAttackPattern.Summon:
				cannonAttackConfig.attackWaveMin = patternConfig.attackWaveMin;
				cannonAttackConfig.attackWaveMax = patternConfig.attackWaveMax;
				hsm.ChangeState("WaterCannonState");
				break;
			default:
				break;
		}
	}

	public void ChangeToMoveState() {
		hsm.ChangeState("MoveState");
	}

	/// <summary>
	/// true starts TauntState; false returns to IdleState.
	/// </summary>
	public void StartTaunt(bool enableTaunt) {

		if (enableTaunt) {
			hsm.ChangeState("TauntState");
		}
		else {
			hsm.ChangeState("IdleState");
		}
	}

	/// <summary>
	/// Resets the boss for a new fight: registers it with BossBattleController, places it on the
	/// given spline, restores health and rotation, and hides the model until MoveIn.
	/// </summary>
	public void Init(InitConfig config) {

		ParticleSystemPlayHelper.PlayFx(deadFx, false);

		BossBattleController.Instance.SetupBoss(this);
		moveSensor.SetEnable(true);

		// HP must already hold the full health, because it becomes the fill denominator. The field
		// is set directly, so no change notification is sent.
		hpTotal = HP;
		hpFillAmount = 1f;
		locomotion.Init(config.curvySpline, config.position);
		locomotion.UpdateLocomotion();

		transform.position = config.position;
		locomotion.ignoreDirection = true;
		transform.rotation = locomotion.GetCurrentRotationWithoutSmooth();
		// A new invincibility timer is created from invincibleTime on each Init.
		invincibleTimer = new Timer(invincibleTime);
		isDead = false;
		bossRoot.SetActive(true);
		modelRoot.SetActive(false);
		hsm.ChangeState("IdleState");
		// Layer 0 is left alone; every higher animator layer is set to its "Null" state, so no
		// attack or hurt pose carries over.
		for (int i = 1; i < animator.layerCount; i++) {
			animator.Play("Null", i);
		}
	}

	/// <summary>
	/// Sensor callback: if a BossBattleController exists, it starts the battle and turns the sensor
	/// off so the trigger fires only once.
	/// </summary>
	void StartMove(Collider other) {

		var controller = BossBattleController.Instance;
		if (controller == null) {
			return;
		}

		controller.StartBossBattle();
		moveSensor.SetEnable(false);
	}

	public void OnCounterStart() {
	}

	public void OnCounterEnd(bool success) {
	}

	/// <summary>
	/// Returns false without effect while dead, escaping or relaxing, before the battle starts or
	/// during invincibility. Otherwise it applies the hit and returns true.
	/// </summary>
	public bool Damage(DamageArgs args) {

		if (isDead) {
			return false;
		}

		if (hsm.In("RelaxState", "EscapeState")) {
			return false;
		}

		if (!BossBattleController.Instance.BossBattleStart) {
			return false;
		}

		// Each accepted hit restarts the invincibility timer, so hits arriving within
		// invincibleTime are ignored.
		if (!invincibleTimer.IsEnd) {
			return false;
		}

		invincibleTimer.Reset();

		HP -= args.damagePoint;
		if (args.attackType == GenericAttackType.PlayerQTE || args.attackType == GenericAttackType.AccelerationAttack) {

			DoCoinExplode();
		}

		// The hurt effect is moved to a random spot within hurtFxRange around its Start position,
		// on the local X/Y plane.
		var tempCircle = UnityEngine.Random.insideUnitCircle * hurtFxRange;
		hurtFx.transform.localPosition = hurtFxPosition + new Vector3(tempCircle.x, tempCircle.y, 0f);
		ParticleSystemPlayHelper.PlayFx(hurtFx);

		animator.Play("EnemyHurt", 3);
		// QTE and acceleration kills go through CounterHurtState; every other kill goes through
		// PreDeadState. Both end in DeadState.
		if (HP <= 0) {

			isDead = true;

			if (args.attackType == GenericAttackType.PlayerQTE || args.attackType == GenericAttackType.AccelerationAttack) {

				hsm.ChangeState("CounterHurtState", false);
			}
			else {
				hsm.ChangeState("PreDeadState", false);
			}
		}
		else {

			hurtCount++;
			var audioManager = GameAudioManager.GetInstance();
		}

		return true;
	}

	public void DoCoinExplode() {
		var explode = GameElementSplineMove.Instance;
		if (explode != null) {
			explode.ApplyBigCoinExplode(wreckOffset, transform, true);
		}
	}

	/// <summary>
	/// Finds where a bullet for the given lane starts: the vertical shoot point snapped onto the
	/// lane's spline, searched for from that spline.
	/// </summary>
	public BulletItem GetShootPoint(BulletPosition bulletPosition) {

		var spearItems = new List<BulletItem>();

		var config = jumpAttackConfig;
		var splineList = new List<CurvySpline> {
			locomotion.CurrentLane.leftSpline, locomotion.CurrentSpline, locomotion.CurrentLane.rightSpline
		};
		var ignoreCalculate = false;

		// (int)bulletPosition picks 0 left, 1 current, 2 right from splineList.
		var spline = ignoreCalculate ? locomotion.CurrentSpline : splineList[(int)bulletPosition];

		var rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
		var position = config.verticalShootPoint.position;

		var targetSpline = CurvySplineHelper.SearchSplineLoop(spline, position, -1, 5);
		var item = new BulletItem(targetSpline, position, rotation, false);
		return item;
	}

	/// <summary>
	/// Builds rows of summon points ahead of the boss. Each row holds one or two points on
	/// different lanes, and each row lies step farther out than the last.
	/// </summary>
	public Queue<SummonPoint> GetSummonPoint() {

		var points = new Queue<SummonPoint>();

		var config = summonAttackConfig;
		var splineList = new List<CurvySpline> {
			locomotion.CurrentLane.leftSpline, locomotion.CurrentSpline, locomotion.CurrentLane.rightSpline
		};

		// The integer draw excludes maxSummonCount, so 3 gives 1 or 2.
		var shootCount = UnityEngine.Random.Range(1, config.maxSummonCount);
		var stepIndex = 0;

		//for each summon
		{
			runningTimeSplineContainer.Clear();
			runningTimeSplineContainer.AddRange(splineList);
		}

		// The loop runs one more time than the draw, so 1 gives two rows and 2 gives three. With
		// two points per row at most, that makes two to six points.
		while (shootCount >= 0) {

			shootCount--;

			var range = UnityEngine.Random.Range(1, MaxVerticalShootCount);
			for (int index = 0; index < range; index++) {

				var spline = runningTimeSplineContainer[UnityEngine.Random.Range(0, runningTimeSplineContainer.Count)];
				// With a range of (10, 15) and step 4, row 0 lies 10 to 15 ahead, row 1 14 to 19,
				// and row 2 18 to 23.
				var distance = UnityEngine.Random.Range(config.summonDistanceRange.x, config.summonDistanceRange.y) + config.step * stepIndex;

				var summonPoint = new SummonPoint(spline, transform.position, distance);

				points.Enqueue(summonPoint);

				// A lane is removed once used, so two points in one row never share a lane. The
				// list is refilled before the next row.
				runningTimeSplineContainer.Remove(spline);
			}

			runningTimeSplineContainer.Clear();
			runningTimeSplineContainer.AddRange(splineList);

			stepIndex++;
		}

		return points;
	}

	/// <summary>
	/// Shared end of every attack: restarts the cooldown, then chases if the player is within
	/// battleDitance or waits in ForwardState if farther.
	/// </summary>
	public void HandleAttackEnd() {

		attackCoolDownTimer.Reset();

		var distance = CurvySplineHelper.DistanceBetweenTarget(locomotion, PlayerController.Instance.locomotion);
		if (distance > battleDitance) {
			hsm.ChangeState("ForwardState");
		}
		else {

			hsm.ChangeState("MoveState");
		}
	}

	/// <summary>
	/// Shows or hides the boss by switching both the character controller and bossRoot.
	/// </summary>
	public void SetBossVisible(bool visible) {

		characterController.enabled = visible;
		this.bossRoot.SetActive(visible);
	}

	/// <summary>
	/// Loads per-level boss settings: the escape and relax values and the list of attack patterns
	/// with their settings. Returns without changes when config tests false.
	/// </summary>
	public void SetupBossEnemy(BossEnemyConfig config) {

		if (!config) {
			return;
		}

		if (attackConfigContainer == null) {
			attackConfigContainer = new Dictionary<BossAttackPattern, BossEnemyConfig.AttackConfig>();
		}
		else {
			attackConfigContainer.Clear();
		}

		// attackPatterns must have at least one entry. Because ChooseAttackPattern skips the
		// current pattern, the first attack uses a different pattern whenever there are two or
		// more.
		currentAttackPattern = config.attackPatterns[0].attackPattern;
		escapeCount = config.escapeCount;
		escapeTime = config.escapeDuration;
		relaxTime = config.relaxTimeRange;

		attackConfig.Clear();
		foreach (var item in config.attackPatterns) {
			attackConfig.Add(item.attackPattern);
			// Dictionary.Add throws on a repeated key, so each pattern may appear only once in
			// attackPatterns.
			attackConfigContainer.Add(item.attackPattern, item);
		}

		PlayerController.Instance.attackController.RegisterBossEnemy(gameObject);
	}

	/// <summary>
	/// Sends a living boss back to chasing or waiting through HandleAttackEnd, which also restarts
	/// the attack cooldown.
	/// </summary>
	public void ResetBossAI() {

		if (isDead) {
			return;
		}

		HandleAttackEnd();
	}
}
