/*
 * Flies a rocket along its forward axis, optionally changing its speed with gravity, and blows it
 * up by ground height or a physics overlap. Each Update advances the lifetime and position, and
 * expiry ends the rocket. When usePhysicsDetect is set, FixedUpdate spawns boomFx, ends the rocket
 * and, if enabled, damages everything in damageRadius. Ending raises BulletBoom when it has
 * subscribers; otherwise the object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RocketTubeBullet : MonoBehaviour
{
    public float currentSpeed;
    public float maxLifeTime = 5;
    public float gravitySpeed = -11;
    public float groundOffset = 1;
    public float damageRadius = 5;
    public LayerMask layerMask;
    public float radius;
    private float lifeTimer;

    internal GameObject boomFx;
    internal bool useGravitySpeed;
    internal bool usePhysicsDetect;

    internal event Action<RocketTubeBullet> BulletBoom;
    internal event Action<IDamageable> DamagedEnemy;

    internal Vector3 landPosition;
    internal bool enableDamgeBox;
    internal DamageArgs args;
    void Update()
    {
        UpdateLifeTimer();
        UpdateTransform();
    }

    void FixedUpdate()
    {
        if (!usePhysicsDetect)
            return;

        // The rocket blows up once it sinks below landPosition.y + groundOffset or its radius
        // sphere touches layerMask.
        if (transform.position.y < landPosition.y + groundOffset || Physics.CheckSphere(transform.position, radius, layerMask))
        {
            ParticlePool.Instance.CreateFx(boomFx, transform.position, Quaternion.identity);
            // Kill runs before the area damage. Destroy is deferred to the end of the frame, so
            // transform.position below is still the blast point.
            Kill();

            if (!enableDamgeBox)
                return;

            var colliders = Physics.OverlapSphere(transform.position, damageRadius, layerMask);
            // The set keeps a target with several colliders from being damaged more than once.
            var damaged = new HashSet<IDamageable>();
            foreach (var collider in colliders)
            {
                IDamageable damagable = collider.attachedRigidbody ? collider.attachedRigidbody.GetComponent<IDamageable>() : collider.GetComponent<IDamageable>();
                if (damagable != null && damaged.Add(damagable))
                {
                    damagable.Damage(args);
                    // DamagedEnemy is raised once for each IDamageable hurt.
                    if (DamagedEnemy != null)
                        DamagedEnemy(damagable);
                }
            }
        }
    }

    private void Kill()
    {
        // With no BulletBoom subscriber the rocket destroys itself; with one, removal is left to
        // the handler.
        if (BulletBoom == null)
        {
            Destroy(gameObject);
        }
        else
        {
            BulletBoom(this);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

    private void UpdateLifeTimer()
    {
        lifeTimer += Time.deltaTime;
        if (lifeTimer > maxLifeTime)
        {
            lifeTimer = 0;
            Kill();
        }
    }

    private void UpdateTransform()
    {
        // The step uses the speed from before this frame's gravity change, so that change shows up
        // in the next frame.
        var dt = transform.forward * currentSpeed * Time.deltaTime;
        // gravitySpeed changes the speed along forward by its share of the fall, so with the
        // default -11 a rocket fired up slows down and can eventually reverse, and one fired down
        // speeds up.
        if (useGravitySpeed)
        { 
            currentSpeed += gravitySpeed * transform.forward.y * Time.deltaTime;
        }
        transform.position += dt;
    }

    public void ResetLifeTimer()
    {
        lifeTimer = 0;
    }
}
