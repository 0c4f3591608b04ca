/*
 * Drives a lane-following boss through a hierarchical state machine built in Awake, covering its
 * drop-in entry, taunt, movement that keeps a battle distance to the player, three attack patterns
 * (falling spears, summoned elements, a thrown spear), hit reactions, escape and relax, and death.
 * HP must be set before Init so that Init can record it as full health, and SetupBossEnemy must
 * fill the attack configs before ChooseAttackPattern or Attack read them. Each frame, Update ticks
 * the state machine and the invincibility timer, then moves the transform through EnemyHelper. The
 * nested states keep their shared runtime data (wave counters, cached targets, hint instances) in
 * the owner's config objects and fields. Projectiles and hints come from a per-prefab pool:
 * GetBullet records each live instance, and RecycleBullet or RecycleAliveBullet return them.
 */
using System.Collections.Generic;
using UnityEngine;
using FluffyUnderware.DevTools.Extensions;
using FluffyUnderware.Curvy;
using System;

/// <summary>
/// Several interface members just return this object (DamageInstance, EnemyInstance).
/// CurrentAttackBox is always null and IsPreparingAttack is always false.
/// </summary>
public class BossSamurai : MonoBehaviour,  IEnemy, ISupportCounter, IDamageable, IBossBattleElement, IBossEnemy, ISlicableTarget, IBulletContainer {
    //SETUP
    public LaneLocomotion locomotion;
    /// <summary>
    /// Awake wires its TriggerEnter to StartMove. Init enables the sensor and StartMove disables
    /// it, so the battle starts at most once per Init.
    /// </summary>
    public SensorController moveSensor;
    /// <summary>
    /// Optional. HurtState only calls Drop when this is assigned.
    /// </summary>
    public DropController dropController;

    public DamageArgs damage; //KnightAIController和EnemyPattern都使用的强制类型,没实际意义
    public Transform[] cameraPoints;//镜头拉伸控制点
    public Transform cameraFollowPoint;
    /// <summary>
    /// Enabled by Attack. Nothing in this class turns it off again.
    /// </summary>
    public TimeScaleController attackTimeScale;
    /// <summary>
    /// DeadState.OnEnter enables it, and DeadState.Update disables it once the death timer ends.
    /// </summary>
    public TimeScaleController deadTimeScale;
    /// <summary>
    /// Enabled only while TauntState is active.
    /// </summary>
    public TimeScaleController startTimeScale;

    /// <summary>
    /// SetBossVisible and Init toggle this root, so the relax phase hides the whole boss.
    /// </summary>
    public GameObject bossRoot;
    /// <summary>
    /// Init hides the model and MoveInState shows it, so the boss stays invisible until it drops
    /// in.
    /// </summary>
    public GameObject modelRoot;

    //Boss的三种攻击方式
    public SpearAttackConfig throwSpearConfig;
    public SummonAttackConfig summonAttackConfig;
    public FallingSpearConfig fallingSpearConfig;
    public DeadConfig deadConfig;

    /// <summary>
    /// Start stores its local position as the base that Damage jitters around on each hit.
    /// </summary>
    public ParticleSystem hurtFx;
    public ParticleSystem tauntFx;//开门的光环Fx
    public ParticleSystem bladeLightFx;
    public ParticleSystem bladeLeftFx;
    public ParticleSystem lastHurtFx;

    //boss逃跑
    public float escapeTime = 2;
    /// <summary>
    /// EscapeState sets the locomotion speed to this value so the boss runs away from the player.
    /// </summary>
    public float escapeSpeed = 60;
    /// <summary>
    /// In CounterHurtState, a surviving boss escapes when hurtCount is a multiple of this value. A
    /// value of zero turns escaping off. SetupBossEnemy overwrites it.
    /// </summary>
    public int escapeCount = 3;
    //boss休息
    public Vector2 relaxTime = new Vector2(10, 20);

    /// <summary>
    /// Init fills this from HP, so it holds whatever HP was when Init ran. HP's setter divides by
    /// it to get the health-bar fill.
    /// </summary>
    internal float hpTotal;


    /// <summary>
    /// Exposed through CounterMaxCount for the counter input.
    /// </summary>
    public int counterMaxCount = 10;//抢脸需要按的次数
    public float counterTimeSpan = 0.25f;//抢脸判定干涉检测时间

    public float gravitySpeed = -11;//重力加速度
    /// <summary>
    /// Damage rejects any hit until a timer of this length has ended, and every accepted hit
    /// restarts it. Init rebuilds the timer from this value.
    /// </summary>
    public float invincibleTime = 0.25f;//无敌时间
    public float cameraHoldTime;
    /// <summary>
    /// Awake reads this once to build attackCoolDownTimer, so later changes to the field have no
    /// effect on that timer.
    /// </summary>
    public float attackCoolDownTime = 1; //攻击后冷却时间
    public float tauntDuration;
    /// <summary>
    /// MoveInState lifts the boss by this amount and lerps it back down over moveInDuration.
    /// </summary>
    public float moveInHeight;//boss暴怒时掉落的高度
    public float moveInDuration; //进场时间
    public float backForwardSpeed; //前后移动的速度

    public float boostSpeed; //加速的速度
    /// <summary>
    /// The spline distance to the player is compared against this value in MoveState, BackState,
    /// ForwardState, CounterHurtState and HandleAttackEnd to choose between closing in, holding
    /// position and attacking.
    /// </summary>
    public float battleDitance; //战斗距离
    /// <summary>
    /// HurtState slows the boss to this speed while the death hit plays out.
    /// </summary>
    public float slowMoveSpeed = 5; // 被攻击后的减速

    /// <summary>
    /// HurtState waits this long before switching to DeadState.
    /// </summary>
    public float hurtDuration = 2; //受伤到死亡的比例时间
    /// <summary>
    /// Radius of the random circle in the hurt-effect plane. With a value of 1, each hit's effect
    /// lands up to 1 unit away from the stored base position.
    /// </summary>
    public float hurtFxRange = 1;//伤害特效的随机范围

    public bool enableDebug;
    public Vector3 wreckOffset = new Vector3(0, 4, 0); //碎屑特效一般在boss胸口喷散
    /// <summary>
    /// Awake fills this with two KPI types, and DeadState passes it to EnemyHelper.EnemyStatistic.
    /// </summary>
    internal Gravity.DravoRo.KPIType[] connectTaskType;
    

    #region 创建对象字段
    /// <summary>
    /// The message strings PlayFx compares against. The JumpAttack and Dead branches do nothing.
    /// </summary>
    readonly string JumpAttackFxMsg = "JumpAttack";
    readonly string DeadFxMsg = "Dead";
    readonly string TauntMsg = "Taunt";
    readonly string SummonMsg = "Summon";
    readonly string BladeMsg = "Blade";
    readonly string BladeLeftMsg = "BladeLeft";   
    #endregion

    #region 动态属性字段
    //动态数值
    List<BossAttackPattern> attackConfig; //boss可供切换的配置数量
    /// <summary>
    /// Set to the first configured pattern by SetupBossEnemy. ChooseAttackPattern excludes it from
    /// the next random pick, so the same pattern does not repeat back to back unless it is the only
    /// one.
    /// </summary>
    BossAttackPattern currentAttackPattern; //当前boss的攻击模式

    //动画机
    AnimatorStateController animatorStateController;
    /// <summary>
    /// Found in children in Awake. The states drive it through triggers, the Speed integer and
    /// direct Play calls on layers 1 and 3.
    /// </summary>
    Animator animator;

    /// <summary>
    /// Built in Awake from the full list of states. Composite states are addressed as
    /// "Parent::Child", for example "ShootAttackState::ShootLockState".
    /// </summary>
    internal HierarchicalStateMachine hsm;
    /// <summary>
    /// Supplies the center offset for CurrentPosition and is passed to EnemyUpdateTransform.
    /// SetBossVisible enables and disables it.
    /// </summary>
    CharacterController characterController; //用于自动寻路的控制器

    /// <summary>
    /// Created in Init, not in Awake.
    /// </summary>
    Timer invincibleTimer; //无敌时间计时

    float hp;
    /// <summary>
    /// Counts only non-lethal hits accepted by Damage. CounterHurtState uses it with escapeCount to
    /// decide whether to escape.
    /// </summary>
    int hurtCount;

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

    /// <summary>
    /// The setter ignores a value equal to the current one. Otherwise it updates hp and
    /// recalculates HpFillAmount, which raises a change notification when that value changes.
    /// </summary>
    public float HP
    {
        get { return hp; }
        set
        {
            if (hp == value)
            {
                return;
            }
            hp = value;
            // With hpTotal 200 and hp 50 the fill is 0.25. Negative HP clamps to 0. While hpTotal
            // is still zero (before Init), the fill is forced to 1 rather than dividing by zero.
            HpFillAmount = hpTotal == 0 ? 1 : Mathf.Clamp01(hp / hpTotal);
        }
    }
    float score;
    public float Score
    {
        get
        {
            return score;
        }
        set
        {
            if(score == value)
            {
                return;
            }
            score = value;
        }
    }
    float feverEnergy;
    public float FeverEnergy
    {
        get { return feverEnergy; }
        set
        {
            if(feverEnergy == value)
            {
                return;
            }
            feverEnergy = value;
        }
    }
    float exp;
    public float Exp
    {
        get { return exp; }
        set
        {
            if(exp == value)
            {
                return;
            }
            exp = value;
        }
    }
    bool isDead;
    public bool IsDead
    {
        get { return isDead; }
    }
    public AttackBox CurrentAttackBox
    {
        get
        {
            return null;
        }
    }


