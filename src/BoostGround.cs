/*
 * Speed-boost pad: when the player enters its trigger, it can raise the player's speed to
 * maxSpeed. When the player leaves, it ends that speed-up unless the entry was rejected. Entry can
 * also damage the player once per activation and add one acceleration-zone KPI count once per
 * activation; ActiveInstance clears both flags when the pooled object is reused. The separate
 * sensor and OnTriggered both fire "Find" on every animator. A player boost or special-skill hit
 * recycles the pad through Kill.
 */
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;
public class BoostGround : MonoBehaviour,IRecyclableInstance, IDynamicGroupElement,ITriggeredGameElement,IJumpOverElement, IDamageable {
    public float maxSpeed;
    public float upSpeed;
    public float playerGravitySpeed;
    public LayerMask mask;
    public SensorController sensor;
    public bool attakable;
    public DamageArgs args;
    public bool bossBattleAcceleration=false;
    public Animator[] animators;
    public bool canJumpOver;
    public bool enableDebug;
    /// <summary>
    /// Set on entry when the player was already speeding up or boosting faster than maxSpeed; the
    /// matching exit then returns early and leaves the player's speed alone.
    /// </summary>
    bool effectFail;
    bool hasUpdatedToTask;
    bool hadAttacked;

    public int iterateNumber = 100;

    /// <summary>
    /// The sensor is optional; without it only OnTriggered drives the "Find" animation.
    /// </summary>
    void Start () {
        if (sensor)
        {
            sensor.TriggerEnter += sensor_TriggerEnter;
        }
    }

    /// <summary>
    /// Returns the pad to the shared pool when a GameElementController exists, otherwise only
    /// deactivates it.
    /// </summary>
    public void Kill()
    {
        if (GameElementController.Instance)
        {
            GameElementController.Instance.pool.SetFreeObject(this.gameObject);
        }
        else
        {
            DeActiveInstance();
        }
    }

    public void OnTriggered()
    {
        if (animators == null)
            return;

        foreach (Animator animator in animators)
        {
            animator.SetTrigger("Find");
        }
    }

    void sensor_TriggerEnter(Collider obj)
    {
        if (animators == null)
            return;

        foreach (Animator animator in animators)
        {
            animator.SetTrigger("Find");
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        PlayerController playerController = PlayerController.Instance;
        // Rejects the pad when it would slow an active speed-up, e.g. maxSpeed 20 against a
        // boosting player at 30: no speed-up, no damage and no KPI count.
        if (playerController.MoveType == PlayerController.PlayerMoveType.SpeedUp
        || playerController.MoveType == PlayerController.PlayerMoveType.Boost)
        {
            if (maxSpeed < playerController.MoveSpeed)
            {
                // Fail effect
                effectFail = true;
                return;
            }
        }

        effectFail = false;
        // The exit handler repeats this comparison, so it only ends speed-ups this pad could have
        // started, e.g. maxSpeed 25 against MoveSpeedBake 20.
        bool padIsFaster = maxSpeed > playerController.MoveSpeedBake;
        if (padIsFaster)
        {
            PlayerController.Instance.StartSpeedUp(maxSpeed,bossBattleAcceleration, padIsFaster, GenericAttackType.AccelerationAttack);
            UpdateDataToTask();
        }

        // hadAttacked limits the damage to one hit per activation, even if the player re-enters.
        if (attakable && !hadAttacked)
        {
            IDamageable damageable = other.GetComponent<IDamageable>();
            if (damageable != null) damageable.Damage(args);
            hadAttacked = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        if (effectFail)
            return;

        PlayerController playerController = PlayerController.Instance;
        bool padIsFaster = maxSpeed > playerController.MoveSpeedBake;
        if (!padIsFaster)
            return;

        PlayerController.Instance.EndSpeedUp();
    }

    void UpdateDataToTask()
    {
        TaskViewModel taskViewModel = TaskViewModel.Instance;
        // hasUpdatedToTask limits the KPI to one count per activation.
        if (!taskViewModel || hasUpdatedToTask)
            return;

        taskViewModel.AddData(1, KPIType.AcclerationZoneTimes);
        hasUpdatedToTask = true;
    }

    public void ActiveInstance()
    {
        // hadAttacked and hasUpdatedToTask are reset here, so a reused pad counts toward the KPI again.
        hadAttacked = false;
        hasUpdatedToTask = false;
        this.gameObject.SetActive(true);

        if (animators == null)
            return;

        foreach (Animator animator in animators)
        {
            animator.Play("Idle",0,0);
        }
    }

    public void DeActiveInstance()
    {
        this.gameObject.SetActive(false);
    }

    public bool Damage(DamageArgs args)
    {
        // Only player boost and special-skill attacks destroy the pad; every other type returns
        // false and leaves it intact.
        if (args.attackType == GenericAttackType.PlayerBoost 
        || args.attackType == GenericAttackType.PlayerSpecialSkill)
        {
            Kill();
            return true;
        }

        return false;

    }

    public GameObject Trigger
    {
        get
        {
            // Requires sensor to be assigned.
            return sensor.gameObject;
        }
    }

    public GameObject GameObject
    {
        get
        {
            return this.gameObject;
        }
    }

    public bool CanJumpOver
    {
        get
        {
            return canJumpOver;
        }
    }
}
