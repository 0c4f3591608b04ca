/*
 * Pooled area-damage object. InitBullet rearms its particles, collider and animator and starts a
 * lifeTime timer. OnTriggerEnter damages the IDamageable of any collider with a target tag, and
 * Update calls Kill when the timer ends, which hands the object back to its owning container or
 * destroys it when there is none.
 */
using UnityEngine;

public class SkillSpikeWeed : MonoBehaviour, IDynamicGroupElement
{
    public float lifeTime;
    [Tag]
    public string[] targetTags;
    public DamageArgs damageArgs;

    private IBulletContainer owner;
    private Timer timer;
    private bool vituralTarget;
    private GameObject prefab;

    void Update()
    {
        // The timer is created in InitBullet, so InitBullet must run before the first Update.
        timer.Update();

        if (timer.IsEnd)
        {
            Kill();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, targetTags)) return;
        // The IDamageable is looked up on the attached rigidbody when there is one, so a body
        // built from several colliders is damaged through its root; otherwise on the collider
        // itself.
        var damageable = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<IDamageable>() : other.GetComponent<IDamageable>();
        if (damageable != null)
            damageable.Damage(damageArgs);
    }

    public void InitBullet(GameObject bulletPrefab, IBulletContainer controller)
    {
        var particle = GetComponentInChildren<ParticleSystem>(true);
        ParticleSystemPlayHelper.PlayFx(particle, true);

        GetComponentInChildren<Collider>().enabled = true;

        var animator = GetComponentInChildren<Animator>();
        if (animator)
        {
            animator.enabled = true;
        }

        prefab = bulletPrefab;
        owner = controller;
        // Facing is reset to world forward each time the object is reused.
        transform.forward = Vector3.forward;

        timer = new Timer(lifeTime);
    }

    public void Kill()
    {
        if (owner != null)
        {
            owner.RecycleBullet(gameObject, prefab);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
