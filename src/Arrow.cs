/*
 * Flies a projectile toward either a tracked Transform or a fixed point, steering from its launch
 * facing toward the aim point and spinning its model as it goes. One of the two Init overloads
 * must run after spawning to set the target, the aim lerp timer and the start facing. Update then
 * moves it along transform.forward at velocity units per second. It destroys itself when its
 * lifetime ends, when a tracked target goes inactive, when a fixed point falls behind it, or when
 * it touches a collider with a target tag.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class Arrow : MonoBehaviour
{
    #region Public Variables

    public GameObject hitFx;
    public float lifeTime;
    public DamageArgs damage;
    [Tag] public string[] targetTags;
    public float velocity;
    /// <summary>
    /// Compared with the z part of the remaining offset to the aim point; below it, an arrow with a
    /// tracked Transform points straight at the target instead of blending.
    /// </summary>
    public float minDistance = 5f;
    public float rotateSpeed;
    public Transform modelPoint;
    /// <summary>
    /// Added to the target position in every direction calculation, so with the default (0,1,0) the
    /// arrow aims one unit above the target's pivot.
    /// </summary>
    public Vector3 aimOffset = new Vector3(0, 1, 0);
    public bool enableDebug;

    #endregion

    #region Private Variables

    /// <summary>
    /// Set only by the Transform overload of Init; while it is null, targetPosition is used as the
    /// aim point.
    /// </summary>
    Transform targetTransform;
    float elpasedTime;
    bool init;
    Timer aimLerpTimer;
    Vector3 previousDirection, startForward;
    Vector3 targetPosition;

    #endregion

    #region UnityCallback

    private void Update()
    {
        // The first Update after spawning only sets the flag and returns, so movement and the
        // lifetime count start one frame later.
        if (!init)
        {
            init = true;
            return;
        }

        elpasedTime += Time.deltaTime;
        if (elpasedTime > lifeTime || (targetTransform && !targetTransform.gameObject.activeInHierarchy))
        {
            Kill();
            return;
        }

        aimLerpTimer.Update();

        var localPosition = transform.position;

        var targetPos = targetTransform ? targetTransform.position : targetPosition;

        var direction = targetPos + aimOffset - localPosition;
        direction.Normalize();

        // Only for a fixed point: a negative dot product means the aim point is now behind the
        // arrow, so the arrow is destroyed instead of turning back.
        if (targetTransform == null && Vector3.Dot(direction, transform.forward) < 0)
        {
            Kill();
            return;
        }

        // Only the z difference is checked, so a target 3 units ahead on z with minDistance 5
        // counts as close even if it is far to the side.
        if ((targetPos + aimOffset - localPosition).z < minDistance && targetTransform)
        {
            transform.forward = direction;
        }
        else
        {
            previousDirection = direction;
            // startForward never changes after Init, so the blend is always measured from the
            // launch facing, not from last frame's heading.
            transform.forward = Vector3.Lerp(startForward, direction, aimLerpTimer.NormalizedTime);
        }

        transform.position += transform.forward * velocity * Time.deltaTime;
        if (enableDebug)
        {
            Debug.DrawLine(localPosition, transform.position, Color.red, 10);
        }
        UpdateModelRotate();
    }

    #endregion

    #region PrvateMethod

    void Kill()
    {
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, targetTags))
            return;

        if (enableDebug)
        {
            Debug.Log(name + " collides with " + other.name);
        }

        // An arrow aimed at a fixed point has no specific victim, so any matching tag destroys it
        // with no damage and no hit effect.
        if (targetTransform == null)
        {
            Kill();
            return;
        }

        var result = targetTransform.GetComponent<IDamageable>();
        var component = other.GetComponent<IDamageable>();

        // Only the tracked target can be hit; a tagged collider whose IDamageable differs from the
        // target's is ignored and the arrow keeps flying.
        if (result != component)
            return;
        if (component != null)
            component.Damage(damage);
        if (hitFx)
        {
            var effect = Instantiate(hitFx);
            // Adds the arrow position to the spawned effect's own position, so the prefab's
            // position acts as an offset from the hit point.
            effect.transform.position += transform.position;
        }
        Kill();
    }

    void UpdateModelRotate()
    {
        modelPoint.rotation *= Quaternion.Euler(0, 0, rotateSpeed * Time.deltaTime);
    }

    #endregion

    #region PublicMethod

    public void Init(Vector3 startPosition, Transform targetPosition, float angle, bool linear)
    {
        this.targetTransform = targetPosition;
        transform.rotation = Quaternion.Euler(angle, 0, 0);

        if (linear)
        {
            aimLerpTimer = new Timer(0);
        }
        else
        {
            // Time to cover the z distance at velocity, halved for the lerp; e.g. a target 20
            // units ahead at velocity 10 gives 2 s, so a 1 s timer.
            var lerpDuration = (targetPosition.position.z - startPosition.z) / velocity;
            aimLerpTimer = new Timer(lerpDuration / 2.0f);
        }

        previousDirection = (targetTransform.position + aimOffset - startPosition).normalized;
        startForward = transform.forward;
    }

    public void Init(Vector3 startPosition, Vector3 targetPosition, float angle, bool linear)
    {
        this.targetPosition = targetPosition;
        transform.rotation = Quaternion.Euler(angle, 0, 0);

        if (linear)
        {
            aimLerpTimer = new Timer(0);
        }
        else
        {
            var lerpDuration = (targetPosition.z - startPosition.z) / velocity;
            aimLerpTimer = new Timer(lerpDuration / 2.0f);
        }

        previousDirection = (targetPosition + aimOffset - startPosition).normalized;
        startForward = transform.forward;
    }

    #endregion
}
