/*
 * Runs an enemy that the player counters with a slide. A sensor trigger while idle plays a find
 * reaction, and the counter system's OnCounterEnd then sends the enemy either into an attack or
 * into a timed hurt phase that ends in death. Nested states are driven by a
 * HierarchicalStateMachine built in Awake and ticked from Update, and they read and write the
 * enemy's fields through owner. A qualifying player attack in Damage jumps straight to the death
 * state, which pushes the body along damageDirection and then recycles it through EnemySpawner.
 * Init must run on every reuse to reset locomotion, sensor, attack box and state.
 */
using System.Collections.Generic;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using System;

public class CounterEnemy : MonoBehaviour, IEnemy, IDamageable, ISupportCounter
{
    /// <summary>
    /// speedCurve over normalized time, scaled by scaleY, gives the push speed along
    /// damageDirection. gravitySpeed adds a constant vertical speed, and fxPrefab is spawned at
    /// offset from the body when the slide ends.
    /// </summary>
    [Serializable]
    public class DeathConfig
    {
        public AnimationCurve speedCurve;
        public float duration;
        public float scaleY;
        public float gravitySpeed;
        public ParticleSystem deadFx;
        public GameObject fxPrefab;
        public Vector3 offset;

        public DeathConfig()
        {
            duration = 1;
            scaleY = 1;
            speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }

    #region StateMachine

    private class IdleState : State<CounterEnemy>
    {
        public IdleState(CounterEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetInteger("Speed", 0);
        }
    }

    private class AttackState : State<CounterEnemy>
    {
        public AttackState(CounterEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("Attack");
        }

        public override void Update()
        {
            // Returns to idle only after the animation tagged Attack on layer 1 has finished.
            if (owner.animatorStateController.IsExit(AttackTagHash))
            {
                hsm.ChangeState("IdleState");
            }
        }
    }

    private class FindState : State<CounterEnemy>
    {
        public FindState(CounterEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            // findAnimator is optional. When set, its object is shown only while this state lasts
            // and is hidden again in OnExit.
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
                hsm.ChangeState("IdleState");
            }
        }

        public override void OnExit()
        {
            if (owner.findAnimator)
            {
                owner.findAnimator.gameObject.SetActive(false);
                owner.findAnimator.ResetTrigger("Find");
            }
        }
    }

    private class HurtState : State<CounterEnemy>
    {
        private float timer;

        public HurtState(CounterEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            // counterAttackTime is read on each entry, so an edit takes effect from the next hurt.
            timer = owner.counterAttackTime;
            owner.animator.SetTrigger("CounterHurt");

            var audio = GameAudioManager.GetInstance();
            if (audio)
            {
                
            }
        }

        public override void OnExit()
        {
            var audio = GameAudioManager.GetInstance();
            if (audio)
            {
                
            }
            // Switches layer 1, the layer the tag hashes are bound to in Start, to the state named
            // Null when the hurt state is left.
            owner.animator.Play("Null", 1);
        }

        public override void Update()
        {
            // The animator is advanced by unscaled frame time, or by zero while LevelStateMachine
            // reports a pause, so this step ignores Time.timeScale. The timer below still counts
            // down in scaled time.
            var isPasue = LevelStateMachine.GetInstance() ? LevelStateMachine.GetInstance().IsPaused : false;
            var times = isPasue ? 0 : Time.unscaledDeltaTime;
            owner.animator.Update(times);
            timer -= Time.deltaTime;
            // HurtSpeed rises linearly across the hurt window. Example: counterAttackTime 2 with
            // 0.5 s elapsed leaves timer at 1.5 and normalizedTime at 0.25, so the speed is a
            // quarter of the way from speedRange.x to speedRange.y.
            var normalizedTime = Mathf.Clamp01(1 - timer / owner.counterAttackTime);
            var speedRange = PlayerController.Instance.counterController.animationSpeedRange;
            var animationSpeed = Mathf.Lerp(speedRange.x,speedRange.y, normalizedTime);
            owner.animator.SetFloat("HurtSpeed", animationSpeed);
            if (timer < 0)
            {
                hsm.ChangeState("DeadState");
            }
        }
    }

    private class DeadState : State<CounterEnemy>
    {
        private Timer timer;

