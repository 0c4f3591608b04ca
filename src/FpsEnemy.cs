/*
 * An enemy for the first-person mode whose nested states run on a HierarchicalStateMachine. Init
 * sends a pooled instance into RushState, which drives it forward and down through its
 * CharacterController. The first targetSensor hit starts a jump that damages the player once and
 * then recycles. Damage kills in one hit through DeadState, and Escape turns the enemy around and
 * runs it off. isDead gates Damage, Escape and the sensor callback, and Kill returns the object to
 * EnemySpawner and tells FPSModeController.
 */
using System.Collections.Generic;
using UnityEngine;


public class FpsEnemy : MonoBehaviour, IEnemy, IDynamicGroupElement, IDamageable, IHsmUser, IFpsEnemy
{
    public DropController dropController;

    public JumpAttackConfig jumpAttackConfig;

    public DeadConfig deadConfig;

    public EscapeConfig escapeConfig;

    public SensorController targetSensor;

    public GameObject aimHint;

    public GameObject raycaster;

    public SpriteRenderer[] aimFx;

    public ParticleSystem aimParticle;

    public Color normalColor;

    public Color aimedColor;

    /// <summary>
    /// Per-second z speed in RushState; gravitySpeed is the constant y speed added in RushState and
    /// EscapeState.
    /// </summary>
    public float rushSpeed;

    public float gravitySpeed;

    public bool enableDebug;

    float hp;

    float score;

    float feverEnergy;

    float exp;

    bool isDead;

    HierarchicalStateMachine hsm;

    AnimatorStateController animatorStateController;

    Animator animator;

    CharacterController characterController;

    /// <summary>
    /// duration is the whole jump, height follows jumpCurve times jumpHeight, damagePoint is the
    /// timer threshold for the single player hit, and moveSpeed is the z speed during the jump.
    /// </summary>
    [System.Serializable]
    public class JumpAttackConfig
    {
        public float duration;

        public float jumpHeight;

        public AnimationCurve jumpCurve;

        [Header("Normalized Attack Player Point")]
        public float attackPoint;

        public float damagePoint;

        public float moveSpeed;

    }

    #region state

    [System.Serializable]
    public class DeadConfig
    {
        public float duration;

        public GameObject deadFx;
    }

    [System.Serializable]
    public class EscapeConfig
    {
        public float duration;

        public float escapeSpeed;
    }

    class IdleState : State<FpsEnemy>
    {
        public IdleState(FpsEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }
    }

    class RushState : State<FpsEnemy>
    {
        public RushState(FpsEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void Update()
        {
            // Constant velocity: gravitySpeed -10 and rushSpeed 5 at a 0.05 s frame give Move(0,
            // -0.5, 0.25).
            Vector3 posOffset = new Vector3(0, owner.gravitySpeed, owner.rushSpeed);

            posOffset *= Time.deltaTime;

            owner.characterController.Move(posOffset);
        }
    }

    class JumpAttackState : State<FpsEnemy>
    {
        Timer timer;

        bool attackEnabled;

        bool aimEnabled;

        float lastHeight;

        float lastX;

        float startX;

        bool damageEnabled;

        public JumpAttackState(FpsEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.jumpAttackConfig.duration, false);
        }

        public override void OnEnter()
        {
            attackEnabled = false;

            aimEnabled = false;

            timer.Reset();

            lastHeight = 0;

            lastX = owner.transform.position.x;

            startX = lastX;

            owner.animator.SetTrigger("Attack");

            // With the controller off, the arc is written straight to transform.position.
            owner.characterController.enabled = false;

            damageEnabled = false;
        }

        public override void Update()
        {
            timer.Update();

            JumpAttackConfig config = owner.jumpAttackConfig;

            float t = timer.NormalizedTime;

            float height = config.jumpCurve.Evaluate(t) * config.jumpHeight;

            // Height is applied as the change from lastHeight, so the curve value sets the
            // absolute height above the jump's start.
            float deltaY = height - lastHeight;

            lastHeight = height;


            // The 0.25 lead means x starts a quarter of the way to 0: with startX 4, the first
            // frame moves to 3, a step of -1, and x reaches 0 at t = 0.75 and stays there.
            float x = Mathf.Lerp(startX, 0, Mathf.Clamp01(t + 0.25f));

            float deltaX = x - lastX;

            lastX = x;

            Vector3 offset = new Vector3(0, 0, config.moveSpeed) * Time.deltaTime;

            offset.y = deltaY;

            offset.x = deltaX;

            owner.transform.position += offset;

            // damageEnabled limits the player hit to once per jump.
            if (!damageEnabled && timer.Exceed(config.damagePoint))
            {
                damageEnabled = true;

                FPSModeController.Instance.OnDamage(1);
            }

            // The jump ends by recycling the enemy, not by returning to RushState.
            if (timer.IsEnd)
                owner.Kill();

        }
    }

    class EscapeState : State<FpsEnemy>
    {
        Timer timer;

