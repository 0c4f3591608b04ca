/*
 * Drives a skill projectile along a spline lane, ramping its speed from startSpeed to moveSpeed
 * and holding the height at which it spawned above the lane. It damages enemies, blocks or flying
 * enemies it passes through and asks its FurySkill owner to drop a coin and record the hit. After
 * lifeTime it is freed to the GameElementController pool, or destroyed when there is none. Init
 * must run before use to set the spline, owner and height offset.
 */
using Gameplay;
using UnityEngine;
using FluffyUnderware.Curvy;

public class FurySkillBullet : MonoBehaviour, IDynamicGroupElement
{
    private FurySkill owner;
    public DamageArgs damage;
    public float moveSpeed;
    public float startSpeed, speedLerpTime = 1.0f;
    public float lifeTime;
    public LaneLocomotion locomotion;
    private Vector3 offset;
    private float timer;
    private float lerpTimer;
    void Update()
    {
        timer += Time.deltaTime;
        lerpTimer += Time.deltaTime;

        // The speed ramp is linear: startSpeed 5, moveSpeed 15 and speedLerpTime 1 give speed 10
        // at 0.5 s and 15 from 1 s on.
        float t = Mathf.Clamp01(lerpTimer / speedLerpTime);
        locomotion.Speed = Mathf.Lerp(startSpeed, moveSpeed, t);

        UpdateTransform();

        if (timer > lifeTime)
        {
            // lerpTimer is reset by Init, so a reused bullet runs its speed ramp again.
            Kill();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only these three tags react, and a hit does not remove the bullet, so it can damage
        // several targets before its lifetime ends.
        if (!other.CompareTag("Enemy") && !other.CompareTag("Block") && !other.CompareTag("FlyingEnemy"))
            return;

        IDamageable damagable = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<IDamageable>() : other.GetComponent<IDamageable>();
        if (damagable != null)
        {
            damagable.Damage(damage);
        }
        // OnDamagedTarget is called even when no IDamageable was found, so it may receive null.
        if (owner)
        {
            owner.DropCoin(other.gameObject);
            owner.OnDamagedTarget(damagable);
        }
    }

    public void Init(CurvySpline spline, Vector3 position, FurySkill skillOwner = null)
    {
        owner = skillOwner;
        locomotion.Init(spline, position);
        locomotion.ignoreDirection = true;
        // The locomotion is advanced once so that WorldPosition is the spline point before the
        // offset is measured. offset keeps the spawn height above the lane: spawn y 3 over a lane
        // point at y 1 gives offset.y 2.
        locomotion.UpdateLocomotion();
        transform.position = position;
        transform.rotation = locomotion.GetCurrentRotationWithoutSmooth();
        offset = Vector3.zero;
        lerpTimer = 0;
        offset.y = position.y - locomotion.WorldPosition.y;
    }

    private void UpdateTransform()
    {
        if (locomotion == null)
            return;

        locomotion.UpdateLocomotion();
        transform.position = locomotion.WorldPosition + offset;
        transform.rotation = locomotion.LocalRotation;
    }

    public void Kill()
    {
        if (GameElementController.Instance)
        {
            GameElementController.Instance.pool.SetFreeObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        // timer is reset here rather than in Init, so a bullet taken from the pool starts its
        // lifetime from 0.
        timer = 0;
    }
}
