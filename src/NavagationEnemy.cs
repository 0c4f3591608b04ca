/*
 * A pooled enemy that waits idle until its move sensor fires, plays a find animation, and then
 * runs a spline path through navagationGuider. A hierarchical state machine, built in Start from
 * the nested state classes at the bottom, picks animations and effects. The states also toggle
 * navagationGuider.ignoreLocomotion to hold or release movement. Counter callbacks push it into
 * HurtState, and Kill or a GoAway action recycles it through EnemySpawner. Init must run on each
 * reuse to reset flags, locomotion, sensor and state. It guards hsm and animator because both stay
 * null until Start has run.
 */
using Gravity.DravoRo;
using System.Collections.Generic;
using UnityEngine;
using FluffyUnderware.Curvy;

public class NavagationEnemy : MonoBehaviour, IEnemy, INavagationOwner, ISupportCounter, IDamageable, ICounterHurtSupport, ICounterZoneSupport, ISlicableTarget
{
	/// <summary>
	/// The hashes are computed once and shared by every instance. Start binds each to animator
	/// layer 1, and SlideState and JumpState poll IsExit on them to learn when the animation has
	/// finished.
	/// </summary>
	private static readonly  int SlideTagHash = Animator.StringToHash ("Slide");
	private static readonly int JumpTagHash = Animator.StringToHash("Jump");
	private static readonly int CounterHurtTagHash = Animator.StringToHash ("CounterHurt");

	public KPIType[] connectTaskType;
	/// <summary>
	/// Start makes this enemy the guider's owner, so the guider reports to this INavagationOwner;
	/// the states hold or release its locomotion through ignoreLocomotion.
	/// </summary>
	public NavagationGuider navagationGuider;
	/// <summary>
	/// Its TriggerEnter starts the chase through StartMove. StartMove disables the sensor, so it
	/// fires once per Init.
	/// </summary>
	public SensorController moveSensor;
	public DropController hurtDrop;
	public RandomAnimationConfig[] randomAnimationConfig;
	/// <summary>
	/// Units per second. UpdateTransform scales it by Time.deltaTime and uses it in place of
	/// vertical motion whenever the state is not JumpState.
	/// </summary>
	public float gravitySpeed = -10f;

    [Header("ParticleSystem")]
    public ParticleSystem runFx;
	public ParticleSystem jumpFx;
	public ParticleSystem landedFx;
	public ParticleSystem slideFx;
    public ParticleSystem counterHurtFx;
    public GameObject hitPrefab;

	internal float jumpMovement;
	public float counterTimeSpan = 2f;
	public int counterMaxCount = 1;
	public float hurtFxRandomRadius = 1.5f;
	public bool enableDebug = false;

	private float hp;
	private float score;

	private float feverEnergy;

	private float exp;

	public RandomAnimationConfig[] idleAnimationConfig;
	public Vector3 wreckOffset = Vector3.zero;
	public Vector3 hurtScale = new Vector3(1.5f, 1.5f, 1.5f);

	/// <summary>
	/// Both durations are read once, when FindState and MoveState build their timers in Start, so
	/// changing them later does not affect the running timers.
	/// </summary>
	public float idleAnimationChangeTime = 3;
	public float findAnimationTime = 1;

	bool isDead = false;

	float coinCollected;
	float scoreCollected;

	private bool rotationInit;
	private Vector3 hurtFxLoacalPosition;

	Dictionary<CollectableGPEType, int> collectedItemDictionary;

	public Dictionary<CollectableGPEType, int> CollectedItemDictionary
	{
		// Created lazily, so Init and CollectItem can both use the dictionary without a separate
		// setup step.
		get
		{
			if (collectedItemDictionary == null)
				collectedItemDictionary = new Dictionary<CollectableGPEType, int> ();
			return collectedItemDictionary;
		}
	}

	public float HP
	{ 
		get { 
			return hp;
		} 
		set {
			hp = value;
		} 
	}

	public float Score
	{ 
		get { 
			return score;
		} 
		set {
			score = value;
		} 
	}

	public float FeverEnergy {
		get {
			return feverEnergy;
		}
		set {
			feverEnergy = value;
		}
	}

	public float Exp {
		get {
			return exp;
		}
		set {
			exp = value;
		}
	}

	Animator animator;
	CharacterController characterController;
	AnimatorStateController animatorStateController;

	HierarchicalStateMachine hsm;

