/*
 * Lobs a projectile in a ballistic arc timed to land where a target moving along z will be, and
 * shows a pulsing hint on the ground under it. InitBullet places it at the shoot point and solves
 * the flight time and forward speed. Update moves it along the arc and turns it, and LateUpdate
 * moves the hint. Touching ground explodes and frees it; touching a target tag damages one target
 * or all in explosionRadius, then frees it to the GameElementController pool.
 */
using Gameplay;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class TargetLockBullet : MonoBehaviour, IDynamicGroupElement
{
    public Vector2 distanceError = new Vector2(-2f, 2f);
    public Vector2 speedRange = new Vector2(5f, 10f);
    public float gravitySpeed = 10f;
    public float initVerticalVelocity = 20f;

    public float maxDistance = 10f;

    private float verticalVelocity = 20f;
    private float duration;
    private float velocity;
    private float timer;
    private bool isDead;

    public float explosionRadius;
    [TagAttribute]
    public string[] targetTags;
    public LayerMask targetMask;
    public bool enableExplosion;
    public GameObject explosionPrefab;
    public DamageArgs damageArgs;
    public LayerMask groundMask;
    public Vector3 offset;
    public GameObject hintItem;

    public AnimationCurve hintItemCurve;
    public float scaleDuration;

    private Quaternion startRotation;
    private Timer scaleTimer;

    private RaycastHit hitInfo = new RaycastHit();
    void Update()
    {
        // Motion is in world axes: velocity along z stays constant while verticalVelocity drops by
        // gravitySpeed per second, and the step uses the vertical speed from before this frame's
        // change.
        Vector3 speed = new Vector3(0, verticalVelocity, velocity) * Time.deltaTime;
        verticalVelocity -= gravitySpeed * Time.deltaTime;

        transform.position += speed;

        var forward = new Vector3(0, verticalVelocity, velocity).normalized;
        // The model faces the current travel vector, with world right as up, combined with the
        // rotation taken from the shoot point.
        transform.rotation = startRotation * Quaternion.LookRotation(forward, Vector3.right);

        scaleTimer.Update();
        hintItem.transform.localScale = hintItemCurve.Evaluate(scaleTimer.NormalizedTime) * Vector3.one;
        // Resetting at the end loops the curve so the hint keeps pulsing.
        if (scaleTimer.IsEnd)
        {
            scaleTimer.Reset();
        }
    }

    void LateUpdate()
    {
        UpdateHint();
    }

    void OnTriggerEnter(Collider other)
    {
        // Ground is checked before the tag test and explodes even without a target; isDead keeps a
        // second contact in the same step from freeing the object again.
        if (other.CompareTag("Ground") && !isDead)
        {
            PlayExplosionFx();
            Kill();
            return;
        }

        if (!Tag.CheckTag(other, targetTags) || isDead)
            return;

        if (enableExplosion)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadius, targetMask);
            var damaged = new HashSet<IDamageable>();
            foreach (var col in cols)
            {
                IDamageable damagable = col.attachedRigidbody ? col.attachedRigidbody.GetComponent<IDamageable>() : col.GetComponent<IDamageable>();
                // This skips only the collider without IDamageable,
                // so remaining colliders and the Kill below still run.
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

        Kill();
    }

    private void UpdateHint()
    {
        // The hint sits on the ground below within maxDistance; with no ground in range it stays
        // where it was last placed.
        var hasGround = Physics.Raycast(transform.position, Vector3.down, out hitInfo, maxDistance, groundMask);
        if (hasGround)
        {
            var groundPos = transform.position + Vector3.down * hitInfo.distance;
            groundPos += offset;
            hintItem.transform.position = groundPos;
            hintItem.transform.rotation = Quaternion.identity;
        }
    }


    public void InitBullet(Transform target, Transform shootPoint, float targetSpeed)
    {

        scaleTimer = new Timer(scaleDuration);
        timer = 0;
        isDead = false;
        verticalVelocity = initVerticalVelocity;

        transform.position = shootPoint.position;
        transform.forward = shootPoint.forward;
        startRotation = transform.rotation; 

        velocity = Random.Range(speedRange.x, speedRange.y);

        // dis is the z gap from shooter to target plus a random error, and it is negative when the
        // target is ahead along +z.
        var dis = shootPoint.position.z - target.position.z + Random.Range(distanceError.x, distanceError.y);
        var height = shootPoint.position.y;

        // t is the time to the apex and t2 the time to fall from launch height to world y 0, so 2t
        // + t2 is the whole flight. Example: initVerticalVelocity 20, gravitySpeed 10 and height
        // 25 give t 2, t2 = -2 + sqrt(4 + 5) = 1, duration 5.
        var t = verticalVelocity / gravitySpeed;
        var t2 = (-2 * t + Mathf.Sqrt(4 * t * t + 8 * height / gravitySpeed)) / 2;

        duration = 2 * t + t2;
        // A zero flight time is replaced by 1 to avoid dividing by zero.
        if (MathUtility.Approximately(duration, 0))
        {
            duration = 1;
        }

        // The forward speed makes the bullet meet a target moving at targetSpeed along z: with dis
        // -20, duration 5 and targetSpeed 5 it is 5 + 4 = 9, covering 45 in 5 s while the target
        // moves from 20 to 45.
        velocity = targetSpeed - dis / duration;
        var forward = new Vector3(0, verticalVelocity, velocity).normalized;
        transform.rotation = startRotation * Quaternion.LookRotation(forward, Vector3.right);
    }

    public void Kill()
    {
        this.isDead = true;
        // Requires GameElementController.Instance. Trails are cleared so a reused bullet does not
        // draw a streak from its old position.
        GameElementController.Instance.pool.SetFreeObject(gameObject);
        var trails = gameObject.GetComponentsInChildren<TrailRenderer>();
        foreach (var trail in trails)
        {
            trail.Clear();
        }
    }

    public void PlayExplosionFx()
    {
        if (explosionPrefab == null) return;

        ParticlePool.Instance.CreateFx(explosionPrefab, transform.position, Quaternion.identity);
    }
}
