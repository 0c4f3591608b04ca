/*
 * A flying enemy that follows spline lanes and is driven by a HierarchicalStateMachine. Its states
 * are nested classes that read and write the owner's private fields directly. Awake caches
 * components, subscribes the three sensors' TriggerEnter callbacks and registers the states. Init
 * then resets a pooled instance and places it on the spline. Sensor hits move it between Idle,
 * Attack, Find, Forward and the side-move states. Damage lowers hp, and at zero it pays out
 * rewards and enters DeadFallState, which falls until the feet sensor reaches DeadState or a
 * timeout calls Kill to return the object to EnemySpawner.
 */
using System.Collections.Generic;
using Gravity.DravoRo;
using UnityEngine;

public class FlyingEnemy : MonoBehaviour, IEnemy, IDamageable, IAnimationOffset, ISlicableTarget, IMoveable, IDynamicGroupElement
{
    /// <summary>
    /// Init overwrites this with the two kill KPI types on every spawn, so UpdateTaskData reports
    /// to those two whatever the inspector held.
    /// </summary>
    public KPIType[] connectTaskType;
    /// <summary>
    /// Read by UpdateSliceDeadTask, which adds 1 to each listed type; unlike connectTaskType it
    /// keeps its inspector value.
    /// </summary>
    public KPIType[] sliceTaskType;
    public LaneLocomotion locomotion;
    public AttackBox attackBox;
    /// <summary>
    /// Its TriggerEnter drives OnTargetInsight; AttackState turns it off on entry and back on at
    /// exit so a second hit cannot restart the attack mid-way.
    /// </summary>
    public SensorController attackSensor;
    /// <summary>
    /// Enabled only while a lane-switch direction is set (see SwitchLane); DoChangeLane turns it
    /// off on the first hit, so each set direction causes at most one switch.
    /// </summary>
    public SensorController switchLaneSensor;
    /// <summary>
    /// Disabled by Init; DeadFallState enables it so the first ground contact moves the falling
    /// body into DeadState.
    /// </summary>
    public SensorController feetSensor;

    public GameObject bulletPrefab;
    public Transform shootPoint;
    public GameObject hitFx;
    public GameObject attackFx;

    Animator animator;

    CharacterController characterController;

    HierarchicalStateMachine hsm;

    /// <summary>
    /// Seconds since AttackState entry: the shot fires on the first frame past x and the state
    /// returns to Idle past y, so with (0, 0.8) the bullet spawns on the first update and the
    /// attack lasts about 0.8 s.
    /// </summary>
    public Vector2 attackValidRange = new Vector2(0, 0.8f);

    /// <summary>
    /// Yaw range in degrees for the random spread applied to the player's forward when
    /// damageDirection is computed on death.
    /// </summary>
    public Vector2 damageDirectionRange = new Vector2(-15, 15);

    public float score = 10;

    public float hp = 10;
    public float feverEnergy = 10;

    public float exp = 1;
    public float gravitySpeed = -10;

    AnimatorStateController animatorStateController;

    bool isDead;

    public DeathConfig deathConfig;

    /// <summary>
    /// Full-health reference captured from HP in Init; the fill ratios divide by it.
    /// </summary>
    float hpTotal;

    bool canMove = false;

    internal bool enableAutoRotation = false;

    internal Transform target;

    bool rotationInit = false;

    EenemySwitchDirection switchLane = EenemySwitchDirection.None;

    /// <summary>
    /// Set when the attack sensor fires during a lane switch; IdleState consumes it once the side
    /// move has ended.
    /// </summary>
    bool pendingAttackEvent = false;

    Material material;

    /// <summary>
    /// True from AttackState entry until the shot is attempted; it gates the single Shoot call and
    /// is exposed through IsPreparingAttack.
    /// </summary>
    bool isPreparingAttack = false;

    float animationOffset;

    public Animator findAnimator;

    /// <summary>
    /// Each state copies its duration into a Timer when Awake builds it, so later edits to
    /// backDuration, moveDuration or deathConfig.duration do not reach those timers.
    /// </summary>
    public float backSpeed = 2, backDuration = 1;

    public float moveDuration = 1, moveSpeed = -1;

    public EnemyInfoItem enemyInfo;

    Vector3 damageDirection;

    public bool enableDebug;

    /// <summary>
    /// Hashed once; Start binds each tag to an animator layer so AnimatorStateController can report
    /// when a tagged state exits.
    /// </summary>
    private static readonly int DeathTagHash = Animator.StringToHash("Death");