	void Start ()
	{
		// Overwrites whatever the inspector held, so every instance reports both KPI kinds.
		connectTaskType = new KPIType[]{ KPIType.KillNavagationEnemy, KPIType.KillEnemy };

		navagationGuider.owner = this;

		animator = GetComponentInChildren<Animator> ();
		animatorStateController = GetComponentInChildren<AnimatorStateController> ();
		characterController = GetComponentInChildren<CharacterController> ();

		// Every ChangeState call in this file names one of these classes by string, so renaming a
		// state class means updating those strings.
		var stateList = new List<IState> ();
		hsm = new HierarchicalStateMachine (enableDebug,gameObject);
		stateList.Add (new IdleState (this, hsm));
		stateList.Add (new MoveState (this, hsm));
		stateList.Add (new StepLeftState (this, hsm));
		stateList.Add (new SlideState (this, hsm));
		stateList.Add (new JumpState (this, hsm));
		stateList.Add (new HurtState (this, hsm));
		stateList.Add (new FindState (this, hsm));

		hsm.Init (stateList, "IdleState");

		animatorStateController.BindTagLayer(SlideTagHash,1);
		animatorStateController.BindTagLayer(JumpTagHash,1);
		animatorStateController.BindTagLayer(CounterHurtTagHash,1);

		// The sensor's enter event drives the Idle to Find transition; nothing else leaves
		// IdleState except counter and navigation callbacks.
		moveSensor.TriggerEnter += StartMove;

		RandomAnimationConfig.SetupRandomConfig (randomAnimationConfig);
		RandomAnimationConfig.SetupRandomConfig (idleAnimationConfig);

		animator.Play ("Idle", 1);
	}

	void Update ()
	{
		// Forwards each frame to the state machine, which runs the current state's Update (timers,
		// animation exit checks, effect simulation).
		hsm.Update ();
	}

	void StartMove (Collider other)
	{
		hsm.ChangeState ("FindState",true);

		// Disabling the sensor keeps later enters from restarting FindState; Init turns it back
		// on.
		moveSensor.SetEnable (false);
		navagationGuider.ignoreLocomotion = false;

		GameData.Instance.CurrentHintState = GameData.HintState.TreasureHint;
	}

	void Kill ()
	{
		// Setting isDead first makes Damage reject further hits and IsDead report true while the
		// object is being recycled.
		isDead = true;
		EnemySpawner.Instance.RecycleEnemy (gameObject);

		// Re-enables the counter targets that HurtState turned off on entry.
		if (GameGUIInstance.Instance) {
			GameGUIInstance.Instance.SetEnableEnemyCounterTargets (true);
		}
	}

	/// <summary>
	/// Aims the enemy along the spline tangent at tf. The tangent is in spline-local space, so it
	/// is turned into world space before LookRotation.
	/// </summary>
	void InitRotation (CurvySpline spline, float tf)
	{
		Vector3 position = spline.Interpolate (tf);
		var tagent = spline.GetTangent (tf, position);
		tagent = spline.transform.TransformDirection (tagent);
		var normal = Vector3.up;

		tagent.Normalize ();
		var rotation = Quaternion.LookRotation (tagent, normal);
		var euler = rotation.eulerAngles;
		// Keeps only yaw. For example, a tangent of (0,-1,1) gives a 45 degree pitch that is
		// zeroed here, leaving the enemy level and facing world +z.
		euler.x = euler.z = 0;
		rotation = Quaternion.Euler (euler);
		transform.rotation = rotation;
	}



	#region implemented abstract members of Enemy
	private void UpdateTaskData ()
	{
		var taskViewModel = TaskViewModel.Instance;
		if (!taskViewModel) {
			return;
		}
	}

	public int CounterMaxCount
	{ 
		get { 
			return this.counterMaxCount;
		} 
	}

