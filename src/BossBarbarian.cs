/*
 * Drives a lane-running boss through a hierarchical state machine built in Awake. The boss idles,
 * rolls in and follows the player along a spline. Whenever its attack cooldown ends within battle
 * range, it picks one of three attack patterns: blade volleys, lane spikes or a lane-locked spear
 * strike. Each pattern is a composite state with prepare, fire and wait substates that counts
 * waves and then hands control back through HandleAttackEnd or BackState. Damage lowers HP, which
 * pushes a fill ratio to listeners through NotifyPropertyChanged; at zero HP the boss passes
 * through hurt and dead states that end in Kill. Projectiles and hint markers come from a
 * per-prefab pool the boss owns; SetupBossEnemy must fill the attack table before a pattern is
 * chosen, and Init must create the invincibility timer before the first Update.
 */
using FluffyUnderware.Curvy;
using FluffyUnderware.DevTools.Extensions;
using Gravity.DravoRo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 选定角色：狂战士
/// </summary>
public class BossBarbarian : MonoBehaviour, IEnemy, ISupportCounter, IDamageable, IBossBattleElement, IBossEnemy, ISlicableTarget, IBulletContainer
{
    /// <summary>
    /// Spline follower that moves the boss. Most states rewrite its Speed every frame, and
    /// EnemyHelper applies it in Update unless disableLocomotion is set.
    /// </summary>
    public LaneLocomotion locomotion;
    /// <summary>
    /// Trigger sensor whose TriggerEnter is wired to StartMove in Awake. StartMove disables it
    /// after starting the battle, and Init enables it again for the next spawn.
    /// </summary>
    public SensorController moveSensor;

    public DropController dropController;
    public DamageArgs damage;
    public Transform[] cameraPoints;
    public Transform cameraFollowPoint;
    /// <summary>
    /// Time-scale controllers: attackTimeScale is switched on by Attack, startTimeScale for the
    /// span of TauntState, and deadTimeScale from DeadState's entry until its timer ends, which is
    /// why DeadState counts unscaled time.
    /// </summary>
    public TimeScaleController attackTimeScale;
    public TimeScaleController deadTimeScale;
    public TimeScaleController startTimeScale;

    /// <summary>
    /// Boss模型
    /// </summary>
    public GameObject bossRoot;

    /// <summary>
    /// Model shown when MoveInState begins and hidden again by Init, unlike bossRoot, which Init
    /// shows and SetBossVisible toggles.
    /// </summary>
    public GameObject modelRoot;
    public BladeAttackConfig bladeAttackConfig;
    public SpikeAttackConfig spikeAttackConfig;
    public HackAttackConfig hackAttackConfig;
    public DeadConfig deadConfig;
    public ParticleSystem hurtFx;
    public ParticleSystem rollFx;
    public ParticleSystem bladeLightFx;
    public ParticleSystem bladeLeftFx;
    public ParticleSystem lastHurtFx;

    public float cameraHoldTime = 2;
    public float tauntDuration = 2;
    /// <summary>
    /// Distance along +z from which MoveInState starts the entrance before easing back to the spawn
    /// position.
    /// </summary>
    public float moveInHeight = 30;
    public float moveInDuration = 2;
    /// <summary>
    /// Added to the player's current MoveSpeed in BackState and CounterHurtState, so the boss pulls
    /// away even while the player is moving.
    /// </summary>
    public float backForwardSpeed = 70f;
    public float boostSpeed = 30;
    public float escapeTime = 2;
    public float escapeSpeed = 60;
    /// <summary>
    /// Read in CounterHurtState as a divisor of hurtCount; it is overwritten by SetupBossEnemy, and
    /// 0 turns escaping off.
    /// </summary>
    public int escapeCount = 3;
    /// <summary>
    /// Min and max seconds of RelaxState, drawn with float Random.Range, so both ends can occur.
    /// </summary>
    public Vector2 relaxTime = new Vector2(10, 20);
    public int counterMaxCount = 10;
    public float counterTimeSpan = 0.25f;
    public float gravitySpeed = -11f;
    /// <summary>
    /// Length of the invincibility window that Damage restarts on every accepted hit.
    /// </summary>
    public float invincibleTime = 0.25f;
    public float attackCoolDownTime = 1f;
    /// <summary>
    /// Spline distance to the player that separates ForwardState, BackState and MoveState, and that
    /// decides whether an attack may start.
    /// </summary>
    public float battleDitance = 15;
    public float slowMoveSpeed = 5f;
    public bool enableDebug = false;
    public float hurtDuration = 2f;
    /// <summary>
    /// Radius of the random jitter applied around the hurt effect's authored local position on each
    /// hit.
    /// </summary>
    public float hurtFxRange = 1f;

    /// <summary>
    /// Boss死亡时金币爆炸的偏移量
    /// </summary>
    public Vector3 wreckOffset = new Vector3(0, 4, 0);

    /// <summary>
    /// HP captured in Init and used as the denominator of HpFillAmount; while it is 0, the fill
    /// stays at 1.
    /// </summary>
    internal float hpTotal;
    /// <summary>
    /// Lane spacing: the spike lanes sit at −2.5, 0 and 2.5, and lane snapping divides x by this
    /// value and rounds.
    /// </summary>
    public static readonly float RoadWidth = 2.5f;
    /// <summary>
    /// Passed to EnemyHelper.EnemyStatistic when DeadState starts, so the kill counts for both KPI
    /// types.
    /// </summary>
    internal KPIType[] connectTaskType;
    #region 音效
    /// <summary>
    /// Messages compared by PlayFx; only the Hack, Blade and BladeLeft branches start effects.
    /// </summary>
    private readonly string JumpAttackFxMsg = "JumpAttack";
    private readonly string DeadFxMsg = "Dead";
    private readonly string HackMsg = "Hack";
    private readonly string BladeMsg = "Blade";
    private readonly string BladeLeftMsg = "BladeLeft";
    #endregion
    #region 枪冲动画参数
    private static readonly int MaxVerticalShootCount = 3;
    #endregion

    #region 私有字段
    /// <summary>
    /// Pattern candidates in config order, filled by SetupBossEnemy and sampled by
    /// ChooseAttackPattern.
    /// </summary>
    private List<BossAttackPattern> attackConfig;
    /// <summary>
    /// Animator tag hashes that Start binds to layers through AnimatorStateController: Death to
    /// layer 2, and Attack, Hurt and CounterHurt to layer 1.
    /// </summary>
    private static readonly int DeathTagHash = Animator.StringToHash("Death");
    private static readonly int AttackTagHash = Animator.StringToHash("Attack");
    private static readonly int HurtTagHash = Animator.StringToHash("Hurt");
    private static readonly int CounterHurtTagHash = Animator.StringToHash("CounterHurt");
    private AnimatorStateController animatorStateController;
    private Animator animator;

    /// <summary>
    /// State machine that addresses states by class-name strings; children of composite states are
    /// addressed as "Parent::Child".
    /// </summary>
    private HierarchicalStateMachine hsm;
    private CharacterController characterController;
    /// <summary>
    /// 角色无敌计时
    /// </summary>
    private Timer invincibleTimer;
    private float hp;
    private float score;
    private float feverEnergy;
    private float exp;
    private bool isDead;
    private bool isCountered;
    private float hpFillAmount;
    /// <summary>
    /// Last chosen pattern. ChooseAttackPattern excludes it from the next draw, so with two or more
    /// patterns the same one never runs twice in a row.
    /// </summary>
    private BossAttackPattern currentAttackPattern;
    /// <summary>
    /// Count of non-lethal accepted hits, which CounterHurtState tests against escapeCount.
    /// </summary>
    private int hurtCount;
    /// <summary>
    /// Authored local position of hurtFx, cached in Start so each hit's jitter is relative to it
    /// and does not accumulate.
    /// </summary>
    private Vector3 hurtFxPosition;
    /// <summary>
    /// Cooldown between attacks, ticked only in MoveState and reset by Attack and HandleAttackEnd.
    /// </summary>
    private Timer attackCoolDownTimer;
    private List<CurvySpline> runningTimeSplineContainer;
    /// <summary>
    /// Per-pattern wave and prefab settings keyed by pattern; ChooseAttackPattern and Attack index
    /// it directly, so it must hold their keys.
    /// </summary>
    private Dictionary<BossAttackPattern, BossEnemyConfig.AttackConfig> attackConfigContainer;
    /// <summary>
    /// 空闲的Prefab
    /// </summary>
    private Dictionary<GameObject, Queue<GameObject>> freeBulletContainer;
    /// <summary>
    /// 在使用中的Prefab
    /// </summary>
    private Dictionary<GameObject, GameObject> aliveBulletsContainer;
    /// <summary>
    /// 禁止本体运动
    /// </summary>
    private bool disableLocomotion;
    #endregion

