/*
 * Flies a homing projectile that waits out a start delay, moves along its forward axis with
 * acceleration and, while its indicator has a valid target, turns toward it each frame. InitBullet
 * resets its state and aims it, SetDelayTime then sets the start delay, and SetVirtualTarget can
 * replace homing with a fixed point. A trigger with a target tag damages one target or everything
 * in explosionRadius. Reaching groundYAxisMin plays the ground effect once, and ground contact can
 * hold it there and end it. Removal happens at once through Kill or, with delayKillTime, through
 * DelayKill, during which it may sink; both return it to its container or destroy it.
 */
using Gameplay;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class GoldPassiveSkillBullet : MonoBehaviour, IDynamicGroupElement
{
    public bool killByGround = false;
    public float delayKillTime;
    public Transform modelPoint;
    public Animator modelAnimator;
    public GameObject bombFx;
    public bool enableCameraShake;
    public bool mustTouchGround;
    public string fxLayerMask;
    public float groundYAxisMin = -.5f;

    private AttackController.BulletIndicator indicator;
    private IBulletContainer owner;

    private float timer;
    private bool enableDown;

    /// <summary>
    /// Set by SetVirtualTarget to stop homing toward the indicator's target; InitBullet clears it,
    /// so SetVirtualTarget has to come after InitBullet.
    /// </summary>
    private bool vituralTarget;
    private GameObject prefab;

    public float downTime;
    public float velocity;
    public float acceleration;
    public float minVelocity = 5;
    public float maxLiftTime;

    private bool touchGround, damagedTarget;

    private bool markKilled;
    private Timer downTimer;

    public float animationSpeedDown = 1;

    private float animationSpeed;

    public float explosionRadius;
    [TagAttribute]
    public string[] targetTags;
    public LayerMask targetMask;
    public bool enableExplosion;
    public DamageArgs damageArgs;


    private Timer delayTimer;

    private bool touchGroundFxEnabled;

    void Update()
    {
        // Nothing happens until the delay set by SetDelayTime has run out; InitBullet creates a
        // fresh delayTimer, so SetDelayTime must follow InitBullet.
        if (!delayTimer.IsEnd)
            return;

        if (!touchGroundFxEnabled)
        {
            // touchGroundFxEnabled makes the ground effect play only once per flight, on the first
            // frame the height is approximately groundYAxisMin.
            if (Utils.MathUtility.Approximately(transform.position.y, groundYAxisMin))
            {
                PlayGroundFx();
                touchGroundFxEnabled = true;
            }
        }
        if (touchGround)
        {
            // The assignment inside Clamp updates animationSpeed, and the clamped result is then
            // stored; starting from 1, an animationSpeedDown of -2 stops the animation after 0.5 s
            // of ground contact.
            animationSpeed = Mathf.Clamp(animationSpeed += animationSpeedDown * Time.deltaTime, 0, float.MaxValue);
            if (modelAnimator)
            {
                modelAnimator.SetFloat("Speed", animationSpeed);
            }
        }
        // Once killed, FadeOut moves the bullet straight down after downTime and skips all other
        // movement; until then the normal update continues.
        if (FadeOut())
            return;
        if (touchGround)
        {
            // On the ground the height is pinned to groundYAxisMin and the frame ends, so forward
            // motion and the lift countdown stop.
            if (transform.position.y <= groundYAxisMin)
            {
                var limitPos = transform.position;
                limitPos.y = groundYAxisMin;
                transform.position = limitPos;
                return;
            }
        }

        Vector3 speed = velocity * transform.forward * Time.deltaTime;
        transform.position += speed;
        if (!touchGround)
        {
            velocity += acceleration * Time.deltaTime;
        }

        timer -= Time.deltaTime;
        if (!markKilled && !damagedTarget)
        {
            // Homing steers only toward a valid target from the indicator, and only while the
            // bullet is alive and has not hit anything. A target behind the bullet ends the frame
            // without turning, which also skips the lifetime check below for that frame.
            if (!vituralTarget && indicator != null && indicator.slicableTarget != null && indicator.slicableTarget.IsValidTarget)
            {
                var v = (indicator.slicableTarget.CurrentPosition - transform.position).normalized;
                if (Vector3.Dot(v, transform.forward) < 0)
                    return;

                if (!enableDown)
                {
                    // Without down, the new heading drops its x component and any downward y, so
                    // the bullet turns only upward and along z; the first aim in InitBullet keeps
                    // x.
                    v = new Vector3(0, Mathf.Clamp(v.y, 0, float.MaxValue), v.z);
                }

                transform.forward = v;
            }
        }

        if (timer < 0)
        {
            Kill();
        }
    }

    private bool FadeOut()
    {
        if (!markKilled)
            return false;

        downTimer.Update();
        if (downTimer.Exceed(downTime))
        {
            var speed = minVelocity * Vector3.down * Time.deltaTime;
            transform.position += speed;
            return true;
        }
        return false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (markKilled)
            return;

        if (killByGround)
        {
            // Ground always ends trigger handling here. The bullet is removed only when
            // CheckCanTouchGround finds no live target to chase; otherwise it keeps flying with
            // touchGround set, which stops further acceleration.
            if (other.CompareTag("Ground"))
            {
                touchGround = true;

                if (CheckCanTouchGround())
                {
                    if (delayKillTime > 0)
                    {
                        // Disabling the collider stops further triggers while DelayKill waits.
                        GetComponentInChildren<Collider>().enabled = false;
                        StartCoroutine(DelayKill());
                    }
                    else
                    {
                        Kill();
                    }

                }

                return;
            }
        }

        if (damagedTarget || !Tag.CheckTag(other, targetTags))
            return;

        // Flagged before damage so that a second trigger cannot hit again.
        damagedTarget = true;
        if (enableExplosion)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadius, targetMask);
            // The set keeps a target with several colliders from being damaged more than once.
            var damaged = new HashSet<IDamageable>();
            foreach (var col in cols)
            {
                IDamageable damagable = col.attachedRigidbody ? col.attachedRigidbody.GetComponent<IDamageable>() : col.GetComponent<IDamageable>();
                // Colliders without IDamageable are skipped and the remaining colliders are still
                // processed.
                if (damagable == null || !damaged.Add(damagable))
                    continue;

                damagable.Damage(damageArgs);
            }
        }
        else
        {
            IDamageable damagable = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<IDamageable>() : other.GetComponent<IDamageable>();
            if (damagable != null)
            {
                damagable.Damage(damageArgs);
            }
        }

        // With mustTouchGround the bullet survives its hit; because damagedTarget now makes
        // CheckCanTouchGround true, a later ground contact removes it when killByGround is on.
        if (mustTouchGround)
        {
            return;
        }

        if (touchGround && delayKillTime > 0)
        {
            GetComponentInChildren<Collider>().enabled = false;
            StartCoroutine(DelayKill());
        }
        else
        {
            Kill();
        }
    }


    private IEnumerator DelayKill()
    {
        // markKilled makes OnTriggerEnter ignore further contacts and lets FadeOut run during the
        // wait.
        this.markKilled = true;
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

    public void InitBullet(GameObject bulletPrefab, float v, IBulletContainer controller, AttackController.BulletIndicator target, Vector3 defaultForward, bool down = false)
    {
        touchGroundFxEnabled = false;
        delayTimer = new Timer();
        var fx = GetComponentInChildren<ParticleSystem>(true);
        ParticleSystemPlayHelper.PlayFx(fx, true);

        animationSpeed = 1;

        downTimer = new Timer(delayKillTime);

        this.markKilled = false;
        this.damagedTarget = false;
        touchGround = false;
        GetComponentInChildren<Collider>().enabled = true;
        if (modelAnimator)
        {
            modelAnimator.SetFloat("Speed", animationSpeed);
        }
        prefab = bulletPrefab;
        timer = maxLiftTime;
        velocity = v;
        owner = controller;
        indicator = target;
        enableDown = down;
        if (indicator != null && indicator.slicableTarget != null)
        {
            var v3 = (indicator.slicableTarget.CurrentPosition - transform.position).normalized;
            if (!enableDown)
            {
                v3 = new Vector3(v3.x, Mathf.Clamp(v3.y, 0, float.MaxValue), v3.z);
            }
            transform.forward = v3;
        }
        else
        {
            transform.forward = defaultForward;
        }
        vituralTarget = false;
    }

    public void SetDelayTime(float time)
    {
        delayTimer.Duration = time;
        delayTimer.Reset();
    }

    public void SetRotation(TargetLockSkill.Road road)
    {

        if (modelPoint == null)
            return;

        // Model yaw per road in 30 degree steps, set in world space: Left -60, Center -90, Right
        // -120.
        switch (road)
        {
            case TargetLockSkill.Road.Left:
                modelPoint.rotation = Quaternion.Euler(0, -60, 0);
                break;
            case TargetLockSkill.Road.Center:
                modelPoint.rotation = Quaternion.Euler(0, -90, 0);
                break;
            case TargetLockSkill.Road.Right:
                modelPoint.rotation = Quaternion.Euler(0, -120, 0);
                break;
            default:
                break;
        }
    }

    private void PlayGroundFx()
    {

        if (bombFx)
        {
            // The effect goes at world y 0 below the bullet, and its renderers move to the layer
            // whose name is fxLayerMask.
            var pos = transform.position;
            pos.y = 0;
            var obj = ParticlePool.Instance.CreateFxDynamic(bombFx, pos, Quaternion.identity);
            ParticleSystemPlayHelper.PlayFx(obj, true);
            if (obj)
            {
                var renders = obj.GetComponentsInChildren<Renderer>();
                foreach (var item in renders)
                {
                    item.gameObject.layer = LayerMask.NameToLayer(fxLayerMask);
                }
            }
        }
        if (enableCameraShake)
        {
            CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
        } 
    }

    public void SetVirtualTarget(Vector3 position)
    {
        vituralTarget = true;
        var v3 = (position - transform.position).normalized;
        transform.forward = v3;
    }

    /// <summary>
    /// Returns true when the bullet has already hit something or has no valid target; only a live
    /// target keeps ground contact from removing it.
    /// </summary>
    private bool CheckCanTouchGround()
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

    public void Kill()
    {
        this.markKilled = true;
        // StopAllCoroutines cancels a pending DelayKill so the bullet is not returned to its
        // container twice.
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
}
