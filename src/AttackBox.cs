/*
 * A trigger volume that damages colliders whose tag is in targetTags. On each entry it looks for
 * an IDamageable on the collider's rigidbody, or else on the collider itself. It marks the cloned
 * damage as a perfect attack when perfectAttackCheck reports one, applies it, and raises
 * DamageEvent. Hits on enemies are then reported back to perfectAttackCheck. With effectOnce set,
 * the box hits only once per enable, because OnEnable clears hasAttacked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AttackBox : MonoBehaviour
{
    [Tag]
    public string[] targetTags;
    public DamageArgs damage;
    public bool effectOnce;
    public bool showGizmos;
    public bool enableDebug;

    public Action<GameObject> DamageEvent;

    internal bool enableTargetCheck;
    internal PerfectAttackController perfectAttackCheck;

    new Collider collider;

    bool hasAttacked;

    List<IDamageable> enemyCheckList;

    /// <summary>
    /// The list is created on first read. When enableTargetCheck is set, targets in it are skipped.
    /// </summary>
    public List<IDamageable> EnemyCheckList
    {
        get
        {
            if (enemyCheckList == null)
            {
                enemyCheckList = new List<IDamageable>();
            }
            return enemyCheckList;
        }
    }

    void Awake()
    {
        collider = GetComponent<Collider>();
    }

    void OnEnable()
    {
        hasAttacked = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (effectOnce && hasAttacked)
        {
            return;
        }
        if (enableDebug)
        {
            Debug.Log("AttackBox collide with " + other.name, other.gameObject);
        }
        if (!Tag.CheckTag(other, targetTags))
        {
            return;
        }
        // Looking on the attached rigidbody first lets several colliders under one body resolve to
        // that body's component.
        IDamageable damageableTarget = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<IDamageable>() : other.GetComponent<IDamageable>();
        if (enableTargetCheck && enemyCheckList != null && enemyCheckList.Contains(damageableTarget))
        {
            return;
        }

        DamageArgs currentDamage = damage.Clone();
        bool perfectAttack = perfectAttackCheck ? perfectAttackCheck.PerfectAttackCheck() : false;

        if (perfectAttack)
        {
            currentDamage.additionalEffect = AdditionalEffect.PerfectAttack;
        }
        bool damageResult = true;
        if (damageableTarget == null)
        {
            // Without an IDamageable, the hit goes out as a Damage message and damageResult stays
            // true.
            other.SendMessage("Damage", currentDamage, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            damageResult = damageableTarget.Damage(currentDamage);
        }
        if (DamageEvent != null)
        {
            DamageEvent(other.gameObject);
        }
        if (damageResult && perfectAttackCheck)
        {
            bool isKilled = damageableTarget == null;
            // Only IEnemy targets reach ApplyPerfectAttack, with IsDead as the kill flag.
            // Message-based hits and other targets are not reported.
            if (damageableTarget is IEnemy)
            {
                isKilled = (damageableTarget as IEnemy).IsDead;
                perfectAttackCheck.ApplyPerfectAttack(perfectAttack, isKilled);
            }
            else
            {
                isKilled = false;
            }
        }
        // This is set even when Damage returned false. With effectOnce, any tagged, unskipped hit
        // ends the box's attacks until it is re-enabled.
        hasAttacked = true;
    }

    void OnDrawGizmos()
    {
        if (!showGizmos)
        {
            return;
        }
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            Gizmos.color = Color.red;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
        }
    }

    /// <summary>
    /// Enabling also wakes the Rigidbody, so this object needs one.
    /// </summary>
    public void SetEnable(bool enable)
    {
        if (enable)
        {
            gameObject.SetActive(true);
            Rigidbody rigidbody = GetComponent<Rigidbody>();
            rigidbody.WakeUp();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