        public EscapeState(FpsEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.escapeConfig.duration, false);
        }

        public override void OnEnter()
        {
            timer.Reset();
        }

        public override void Update()
        {
            timer.Update();

            Vector3 posOffset = new Vector3(0, owner.gravitySpeed, owner.escapeConfig.escapeSpeed);

            posOffset *= Time.deltaTime;

            owner.characterController.Move(posOffset);

            if (timer.IsEnd)
                owner.Kill();
        }
    }

    class DeadState : State<FpsEnemy>
    {
        Timer timer;

        public DeadState(FpsEnemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.deadConfig.duration, false);
        }

        public override void OnEnter()
        {
            // isDead is set here rather than in Damage, which only requests this state.
            owner.isDead = true;

            timer.Reset();

            owner.aimHint.SetActive(false);

            owner.animator.SetTrigger("Die");

            Vector3 fxPos = owner.transform.position + owner.characterController.center;

            ParticlePool.Instance.CreateFx(owner.deadConfig.deadFx, fxPos, owner.transform.rotation);
        }

        public override void Update()
        {
            timer.Update();

            if (timer.IsEnd)
                owner.Kill();
        }
    }

    #endregion

    #region ienemy
    public float HP
    {
        get => hp;
        set
        {
            hp = value;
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
            feverEnergy = value;
        }
    }

    public float Exp
    {
        get => exp;
        set
        {
            exp = value;
        }
    }

    public bool IsDead => isDead;

    public AttackBox CurrentAttackBox => null;

    public bool IsPreparingAttack => false;


    #endregion
    /// <summary>
    /// Readies a pooled instance: it re-arms the sensor, shows the aim hint, resets the rotation
    /// and aim colours, and switches to RushState from whatever state was left.
    /// </summary>
    public void Init(InitConfig config)
    {
        targetSensor.SetEnable(true);

        isDead = false;

        aimHint.SetActive(true);

        transform.rotation = Quaternion.identity;

        raycaster.SetActive(true);

        hsm.ChangeState("RushState");

        characterController.enabled = true;

        foreach (var item in aimFx)
        {
            item.color = normalColor;
        }

        ParticleSystemPlayHelper.PlayFx(aimParticle, false);
    }

    public void UpdateSlideTask()
    {
    }


    #region IHsmUser

    public HierarchicalStateMachine Hsm => hsm;

    #endregion

    void Awake()
    {
        characterController = GetComponent<CharacterController>();

        animator = GetComponentInChildren<Animator>();

        animatorStateController = GetComponentInChildren<AnimatorStateController>();

        targetSensor.TriggerEnter += OnTargetInSight;

        hsm = new HierarchicalStateMachine(enableDebug, gameObject);

        List<IState> states = new List<IState>();

        states.Add(new IdleState(this, hsm));

        states.Add(new RushState(this, hsm));

        states.Add(new JumpAttackState(this, hsm));

        states.Add(new DeadState(this, hsm));

        states.Add(new EscapeState(this, hsm));

        hsm.Init(states, FpsEnemyStateName.IdleState);
    }

    void Update()
    {
        hsm.Update();

    }

    /// <summary>
    /// Only the first sighting counts, because the sensor stays off until the next Init.
    /// </summary>
    void OnTargetInSight(Collider other)
    {
        if (isDead)
            return;

        hsm.ChangeState(FpsEnemyStateName.JumpAttackState);

        targetSensor.SetEnable(false);
    }

    public void AimedEnemy()
    {
        raycaster.SetActive(false);

        foreach (var item in aimFx)
        {
            item.color = aimedColor;
        }

        var ator = aimHint.GetComponent<Animator>();

        if (ator)
            ator.Play("Aimed", 0);
    }

    public void Escape()
    {
        if (isDead)
            return;

        // isDead is set here, so Damage and later triggers are ignored while EscapeState plays.
        isDead = true;

        targetSensor.SetEnable(false);

        hsm.ChangeState(FpsEnemyStateName.EscapeState);

        aimHint.SetActive(false);

        transform.rotation = Quaternion.Euler(0, 180, 0);
    }

    /// <summary>
    /// Any hit while alive kills without reading hp, drops loot and reports the kill position with
    /// FPSModeController.Instance.OnKillEnemy as callback.
    /// </summary>
    public bool Damage(DamageArgs args)
    {
        if (isDead)
            return false;

        aimHint.SetActive(false);

        hsm.ChangeState(FpsEnemyStateName.DeadState);

        if (dropController)
        {
            dropController.Drop();
        }

        GameElementSplineMove.Instance.OnKilledFpsEnemy(transform.position + characterController.center, FPSModeController.Instance.OnKillEnemy);

        return true;
    }

    /// <summary>
    /// Recycles through EnemySpawner and then tells FPSModeController the object was recycled.
    /// </summary>
    public void Kill()
    {
        EnemySpawner.Instance.RecycleEnemy(this.gameObject);

        FPSModeController.Instance.EnemyRecycled(this.gameObject);
    }
}
