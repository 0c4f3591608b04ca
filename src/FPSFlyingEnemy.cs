/*
 * Drives a flying enemy in first-person mode through a state machine built in Awake. Init starts a
 * fly-in along the two points given to SetPathList, after which the enemy homes on the player
 * until it passes them. Damage switches it to a falling death that arms a feet sensor, and the
 * sensor's first contact moves it to a timed dead state; Escape sends it off along +z. Those paths
 * end in Kill, which hands the object to the spawner, and Init resets what they changed so the
 * object can be used again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FPSFlyingEnemy : MonoBehaviour, IEnemy, IDynamicGroupElement, IDamageable, IHsmUser, IPathSetter, IFpsEnemy {
    public DropController dropController;

    [Serializable]
    public class FlyInConfig {
        public AnimationCurve curve;
        public float duration;

        /// <summary>
        /// Path endpoints filled by SetPathList, plus the height between them, computed each time
        /// the fly-in is entered.
        /// </summary>
        internal Vector3 startPosition;
        internal Vector3 endPosition;
        internal float height;
    }

    [Serializable]
    public class DeadConfig {
        public float duration;
        public GameObject deadFx;
        public float gravitySpeed;
    }

    [Serializable]
    public class EscapeConfig {
        public float duration;
        public float escapeSpeed;
    }

    public FlyInConfig flyInConfig;
    public DeadConfig deadConfig;
    public EscapeConfig escapeConfig;
    public SensorController feetSensor;
    public GameObject hintItem;
    public GameObject raycaster;

    public SpriteRenderer[] aimFx;
    public ParticleSystem aimParticle;

    public Color normalColor;
    public Color aimedColor;
    public float flyToPlayerSpeed;
    public float rushSpeed;

    public float gravitySpeed;
    public bool enableDebug;

    class IdleState : State<FPSFlyingEnemy> {
        public IdleState(FPSFlyingEnemy owner,HierarchicalStateMachine hsm) : base(owner, hsm) {

        }
    }

    class FlyInState : State<FPSFlyingEnemy> {
        private Timer timer;
        public FlyInState(FPSFlyingEnemy owner,HierarchicalStateMachine hsm):base(owner,hsm) {
            timer = new Timer(owner.flyInConfig.duration,false);
        }
        public override void OnEnter() {
            timer.Reset();

            var config = owner.flyInConfig;
            // Height is taken only on entry, so SetPathList must run before the fly-in starts for
            // the arc to match the path.
            config.height = config.startPosition.y - config.endPosition.y;
        }

        public override void Update() {
            timer.Update();
            if(timer.IsEnd) {
                hsm.ChangeState(FpsFlyingEnemyStateName.FlyToPlayerState, true);
            }

            var config = owner.flyInConfig;
            float t = timer.NormalizedTime;
            var position = Vector3.Lerp(config.startPosition, config.endPosition, t);

            // The horizontal position follows the straight lerp, while y is the curve value scaled
            // by height above the end point. For example, start y 10 and end y 2 give height 8,
            // and a curve value of 0.25 puts y at 0.25 * 8 + 2 = 4.
            float localY = config.curve.Evaluate(t) * config.height + config.endPosition.y;
            position.y = localY;
            owner.transform.position = position;
        }
    }

    class FlyToPlayerState : State<FPSFlyingEnemy> {
        private Vector3 lastDirection;
        private float speed;

        public FlyToPlayerState(FPSFlyingEnemy owner,HierarchicalStateMachine hsm):base(owner,hsm) { }

        public override void OnEnter() {
            // Seeded as Vector3.back, so on the first frame the pass check below fires at once if
            // the aim point lies toward +z of the enemy.
            lastDirection = Vector3.back;
            speed = owner.flyToPlayerSpeed;
        }
        public override void Update() {
            var playerTransform = PlayerController.Instance.transform;
            Vector3 direction = (playerTransform.position + owner.targetOffset) - owner.transform.position;
            direction.Normalize();


            owner.transform.position += owner.flyToPlayerSpeed * direction * Time.deltaTime;


            // A negative dot product means the direction turned by more than 90 degrees since the
            // last frame, that is, the enemy flew past the aim point. For example, last (0,0,-1)
            // and now (0,0.6,0.8) give -0.8, so the player takes 1 damage and the enemy is
            // recycled.
            if(Vector3.Dot(lastDirection,direction) < 0) {
                FPSModeController.Instance.OnDamage(1);
                owner.Kill();
            }

            lastDirection = direction;

            speed += Time.deltaTime * owner.acceleration;
        }
    }

    class RushState : State<FPSFlyingEnemy> {
        public RushState(FPSFlyingEnemy owner,HierarchicalStateMachine hsm):base(owner,hsm) { }
        public override void Update() {
            // Move takes a world-space offset, so the enemy climbs or sinks at gravitySpeed per
            // second, depending on its sign, while advancing along world +z at rushSpeed.
            Vector3 speed = new Vector3(0, owner.gravitySpeed, owner.rushSpeed);
            speed *= Time.deltaTime;
            owner.characterController.Move(speed);
        }
    }

    class EscapeState : State<FPSFlyingEnemy> {
        private Timer timer;
        public EscapeState(FPSFlyingEnemy owner,HierarchicalStateMachine hsm):base(owner,hsm) {
            timer = new Timer(owner.escapeConfig.duration, false);
        }
        public override void OnEnter() {
            timer.Reset();
        }
        public override void Update() {
            timer.Update();

            Vector3 speed = new Vector3(0, 0, owner.escapeConfig.escapeSpeed);
            speed *= Time.deltaTime;
            // Moves along world +z at escapeSpeed per second until the timer ends and Kill
            // recycles the enemy.
            owner.characterController.Move(speed);

            if(timer.IsEnd) {
                owner.Kill();
            }
        }
    }

    class DeadState : State<FPSFlyingEnemy> {
        private Timer timer;
        public DeadState(FPSFlyingEnemy owner,HierarchicalStateMachine hsm) : base(owner, hsm) {
            timer = new Timer(owner.deadConfig.duration, false);
        }
        public override void OnEnter() {
            // Marking the enemy dead makes later Damage and Escape calls return early.
            owner.isDead = true;
            timer.Reset();
            owner.hintItem.SetActive(false);
        }

        public override void Update() {
            timer.Update();
            if(timer.IsEnd) {
                owner.Kill();
            }
        }
    }

    class DeadFallState : State<FPSFlyingEnemy> {
        private Timer timer;
        public DeadFallState(FPSFlyingEnemy owner,HierarchicalStateMachine hsm) : base(owner, hsm) {
            // Fixed duration of 5 rather than a config value, so a fall that never reaches ground
            // still ends in Kill.
            timer = new Timer(5, false);
        }
        public override void OnEnter() {
            owner.animator.SetTrigger("Die");
            owner.isDead = true;
            owner.hintItem.SetActive(false);
            // The feet sensor is armed only while falling; its trigger calls OnGrounded, which
            // moves the enemy to DeadState.
            owner.feetSensor.SetEnable(true);

            var position = owner.transform.position;
            position += owner.characterController.center;
            ParticlePool.Instance.CreateFx(owner.deadConfig.deadFx, position, owner.transform.rotation);
            timer.Reset();
        }

        public override void Update() {
            var deadConfig = owner.deadConfig;
            Vector3 speed = new Vector3(0, deadConfig.gravitySpeed, 0) * Time.deltaTime;
            owner.transform.position += speed;

            timer.Update();
            if(timer.IsEnd) {
                owner.Kill();
            }
        }
    }

    public Vector3 targetOffset=new Vector3(0,3,0);
    public float acceleration = 5;

    private float hp;
    public float HP { get { return hp; } set { hp = value; } }
    private float score;
    public float Score { get { return score; } set { score = value; } }
    private float feverEnergy;
    public float FeverEnergy { get { return feverEnergy; } set { feverEnergy = value; } }
    private float exp;
    public float Exp { get { return exp; } set { exp = value; } }
    /// <summary>
    /// Set by the dead states and by Escape, and cleared only by Init; it gates Damage and Escape.
    /// </summary>
    private bool isDead;
    public bool IsDead { get { return isDead; } }
    public AttackBox CurrentAttackBox { get { return null; } }
    public bool IsPreparingAttack { get { return false; } }
    private HierarchicalStateMachine hsm;

    /// <summary>
    /// Rearms a recycled enemy by undoing what Damage, AimedEnemy and the dead states changed, then
    /// starts the fly-in. It uses hsm, which exists only after Awake.
    /// </summary>
    public void Init(InitConfig config) {
        isDead = false;

        transform.rotation = Quaternion.identity;
        characterController.enabled = true;
        hintItem.SetActive(true);
        raycaster.SetActive(true);
        hsm.ChangeState(FpsFlyingEnemyStateName.FlyInState,true);

        foreach (var item in aimFx) {
            item.color = normalColor;
        }

        ParticleSystemPlayHelper.PlayFx(aimParticle,false);
    }

    public void UpdateSlideTask() { }
    AnimatorStateController animatorStateController;
    CharacterController characterController;
    Animator animator;
    public HierarchicalStateMachine Hsm { get { return hsm; } }


    void Awake() {
        characterController = GetComponent<CharacterController>();
        animator = GetComponentInChildren<Animator>();
        animatorStateController = GetComponentInChildren<AnimatorStateController>();
        feetSensor.TriggerEnter += OnGrounded;
        // The states are built here, so their constructors read config durations at this point;
        // later edits to those durations do not reach the timers.
        hsm = new HierarchicalStateMachine(enableDebug, gameObject);

        List<IState> states = new List<IState>();
        states.Add(new IdleState(this, hsm));
        states.Add(new RushState(this, hsm));
        states.Add(new DeadState(this, hsm));
        states.Add(new EscapeState(this, hsm));
        states.Add(new FlyInState(this, hsm));
        states.Add(new FlyToPlayerState(this, hsm));
        states.Add(new DeadFallState(this, hsm));

        hsm.Init(states, FpsEnemyStateName.IdleState);
    }
    void Update() {
        hsm.Update();
    }

    void OnGrounded(Collider other) {
        // Disabling the sensor keeps further contacts from re-entering DeadState until
        // DeadFallState arms it again.
        hsm.ChangeState("DeadState", true);
        feetSensor.SetEnable(false);
    }

    public void AimedEnemy() {
        // Init restores both the raycaster and the normal aim colour.
        raycaster.SetActive(false);
        foreach (var item in aimFx) {
            item.color = aimedColor;
        }

        var animator = hintItem.GetComponent<Animator>();
        if (animator) {
            animator.Play("Aimed", 0);
        }
    }

    public void SetPathList(List<Vector3> position) {
        // Fewer than two points leave the previous path in place; only the first two points are
        // used.
        if (position.Count < 2) {
            return;
        }
        flyInConfig.startPosition = position[0];
        flyInConfig.endPosition = position[1];
    }
    public void Escape() {
        if (isDead) {
            return;
        }
        // Marked dead at once, so Damage cannot interrupt the escape.
        isDead = true;
        hsm.ChangeState(FpsEnemyStateName.EscapeState, true);
        transform.rotation = Quaternion.Euler(0, 180, 0);

    }

    public bool Damage(DamageArgs args) {
        // Returns false once dead or escaping; for a hit, isDead is set when DeadFallState is
        // entered.
        if (isDead) {
            return false;
        }
        hintItem.SetActive(false);
        hsm.ChangeState("DeadFallState", true);
        // The fall moves the transform directly, so the controller can stay off until Init
        // re-enables it.
        characterController.enabled = false;

        if(dropController) {
            dropController.Drop();
        }

        GameElementSplineMove.Instance.OnKilledFpsEnemy(transform.position + characterController.center,
            FPSModeController.Instance.OnKillEnemy);

        return true;
    }
    /// <summary>
    /// Reached from the fly-to-player, escape, dead and falling states. It returns the object to
    /// the spawner and notifies the mode controller.
    /// </summary>
    public void Kill() {
        EnemySpawner.Instance.RecycleEnemy(gameObject);
        FPSModeController.Instance.EnemyRecycled(gameObject);
    }
}