        public DeadState(CounterEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // The Timer is built once in Awake, so deathConfig.duration is fixed at that moment.
            timer = new Timer(owner.deathConfig.duration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.deathConfig.deadFx.gameObject.SetActive(true);
            owner.deathConfig.deadFx.Play();
            owner.animator.SetTrigger("Die");
        }

        public override void Update()
        {
            timer.Update();
            var config = owner.deathConfig;
            var normalizedTime = timer.NormalizedTime;
            // Example with the default curve and scaleY 1: halfway through, the curve gives 0.5,
            // so the body moves 0.5 units per second along damageDirection, plus gravitySpeed on
            // y.
            var speed = config.speedCurve.Evaluate(normalizedTime) * config.scaleY;
            var v1 = owner.damageDirection * speed;
            var v2 = new Vector3(0, config.gravitySpeed, 0) + v1;
            var targetV = v2 * Time.deltaTime;

            owner.characterController.Move(targetV);

            if (timer.IsEnd)
            {
                // The effect is optional; Kill recycles the enemy with or without it.
                if (owner.deathConfig.fxPrefab)
                {
                    ParticlePool.Instance.CreateFx(
                        owner.deathConfig.fxPrefab,
                        owner.transform.position + owner.deathConfig.offset,
                        owner.transform.rotation);
                }
                owner.Kill();
            }
        }
    }

    #endregion

    /// <summary>
    /// Hashes are computed once and shared by all instances; Start binds each one to animator layer
    /// 1.
    /// </summary>
    private static readonly int AttackTagHash = Animator.StringToHash("Attack");
    private static readonly int FindTagHash = Animator.StringToHash("Find");
    private static readonly int HurtTagHash = Animator.StringToHash("Hurt");
    
    public KPIType[] connectTaskType;
    public LaneLocomotion locomotion;
    public SensorController sensor;
    public AttackBox attackBox;
    public Animator findAnimator;
    public float hitFxSpanTime;
    public DeathConfig deathConfig;

    [Header("Base Value Config")]
    public float hp;
    public float feverEnergy;
    public float score;
    public float exp;
    public int counterMaxCount;
    public float counterTimeSpan;

    public ParticleSystem counterLeftHitFx;
    public ParticleSystem counterRightHitFx;
    public bool enableDebug;

    private bool isCountered;
    /// <summary>
    /// Offset handed to ApplyBigCoinExplode, relative to the player, when a QTE kills this enemy.
    /// </summary>
    public Vector3 wreckOffset = new Vector3(0f, 0f, 2f);
    public float counterAttackTime = 2f;

    public int CounterMaxCount
    {
        get
        {
            return counterMaxCount;
        }
    }

    public float CounterTimeSpan
    {
        get
        {
            return counterTimeSpan;
        }
    }

    
    /// <summary>
    /// Set by Damage to the player's forward; DeadState pushes the body along it.
    /// </summary>
    private Vector3 damageDirection;
    private Animator animator;
    private AnimatorStateController animatorStateController;
    private CharacterController characterController;
    private HierarchicalStateMachine hsm;
    private bool rotationInit;
    private bool isDead;

    public IDamageable DamageInstance
    {
        get { return this; }
    }