    private static readonly int AttackTagHash = Animator.StringToHash("Attack");

    private static readonly int FindTagHash = Animator.StringToHash("Find");

    float hpFillAmount;

    /// <summary>
    /// duration is how long DeadState waits before spawning fxPrefab at position plus offset and
    /// recycling; gravitySpeed is DeadFallState's vertical speed per second.
    /// </summary>
    [System.Serializable]
    public class DeathConfig
    {
        public AnimationCurve speedCurve;

        public float duration = 1;

        public float scaleY = 1;

        public ParticleSystem deadFx;

        public float delayTime;

        public GameObject fxPrefab;

        public GameObject balloonFx;

        public Transform balloonPoint;

        public Vector3 offset;

        public float gravitySpeed;

        public DeathConfig()
        {
            // New instances start with an ease-in-out curve from (0,0) to (1,1) rather than a null
            // curve.
            speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }

    class IdleState : State<FlyingEnemy>
    {
        public IdleState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            // Layer 0, starting at the normalized time set through SetAnimationOffset.
            owner.animator.Play("Idle", 0, owner.animationOffset);
        }

        public override void Update()
        {
            Vector3 posOffset = new Vector3(0, 0, 0) * Time.deltaTime;

            owner.characterController.Move(posOffset);

            // Attacks requested during SideLeft/SideRight are stored rather than applied; the flag
            // is cleared before the change so the queued attack starts once.
            if (owner.pendingAttackEvent)
            {
                owner.pendingAttackEvent = false;
                hsm.ChangeState("AttackState");
            }
        }
    }

    /// <summary>
    /// Plays Move_L on layer 1 and follows the lane switch through UpdateTransform for
    /// locomotion.switchDuration seconds, then returns to Idle; SideRightState mirrors it.
    /// </summary>
    class SideLeftState : State<FlyingEnemy>
    {
        Timer timer;