    //prop changed
    float hpFillAmount;
    /// <summary>
    /// Assignments raise NotifyPropertyChanged with the property name only when the value actually
    /// changes. Init writes the backing field directly, so resetting to 1 raises no notification.
    /// </summary>
    public float HpFillAmount
    {
        get
        {
            return hpFillAmount;
        }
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

    public bool IsPreparingAttack
    {
        get { return false; }
    }

    public IDamageable DamageInstance
    {
        get
        {
            return this;
        }
    }

    public int CounterMaxCount
    {
        get
        {
            return counterMaxCount; //抢脸次数
        }
    }

    public float CounterTimeSpan
    {
        get
        {
            return counterTimeSpan;//抢脸间隔
        }
    }

    /// <summary>
    /// Fixed to multiple-touch input. The count and time window come from the two fields above.
    /// </summary>
    public CounterInputType InputType
    {
        get
        {
            return CounterInputType.MultipleTouch;
        }
    }

    bool isCountered;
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

    public float CameraHoldTime
    {
        get { return cameraHoldTime; }
    }

    public float TauntDuration
    {
        get { return tauntDuration; }
    }

    public IEnemy EnemyInstance
    {
        get
        {
            return this;
        }
    }

    public Transform CameraFollowPoint
    {
        get
        {
            return cameraFollowPoint;
        }
    }

    public Transform[] CameraPoints
    {
        get { return cameraPoints; }
    }

    
    

    public Transform EnemyTransform
    {
        get
        {
            return transform;
        }
    }

    /// <summary>
    /// Exposes the internal event as a plain delegate through the interface. Assigning through this
    /// setter replaces every existing subscriber rather than adding one.
    /// </summary>
    Action<string> IBossBattleElement.NotifyPropertyChanged
    {
        get
        {
            return NotifyPropertyChanged;
        }
        set
        {
            NotifyPropertyChanged = value;
        }
    }

    /// <summary>
    /// Adds the character controller's center to the transform position, giving a point inside the
    /// body rather than at the feet.
    /// </summary>
    public Vector3 CurrentPosition
    {
        get { return transform.position + characterController.center; }
    }

    /// <summary>
    /// The boss is not a target while it is dead, or while the machine reports RelaxState or
    /// EscapeState (it is hidden or running away then).
    /// </summary>
    public bool IsValidTarget
    {
        get {
            return !hsm.In("RelaxState", "EscapeState") && !isDead;
        }
    }

    public LaneLocomotion Locomotion
    {
        get
        {
            return locomotion;
        }
    }

    /// <summary>
    /// Raised only from HpFillAmount's setter. Kill sets it to null, which drops every listener.
    /// </summary>
    internal event Action<string> NotifyPropertyChanged;
    #endregion

    #region 射击动态属性

    #region 召唤字段动态属性
    /// <summary>
    /// Tuning for the summon attack. ChooseAttackPattern overwrites the wave range, wait time,
    /// prefabs and enemyInfo on each use. The internal fields are runtime counters that
    /// SummonState.OnEnter resets.
    /// </summary>
    [Serializable]
    public class SummonAttackConfig
    {
        public GameObject[] elementPrefabs; //随机刷新的对象
        /// <summary>
        /// GetSummonPoint draws Random.Range(1, maxSummonCount), whose upper bound is exclusive,
        /// then runs that many waves plus one. With the default 3 this produces two or three waves
        /// of points.
        /// </summary>
        public int maxSummonCount = 3; //召唤刷新的次数
        public float summonAttackWaitTime; //准备召唤时间
        public float doSummonDuration; //召唤动作实际实现时间
        public int attackWaveMin; //召唤波数
        public int attackWaveMax;
        public float bombPropbability; //随机炸弹的概率
        /// <summary>
        /// Extra distance added per wave index. With a step of 4, wave 2 is pushed 8 units further
        /// out than wave 0.
        /// </summary>
        public float step = 4; //距离上一波index倍距离
        /// <summary>
        /// The x and y components are the bounds of the random base distance from the boss,
        /// measured along the chosen spline.
        /// </summary>
        public Vector2 summonDistanceRange; //与boss的随机距离范围
        public GameObject summonPointFx; //召唤点特效
        public ParticleSystem attackFx;
        public EnemySpawner.EnemyInfo enemyInfo;
        internal int currentWaveCount;
        internal int runningTimeWaveMax; //运行时的波数
        internal int currentAccelerationCount; //当前生成的加速出数量   
    }
    #endregion
    #region 掷锤子
    /// <summary>
    /// Tuning for the thrown-spear attack. ChooseAttackPattern rewrites only the wave range. The
    /// internal fields are runtime data shared between SpearAttackState's substates.
    /// </summary>
    [Serializable]
    public class SpearAttackConfig
    {
        public float prepareDuration; //准备时间
        /// <summary>
        /// PrepareSpearAttackState passes this to timer.Exceed. Once it is passed, the hint's lane
        /// is snapped to a road and held there for the rest of the wave.
        /// </summary>
        public float lockTimePoint; //当前时间占准备时间的百分比,这个点所有预备提示跟随player
        public float attackDuration;
        /// <summary>
        /// SpearAttackingState fires the bullet and hides the hint once timer.Exceed passes this
        /// point.
        /// </summary>
        public float shootTimePoint; //当前时间占攻击时间的百分比,投掷点
        public Transform shootPoint; //投掷点的父transform
        /// <summary>
        /// The ExitSpearAttack trigger fires once timer.Exceed passes this point, independently of
        /// the shot.
        /// </summary>
        public float animationPoint; //攻击动画初始播放时间占总攻击时间的百分比.
        public GameObject spearBullet;
        public GameObject attackHint;
        public float hintFollowSpeed;
        public Vector3 targetOffset; //攻击落点的相对玩家的偏移
        public Vector3 hintOffset; //准备的相对玩家的偏移
        public Vector3 startHintOffset; //准备提示的起始位置相对于玩家偏移
        public float throwAngle;
        public float gravitySpeed;//投射物的重力加速度
        public ParticleSystem attackFx;
        public ParticleSystem prepareFx;
        public int attackWaveMin;
        public int attackWaveMax;
        internal int attckCount;
        internal int runningTimeWaveMax;
        /// <summary>
        /// A lane x-coordinate snapped to a multiple of RoadWidth. Shoot replaces the player's x
        /// with this value when it aims.
        /// </summary>
        internal float lockedRoad; //锁定点的道路
        /// <summary>
        /// The single hint object that SpearAttackState takes from the pool for the whole attack.
        /// It is cleared to null on exit.
        /// </summary>
        internal GameObject hintInstance;
    }
    #endregion
    #region 坠落飞锥的部分
    /// <summary>
    /// Tuning for the falling-spear attack. ChooseAttackPattern and Attack overwrite the wave
    /// range, wait time, prefab and shot-count range. The internal lists are created in
    /// ShootLockState's constructor.
    /// </summary>
    [Serializable]
    public class FallingSpearConfig
    {
        public float attackDuration; //视觉攻击时间
        /// <summary>
        /// DoShootAttackState returns all hints to the pool once its timer passes this point.
        /// </summary>
        public float hintDisableTime; //提示消失时间
        /// <summary>
        /// Spacing between successive spears within one wave. DoShootAttackState restarts its delay
        /// timer after each shot.
        /// </summary>
        public float bulletDelayTime; //两个子弹的间隔
        public float jumpAttackWaitTime; //最开始的等待时间
        public float attackLockTime; //锁定时间
        public Vector3 targetOffset; //目标的偏移
        public GameObject spearPrefab;
        public GameObject attackHint;
        public float offsetRandom = 1;//随机偏移
        /// <summary>
        /// Each target in a wave gets step times this value added to its z, spreading the targets
        /// along the road.
        /// </summary>
        public float stepOffset; //每波提示增加的偏移距离
        public int attackWaveMin;
        public int attackWaveMax;
        public ParticleSystem prepareFx;
        /// <summary>
        /// The shot-count range for ShootLockState. The maximum is exclusive because it feeds
        /// Unity's integer Random.Range.
        /// </summary>
        internal int attackCountMax; 
        internal int attackCountMin;
        internal int runningTimeWaveMax;
        /// <summary>
        /// Kept index-aligned with hintInstanceContainer: entry i is the target marked by hint i.
        /// DoShootAttackState reads it in order, one entry per shot.
        /// </summary>
        internal List<FallingSpearTarget> cachedBulletTarget;//缓存发射目标
        internal List<GameObject> hintInstanceContainer;//缓存hint的实例
        internal int currentWaveCount; //当前攻击波数
    }
    #endregion
    #endregion

    #region 状态机方法集
    public void UpdateSlideTask()
    {

    }

    /// <summary>
    /// Starts the drop-in entry. Init leaves the model hidden, and this is what shows it.
    /// </summary>
    public void MoveIn()
    {
        hsm.ChangeState("MoveInState");
    }

    public void UpdateSliceDeadTask()
    {

    }

    #endregion

    #region 状态机
    /// <summary>
    /// Drives the death sequence. DeadState swaps in the transparent material and hides the weapon
    /// at transparentPoint, and Init restores defaultMaterial and the weapon.
    /// </summary>
    [Serializable]
    public class DeadConfig
    {
        public float deadDuration = 2; //死亡过度时间
        /// <summary>
        /// DeadState hands the boss zone back to BossBattleController once its timer passes this
        /// point.
        /// </summary>
        public float statisticPoint; //结算点
        public float transparentPoint; //溶解开始时间点
        public Material defaultMaterial;
        public Material transparentMaterial;
        public SkinnedMeshRenderer renderer;
        public ParticleSystem deadFx;
        public GameObject weapon;
        public ParticleSystem fadeOutFx;//boss头发上的粒子特效
    }

    /// <summary>
    /// 盲态
    /// </summary>
    class IdleState : State<BossSamurai>
    {
        /// <summary>
        /// Holds the boss still with nothing to do. Init and StartTaunt(false) return the boss
        /// here.
        /// </summary>
        public IdleState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        /// <summary>
        /// Sets the flag that Update passes to EnemyHelper.EnemyUpdateTransform. OnExit clears it
        /// again.
        /// </summary>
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
    /// Drops the boss from above onto its current spot.
    /// </summary>
    class MoveInState : State<BossSamurai>
    {
        Timer timer;
        Vector3 startPosition;
        Vector3 targetPosition;

        public MoveInState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // The timer's length comes from moveInDuration when the state is constructed in Awake.
            timer = new Timer(owner.moveInDuration);
        }

        public override void OnEnter()
        {
            owner.modelRoot.SetActive(true);
            owner.disableLocomotion = true;

            // The current position becomes the landing point before the lift. With moveInHeight 10
            // and a spot at y 0, the boss starts at y 10 and the interpolation brings it to y 0.
            targetPosition = owner.transform.position;

            owner.transform.position += new Vector3(0, owner.moveInHeight, 0);
            startPosition = owner.transform.position;
            owner.animator.Play("Attack", 1);
        }

        public override void Update()
        {
            timer.Update();
            // NormalizedTime drives the interpolation, so the descent finishes exactly when the
            // timer does.
            owner.transform.position = Vector3.Lerp(startPosition, targetPosition, timer.NormalizedTime);
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }
    }


    /// <summary>
    /// 攻击状态
    /// </summary>
    class MoveState : State<BossSamurai>
    {
        public MoveState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        /// <summary>
        /// Starts matching the player's baked speed and switches the animator to the forward-run
        /// value.
        /// </summary>
        public override void OnEnter()
        {
            owner.disableLocomotion = false;
            owner.MoveSpeed = PlayerController.Instance.MoveSpeedBake;
            owner.animator.SetInteger("Speed", 1);
        }

        /// <summary>
        /// Every frame, the boss keeps pace with the player while the attack cooldown runs. After
        /// cooldown, it either closes the distance or starts a new attack.
        /// </summary>
        public override void Update()
        {
            float playerSpeed = PlayerController.Instance.MoveSpeed;
            // The player's live speed is clamped to [0, MoveSpeedBake]. With a bake of 20, a
            // boosted player at 30 is matched at 20, and a negative speed becomes 0.
            float rslt = Mathf.Clamp(playerSpeed, 0, PlayerController.Instance.MoveSpeedBake);
            owner.locomotion.Speed = rslt;
            // attackCoolDownTimer is reset by HandleAttackEnd and Attack, so after every attack
            // there is a full cooldown before the next choice.
            owner.attackCoolDownTimer.Update();
            if (owner.attackCoolDownTimer.IsEnd)
            {

                // The distance is measured along the splines between the two locomotion
                // components, not as a straight line.
                float distance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
                if (distance > owner.battleDitance)
                {
                    hsm.ChangeState("ForwardState");
                }
                else
                {
                    // While the cooldown stays ended, this check repeats every frame until
                    // ChooseAttackPattern changes state. ChooseAttackPattern returns without
                    // changing state when the player is dead.
                    owner.ChooseAttackPattern();
                }            
            }
        }
    }


    /// <summary>
    /// The opening taunt: the boss stands still while the start time scale is active.
    /// </summary>
    class TauntState : State<BossSamurai>
    {
        public TauntState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("StartTaunt");
            owner.locomotion.Speed = 0;
            // OnExit disables this again, so leaving the taunt for any state restores the time
            // scale.
            owner.startTimeScale.EnableTimeScale();
        }

        public override void OnExit()
        {
            owner.startTimeScale.EnableTimeScale(false);
        }
    }