    /// <summary>
    /// Listeners receive a property name; HpFillAmount raises it, and Kill drops every subscriber
    /// by setting it to null.
    /// </summary>
    internal event Action<string> NotifyPropertyChanged;

    /// <summary>
    /// Builds the state machine. State constructors read inspector values such as durations, so the
    /// timers they create capture the values present at this point.
    /// </summary>
    private void Awake()
    {
        connectTaskType = new KPIType[] { KPIType.KillBossEnemy, KPIType.KillEnemy };
        // Built once from attackCoolDownTime; later edits to that field do not change this timer.
        attackCoolDownTimer = new Timer(attackCoolDownTime);

        animatorStateController = GetComponentInChildren<AnimatorStateController>();
        animator = GetComponentInChildren<Animator>();

        characterController = GetComponent<CharacterController>();

        freeBulletContainer = new Dictionary<GameObject, Queue<GameObject>>();
        attackConfig = new List<BossAttackPattern>();
        aliveBulletsContainer = new Dictionary<GameObject, GameObject>();

        // Each state is registered under its class name; every ChangeState string in this class
        // must match one of these.
        hsm = new HierarchicalStateMachine(enableDebug, gameObject);
        List<IState> states = new List<IState>();
        states.Add(new IdleState(this, hsm));
        states.Add(new MoveState(this, hsm));
        states.Add(new BackState(this, hsm));
        states.Add(new ForwardState(this, hsm));
        states.Add(new HurtState(this, hsm));
        states.Add(new DeadState(this, hsm));
        states.Add(new CounterHurtState(this, hsm));
        states.Add(new TauntState(this, hsm));
        states.Add(new EscapeState(this, hsm));
        states.Add(new RelaxState(this, hsm));
        states.Add(new MoveInState(this, hsm));
        states.Add(new BladeAttackState(this, hsm));
        states.Add(new SpikeAttackState(this, hsm));
        states.Add(new HackAttackState(this, hsm));
        states.Add(new HackAttackCloseState(this, hsm));
        // Starts in IdleState, which freezes locomotion until a caller moves the boss on.
        hsm.Init(states, "IdleState");
        // Entering the sensor's trigger volume begins the boss battle through StartMove.
        moveSensor.TriggerEnter += StartMove;
        runningTimeSplineContainer = new List<CurvySpline>();
    }

    private void Start()
    {
        // Binds animator tags to layers, which must happen after Awake has found the
        // AnimatorStateController.
        animatorStateController.BindTagLayer(DeathTagHash, 2);
        animatorStateController.BindTagLayer(AttackTagHash, 1);
        animatorStateController.BindTagLayer(HurtTagHash, 1);
        animatorStateController.BindTagLayer(CounterHurtTagHash, 1);

        hurtFxPosition = hurtFx.transform.localPosition;
    }

    /// <summary>
    /// Runs the current state first, then ticks invincibility, then lets EnemyHelper move the boss
    /// from the locomotion. invincibleTimer exists only after Init, so Init must come before the
    /// first frame.
    /// </summary>
    private void Update()
    {
        hsm.Update();
        invincibleTimer.Update();
        EnemyHelper.EnemyUpdateTransform(locomotion, disableLocomotion, characterController, gravitySpeed);

        // If the player dies mid-attack, HandleAttackEnd drops the attack. ChooseAttackPattern
        // returns early while the player is dead, so the boss then stays in MoveState or
        // ForwardState.
        if (PlayerController.Instance.IsDead && hsm.In("SpikeAttackState", "BladeAttackState", "HackAttackState"))
        {
            HandleAttackEnd();
        }
    }

    /// <summary>
    /// Reached when DeadState's timer ends. While the boss is escaping or relaxing it does nothing;
    /// otherwise it hands the object back to the spawner, unhooks UI listeners and returns every
    /// live bullet to the pool.
    /// </summary>
    private void Kill()
    {
        if (hsm.In("RelaxState", "EscapeState"))
        {
            return;
        }
        EnemySpawner.Instance.RecycleEnemy(gameObject);

        NotifyPropertyChanged = null;
        RecycleAliveBullet();
    }