        public SideLeftState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.locomotion.switchDuration, false);
        }

        public override void OnEnter()
        {
            timer.Reset();

            owner.animator.Play("Move_L", 1);
        }

        public override void Update()
        {
            timer.Update();

            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState");
            }

            // UpdateTransform still runs on the frame the timer ends, so that frame's lane
            // movement is applied as well.
            owner.UpdateTransform();
        }
    }

    class SideRightState : State<FlyingEnemy>
    {
        Timer timer;

        public SideRightState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.locomotion.switchDuration, false);
        }

        public override void OnEnter()
        {
            timer.Reset();

            owner.animator.Play("Move_R", 1);
        }

        public override void Update()
        {
            timer.Update();

            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState");
            }

            owner.UpdateTransform();
        }
    }

    /// <summary>
    /// Pushes along +z at backSpeed per second through the CharacterController with animator Speed
    /// -1, then returns to Idle; Damage is refused while this state is current.
    /// </summary>
    class BackState : State<FlyingEnemy>
    {
        Timer timer;

        public BackState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.backDuration, false);
        }

        public override void OnEnter()
        {
            timer.Reset();

            owner.animator.SetInteger("Speed", -1);
        }

        public override void OnExit()
        {
            owner.animator.SetInteger("Speed", 0);
        }

        public override void Update()
        {
            timer.Update();

            Vector3 posOffset = new Vector3(0, 0, owner.backSpeed) * Time.deltaTime;

            owner.characterController.Move(posOffset);

            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState");
            }
        }
    }

    class HurtState : State<FlyingEnemy>
    {
        public HurtState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
    }

    /// <summary>
    /// Gives the locomotion moveSpeed for moveDuration seconds and sets it back to 0 in OnExit.
    /// </summary>
    class ForwardState : State<FlyingEnemy>
    {
        Timer timer;

        public ForwardState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.moveDuration, false);
        }

        public override void Update()
        {
            timer.Update();

            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState");
            }
        }

        public override void OnEnter()
        {
            timer.Reset();

            owner.Locomotion.Speed = owner.moveSpeed;
        }

        public override void OnExit()
        {
            owner.Locomotion.Speed = 0;
        }
    }

    /// <summary>
    /// Fires Find on the main animator and on the optional findAnimator, waits for the Find-tagged
    /// state bound to layer 1 to exit, then goes Forward if CanMove was set true, else Idle.
    /// </summary>
    class FindState : State<FlyingEnemy>
    {
        public FindState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("Find");

            if (owner.findAnimator)
            {
                owner.findAnimator.gameObject.SetActive(true);

                owner.findAnimator.SetTrigger("Find");
            }
        }

        public override void Update()
        {
            if (owner.animatorStateController.IsExit(FindTagHash))
            {
                if (owner.canMove)
                {
                    hsm.ChangeState("ForwardState");
                }
                else
                {
                    hsm.ChangeState("IdleState");
                }
            }
        }

        public override void OnExit()
        {
            if (owner.findAnimator)
            {
                // The trigger is reset before the object is hidden, so a still-pending Find does
                // not fire the next time it is activated.
                owner.findAnimator.ResetTrigger("Find");

                owner.findAnimator.gameObject.SetActive(false);
            }
        }
    }

    class AttackState : State<FlyingEnemy>
    {
        float timer;

        public AttackState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            timer = 0;

            owner.animator.SetTrigger("Attack");

            owner.attackSensor.SetEnable(false);

            owner.enableAutoRotation = true;

            owner.isPreparingAttack = true;

            ParticleSystemPlayHelper.PlayFx(owner.attackFx, true);
        }

        public override void Update()
        {
            timer += Time.deltaTime;

            // The timer counts seconds from OnEnter, and isPreparingAttack limits this to one
            // Shoot per entry.
            if (timer > owner.attackValidRange.x && owner.isPreparingAttack)
            {
                owner.isPreparingAttack = false;

                Shoot();
            }

            if (timer > owner.attackValidRange.y)
            {
                hsm.ChangeState("IdleState");
            }
        }

        public override void OnExit()
        {
            owner.attackSensor.SetEnable(true);

            owner.enableAutoRotation = false;

            // A later attack needs a fresh sensor hit to set target again.
            owner.target = null;
        }

        /// <summary>
        /// Skipped while the player is boost-moving; otherwise it takes a pooled bullet,
        /// initialises it with the target, shootPoint and the player's move speed, and plays the
        /// shoot sound when an audio manager exists.
        /// </summary>
        void Shoot()
        {
            if (PlayerController.Instance.IsBoostMoving)
                return;

            GameObject bullet = GameElementController.Instance.GetFreeObject(owner.bulletPrefab);

            TargetLockBullet targetLockBullet = bullet.GetComponent<TargetLockBullet>();

            targetLockBullet.InitBullet(owner.target, owner.shootPoint, PlayerController.Instance.MoveSpeed);

            if (GameAudioManager.GetInstance())
                GameAudioManager.GetInstance().PlaySingleAudio(AudioName.ShootEnemy);
        }
    }

    /// <summary>
    /// Entered from OnGrounded; it plays deadFx, waits deathConfig.duration, spawns fxPrefab at
    /// position plus offset when one is set, and recycles through Kill.
    /// </summary>
    class DeadState : State<FlyingEnemy>
    {
        Timer timer;

        bool fxCreated;

        public DeadState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.deathConfig.duration, false);
        }

        public override void OnEnter()
        {
            timer.Reset();

            ParticleSystemPlayHelper.PlayFx(owner.deathConfig.deadFx, true);

            fxCreated = false;
        }

        public override void Update()
        {
            timer.Update();

            if (timer.IsEnd)
            {
                if (owner.deathConfig.fxPrefab)
                {
                    GameObject fx = ParticlePool.Instance.CreateFx(owner.deathConfig.fxPrefab, owner.transform.position + owner.deathConfig.offset, Quaternion.identity);
                }

                owner.Kill();
            }
        }
    }

    /// <summary>
    /// Entered from Damage on death: it plays Die, turns off the attack box and
    /// CharacterController, and arms the feet sensor. The body then falls at
    /// deathConfig.gravitySpeed per second (for example -10 gives 10 units per second) until ground
    /// contact switches to DeadState or 5 s pass and Kill is called.
    /// </summary>
    class DeadFallState : State<FlyingEnemy>
    {
        Timer timer;

        public DeadFallState(FlyingEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(5, false);
        }

        public override void OnEnter()
        {
            timer.Reset();

            owner.animator.SetTrigger("Die");

            DeathConfig config = owner.deathConfig;

            owner.feetSensor.SetEnable(true);

            owner.attackBox.SetEnable(false);

            // Disabled so the fall can write transform.position directly, without the controller's
            // collision handling.
            owner.characterController.enabled = false;

            ParticleSystemPlayHelper.PlayFx(owner.attackFx, false);

        }

        public override void Update()
        {
            DeathConfig config = owner.deathConfig;
            Vector3 posOffset = new Vector3(0, config.gravitySpeed, 0) * Time.deltaTime;

            owner.transform.position += posOffset;

            timer.Update();

            if (timer.IsEnd)
            {
                owner.Kill();
            }
        }
    }

    public float HpFillAmount
    {
        get => hpFillAmount;
        set
        {
            if (hpFillAmount == value)
                return;

            hpFillAmount = value;
        }
    }

    /// <summary>
    /// The setter recomputes the fill ratio: hp 5 with hpTotal 10 gives 0.5, values above the total
    /// clamp to 1, and hpTotal 0 gives 1.
    /// </summary>
    public float HP
    {
        get => hp;
        set
        {
            if (hp == value)
                return;

            hp = value;

            HpFillAmount = hpTotal == 0 ? 1 : Mathf.Clamp01(hp / hpTotal);
        }
    }

    public float Score
    {
        get => score;
        set
        {
            score = value;
        }
    }

    public float FeverEnergy
    {
        get => feverEnergy;
        set
        {
            if (feverEnergy == value)
                return;

            feverEnergy = value;
        }
    }

    public float Exp
    {
        get => exp;
        set
        {
            if (exp == value)
                return;

            exp = value;
        }
    }

    public bool IsDead => isDead;

    public bool IsPreparingAttack => isPreparingAttack;

    /// <summary>
    /// Resets a pooled instance for reuse. hpTotal is read from the current HP, so the spawn HP
    /// must be assigned before Init is called.
    /// </summary>
    public void Init(InitConfig config)
    {
        connectTaskType = new KPIType[] { KPIType.KillFlyingEnemy, KPIType.KillEnemy };

        pendingAttackEvent = false;

        isDead = false;

        rotationInit = false;

        locomotion.Init(config.curvySpline, config.position);

        locomotion.UpdateLocomotion();

        Vector3 startPosition = locomotion.WorldPosition;

        // The spline supplies the horizontal placement, and the spawn height comes from config.
        startPosition.y = config.position.y;

        transform.position = startPosition;

        characterController.enabled = true;

        attackBox.SetEnable(true);

        switchLaneSensor.SetEnable(true);

        feetSensor.SetEnable(false);

        hpTotal = HP;

        hpFillAmount = 1;

        UpdateInfoDisplay(false);

        hsm.ChangeState("IdleState");
    }

    void Awake()
    {
        animator = GetComponentInChildren<Animator>();

        animatorStateController = GetComponentInChildren<AnimatorStateController>();

        characterController = GetComponent<CharacterController>();

        material = animator.GetComponentInChildren<Renderer>().sharedMaterial;

        attackSensor.TriggerEnter += OnTargetInsight;

        switchLaneSensor.TriggerEnter += DoChangeLane;

        feetSensor.TriggerEnter += OnGrounded;

        hsm = new HierarchicalStateMachine(enableDebug, gameObject);

        List<IState> states = new List<IState>();

        states.Add(new IdleState(this, hsm));

        states.Add(new BackState(this, hsm));

        states.Add(new DeadState(this, hsm));

        states.Add(new AttackState(this, hsm));

        states.Add(new FindState(this, hsm));

        states.Add(new ForwardState(this, hsm));

        states.Add(new SideLeftState(this, hsm));

        states.Add(new SideRightState(this, hsm));

        states.Add(new DeadFallState(this, hsm));

        // The strings passed to ChangeState throughout this class spell these nested class names.
        hsm.Init(states, nameof(IdleState));
    }

    void Start()
    {
        // Death is tracked on layer 2, Attack and Find on layer 1; FindState depends on the
        // layer-1 binding to detect the end of Find.
        animatorStateController.BindTagLayer(DeathTagHash, 2);

        animatorStateController.BindTagLayer(AttackTagHash, 1);

        animatorStateController.BindTagLayer(FindTagHash, 1);
    }

    void Update()
    {
        hsm.Update();

        if (locomotion.WaitInit)
            locomotion.UpdateLocomotion();
    }

    void InitRotation()
    {
        if (!rotationInit && locomotion && !locomotion.WaitInit && locomotion.CurrentSpline && locomotion.CurrentSpline.IsInitialized)
        {
            transform.rotation = locomotion.GetCurrentRotationWithoutSmooth();

            rotationInit = true;
        }
    }

    /// <summary>
    /// Updates the info display.
    /// </summary>
    /// <param name="enableFill">If set to <c>true</c> enable fill.</param>
    void UpdateInfoDisplay(bool enableFill)
    {
        if (enemyInfo == null) return;

        // Shows the rounded HP and its ratio to hpTotal, with visibility following enableFill:
        // Init passes false to hide it and Damage passes true to show it. At 0 HP or less it hides
        // either way.
        if (HP > 0)
        {
            enemyInfo.HP = Mathf.RoundToInt(hp);

            enemyInfo.FillAmount = Mathf.Clamp01(hp / hpTotal);

            enemyInfo.gameObject.SetActive(enableFill);
        }
        else
        {
            enemyInfo.gameObject.SetActive(false);
        }


    }

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Player contact starts a forward move only from Idle and only after CanMove was set
            // true.
            if (hsm.CurrentStateName == "IdleState" && canMove)
                hsm.ChangeState("ForwardState");
        }
    }

    /// <summary>
    /// Reached only after DeadFallState enabled the feet sensor; disabling it here limits this to
    /// one entry into DeadState.
    /// </summary>
    void OnGrounded(Collider other)
    {
        hsm.ChangeState("DeadState");

        feetSensor.SetEnable(false);
    }

    /// <summary>
    /// Raises the find target event.
    /// </summary>
    /// <param name="obj">Object.</param>
    void OnFindTarget(Collider obj)
    {
        if (hsm.In("IdleState"))
        {
            hsm.ChangeState("FindState");
        }
    }

    /// <summary>
    /// Raises the enemy found event.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTargetInsight(Collider other)
    {
        if (isDead) return;

        if (PlayerController.Instance.IsBoostMoving)
        {
            return;
        }

        if (hsm.In("DeadState") || hsm.In("AttackState"))
            return;

        // During a lane switch the attack is queued for IdleState instead of interrupting the side
        // move.
        if (hsm.In("SideLeftState", "SideRightState"))
        {
            target = other.transform;

            pendingAttackEvent = true;

            return;
        }

        target = other.transform;

        hsm.ChangeState("AttackState");
    }

    void FaceRotation()
    {
        if (enableAutoRotation && !hsm.In("BackState") && target)
        {
            Vector3 dir = target.position - transform.position;

            dir.y = 0;

            transform.forward = -dir.normalized;
        }
    }

    void UpdateTaskData()
    {
        TaskViewModel taskViewModel = TaskViewModel.Instance;


        if (!taskViewModel)
            return;

        foreach (KPIType taskType in connectTaskType)
        {
            taskViewModel.AddData(1, taskType);
        }
    }

    void DoChangeLane(Collider other)
    {
        if (switchLane == EenemySwitchDirection.None)
            return;

        // The sensor is turned off before the neighbouring spline is checked, so if that side has
        // no lane nothing happens until SwitchLane is set again.
        switchLaneSensor.SetEnable(false);

        if (locomotion.CurrentLane.leftSpline && switchLane == EenemySwitchDirection.Left)
        {
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);

            hsm.ChangeState("SideLeftState");
        }
        else if (locomotion.CurrentLane.rightSpline && switchLane == EenemySwitchDirection.Right)
        {
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);

            hsm.ChangeState("SideRightState");
        }
    }

    /// <summary>
    /// Moves by the horizontal difference between the current position and the locomotion's new
    /// spline point: from (1,2,5) to (3,0,6) it calls Move(2,0,1), dropping y so height stays with
    /// the controller.
    /// </summary>
    void UpdateTransform()
    {
        if (locomotion.WaitInit)
        {
            locomotion.UpdateLocomotion();
        }

        Vector3 moveDelta = Vector3.zero;

        /// 平移控制
        Vector3 start = transform.position;

        // The locomotion is advanced by this frame's delta before its position is read.
        Locomotion.deltaTime = Time.deltaTime;

        Locomotion.UpdateLocomotion();

        moveDelta = Locomotion.WorldPosition - start;

        moveDelta.y = 0;

        characterController.Move(moveDelta);

    }

    public void Kill()
    {
        // The pooled object is returned at unit scale.
        transform.localScale = Vector3.one;

        EnemySpawner.Instance.RecycleEnemy(this.gameObject);
    }

    /// <summary>
    /// Called from Damage when hp drops to zero, before isDead is set. Rewards need GameData; the
    /// energy pickup and KPI update at the end run without it.
    /// </summary>
    public void Statistic()
    {
        DropController dropController = GetComponent<DropController>();

        if (dropController)
        {
            dropController.Drop();
        }

        GameData gameData = GameData.Instance;

        if (gameData)
        {
            float score = Score;

            // The local score is doubled with the probability read for FlyEnemyDoubleScore, e.g.
            // 10 becomes 20 before CalculateFloatScore.
            if (GameDataSourceModel.TestPropbilty(gameData.DataSource.GetFloatParameter(ModifyDataType.FlyEnemyDoubleScore)))
            {
                score *= 2;

                ScoreAddController.Instance.AddScoreItem(Mathf.RoundToInt(Score), string.Format("+{0}", Mathf.RoundToInt(Score)));
            }

            GameData.Instance.Score += GameData.CalculateFloatScore(score);

            gameData.Exp += Exp;

            // The kill bonus is added to gold and shown truncated to int.
            float extraCoin = gameData.DataSource.GetFloatParameter(ModifyDataType.KillEnemyExtraCoin);

            gameData.GoldNumber += extraCoin;

            if (ScoreAddController.Instance)
                ScoreAddController.Instance.AddCoinItem((int)extraCoin);

            BaseCharacterSkill baseCharacterSkill = PlayerController.Instance ? PlayerController.Instance.skillManager.CharacterSkill : null;

            if (baseCharacterSkill)
            {
                float value = gameData.DataSource.GetFloatParameter(ModifyDataType.KillEnemySkillCoolDown);

                baseCharacterSkill.ApplyCoolDownTime(value);
            }
        }

        {
            GameElementSplineMove.Instance.OnCollectEnergy(transform.position);

            UpdateTaskData();
        }
    }

    /// <summary>
    /// Sets the animation offset.
    /// </summary>
    /// <param name="offset">Offset.</param>
    public void SetAnimationOffset(float offset)
    {
        animationOffset = offset;
    }

    public void UpdateSlideTask()
    {
        TaskViewModel taskViewModel = TaskViewModel.Instance;

        if (taskViewModel && IsDead)
        {
        }
    }

    public AttackBox CurrentAttackBox => attackBox;

    public Vector3 CurrentPosition => transform.position + characterController.center;

    public bool IsValidTarget => !IsDead;

    public LaneLocomotion Locomotion => locomotion;

    public void UpdateSliceDeadTask()
    {
        TaskViewModel taskViewModel = TaskViewModel.Instance;

        if (!taskViewModel)
            return;

        foreach (KPIType taskType in sliceTaskType)
        {
            taskViewModel.AddData(1, taskType);
        }
    }

    public bool IsMoving => false;

    public bool CanMove
    {
        set
        {
            canMove = value;
        }
    }

    public EenemySwitchDirection SwitchLane
    {
        set
        {
            switchLane = value;

            // The lane sensor is enabled exactly when a direction is set.
            switchLaneSensor.SetEnable(switchLane != EenemySwitchDirection.None);
        }
    }

    /// <summary>
    /// Returns false without effect when the enemy is already dead or in BackState, otherwise true.
    /// </summary>
    public bool Damage(DamageArgs args)
    {
        if (isDead)
            return false;

        if (hsm.CurrentStateName == "BackState")
        {
            return false;
        }

        if (enableDebug)
        {
            Debug.Log("Damage", this.gameObject);
        }

        // Example: damagePoint 4 with a FemaleAttackScale of 0.5 gives 6. The result is subtracted
        // from the hp field directly, so the HP setter and HpFillAmount are not updated.
        float dmg = args.damagePoint;

        float scale = 0;

        if (GameData.Instance.DataSource.CheckHasAbility(ModifyDataType.FemaleAttackScale, ref scale))
        {
            dmg = dmg + (dmg * scale);

            enemyInfo.StartScaleAnimation();
        }

        hp -= dmg;

        UpdateInfoDisplay(true);

        // The hurt clip plays on layer 3, separate from the layers bound in Start.
        animator.Play("EnemyHurt", 3);

        if (hp <= 0)
        {
            Statistic();

            isDead = true;

            damageDirection = PlayerController.Instance.transform.forward;

            // Example: with the player facing +z and range (-15, 15), the direction ends up within
            // 15 degrees either side of +z.
            float tAngle = UnityEngine.Random.Range(damageDirectionRange.x, damageDirectionRange.y);

            Quaternion deltaRotate = Quaternion.Euler(0, tAngle, 0);

            damageDirection = deltaRotate * damageDirection;

            var audio = GameAudioManager.GetInstance();

            if (audio)
            {
            }

            ParticlePool.Instance.CreateFx(hitFx, transform.position + characterController.center, transform.rotation);

            hsm.ChangeState("DeadFallState");
        }
        else
        {
            ParticlePool.Instance.CreateFx(hitFx, transform.position + characterController.center, transform.rotation);
        }




        return true;
    }
}