    /// <summary>
    /// 向后状态
    /// </summary>
    class BackState : State<BossSamurai>
    {
        public BackState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        /// <summary>
        /// Runs ahead of the player until the gap exceeds the battle distance.
        /// </summary>
        public override void OnEnter()
        {
            owner.animator.SetInteger("Speed", 1);
            owner.locomotion.Speed = owner.backForwardSpeed;
        }

        public override void Update()
        {
            // Adding the player's speed makes the boss gain exactly backForwardSpeed per second
            // relative to the player.
            owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;

            float currentDistance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
            // Beyond battleDitance the boss goes back to pacing the player in MoveState.
            if (currentDistance > owner.battleDitance)
            {
                hsm.ChangeState("MoveState");
            }
        }
    }

    /// <summary>
    /// 向前状态
    /// </summary>
    class ForwardState : State<BossSamurai>
    {
        public ForwardState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        /// <summary>
        /// Stops the boss and sets the animator's Speed to -1. The player closes the gap by running
        /// forward.
        /// </summary>
        public override void OnEnter()
        {
            owner.animator.SetInteger("Speed", -1);
            owner.locomotion.Speed = 0;
        }

        public override void OnExit()
        {
            // Restores the forward-run animator value for whichever state comes next.
            owner.animator.SetInteger("Speed", 1);
        }