    public float HP
    {
        get
        {
            return hp;
        }
        set
        {
            if (hp == value)
            {
                return;
            }

            hp = value;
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

    private void Awake()
    {
        // Subscribed once in Awake. Init re-enables the sensor so that a reused enemy can find the
        // player again.
        sensor.TriggerEnter += OnFindTarget;
        animator = GetComponentInChildren<Animator>();
        animatorStateController = GetComponentInChildren<AnimatorStateController>();
        characterController = GetComponent<CharacterController>();

        hsm = new HierarchicalStateMachine(enableDebug, gameObject);

        var states = new List<IState>();
        states.Add(new IdleState(this, hsm));
        states.Add(new AttackState(this, hsm));
        states.Add(new FindState(this, hsm));
        states.Add(new DeadState(this, hsm));
        states.Add(new HurtState(this, hsm));

        // Transitions refer to states by strings that match these class names, so every state they
        // name must be registered here.
        hsm.Init(states, "IdleState");
    }

    public void Init(InitConfig config)
    {
        // Clearing rotationInit makes InitRotation step locomotion again and snap the rotation
        // once the new spline is ready.
        rotationInit = false;
        locomotion.Speed = 1;
        locomotion.Init(config.curvySpline, config.position);
        locomotion.ignoreDirection = true;

        transform.position = config.position;

        isDead = false;
        attackBox.SetEnable(false);
        sensor.SetEnable(true);

        isCountered = false;

        hsm.ChangeState("IdleState");
    }

    private void Start()
    {
        // AttackState and FindState look for the end of their tagged animations through this same
        // controller.
        animatorStateController.BindTagLayer(AttackTagHash, 1);
        animatorStateController.BindTagLayer(FindTagHash, 1);
        animatorStateController.BindTagLayer(HurtTagHash, 1);
    }

    private void Update()
    {
        InitRotation();
        hsm.Update();
    }

    private void OnFindTarget(Collider obj)
    {
        //只能在Idle的状态发现Player
        if (hsm.In("IdleState"))
        {
            // The sensor is switched off on the first find, so later triggers are ignored until
            // Init enables it again.
            sensor.SetEnable(false);
            hsm.ChangeState("FindState");
        }
    }

    public bool Damage(DamageArgs args)
    {
        if (isDead)
        {
            return false;
        }

        // Only a Player-tagged sender using a QTE, skill or special-skill attack is accepted.
        // Anything else returns false and leaves the state unchanged.
        if (!args.sender.CompareTag("Player"))
        {
            return false;
        }

        if (args.attackType != GenericAttackType.PlayerQTE 
            && args.attackType != GenericAttackType.PlayerSkill
            && args.attackType != GenericAttackType.PlayerSpecialSkill)
        {
            return false;
        }

        if (args.attackType == GenericAttackType.PlayerQTE)
        {
            GameElementSplineMove.Instance.ApplyBigCoinExplode(wreckOffset, PlayerController.Instance.transform, true);
        }
        // The death slide follows the player's facing, not the line from the player to the enemy.
        damageDirection = PlayerController.Instance.transform.forward;

        // isDead is set before DeadState is entered, so hits during the slide are rejected.
        isDead = true;
        hsm.ChangeState("DeadState");

        var audio = GameAudioManager.GetInstance();
        if (audio)
        {
          
        }
        return true;
    }

    /// <summary>
    /// Credits exp, a bonus coin amount from the data source, fever energy and task progress. Each
    /// part is skipped when its singleton is missing.
    /// </summary>
    private void Statistic()
    {
        var gameData = GameData.Instance;
        if (gameData)
        {
            var score = Score;
            gameData.Exp += Exp;
            var bonusCoin = gameData.DataSource.GetFloatParameter(ModifyDataType.KillEnemyExtraCoin);
            gameData.GoldNumber += bonusCoin;
            if (ScoreAddController.Instance)
            {
                ScoreAddController.Instance.AddCoinItem((int) bonusCoin);
            }
        }

        if (FeverTimeViewModel.Instance)
        {
            FeverTimeViewModel.Instance.CurrentValue += feverEnergy;
        }

        UpdateTaskData();
    }

    private void UpdateTaskData()
    {
        var taskViewModel = TaskViewModel.Instance;
        if (!taskViewModel)
        {
            return;
        }
        // Adds one for each listed task type, so a type listed twice counts twice.
        foreach (var taskType in connectTaskType)
        {
            taskViewModel.AddData(1, taskType);
        }
    }

    public void UpdateSlideTask()
    {
        var taskViewModel = TaskViewModel.Instance;
        if (taskViewModel && IsDead)
        {
        }
    }

    void Kill()
    {
        // Returns the enemy to EnemySpawner's pool instead of destroying it.
        EnemySpawner.Instance.RecycleEnemy(gameObject);
    }

    /// <summary>
    /// Only the signals Left and Right play an effect. Each effect object is activated before Play.
    /// </summary>
    void PlayFx(string signal)
    {
        if (signal == "Left")
        {
            counterLeftHitFx.gameObject.SetActive(true);
            counterLeftHitFx.Play();
        }else if (signal == "Right")
        {
            counterRightHitFx.gameObject.SetActive(true);
            counterRightHitFx.Play();
        }
    }

    void InitRotation()
    {
        if (!rotationInit)
        {
            // Locomotion is stepped here only until the rotation has been set; after that this
            // method does nothing.
            locomotion.UpdateLocomotion();
        }
        
        if (!rotationInit && locomotion
            && !locomotion.WaitInit
            && locomotion.CurrentSpline
            && locomotion.CurrentSpline.IsInitialized)
        {
            rotationInit = true;
            // Uses the unsmoothed rotation so the enemy faces along the spline at once.
            transform.rotation = locomotion.GetCurrentRotationWithoutSmooth();
        }
    }

    #region ISupportCounter

    public bool IsPreparingAttack
    {
        get { return false; }
    }

    public CounterInputType InputType
    {
        get { return CounterInputType.Slide; }
    }

    public bool IsCountered
    {
        get { return isCountered; }
        set { isCountered = value; }
    }

    public void OnCounterStart()
    {
    }

    public void OnCounterEnd(bool success)
    {
        // A successful counter plays this enemy's attack. A failed one starts the timed hurt
        // phase, which always ends in DeadState.
        if (success)
        {
            hsm.ChangeState("AttackState");
        }
        else
        {
            hsm.ChangeState("HurtState");
        }
    }

    #endregion

    public AttackBox CurrentAttackBox
    {
        get
        {
            return attackBox;
        }
    }
}
