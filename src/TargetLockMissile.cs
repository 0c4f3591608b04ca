/*
 * Steers a missile from a random launch direction toward a locked target, following the target
 * each frame while it stays valid and otherwise heading for the last known or virtual position.
 * Init, called before use, sets the launch angle, speed and target; hitting a tagged collider
 * deals damage, and the missile then returns to its owner's pool or is destroyed.
 */
using UnityEngine;
using System;
public class TargetLockMissile : MonoBehaviour, IDynamicGroupElement
{
    public Vector2 forwardAngle = new Vector2(-30.0f, 30.0f);
    public Vector2 horizontalAngle = new Vector2(-15, 15);
    public float acceleration;
    public float maxLifeTime = 3.0f;
    public float lockLerpTime;

    [Tag]
    public string[] targetTags;
    public DamageArgs damageArgs;
    private Timer timer;
    private Timer rotateTimer;
    private IBulletContainer owner;
    private float velocity;
    private GameObject prefab;
    private AttackController.BulletIndicator indicator;

    private Vector3 startForward;
    private Vector3 targetPosition;

    void Update()
    {
        timer.Update();
        rotateTimer.Update();
        if (timer.IsEnd) Kill();

        float moveDis = velocity * Time.deltaTime;
        Vector3 disVector = moveDis * transform.forward;
        transform.position += disVector;
        velocity += acceleration * Time.deltaTime;

        if (indicator != null && indicator.slicableTarget != null && indicator.slicableTarget.IsValidTarget)
            targetPosition = indicator.slicableTarget.CurrentPosition;

        Vector3 target = (targetPosition - transform.position).normalized;
        // While the missile points level or downward and the target lies behind it, steering is
        // skipped for that frame.
        if (transform.forward.y <= 0 && Vector3.Dot(transform.forward, target) < 0)
        {
            return;
        }
        // Blends from the launch direction toward the target direction as rotateTimer runs through
        // lockLerpTime, turning the missile fully onto the target by the end.
        transform.forward = Vector3.Lerp(startForward, target, rotateTimer.NormalizedTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, targetTags))
            return;

        // Ground hits are ignored during the steering phase, so a missile launched near the ground
        // is not lost at once.
        if (other.CompareTag("Ground") && !rotateTimer.IsEnd)
            return;



        // Looks for IDamageable on the rigidbody's object when the collider has a rigidbody, else
        // on the collider's own object.
        IDamageable target = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<IDamageable>() : other.GetComponent<IDamageable>();
        if (target != null)
            target.Damage(damageArgs);

        Kill();
    }

    public void Init(GameObject bulletPrefab, float v, IBulletContainer controller, AttackController.BulletIndicator target, TargetLockSkill.Road road)
    {
        timer = new Timer(maxLifeTime, false);
        rotateTimer = new Timer(lockLerpTime, false);

        float hAngle = 0.0f;

        // Left uses horizontalAngle.x and Right uses horizontalAngle.y; any other road keeps a yaw
        // of 0.
        switch (road)
        {
            case TargetLockSkill.Road.Left:
                hAngle = horizontalAngle.x;
                break;
            case TargetLockSkill.Road.Right:
                hAngle = horizontalAngle.y;
                break;
        }

        // Pitch is random within forwardAngle and is applied to Vector3.up, so the missile
        // launches roughly upward; e.g. pitch 30 with yaw 0 tilts it 30 degrees from vertical.
        float angle = UnityEngine.Random.Range(forwardAngle.x, forwardAngle.y);
        Quaternion rot = Quaternion.Euler(angle, hAngle, 0);
        Vector3 randomForward = rot * Vector3.up;

        velocity = v;
        prefab = bulletPrefab;
        owner = controller;
        indicator = target;
        transform.forward = randomForward.normalized;
        startForward = transform.forward;
        // target.slicableTarget is read only when present; with no target, SetVirtualTarget
        // must supply the position.
        if(target != null && target.slicableTarget != null)
            targetPosition = target.slicableTarget.CurrentPosition;
    }

    public void SetVirtualTarget(Vector3 position)
    {
        targetPosition = position;
    }

    public void Kill()
    {
        // Returns the object to its owner's pool when it came from one; otherwise destroys it.
        if (owner != null)
            owner.RecycleBullet(gameObject, prefab);
        else
            Destroy(gameObject);

    }
}
