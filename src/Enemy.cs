/*
 * Runs a simple hit-point enemy on a CharacterController. Each hit either knocks it back for a
 * fixed time or, once hp reaches zero, credits score and plays a death slide before the enemy is
 * recycled through EnemySpawner. The nested states share the owner's speeds and timers, and each
 * one applies gravitySpeed as a constant vertical speed every frame. The state machine is built in
 * Awake, ticked in Update, and reset to idle by Init whenever the enemy is reused.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Enemy : MonoBehaviour, IEnemy
{
    [Serializable]
    public class DeathConfig
    {
        public AnimationCurve speedCurve;
        public float duration;
        public float scaleY;
        public ParticleSystem deadFx;

        public DeathConfig()
        {
            duration = 1;
            scaleY = 1;
            speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }

    #region StateMachine

    private class IdleState : State<Enemy>
    {
        public IdleState(Enemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetInteger("Speed", 0);
        }

        public override void Update()
        {
            // CharacterController.Move takes a displacement, so each speed is multiplied by the
            // frame time.
            var v1 = new Vector3(0, owner.gravitySpeed, 0) * Time.deltaTime;
            owner.characterController.Move(v1);
        }
    }

    private class MoveState : State<Enemy>
    {

        public MoveState(Enemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetInteger("Speed", 1);
        }

        public override void OnExit()
        {
            owner.animator.SetInteger("Speed", 0);
        }


        public override void Update()
        {
            // Walks along world -Z at moveSpeed while falling at gravitySpeed.
            var v1 = new Vector3(0, owner.gravitySpeed, -owner.moveSpeed) * Time.deltaTime;
            owner.characterController.Move(v1);
        }
    }

    private class BackState : State<Enemy>
    {
        private Timer timer;

        public BackState(Enemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.backDuration);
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
            // Knockback moves along world +Z at backSpeed for backDuration seconds and then
            // returns to idle.
            var v1 = new Vector3(0, owner.gravitySpeed, owner.backSpeed) * Time.deltaTime;

            owner.characterController.Move(v1);

            if (timer.IsEnd)
            {
                hsm.ChangeState("IdleState");
            }
        }
    }

    private class DeadState : State<Enemy>
    {
        private Timer timer;

        public DeadState(Enemy owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // Timers are built in Awake, so backDuration and deathConfig.duration are fixed when
            // the component wakes.
            timer = new Timer(owner.deathConfig.duration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            // The attack box is disabled first so that a dying enemy deals no damage.
            owner.attackBox.SetEnable(false);
            owner.deathConfig.deadFx.gameObject.SetActive(true);
            owner.deathConfig.deadFx.Play();
            owner.animator.SetTrigger("Die");
        }

        public override void Update()
        {
            timer.Update();
            var normalizedTime = timer.NormalizedTime;
            // Example with the default curve and scaleY 1: at normalizedTime 0.5 the curve gives
            // 0.5, so the body slides at half speed along damageDirection.
            var speed = owner.deathConfig.speedCurve.Evaluate(normalizedTime) * owner.deathConfig.scaleY;
            var v1 = owner.damageDirection * speed;
            var v2 = new Vector3(0, owner.gravitySpeed, 0) + v1;
            var targetV = v2 * Time.deltaTime;

            owner.characterController.Move(targetV);

            // The kill's score was added in Damage when hp reached zero.
            if (timer.IsEnd)
            {
                owner.Kill();
            }
        }
    }

    #endregion

    private static readonly int DeathTagHash = Animator.StringToHash("Death");

    public AttackBox attackBox;

    public DeathConfig deathConfig;

    public float score = 10;

    public float hp = 10;

    public float gravitySpeed = -10;

    public float moveSpeed = 2;

    public float backSpeed = 2;

    public float backDuration = 1;

    public ParticleSystem hitFx;
    public bool enableDebug;

    private TextMesh infoDisplay;

    private Vector3 damageDirection;
    private Animator animator;
    private bool isDead;
    private bool isPreparingAttack;
    private CharacterController characterController;
    private HierarchicalStateMachine hsm;
    private AnimatorStateController animatorStateController;

    public bool IsPreparingAttack
    {
        get
        {
            return isPreparingAttack;
        }
    }

    public float HP
    {
        get
        {
            return hp;
        }
        set
        {
            hp = value;
            UpdateInfoDisplay();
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

    public bool IsDead
    {
        get
        {
            return isDead;
        }
    }

    public void Init(InitConfig config)
    {
        isDead = false;
        // Re-arms the attack box and stops and hides both effects left over from an earlier life.
        attackBox.SetEnable(true);
        UpdateInfoDisplay();

        deathConfig.deadFx.Stop();
        deathConfig.deadFx.gameObject.SetActive(false);

        hitFx.Stop();
        hitFx.gameObject.SetActive(false);

        hsm.ChangeState("IdleState");
    }

    public AttackBox CurrentAttackBox
    {
        get { return attackBox; }
    }

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        infoDisplay = GetComponentInChildren<TextMesh>();
        animatorStateController = GetComponentInChildren<AnimatorStateController>();
        characterController = GetComponent<CharacterController>();

        hsm = new HierarchicalStateMachine(enableDebug, gameObject);

        var states = new List<IState>();
        states.Add(new IdleState(this, hsm));
        states.Add(new MoveState(this, hsm));
        states.Add(new BackState(this, hsm));
        states.Add(new DeadState(this, hsm));

        hsm.Init(states, "IdleState");
    }

    private void Start()
    {
        // Binds the Death tag to animator layer 1 through the state controller.
        animatorStateController.BindTagLayer(DeathTagHash, 1);
    }

    private void Update()
    {
        hsm.Update();
    }

    public bool Damage(DamageArgs args)
    {
        // Hits are ignored while dead or during knockback, which leaves a window after each hit in
        // which no damage lands.
        if (isDead || (hsm.CurrentStateName == "BackState"))
        {
            return false;
        }

        if (enableDebug)Debug.Log("Damage", gameObject);

        // Example: hp 10 and damagePoint 4 leave 6 and start a knockback; the third such hit
        // leaves -2 and kills.
        hp -= args.damagePoint;

        UpdateInfoDisplay();

        if (hp <= 0)
        {
            if (GameData.Instance)
            {
                GameData.Instance.Score += GameData.CalculateFloatScore(score);
            }

            isDead = true;
            // Points away from the attacker. y is zeroed after normalizing, so the push is weaker
            // when the attacker is above or below: (0.6, 0.8, 0) becomes (0.6, 0, 0).
            var direction = (transform.position - args.sender.transform.position).normalized;
            damageDirection = new Vector3(direction.x, 0, direction.z);
            hsm.ChangeState("DeadState");
        }
        else
        {
            hitFx.gameObject.SetActive(true);
            hitFx.Play();
            hsm.ChangeState("BackState");
        }

        return true;
    }

    public void UpdateSlideTask()
    {
        var taskViewModel = TaskViewModel.Instance;
        if (taskViewModel && IsDead)
        {
        }
    }

    void UpdateInfoDisplay()
    {
        if (infoDisplay == null)
        {
            return;
        }

        // The text shows hp only while it is above zero.
        if (hp > 0)
        {
            infoDisplay.text = string.Format("{0}", hp);
        }
        else
        {
            infoDisplay.text = string.Empty;
        }
    }

    void Kill()
    {
        // Returns the enemy to EnemySpawner's pool instead of destroying it.
        EnemySpawner.Instance.RecycleEnemy(gameObject);
    }

    /// <summary>
    /// This enemy gives no fever energy or exp; both setters discard their values.
    /// </summary>
    public float FeverEnergy
    {
        get
        {
            return 0f;
        }
        set
        {
        }
    }

    public float Exp
    {
        get
        {
            return 0f;
        }
        set
        {
        }
    }

    public Vector3 CurrentPosition
    {
        get { return transform.position; }
    }
}