	public void Init (InitConfig config)
	{
		IsCountered = false;
		rotationInit = false;
		// Clears per-life item counts so a recycled enemy does not carry over items from its
		// previous life.
		CollectedItemDictionary.Clear ();
		navagationGuider.locomotion.Init (config.curvySpline, config.position);
		// Locomotion is held until the sensor fires and the states release it, so the enemy stands
		// at its spawn point.
		navagationGuider.ignoreLocomotion = true;
		navagationGuider.MoveSpeed = config.moveSpeed;
		navagationGuider.locomotion.ignoreDirection = true;
		var position = config.curvySpline.transform.TransformPoint(config.curvySpline.Interpolate (0));

		this.transform.position = position;
		transform.position = config.position;

		// Faces the spline direction at its start, tf 0.
		InitRotation (config.curvySpline, 0);

		isDead = false;

		// Re-arms the one-shot sensor that StartMove disabled.
		moveSensor.SetEnable (true);

		// Reactivates the run effect, because HurtState and SlideState deactivate it.
		runFx.gameObject.SetActive (true);
		runFx.Play ();

		if (hsm != null) {
			hsm.ChangeState ("IdleState",true);
		}

		if (animator) {
			animator.Play ("Idle",1);
		}
	}

	public void UpdateSlideTask ()
	{
		var taskViewModel = TaskViewModel.Instance;
		if (taskViewModel && IsDead) {
		}
	}
	#endregion

	#region implemented abstract members of IDamageable
	public bool Damage(DamageArgs args)
	{
        // Rejects hits once dead and ignores the two player attack kinds listed. Any other hit
        // never changes HP; it only drops items and spawns a hit effect, then reports success.
        if(isDead || args.attackType == GenericAttackType.PlayerSpecialSkill || args.attackType == GenericAttackType.PlayerBoost)
        {
            return false;
        }
        hurtDrop.DropWithoutDogFood();

        // The effect is spawned at the controller's center rather than the feet, the same point
        // CurrentPosition reports.
        ParticlePool.Instance.CreateFxDynamic(hitPrefab, transform.position + characterController.center, Quaternion.identity);
        return true;
	}
	#endregion

	#region implemented abstract members of ISupportCounter
	public void OnCounterStart()
	{
		// HurtState stops movement and the run effect, scales the enemy up and disables counter
		// targets.
		hsm.ChangeState ("HurtState", true);

		// Turns the model to face backwards in world space; OnCounterEnd restores its local
		// rotation.
		animator.transform.rotation = Quaternion.Euler(new Vector3(0,180,0));

		if (GameElementSplineMove.Instance) {
			GameElementSplineMove.Instance.ForceDestroyAliveGold ();
		}
	}

	public void OnCounterEnd (bool success)
	{
		animator.transform.localRotation = Quaternion.identity;	
	}
	#endregion

	#region implemented abstract members of INavagationOwner

	public void OnNavagationAction (PathFindGuid.ActionType action)
	{
		// Only Jump, Slide and GoAway act. None, StepLeft and StepRight leave the current state
		// unchanged, and GoAway recycles the enemy through Kill.
		switch (action) {
		case PathFindGuid.ActionType.None:
			{
				break;
			}
		case PathFindGuid.ActionType.StepLeft:
			{
				break;
			}
		case PathFindGuid.ActionType.StepRight:
			{
				break;
			}
		case PathFindGuid.ActionType.Jump:
			{
				hsm.ChangeState ("JumpState", true);
				break;
			}
		case PathFindGuid.ActionType.Slide:
			{
				hsm.ChangeState ("SlideState", true);
				//start slide
				break;
			}
		case PathFindGuid.ActionType.GoAway:
			{
				Kill ();
				break;
			}
		}
	}

	/// <summary>
	/// Applies rotation first, so the enemy still turns when the controller object is inactive and
	/// the move is skipped.
	/// </summary>
	public void UpdateTransform (Vector3 motion, Quaternion rotation)
	{
		transform.rotation = rotation;
		if (!hsm.In ("JumpState")) {
			// Outside JumpState the vertical motion is replaced by gravity. For example, -10 at a
			// 0.02 s frame gives a -0.2 drop, which keeps the controller pressed to the ground.
			motion.y = gravitySpeed * Time.deltaTime;
		}

		if (!characterController.gameObject.activeInHierarchy) {
			return;
		}

		characterController.Move (motion);
	}
	#endregion

	#region implemented abstract members of ICounterHurtSupport
	/// <summary>
	/// Each call fires a random hurt trigger from randomAnimationConfig.
	/// </summary>
	public void PlayCounterHurtAnimation()
	{
		string animationName = RandomAnimationConfig.GetRandomAnimationConfig (randomAnimationConfig).animationTriggerName;
		animator.SetTrigger (animationName);

		// A new burst starts only when the previous one has finished, so rapid hits do not restart
		// the effect.
		if (!counterHurtFx.isPlaying) {
			// insideUnitCircle offsets only local x and y; z stays at the base position.
			Vector3 offset = Random.insideUnitCircle * hurtFxRandomRadius;
			counterHurtFx.transform.localPosition = hurtFxLoacalPosition + offset;

			ParticleSystemPlayHelper.PlayFx (counterHurtFx);
			// Advances the effect by unscaled time, so it still moves when the game's time scale
			// is slowed; HurtState keeps simulating it each frame.
			counterHurtFx.Simulate (Time.unscaledDeltaTime,true,true);
		}
	}


