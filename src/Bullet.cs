/*
 * Moves a bullet along its forward at a speed that grows by acceleration, optionally steering
 * toward a target held by an AttackController indicator, and spins it about its own z axis. One of
 * the InitBullet overloads must run on each reuse to reset flags and set speed, range, owner and
 * aim; SetVirtualTarget and PlayFx may follow. On a trigger hit it damages one IDamageable, or
 * every IDamageable within explosionRadius when explosions are on. Contact with Ground can spawn
 * an effect and stop it. It ends after travelling maxShootDistance or hitting something, by going
 * back to its owner or being destroyed, in some cases after delayKillTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour, IDynamicGroupElement
{
    #region Public Variables

    public bool killByGround;
    public float maxShootDistance = 50;
    public float delayKillTime = 0;
    /// <summary>
    /// Once touchGround is set, the bullet is pinned at this height whenever it sinks to it.
    /// </summary>
    public float groundYAxisMin = -0.5f;
    public float velocity;
    public float acceleration;

    public float explosionRadius;
    [Tag] public string[] targetTags;
    public LayerMask targetMask;
    public bool enableExplosion;
    public DamageArgs damageArgs;
    public ParticleSystem[] fxs;
    public float rotateSpeed;

    public bool ignoreMove;

    public GameObject bombFx;
    public bool enableCameraShake;

    public bool fxOnlyApplyGrounded;
    public string fxLayerMask;
    public TrailRenderer[] trails;

    #endregion

    #region Private Variables

    /// <summary>
    /// While its slicable target is valid, the bullet re-aims at the target's CurrentPosition every
    /// frame.
    /// </summary>
    AttackController.BulletIndicator indicator;
    IBulletContainer owner;
    /// <summary>
    /// Remaining travel, counted down from maxShootDistance by the distance moved each frame.
    /// </summary>
    float distance;
    /// <summary>
    /// When false, every aim direction has a negative y clamped to zero, so the bullet never aims
    /// below horizontal.
    /// </summary>
    bool enableDown;
    /// <summary>
    /// Set by SetVirtualTarget to switch off steering toward the indicator's target.
    /// </summary>
    bool vituralTarget;
    GameObject prefab;
    bool damagedTarget;

    internal bool touchGround;
    /// <summary>
    /// Blocks any further trigger handling once the bullet is being killed.
    /// </summary>
    bool markKilled;
    bool isLeftBullet;
    #endregion

    #region UnityCallback

    void Update()
    {
        // Skips movement, steering, spin and the range countdown, leaving the position as it is.
        if (ignoreMove)
            return;
        
        if (touchGround)
        {
            // A grounded bullet at or below groundYAxisMin is pinned there and skips the rest of
            // the update, including the range countdown.
            if (transform.position.y <= groundYAxisMin)
            {
                var tmp = transform.position;
                tmp.y = groundYAxisMin;
                transform.position = tmp;
                return;
            }
        }

        var move = velocity * Time.deltaTime;
        var offset = move * transform.forward;

        transform.position += offset;
        velocity += acceleration * Time.deltaTime;

        // Range counts the distance actually moved; e.g. 50 units at a steady 25 per second ends
        // the bullet after about two seconds.
        distance -= move;

        if (!vituralTarget && indicator != null && indicator.slicableTarget != null &&
            indicator.slicableTarget.IsValidTarget)
        {
            var forward = (indicator.slicableTarget.CurrentPosition - transform.position).normalized;

            if (!enableDown)
            {
                // 不能往地上打
                forward = new Vector3(forward.x, Mathf.Clamp(forward.y, 0, float.MaxValue), forward.z);
            }

            // Only turns while the new direction is within 90 degrees of the current heading, so a
            // target that falls behind is no longer followed.
            if (Vector3.Dot(transform.forward, forward) >= 0)
            {
                transform.forward = forward;
            }
        }

        // The spin direction comes from the side chosen in PlayFx.
        if (isLeftBullet)
            transform.rotation *= Quaternion.Euler(0, 0, rotateSpeed * Time.deltaTime);
        else
            transform.rotation *= Quaternion.Euler(0, 0, -rotateSpeed * Time.deltaTime);
        
        
        if (distance < 0)
        {
            Kill();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (markKilled)
            return;

        if (killByGround && other.CompareTag("Ground"))
        {
            if (bombFx)
            {
                var grd = ParticlePool.Instance.CreateFxDynamic(bombFx, transform.position, Quaternion.identity);

                if (grd)
                {
                    var renderers = grd.GetComponentsInChildren<Renderer>();
                    foreach (var rend in renderers)
                    {
                        rend.gameObject.layer = LayerMask.NameToLayer(fxLayerMask);
                    }
                }
            }

            if (enableCameraShake)
            {
                CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect");
            }
            
            // Set before the check below, so a bullet that keeps flying toward a valid target will
            // still be pinned later when it sinks to groundYAxisMin.
            touchGround = true;
            // Stops on the ground only if it has already hit a target or has no valid target to
            // home toward; otherwise it passes on.
            if (CheckCanTouchGround())
            {
                if (delayKillTime > 0)
                {
                    // Disables the collider and animator so the bullet stays visible but inert
                    // until DelayKill finishes.
                    GetComponentInChildren<Collider>().enabled = false;
                    var anim = GetComponentInChildren<Animator>();
                    if (anim)
                        anim.enabled = false;
                    StartCoroutine(DelayKill());
                }
                else
                    Kill();
            }
            return;
        }

        if (!Tag.CheckTag(other, targetTags))
            return;

        var crate = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<Crate>() : other.GetComponent<Crate>();
        // Bomb crates get no hit effect and no camera shake from this bullet.
        var isBombCrate = crate && crate.crateType == Crate.CrateType.BombCrate;
        
        // Recorded before damage so a later ground contact ends the bullet at once.
        damagedTarget = true;
        if (!fxOnlyApplyGrounded && bombFx && !isBombCrate)
        {
            ParticlePool.Instance.CreateFxDynamic(bombFx, transform.position, Quaternion.identity);
        }
        
        if (!fxOnlyApplyGrounded && enableCameraShake && !isBombCrate)
        {
            CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect");
        }

        if (enableExplosion)
        {
            var target = Physics.OverlapSphere(transform.position, explosionRadius, targetMask);
            // Several colliders can lead to one IDamageable through a shared rigidbody, so the set
            // lets each one take damage only once per explosion.
            var damaged = new HashSet<IDamageable>();

            foreach (var slicable in target)
            {
                var damageable = slicable.attachedRigidbody
                    ? slicable.attachedRigidbody.GetComponent<IDamageable>()
                    : slicable.GetComponent<IDamageable>();
                if (damageable == null || !damaged.Add(damageable))
                    continue;

                damageable.Damage(damageArgs);
            }
        }
        else
        {
            var damageable = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<IDamageable>() : other.GetComponent<IDamageable>();
            damageable?.Damage(damageArgs);
        }

        // A bullet that has already touched the ground lingers for delayKillTime; otherwise it is
        // removed at once.
        if (touchGround && delayKillTime > 0)
        {
            GetComponentInChildren<Collider>().enabled = false;
            var anim = GetComponentInChildren<Animator>();
            
            // Unlike the ground path, the animator is left running when ignoreMove is set.
            if (anim && !ignoreMove)
                anim.enabled = false;
            
            StartCoroutine(DelayKill());
        }
        else
            Kill();
    }

    IEnumerator DelayKill()
    {
        // Set before the wait so triggers during the delay are ignored.
        markKilled = true;

        yield return new WaitForSeconds(delayKillTime);

        if (owner != null)
        {
            indicator = null;
            owner.RecycleBullet(gameObject, prefab);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// True when the bullet has hit a target or no longer has a valid target to home toward.
    /// </summary>
    bool CheckCanTouchGround()
    {
        if (damagedTarget)
            return true;

        if (indicator == null)
            return true;
        if (indicator.slicableTarget == null)
            return true;
        if (!indicator.slicableTarget.IsValidTarget)
            return true;
        return false;
    }

    #endregion

    #region PublicMethod

    public void InitBullet(GameObject bulletPrefab, float v, IBulletContainer controller, AttackController.BulletIndicator target = null)
    {
        var fx = GetComponentInChildren<ParticleSystem>(true);
        ParticleSystemPlayHelper.PlayFx(fx);

        markKilled = false;
        damagedTarget = false;
        touchGround = false;
        // Turns back on the collider and animator that a delayed kill switched off, since a
        // recycled bullet reuses the same object.
        GetComponentInChildren<Collider>().enabled = true;
        var anim = GetComponentInChildren<Animator>();
        if (anim)
            anim.enabled = true;

        prefab = bulletPrefab;
        distance = maxShootDistance;
        velocity = v;
        owner = controller;
        indicator = target;
        enableDown = false;
        vituralTarget = false;
        if (indicator != null)
        {
            var forward = (indicator.slicableTarget.CurrentPosition - transform.position).normalized;
            // Drops x and clamps y at zero, so the first aim lies in the y-z plane and never below
            // horizontal; e.g. (0.6, -0.2, 0.77) becomes (0, 0, 0.77).
            forward = new Vector3(0, Mathf.Clamp(forward.y, 0, float.MaxValue), forward.z);
            transform.forward = forward;
        }
        else
        {
            transform.forward = Vector3.forward;
        }
    }

    /// <summary>
    /// Keeps the x part of the aim, lets down decide whether aiming below horizontal is allowed,
    /// and uses defaultForward when there is no target.
    /// </summary>
    public void InitBullet(GameObject bulletPrefab, float v, IBulletContainer controller, AttackController.BulletIndicator target, Vector3 defaultForward, bool down = false)
    {
        var fx = GetComponentInChildren<ParticleSystem>(true);
        ParticleSystemPlayHelper.PlayFx(fx);

        markKilled = false;
        damagedTarget = false;
        touchGround = false;
        GetComponentInChildren<Collider>().enabled = true;
        var anim = GetComponentInChildren<Animator>();
        if (anim)
            anim.enabled = true;

        prefab = bulletPrefab;
        distance = maxShootDistance;
        velocity = v;
        owner = controller;
        indicator = target;
        enableDown = down;
        if (indicator != null && indicator.slicableTarget != null)
        {
            var forward = (indicator.slicableTarget.CurrentPosition - transform.position).normalized;
            if (!enableDown)
            {
                forward = new Vector3(forward.x, Mathf.Clamp(forward.y, 0, float.MaxValue), forward.z);
            }
            transform.forward = forward;
        }
        else
        {
            transform.forward = defaultForward;
        }

        vituralTarget = false;
    }

    public void SetVirtualTarget(Vector3 position)
    {
        // Switches off indicator steering for the rest of the flight, so the bullet keeps the
        // heading set here.
        vituralTarget = true;
        
        var forward = (position - transform.position).normalized;
        // A point at the bullet's own position gives a zero direction, which falls back to world
        // forward.
        if (forward == Vector3.zero)
        {
            transform.forward = Vector3.forward;
        }
        else
        {
            if (enableDown)
            {
                transform.forward = forward;
            }
            else
            {
                transform.forward = new Vector3(forward.x, Mathf.Clamp(forward.y, 0, float.MaxValue), forward.z);
            }
        }
    }

    public void PlayFx(bool left)
    {
        if (fxs.Length <= 0)
            return;
        // The chosen side also sets the spin direction in Update; fxs[0] plays for left bullets
        // and fxs[1] for right ones, and the other is passed false.
        isLeftBullet = left;
        if (left)
        {
            ParticleSystemPlayHelper.PlayFx(fxs[0], true);
            ParticleSystemPlayHelper.PlayFx(fxs[1], false);
        }
        else
        {
            ParticleSystemPlayHelper.PlayFx(fxs[0], false);
            ParticleSystemPlayHelper.PlayFx(fxs[1], true);
        }
    }

    public void Kill()
    {
        markKilled = true;
        foreach (var t in trails)
        {
            // Trails are cleared so a recycled bullet does not draw a line from its previous
            // position.
            t.Clear();
        }
        // Stops a pending DelayKill so it cannot recycle or destroy the object a second time.
        StopAllCoroutines();

        if (owner != null)
        {
            indicator = null;
            owner.RecycleBullet(gameObject, prefab);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    #endregion
}
