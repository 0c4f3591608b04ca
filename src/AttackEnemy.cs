/*
 * Controls one lane-running enemy: it takes hits from player attack boxes, moves along a spline
 * through LaneLocomotion and a CharacterController, and picks its behaviour with a
 * HierarchicalStateMachine built from the nested state classes below. Awake wires sensor callbacks
 * and builds the states, Init resets the per-spawn flags, HP and shield and picks a starting
 * state, and Update ticks the machine before UpdateTransform applies movement. States and
 * callbacks talk through shared owner fields such as disableLocomotion, useRealTimeLocomotion,
 * jumpMovement, MoveSpeed and enemyAttackState. Lethal paths end in Kill, which hands the object
 * back to EnemySpawner, and the enemy also pools the bullets that ShootState fires.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Gravity.DravoRo;
using FluffyUnderware.Curvy;
using Random = UnityEngine.Random;

//怪物的类型
public class AttackEnemy : MonoBehaviour, IEnemy, IEnemyGroup, IDamageable, IMoveable, ISummonable, ISlicableTarget, IDynamicGroupElement, IBulletContainer
{
    #region public fields
    //怪物的分数
    public float score = 10.0f;
    //怪物的生命值
    public float hp = 10.0f;
    public float feverEnergy = 10.0f;
    /// <summary>
    /// Added to GameData.Exp through the Exp property each time Statistic runs.
    /// </summary>
    public float exp = 1.0f;
    /// <summary>
    /// Awake replaces this through InitTaskType for every attack type except None and Tank, so the
    /// inspector value only survives for those two; UpdateTaskData adds 1 to each listed KPI.
    /// </summary>
    public KPIType[] connectTaskType;
    /// <summary>
    /// UpdateSliceDeadTask adds 1 to each KPI listed here.
    /// </summary>
    public KPIType[] sliceTaskType;
    public Vector2 dropRange;
    /// <summary>
    /// Lower and upper bound, in seconds, of the random gap between two "Emotion" triggers while an
    /// Escape enemy is boosting.
    /// </summary>
    public Vector2 emotionTimeRange = new Vector2(1.0f, 3.0f);
    //碰撞后的速度
    public float gravitySpeed = -10.0f;
    //移动的速度
    public float moveSpeed = 2;
    //移动持续时间，以超时作为结束条件
    public float moveDuration;
    //被攻击后后退速度
    public float backSpeed = 2;
    /// <summary>
    /// Timer length for both BackState and HurtState; each returns to IdleState when it runs out.
    /// </summary>
    public float backDuration = 1;
    /// <summary>
    /// Minimum gap in seconds between two damage hits that Damage accepts; hits inside the window
    /// return false before the shield or HP is touched.
    /// </summary>
    public float invincibleTime = 0.5f;
    public float laneWidth = 2;
    /// <summary>
    /// Normalized in Awake, so only its direction matters.
    /// </summary>
    public Vector3 maxDeadDirection;
    public bool femaleEnemy;
    public float faceRotationDamping = 10f;
    public float detectDistance = 1f;
    /// <summary>
    /// After an attack starts, enemyAttackState stays AttackCooling until Update has counted down
    /// this many seconds.
    /// </summary>
    public float attackCoolDownTime = 4f;
    public float tauntPropability = 0.1f;
    /// <summary>
    /// Yaw range in degrees, x as the lower bound and y as the upper, used by
    /// GetSliceAttackDamageDirection; left slices use x..0 and right slices 0..y.
    /// </summary>
    public Vector2 damageDirectionRange = new Vector2(-15f, 15f);
    public float idleSmooth = 50f;
    /// <summary>
    /// Fixed step fed to the locomotion as its deltaTime, and the length of locomotionTimer, which
    /// FaceRotation uses to blend toward targetRotation.
    /// </summary>
    public float locomotionUpdateTime = 0.25f;
    /// <summary>
    /// Supplies DeadState's duration and speed plus the particle prefab played on a perfect-attack
    /// death; its fx field holds the live instance so Kill can stop it.
    /// </summary>
    public KnockBackConfig deathConfig;
    /// <summary>
    /// Drives PerfectAttackBackState: speedCurve times speedScale becomes MoveSpeed and yScaleCurve
    /// times scaleY becomes the height of the knock-back arc.
    /// </summary>
    public KnockBackConfig perfectBackConfig;
    public AnimationCurve hurtAnimationBlend;
    public FloatingConfig floatingConfig;
    public SummomConfig summonConfig;
    public AttackConfig normalAttackConfig;
    public JumpAttackConfig jumpAttackConfig;
    public BoostAttackConfig boostAttackConfig;
    public CrashConfig crashConfig;
    public ShootConfig shootConfig;
    public JumpInConfig jumpInConfig;
    public GameObject hitFx;
    public GameObject runFxPrefab;
    public Transform runFxParent;
    public ParticleSystem attackFx;
    public GameObject dizzyFxPrefab;
    public Transform dizzyFxParent;
    public GameObject deadWreck;
    public Transform modelPoint;
    public bool forceMove;
    /// <summary>
    /// Only read in InitTaskType, where DashEnemy adds the extra rush-kill KPI for Boost enemies.
    /// </summary>
    public EnemySpawner.EnemyType enemyType;
    public bool enableDebug;
    #endregion

    #region private fields
    [Header("UI")]
    public EnemyInfoItem enemyInfo;
    /// <summary>
    /// Duration of IdleState's timer.
    /// </summary>
    public float idleAnimationChangeTime = 3;

    public Animator findAnimator;
    private Animator animator;

    /// <summary>
    /// Main behaviour switch: picks the starting state, the attack state entered by DoAttack, the
    /// damage filter in CheckIfIgnoreDamage and the KPIs in InitTaskType.
    /// </summary>
    public AttackType attackType;
    //角色是否已经死亡
    private bool isDead;
    /// <summary>
    /// Set by SetupGroupItem and cleared when FloatingState exits, so grouped enemies reject all
    /// damage until they have landed from formation.
    /// </summary>
    private bool ignoreDamage;
    public MoveType moveType;
    public LaneLocomotion locomotion;

    public GameObject normalShadow;
    public GameObject deadShadow;
    public AttackBox attackBox;
    public AttackBox deathAttackBox;
    public AttackBox closeAttackBox;
    /// <summary>
    /// While its floating flag is set, UpdateTransform does no movement; CrashState hands the
    /// knock-out flight to it and waits for floating to clear.
    /// </summary>
    public KnockOutController knockOutController;

    public SensorController attackSensor;
    public SensorController obstacleSensor;
    public SensorController moveSensor;
    public SensorController switchLaneSensor;
    public SensorController closeAttackSensor;
    /// <summary>
    /// Horizontal direction away from the hit source, or a random slice direction, recorded when a
    /// hit kills the enemy; a non-lethal hit sets it to +Z.
    /// </summary>
    private Vector3 damageDirection;
    private CharacterController characterController;
    private HierarchicalStateMachine hsm;
    /// <summary>
    /// Collider transform reported by the attack sensor; NormalAttackState clears it on exit.
    /// </summary>
    internal Transform target;
    private bool isPreparingAttack;
    private AnimatorStateController animatorStateController;
    private Shield shield;
    /// <summary>
    /// World rotation captured in Start and restored on every Init, so a recycled enemy starts
    /// facing the way the prefab was placed.
    /// </summary>
    private Quaternion rotation;
    /// <summary>
    /// Vertical displacement for the current frame only, used by UpdateTransform in place of
    /// gravity while in PerfectAttackBackState or JumpAttackState; the states write the difference
    /// between two curve samples, not an absolute height.
    /// </summary>
    private float jumpMovement;
    /// <summary>
    /// CanAttack or AttackCooling; DoAttack sets cooling and Update returns it to CanAttack once
    /// attackCoolDownTimer ends.
    /// </summary>
    internal EnemyAttackState enemyAttackState;
    /// <summary>
    /// HP at the end of Init, shield share included; the fill ratio of the info bar is hp divided
    /// by this.
    /// </summary>
    private float hpTotal;
    private float hpFillAmount;
    /// <summary>
    /// Height read in Awake; DeadState shrinks the controller for Normal enemies and Init puts this
    /// value back.
    /// </summary>
    private float characterHeight;
    private bool initFinished;
    private bool rotationInit;
    private GameObject runFx;
    /// <summary>
    /// Set when the sensor sees a target during a lane switch or jump-in, where an attack cannot
    /// start; IdleState consumes it on its next Update and calls DoAttack.
    /// </summary>
    private bool pendingAttackEvent;
    private bool canMove;
    /// <summary>
    /// When true UpdateTransform skips all spline and gravity movement; Idle, Dead, NormalAttack,
    /// JumpAttack and JumpInPrepare states set it, and their exits or later states clear it.
    /// </summary>
    internal bool disableLocomotion;
    /// <summary>
    /// Chooses DeadState's effect: true plays the deathConfig particle, false spawns the plain hit
    /// effect.
    /// </summary>
    private bool perfectAttackDead;
    /// <summary>
    /// Read by FaceRotation: true snaps to the locomotion rotation every frame, false blends toward
    /// targetRotation.
    /// </summary>
    private bool useRealTimeLocomotion;
    private EenemySwitchDirection switchLane;
    /// <summary>
    /// Hit stored by Damage when a boosting Escape enemy is struck, then replayed into
    /// knockOutController by CrashState.
    /// </summary>
    private DamageArgs knockOutDamageArgs;
    private Material material;
    /// <summary>
    /// Per bullet prefab, the queue of inactive instances parked under this enemy and ready for
    /// GetBullet.
    /// </summary>
    private Dictionary<GameObject, Queue<GameObject>> freeBulletContainer;
    /// <summary>
    /// Maps each bullet handed out by GetBullet to its prefab; RecycleBullet removes the entry.
    /// </summary>
    private Dictionary<GameObject, GameObject> aliveBulletsContainer;

    private Vector3 targetPosition;
    private Quaternion targetRotation;
    private Timer locomotionTimer;
    private Timer attackCoolDownTimer;
    private Timer invincibleTimer;
    #endregion

    #region properties and indexers
    /// <summary>
    /// Proxy for locomotion.Speed; states use negative values (MoveState) and positive ones
    /// (backSpeed, boost, death scale), and UpdateTransform moves by Speed along world +Z.
    /// </summary>
    public float MoveSpeed
    {
        get
        {
            return locomotion.Speed;
        }
        set
        {
            locomotion.Speed = value;
        }
    }

    public float HpFillAmount
    {
        get { return hpFillAmount; }
        set
        {
            if (hpFillAmount == value)
            {
                return;
            }
            hpFillAmount = value;

        }
    }

    public bool CanMove
    {
        set { canMove = value; }
    }

    /// <summary>
    /// False once dead and always false for Escape enemies.
    /// </summary>
    public bool IsValidTarget
    {
        get { return !IsDead && attackType != AttackType.Escape; }
    }

    /// <summary>
    /// Write-only; the lane-switch sensor is only enabled when a direction is set, so enemies
    /// without a direction never trigger DoChangeLane.
    /// </summary>
    public EenemySwitchDirection SwitchLane
    {
        set
        {
            switchLane = value;
            if (switchLaneSensor)
                switchLaneSensor.SetEnable(switchLane != EenemySwitchDirection.None);
        }
    }

    public bool IsMoving
    {
        // True only in the knock-back and boost states, where the enemy is being moved by speed
        // rather than standing; ordinary MoveState does not count.
        get { return hsm.In("HurtState", "PerfectAttackHurtState", "BoostingState", "PreBoostState"); }
    }
    public float HP
    {
        get { return hp; }
        // Every real change recalculates the fill ratio; for example hp 5 with hpTotal 20 gives
        // 0.25, and hpTotal 0 gives a full bar of 1 rather than dividing by zero.
        set
        {
            if (hp == value)
            {
                return;
            }
            hp = value;
            HpFillAmount = hpTotal == 0f ? 1f : Mathf.Clamp01(hp / hpTotal);
        }
    }

    public float Score
    {
        get
        {
            return score;
        }

        set
        {
            score = value;
        }
    }
    public float FeverEnergy
    {
        get
        {
            return feverEnergy;
        }

        set
        {
            if (feverEnergy == value)
            {
                return;
            }
            feverEnergy = value;
        }
    }
    public float Exp
    {
        get
        {
            return exp;
        }

        set
        {
            if (exp == value)
            {
                return;
            }
            exp = value;
        }
    }
    public bool IsDead
    {
        get
        {
            return isDead;
        }
    }
    #endregion

    #region interface methods
    /// <summary>
    /// Resets a pooled enemy for a new spawn: flags and sensors back on, HP topped up by the shield
    /// share, starting state chosen, animator layers cleared and the model placed for an optional
    /// jump-in.
    /// </summary>
    public void Init(InitConfig pConfig)
    {
        if (enemyInfo)
        {
            enemyInfo.Reset();
        }

        pendingAttackEvent = false;
        characterController.enabled = true;
        rotationInit = false;

        // Lane-switching enemies need their locomotion placed on the spline right away so
        // UpdateTransform can step it; others only record the spline.
        if (switchLane != EenemySwitchDirection.None)
        {
            locomotion.Init(pConfig.curvySpline, pConfig.position);
            disableLocomotion = false;
            locomotion.ignoreDirection = true;
        }
        else
        {
            locomotion.CurrentSpline = pConfig.curvySpline;
        }

        transform.position = pConfig.position;
        transform.localScale = Vector3.one;

        if (normalShadow && deadShadow)
        {
            normalShadow.SetActive(true);
            deadShadow.SetActive(false);
        }

        isDead = false;
        transform.rotation = rotation;
        // A fresh Timer per spawn, so an invincibility window left over from the previous life
        // does not carry into this one.
        invincibleTimer = new Timer(invincibleTime);

        if (attackSensor)
        {
            attackSensor.SetEnable(true);
        }
        // Attack and death boxes start off and are only switched on by the attack or knock-back
        // states; the close-range box starts on.
        attackBox.SetEnable(false);
        deathAttackBox.SetEnable(false);

        if (closeAttackSensor)
        {
            closeAttackSensor.SetEnable(true);
        }

        closeAttackBox.SetEnable(true);

        if (attackSensor)
        {
            var follow = attackSensor.GetComponent<FollowPlayer>();
            if (follow)
            {
                // DoAttack sets this to true while attacking; restoring it here lets a reused
                // sensor turn with the enemy again.
                follow.ignoreOwnerRotation = false;
            }
        }

        if (switchLaneSensor)
        {
            switchLaneSensor.SetEnable(true);
        }

        if (enemyInfo)
        {
            enemyInfo.gameObject.SetActive(attackType != AttackType.Escape);
        }
        // The scaled shield hit points are added to HP before hpTotal is taken, so the bar starts
        // full; for example hp 10, shiledHp 5 and shieldHpScale 2 give HP 20 and hpTotal 20.
        HP += pConfig.shiledHp * pConfig.shieldHpScale;
        hpTotal = HP;
        hpFillAmount = 1f;
        // False hides the info bar until the first accepted hit calls UpdateInfoDisplay(true).
        UpdateInfoDisplay(false);

        // Starting state, first match wins: a jump point means the jump-in sequence, Boost and
        // Escape start their run-up, and other non-summoned enemies idle; a summoned enemy keeps
        // the JumpInState that DoSummon entered.
        if (pConfig.jumpPoint)
        {
            hsm.ChangeState("JumpInPrepareState", true);
        }
        else if (attackType == AttackType.Boost || attackType == AttackType.Escape)
        {
            hsm.ChangeState("PreBoostState", true);
        }
        else if (!summonConfig.isSummoned)
        {
            hsm.ChangeState("IdleState", true);
        }
        // Undoes the height cut that DeadState applies to Normal enemies.
        characterController.height = characterHeight;

        if (attackType == AttackType.Escape)
        {
            // Escape enemies take their boost speed from the spawn config, and BoostingState
            // copies it into MoveSpeed.
            boostAttackConfig.scale = pConfig.moveSpeed;
        }

        ResetAnimator();

        shield = GetComponent<Shield>();
        if (shield)
        {
            shield.Init(pConfig.shiledHp * pConfig.shieldHpScale);
        }

        GameElementController.Instance.RegisterEnemyAnimator(animator);
        animator.gameObject.SetActive(true);
        // Runs last, after the animator object is active, so the model child can be placed at the
        // jump point or reset to the root.
        InitModelPosition(pConfig);

    }

    public AttackBox CurrentAttackBox
    {
        get { return attackBox; }
    }

    // 伤害来源自PlayerController中的各种攻击碰撞盒
    public bool Damage(DamageArgs args)
    {
        // Hits from this enemy's own boxes are ignored.
        if (args.sender == gameObject)
        {
            return false;
        }

        // A dead or grouped enemy, and one already in a back, hurt, dead or crash state, rejects
        // the hit and reports false.
        if (isDead || ignoreDamage || hsm.In("BackState", "HurtState", "DeadState", "CrashState"))
        {
            return false;
        }

        // A dizzy hit only changes state; it costs no HP and is not subject to the invincibility
        // window checked further down.
        if (!hsm.In("DizzyState") && args.additionalEffect == AdditionalEffect.DizzyAttack)
        {
            hsm.ChangeState("DizzyState", true);
            return true;
        }

        // A boosting Escape enemy is knocked out at once: the hit is kept for CrashState and
        // rewards are granted here, since CrashState ends in Kill without calling Statistic.
        if (hsm.In("BoostingState") && attackType == AttackType.Escape)
        {
            knockOutDamageArgs = args;
            hsm.ChangeState("CrashState", true);
            Statistic();
            return true;
        }

        if (enableDebug)
        {
            Debug.Log("Damage", gameObject);
        }

        if (CheckIfIgnoreDamage(args))
        {
            if (enableDebug)
            {
                Debug.Log("Damage ignored");
            }
            return false;
        }

        // Only the first accepted hit in each invincibleTime window gets through; resetting the
        // timer here restarts the window.
        if (!invincibleTimer.IsEnd)
        {
            return false;
        }

        invincibleTimer.Reset();

        // When the shield absorbs the hit, HP, the info bar and the hurt animation are left alone.
        if (shield && shield.Damage(args))
        {
            return true;
        }

        var damagePoint = args.damagePoint;
        var scale = 0f;
        // Female enemies take extra damage when the player has the matching ability; for example
        // damagePoint 4 with scale 0.5 becomes 4 + 2 = 6.
        if (femaleEnemy && GameData.Instance.DataSource.CheckHasAbility(ModifyDataType.FemaleAttackScale, ref scale))
        {
            damagePoint += damagePoint * scale;
        }

        HP -= damagePoint;

        UpdateInfoDisplay(true);

        var audioManager = GameAudioManager.GetInstance();
        if (audioManager)
        {
        }
        // Played on animator layer 3 for every accepted HP hit, lethal or not.
        animator.Play("EnemyHurt", 3);
        if (hp <= 0)
        {
            // Rewards come before isDead is set and the state changes, so drops, score and task
            // counts fire exactly once on this path.
            Statistic();
            isDead = true;

            attackBox.SetEnable(false);

            // Direction from the attacker to the enemy with the vertical part removed; slice and
            // slide attacks replace it with a random yaw around the player's facing.
            var dir = (transform.position - args.sender.transform.position).normalized;
            dir.y = 0;
            damageDirection = dir;

            if (args is DamageArgs)
            {
                var danageArgs = args as DamageArgs;
                if (danageArgs.attackType == GenericAttackType.PlayerSlide ||
                    danageArgs.attackType == GenericAttackType.LeftSliceAttack ||
                    danageArgs.attackType == GenericAttackType.RightSliceAttack)
                {
                    damageDirection = GetSliceAttackDamageDirection(danageArgs.attackType);
                }

                if (danageArgs.attackType == GenericAttackType.EnemyCollideAttack &&
                    attackType == AttackType.Normal)
                {
                    // A collision kill of a Normal enemy counts as a perfect attack on the player
                    // side.
                    PlayerController.Instance.perfectAttackController.ApplyPerfectAttack(true, true);
                }
            }

            // False makes DeadState spawn the plain hit effect instead of the perfect-attack death
            // effect.
            perfectAttackDead = false;
            hsm.ChangeState("DeadState", false);
        }
        else
        {
            damageDirection = new Vector3(0, 0, 1);
            ParticlePool.Instance.CreateFx(hitFx, transform.position + characterController
                .center, transform.rotation);
        }
        return true;
    }

    public bool IsPreparingAttack
    {
        get
        {
            return isPreparingAttack;
        }
    }

    public LaneLocomotion Locomotion
    {
        get { return locomotion; }
    }

    public Vector3 CurrentPosition
    {
        get { return transform.position + characterController.center; }
    }
    #endregion

    /// <summary>
    /// Adds 1 to each KPI in sliceTaskType; it returns without effect when no TaskViewModel
    /// instance exists.
    /// </summary>
    public void UpdateSliceDeadTask()
    {
        TaskViewModel taskModel = TaskViewModel.Instance;

        if (!taskModel)
        {
            return;
        }

        foreach (KPIType type in sliceTaskType)
        {
            taskModel.AddData(1f, type);
        }
    }

    //接口方法，当敌机结队之后，会进行该阶段紧凑方式的状态
    public void GroupDeployed(Vector3 targetPosition, Vector3 speed)
    {
        // Target and velocity must be stored before the state change, because
        // FloatingState.OnEnter reads them to work out the flight time.
        floatingConfig.targetPosition = targetPosition;
        floatingConfig.speed = speed;
        hsm.ChangeState("FloatingState", true);
    }

    /// <summary>
    /// Grouped enemies ignore damage and stop looking for targets; FloatingState's exit turns both
    /// back on.
    /// </summary>
    public void SetupGroupItem()
    {
        ignoreDamage = true;

        attackSensor.SetEnable(false);
    }

    public void ResetGravitySpeed(float speed)
    {
        gravitySpeed = speed;
    }

    #region private methods
    /// <summary>
    /// Builds everything that lasts across spawns: timers, cached components, sensor subscriptions,
    /// the state list and the bullet pools. Init only resets per-spawn values on top of this.
    /// </summary>
    void Awake()
    {
        locomotionTimer = new Timer(locomotionUpdateTime);
        maxDeadDirection.Normalize();
        animator = GetComponentInChildren<Animator>(true);
        // The animator starts disabled here; Kill re-enables it before recycling.
        animator.enabled = false;
        animatorStateController = GetComponentInChildren<AnimatorStateController>(true);
        characterController = GetComponent<CharacterController>();
        material = animator.GetComponentInChildren<Renderer>().sharedMaterial;
        attackCoolDownTimer = new Timer(attackCoolDownTime);
        // Escape enemies never subscribe, so they never attack a target they see.
        if (attackSensor && attackType != AttackType.Escape)
        {
            attackSensor.TriggerEnter += OnTargetInsight;
        }

        if (deathAttackBox)
        {
            deathAttackBox.DamageEvent += DeathAttackBox_DamagedTarget;
            deathAttackBox.damage.sender = gameObject;
            deathAttackBox.SetEnable(false);
        }

        if (closeAttackSensor)
        {
            closeAttackSensor.TriggerEnter += CloseAttack;
        }

        if (obstacleSensor)
        {
            obstacleSensor.TriggerEnter += TriggerEnter;
        }

        if (moveSensor)
        {
            moveSensor.TriggerEnter += StartMove;
        }

        if (switchLaneSensor)
        {
            switchLaneSensor.TriggerEnter += DoChangeLane;
        }

        // Each state is registered under its class name, and those names are the strings used with
        // ChangeState and In throughout this class.
        hsm = new HierarchicalStateMachine(enableDebug, gameObject);
        var list = new List<IState>();

        list.Add(new IdleState(this, hsm));
        list.Add(new MoveState(this, hsm));
        list.Add(new BackState(this, hsm));
        list.Add(new DeadState(this, hsm));
        list.Add(new NormalAttackState(this, hsm));
        list.Add(new JumpAttackState(this, hsm));
        list.Add(new PreBoostState(this, hsm));
        list.Add(new BoostingState(this, hsm));
        list.Add(new FloatingState(this, hsm));
        list.Add(new HurtState(this, hsm));
        list.Add(new JumpInState(this, hsm));
        list.Add(new PerfectAttackBackState(this, hsm));
        list.Add(new CrashState(this, hsm));
        list.Add(new DizzyState(this, hsm));
        list.Add(new SideLeftState(this, hsm));
        list.Add(new SideRightState(this, hsm));
        list.Add(new ShootState(this, hsm));
        list.Add(new JumpInPrepareState(this, hsm));
        hsm.Init(list, "IdleState");

        characterHeight = characterController.height;
        InitTaskType();

        // The locomotion advances by the fixed locomotionUpdateTime step; only UpdateTransform
        // during a lane switch swaps in the frame's deltaTime.
        Locomotion.overrideDeltaTime = true;
        Locomotion.deltaTime = locomotionUpdateTime;

        freeBulletContainer = new Dictionary<GameObject, Queue<GameObject>>();
        aliveBulletsContainer = new Dictionary<GameObject, GameObject>();
    }

    void Start()
    {
        // The tags are bound to layers so that NormalAttackState, BoostingAttackState and
        // ShootState can ask IsExit(AttackTagHash) to learn when the attack animation on layer 1
        // has finished.
        animatorStateController.BindTagLayer(DeathTagHash, 2);
        animatorStateController.BindTagLayer(AttackTagHash, 1);
        rotation = transform.rotation;
    }

    /// <summary>
    /// The state machine runs before UpdateTransform, so a state change made this frame already
    /// decides how the enemy moves this frame.
    /// </summary>
    void Update()
    {
        hsm.Update();
        UpdateTransform();
        // The cooldown only counts down while cooling; when it ends it is reset and the enemy may
        // attack again, but the attack sensor must also be re-enabled by a state exit before a new
        // target is reported.
        if (enemyAttackState == EnemyAttackState.AttackCooling)
        {
            attackCoolDownTimer.Update();
            if (attackCoolDownTimer.IsEnd)
            {
                attackCoolDownTimer.Reset();
                //怪物攻击后可以继续攻击
                enemyAttackState = EnemyAttackState.CanAttack;
            }
        }

        invincibleTimer.Update();
    }

    /// <summary>
    /// With a jump point the model child is moved to the bent spawn point and scaled like the
    /// point, and JumpInState later carries it back to the root; otherwise the model is reset onto
    /// the root and turned 180 degrees.
    /// </summary>
    void InitModelPosition(InitConfig initConfig)
    {
        var trans = animator.transform;
        if (initConfig.jumpPoint)
        {
            var pos = EnemySpawner.Instance.BendSpawnPoint(initConfig.jumpPoint.position);
            trans.position = pos;
            trans.localScale = initConfig.jumpPoint.localScale;
            // JumpInConfig is a class, so config refers to the same object and the curve chosen
            // here is the one JumpInState evaluates.
            var config = jumpInConfig;
            if(initConfig.useLocalCurve)
            {
                config.curve = initConfig.jumpCurve;
            }
            else
            {
                config.curve = EnemySpawner.Instance.gloabalJumpCurve;
            }
        }
        else
        {
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }
    }
    #region callbacks
    /// <summary>
    /// The sensor switches itself off, so the close-range attack animation triggers at most once
    /// per spawn until Init re-enables it.
    /// </summary>
    void CloseAttack(Collider obj)
    {
        closeAttackSensor.SetEnable(false);
        animator.SetTrigger("Attack");
    }

    /// <summary>
    /// Handles the death box hitting something. A living enemy goes back to Idle, an enemy already
    /// in DeadState does nothing, and an enemy marked dead but not yet in DeadState enters it with
    /// the perfect-attack death effect.
    /// </summary>
    void DeathAttackBox_DamagedTarget(GameObject target)
    {
        if (target == gameObject)
        {
            return;
        }

        if (!IsDead)
        {
            hsm.ChangeState("IdleState", true);
            return;
        }

        if (hsm.In("DeadState"))
        {
            return;
        }

        perfectAttackDead = true;
        hsm.ChangeState("DeadState", true);
    }

    /// <summary>
    /// Sets the KPIs credited by UpdateTaskData on a kill; for example a Boost enemy of type
    /// DashEnemy counts as KillEnemy and KillRushEnemy_S.
    /// </summary>
    void InitTaskType()
    {
        switch (attackType)
        {
            case AttackType.None:
                break;
            case AttackType.Normal:
                connectTaskType = new[] { KPIType.KillNormalEnemy, KPIType.KillEnemy };
                break;
            case AttackType.Tank:
                break;
            case AttackType.Jump:
                connectTaskType = new[] { KPIType.KillDefender, KPIType.KillEnemy };
                break;
            case AttackType.Boost:
                if (enemyType == EnemySpawner.EnemyType.DashEnemy) connectTaskType = new[] { KPIType.KillEnemy, KPIType.KillRushEnemy_S };
                else connectTaskType = new[] { KPIType.KillEnemy };
                break;
            case AttackType.Escape:
                connectTaskType = new[] { KPIType.KillEnemy };
                break;
            case AttackType.Shoot:
                connectTaskType = new[] { KPIType.KillEnemy, KPIType.KillNormalEnemy };
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Picks a random yaw relative to the player's facing. With the default range (-15, 15) a left
    /// slice draws from -15..0, a right slice from 0..15, and a slide from the full range, so a
    /// player facing +Z with angle 10 yields a direction 10 degrees to the right of +Z.
    /// </summary>
    Vector3 GetSliceAttackDamageDirection(GenericAttackType type)
    {
        float angle = 0f;
        if (type == GenericAttackType.LeftSliceAttack)
        {
            angle = Random.Range(damageDirectionRange.x, 0f);
        }
        else if (type == GenericAttackType.RightSliceAttack)
        {
            angle = Random.Range(0f, damageDirectionRange.y);
        }
        else
        {
            angle = Random.Range(damageDirectionRange.x, damageDirectionRange.y);
        }
        var deltaRotation = PlayerController.Instance.transform.rotation * Quaternion.Euler(new Vector3(0, angle, 0));
        return deltaRotation * Vector3.forward;
    }

    /// <summary>
    /// Snaps the root once to the spline's unsmoothed rotation as soon as the locomotion and its
    /// spline are ready; Boost and Escape enemies also show their model at that moment.
    /// </summary>
    void InitRotation()
    {
        if (!rotationInit &&
            locomotion &&
            !locomotion.WaitInit &&
            locomotion.CurrentSpline &&
            locomotion.CurrentSpline.IsInitialized)
        {
            if (attackType == AttackType.Boost || attackType == AttackType.Escape)
            {
                animator.gameObject.SetActive(true);
            }
            targetRotation = locomotion.GetCurrentRotationWithoutSmooth();
            transform.rotation = targetRotation;
            rotationInit = true;
        }
    }

    /// <summary>
    /// Applies one frame of movement through the CharacterController: a real-time spline step
    /// during lane switches, otherwise straight world-Z motion from MoveSpeed, plus either the
    /// state's jumpMovement or gravity.
    /// </summary>
    void UpdateTransform()
    {
        // Lane-switching enemies keep stepping the locomotion until it is initialised, even while
        // other movement is blocked below.
        if (switchLane != EenemySwitchDirection.None && locomotion.WaitInit)
        {
            locomotion.UpdateLocomotion();
        }

        if (knockOutController && knockOutController.floating)
        {
            return;
        }

        if (disableLocomotion || !gameObject.activeInHierarchy)
        {
            return;
        }
        Vector3 speedVector = Vector3.zero;

        if (switchLane != EenemySwitchDirection.None && hsm.In(SideLeftStateName, SideRightStateName))
        {
            var lastPosition = transform.position;

            Locomotion.deltaTime = Time.deltaTime;
            Locomotion.UpdateLocomotion();

            // The move equals the spline position change, so the controller follows the lane curve
            // while still resolving collisions.
            speedVector = Locomotion.WorldPosition - lastPosition;
        }
        else
        {
            // For example MoveSpeed -2 at a frame time of 0.02 moves 0.04 toward -Z.
            speedVector = Locomotion.Speed * Vector3.forward * Time.deltaTime;
        }

        if (hsm.In(PerfectAttackBack, JumpAttack))
        {
            speedVector.y = jumpMovement;
        }
        else
        {
            var gravity = gravitySpeed;
            // For example the default gravitySpeed of -10 at a frame time of 0.02 gives a drop of
            // 0.2 for this frame.
            speedVector.y = gravity * Time.deltaTime;
        }

        characterController.Move(speedVector);
    }

    /// <summary>
    /// Obstacle sensor callback: touching a "Block" tagged collider kills the enemy with the
    /// perfect-attack death effect, without calling Statistic, so no rewards are granted.
    /// </summary>
    void TriggerEnter(Collider other)
    {
        if (hsm.In("DeadState"))
        {
            return;
        }

        if (other.CompareTag("Block"))
        {
            perfectAttackDead = true;
            isDead = true;
            hsm.ChangeState("DeadState", true);
            return;
        }

    }


    /// <summary>
    /// A target seen during cooldown or after death is ignored. Otherwise the sensor is switched
    /// off and the attack starts now, or is deferred through pendingAttackEvent while side-stepping
    /// or jumping in.
    /// </summary>
    void OnTargetInsight(Collider targetObj)
    {
        if (enemyAttackState == EnemyAttackState.AttackCooling || IsDead)
        {
            return;
        }
        target = targetObj.transform;
        attackSensor.SetEnable(false);

        if (hsm.In("SideLeftState", "SideRightState", "JumpInPrepareState", "JumpInState"))
        {
            pendingAttackEvent = true;
            return;
        }
        DoAttack();
    }

    /// <summary>
    /// Adds 1 to each KPI in connectTaskType; called from Statistic.
    /// </summary>
    void UpdateTaskData()
    {
        TaskViewModel taskModel = TaskViewModel.Instance;

        if (!taskModel)
        {
            return;
        }

        foreach (KPIType type in connectTaskType)
        {
            taskModel.AddData(1f, type);
        }
    }

    /// <summary>
    /// Jump enemies always copy the locomotion rotation. Other enemies copy it when real-time
    /// locomotion is active, and otherwise blend toward targetRotation by the progress of
    /// locomotionTimer.
    /// </summary>
    private void FaceRotation()
    {

        if (attackType == AttackType.Jump)
        {
            transform.rotation = locomotion.LocalRotation;
            return;
        }

        if (useRealTimeLocomotion && !disableLocomotion)
        {
            transform.rotation = locomotion.LocalRotation;
        }
        else
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, locomotionTimer.NormalizedTime);
        }
    }

    /// <summary>
    /// Returns true when the hit should have no effect. Boost, skill, special-skill and collision
    /// hits always land and Boost enemies take everything; Tank enemies therefore only take those
    /// four kinds of hit, and every other enemy takes all.
    /// </summary>
    bool CheckIfIgnoreDamage(DamageArgs args)
    {
        if (args.attackType == GenericAttackType.PlayerBoost ||
            args.attackType == GenericAttackType.PlayerSpecialSkill ||
            args.attackType == GenericAttackType.PlayerSkill ||
            args.attackType == GenericAttackType.EnemyCollideAttack)
        {
            return false;
        }

        if (attackType == AttackType.Boost)
        {
            return false;
        }

        if (attackType == AttackType.Tank &&
            args.attackType != GenericAttackType.PlayerSpecialSkill)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Speed needed so the gap to the player closes over the duration. For example a gap of 20,
    /// player speed 10, duration 1 and offset 3 give -(20 - 10 - 3) / 1 = -7; the negative sign
    /// matches MoveState's convention.
    /// </summary>
    float CalculateMoveSpeed(float duration)
    {
        var playerController = PlayerController.Instance;
        var playerPosition = playerController.locomotion.WorldPosition;
        var currentPosition = locomotion.WorldPosition;

        var result = -((playerPosition - currentPosition).magnitude -
                          playerController.MoveSpeed * duration - jumpAttackConfig.offset) / duration;
        return result;
    }

    /// <summary>
    /// Chooses a lane change from which neighbours exist. If the player has no left lane, go left
    /// when the enemy can; if the player has no right lane, go right when the enemy can; otherwise
    /// the enemy moves away from its own missing side, and None results when everyone can switch
    /// both ways.
    /// </summary>
    LaneLocomotion.SwitchDirection GetSwitchDirection()
    {
        var player = PlayerController.Instance;
        var playerLocomotion = player.locomotion;
        var enemyLocomotion = locomotion;

        var direction = LaneLocomotion.SwitchDirection.None;

        // player is same to enemy
        if (!playerLocomotion.LeftLaneSwitchable)
        {
            direction = enemyLocomotion.LeftLaneSwitchable ? LaneLocomotion.SwitchDirection.Left : LaneLocomotion.SwitchDirection.None;
        }
        else if (!playerLocomotion.RightLaneSwitchable)
        {
            direction = enemyLocomotion.RightLaneSwitchable ? LaneLocomotion.SwitchDirection.Right : LaneLocomotion.SwitchDirection.None;
        }
        // enemy is same to plyer
        else if (!enemyLocomotion.LeftLaneSwitchable)
        {
            direction = LaneLocomotion.SwitchDirection.Right;
        }
        else if (!enemyLocomotion.RightLaneSwitchable)
        {
            direction = LaneLocomotion.SwitchDirection.Left;
        }
        return direction;
    }

    /// <summary>
    /// A null effect is skipped; otherwise the object is shown and played, or stopped and hidden.
    /// </summary>
    void PlayAttackFx(bool flag)
    {
        if (attackFx == null)
        {
            return;
        }
        attackFx.gameObject.SetActive(flag);
        if (flag)
        {
            attackFx.Play();
        }
        else
        {
            attackFx.Stop();
        }
    }

    /// <summary>
    /// Sends every layer above 0 to its "Null" state, then forces one animator update so the reset
    /// is applied before the next frame; the base layer is left as it is.
    /// </summary>
    void ResetAnimator()
    {
        for (int i = 1; i < animator.layerCount; i++)
        {
            animator.Play("Null", i);
        }
        animator.Update(Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Advances the locomotion by one fixed step and records the resulting pose; the timer restart
    /// lets FaceRotation blend toward the new rotation from zero.
    /// </summary>
    void UpdateTargetPosition()
    {
        Locomotion.deltaTime = locomotionUpdateTime;

        locomotionTimer.Reset();
        locomotion.UpdateLocomotion();

        targetPosition = Locomotion.WorldPosition;
        targetRotation = Locomotion.LocalRotation;
    }

    void SetEnableAttackBox(bool flag)
    {
        attackBox.SetEnable(flag);
    }

    /// <summary>
    /// The sensor is switched off first, so each spawn makes at most one lane change; if the lane
    /// has no neighbour spline on the requested side, no switch or state change happens.
    /// </summary>
    void DoChangeLane(Collider other)
    {
        if (switchLane == EenemySwitchDirection.None)
        {
            return;
        }
        switchLaneSensor.SetEnable(false);

        if (locomotion.CurrentLane.leftSpline && switchLane == EenemySwitchDirection.Left)
        {
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);

            hsm.ChangeState("SideLeftState", true);
        }
        else if (locomotion.CurrentLane.rightSpline && switchLane == EenemySwitchDirection.Right)
        {
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);

            hsm.ChangeState("SideRightState", true);
        }
    }

    /// <summary>
    /// The cooldown is restarted and the matching attack state entered for Normal, Jump, Boost and
    /// Shoot enemies; other types change nothing, so the state and cooldown flag stay as they were.
    /// </summary>
    void DoAttack()
    {
        if (attackSensor)
        {
            var follow = attackSensor.GetComponent<FollowPlayer>();
            if (follow)
            {
                follow.ignoreOwnerRotation = true;
            }
        }
        attackCoolDownTimer.Reset();
        switch (attackType)
        {
            case AttackType.Normal:
                enemyAttackState = EnemyAttackState.AttackCooling;
                hsm.ChangeState("NormalAttackState", true);
                break;
            case AttackType.Jump:
                enemyAttackState = EnemyAttackState.AttackCooling;
                hsm.ChangeState("JumpAttackState", true);
                break;
            case AttackType.Boost:
                enemyAttackState = EnemyAttackState.AttackCooling;
                // Boost enemies jump straight into the attack sub-state of the composite
                // BoostingState.
                hsm.ChangeState("BoostingState::BoostingAttackState", true);
                break;
            case AttackType.Shoot:
                enemyAttackState = EnemyAttackState.AttackCooling;
                hsm.ChangeState("ShootState", true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// "Jump" plays the pre-jump effect and "Land" the landing effect; any other message is
    /// ignored.
    /// </summary>
    public void PlayFx(string message)
    {
        if (message == "Jump")
        {
            ParticleSystemPlayHelper.PlayFx(jumpInConfig.preJumpFx, true);
        }
        else if (message == "Land")
        {
            ParticleSystemPlayHelper.PlayFx(jumpInConfig.landFx, true);
        }
    }
    #endregion

    /// <summary>
    /// Shows the rounded HP and a fill ratio clamped to 0..1, for example hp 7.6 of 20 shows 8 and
    /// 0.38; at 0 or below the bar is hidden whatever enableFill says.
    /// </summary>
    public void UpdateInfoDisplay(bool enableFill)
    {
        if (enemyInfo == null)
        {
            return;
        }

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
    /// Ends a life: resets the summon flag, marks dead and hands the object back to EnemySpawner,
    /// then stops the run and death particles and clears their handles so Init and MoveState start
    /// without them.
    /// </summary>
    public void Kill()
    {
        summonConfig.isSummoned = false;
        locomotion.gameObject.SetActive(true);
        isDead = true;
        animator.enabled = true;
        EnemySpawner.Instance.RecycleEnemy(gameObject);

        if (runFx && GameElementController.Instance)
        {
            GameElementController.Instance.StopParticle(runFx);
            runFx = null;
        }

        if (deathConfig.fx && GameElementController.Instance)
        {
            GameElementController.Instance.StopParticle(deathConfig.fx);
            deathConfig.fx = null;
        }

        if (attackType == AttackType.Boost || attackType == AttackType.Escape)
        {
            animator.gameObject.SetActive(false);
        }
    }

    public void UpdateSlideTask()
    {
        TaskViewModel taskModel = TaskViewModel.Instance;

        if (taskModel && IsDead)
        {
            switch (attackType)
            {
                case AttackType.Shoot:
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Grants kill rewards: drops, experience, extra gold, with more for Normal enemies, a skill
    /// cooldown adjustment and score, then the energy pickup at this position and the KPI counts.
    /// The GameData part is skipped when no GameData instance exists, but the energy and task steps
    /// still run.
    /// </summary>
    public void Statistic()
    {
        DropController drop = GetComponent<DropController>();
        if (drop)
        {
            drop.Drop();
        }

        var gameData = GameData.Instance;
        if (gameData)
        {
            var score = Score;
            gameData.Exp += Exp;

            var extraCoin =
                gameData.DataSource.GetFloatParameter(ModifyDataType.KillEnemyExtraCoin);
            gameData.GoldNumber += extraCoin;

            if (ScoreAddController.Instance)
            {
                // The coin item receives the amount truncated to an integer; for example 2.7 extra
                // coins show as 2.
                ScoreAddController.Instance.AddCoinItem((int)extraCoin);
            }

            if (attackType == AttackType.Normal)
            {
                var normalEnemyExtraCoin =
                    gameData.DataSource.GetFloatParameter(ModifyDataType.KillNormalEnemyExtraCoin);
                gameData.GoldNumber += normalEnemyExtraCoin;

                if (ScoreAddController.Instance)
                {
                    ScoreAddController.Instance.AddCoinItem((int)normalEnemyExtraCoin);
                }
            }

            var characterSkill = PlayerController.Instance ? PlayerController.Instance.skillManager.CharacterSkill : null;
            if (characterSkill)
            {
                var skillCD = gameData.DataSource.GetFloatParameter(ModifyDataType.KillEnemySkillCoolDown);
                characterSkill.ApplyCoolDownTime(skillCD);
            }
            GameData.Instance.Score += GameData.CalculateFloatScore(score);
        }

        GameElementSplineMove.Instance.OnCollectEnergy(transform.position);
        UpdateTaskData();
    }

    /// <summary>
    /// Places the locomotion at the summon point and picks the jump start: for example target
    /// (1,0,5) with jumpOffset (2,3,0) gives start (3,3,5), and a coin flip can mirror x to
    /// (-3,3,5).
    /// </summary>
    public void DoSummon(CurvySpline spline, Vector3 position)
    {
        locomotion.Init(spline, position);

        summonConfig.targetPosition = position;
        var scale = Random.Range(0f, 1f) < 0.5f ? 1f : -1f;
        summonConfig.startPosition = summonConfig.targetPosition + summonConfig.jumpOffset;
        summonConfig.startPosition.x *= scale;

        summonConfig.isSummoned = true;
        hsm.ChangeState("JumpInState", true);
    }

    /// <summary>
    /// Only Normal enemies whose canMove flag was set start walking when the move sensor fires.
    /// </summary>
    public void StartMove(Collider other)
    {
        if (attackType == AttackType.Normal && canMove)
        {
            hsm.ChangeState("MoveState", true);
        }
    }

    /// <summary>
    /// Reuses a parked instance of the prefab when one is queued, otherwise instantiates a new one.
    /// Either way it is recorded as alive, and because Dictionary.Add throws on a duplicate key an
    /// instance must be recycled before it can be handed out again.
    /// </summary>
    public GameObject GetBullet(GameObject prefab)
    {
        GameObject instance = null;
        if (freeBulletContainer.ContainsKey(prefab) && freeBulletContainer[prefab].Count > 0)
        {
            instance = freeBulletContainer[prefab].Dequeue();
            instance.SetActive(true);
            instance.transform.SetParent(null);
        }
        else
        {
            instance = GameObject.Instantiate(prefab);
        }

        aliveBulletsContainer.Add(instance, prefab);

        return instance;
    }

    /// <summary>
    /// Deactivates the bullet and parks it at this enemy's origin, appending it to its prefab's
    /// queue, which is created on first use, and drops it from the alive map.
    /// </summary>
    public void RecycleBullet(GameObject instance, GameObject prefab)
    {
        instance.SetActive(false);
        instance.transform.SetParent(transform, false);

        instance.transform.localPosition = Vector3.zero;

        if (freeBulletContainer.ContainsKey(prefab))
        {
            freeBulletContainer[prefab].Enqueue(instance);
        }
        else
        {
            var queue = new Queue<GameObject>();
            queue.Enqueue(instance);
            freeBulletContainer.Add(prefab, queue);
        }

        aliveBulletsContainer.Remove(instance);
    }

    /// <summary>
    /// Animator tag hashes computed once; Start binds them to layers for IsExit checks.
    /// </summary>
    static readonly int DeathTagHash = Animator.StringToHash("Death");
    static readonly int AttackTagHash = Animator.StringToHash("Attack");

    /// <summary>
    /// State names reused by UpdateTransform's In checks; they must match the class names
    /// registered in Awake.
    /// </summary>
    static readonly string PerfectAttackBack = "PerfectAttackBackState";
    static readonly string JumpAttack = "JumpAttackState";
    static readonly string SideLeftStateName = "SideLeftState";
    static readonly string SideRightStateName = "SideRightState";

    /// <summary>
    /// Standing state. Locomotion is off, so UpdateTransform does nothing here and gravity has to
    /// be applied directly.
    /// </summary>
    class IdleState : State<AttackEnemy>
    {
        Timer timer;

        public IdleState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.idleAnimationChangeTime);
        }

        public override void OnEnter()
        {
            timer.Reset();
            // Zero speed on entry stops any leftover move, back or boost speed.
            owner.MoveSpeed = 0;

            owner.disableLocomotion = true;
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }

        public override void Update()
        {
            // A target seen during a lane switch or jump-in is attacked here, before anything
            // else.
            if (owner.pendingAttackEvent)
            {
                owner.pendingAttackEvent = false;
                owner.DoAttack();
                return;
            }

            // Only Normal, Jump and Shoot enemies apply gravity while idle; other types stay where
            // they are.
            if (owner.attackType != AttackType.Normal &&
                owner.attackType != AttackType.Jump &&
                owner.attackType != AttackType.Shoot)
            {
                return;
            }
            timer.Update();
            Vector3 speedVector = Vector3.zero;

            speedVector.y = owner.gravitySpeed * Time.deltaTime;
            owner.characterController.Move(speedVector);
        }
    }

    /// <summary>
    /// Side-step to the left lane: locomotion runs in real time so UpdateTransform follows the
    /// spline, and the enemy returns to Idle when the switch time is up.
    /// </summary>
    class SideLeftState : State<AttackEnemy>
    {
        Timer timer;

        public SideLeftState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // The duration is read once, when Awake builds the states, so later changes to
            // locomotion.switchDuration do not affect this timer.
            timer = new Timer(owner.locomotion.switchDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.Play("Move_L", 1);
            owner.disableLocomotion = false;
            owner.useRealTimeLocomotion = true;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState", true);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = true;
            owner.useRealTimeLocomotion = false;
        }
    }

    /// <summary>
    /// Mirror of SideLeftState for the right lane, with the same timing and locomotion flags.
    /// </summary>
    class SideRightState : State<AttackEnemy>
    {
        Timer timer;

        public SideRightState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.locomotion.switchDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.Play("Move_R", 1);
            owner.disableLocomotion = false;
            owner.useRealTimeLocomotion = true;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState", true);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = true;
            owner.useRealTimeLocomotion = false;
        }
    }

    /// <summary>
    /// Crouches for prepareDuration before the jump-in. The controller is disabled so the root
    /// stays put while the model child sits at the jump point.
    /// </summary>
    class JumpInPrepareState : State<AttackEnemy>
    {
        Timer timer;

        public JumpInPrepareState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.jumpInConfig.prepareDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.Play("Idle_Squat", 0);

            owner.characterController.enabled = false;
            owner.disableLocomotion = true;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("JumpInState", true);
            }
        }

        public override void OnExit()
        {
            owner.animator.Play("Idle", 0);
        }
    }

    /// <summary>
    /// Moves the model child from where InitModelPosition placed it down onto the root, shaping the
    /// height with the jump curve, then hands over to the run-up or Idle.
    /// </summary>
    class JumpInState : State<AttackEnemy>
    {
        Timer timer;

        Vector3 startPosition;
        Vector3 targetPosition;

        float height;

        public JumpInState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.jumpInConfig.jumpDuration);
        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("Jump");
            owner.PlayFx("Jump");
            timer.Reset();

            startPosition = owner.animator.transform.position;
            targetPosition = owner.transform.position;
            // Height is the drop from start to root; for example start y 6 and root y 0 give 6.
            height = startPosition.y - targetPosition.y;

            var config = owner.jumpInConfig;
            config.preJumpFx.transform.position = startPosition;
            if (config.jumpTrail)
            {
                config.jumpTrail.SetActive(true);
            }
        }

        /// <summary>
        /// Re-enables the controller and locomotion that JumpInPrepareState switched off.
        /// </summary>
        public override void OnExit()
        {
            owner.disableLocomotion = false;
            owner.characterController.enabled = true;
            var config = owner.jumpInConfig;
            if (config.jumpTrail)
            {
                config.jumpTrail.SetActive(false);
            }
        }

        public override void Update()
        {
            timer.Update();
            var config = owner.jumpInConfig;
            var normalTime = timer.NormalizedTime;

            var trans = owner.animator.transform;
            var position = Vector3.Lerp(startPosition, targetPosition, normalTime);
            // Absolute height above the root: curve value times height; for example a curve value
            // of 0.5 with height 6 places the model 3 above the root.
            var y = config.curve.Evaluate(normalTime) *
                    height;
            position.y = y + targetPosition.y;
            trans.transform.position = position;
            // Blends the scale toward one, so a jump point's scale fades out as the jump nears its
            // end.
            trans.transform.localScale = Vector3.Lerp(trans.transform.localScale, Vector3.one, normalTime);

            if (timer.IsEnd)
            {
                if (owner.attackType == AttackType.Boost || owner.attackType == AttackType.Escape)
                {
                    hsm.ChangeState("PreBoostState", true);
                }
                else
                {
                    hsm.ChangeState("IdleState", true);
                }
            }
        }
    }

    /// <summary>
    /// Walks toward negative Z for moveDuration seconds with a running effect, then returns to
    /// Idle.
    /// </summary>
    class MoveState : State<AttackEnemy>
    {
        Timer timer;
        bool findOver;

        public MoveState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.moveDuration);
        }

        public override void OnEnter()
        {
            findOver = false;
            timer.Reset();
            // The integer overload excludes the upper bound, so the Speed parameter is 1 or 2.
            int i = Random.Range(1, 3);
            owner.animator.SetInteger("Speed", i);
            owner.MoveSpeed = -owner.moveSpeed;

            // A new run effect is only started when none is held, so re-entering does not stack
            // effects.
            if (!owner.runFx && GameElementController.Instance && owner.runFxPrefab && owner.runFxParent)
            {
                owner.runFx = GameElementController.Instance.PlayParticle(owner.runFxPrefab, owner.runFxParent);
            }

            owner.UpdateTargetPosition();
        }

        public override void OnExit()
        {
            owner.animator.SetInteger("Speed", 0);
            owner.MoveSpeed = 0;

            if (owner.runFx && GameElementController.Instance)
            {
                GameElementController.Instance.StopParticle(owner.runFx);
                owner.runFx = null;
            }
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState", true);
            }
        }
    }

    /// <summary>
    /// Moves backwards at backSpeed with Speed -1 in the animator until backDuration ends.
    /// </summary>
    class BackState : State<AttackEnemy>
    {
        Timer timer;

        public BackState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.backDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.SetInteger("Speed", -1);
            owner.MoveSpeed = owner.backSpeed;
        }

        public override void OnExit()
        {
            owner.animator.SetInteger("Speed", 0);
            owner.MoveSpeed = 0;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState", true);
            }
        }
    }

    /// <summary>
    /// Pushed back at backSpeed with real-time facing and no target sensing for backDuration, then
    /// Idle.
    /// </summary>
    class HurtState : State<AttackEnemy>
    {
        Timer timer;

        public HurtState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.backDuration);
        }
        public override void OnEnter()
        {
            timer.Reset();
            owner.attackSensor.SetEnable(false);
            owner.MoveSpeed = owner.backSpeed;
            owner.useRealTimeLocomotion = true;
        }
        public override void OnExit()
        {
            owner.attackSensor.SetEnable(true);
            owner.MoveSpeed = 0f;
            owner.useRealTimeLocomotion = false;
            // use previous rotation to play exit transition animation
            owner.targetRotation = owner.Locomotion.LocalRotation;
        }
        public override void Update()
        {
            timer.Update();
            var value = owner.hurtAnimationBlend.Evaluate(timer.NormalizedTime);
            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState", true);
            }
        }
    }

    /// <summary>
    /// Knock-back after a perfect attack: the enemy flies back along speed and height curves while
    /// its death box can hit others, and ends dead or idle depending on IsDead.
    /// </summary>
    class PerfectAttackBackState : State<AttackEnemy>
    {
        Timer timer;
        float lastHeight;

        public PerfectAttackBackState(AttackEnemy enemy, HierarchicalStateMachine hsm) : base(enemy, hsm)
        {
            timer = new Timer(owner.perfectBackConfig.duration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.SetTrigger("PerfectAttackHurt");
            owner.SetEnableAttackBox(false);
            owner.deathAttackBox.SetEnable(true);

            // Hits by the flying enemy are credited to the player's combo; OnExit removes the same
            // handler so it is never subscribed twice.
            owner.deathAttackBox.DamageEvent += PlayerController.Instance.comboController.DamagedTarget;

            owner.closeAttackBox.SetEnable(false);
            owner.attackSensor.SetEnable(false);
            lastHeight = 0f;
            owner.jumpMovement = 0f;
            owner.useRealTimeLocomotion = true;
        }

        public override void OnExit()
        {
            owner.deathAttackBox.DamageEvent -= PlayerController.Instance.comboController.DamagedTarget;
            owner.deathAttackBox.SetEnable(false);
            owner.attackSensor.SetEnable(true);
            owner.animator.SetTrigger("ExitHurt");
            owner.MoveSpeed = 0f;
            owner.useRealTimeLocomotion = false;
        }

        public override void Update()
        {
            timer.Update();
            var hurtVal = owner.hurtAnimationBlend.Evaluate(timer.NormalizedTime);

            var normalTime = timer.NormalizedTime;

            var speed = owner.perfectBackConfig.speedCurve.Evaluate(normalTime) * owner.perfectBackConfig.speedScale;
            owner.MoveSpeed = speed;

            var y = owner.perfectBackConfig.yScaleCurve.Evaluate(normalTime) * owner.perfectBackConfig.scaleY;
            // Only the change in height is passed on; for example samples 0.8 and then 1.1 move
            // the enemy up by 0.3 this frame.
            owner.jumpMovement = y - lastHeight;
            lastHeight = y;
            if (timer.IsEnd)
            {
                if (owner.IsDead)
                {
                    hsm.ChangeState("DeadState", true);
                }
                else
                {
                    hsm.ChangeState("IdleState", true);
                }
            }
        }
    }

    /// <summary>
    /// Death sequence: collision and boxes off, effect and shadow switched, then Kill once
    /// deathConfig.duration has passed.
    /// </summary>
    class DeadState : State<AttackEnemy>
    {
        Timer timer;

        bool deadFxPlayed;

        public DeadState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.deathConfig.duration);
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;

            timer.Reset();
            owner.characterController.enabled = false;

            if (owner.perfectAttackDead)
            {
                var config = owner.deathConfig;
                if (GameElementController.Instance && config.fxParent && config.fxPrefab)
                {
                    config.fx = GameElementController.Instance.PlayParticle(config.fxPrefab, config.fxParent);
                }
            }
            else
            {
                deadFxPlayed = false;
                ParticlePool.Instance.CreateFx(owner.hitFx, owner.transform.position + owner.characterController
                .center, owner.transform.rotation);
            }

            owner.animator.SetTrigger("Die");

            owner.closeAttackBox.SetEnable(false);
            owner.SetEnableAttackBox(false);
            owner.deathAttackBox.SetEnable(false);

            if (owner.attackType == AttackType.Normal)
            {
                // Shrinks the controller to 75 percent for Normal enemies; Init restores
                // characterHeight.
                owner.characterController.height *= 0.75f;
            }

            if (owner.normalShadow && owner.deadShadow)
            {
                owner.normalShadow.SetActive(false);
                owner.deadShadow.SetActive(true);
            }



            owner.MoveSpeed = owner.deathConfig.speedScale;

            var audioManager = GameAudioManager.GetInstance();
            if (audioManager)
            {
            }
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                owner.disableLocomotion = false;
                owner.Kill();
            }
        }
    }

    /// <summary>
    /// Stands and attacks: the attack box is live between attackDelayTime and attackEndTime, and
    /// the state ends when the attack-tagged animation exits.
    /// </summary>
    class NormalAttackState : State<AttackEnemy>
    {
        float timer;
        bool attackBoxEnabled;

        public NormalAttackState(AttackEnemy enemy, HierarchicalStateMachine hsm) : base(enemy, hsm)
        {
            timer = 0;
        }

        public override void OnEnter()
        {
            attackBoxEnabled = false;
            timer = 0;
            owner.isPreparingAttack = true;
            owner.MoveSpeed = 0;
            owner.disableLocomotion = true;
            owner.animator.SetTrigger("Attack");
        }

        public override void Update()
        {
            timer += Time.deltaTime;
            // Elapsed time is compared against the config; for example delay 0.3 and end 0.6 keep
            // the box live from just after 0.3 s to just after 0.6 s.
            if (timer > owner.normalAttackConfig.attackDelayTime &&
                !attackBoxEnabled)
            {
                owner.attackBox.SetEnable(true);
                owner.isPreparingAttack = false;
                attackBoxEnabled = true;
                owner.PlayAttackFx(true);
            }
            if (timer > owner.normalAttackConfig.attackEndTime &&
                attackBoxEnabled)
            {
                owner.attackBox.SetEnable(false);
            }

            if (owner.animatorStateController.IsExit(AttackTagHash))
            {
                timer = 0;
                hsm.ChangeState("IdleState", true);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
            owner.target = null;
            owner.attackBox.SetEnable(false);
            owner.isPreparingAttack = false;
            owner.PlayAttackFx(false);
        }
    }

    /// <summary>
    /// Jump attack: a vertical arc from the height curve with the attack box timed by
    /// normalAttackConfig's delay and end, after which it returns to Idle.
    /// </summary>
    class JumpAttackState : State<AttackEnemy>
    {
        Timer timer;
        float originalY;
        bool attackBoxEnabled;

        public JumpAttackState(AttackEnemy enemy, HierarchicalStateMachine hsm) : base(enemy, hsm)
        {
            timer = new Timer(owner.jumpAttackConfig.jumpDurationTime);
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;
            attackBoxEnabled = false;
            timer.Reset();
            owner.animator.SetTrigger("Attack");
            owner.attackBox.damage.attackType = GenericAttackType.EnemyJumpAttack;
            // Sets the lane switch duration to the jump length, which changes
            // locomotion.switchDuration for later switches as well.
            owner.locomotion.switchDuration = owner.jumpAttackConfig.jumpDurationTime;
            owner.MoveSpeed = 0f;
            var controller = owner.GetComponent<TimeScaleController>();
            if (controller != null)
            {
                controller.EnableTimeScale(true);
            }

        }

        public override void Update()
        {
            timer.Update();

            float height = owner.jumpAttackConfig.jumpHeightCurve.Evaluate(timer.NormalizedTime) *
                owner.jumpAttackConfig.yScale;
            // Like PerfectAttackBackState, only the height difference since the last frame is used
            // as jumpMovement.
            owner.jumpMovement = height - originalY;
            originalY = height;

            bool doDamage = timer.Exceed(owner.normalAttackConfig.attackDelayTime);

            if (doDamage && !attackBoxEnabled)
            {
                owner.attackBox.SetEnable(true);
                owner.isPreparingAttack = false;
                attackBoxEnabled = true;
                owner.PlayAttackFx(true);
            }

            bool doEndDamage = timer.Exceed(owner.normalAttackConfig.attackEndTime);
            if (doEndDamage && attackBoxEnabled)
            {
                owner.attackBox.SetEnable(false);

                // restore normal animation
                owner.hsm.ChangeState("IdleState", true);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
            owner.isPreparingAttack = false;
            owner.animator.Play("Idle02", 0);
            owner.SetEnableAttackBox(false);
            owner.attackBox.SetEnable(false);
            owner.animator.ResetTrigger("Attack");
            owner.PlayAttackFx(false);
        }
    }

    /// <summary>
    /// Run-up before boosting: the locomotion speed is set to preBoostSpeed and the animator state
    /// controller is paused until BoostingState takes over.
    /// </summary>
    class PreBoostState : State<AttackEnemy>
    {
        Timer timer;

        public PreBoostState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.boostAttackConfig.preBoostDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animatorStateController.enabled = false;
            owner.locomotion.Speed = owner.boostAttackConfig.preBoostSpeed;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("BoostingState", true);
            }
        }

        public override void OnExit()
        {
            owner.animatorStateController.enabled = true;
        }
    }

    /// <summary>
    /// Boost run made of two sub-states, idle and attack. It lasts boostAttackConfig.duration and
    /// then goes to DeadState, so an enemy that is not stopped first dies without Statistic.
    /// </summary>
    class BoostingState : CompositeState<AttackEnemy>
    {
        Timer timer;
        Timer motionTimer;
        bool fxEnabled;

        public BoostingState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.boostAttackConfig.duration);

            List<IState> list = new List<IState>();
            list.Add(new BoostingIdleState(owner, hsm));
            list.Add(new BoostingAttackState(owner, hsm));

            Init(list, "BoostingIdleState");
        }

        public override void OnEnter()
        {
            base.OnEnter();

            fxEnabled = false;

            timer.Reset();

            if (owner.attackType == AttackType.Boost)
            {
                // Boost enemies keep the attack box live for the whole run; Escape enemies get
                // none and only switch their run animation.
                owner.SetEnableAttackBox(true);
                owner.animator.SetInteger("Speed", 1);
            }
            else if (owner.attackType == AttackType.Escape)
            {
                int i = Random.Range(1, 3);
                owner.animator.SetInteger("Speed", i);
            }

            ResetMotionTimer();

            // Escape enemies receive this value from the spawn config in Init.
            owner.MoveSpeed = owner.boostAttackConfig.scale;
            owner.useRealTimeLocomotion = true;
        }

        public override void Update()
        {
            base.Update();
            timer.Update();
            var normalTime = timer.NormalizedTime;

            if (timer.IsEnd)
            {
                hsm.ChangeState("DeadState", true);
            }

            if (owner.attackType == AttackType.Escape)
            {
                motionTimer.Update();
                if (motionTimer.IsEnd)
                {
                    owner.animator.SetTrigger("Emotion");
                    ResetMotionTimer();
                }
            }

        }

        public override void OnExit()
        {
            base.OnExit();
            if (owner.attackType == AttackType.Boost)
            {
                owner.SetEnableAttackBox(false);
            }
            owner.MoveSpeed = 0;

            if (owner.runFx && GameElementController.Instance)
            {
                GameElementController.Instance.StopParticle(owner.runFx);
                owner.runFx = null;
            }

            owner.useRealTimeLocomotion = false;
        }

        /// <summary>
        /// Draws a new random gap within emotionTimeRange before the next "Emotion" trigger.
        /// </summary>
        void ResetMotionTimer()
        {
            motionTimer.Duration = Random.Range(owner.emotionTimeRange.x, owner.emotionTimeRange.y);
            motionTimer.Reset();
        }
    }

    /// <summary>
    /// Boost idle sub-state; enemies without an attack sensor start their attack animation and roll
    /// effect here, since no target will ever start them.
    /// </summary>
    class BoostingIdleState : State<AttackEnemy>
    {
        public BoostingIdleState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            if (!owner.attackSensor)
            {
                owner.animator.SetTrigger("Attack");
                ParticleSystemPlayHelper.PlayFx(owner.boostAttackConfig.rollFx, true);
            }
        }

        public override void OnExit()
        {
            ParticleSystemPlayHelper.PlayFx(owner.boostAttackConfig.rollFx, false);
        }

    }

    /// <summary>
    /// Boost attack sub-state: the box switches on after delayAttackDuration and the state returns
    /// to BoostingIdleState when the attack animation exits.
    /// </summary>
    class BoostingAttackState : State<AttackEnemy>
    {
        float timer;
        bool attakEnabled;

        public BoostingAttackState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
        public override void OnEnter()
        {
            timer = 0;
            attakEnabled = false;
            owner.animator.SetTrigger("Attack");
        }
        public override void Update()
        {
            timer += Time.deltaTime;
            if (timer > owner.boostAttackConfig.delayAttackDuration &&
                !attakEnabled)
            {
                attakEnabled = true;
                owner.SetEnableAttackBox(true);
            }
            // animation do not respond trigger sometime
            // insure state flow to idle
            if (owner.animatorStateController.IsExit(AttackTagHash))
            {
                hsm.ChangeState("BoostingState::BoostingIdleState", true);
            }
        }

        public override void OnExit()
        {

            owner.SetEnableAttackBox(false);
        }
    }

    /// <summary>
    /// Plays the attack, fires one bullet after delayShoot and returns to Idle when the attack
    /// animation exits.
    /// </summary>
    class ShootState : State<AttackEnemy>
    {
        Timer timer;
        bool shooted;

        public ShootState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.shootConfig.delayShoot);
        }

        public override void OnEnter()
        {

            timer.Reset();
            shooted = false;
            owner.animator.SetTrigger("Attack");
            ParticleSystemPlayHelper.PlayFx(owner.shootConfig.shootFx, true);
        }

        public override void Update()
        {
            // animation exit not trigger state change
            if (owner.animatorStateController.IsExit(AttackTagHash))
            {
                hsm.ChangeState("IdleState", true);
            }
            timer.Update();
            if (timer.IsEnd && !shooted)
            {
                Shoot();
                shooted = true;
            }
        }

        public override void OnExit()
        {
            owner.animator.ResetTrigger("Attack");
        }

        void Shoot()
        {
            ShootConfig config = owner.shootConfig;
            var bullet = owner.GetBullet(config.bulletPrefab);

            // Trails are cleared because a pooled bullet may keep the trail from its last flight
            // and would draw a streak to the new shoot point.
            var trailRenderers = bullet.GetComponentsInChildren<TrailRenderer>(true);
            foreach (var trail in trailRenderers)
            {
                trail.Clear();
            }

            var enemyBullet = bullet.GetComponent<IEnemyBullet>();
            // The enemy is passed as the bullet container and the prefab as the key, which
            // RecycleBullet needs to requeue the instance.
            enemyBullet.Init(owner.locomotion.CurrentSpline, config.shootPoint.position, Quaternion.identity, owner, config.bulletPrefab);

            var audioManager = GameAudioManager.GetInstance();
            if (audioManager)
            {
                audioManager.PlaySingleAudio(AudioName.ShootEnemy);
            }
        }
    }

    /// <summary>
    /// Formation flight after GroupDeployed: a ballistic arc whose time comes from the forward
    /// speed and acceleration, with a sideways correction toward the assigned slot; it ends on
    /// timeout or on landing.
    /// </summary>
    class FloatingState : State<AttackEnemy>
    {
        Timer timer;
        Vector3 right;
        Vector3 forward;
        Vector3 playerMoveSpeed;

        public FloatingState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.attackSensor.SetEnable(false);

            // solve floating duration
            var floatingTime = owner.floatingConfig.speed / owner.floatingConfig.forwardAcceleration;
            // Flight time along the player's forward; for example speed (0,4,-6), acceleration 3
            // and forward (0,0,1) give floatingTime (0,1.33,-2) and duration 2.
            owner.floatingConfig.duration = Math.Abs(Vector3.Dot(floatingTime, PlayerController.Instance.transform.forward));
            right = PlayerController.Instance.transform.right;
            // Absolute components keep the right axis positive, so the sideways projection below
            // does not change sign when the player turns.
            right = new Vector3(Math.Abs(right.x), 0, Math.Abs(right.z));

            timer = new Timer(owner.floatingConfig.duration);

            forward = PlayerController.Instance.transform.forward;

            // Chosen so the vertical speed is mirrored by the end; with speed.y 4 and duration 2
            // it is -4, taking the vertical speed from 4 to -4 and back to the starting height.
            owner.floatingConfig.downAcceleration = -(owner.floatingConfig.speed.y * 2f / owner.floatingConfig.duration);
            playerMoveSpeed = new Vector3(PlayerController.Instance.MoveSpeed,
                0, PlayerController.Instance.MoveSpeed);
        }

        public override void Update()
        {
            timer.Update();
            var deltaTime = Time.deltaTime;

            // forward correctness direction
            var correctVector = Vector3.Lerp(owner.transform.position, owner.floatingConfig.targetPosition,
                timer.NormalizedTime);
            correctVector -= owner.transform.position;
            // Keeps only the sideways part of the step toward targetPosition, so the forward
            // motion comes from speed alone.
            correctVector = Vector3.Dot(correctVector, right) * right;

            var forwardSpeed = Vector3.Dot(owner.floatingConfig.speed, forward) * forward;
            forwardSpeed += owner.floatingConfig.forwardAcceleration * forward * deltaTime;

            var downSpeed = Vector3.zero;
            downSpeed.y = owner.floatingConfig.speed.y + owner.floatingConfig.downAcceleration * deltaTime;
            owner.floatingConfig.speed = forwardSpeed + downSpeed;

            // The player's speed is added on x and z so the formation keeps up with a moving
            // player.
            var deltaSpeed = (owner.floatingConfig.speed + playerMoveSpeed) * deltaTime;
            deltaSpeed += correctVector;
            owner.characterController.Move(deltaSpeed);

            if (timer.IsEnd || owner.characterController.isGrounded)
            {
                hsm.ChangeState("IdleState", true);
            }
        }

        public override void OnExit()
        {
            owner.attackSensor.SetEnable(true);
            owner.ignoreDamage = false;
        }
    }

    /// <summary>
    /// Timing of the attack box window, measured from the start of the attack state.
    /// </summary>
    [Serializable]
    public class AttackConfig
    {
        public float attackDelayTime;
        public float attackEndTime;
        public AttackConfig()
        {
            attackDelayTime = 0;
            attackEndTime = 0;
        }
    }

    [Serializable]
    public class JumpAttackConfig
    {
        public AnimationCurve jumpHeightCurve;
        public float yScale;
        public float jumpDurationTime;

        /// <summary>
        /// Distance subtracted from the gap in CalculateMoveSpeed.
        /// </summary>
        public float offset = 3.0f;

        public JumpAttackConfig()
        {
            jumpHeightCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            yScale = 1f;
            jumpDurationTime = 1f;
        }

    }

    /// <summary>
    /// Settings for the run-up and boost run; scale becomes MoveSpeed while boosting and is
    /// overwritten for Escape enemies in Init.
    /// </summary>
    [Serializable]
    public class BoostAttackConfig
    {
        public GameObject explosionFx;
        public AnimationCurve boostSpeedCurve;
        public float scale;
        public float duration;
        public float preBoostDuration;
        public float fxVisibleDistance;

        public float preBoostSpeed;
        public ParticleSystem rollFx;
        public float delayAttackDuration = 0.2f;

        public BoostAttackConfig()
        {
            scale = 1.0f;
            duration = 1;
            boostSpeedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }

    /// <summary>
    /// Only forwardAcceleration comes from the inspector; the internal fields are filled in by
    /// GroupDeployed and FloatingState.OnEnter and updated each frame.
    /// </summary>
    [Serializable]
    public class FloatingConfig
    {
        public float forwardAcceleration;

        internal float downAcceleration;
        internal float duration;
        internal Vector3 targetPosition;
        internal Vector3 speed;
    }

    [Serializable]
    public class KnockBackConfig
    {
        public AnimationCurve speedCurve;
        public float duration;
        public float speedScale;

        public AnimationCurve yScaleCurve;
        public float scaleY;

        public Transform fxParent;
        public GameObject fxPrefab;

        /// <summary>
        /// Live death particle started by DeadState; Kill stops it and clears the handle.
        /// </summary>
        internal GameObject fx;

        public KnockBackConfig()
        {
            duration = 1f;
            speedScale = 1f;
            speedCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        }
    }

    [Serializable]
    public class SummomConfig
    {
        public AnimationCurve jumpCurve;
        public float jumpScale;

        public Vector3 jumpOffset;

        public float duration;

        /// <summary>
        /// Set by DoSummon and cleared by Kill; while set, Init does not force the enemy into
        /// IdleState.
        /// </summary>
        internal bool isSummoned;
        internal Vector3 targetPosition;
        internal Vector3 startPosition;
    }

    [Serializable]
    public class CrashConfig
    {
        public float duration;

        public float distanceAmount;
        public float upDuration;
        public float downPoint;
        public Vector3 offset;
    }

    [Serializable]
    public class ShootConfig
    {
        public GameObject bulletPrefab;
        public Transform shootPoint;
        public ParticleSystem shootFx;
        public float delayShoot = 0.5f;
    }

    [Serializable]
    public class JumpInConfig
    {
        public float prepareDuration;
        public float jumpDuration;

        public ParticleSystem preJumpFx;
        public ParticleSystem landFx;

        public GameObject jumpTrail;

        /// <summary>
        /// Set in InitModelPosition from the spawn config or the spawner's global curve.
        /// </summary>
        internal AnimationCurve curve;

        internal float height;
    }

    /// <summary>
    /// Knock-out of a boosting Escape enemy: the stored hit is handed to knockOutController, and
    /// Kill runs once its floating flag clears.
    /// </summary>
    class CrashState : State<AttackEnemy>
    {
        public CrashState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;
            // Both flags are set before Damage is forwarded so the knock-out controller runs with
            // them already applied.
            owner.knockOutController.ignoreDeactive = true;
            owner.knockOutController.ignoreAnimation = true;
            owner.knockOutController.Damage(owner.knockOutDamageArgs);
            owner.animator.SetTrigger("PerfectAttackHurt");

            ParticlePool.Instance.CreateFx(owner.hitFx, owner.transform.position + owner.characterController
                .center, owner.transform.rotation);


            var scoreController = ScoreAddController.Instance;
            if (scoreController)
            {
                scoreController.PlayKnockAnimation(10f);
            }
        }
        public override void Update()
        {
            if (owner.knockOutController && !owner.knockOutController.floating)
            {
                owner.disableLocomotion = false;
                owner.Kill();
            }
        }
    }

    /// <summary>
    /// Stunned: the dizzy effect plays and the attack sensor is off for as long as the state lasts,
    /// and OnExit undoes both.
    /// </summary>
    class DizzyState : State<AttackEnemy>
    {
        GameObject fxInstance;

        public DizzyState(AttackEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            if (GameElementController.Instance && owner.dizzyFxParent && owner.dizzyFxPrefab)
            {
                fxInstance = GameElementController.Instance.PlayParticle(owner.dizzyFxPrefab, owner.dizzyFxParent);
            }
            owner.attackSensor.SetEnable(false);
        }

        public override void OnExit()
        {
            if (GameElementController.Instance && fxInstance)
            {
                GameElementController.Instance.StopParticle(fxInstance);
            }

            owner.attackSensor.SetEnable(true);
        }
    }
    public enum MoveType
    {
        None,
        BackTrack,
        ForeheadTrack
    }

    /// <summary>
    /// Behaviour family of the enemy; see attackType for where each value is used.
    /// </summary>
    public enum AttackType
    {
        None,
        Normal,
        Tank,
        Jump,
        Boost,
        Escape,
        Shoot,
    }

}