	/// <summary>
	/// Lets the caller step the animator manually with its own delta, for example during a counter
	/// when scaled time may be slowed.
	/// </summary>
	public void UpdateAnimator (float deltaTime)
	{
		animator.Update (deltaTime);
	}
	#endregion

	#region implemented abstract members of ICounterZoneSupport
	public void SetTarget2CounterZone(Vector3 position)
	{
		// Snaps the enemy into the counter zone and holds locomotion so the guider does not move
		// it away.
		transform.position = position;
		navagationGuider.ignoreLocomotion = true;
	}
	#endregion

	#region ISlicableTarget implementation

	public void DoCoinExplode ()
	{
		var gold = GameElementSplineMove.Instance;
		if (gold) {
			gold.ApplyCoinExplode (wreckOffset, transform, true, true);
		}	
	}

	public void CollectItem (bool isCoinItem, float number, CollectableGPEType type)
	{
		// Coin items add to coinCollected and others to scoreCollected. The per-type count starts
		// at 1 on first sight and then increments.
		if (isCoinItem) {
			this.coinCollected += number;
		} else {
			this.scoreCollected += number;
		}
		if (CollectedItemDictionary.ContainsKey (type)) {
			CollectedItemDictionary [type]++;
		} else {
			CollectedItemDictionary.Add (type, 1);
		}
	}

	public bool IsValidTarget {
		get {
			return true;
		}
	}

	public void UpdateSliceDeadTask ()
	{
	}

	#endregion

	#region ISupportCounter implementation
	public float CounterTimeSpan
	{
		get {
			return counterTimeSpan;
		}
	}

	public bool IsCountered { get; set;}
	public bool IsDead
	{
		get {
			return isDead;
		}
	}

	public AttackBox CurrentAttackBox
	{
		get {
			return null;
		}
	}

	public bool IsPreparingAttack
	{
		get {
			return false;
		}
	}

	public IDamageable DamageInstance
	{
		get {
			return this;
		}
	}

	public CounterInputType InputType
	{
		get {
			return CounterInputType.ClickAndCounterZone;
		}
	}

	public bool NeedRotateCamera
	{
		get {
			return false;
		}
	}

	public Vector3 CurrentPosition
	{
		get {
			// Reports the controller's center rather than the transform's pivot at the feet.
			return transform.position + characterController.center;
		}
	}
	#endregion

	#region IEnemy implementation

	
	public LaneLocomotion Locomotion
	{ 
		get { 
			return navagationGuider.locomotion;
		} 
	}
	#endregion

	#region States

	/// <summary>
	/// While idle the guider is held; leaving the state releases it.
	/// </summary>
	class IdleState : State<NavagationEnemy>
	{
		public IdleState (NavagationEnemy owner, HierarchicalStateMachine hsm) : base (owner, hsm)
		{
		}

		public override void OnEnter ()
		{
			owner.navagationGuider.ignoreLocomotion = true;
		}

		public override void OnExit ()
		{
			owner.navagationGuider.ignoreLocomotion = false;
		}
	}

	class FindState : State<NavagationEnemy>
	{
		private Timer timer;

		public FindState (NavagationEnemy owner, HierarchicalStateMachine hsm) : base (owner, hsm)
		{
			timer = new Timer (owner.findAnimationTime, false);
		}

		/// <summary>
		/// The timer restarts on every entry, so each find lasts findAnimationTime. Playing "Null"
		/// on layer 1 clears that layer before the Find trigger.
		/// </summary>
		public override void OnEnter ()
		{
			timer.Reset ();
			owner.navagationGuider.ignoreLocomotion = true;
			owner.animator.Play ("Null",1);
			owner.animator.SetTrigger ("Find");
		}

		public override void Update ()
		{
			timer.Update ();
			// When the find animation time has elapsed, the enemy starts running along its path.
			if (timer.IsEnd) {
				hsm.ChangeState ("MoveState",true);
			}
		}

