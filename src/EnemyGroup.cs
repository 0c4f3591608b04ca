using System.Collections.Generic;
using FluffyUnderware.DevTools.Extensions;
using UnityEngine;

public class EnemyGroup : MonoBehaviour, IEnemy, IDamageable
{
    public Vector2 upSpeedRange;
    public Vector2 forwardSpeedRange;

    public int laneWidth;

    public AttackBox attackBox;
    [Header("EnemyConfig")] [SerializeField]
    private float score;

    [SerializeField]
    private float hp;

    private float damagePoint;
    private bool isPreparingAttack;

    private List<IEnemyGroup> groupList;

    [SerializeField]
    private TimeScaleController timeController;

    private Transform cacheTransform;

    public float gravitySpeed = -11f;

    public bool IsPreparingAttack
    {
        get
        {
            return isPreparingAttack;
        }
    }

    public TimeScaleController TimeController
    {
        set
        {
            timeController = value;
        }
    }


    private void Start()
    {
        var groupItems = gameObject.GetComponentsInChildren<IEnemyGroup>();
        groupList = new List<IEnemyGroup>(groupItems);
        foreach (var item in groupItems)
        {
            // Gravity is set to zero before SetupGroupItem runs on each child.
            item.ResetGravitySpeed(0);
            item.SetupGroupItem();
        }

        // CurrentPosition reads this cache, so it is valid only after Start.
        cacheTransform = transform;
    }

    private void GroupDeployed()
    {
        // timeController must be assigned, in the inspector or through TimeController, before the
        // first Damage.
        timeController.EnableTimeScale(true);
        var playerForward = PlayerController.Instance.transform.forward;
    }

    public float HP
    {
        get
        {
            return hp;
        }
        set
        {
            // Both setters return early when the value is unchanged.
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
            if (score == value)
            {
                return;
            }

            score = value;
        }
    }

    public bool IsDead
    {
        get
        {
            return false;
        }
    }

    public AttackBox CurrentAttackBox
    {
        get
        {
            return attackBox;
        }
    }

    public void UpdateSlideTask()
    {
    }

    public void Init(InitConfig config)
    {
    }

    public bool Damage(DamageArgs args)
    {
        // Every call repeats these steps; no dead check guards them.
        attackBox.SetEnable(false);
        GroupDeployed();
        return true;
    }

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
        get
        {
            return cacheTransform.position;
        }
    }
}