        public override void Update()
        {
            // The boss hands back to MoveState once the player is inside battleDitance.
            if (CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion) < owner.battleDitance)
            {
                hsm.ChangeState("MoveState");
            }
        }
    }

    /// <summary>
    /// 抢脸状态
    /// </summary>
    class CounterHurtState : State<BossSamurai>
    {
        public CounterHurtState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        /// <summary>
        /// The reaction to a lethal QTE or acceleration hit: the boss is knocked ahead, the camera
        /// shakes, and the death effect plays if the boss is dead.
        /// </summary>
        public override void OnEnter()
        {
            owner.animator.SetTrigger("Hurt");
            // The same relative-speed rule as BackState, so the boss is pushed backForwardSpeed
            // ahead of the player every second.
            owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;
            ParticleSystemPlayHelper.PlayFx(owner.hurtFx);
            // Camera shake only happens when a CameraEffectManager instance exists.
            if (CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect");
            }
            if (owner.isDead)
            {
                ParticleSystemPlayHelper.PlayFx(owner.deadConfig.deadFx);
                // Once the boss is dead, the battle controller's ticks are stopped here as well as
                // in DeadState.
                BossBattleController.Instance.DisableTicks();
            }
        }

        public override void OnExit()
        {
            // Stops deadFx on any exit. When the next state is DeadState, its OnEnter plays the
            // effect again.
            ParticleSystemPlayHelper.PlayFx(owner.deadConfig.deadFx, false);
        }

        public override void Update()
        {
            owner.locomotion.Speed = owner.backForwardSpeed + PlayerController.Instance.MoveSpeed;

            float currentDistance = CurvySplineHelper.DistanceBetweenTarget(owner.locomotion, PlayerController.Instance.locomotion);
            if (currentDistance > owner.battleDitance)
            {
                // Decided only after the boss is pushed beyond battleDitance. A dead boss dies, a
                // boss whose hit count is a multiple of escapeCount escapes, and any other boss
                // resumes pacing. With escapeCount 3, hit counts 3 and 6 escape while 4 and 5
                // return to MoveState.
                if (owner.IsDead)
                {
                    hsm.ChangeState("DeadState");
                }
                else if (owner.escapeCount != 0 && owner.hurtCount % owner.escapeCount == 0)
                {
                    hsm.ChangeState("EscapeState");
                }
                else
                {
                    hsm.ChangeState("MoveState");
                }
            }
        }
    }


    /// <summary>
    /// The non-counter death: the boss slows, plays its death trigger, drops loot, then waits
    /// hurtDuration before DeadState.
    /// </summary>
    class HurtState : State<BossSamurai>
    {
        Timer timer;
        public HurtState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.hurtDuration);
        }

        public override void OnEnter()
        {
            owner.locomotion.Speed = owner.slowMoveSpeed;
            owner.animator.SetTrigger("Die");
            timer.Reset();
            ParticleSystemPlayHelper.PlayFx(owner.lastHurtFx);
            if (owner.dropController)
            {
                owner.dropController.Drop();
            }
            // Returns every live projectile and hint to the pool, so nothing the boss fired stays
            // in play during its death.
            owner.RecycleAliveBullet();
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("DeadState");
            }
        }
    }

    /// <summary>
    /// 死亡状态
    /// </summary>
    class DeadState : State<BossSamurai>
    {
        /// <summary>
        /// Runs on unscaled time, so deadTimeScale does not stretch the sequence.
        /// </summary>
        Timer timer;
        /// <summary>
        /// This flag and transparentEnabled make the two timed events fire once each per death.
        /// </summary>
        bool vicory;
        bool transparentEnabled;

        public DeadState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.deadConfig.deadDuration);
        }

        public override void OnEnter()
        {
            owner.locomotion.Speed = 0;
            // Reports the kill statistics under the KPI types set in Awake.
            EnemyHelper.EnemyStatistic(owner, owner.connectTaskType);
            ParticleSystemPlayHelper.PlayFx(owner.deadConfig.deadFx);
            BossBattleController.Instance.EnableBossHP = false;
            BossBattleController.Instance.DisableTicks();
            owner.deadTimeScale.EnableTimeScale();
            timer.Reset();
            // The death sequence lets EnemyUpdateTransform run again. OnExit sets the flag back to
            // true.
            owner.disableLocomotion = false;
            vicory = false;
            transparentEnabled = false;
            // Endless levels and the tutorial boss level also fade the music from the boss BGM
            // back to the level BGM.
            bool isEndlessLevel = LevelManager.Instance.levelType == LevelType.EndlessLevel || ChunkManager.Instance.tutorialBossLevel;
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlaySingleAudio(AudioName.BossDead);
                if (isEndlessLevel)
                {
                    GameAudioManager.GetInstance().FadeAudio(3, AudioName.BOSS_BGM, AudioName.Level_BGM);
                }
            }
        }

        public override void Update()
        {
            // While the level is paused the death timer stops, because the unscaled delta would
            // otherwise keep running.
            if (LevelStateMachine.GetInstance().IsPaused)
            {
                return;
            }
            DeadConfig deadConfig = owner.deadConfig;
            // Unscaled delta keeps the timer at real-time speed even while deadTimeScale is
            // slowing the game.
            timer.Update(Time.unscaledDeltaTime);
            if (timer.IsEnd)
            {
                owner.deadTimeScale.EnableTimeScale(false);
                // Kill returns the boss to EnemySpawner unless the machine reports RelaxState or
                // EscapeState.
                owner.Kill();
            }

            if (!transparentEnabled && timer.Exceed(deadConfig.transparentPoint))
            {
                transparentEnabled = true;
                // Swaps the shared material on the skinned renderer and plays the dissolve on
                // animator layer 3. Init puts defaultMaterial back.
                deadConfig.renderer.sharedMaterial = deadConfig.transparentMaterial;
                owner.animator.Play("EnemyDead", 3);
                deadConfig.weapon.SetActive(false);
            }

            if (!vicory && timer.Exceed(deadConfig.statisticPoint))
            {
                vicory = true;
                // Passing null to SetupBoss detaches this boss from the battle controller once the
                // statistic point passes.
                BossBattleController.Instance.DelayExitBossZone();
                BossBattleController.Instance.SetupBoss(null);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = true;
        }
    }

    #region 射击相关的状态机
    /// <summary>
    /// 射击飞锥的复合状态
    /// </summary>
    class ShootAttackState : CompositeState<BossSamurai>
    {
        /// <summary>
        /// Wires the wait, shoot and lock phases together. The initial substate is ShootLockState,
        /// so the first wave locks targets immediately without waiting.
        /// </summary>
        public ShootAttackState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            List<IState> states = new List<IState>();
            states.Add(new ShootAttackWaitState(owner, hsm));
            states.Add(new DoShootAttackState(owner, hsm));
            states.Add(new ShootLockState(owner, hsm));
            Init(states, "ShootLockState");
        }

        public override void OnEnter()
        {
            var config = owner.fallingSpearConfig;
            config.currentWaveCount = 0;
            // Integer Random.Range excludes the maximum. A range of 2 to 4 gives two or three
            // waves, and equal bounds give exactly that many.
            int randomWaveCount = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
            config.runningTimeWaveMax = randomWaveCount;
            base.OnEnter();
        }

        /// <summary>
        /// Keeps pace with the player during the whole attack. The speed is clamped to [0,
        /// MoveSpeedBake] as in MoveState.
        /// </summary>
        public override void Update()
        {
            float playerSpeed = PlayerController.Instance.MoveSpeed;
            float rslt = Mathf.Clamp(playerSpeed, 0, PlayerController.Instance.MoveSpeedBake);
            owner.locomotion.Speed = rslt;
            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
            // Returns any hints still on screen when the attack is cut short, for example by
            // HandleAttackEnd after the player dies.
            foreach (var item in owner.fallingSpearConfig.hintInstanceContainer)
            {
                owner.RecycleBullet(item, owner.fallingSpearConfig.attackHint);
            }
            owner.fallingSpearConfig.hintInstanceContainer.Clear();
            ParticleSystemPlayHelper.PlayFx(owner.fallingSpearConfig.prepareFx, false);
        }
    }


    /// <summary>
    /// 攻击准备时间
    /// </summary>
    class ShootAttackWaitState : State<BossSamurai>
    {
        Timer timer;
        public ShootAttackWaitState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.fallingSpearConfig.jumpAttackWaitTime);
        }

        /// <summary>
        /// The timer is recreated on each entry, so a jumpAttackWaitTime just set by
        /// ChooseAttackPattern or Attack takes effect.
        /// </summary>
        public override void OnEnter()
        {
            timer = new Timer(owner.fallingSpearConfig.jumpAttackWaitTime);
            timer.Reset();
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                // After the wait, the attack locks new targets for the next wave.
                hsm.ChangeState("ShootAttackState::ShootLockState");
            }
        }
    }

    /// <summary>
    /// 射击前的目标锁定状态
    /// </summary>
    class ShootLockState : State<BossSamurai>
    {
        Timer timer;
        BulletPosition bulletPosition;
        List<BulletPosition> positionContainer;
        List<BulletPosition> runningTimeContainer;
        public ShootLockState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.fallingSpearConfig.attackLockTime);
            positionContainer = new List<BulletPosition>() { BulletPosition.Left, BulletPosition.Center, BulletPosition.Right };
            runningTimeContainer = new List<BulletPosition>();
            var config = owner.fallingSpearConfig;
            // These lists live on the shared config so that ShootAttackState and
            // DoShootAttackState can read and clear them. Creating them here in Awake means they
            // exist before any OnExit iterates them.
            config.cachedBulletTarget = new List<FallingSpearTarget>();
            config.hintInstanceContainer = new List<GameObject>();
        }

        /// <summary>
        /// Picks the wave's lanes, builds one target and one floor hint per shot, and starts the
        /// attack animation and preparation effect.
        /// </summary>
        public override void OnEnter()
        {
            timer.Reset();
            var config = owner.fallingSpearConfig;
            runningTimeContainer.Clear();
            runningTimeContainer.AddRange(positionContainer);
            int shootCount = UnityEngine.Random.Range(config.attackCountMin, config.attackCountMax);
            config.cachedBulletTarget.Clear();
            // Lanes are drawn without repeats until all three are used, then the pool refills.
            // With shootCount 4, one possible sequence is Left, Right, Center, then one lane drawn
            // from the refilled three.
            for (int i = 0; i < shootCount; i++)
            {
                bulletPosition = runningTimeContainer[UnityEngine.Random.Range(0, runningTimeContainer.Count)];
                runningTimeContainer.Remove(bulletPosition);
                if (runningTimeContainer.Count == 0)
                {
                    runningTimeContainer.AddRange(positionContainer);
                }
                // The loop index doubles as the step, so each later spear in the wave lies one
                // stepOffset further along z.
                FallingSpearTarget fallingSpearTarget = owner.GetShootPoint(bulletPosition, i);
                config.cachedBulletTarget.Add(fallingSpearTarget);
                GameObject hint = owner.GetBullet(config.attackHint);
                hint.transform.position = fallingSpearTarget.TargetPosition();
                config.hintInstanceContainer.Add(hint);
            }
            owner.animator.SetTrigger("StartAttack");
            ParticleSystemPlayHelper.PlayFx(config.prepareFx, true);
        }

        /// <summary>
        /// Until the lock time ends, the hints are moved every frame to follow their targets,
        /// flattened to y 0.1 just above the ground.
        /// </summary>
        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("ShootAttackState::DoShootAttackState");
            }
            //stuck highlight after animation when player is dead
            var config = owner.fallingSpearConfig;
            // Relies on hintInstanceContainer and cachedBulletTarget having the same count and
            // order, as OnEnter builds them.
            for (int i = 0; i < config.hintInstanceContainer.Count; i++)
            {
                GameObject hint = config.hintInstanceContainer[i];
                FallingSpearTarget fallingSpearTarget = config.cachedBulletTarget[i];
                Vector3 position = fallingSpearTarget.TargetPosition();
                position.y = 0.1f;
                hint.transform.position = position;
            }
        }

        /// <summary>
        /// Freezes every target and snaps its hint to the final position, so the spears land where
        /// the player last saw the markers.
        /// </summary>
        public override void OnExit()
        {
            var config = owner.fallingSpearConfig;
            for (int i = 0; i < config.cachedBulletTarget.Count; i++)
            {
                config.cachedBulletTarget[i].SetTargetLocked();
                var target = config.cachedBulletTarget[i];
                var hint = config.hintInstanceContainer[i];
                Vector3 position = target.TargetPosition();
                position.y = 0.1f;
                hint.transform.position = position;
            }
        }
    }

    class DoShootAttackState : State<BossSamurai>
    {
        Timer timer;
        int bulletShooted;
        bool markExitAttack;
        Timer delayTimer;
        bool hintDisabled;

        public DoShootAttackState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.fallingSpearConfig.attackDuration);
            delayTimer = new Timer(owner.fallingSpearConfig.bulletDelayTime);
        }

        /// <summary>
        /// Counts the wave, stops the preparation effect and starts the throw animation.
        /// </summary>
        public override void OnEnter()
        {
            delayTimer.Reset();
            timer.Reset();
            bulletShooted = 0;
            hintDisabled = false;
            var config = owner.fallingSpearConfig;
            config.currentWaveCount++;
            ParticleSystemPlayHelper.PlayFx(config.prepareFx, false);
            owner.animator.SetTrigger("EndAttack");
        }

        public override void OnExit()
        {
            var config = owner.fallingSpearConfig;
            foreach (var item in config.hintInstanceContainer)
            {
                owner.RecycleBullet(item,config.attackHint);
            }
            config.hintInstanceContainer.Clear();
        }

        public override void Update()
        {
            delayTimer.Update();
            timer.Update();
            var config = owner.fallingSpearConfig;
            // One spear per delay period, in target order. With three targets and a delay of 0.2,
            // shots fall roughly 0.2, 0.4 and 0.6 after entry, and no more once every target is
            // used.
            if (delayTimer.IsEnd && bulletShooted < config.cachedBulletTarget.Count)
            {
                delayTimer.Reset();
                Shoot();
                bulletShooted++;
            }
            // Hints disappear partway through the wave at hintDisableTime, before the wave's timer
            // ends.
            if(!hintDisabled && timer.Exceed(config.hintDisableTime))
            {
                foreach (var item in config.hintInstanceContainer)
                {
                    owner.RecycleBullet(item, config.attackHint);
                }
                config.hintInstanceContainer.Clear();
                hintDisabled = true;
            }
            if (timer.IsEnd)
            {
                // With runningTimeWaveMax 2, the first wave returns to the wait state and the
                // second ends the attack through HandleAttackEnd.
                if (config.currentWaveCount >= config.runningTimeWaveMax)
                {
                    markExitAttack = true;
                }
                else
                {
                    markExitAttack = false;
                }
                SwitchState();
            }
        }

        void SwitchState()
        {
            if (markExitAttack)
            {
                owner.HandleAttackEnd();
            }
            else
            {
                hsm.ChangeState("ShootAttackState::ShootAttackWaitState");
            }
        }

        /// <summary>
        /// Uses bulletShooted as the target index before Update increments it, so shot n goes to
        /// cachedBulletTarget[n].
        /// </summary>
        void Shoot()
        {
            var config = owner.fallingSpearConfig;
            var bullet = owner.GetBullet(config.spearPrefab);
            FallingSpear spear = bullet.GetComponent<FallingSpear>();
            // The spear is given its prefab so it can presumably be recycled to the matching pool
            // queue.
            spear.Init(config.cachedBulletTarget[bulletShooted].TargetPosition(), owner, config.spearPrefab);
            if(GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.BossSkillLanceOfLonginus, this);
            }
        }
    }
    #endregion

    #region 召唤对象的状态机
    /// <summary>
    /// 召唤攻击状态
    /// </summary>
    class SummonState : CompositeState<BossSamurai>
    {
        /// <summary>
        /// The initial substate is DoSummonState, so the first wave summons without the wait.
        /// </summary>
        public SummonState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            List<IState> states = new List<IState>();
            states.Add(new SummonWaitState(owner, hsm));
            states.Add(new DoSummonState(owner, hsm));
            Init(states, "DoSummonState");
        }

        public override void OnEnter()
        {
            var config = owner.summonAttackConfig;
            config.currentWaveCount = 0;
            config.currentAccelerationCount = 0;
            // Integer Random.Range excludes the maximum, so the wave count lies between
            // attackWaveMin and attackWaveMax - 1.
            int randomWaveCount = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
            config.runningTimeWaveMax = randomWaveCount;
            base.OnEnter();
        }

        public override void Update()
        {
            // Keeps pace with the player during the summon, clamped as in MoveState.
            float playerSpeed = PlayerController.Instance.MoveSpeed;
            float rslt = Mathf.Clamp(playerSpeed, 0, PlayerController.Instance.MoveSpeedBake);
            owner.locomotion.Speed = rslt;
            base.Update();
        }

        public override void OnExit()
        {
            var config = owner.summonAttackConfig;
            base.OnExit();
        }
    }

    class SummonWaitState : State<BossSamurai>
    {
        Timer timer;
        public SummonWaitState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.summonAttackConfig.summonAttackWaitTime);
        }

        /// <summary>
        /// The timer is recreated so the summonAttackWaitTime just written by ChooseAttackPattern
        /// applies.
        /// </summary>
        public override void OnEnter()
        {
            timer = new Timer(owner.summonAttackConfig.summonAttackWaitTime);
            timer.Reset();
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("SummonState::DoSummonState");
            }
        }
    }

    class DoSummonState : State<BossSamurai>
    {
        Timer timer;
        Queue<SummonPoint> summonPoints;
        public DoSummonState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.summonAttackConfig.doSummonDuration);
        }

        /// <summary>
        /// Computes this wave's summon points once, then marks each of them with an effect while
        /// the summon animation plays.
        /// </summary>
        public override void OnEnter()
        {
            timer.Reset();
            var config = owner.summonAttackConfig;
            summonPoints = owner.GetSummonPoint();
            PlayFx();
            owner.animator.Play("Attack",1);
        }

        void PlayFx()
        {
            var config = owner.summonAttackConfig;
            foreach (var item in summonPoints)
            {
               // Effects sit 0.1 above each point so they show on the ground.
               GameObject instance = ParticlePool.Instance.CreateFxWithoutDynamicGroup(config.summonPointFx, item.position + new Vector3(0,0.1f,0), Quaternion.identity);
                ParticleSystemPlayHelper.PlayFx(instance);
            }
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlaySingleAudio(AudioName.BossSkillSummon);
            }
        }

        /// <summary>
        /// When doSummonDuration ends, every point receives a randomly chosen prefab. The attack
        /// then ends or waits for the next wave.
        /// </summary>
        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                var config = owner.summonAttackConfig;
                config.currentWaveCount++;
                foreach (var item in summonPoints)
                {
                    // elementPrefabs needs at least one entry, because the index is drawn from [0,
                    // Length).
                    int index = UnityEngine.Random.Range(0, config.elementPrefabs.Length);
                    owner.SummonGameElement(item, config.elementPrefabs[index]);
                }
                if (config.currentWaveCount >= config.runningTimeWaveMax)
                {
                    owner.HandleAttackEnd();
                }
                else
                {
                    hsm.ChangeState("SummonState::SummonWaitState");
                }

            }
        }

        public override void OnExit()
        {
            // The points belong to a single wave, so the queue is dropped on exit and rebuilt on
            // the next entry.
            summonPoints = null;
        }
    }
    #endregion

    #region 掷锤子的状态机
    class SpearAttackState : CompositeState<BossSamurai>
    {
        GameObject hintItem;
        public SpearAttackState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            List<IState> states = new List<IState>();
            states.Add(new PrepareSpearAttackState(owner, hsm));
            states.Add(new SpearAttackingState(owner, hsm));
            states.Add(new SpearAttackExitState(owner, hsm));
            Init(states, "PrepareSpearAttackState");
        }

        /// <summary>
        /// One hint is taken from the pool for the whole attack and hidden until preparation shows
        /// it. OnExit recycles the same instance.
        /// </summary>
        public override void OnEnter()
        {
            var config = owner.throwSpearConfig;
            config.attckCount = 0;
            // Integer Random.Range excludes the maximum, so the throw count lies between
            // attackWaveMin and attackWaveMax - 1.
            int randomWave = UnityEngine.Random.Range(config.attackWaveMin, config.attackWaveMax);
            config.runningTimeWaveMax = randomWave;
            hintItem = owner.GetBullet(config.attackHint);
            config.hintInstance = hintItem;
            config.hintInstance.SetActive(false);
            base.OnEnter();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
            owner.throwSpearConfig.hintInstance = null;
            // hintItem is the instance taken in OnEnter, so it is the one returned here even after
            // the config reference is cleared.
            owner.RecycleBullet(hintItem, owner.throwSpearConfig.attackHint);
        }
    }

    class PrepareSpearAttackState : State<BossSamurai>
    {
        Timer timer;
        GameObject hintItem;
        bool targetLocked;
        Vector3 targetPosition;
        public PrepareSpearAttackState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.throwSpearConfig.prepareDuration);
        }

        /// <summary>
        /// Each throw starts by showing the hint at the player's start offset and re-arming the
        /// lane lock.
        /// </summary>
        public override void OnEnter()
        {
            owner.animator.SetTrigger("SpearAttack");
            timer.Reset();
            var config = owner.throwSpearConfig;
            config.hintInstance.SetActive(true);
            hintItem = owner.throwSpearConfig.hintInstance;
            hintItem.transform.position = PlayerController.Instance.transform.position + config.startHintOffset;
            targetLocked = false;
            ParticleSystemPlayHelper.PlayFx(config.prepareFx);
        }

        /// <summary>
        /// The hint chases a point offset from the player. It eases in x and y, while its z moves
        /// from the start offset to the target offset in step with the timer.
        /// </summary>
        public override void Update()
        {
            timer.Update();
            var config = owner.throwSpearConfig;
            targetPosition = PlayerController.Instance.transform.position + config.hintOffset;

            Vector3 currentHintStartPosition = PlayerController.Instance.transform.position + config.startHintOffset;
            // After the lock, only the x coordinate stays fixed to the locked lane. z and y still
            // follow the player.
            if (targetLocked)
            {
                targetPosition.x = config.lockedRoad;
            }
            // The lerp factor is hintFollowSpeed times the frame time, so a higher speed makes the
            // hint catch up faster, and the factor can exceed 1 on long frames.
            Vector3 position = Vector3.Lerp(hintItem.transform.position, targetPosition, config.hintFollowSpeed * Time.deltaTime);
            // z is overwritten, so the hint reaches the target z offset exactly when the
            // preparation timer ends.
            position.z = Mathf.Lerp(currentHintStartPosition.z, targetPosition.z, timer.NormalizedTime);
            hintItem.transform.position = position;
            if (!targetLocked && timer.Exceed(config.lockTimePoint))
            {
                targetLocked = true;
                // Snaps x to the nearest lane. With RoadWidth 2.5, x 3.4 gives 1.36, which rounds
                // to 1, so the lane is 2.5. x -3.9 gives -1.56, which rounds to -2, so the lane is
                // -5.
                config.lockedRoad = Mathf.RoundToInt(targetPosition.x / RoadWidth) * RoadWidth;
                Animator anim = hintItem.GetComponent<Animator>();
                // The lock animation on the hint shows the player that the lane is now fixed.
                anim.Play("BossSpearHint_lock", 0);
            }

            if (timer.IsEnd)
            {
                hsm.ChangeState("SpearAttackState::SpearAttackingState");
            }
        }

        public override void OnExit()
        {
            var config = owner.throwSpearConfig;
            ParticleSystemPlayHelper.PlayFx(config.prepareFx, false);
        }
    }

    class SpearAttackingState : State<BossSamurai>
    {
        Timer timer;
        bool shootEnabled;
        bool animationEnabled;
        public SpearAttackingState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.throwSpearConfig.attackDuration);
        }

        /// <summary>
        /// Counts the throw and re-arms the one-shot animation and shot flags.
        /// </summary>
        public override void OnEnter()
        {
            var config = owner.throwSpearConfig;
            config.attckCount++;
            timer.Reset();
            shootEnabled = false;
            animationEnabled = false;
        }

        public override void Update()
        {
            timer.Update();
            var config = owner.throwSpearConfig;
            if (timer.Exceed(config.animationPoint) && !animationEnabled)
            {
                animationEnabled = true;
                owner.animator.SetTrigger("ExitSpearAttack");
            }
            // Fires once. Until then, the else branch keeps the hint's z level with the player.
            if (timer.Exceed(config.shootTimePoint) && !shootEnabled)
            {
                shootEnabled = true;
                Shoot();
                config.hintInstance.SetActive(false);
            }
            else
            {
                //hintinstance跟随玩家
                Vector3 currentHintPosition = config.hintInstance.transform.position;
                // Only z is updated, so the hint keeps its locked lane and height.
                currentHintPosition.z = PlayerController.Instance.transform.position.z + config.hintOffset.z;
                config.hintInstance.transform.position = currentHintPosition;
            }
            if (timer.IsEnd)
            {
                // The last throw ends the attack. Otherwise the boss prepares another throw.
                if (config.attckCount >= config.runningTimeWaveMax)
                {
                    owner.HandleAttackEnd();
                }
                else
                {
                    hsm.ChangeState("SpearAttackState::PrepareSpearAttackState");
                }
            }
        }

        void Shoot()
        {
            var config = owner.throwSpearConfig;
            var item = owner.GetBullet(config.spearBullet);
            BossSpear spear = item.GetComponent<BossSpear>();
            item.transform.position = config.shootPoint.position;
            Transform player = PlayerController.Instance.transform;
            Vector3 hintPosition = player.position;
            // Aims at the player's current position with x replaced by the locked lane, then adds
            // targetOffset.
            hintPosition.x = config.lockedRoad;
            spear.Init(config.shootPoint.position, hintPosition + config.targetOffset, config.gravitySpeed, config.throwAngle, owner, config.spearBullet);
            ParticleSystem fx = config.attackFx;
            // The muzzle effect is turned to face the bullet's direction before it plays.
            fx.transform.forward = item.transform.forward;
            ParticleSystemPlayHelper.PlayFx(fx);
            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.BossSkillShadowlessSword, this);
            }
        }

    }

    /// <summary>
    /// 对象发射后的过渡状态
    /// </summary>
    class SpearAttackExitState : State<BossSamurai>
    {
        public SpearAttackExitState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
    }
    #endregion

    /// <summary>
    /// 逃脱状态,只有在血量符合提示后触发,时间短很多
    /// </summary>
    class EscapeState : State<BossSamurai>
    {
        Timer timer;
        public EscapeState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.escapeTime);
        }

        /// <summary>
        /// The timer is recreated from escapeTime on each entry, because SetupBossEnemy can change
        /// that value after Awake.
        /// </summary>
        public override void OnEnter()
        {
            timer = new Timer(owner.escapeTime);
            timer.Reset();
            // The boss runs at escapeSpeed, and nothing in this state changes that speed until the
            // timer ends.
            owner.locomotion.Speed = owner.escapeSpeed;
        }

        /// <summary>
        /// When escapeTime ends the boss disappears into RelaxState.
        /// </summary>
        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("RelaxState");
            }
        }
    }

    /// <summary>
    /// 休整状态,重置boss到玩家的攻击范围之外等一会
    /// </summary>
    class RelaxState : State<BossSamurai>
    {
        Timer timer;
        public RelaxState(BossSamurai owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        /// <summary>
        /// Hides the boss and its health bar and stops it for a random duration.
        /// </summary>
        public override void OnEnter()
        {
            // The float Random.Range includes both ends, so relaxTime (10, 20) waits anywhere from
            // 10 to 20 seconds.
            float time = UnityEngine.Random.Range(owner.relaxTime.x, owner.relaxTime.y);
            timer = new Timer(time);
            BossBattleController.Instance.BossVisible = false;
            BossBattleController.Instance.EnableBossHP = false; //保证bosshp不显示
            timer.Reset();
            owner.locomotion.Speed = 0;
            // Disabling the character controller along with the root means the hidden boss cannot
            // collide.
            owner.SetBossVisible(false);
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                CurvySpline spline = PlayerController.Instance.GetCenterSpline();
                Vector3 position = PlayerController.Instance.transform.position;
                CurvySpline returnSpline = null;
                // Places the boss visibleDistance ahead of the player on the player's center
                // spline and rebinds locomotion to the spline that is returned.
                position = CurvySplineHelper.GetTargetPositionByDistance(spline, position, GameElementController.Instance.visibleDistance, out returnSpline);
                owner.transform.position = position;
                owner.locomotion.Init(returnSpline, position);
                hsm.ChangeState("MoveState");
            }
        }

        /// <summary>
        /// Shows the boss and restores the health bar whichever way this state is left.
        /// </summary>
        public override void OnExit()
        {
            owner.SetBossVisible(true);
            BossBattleController.Instance.EnableBossHP = true;
            BossBattleController.Instance.BossVisible = true;
        }
    }
    #endregion

    /// <summary>
    /// The spacing between lanes. GetShootPoint offsets spears by it, and the spear lock snaps to
    /// its multiples.
    /// </summary>
    public static readonly float RoadWidth = 2.5f;
    /// <summary>
    /// Used as the exclusive maximum of Random.Range(1, ...), so each summon wave has one or two
    /// points.
    /// </summary>
    static readonly int MaxVerticalShootCount = 3;
    /// <summary>
    /// These tag hashes are bound to animator layers in Start.
    /// </summary>
    static readonly int DeathTagHash = Animator.StringToHash("Death"); //用于射击判定检测
    static readonly int AttackTagHash = Animator.StringToHash("Attack");
    static readonly int HurtTagHash = Animator.StringToHash("Hurt");
    static readonly int CounterHurtTagHash = Animator.StringToHash("CounterHurt");

    /// <summary>
    /// Maps each configured pattern to its tuning. SetupBossEnemy fills it, and ChooseAttackPattern
    /// and Attack read it.
    /// </summary>
    Dictionary<BossAttackPattern, BossEnemyConfig.AttackConfig> attackConfigContainer;

    /// <summary>
    /// Free instances queued per prefab. GetBullet dequeues from it, and RecycleBullet and
    /// RecycleAliveBullet enqueue into it.
    /// </summary>
    Dictionary<GameObject/*prefab*/, Queue<GameObject>> freeBulletContainer;

    /// <summary>
    /// Every instance handed out by GetBullet, mapped to its prefab, so RecycleAliveBullet can
    /// return all of them to the right queue.
    /// </summary>
    Dictionary<GameObject /*instance*/, GameObject/*prefab*/> aliveBulletsContainer;

    /// <summary>
    /// Passed to EnemyHelper.EnemyUpdateTransform every frame. IdleState, MoveInState and DeadState
    /// set or clear it.
    /// </summary>
    bool disableLocomotion;
    /// <summary>
    /// Reset when an attack starts or ends. MoveState advances it and only chooses an attack once
    /// it ends.
    /// </summary>
    Timer attackCoolDownTimer;

    //每次acc以后重新刷新可以被召唤的曲线容器
    List<CurvySpline> runningTimeSplineContainer;

    /// <summary>
    /// The resting local position of hurtFx, captured in Start as the base for each hit's random
    /// jitter.
    /// </summary>
    Vector3 hurtFxPosition;

    /// <summary>
    /// Builds the containers, the timers and every state, then starts in IdleState.
    /// </summary>
    void Awake()
    {
        connectTaskType = new Gravity.DravoRo.KPIType[] {Gravity.DravoRo.KPIType.KillBossEnemy,
            Gravity.DravoRo.KPIType.KillEnemy};
        attackCoolDownTimer = new Timer(attackCoolDownTime);
        animatorStateController = GetComponentInChildren<AnimatorStateController>();
        animator = GetComponentInChildren<Animator>();
        characterController = GetComponent<CharacterController>();
        freeBulletContainer = new Dictionary<GameObject, Queue<GameObject>>();
        attackConfig = new List<BossAttackPattern>();
        aliveBulletsContainer = new Dictionary<GameObject, GameObject>();
        // Every top-level state and composite must be added here before Init, because states are
        // later addressed only by their name strings.
        hsm = new HierarchicalStateMachine(enableDebug, gameObject);
        List<IState> states = new List<IState>();
        states.Add(new IdleState(this, hsm)); //空状态 不接受伤害 用于剧情或被击退
        states.Add(new MoveState(this, hsm)); //攻击状态
        states.Add(new BackState(this, hsm)); //返回状态
        states.Add(new ForwardState(this, hsm)); //前进状态
        states.Add(new HurtState(this, hsm)); //濒死受伤状态
        states.Add(new DeadState(this, hsm)); //死亡状态
        states.Add(new CounterHurtState(this, hsm)); //抢脸受伤状态
        states.Add(new TauntState(this, hsm)); //开幕嘲讽状态
        states.Add(new EscapeState(this, hsm));//逃跑状态
        states.Add(new RelaxState(this, hsm));//休息状态
        states.Add(new MoveInState(this, hsm));//进场状态

        states.Add(new ShootAttackState(this, hsm));//射击攻击状态
        states.Add(new SummonState(this, hsm));//召唤攻击状态
        states.Add(new SpearAttackState(this, hsm));//扔射状态

        hsm.Init(states, "IdleState");
        // The sensor's trigger starts the boss battle. Init re-enables the sensor.
        moveSensor.TriggerEnter += StartMove;
        runningTimeSplineContainer = new List<CurvySpline>();
    }

    private void Start()
    {
        // Binds the death tag to layer 2 and the attack, hurt and counter-hurt tags to layer 1 of
        // the animator.
        animatorStateController.BindTagLayer(DeathTagHash, 2);
        animatorStateController.BindTagLayer(AttackTagHash, 1);
        animatorStateController.BindTagLayer(HurtTagHash, 1);
        animatorStateController.BindTagLayer(CounterHurtTagHash, 1);
        hurtFxPosition = hurtFx.transform.localPosition;
    }

    /// <summary>
    /// Runs the state logic first, so speeds set by a state this frame are used by
    /// EnemyUpdateTransform.
    /// </summary>
    private void Update()
    {
        hsm.Update();
        // invincibleTimer is only created in Init, so Init has to run before the first Update.
        invincibleTimer.Update();
        EnemyHelper.EnemyUpdateTransform(locomotion, disableLocomotion, characterController, gravitySpeed);
        if(PlayerController.Instance.IsDead)
        {
            // When the player dies mid-attack, the attack is ended so the boss falls back to
            // moving or closing in.
            if (hsm.In("ShootAttackState", "SummonState", "SpearAttackState"))
            {
                HandleAttackEnd();
            }
        }
    }

    /// <summary>
    /// boss击杀
    /// </summary>
    void Kill()
    {
        // A hidden or fleeing boss is not recycled.
        if (hsm.In("RelaxState", "EscapeState"))
        {
            return;
        }
        EnemySpawner.Instance.RecycleEnemy(gameObject);
        // Clears every listener so that a recycled boss no longer pushes health updates to old
        // subscribers.
        NotifyPropertyChanged = null;
        RecycleAliveBullet();
    }

    /// <summary>
    /// Routes a message string to its effect. Only Taunt, Summon, Blade and BladeLeft play
    /// anything, and Summon also plays the shake sound.
    /// </summary>
    void PlayFx(string message)
    {
        if (message == JumpAttackFxMsg)
        {
            
        }
        else if (message == DeadFxMsg)
        {
          
        }
        else if (message == TauntMsg)
        {
            ParticleSystemPlayHelper.PlayFx(tauntFx);
        }
        else if (message == SummonMsg)
        {
            ParticleSystemPlayHelper.PlayFx(summonAttackConfig.attackFx);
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
    /// Picks the next attack at random, then writes its tuning into the matching config and enters
    /// that attack's state.
    /// </summary>
    void ChooseAttackPattern()
    {
        if (PlayerController.Instance.IsDead)
        {
            return;
        }

        // The list is a copy of attackConfig with the current pattern removed. With patterns
        // [FallingSpear, Summon, ThrowSpear] and FallingSpear current, the draw is between Summon
        // and ThrowSpear. With a single pattern the list is empty, so that pattern is kept.
        List<BossAttackPattern> attackPatterns = new List<BossAttackPattern>();
        attackPatterns.AddRange(attackConfig);
        attackPatterns.Remove(currentAttackPattern);
        if (attackPatterns.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, attackPatterns.Count);
            BossAttackPattern chosedPattern = attackPatterns[randomIndex];
            currentAttackPattern = chosedPattern;
        }
        // SetupBossEnemy must have registered this pattern, otherwise the dictionary lookup fails.
        var config = attackConfigContainer[currentAttackPattern];
        int extraBossLevel = 0;
        // In endless levels the boss level is added to both wave bounds. With bounds 2 to 4 at
        // boss level 3, the bounds become 5 to 7.
        if(LevelManager.Instance.levelType == LevelType.EndlessLevel)
        {
            extraBossLevel = ChunkManager.Instance.bossLevel;
        }
        switch (currentAttackPattern)
        {
            case BossAttackPattern.FallingSpear:
                fallingSpearConfig.attackWaveMax = config.attackWaveMax + extraBossLevel;
                fallingSpearConfig.attackWaveMin = config.attackWaveMin + extraBossLevel;
                fallingSpearConfig.jumpAttackWaitTime = config.bossWaveWaitTime;
                fallingSpearConfig.spearPrefab = config.bulletPrefab;
                fallingSpearConfig.attackCountMax = config.attackCountMax;
                fallingSpearConfig.attackCountMin = config.attackCountMin;
                hsm.ChangeState("ShootAttackState");
                break;
            case BossAttackPattern.Summon:
                summonAttackConfig.attackWaveMax = config.attackWaveMax + extraBossLevel;
                summonAttackConfig.attackWaveMin = config.attackWaveMin + extraBossLevel;
                summonAttackConfig.summonAttackWaitTime = config.bossWaveWaitTime;
                summonAttackConfig.elementPrefabs = config.summonPrefab;
                summonAttackConfig.enemyInfo = config.enemyInfo;
                hsm.ChangeState("SummonState");
                break;
            case BossAttackPattern.ThrowSpear:
                throwSpearConfig.attackWaveMin = config.attackWaveMin + extraBossLevel;
                throwSpearConfig.attackWaveMax = config.attackWaveMax + extraBossLevel;
                hsm.ChangeState("SpearAttackState");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Starts the battle once through BossBattleController, then disables the sensor so that later
    /// triggers are ignored.
    /// </summary>
    void StartMove(Collider other)
    {
        BossBattleController controller = BossBattleController.Instance;
        if (controller == null)
        {
            return;
        }
        controller.StartBossBattle();
        moveSensor.SetEnable(false);
    }

    /// <summary>
    /// 随机召唤某个对象
    /// </summary>
    /// <param name="point"></param>
    void SummonGameElement(SummonPoint point, GameObject prefab)
    {
        // Prefabs without an IEnemy component are treated as plain elements: they are taken from
        // GameElementController and placed on the point with unit scale.
        if(prefab.GetComponent<IEnemy>() == null)
        {
            GameObject instance = GameElementController.Instance.GetFreeObject(prefab);
            instance.transform.position = point.position;
            instance.transform.rotation = point.rotation;
            instance.transform.localScale = Vector3.one;
        }
        else
        {
            // Enemies are spawned on the point's spline through EnemySpawner with the configured
            // enemyInfo.
            var config = summonAttackConfig;
            EnemySpawner.Instance.SpawnEnemy(prefab, point.spline, point.position, config.enemyInfo);
        }
    }
    #region Boss弹药管理
    //释放所有instance的内存
    void RecycleAliveBullet()
    {
        // The loop only reads the dictionary. Clearing happens after the loop, because changing a
        // Dictionary while enumerating it throws.
        foreach (var item in aliveBulletsContainer)
        {
            var instance = item.Key;
            var prefab = item.Value;
            instance.SetActive(false);
            // Recycled instances are parked under the boss at its origin, the same way
            // RecycleBullet parks them.
            instance.transform.SetParent(transform, false);
            instance.transform.localPosition = Vector3.zero;
            if (freeBulletContainer.ContainsKey(prefab))
            {
                freeBulletContainer[prefab].Enqueue(instance);
            }
            else
            {
                Queue<GameObject> instancePool = new Queue<GameObject>();
                instancePool.Enqueue(instance);
                freeBulletContainer.Add(prefab, instancePool);
            }
        }
        aliveBulletsContainer.Clear();
    }
   
    #endregion

    /// <summary>
    /// Forces a falling-spear attack from its registered config, without the endless-level wave
    /// bonus. It restarts the cooldown and enables the attack time scale.
    /// </summary>
    public void Attack()
    {
        attackCoolDownTimer.Reset();
        attackTimeScale.EnableTimeScale();
        var config = attackConfigContainer[BossAttackPattern.FallingSpear];
        fallingSpearConfig.attackWaveMax = config.attackWaveMax;
        fallingSpearConfig.attackWaveMin = config.attackWaveMin;
        fallingSpearConfig.jumpAttackWaitTime = config.bossWaveWaitTime;
        fallingSpearConfig.spearPrefab = config.bulletPrefab;
        fallingSpearConfig.attackCountMax = config.attackCountMax;
        fallingSpearConfig.attackCountMin = config.attackCountMin;
        hsm.ChangeState("ShootAttackState");
    }

    public void ChangeToMoveState()
    {
        hsm.ChangeState("MoveState");
    }

    /// <summary>
    /// Passing true starts the taunt and passing false returns the boss to idle.
    /// </summary>
    public void StartTaunt(bool enableTaunt)
    {
        if (enableTaunt)
        {
            hsm.ChangeState("TauntState");
        }
        else
        {
            hsm.ChangeState("IdleState");
        }
    }
    #region 接口方法集
    /// <summary>
    /// Resets the boss for a new fight: it stops lingering effects, registers with the battle
    /// controller, records full health, places the boss on its spline and hides the model until
    /// MoveIn.
    /// </summary>
    public void Init(InitConfig config)
    {
        ParticleSystemPlayHelper.PlayFx(deadConfig.deadFx, false);
        ParticleSystemPlayHelper.PlayFx(tauntFx, false);
        ParticleSystemPlayHelper.PlayFx(summonAttackConfig.attackFx, false);
        ParticleSystemPlayHelper.PlayFx(bladeLightFx, false);
        ParticleSystemPlayHelper.PlayFx(bladeLeftFx, false);
        // Registration happens before anything else in the fight, so BossBattleController sees
        // this boss from the start.
        BossBattleController.Instance.SetupBoss(this);
        moveSensor.SetEnable(true);
        // HP must already hold the boss's full health here, since hpTotal becomes the divisor for
        // the health bar.
        hpTotal = HP;
        hpFillAmount = 1;
        // Locomotion is updated once before the transform is set, so the rotation can be taken
        // from the new spline position straight away.
        locomotion.Init(config.curvySpline, config.position);
        locomotion.UpdateLocomotion();
        transform.position = config.position;
        locomotion.ignoreDirection = true;
        transform.rotation = locomotion.GetCurrentRotationWithoutSmooth();
        // A fresh invincibility timer. Its ended or running state at creation is up to Timer.
        invincibleTimer = new Timer(invincibleTime);
        isDead = false;
        bossRoot.SetActive(true);
        modelRoot.SetActive(false);
        deadConfig.weapon.SetActive(true);
        hsm.ChangeState("IdleState");
        // Layer 0 is left alone. Every other layer is set to its "Null" state to clear leftover
        // attack, death or hurt poses.
        for (int i = 1; i < animator.layerCount; i++)
        {
            animator.Play("Null", i);
        }
        // Restores the opaque material that DeadState replaced.
        deadConfig.renderer.sharedMaterial = deadConfig.defaultMaterial;
    }

    public void OnCounterStart()
    {
    }

    public void OnCounterEnd(bool success)
    {
    }


    /// <summary>
    /// Returns false without effect when the boss is dead, hidden or fleeing, when the battle has
    /// not started, or during invincibility. Otherwise it applies the damage and returns true.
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
        if (!invincibleTimer.IsEnd)
        {
            return false;
        }
        // Each accepted hit restarts invincibility, so hits arriving within invincibleTime of each
        // other count only once.
        invincibleTimer.Reset();
        HP -= args.damagePoint;

        // QTE and acceleration hits also burst coins from the boss's chest offset.
        if(args.attackType == GenericAttackType.PlayerQTE || args.attackType == GenericAttackType.AccelerationAttack)
        {
            DoCoinExplode();
        }

        // The effect is moved within a circle of radius hurtFxRange in the local x and y plane
        // around its stored position.
        Vector2 randomSphere = UnityEngine.Random.insideUnitCircle * hurtFxRange;
        hurtFx.transform.localPosition = hurtFxPosition + new Vector3(randomSphere.x, randomSphere.y, 0);
        ParticleSystemPlayHelper.PlayFx(hurtFx);
        animator.Play("EnemyHurt",3);
        // A lethal QTE or acceleration hit leads to CounterHurtState. Any other lethal hit leads
        // to HurtState. Both transitions pass false as the second argument.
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
            // Only surviving hits are counted, so CounterHurtState's escape check works on the
            // non-lethal hit count.
            hurtCount++;
            GameAudioManager gameAudioManager = GameAudioManager.GetInstance();
            if (gameAudioManager)
            {
            }
        }
        return true;
    }

    /// <summary>
    /// Runs only when a GameElementSplineMove instance exists.
    /// </summary>
    public void DoCoinExplode()
    {
        GameElementSplineMove gameElementSplineMove = GameElementSplineMove.Instance;
        if(gameElementSplineMove)
        {
            gameElementSplineMove.ApplyBigCoinExplode(wreckOffset, transform,true);
        }
    }
    #endregion

    #region 实现IBossEnemy
    #region 飞锥攻击
    /// <summary>
    /// 获取飞锥的标靶
    /// </summary>
    /// <param name="bulletPosition"></param>
    /// <param name="step"></param>
    /// <returns></returns>
    public FallingSpearTarget GetShootPoint(BulletPosition bulletPosition, int step)
    {
        FallingSpearConfig config = fallingSpearConfig;
        // Index 0, 1 and 2 give offsets of -RoadWidth, 0 and +RoadWidth, so the integer value of
        // bulletPosition must lie in 0..2.
        List<float> offset = new List<float>()
        {
            -RoadWidth, 0, RoadWidth
        };
        var target = fallingSpearConfig.targetOffset;
        // z gets a random jitter of up to ±offsetRandom plus the step offset. With targetOffset z
        // 10, jitter 0.5, step 2 and stepOffset 3, z becomes 16.5. x is zeroed because the lane
        // offset is passed separately.
        float randomOffset = UnityEngine.Random.Range(-fallingSpearConfig.offsetRandom, fallingSpearConfig.offsetRandom);
        target.z += randomOffset + step * config.stepOffset;
        target.x = 0;
        FallingSpearTarget rslt = new FallingSpearTarget(target, transform, offset[(int)bulletPosition]);
        return rslt;
    }
    #endregion

    #region 召唤
    public Queue<SummonPoint> GetSummonPoint()
    {
        Queue<SummonPoint> rslt = new Queue<SummonPoint>();
        SummonAttackConfig config = summonAttackConfig;
        // Candidates are the current lane's left spline, the current spline and the right spline.
        List<CurvySpline> currentRoadSpline = new List<CurvySpline>()
        {
            locomotion.CurrentLane.leftSpline,locomotion.CurrentSpline,locomotion.CurrentLane.rightSpline
        };
        // Integer Random.Range(1, maxSummonCount) excludes the maximum, and the loop below runs
        // waveCount + 1 times. With maxSummonCount 4, the result is two to four waves.
        int waveCount = UnityEngine.Random.Range(1, config.maxSummonCount);
        int wave = 0;
        runningTimeSplineContainer.Clear();
        runningTimeSplineContainer.AddRange(currentRoadSpline);
        while (waveCount >= 0)
        {
            waveCount--;
            // One or two points per wave, each taken from a different spline, because a picked
            // spline is removed until the wave ends.
            int shootCount = UnityEngine.Random.Range(1, MaxVerticalShootCount);
            for (int i = 0; i < shootCount; i++)
            {
                //随机召唤一个某个线路的对象
                CurvySpline spline = runningTimeSplineContainer[UnityEngine.Random.Range(0, runningTimeSplineContainer.Count)];
                //随机一个追加波后的距离
                float distance = UnityEngine.Random.Range(config.summonDistanceRange.x, config.summonDistanceRange.y) + config.step * wave;
                SummonPoint pt = new SummonPoint(spline, transform.position, distance);
                rslt.Enqueue(pt);
                runningTimeSplineContainer.Remove(spline);
            }
            // The three splines are refilled for the next wave, whose distances move out by one
            // more step.
            runningTimeSplineContainer.Clear();
            runningTimeSplineContainer.AddRange(currentRoadSpline);
            wave++;
        }
        return rslt;
    }
    #endregion

    #region 处理整体Boss攻击模式以后的战斗逻辑
    /// <summary>
    /// Restarts the cooldown, then closes in if the player is beyond the battle distance and
    /// otherwise paces the player.
    /// </summary>
    public void HandleAttackEnd()
    {
        attackCoolDownTimer.Reset();
        float currentDistance = CurvySplineHelper.DistanceBetweenTarget(locomotion, PlayerController.Instance.locomotion);
        if (currentDistance > battleDitance)
        {
            hsm.ChangeState("ForwardState");
        }
        else
        {
            hsm.ChangeState("MoveState");
        }
    }
    #endregion

    /// <summary>
    /// Shows or hides the boss root and turns collision with it on or off.
    /// </summary>
    public void SetBossVisible(bool visible)
    {
        characterController.enabled = visible;
        bossRoot.SetActive(visible);
    }

    /// <summary>
    /// Loads attack patterns and escape and relax tuning from the config. A null config leaves
    /// everything unchanged.
    /// </summary>
    public void SetupBossEnemy(BossEnemyConfig config)
    {
        if (!config)
        {
            return;
        }

        // The dictionary is created on first use and otherwise reused after clearing.
        if(attackConfigContainer == null)
        {
            attackConfigContainer = new Dictionary<BossAttackPattern, BossEnemyConfig.AttackConfig>();
        }
        else
        {
            attackConfigContainer.Clear();
        }
        // attackPatterns needs at least one entry, since the first entry becomes the current
        // pattern.
        currentAttackPattern = config.attackPatterns[0].attackPattern;
        escapeCount = config.escapeCount;
        escapeTime = config.escapeDuration;
        relaxTime = config.relaxTimeRange;
        // Each pattern may appear only once in the config, because Dictionary.Add throws on a
        // duplicate key.
        attackConfig.Clear();
        foreach (var item in config.attackPatterns)
        {
            attackConfig.Add(item.attackPattern);
            attackConfigContainer.Add(item.attackPattern, item);
        }
        //player至少有一次攻击的保证
        PlayerController.Instance.attackController.RegisterBossEnemy(gameObject);
    }
    #endregion

    /// <summary>
    /// Returns a living boss to normal movement, clearing layers 1 up to, but not including, the
    /// last layer.
    /// </summary>
    public void ResetBossAI()
    {
        if (isDead)
        {
            return;
        }
        int layerCount = animator.layerCount;
        for (int i = 1; i < layerCount - 1; i++)
        {
            animator.Play("Null", i);
        }
        HandleAttackEnd();
    }

    /// <summary>
    /// Reuses a queued instance of the prefab if one is free, otherwise instantiates one. Either
    /// way the instance is recorded as live against its prefab.
    /// </summary>
    public GameObject GetBullet(GameObject prefab)
    {
        GameObject rslt = null;

        if (freeBulletContainer.ContainsKey(prefab) && freeBulletContainer[prefab].Count > 0)
        {
            rslt = freeBulletContainer[prefab].Dequeue();
            rslt.SetActive(true);
            // Pooled instances are parked under the boss, so they are detached to the scene root
            // before reuse.
            rslt.transform.SetParent(null); //确保层级和位置，占比较小，直接这样写
        }
        else
        {
            rslt = GameObject.Instantiate(prefab);
        }

        // An instance that is still recorded as live must not be handed out again, because
        // Dictionary.Add throws on a duplicate key.
        aliveBulletsContainer.Add(rslt, prefab);
        return rslt;
    }

    /// <summary>
    /// Deactivates the instance, parks it under the boss at its origin, queues it for its prefab
    /// and removes it from the live set.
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
            Queue<GameObject> instancePool = new Queue<GameObject>();
            instancePool.Enqueue(instance);
            freeBulletContainer.Add(prefab, instancePool);
        }
        aliveBulletsContainer.Remove(instance);
    }
}