		public override void OnExit ()
		{
			owner.navagationGuider.ignoreLocomotion = false;
		}
	}

	class MoveState : State<NavagationEnemy>
	{
		private Timer timer;
		public MoveState (NavagationEnemy owner, HierarchicalStateMachine hsm) : base (owner, hsm)
		{
			timer = new Timer (owner.idleAnimationChangeTime, false);
		}

		public override void OnEnter ()
		{
			// Reset on entry so the first idle variation comes a full interval after the state is
			// entered.
			timer.Reset ();
			owner.navagationGuider.ignoreLocomotion = false;
		}

		/// <summary>
		/// While running, an idle-variation trigger fires every idleAnimationChangeTime seconds.
		/// The timer is advanced each frame here.
		/// </summary>
		public override void Update ()
		{
			timer.Update ();
			if (timer.IsEnd) {
				timer.Reset ();
				string animationName = RandomAnimationConfig.GetRandomAnimationConfig (owner.idleAnimationConfig).animationTriggerName;
				owner.animator.SetTrigger (animationName);
			}
		}
	}

	class StepLeftState : State<NavagationEnemy>
	{
		public StepLeftState (NavagationEnemy owner, HierarchicalStateMachine hsm) : base (owner, hsm)
		{
		}

		public override void OnEnter ()
		{
			owner.animator.SetTrigger (string.Empty);
		}
	}

	class SlideState : State<NavagationEnemy>
	{
		public SlideState (NavagationEnemy owner, HierarchicalStateMachine hsm) : base (owner, hsm)
		{
		}

		/// <summary>
		/// Swaps the run effect for the slide effect; OnExit swaps them back.
		/// </summary>
		public override void OnEnter ()
		{
			owner.animator.SetTrigger("EnterSlide");

			owner.runFx.gameObject.SetActive (false);
			owner.slideFx.gameObject.SetActive (true);
			owner.slideFx.Play ();
		}

		public override void Update ()
		{
			// Stays in the slide until the Slide-tagged animation on layer 1 exits.
			if (owner.animatorStateController.IsExit(NavagationEnemy.SlideTagHash)) {
				hsm.ChangeState ("MoveState", true);
			}
		}

		public override void OnExit ()
		{
			// Clears a still-pending EnterSlide trigger so it cannot replay the slide after the
			// state ends.
			owner.animator.ResetTrigger("EnterSlide");

			owner.runFx.gameObject.SetActive (true);
			owner.runFx.Play ();
			owner.slideFx.gameObject.SetActive (false);
		}
	}

	class JumpState : State<NavagationEnemy>
	{
		public JumpState (NavagationEnemy owner, HierarchicalStateMachine hsm) : base (owner, hsm)
		{
		}

		public override void OnEnter ()
		{
			owner.animator.SetTrigger ("Jump");
		}



		public override void Update ()
		{
			// The guider is not held here, and UpdateTransform keeps the guider's vertical motion
			// while this state is active.
			if (owner.animatorStateController.IsExit(NavagationEnemy.JumpTagHash)) {
				hsm.ChangeState ("MoveState", true);
			}
		}
	}

	class HurtState : State<NavagationEnemy>
	{
		public HurtState (NavagationEnemy owner, HierarchicalStateMachine hsm) : base (owner, hsm)
		{
		}
		/// <summary>
		/// Freezes the enemy for the counter: the run effect stops, layer 0 plays Idle, locomotion
		/// is held and the model scales to hurtScale.
		/// </summary>
		public override void OnEnter ()
		{	
			owner.runFx.gameObject.SetActive (false);
			owner.runFx.Stop ();

			owner.animator.Play ("Idle", 0);
			owner.navagationGuider.ignoreLocomotion = true;

			owner.transform.localScale = owner.hurtScale;

			if (GameGUIInstance.Instance) {
				GameGUIInstance.Instance.SetEnableEnemyCounterTargets (false);
			}
		}

		public override void Update ()
		{
			// Steps the counter-hurt effect by unscaled time each frame, continuing the burst
			// started in PlayCounterHurtAnimation.
			owner.counterHurtFx.Simulate (Time.unscaledDeltaTime,true,false);
		}

		public override void OnExit ()
		{
			owner.navagationGuider.ignoreLocomotion = false;
			owner.animator.Play ("Run", 0);

			// Restores normal scale, undoing hurtScale from OnEnter.
			owner.transform.localScale = Vector3.one;
		}
	}

	#endregion
}