    /// <summary>
    /// Dispatches by message string; Hack also plays the shake sound when an audio manager exists,
    /// and Blade and BladeLeft start their particle systems.
    /// </summary>
    private void PlayFx(string message)
    {
        if (message == JumpAttackFxMsg)
        {
        }
        else if (message == DeadFxMsg)
        {
        }
        else if (message == HackMsg)
        {
            hackAttackConfig.attackFx.PlayFx();
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlaySingleAudio(AudioName.BossSkillShake);
            }
        }
        else if (message == BladeMsg)
        {
            ParticleSystemPlayHelper.PlayFx(bladeLightFx);
        }
        else if (message == BladeLeftMsg)
        {
            ParticleSystemPlayHelper.PlayFx(bladeLeftFx);
        }
    }

    /// <summary>
    /// Draws the next pattern, copies its wave bounds into the matching state config and enters
    /// that pattern's state. It requires SetupBossEnemy to have filled attackConfigContainer, or
    /// the lookup below throws.
    /// </summary>
    private void ChooseAttackPattern()
    {
        if (PlayerController.Instance.IsDead)
        {
            return;
        }
        List<BossAttackPattern> patterns = new List<BossAttackPattern>();
        patterns.AddRange(attackConfig);
        // Removing the current pattern stops repeats. With a single pattern the list is empty,
        // currentAttackPattern stays, and that pattern runs again.
        patterns.Remove(currentAttackPattern);
        if (patterns.Count > 0)
        {
            // Example: with patterns Blade, Spike and Hack and the current pattern Spike,
            // Random.Range(0, 2) picks Blade or Hack with equal chance.
            int index = UnityEngine.Random.Range(0, patterns.Count);
            BossAttackPattern nextPattern = patterns[index];
            currentAttackPattern = nextPattern;
        }

        BossEnemyConfig.AttackConfig preAttckConfig = attackConfigContainer[currentAttackPattern];
        int bossLevel = 0;
        // Endless levels shift both wave bounds by the boss level. Example: config min 2 and max 4
        // at bossLevel 1 become 3 and 5; the integer Random.Range in the attack state then yields
        // 3 or 4.
        if (LevelManager.Instance.levelType == LevelType.EndlessLevel)
        {
            bossLevel = ChunkManager.Instance.bossLevel;
        }
        switch (currentAttackPattern)
        {
            case BossAttackPattern.BladeAttack:
                bladeAttackConfig.attackWaveMax = preAttckConfig.attackWaveMax + bossLevel;
                bladeAttackConfig.attackWaveMin = preAttckConfig.attackWaveMin + bossLevel;
                bladeAttackConfig.relaxDuration = preAttckConfig.bossWaveWaitTime;
                bladeAttackConfig.bulletPrefab = preAttckConfig.bulletPrefab;
                hsm.ChangeState("BladeAttackState", true);
                break;

            case BossAttackPattern.SpikeAttack:
                spikeAttackConfig.attackWaveMax = preAttckConfig.attackWaveMax + bossLevel;
                spikeAttackConfig.attackWaveMin = preAttckConfig.attackWaveMin + bossLevel;
                spikeAttackConfig.relaxDuration = preAttckConfig.bossWaveWaitTime;
                hsm.ChangeState("SpikeAttackState", true);
                break;

            // The hack pattern starts with HackAttackCloseState, which rolls toward the player
            // until within the hack battle distance. It copies no relaxDuration or bullet prefab,
            // since its states do not use them.
            case BossAttackPattern.HackAttack:
                hackAttackConfig.attackWaveMin = preAttckConfig.attackWaveMin + bossLevel;
                hackAttackConfig.attackWaveMax = preAttckConfig.attackWaveMax + bossLevel;
                hsm.ChangeState("HackAttackCloseState", true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Runs once per spawn: it does nothing without a BossBattleController; otherwise it starts the
    /// battle and disables the sensor so later contacts are ignored.
    /// </summary>
    private void StartMove(Collider other)
    {
        BossBattleController battleController = BossBattleController.Instance;
        if (battleController == null)
        {
            return;
        }
        battleController.StartBossBattle();
        moveSensor.SetEnable(false);
    }


    /// <summary>
    /// Returns every checked-out instance to its prefab's free queue, creating the queue on first
    /// use. This is the same work as RecycleBullet applied to all live entries.
    /// </summary>
    private void RecycleAliveBullet()
    {
        foreach (var item in aliveBulletsContainer)
        {
            GameObject instance = item.Key;
            GameObject prefab = item.Value;
            instance.SetActive(false);
            instance.transform.SetParent(transform, false);
            instance.transform.localPosition = Vector3.zero;
            if (freeBulletContainer.ContainsKey(prefab))
            {
                freeBulletContainer[prefab].Enqueue(instance);
            }
            else
            {
                Queue<GameObject> container = new Queue<GameObject>();
                container.Enqueue(instance);
                freeBulletContainer.Add(prefab, container);
            }
        }
        // Cleared after the loop, because removing entries during a foreach over the dictionary
        // would throw.
        aliveBulletsContainer.Clear();
    }

    /// <summary>
    /// Sets only the x of the shot centre to +roadOffset or −roadOffset. With probability
    /// intelligenceLevel it picks the player's side; otherwise it picks a side by a fair coin.
    /// Example: intelligenceLevel 0.5, a roll of 0.3 and player x 1.2 give x = 1.625.
    /// </summary>
    private void InitBladeShootPoint(ref Vector3 centerPosition)
    {
        BladeAttackConfig config = bladeAttackConfig;
        float intelligenceLevel = UnityEngine.Random.Range(0, 1f);
        if (intelligenceLevel < config.intelligenceLevel)
        {
            Transform playerTransform = PlayerController.Instance.transform;
            // A player at exactly x 0 counts as the left side and gets −roadOffset.
            if (playerTransform.position.x > 0)
            {
                centerPosition.x = config.roadOffset;
            }
            else
            {
                centerPosition.x = -config.roadOffset;
            }
        }
        else
        {
            intelligenceLevel = UnityEngine.Random.Range(0, 1f);
            if (intelligenceLevel < 0.5f)
            {
                centerPosition.x = config.roadOffset;
            }
            else
            {
                centerPosition.x = -config.roadOffset;
            }
        }
    }

    /// <summary>
    /// Takes a bullet from the pool, activates it and initialises it at position with a random z
    /// tilt from bulletAngleRange, passing the prefab so the bullet can be returned to the right
    /// queue.
    /// </summary>
    private void DoBladeShoot(Vector3 position, bool left)
    {
        BladeAttackConfig config = bladeAttackConfig;
        GameObject item = GetBullet(config.bulletPrefab);
        item.SetActive(true);
        BulletEx bullet = item.GetComponent<BulletEx>();
        float randomAngle = UnityEngine.Random.Range(config.bulletAngleRange.x, config.bulletAngleRange.y);
        // The left flag mirrors the tilt. Example: range (10, 30) with a roll of 20 gives −20°
        // when left and +20° otherwise.
        if (left)
        {
            bullet.Init(null, position, Quaternion.Euler(0, 0, -randomAngle), this, config.bulletPrefab);
        }
        else
        {
            bullet.Init(null, position, Quaternion.Euler(0, 0, randomAngle), this, config.bulletPrefab);
        }
    }

    #region Boss UI

    public void UpdateSlideTask()
    {

    }

    /// <summary>
    /// Starts the rolling entrance; this is the only shown path into MoveInState.
    /// </summary>
    public void MoveIn()
    {
        hsm.ChangeState("MoveInState", true);
    }

    #endregion

    #region Enemy UI

    public void UpdateSliceDeadTask()
    {

    }

    #endregion

    #region IBossAI

    /// <summary>
    /// Forces the blade pattern with the unadjusted config values (no endless-level bump), restarts
    /// the cooldown and turns on the attack time scale.
    /// </summary>
    public void Attack()
    {
        attackCoolDownTimer.Reset();
        attackTimeScale.EnableTimeScale(true);
        BossEnemyConfig.AttackConfig attckConfig = attackConfigContainer[BossAttackPattern.BladeAttack];
        bladeAttackConfig.attackWaveMax = attckConfig.attackWaveMax;
        bladeAttackConfig.attackWaveMin = attckConfig.attackWaveMin;
        bladeAttackConfig.relaxDuration = attckConfig.bossWaveWaitTime;
        bladeAttackConfig.bulletPrefab = attckConfig.bulletPrefab;
        hsm.ChangeState("BladeAttackState", true);
    }

    public void ChangeToMoveState()
    {
        hsm.ChangeState("MoveState", true);
    }

    /// <summary>
    /// True enters TauntState; false returns to IdleState, which freezes locomotion.
    /// </summary>
    public void StartTaunt(bool enableTaunt)
    {
        if (enableTaunt)
        {
            hsm.ChangeState("TauntState", true);
        }
        else
        {
            hsm.ChangeState("IdleState", true);
        }
    }

    #endregion

    #region IEnemy

    public AttackBox CurrentAttackBox
    {
        get { return null; }
    }

    /// <summary>
    /// Prepares a pooled boss for a new fight: stops lingering effects, registers with the battle
    /// controller, rearms the start sensor, snaps onto the given spline, hides the model until the
    /// move-in, and clears the animator layers.
    /// </summary>
    public void Init(InitConfig config)
    {
        ParticleSystemPlayHelper.PlayFx(deadConfig.deadFx, false);
        ParticleSystemPlayHelper.PlayFx(bladeLeftFx, false);
        ParticleSystemPlayHelper.PlayFx(bladeLightFx, false);
        BossBattleController.Instance.SetupBoss(this);
        moveSensor.SetEnable(true);
        // Whatever HP holds at this point becomes the full bar. The fill is set directly to 1, so
        // no change notification fires here.
        hpTotal = HP;
        hpFillAmount = 1;
        locomotion.Init(config.curvySpline, config.position);
        locomotion.UpdateLocomotion();
        transform.position = config.position;
        locomotion.ignoreDirection = true;
        // Sets the facing from the spline at once rather than easing into it, so the boss does not
        // visibly turn on spawn.
        transform.rotation = locomotion.GetCurrentRotationWithoutSmooth();
        invincibleTimer = new Timer(invincibleTime);
        isDead = false;

        bossRoot.SetActive(true);
        modelRoot.SetActive(false);

        hsm.ChangeState("IdleState", true);

        // Puts every animator layer except the base layer into the "Null" state, clearing attack,
        // hurt and death poses left from a previous life.
        for (int i = 1; i < animator.layerCount; i++)
        {
            animator.Play("Null", i);
        }
        // Undoes the transparent material that DeadState swaps in, since sharedMaterial changes
        // outlive the boss instance.
        deadConfig.renderer.sharedMaterial = deadConfig.defaultMaterial;
    }

    /// <summary>
    /// Returns false and changes nothing when the boss is dead, escaping or relaxing, when the
    /// battle has not started, or while invincible. Otherwise it subtracts damagePoint, plays hurt
    /// feedback and returns true, switching to a death state when HP reaches 0 or below.
    /// </summary>
    public bool Damage(DamageArgs args)
    {
        if (isDead)
        {
            return false;
        }
        if (hsm.In("RelaxState", "EscapeState"))
        {
            return false;
        }
        if (!BossBattleController.Instance.BossBattleStart)
        {
            return false;
        }
        // Example: with invincibleTime 0.25, a second hit 0.1 s after an accepted one is rejected;
        // the first hit's Reset started the window.
        if (!invincibleTimer.IsEnd)
        {
            return false;
        }
        invincibleTimer.Reset();
        HP -= args.damagePoint;
        // QTE and acceleration hits burst coins on every accepted hit, not only the lethal one.
        if (args.attackType == GenericAttackType.PlayerQTE || args.attackType == GenericAttackType.AccelerationAttack)
        {
            DoCoinExplode();
        }

        // Example: hurtFxRange 1 and a unit-circle sample of (0.3, −0.4) move the effect 0.3 right
        // and 0.4 down from its cached position.
        var randCircle = UnityEngine.Random.insideUnitCircle * hurtFxRange;
        hurtFx.transform.localPosition = hurtFxPosition + new Vector3(randCircle.x, randCircle.y, 0);
        ParticleSystemPlayHelper.PlayFx(hurtFx);
        animator.Play("EnemyHurt", 3);

        // Setting isDead first means CounterHurtState sees a dead boss on entry and later routes
        // to DeadState. The false argument tells ChangeState to use its non-default mode, unlike
        // the normal transitions elsewhere.
        if (HP <= 0)
        {
            isDead = true;
            if (args.attackType == GenericAttackType.PlayerQTE || args.attackType == GenericAttackType.AccelerationAttack)
            {
                hsm.ChangeState("CounterHurtState", false);
            }
            else
            {
                hsm.ChangeState("HurtState", false);
            }
        }
        else
        {
            // Counts only non-lethal hits; CounterHurtState uses the count to decide on an escape.
            hurtCount++;
            GameAudioManager manager = GameAudioManager.GetInstance();
            if (manager)
            {
            }
        }
        return true;
    }

    /// <summary>
    /// Bursts coins at wreckOffset above the boss; it does nothing when no GameElementSplineMove
    /// instance exists.
    /// </summary>
    public void DoCoinExplode()
    {
        GameElementSplineMove move = GameElementSplineMove.Instance;
        if (move)
        {
            move.ApplyBigCoinExplode(wreckOffset, transform, true);
        }
    }

    /// <summary>
    /// Common exit of the spike and blade patterns, also used by ResetBossAI and the player-death
    /// check. It restarts the cooldown, then chases in ForwardState when the player is beyond
    /// battleDitance or follows in MoveState.
    /// </summary>
    public void HandleAttackEnd()
    {
        attackCoolDownTimer.Reset();
        float distanceToPlayer = CurvySplineHelper.DistanceBetweenTarget(locomotion, PlayerController.Instance.locomotion);
        if (distanceToPlayer > battleDitance)
        {
            hsm.ChangeState("ForwardState", true);
        }
        else
        {
            hsm.ChangeState("MoveState", true);
        }
    }

    public IEnemy EnemyInstance
    {
        get { return this; }
    }

    public Transform EnemyTransform
    {
        get { return transform; }
    }

    public LaneLocomotion Locomotion
    {
        get { return locomotion; }
    }

    #endregion

    #region IBossEnemy

    /// <summary>
    /// Disabling the CharacterController along with the model means a hidden boss neither collides
    /// nor renders.
    /// </summary>
    public void SetBossVisible(bool visible)
    {
        characterController.enabled = visible;
        bossRoot.SetActive(visible);
    }

    /// <summary>
    /// Loads a boss config: it rebuilds the pattern list and lookup, copies the escape and relax
    /// settings, and registers the boss with the player's attack controller. A null or destroyed
    /// config leaves everything unchanged.
    /// </summary>
    public void SetupBossEnemy(BossEnemyConfig config)
    {
        if (!config)
        {
            return;
        }
        if (attackConfigContainer == null)
        {
            attackConfigContainer = new Dictionary<BossAttackPattern, BossEnemyConfig.AttackConfig>();
        }
        else
        {
            attackConfigContainer.Clear();
        }
        // Needs at least one entry in attackPatterns. Seeding the current pattern with the first
        // entry means the first draw skips it whenever there are several patterns.
        currentAttackPattern = config.attackPatterns[0].attackPattern;
        escapeCount = config.escapeCount;
        escapeTime = config.escapeDuration;
        relaxTime = config.relaxTimeRange;
        attackConfig.Clear();
        foreach (BossEnemyConfig.AttackConfig item in config.attackPatterns)
        {
            attackConfig.Add(item.attackPattern);
            // Dictionary.Add throws on a repeated attack pattern, so each pattern may appear once
            // per config.
            attackConfigContainer.Add(item.attackPattern, item);
        }
        PlayerController.Instance.attackController.RegisterBossEnemy(gameObject);
    }

    /// <summary>
    /// Does nothing once dead. Otherwise it clears layers 1 through layerCount−2 to "Null", leaving
    /// the base and last layers playing, then ends the current attack through HandleAttackEnd.
    /// </summary>
    public void ResetBossAI()
    {
        if (isDead)
        {
            return;
        }

        int count = animator.layerCount;
        for (int i = 1; i < count - 1; i++)
        {
            animator.Play("Null", i);
        }

        HandleAttackEnd();
    }

    #endregion

    #region IBulletContainer 子弹对象池

    /// <summary>
    /// Reuses a queued instance of the prefab when one exists, reactivating it and detaching it
    /// from the boss; otherwise it instantiates a new one. Either way the instance is recorded as
    /// live, so a repeated checkout of the same instance would throw.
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
            instance = Instantiate(prefab);
        }
        aliveBulletsContainer.Add(instance, prefab);
        return instance;
    }

    /// <summary>
    /// Deactivates the instance, parks it under the boss at local origin and enqueues it under
    /// prefab. Removing an instance that is not live is ignored.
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
            Queue<GameObject> container = new Queue<GameObject>();
            container.Enqueue(instance);
            freeBulletContainer.Add(prefab, container);
        }
        aliveBulletsContainer.Remove(instance);
    }

    #endregion

    #region IDamageable

    /// <summary>
    /// Boss模型移动
    /// </summary>
    public float MoveSpeed
    {
        // Proxies the locomotion speed, so MoveState's entry and direct locomotion.Speed writes
        // elsewhere change the same value.
        get
        {
            return locomotion.Speed;
        }
        set
        {
            locomotion.Speed = value;
        }
    }

    public float HP
    {
        get { return hp; }
        // An unchanged value returns early, so neither the fill nor its notification is
        // recomputed.
        set
        {
            if (hp == value)
            {
                return;
            }
            hp = value;
            // Example: hpTotal 1000 and hp 250 give a fill of 0.25; overkill to −50 clamps to 0.
            HpFillAmount = hpTotal == 0 ? 1 : Mathf.Clamp01(hp / hpTotal);
        }
    }

    public float Score
    {
        get { return score; }
        set
        {
            if (score == value)
            {
                return;
            }
            score = value;
        }
    }

    public float FeverEnergy
    {
        get { return feverEnergy; }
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
        get { return exp; }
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
        get { return isDead; }
    }

    #endregion

    #region IBossBattleElement

    /// <summary>
    /// Raises NotifyPropertyChanged with "HpFillAmount" only when the value actually changes.
    /// </summary>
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
            if (NotifyPropertyChanged != null)
            {
                NotifyPropertyChanged("HpFillAmount");
            }
        }
    }

    /// <summary>
    /// Exposes the internal event's delegate through the interface as a property, so the battle UI
    /// can subscribe by assignment.
    /// </summary>
    Action<string> IBossBattleElement.NotifyPropertyChanged
    {
        get { return NotifyPropertyChanged; }
        set { NotifyPropertyChanged = value; }
    }

    public float CameraHoldTime
    {
        get { return cameraHoldTime; }
    }

    public float TauntDuration
    {
        get { return tauntDuration; }
    }

    public Transform CameraFollowPoint
    {
        get { return cameraFollowPoint; }
    }

    public Transform[] CameraPoints
    {
        get { return cameraPoints; }
    }

    #endregion

    #region ISupportCounter

    public bool IsPreparingAttack
    {
        get { return false; }
    }

    public IDamageable DamageInstance
    {
        get { return this; }
    }

    public int CounterMaxCount
    {
        get { return counterMaxCount; }
    }

    public float CounterTimeSpan
    {
        get { return counterTimeSpan; }
    }

    public CounterInputType InputType
    {
        get { return CounterInputType.MultipleTouch; }
    }

    public bool IsCountered
    {
        get { return isCountered; }
        set
        {
            if (isCountered == value)
            {
                return;
            }
            isCountered = value;
        }
    }

    public void OnCounterStart()
    {
    }

    public void OnCounterEnd(bool success)
    {
    }

    #endregion

    #region ISlicableTarget

    public Vector3 CurrentPosition
    {
        // Adds the controller's local center offset to the world position without applying
        // rotation or scale.
        get { return transform.position + characterController.center; }
    }

    public bool IsValidTarget
    {
        // Matches Damage's gates: a relaxing, escaping or dead boss is not offered as a target.
        get { return !hsm.In("RelaxState", "EscapeState") && !isDead; }
    }

    #endregion

    #region State
    /// <summary>
    /// Inspector settings for the spike pattern. relaxDuration and the wave bounds are overwritten
    /// by ChooseAttackPattern; the internal fields hold per-run wave progress.
    /// </summary>
    [Serializable]
    public class SpikeAttackConfig
    {
        public GameObject bulletPrefab;
        public Transform shootPoint;
        public float prepareDuration;
        public float attackDuration;
        public float relaxDuration;
        public int attackWaveMin;
        public int attackWaveMax;
        /// <summary>
        /// Exclusive upper bound of the lanes fired per wave: 3 gives 1 or 2 lanes.
        /// </summary>
        public int attackRoadCount = 3;

        [Header("Lock player probability")]
        [Range(0, 1f)]
        public float intelligenceLevel = 0.5f;

        /// <summary>
        /// Waves fired so far in the current run; DoSpikeAttackState increments it on entry.
        /// </summary>
        internal int currentWaveCount;

        internal int runningTimeWaveMax;
    }

    /// <summary>
    /// Inspector settings for the blade pattern; relaxDuration, the wave bounds and bulletPrefab
    /// are overwritten by ChooseAttackPattern or Attack.
    /// </summary>
    [Serializable]
    public class BladeAttackConfig
    {
        public GameObject bulletPrefab;
        public Transform shootPoint;
        public float prepareDuration;
        public float leftAttackDuration;
        public float rightAttackDuration;
        public float relaxDuration;
        public Vector2 bulletAngleRange;
        public ParticleSystem attackFx;
        public ParticleSystem prepareFx;
        public int attackWaveMin;
        public int attackWaveMax;

        /// <summary>
        /// 当以roadOffset为绝对值向两条路分散弹幕
        /// </summary>
        public float roadOffset = 1.625f;

        /// <summary>
        /// 当玩家身处左侧或右侧时，朝右或朝左增加弹幕
        /// </summary>
        [Header("Lock player probability")]
        [Range(0, 1f)]
        public float intelligenceLevel = 0.5f;

        internal int currentWaveCount;

        internal int runningTimeWaveMax;

        /// <summary>
        /// Shot centre chosen for the first volley of a wave, reused by RightBladeAttackState so
        /// both volleys of a wave leave from the same side.
        /// </summary>
        internal Vector3 cachedPosition;
    }

    /// <summary>
    /// Inspector settings for the spear strike; the internal fields carry the attack count, the
    /// locked lane and the pooled hint between its substates.
    /// </summary>
    [Serializable]
    public class HackAttackConfig
    {
        public float modelAngle;
        public float modelResumeSpeed;
        public float forwardSpeed;
        public float prepareDuration;
        /// <summary>
        /// 锁定玩家的时间点
        /// </summary>
        public float lockTimePoint;
        public float attackDuration;
        /// <summary>
        /// 攻击点
        /// </summary>
        public float shootTimePoint;
        /// <summary>
        /// 攻击动画时间点
        /// </summary>
        public float animationPoint;
        public GameObject spearBullet;
        public Transform shootPoint;
        public GameObject attackHint;
        public float hintFollowSpeed;
        public Vector3 hintOffset;
        public Vector3 startHintOffset;
        public float battleDistance = 12;
        public AttackBox attackBox;
        public FxPositionController attackFx;
        public ParticleSystem prepareFx;
        public int attackWaveMin;
        public int attackWaveMax;
        /// <summary>
        /// Strikes made in the current run; DoHackAttackState increments it on entry.
        /// </summary>
        internal int attckCount;

        internal int runningTimeWaveMax;

        /// <summary>
        /// Lane x snapped at lockTimePoint; DoHackAttackState reads it to choose the model's yaw.
        /// </summary>
        internal float lockedRoad;

        /// <summary>
        /// Hint taken from the pool by HackAttackState and shared with its substates; it is null
        /// outside that state.
        /// </summary>
        internal GameObject hintInstance;
    }

    /// <summary>
    /// Times in deadConfig are seconds on DeadState's unscaled timer, measured from entering that
    /// state.
    /// </summary>
    [Serializable]
    public class DeadConfig
    {
        /// <summary>
        /// 战斗统计显示时机
        /// </summary>
        public float statisticPoint;
        /// <summary>
        /// 透明显示时机
        /// </summary>
        public float transparentPoint;
        public float deadDuration = 2;
        public Material defaultMaterial;
        public Material transparentMaterial;
        public SkinnedMeshRenderer renderer;
        public ParticleSystem deadFx;
    }
    /// <summary>
    /// Holding state: locomotion is frozen for as long as it lasts.
    /// </summary>
    private class IdleState : State<BossBarbarian>
    {
        public IdleState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }
    }

    /// <summary>
    /// Rolling entrance: it shows the model, jumps the boss forward along z and eases it back to
    /// where it stood, with locomotion off so the spline does not fight the lerp. This state's own
    /// code never leaves it.
    /// </summary>
    private class MoveInState : State<BossBarbarian>
    {
        private float targetZ;
        private Timer timer;
        private Vector3 startPosition;
        private Vector3 targetPosition;
        public MoveInState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // The duration is read once here in Awake; later changes to moveInDuration are not
            // seen.
            timer = new Timer(owner.moveInDuration);
        }

        public override void OnEnter()
        {
            owner.modelRoot.SetActive(true);
            owner.disableLocomotion = true;
            targetZ = owner.transform.position.z;
            targetPosition = owner.transform.position;
            // Example: standing at z 100 with moveInHeight 30, the boss appears at z 130 and eases
            // back to z 100 over moveInDuration.
            owner.transform.position += new Vector3(0, 0, owner.moveInHeight);
            startPosition = owner.transform.position;
            owner.animator.SetTrigger("Roll");
            timer.Reset();
            ParticleSystemPlayHelper.PlayFx(owner.rollFx);
        }

        public override void Update()
        {
            timer.Update();
            owner.transform.position = Vector3.Lerp(startPosition, targetPosition, timer.NormalizedTime);
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
            ParticleSystemPlayHelper.PlayFx(owner.rollFx, false);
        }
    }

    /// <summary>
    /// Follows the player and decides when to attack: it matches the player's speed up to
    /// MoveSpeedBake, straightens the model, and once the cooldown ends either chases or starts a
    /// new pattern.
    /// </summary>
    private class MoveState : State<BossBarbarian>
    {
        public MoveState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.disableLocomotion = false;
            owner.MoveSpeed = PlayerController.Instance.MoveSpeedBake;
            owner.animator.SetInteger("Speed", 1);
        }

        public override void Update()
        {
            float speed = PlayerController.Instance.MoveSpeed;
            // Example: a player boosting to 40 with MoveSpeedBake 25 gives the boss speed 25, so
            // boosts let the player gain on it.
            float clampedSpeed = Mathf.Clamp(speed, 0, PlayerController.Instance.MoveSpeedBake);
            owner.locomotion.Speed = clampedSpeed;
            var targetRotation = owner.bossRoot.transform;
            HackAttackConfig config = owner.hackAttackConfig;
            // Eases any yaw left from the spear strike back to straight, at a rate set by
            // modelResumeSpeed.
            targetRotation.localRotation = Quaternion.Lerp(targetRotation.localRotation, Quaternion.identity, config.modelResumeSpeed * Time.deltaTime);

            owner.attackCoolDownTimer.Update();
            if (owner.attackCoolDownTimer.IsEnd)
            {
                float distanceToPlayer = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
                if (distanceToPlayer > owner.battleDitance)
                {
                    hsm.ChangeState("ForwardState", true);
                }
                else
                {
                    owner.ChooseAttackPattern();
                }
            }
        }
    }

    /// <summary>
    /// Stops the boss and plays the taunt under startTimeScale; leaving the state restores time
    /// through OnExit.
    /// </summary>
    private class TauntState : State<BossBarbarian>
    {
        public TauntState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("StartTaunt");
            owner.locomotion.Speed = 0;
            owner.startTimeScale.EnableTimeScale(true);
        }

        public override void OnExit()
        {
            owner.startTimeScale.EnableTimeScale(false);
        }
    }

    /// <summary>
    /// Retreat after a spear run: it rolls at backForwardSpeed plus the player's speed until the
    /// spline distance exceeds battleDitance, then resumes following.
    /// </summary>
    private class BackState : State<BossBarbarian>
    {
        public BackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("RollBack");
            owner.locomotion.Speed = owner.backForwardSpeed;
        }

        public override void Update()
        {
            owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;
            HackAttackConfig config = owner.hackAttackConfig;
            Transform targetRotation = owner.bossRoot.transform;
            targetRotation.localRotation = Quaternion.Lerp(targetRotation.localRotation, Quaternion.identity, config.modelResumeSpeed * Time.deltaTime);

            float distanceToPlayer = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
            if (distanceToPlayer > owner.battleDitance)
            {
                hsm.ChangeState("MoveState", true);
            }
        }

        public override void OnExit()
        {
            owner.animator.SetTrigger("ExitRoll");
        }
    }

    /// <summary>
    /// Stops the boss on the spline and plays the reverse walk until the reported distance drops
    /// below battleDitance, then hands back to MoveState.
    /// </summary>
    private class ForwardState : State<BossBarbarian>
    {
        public ForwardState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.animator.SetInteger("Speed", -1);
            owner.locomotion.Speed = 0;
        }

        public override void OnExit()
        {
            owner.animator.SetInteger("Speed", 1);
        }

        public override void Update()
        {
            float distanceToPlayer = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
            if (distanceToPlayer < owner.battleDitance)
            {
                hsm.ChangeState("MoveState", true);
            }
        }
    }

    /// <summary>
    /// Knock-back after a QTE or acceleration hit. It shakes the camera and, when the boss is dead,
    /// plays the death effect and stops the battle ticks; once far enough away it moves on to
    /// dying, escaping or following.
    /// </summary>
    private class CounterHurtState : State<BossBarbarian>
    {
        public CounterHurtState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("Hurt");
            owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;
            ParticleSystemPlayHelper.PlayFx(owner.hurtFx);
            if (CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
            }
            if (owner.isDead)
            {
                ParticleSystemPlayHelper.PlayFx(owner.deadConfig.deadFx);
                BossBattleController.Instance.DisableTicks();
            }
        }

        public override void OnExit()
        {
            ParticleSystemPlayHelper.PlayFx(owner.deadConfig.deadFx, false);
        }

        public override void Update()
        {
            owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;
            float distanceToPlayer = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
            if (distanceToPlayer > owner.battleDitance)
            {
                if (owner.IsDead)
                {
                    hsm.ChangeState("DeadState", true);
                }
                else
                {
                    // Example: escapeCount 3 escapes on the 3rd, 6th and 9th non-lethal hits. The
                    // zero check avoids a modulo by zero.
                    if (owner.escapeCount != 0 && owner.hurtCount % owner.escapeCount == 0)
                    {
                        hsm.ChangeState("EscapeState", true);
                    }
                    else
                    {
                        hsm.ChangeState("MoveState", true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ordinary death: after one last hurt effect, the drop and the return of all live bullets, it
    /// waits hurtDuration (read in Awake) and then enters DeadState.
    /// </summary>
    private class HurtState : State<BossBarbarian>
    {
        private Timer timer;
        public HurtState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.hurtDuration);
        }

        public override void OnEnter()
        {
            // A boss less than battleDitance ahead of the player in z backs away fast; one farther
            // ahead drifts at slowMoveSpeed.
            if (owner.transform.position.z - PlayerController.Instance.transform.position.z < owner.battleDitance)
            {
                owner.locomotion.Speed = owner.backForwardSpeed;
            }
            else
            {
                owner.locomotion.Speed = owner.slowMoveSpeed;
            }
            owner.animator.SetTrigger("Die");
            timer.Reset();
            ParticleSystemPlayHelper.PlayFx(owner.lastHurtFx, true);
            if (owner.dropController)
            {
                owner.dropController.Drop();
            }

            owner.RecycleAliveBullet();
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("DeadState", true);
            }
        }
    }

    /// <summary>
    /// Death sequence under a slowed time scale: it records statistics, hides the HP bar, then on
    /// its own timer turns transparent, closes the boss zone and finally calls Kill.
    /// </summary>
    private class DeadState : State<BossBarbarian>
    {
        private Timer timer;
        private bool vicory;
        private bool transparentEnabled;
        public DeadState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.deadConfig.deadDuration);
        }

        public override void OnEnter()
        {
            owner.locomotion.Speed = 0;
            EnemyHelper.EnemyStatistic(owner, owner.connectTaskType);
            ParticleSystemPlayHelper.PlayFx(owner.deadConfig.deadFx, true);
            BossBattleController.Instance.EnableBossHP = false;
            BossBattleController.Instance.DisableTicks();
            owner.deadTimeScale.EnableTimeScale(true);
            timer.Reset();
            owner.disableLocomotion = false;
            vicory = false;
            transparentEnabled = false;

            // The music fades back to the level track only in endless levels or the tutorial boss
            // level.
            bool isLevelBGM = LevelManager.Instance.levelType == LevelType.EndlessLevel || ChunkManager.Instance.tutorialBossLevel;
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlaySingleAudio(AudioName.BossDead);
                if (isLevelBGM)
                {
                    GameAudioManager.GetInstance().FadeAudio(3, AudioName.BOSS_BGM, AudioName.Level_BGM);
                }
            }
        }

        public override void Update()
        {
            // Pausing freezes the sequence, because the unscaled timer would otherwise keep
            // running.
            if (LevelStateMachine.GetInstance().IsPaused)
            {
                return;
            }
            BossBarbarian.DeadConfig config = owner.deadConfig;
            // Unscaled time keeps the sequence at real-time length while deadTimeScale slows the
            // game.
            timer.Update(Time.unscaledDeltaTime);
            if (timer.IsEnd)
            {
                owner.deadTimeScale.EnableTimeScale(false);
                owner.Kill();
            }
            // Each flag makes its step fire once. Example: transparentPoint 1 and statisticPoint
            // 1.5 with deadDuration 2 switch the material at 1 s, close the zone at 1.5 s and call
            // Kill from 2 s on.
            if (!transparentEnabled && timer.Exceed(config.transparentPoint))
            {
                transparentEnabled = true;
                config.renderer.sharedMaterial = config.transparentMaterial;
                owner.animator.Play("EnemyDead", 3);
            }
            if (!vicory && timer.Exceed(config.statisticPoint))
            {
                vicory = true;
                BossBattleController.Instance.DelayExitBossZone();
                BossBattleController.Instance.SetupBoss(null);
            }
        }

        /// <summary>
        /// Freezes locomotion again when the state is left, as when Init moves a recycled boss to
        /// IdleState.
        /// </summary>
        public override void OnExit()
        {
            owner.disableLocomotion = true;
        }
    }

    #region SpikeAttackState

    /// <summary>
    /// Spike pattern: prepare, fire into one or two lanes, wait, repeating for a wave count drawn
    /// on entry, with the boss matching the player's speed throughout.
    /// </summary>
    private class SpikeAttackState : CompositeState<BossBarbarian>
    {
        public SpikeAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            List<IState> states = new List<IState>();
            states.Add(new PreSpikeAttackState(owner, hsm));
            states.Add(new DoSpikeAttackState(owner, hsm));
            states.Add(new SpikeAttackWaitState(owner, hsm));
            Init(states, "PreSpikeAttackState");
        }

        public override void OnEnter()
        {
            SpikeAttackConfig config = owner.spikeAttackConfig;
            config.currentWaveCount = 0;
            // The integer Random.Range excludes the max, so the count runs from attackWaveMin to
            // attackWaveMax − 1; equal bounds give exactly min.
            int waveCount = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
            config.runningTimeWaveMax = waveCount;
            base.OnEnter();
        }

        public override void Update()
        {
            float speed = PlayerController.Instance.MoveSpeed;
            float clampedSpeed = Mathf.Clamp(speed, 0, PlayerController.Instance.MoveSpeedBake);
            owner.locomotion.Speed = clampedSpeed;

            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }

    /// <summary>
    /// Wind-up: it triggers the spike animation and fires after prepareDuration, a length read once
    /// in Awake.
    /// </summary>
    private class PreSpikeAttackState : State<BossBarbarian>
    {
        private Timer timer;
        public PreSpikeAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            SpikeAttackConfig config = owner.spikeAttackConfig;
            timer = new Timer(config.prepareDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.SetTrigger("SpikeAttack");
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("SpikeAttackState::DoSpikeAttackState", true);
            }
        }
    }

    /// <summary>
    /// Fires one wave on entry, then after attackDuration either ends the pattern or waits for the
    /// next wave.
    /// </summary>
    private class DoSpikeAttackState : State<BossBarbarian>
    {
        private Timer timer;
        private List<float> positionContainer;
        List<Vector3> shootPoints;
        public DoSpikeAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            SpikeAttackConfig config = owner.spikeAttackConfig;
            timer = new Timer(config.attackDuration);
            shootPoints = new List<Vector3>();
        }

        public override void OnEnter()
        {
            // The lane list is rebuilt for each wave so every lane is available again; picks
            // remove lanes to avoid firing twice into one.
            positionContainer = new List<float>()
            {
                -RoadWidth, 0, RoadWidth
            };
            timer.Reset();
            SpikeAttackConfig config = owner.spikeAttackConfig;
            config.currentWaveCount++;
            Vector3 position = config.shootPoint.position;
            InitShootPoints(position);
            Shoot();
        }

        public override void Update()
        {
            SpikeAttackConfig config = owner.spikeAttackConfig;
            timer.Update();
            if (timer.IsEnd)
            {
                // Waves are counted on entry, so when runningTimeWaveMax is 2 the second entry
                // reaches the limit and its timeout ends the pattern.
                if (config.currentWaveCount >= config.runningTimeWaveMax)
                {
                    owner.HandleAttackEnd();
                }
                else
                {
                    hsm.ChangeState("SpikeAttackState::SpikeAttackWaitState", true);
                }
            }
        }

        /// <summary>
        /// Chooses the shot lanes for one wave. With probability intelligenceLevel it first takes
        /// the player's lane, then fills the rest of count with random distinct lanes.
        /// </summary>
        private void InitShootPoints(Vector3 centerPosition)
        {
            shootPoints.Clear();
            SpikeAttackConfig config = owner.spikeAttackConfig;
            // With the default attackRoadCount of 3, count is 1 or 2, because the integer
            // Random.Range excludes its max.
            int count = UnityEngine.Random.Range(1, config.attackRoadCount);
            // 发现玩家
            float intelligenceLevel = UnityEngine.Random.Range(0, 1f);
            if (intelligenceLevel < config.intelligenceLevel)
            {
                Vector3 playerPosition = PlayerController.Instance.transform.position;
                // Snaps the player's x to the nearest lane. Example: x 2.1 / 2.5 = 0.84 rounds to
                // 1, giving lane 2.5; x 5 gives lane 5, which matches no entry, so no lane is
                // added.
                float roadPosition = Mathf.RoundToInt(playerPosition.x / RoadWidth) * RoadWidth;
                int index = -1;
                foreach (float item in positionContainer)
                {
                    index++;
                    if (MathUtility.Approximately(roadPosition, item, 0.001f))
                    {
                        Vector3 shootPoint = centerPosition;
                        shootPoint.x = roadPosition;
                        shootPoints.Add(shootPoint);
                        break;
                    }
                }
                if (shootPoints.Count > 0)
                {
                    positionContainer.RemoveAt(index);
                }
                // The count drops even when the player's lane matched nothing, so a targeted roll
                // of count 1 can end with no shots.
                count--;
            }
            if (count <= 0)
            {
                return;
            }

            // The loop also stops when the lanes run out, so it never draws from an empty list.
            for (int i = 0; i < count && positionContainer.Count > 0; i++)
            {
                int index = UnityEngine.Random.Range(0, positionContainer.Count);
                float shootPosition = positionContainer[index];
                positionContainer.RemoveAt(index);
                Vector3 shootPoint = centerPosition;
                shootPoint.x = shootPosition;
                shootPoints.Add(shootPoint);
            }
        }

        /// <summary>
        /// Spawns one pooled wave bullet per chosen lane, passing the prefab used as the pool key,
        /// then plays the summon sound.
        /// </summary>
        private void Shoot()
        {
            SpikeAttackConfig config = owner.spikeAttackConfig;
            for (int i = 0; i < shootPoints.Count; i++)
            {
                GameObject instance = owner.GetBullet(config.bulletPrefab);
                BossWaveBullet bullet = instance.GetComponent<BossWaveBullet>();
                bullet.Init(shootPoints[i], owner, config.bulletPrefab);
            }
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.BossSkillSummon, this);
            }
        }
    }

    /// <summary>
    /// Pause between spike waves; it loops back to the wind-up.
    /// </summary>
    private class SpikeAttackWaitState : State<BossBarbarian>
    {
        private Timer timer;
        public SpikeAttackWaitState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            SpikeAttackConfig config = owner.spikeAttackConfig;
            timer = new Timer(config.relaxDuration);
        }

        public override void OnEnter()
        {
            // Rebuilt on entry because ChooseAttackPattern rewrites relaxDuration after Awake; the
            // timer from the constructor would keep the old length.
            timer = new Timer(owner.spikeAttackConfig.relaxDuration);
            timer.Reset();
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("SpikeAttackState::PreSpikeAttackState", true);
            }
        }
    }

    #endregion

    #region BladeAttackState

    /// <summary>
    /// Blade pattern: each wave is a wind-up followed by two mirrored volleys from the same side,
    /// with a pause between waves.
    /// </summary>
    private class BladeAttackState : CompositeState<BossBarbarian>
    {
        DoBladeAttackState leftAttack;
        RightBladeAttackState rightAttack;
        public BladeAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            List<IState> states = new List<IState>();
            states.Add(new PreBladeAttackState(owner, hsm));
            states.Add(leftAttack = new DoBladeAttackState(owner, hsm));
            states.Add(new BladeAttackWaitState(owner, hsm));
            states.Add(rightAttack = new RightBladeAttackState(owner, hsm));
            Init(states, "PreBladeAttackState");
        }

        public override void OnEnter()
        {
            BladeAttackConfig config = owner.bladeAttackConfig;
            config.currentWaveCount = 0;
            int waveCount = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
            config.runningTimeWaveMax = waveCount;
            // Seeds opposite flags. Wave 1 fires left then right; each volley state flips its flag
            // on exit, so wave 2 fires right then left, and the order keeps alternating.
            leftAttack.left = true;
            rightAttack.left = false;
            base.OnEnter();
        }

        public override void Update()
        {
            float speed = PlayerController.Instance.MoveSpeed;
            float clampedSpeed = Mathf.Clamp(speed, 0, PlayerController.Instance.MoveSpeedBake);
            owner.locomotion.Speed = clampedSpeed;

            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }

    /// <summary>
    /// Wind-up on animator layer 1, lasting prepareDuration as read in Awake.
    /// </summary>
    private class PreBladeAttackState : State<BossBarbarian>
    {
        private Timer timer;
        public PreBladeAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            BladeAttackConfig config = owner.bladeAttackConfig;
            timer = new Timer(config.prepareDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            // The first wave restarts the clip from frame 0; later waves cross-fade briefly so
            // back-to-back waves blend.
            if (owner.bladeAttackConfig.currentWaveCount > 0)
            {
                owner.animator.CrossFade("BladeAttack", 0.05f, 1, 0.05f);
            }
            else
            {
                owner.animator.Play("BladeAttack", 1, 0);
            }
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("BladeAttackState::DoBladeAttackState", true);
            }
        }
    }

    /// <summary>
    /// First volley of a wave: it counts the wave, picks a side through InitBladeShootPoint, fires
    /// and caches the centre for the second volley.
    /// </summary>
    private class DoBladeAttackState : State<BossBarbarian>
    {
        private Timer timer;
        internal bool left;
        public DoBladeAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            BladeAttackConfig config = owner.bladeAttackConfig;
            timer = new Timer(config.leftAttackDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            BladeAttackConfig config = owner.bladeAttackConfig;
            config.currentWaveCount++;
            Vector3 centerPosition = config.shootPoint.position;
            Transform playerTransform = PlayerController.Instance.transform;
            owner.InitBladeShootPoint(ref centerPosition);
            owner.DoBladeShoot(centerPosition, left);
            config.cachedPosition = centerPosition;
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.BossSkillShadowlessSword, this);
            }
        }

        public override void Update()
        {
            BladeAttackConfig config = owner.bladeAttackConfig;
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("BladeAttackState::RightBladeAttackState", true);
            }
        }

        public override void OnExit()
        {
            // Flipping on exit makes the next wave start with the opposite tilt.
            left = !left;
        }
    }

    /// <summary>
    /// Second volley: it fires from the cached centre with its own flag, then ends the pattern or
    /// pauses, using rightAttackDuration read in Awake.
    /// </summary>
    private class RightBladeAttackState : State<BossBarbarian>
    {
        private Timer timer;
        internal bool left;
        public RightBladeAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            BladeAttackConfig config = owner.bladeAttackConfig;
            timer = new Timer(config.rightAttackDuration);
            // Overwritten by BladeAttackState's entry with false before any shot is fired.
            left = true;
        }

        public override void OnEnter()
        {
            timer.Reset();
            BladeAttackConfig config = owner.bladeAttackConfig;
            Vector3 centerPosition = config.shootPoint.position;
            Transform playerTransform = PlayerController.Instance.transform;
            owner.DoBladeShoot(config.cachedPosition, left);
        }

        public override void Update()
        {
            BladeAttackConfig config = owner.bladeAttackConfig;
            timer.Update();
            if (timer.IsEnd)
            {
                // Wave count is checked after the second volley, so each wave always fires both
                // volleys.
                if (config.currentWaveCount >= config.runningTimeWaveMax)
                {
                    owner.HandleAttackEnd();
                }
                else
                {
                    hsm.ChangeState("BladeAttackState::BladeAttackWaitState", true);
                }
            }
        }

        public override void OnExit()
        {
            left = !left;
        }
    }

    /// <summary>
    /// Pause between blade waves; it loops back to the wind-up.
    /// </summary>
    private class BladeAttackWaitState : State<BossBarbarian>
    {
        private Timer timer;
        public BladeAttackWaitState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            BladeAttackConfig config = owner.bladeAttackConfig;
            timer = new Timer(config.relaxDuration);
        }

        public override void OnEnter()
        {
            // Recreated on entry for the same reason as the spike wait: relaxDuration changes
            // after Awake.
            timer = new Timer(owner.bladeAttackConfig.relaxDuration);
            timer.Reset();
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("BladeAttackState::PreBladeAttackState", true);
            }
        }
    }

    #endregion

    #region HackAttackState
    /// <summary>
    /// Spear strike: charge while a hint tracks the player, then strike the locked lane, repeating
    /// for a drawn number of strikes. The hint is checked out on entry and returned on exit.
    /// </summary>
    private class HackAttackState : CompositeState<BossBarbarian>
    {
        private GameObject hintItem;
        public HackAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            List<IState> states = new List<IState>();
            states.Add(new DoHackAttackState(owner, hsm));
            states.Add(new HackAttackChargeState(owner, hsm));
            Init(states, "HackAttackChargeState");
        }

        public override void OnEnter()
        {
            HackAttackConfig config = owner.hackAttackConfig;
            config.attckCount = 0;
            config.runningTimeWaveMax = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
            // The hint comes from the same pool as bullets and starts hidden until
            // HackAttackChargeState shows it.
            hintItem = owner.GetBullet(config.attackHint);
            config.hintInstance = hintItem;
            config.hintInstance.SetActive(false);

            base.OnEnter();
        }

        public override void Update()
        {
            float speed = PlayerController.Instance.MoveSpeed;
            float clampedSpeed = Mathf.Clamp(speed, 0, PlayerController.Instance.MoveSpeedBake);
            owner.locomotion.Speed = clampedSpeed;
            base.Update();
        }

        /// <summary>
        /// Clears the shared reference before recycling, so no substate can move a pooled hint
        /// after it is returned.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            owner.hackAttackConfig.hintInstance = null;
            owner.RecycleBullet(hintItem, owner.hackAttackConfig.attackHint);
        }
    }

    /// <summary>
    /// Aiming phase: the hint leads the player by hintOffset, eases in x and y at hintFollowSpeed,
    /// and slides along z from the start offset to the target offset over prepareDuration. At
    /// lockTimePoint it snaps to a lane.
    /// </summary>
    private class HackAttackChargeState : State<BossBarbarian>
    {
        private Timer timer;
        private GameObject hintItem;
        private bool targetLocked;
        private Vector3 targetPosition;
        public HackAttackChargeState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            HackAttackConfig config = owner.hackAttackConfig;
            timer = new Timer(config.prepareDuration);
        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("HackAttack");
            timer.Reset();
            HackAttackConfig config = owner.hackAttackConfig;
            config.hintInstance.SetActive(true);
            hintItem = owner.hackAttackConfig.hintInstance;
            hintItem.transform.position = PlayerController.Instance.transform.position + config.startHintOffset;
            targetLocked = false;
            ParticleSystemPlayHelper.PlayFx(config.prepareFx);
        }

        public override void Update()
        {
            timer.Update();
            HackAttackConfig config = owner.hackAttackConfig;
            targetPosition = PlayerController.Instance.transform.position + config.hintOffset;
            Vector3 followPosition = PlayerController.Instance.transform.position + config.startHintOffset;
            if (targetLocked)
            {
                targetPosition.x = config.lockedRoad;
            }

            Transform targetRotation = owner.bossRoot.transform;
            targetRotation.localRotation = Quaternion.Lerp(targetRotation.localRotation, Quaternion.identity, config.modelResumeSpeed * Time.deltaTime);

            Vector3 positionOffset = Vector3.Lerp(hintItem.transform.position, targetPosition, config.hintFollowSpeed * Time.deltaTime);
            // Z is driven by the charge progress instead of the follow lerp, so the hint reaches
            // the target depth when the timer ends.
            positionOffset.z = Mathf.Lerp(followPosition.z, targetPosition.z, timer.NormalizedTime);
            hintItem.transform.position = positionOffset;
            if (!targetLocked && timer.Exceed(config.lockTimePoint))
            {
                targetLocked = true;
                // Example: target x 1.4 / 2.5 = 0.56 rounds to 1, locking lane 2.5; from then on
                // the hint's x target stays 2.5 whatever the player does.
                config.lockedRoad = Mathf.RoundToInt(targetPosition.x / RoadWidth) * RoadWidth;
                Animator anim = hintItem.GetComponent<Animator>();
                anim.Play("BossSpearHint_lock", 0);
            }
            if (timer.IsEnd)
            {
                hsm.ChangeState("HackAttackState::DoHackAttackState", true);
            }
        }

        public override void OnExit()
        {
            HackAttackConfig config = owner.hackAttackConfig;
            ParticleSystemPlayHelper.PlayFx(config.prepareFx, false);
        }
    }

    /// <summary>
    /// Strike phase: it turns the model toward the locked lane, triggers the exit animation at
    /// animationPoint, enables the attack box and effect at shootTimePoint, and then charges again
    /// or retreats.
    /// </summary>
    private class DoHackAttackState : State<BossBarbarian>
    {
        private Timer timer;
        private bool shootEnabled;
        private bool animationEnabled;
        private Quaternion targetRotation;
        public DoHackAttackState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            HackAttackConfig config = owner.hackAttackConfig;
            timer = new Timer(config.attackDuration);
        }

        public override void OnEnter()
        {
            HackAttackConfig config = owner.hackAttackConfig;
            config.attckCount++;
            timer.Reset();
            shootEnabled = false;
            animationEnabled = false;
            // The centre lane faces straight; a lane on +x yaws by −modelAngle and one on −x by
            // +modelAngle.
            if (MathUtility.Approximately(config.lockedRoad, 0, 0.001f))
            {
                targetRotation = Quaternion.identity;
            }
            else if (config.lockedRoad > 0)
            {
                targetRotation = Quaternion.Euler(0, -config.modelAngle, 0);
            }
            else
            {
                targetRotation = Quaternion.Euler(0, config.modelAngle, 0);
            }
        }

        public override void Update()
        {
            timer.Update();
            HackAttackConfig config = owner.hackAttackConfig;
            // Example: shootTimePoint 0.5 at 0.25 s elapsed gives a lerp weight of 0.5; the weight
            // reaches 1 at the shot, so the model faces the lane by then.
            float step = Mathf.Clamp01(timer.Elapsed / config.shootTimePoint);
            Transform targetRotationTransform = owner.bossRoot.transform;
            targetRotationTransform.localRotation = Quaternion.Lerp(targetRotationTransform.localRotation, targetRotation, step);
            if (timer.Exceed(config.animationPoint) && !animationEnabled)
            {
                animationEnabled = true;
                owner.animator.SetTrigger("ExitHackAttack");
            }
            // The shot fires once. On every other frame the hint keeps its x but follows the
            // player's z plus hintOffset.z.
            if (timer.Exceed(config.shootTimePoint) && !shootEnabled)
            {
                shootEnabled = true;
                Attack();
                config.hintInstance.SetActive(false);
            }
            else
            {
                Vector3 followPosition = config.hintInstance.transform.position;
                followPosition.z = PlayerController.Instance.transform.position.z + config.hintOffset.z;
                config.hintInstance.transform.position = followPosition;
            }
            if (timer.IsEnd)
            {
                // The last strike leaves the composite for BackState, which triggers
                // HackAttackState's exit and returns the hint; HandleAttackEnd is not called, so
                // the cooldown is not reset here.
                if (config.attckCount >= config.runningTimeWaveMax)
                {
                    hsm.ChangeState("BackState", true);
                }
                else
                {
                    hsm.ChangeState("HackAttackState::HackAttackChargeState", true);
                }
            }
        }

        public override void OnExit()
        {
            HackAttackConfig config = owner.hackAttackConfig;
            config.attackBox.SetEnable(false);
        }

        private void Attack()
        {
            HackAttackConfig config = owner.hackAttackConfig;
            config.attackBox.SetEnable(true);
            FxPositionController fxController = config.attackFx;
            fxController.PlayFx();
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.BossSkillShake, this);
            }
        }
    }

    /// <summary>
    /// Approach before a spear run: the boss rolls at forwardSpeed until the spline distance falls
    /// below the hack config's battleDistance, then enters HackAttackState.
    /// </summary>
    private class HackAttackCloseState : State<BossBarbarian>
    {
        public HackAttackCloseState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("Roll");
            owner.locomotion.Speed = owner.hackAttackConfig.forwardSpeed;
        }

        public override void OnExit()
        {
            owner.animator.SetTrigger("ExitRoll");
        }

        public override void Update()
        {
            float distanceToPlayer = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
            if (distanceToPlayer < owner.hackAttackConfig.battleDistance)
            {
                hsm.ChangeState("HackAttackState", true);
            }
        }
    }
    #endregion

    /// <summary>
    /// Runs ahead at escapeSpeed for escapeTime, during which Damage and targeting are refused, and
    /// then hides in RelaxState.
    /// </summary>
    private class EscapeState : State<BossBarbarian>
    {
        private Timer timer;
        public EscapeState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.escapeTime);
        }

        public override void OnEnter()
        {
            // Recreated on entry because SetupBossEnemy overwrites escapeTime after Awake.
            timer = new Timer(owner.escapeTime);
            timer.Reset();
            owner.locomotion.Speed = owner.escapeSpeed;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("RelaxState", true);
            }
        }
    }

    /// <summary>
    /// Hides the boss and its HP bar for a random time. It then places the boss at visibleDistance
    /// from the player along the centre spline, re-inits locomotion there and resumes following.
    /// </summary>
    private class RelaxState : State<BossBarbarian>
    {
        private Timer timer;
        public RelaxState(BossBarbarian owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            float duration = UnityEngine.Random.Range(owner.relaxTime.x, owner.relaxTime.y);
            timer = new Timer(duration);
            BossBattleController.Instance.BossVisible = false;
            BossBattleController.Instance.EnableBossHP = false;
            timer.Reset();
            owner.locomotion.Speed = 0;
            owner.SetBossVisible(false);
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                CurvySpline centerSpline = PlayerController.Instance.GetCenterSpline();
                Vector3 position = PlayerController.Instance.transform.position;
                CurvySpline targetSpline = null;
                // Finds the re-entry point and the spline it lies on; locomotion is re-initialised
                // on that spline so movement continues from the new spot.
                position = CurvySplineHelper.GetTargetPositionByDistance(centerSpline, position, GameElementController.Instance.visibleDistance, out targetSpline);
                Transform curTransform = owner.transform;
                curTransform.position = position;
                owner.locomotion.Init(targetSpline, position);
                hsm.ChangeState("MoveState", true);
            }
        }

        /// <summary>
        /// Shows the boss, its collider and its HP bar again on any exit.
        /// </summary>
        public override void OnExit()
        {
            owner.SetBossVisible(true);
            BossBattleController.Instance.EnableBossHP = true;
            BossBattleController.Instance.BossVisible = true;
        }
    }
    #endregion
}
