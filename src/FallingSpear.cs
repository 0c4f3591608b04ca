/*
 * Drops a spear along world z and y under gravity until it touches ground, then pins it, places
 * and plays an impact effect and sets off SpearShake. Init sets the starting velocity, position
 * and pool owner. Until the spear is grounded, Update moves it, and OnTriggerEnter either grounds
 * it or damages what it hits. Kill and Damage return it to its container, or destroy it when none
 * was given.
 */
using Gameplay;
using UnityEngine;

public class FallingSpear : MonoBehaviour, IDynamicGroupElement, IDamageable
{
    public float gravitySpeed;
    public float initDownSpeed;
    public float forwardSpeed;
    public DamageArgs damage;
    [TagAttribute]
    public string[] targetTags;

    private Vector3 speed;
    private bool grounded;

    private IBulletContainer owner;
    private GameObject sourcePrefab;

    public ParticleSystem hitFx;
    public Vector3 fxOffset;
    public Transform fxProjectPoint;
    public LayerMask groundLayer;
    public SpearShake spearShake;

    void Update()
    {
        if (grounded)
            return;

        // Position moves with the current speed before gravity is added, so gravity takes effect
        // from the next frame.
        transform.position += speed * Time.deltaTime;
        speed.y += gravitySpeed * Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, targetTags))
            return;

        // Ground counts only if it also passes targetTags. On ground the spear freezes, puts hitFx
        // where a ray from fxProjectPoint meets groundLayer within 20 units, and passes that point
        // and distance to SpearShake, whose strength depends on the distance.
        if (other.CompareTag("Ground"))
        {
            grounded = true;

            RaycastHit fxHitInfo;
            Physics.Raycast(fxProjectPoint.position, fxProjectPoint.transform.forward, out fxHitInfo, 20f, groundLayer);

            hitFx.transform.position = fxHitInfo.point + fxOffset;

            ParticleSystemPlayHelper.PlayFx(hitFx, true);

            if (spearShake)
            {
                spearShake.StartShake(fxHitInfo.point, fxHitInfo.distance);
            }
        }
        else
        {
            // Other tagged colliders are damaged, but the spear keeps falling.
            IDamageable damagable = other.GetComponent<IDamageable>();
            if (damagable != null)
            {
                damagable.Damage(damage);
            }
        }
    }

    public void Init(Vector3 startPosition, IBulletContainer container, GameObject prefab)
    {
        speed = new Vector3(0, initDownSpeed, forwardSpeed);
        transform.position = startPosition;
        owner = container;
        sourcePrefab = prefab;
        // Clearing grounded lets a reused spear fall again.
        grounded = false;
    }

    public void Kill()
    {
        if (owner == null)
        {
            Destroy(gameObject);
        }
        else
        {
            // hitFx is stopped before the spear goes back to the pool.
            ParticleSystemPlayHelper.PlayFx(hitFx, false);
            owner.RecycleBullet(gameObject, sourcePrefab);
        }
    }

    public bool Damage(DamageArgs args)
    {
        Kill();
        return true;
    }
}
