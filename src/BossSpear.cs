/*
 * Flies a spear along a ballistic arc from a start point to a target while spinning its model.
 * Init solves the launch velocity from the horizontal distance, drop height, launch angle and
 * gravity, and Update then steps that velocity each frame until a ground trigger sets
 * collideGround. Every removal goes through Kill, which returns the spear to its IBulletContainer
 * when Init was given one and destroys it otherwise.
 */
using UnityEngine;

public class BossSpear : MonoBehaviour, IDamageable
{
    public GameObject hitFx;
    public float lifeTime;
    public Transform modelPoint;
    public DamageArgs damage;
    public float rotateSpeed;
    public Vector3 fxOffset;
    public Transform fxProjectPoint;
    public LayerMask groundLayer;
    public bool enableDebug;

    private Vector3 velocity;
    private Vector3 acceleration;
    private Vector3 targetPosition;
    private float elpasedTime;
    private bool collideGround;
    private bool init;

    private IBulletContainer owner;
    private GameObject sourcePrefab;

    private void Update()
    {
        // Init clears init, so the first Update after each Init only sets the flag; it neither
        // moves the spear nor counts lifetime.
        if (!init)
        {init = true; return;}

        elpasedTime += Time.deltaTime;
        if (elpasedTime > lifeTime)
        {
            Kill();return;
        }

        // Once stuck in the ground the spear stops moving and spinning, but elpasedTime keeps
        // running and Kill still fires after lifeTime.
        if (collideGround)return;
        
        UpdateModelRotate();

        velocity += acceleration * Time.deltaTime;
        var lastPosition = transform.position;
        transform.position += velocity * Time.deltaTime;
        // Turns the local back axis along the velocity so the spear faces its direction of flight.
        var qua = Quaternion.FromToRotation(Vector3.back, velocity);
        transform.rotation = qua;

        if (enableDebug)Debug.DrawLine(lastPosition,transform.position,Color.red,10);
    }

    public void Init(Vector3 startPosition, Vector3 targetPosition,float gravity,
        float angle, IBulletContainer container = null, GameObject prefab = null)
    {
        owner = container;
        sourcePrefab = prefab;

        collideGround = false;
        elpasedTime = 0;
        init = false;

        var planarTarget = targetPosition - startPosition;
        planarTarget.y = 0;
        float x = planarTarget.magnitude;
        float y = 0;

        if (targetPosition.y < startPosition.y)
        {
            y = startPosition.y - targetPosition.y;
        }

        var g = Mathf.Abs(gravity);

        // Solves x = v·cos(a)·t and -y = v·sin(a)·t - g·t²/2 for v, giving v = x·sqrt(g / (cos
        // a·(2x·sin a + 2y·cos a))). Example: a = 45°, x = 10, y = 0 and g = 10 give a denominator
        // of 10 and v = 10.
        var tanFlySpeed = Mathf.Cos(angle*Mathf.Deg2Rad) * (2*x * Mathf.Sin(angle*Mathf.Deg2Rad) + 2*y * Mathf.Cos(angle*Mathf.Deg2Rad));
        var flySpeed = x * Mathf.Sqrt(g/tanFlySpeed);

        var planarTargetDir = planarTarget.normalized;
        var rotAxis = Vector3.Cross(planarTargetDir, Vector3.up);

        // rotAxis is horizontal and perpendicular to the target direction, so turning by angle
        // about it tilts the planar direction up into the launch direction.
        var rot = Quaternion.AngleAxis(angle, rotAxis);
        velocity =  rot * (planarTargetDir * flySpeed);

        // Only the absolute value of gravity enters the speed formula, but its sign sets the
        // direction of this acceleration.
        acceleration = new Vector3(0, gravity, 0);

        if (enableDebug)Debug.Log("velocity = " + velocity);

        var qua = Quaternion.FromToRotation(Vector3.back, velocity);
        transform.rotation = qua;

        this.targetPosition = targetPosition;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") && !other.CompareTag("Ground"))return;
        if (enableDebug)Debug.Log(name + " collides with " + other.name);
        if (other.CompareTag("Ground"))
        {
            RaycastHit hitInfo;
            // Places the impact effect where a ray from fxProjectPoint meets groundLayer within 20
            // units, shifted by fxOffset.
            Physics.Raycast(fxProjectPoint.position, fxProjectPoint.transform.forward, out hitInfo, 20, groundLayer);
            hitFx.transform.position = hitInfo.point + fxOffset;

            ParticleSystemPlayHelper.PlayFx(hitFx, true);

            collideGround = true;
        }
        else
        {
            var damageable = other.GetComponent<IDamageable>();
            if(damageable != null)damageable.Damage(damage);
            Kill();
        }
    }

    void Kill()
    {
        if (owner != null)
        {
            ParticleSystemPlayHelper.PlayFx(hitFx, false);
            owner.RecycleBullet(gameObject,sourcePrefab);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void UpdateModelRotate()
    {
        modelPoint.rotation *= Quaternion.Euler(0, 0, rotateSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Any damage removes the spear and reports the hit as accepted.
    /// </summary>
    public bool Damage(DamageArgs args)
    {
        Kill();
        return true;
    }
}
