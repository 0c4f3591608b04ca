/*
 * Moves an enemy bullet along world z at the speed held by its LaneLocomotion, at the fixed height
 * it was spawned at, and damages the player on contact. Init places it, stores the owner container
 * and prefab used for recycling, and starts its audio. Each Update spins the model and sets
 * locomotion.Speed either from speedCurve or from a ramp between startSpeed and moveSpeed. It then
 * moves the transform and kills the bullet after lifeTime. Kill stops the audio, returns the
 * object to its owner or destroys it, and resets both timers for reuse. While FollowOwner is set,
 * the speed is copied from the owner's locomotion and the effect is stopped.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class BulletEx : MonoBehaviour, IDynamicGroupElement, IDamageable, IEnemyBullet
{
    #region PublicVariables

    public DamageArgs damage;
    public float moveSpeed;
    public float startSpeed;
    public float lifeTime;
    public LaneLocomotion locomotion;
    public GameObject bombFx;
    public AnimationCurve curve;
    public ParticleSystem fx;
    public ParticleSystem groundFx;
    public string audioName;
    public Vector3 rotateSpeed;
    public Transform model;
    public AnimationCurve speedCurve;
    public float curveDuration;
    public bool useSpeedCurve;
    public float speedLerpTime = 1;
    /// <summary>
    /// Must be assigned before FollowOwner is set to true, which reads its Speed.
    /// </summary>
    internal LaneLocomotion ownerLocomotion;
    internal bool isBigBullet;
    internal Vector3 bigBulletOffset;

    #endregion

    #region PrivateVariables

    IBulletContainer owner;
    GameObject bulletPrefab;
    Quaternion startRotation;
    /// <summary>
    /// Holds only the spawn height; Update zeroes y each frame and adds this back, so the bullet
    /// keeps its starting height.
    /// </summary>
    Vector3 offset;
    /// <summary>
    /// timer drives lifetime and the speed curve; lerpTimer drives only the ramp from startSpeed to
    /// moveSpeed.
    /// </summary>
    float timer, lerpTimer;
    bool followOwner;

    #endregion

    #region Property

    public bool FollowOwner
    {
        get { return followOwner;}
        set
        {
            followOwner = value;
            if (followOwner)
            {
                ParticleSystemPlayHelper.PlayFx(fx, false);
                // The owner's speed is copied once here; Update leaves it unchanged unless
                // useSpeedCurve is on.
                locomotion.Speed = ownerLocomotion.Speed;
            }
            else
            {
                // lerpTimer is not reset here, so the ramp resumes from where it stopped rather
                // than starting over.
                locomotion.Speed = startSpeed;
                ParticleSystemPlayHelper.PlayFx(fx);
            }
        }
    }

    #endregion
    
    #region UnityCallback

    void Update()
    {
        timer += Time.deltaTime;

        if (model)
            model.transform.localRotation *= Quaternion.Euler(rotateSpeed * Time.deltaTime);
        
        if (useSpeedCurve)
        {
            // Ratio runs elapsed time over curveDuration, clamped to one once timer exceeds
            // curveDuration.
            var normalizedTime = Mathf.Clamp01(timer / curveDuration);
            locomotion.Speed = speedCurve.Evaluate(normalizedTime) * moveSpeed;
        }
        else
        {
            // Skipped while following the owner so the copied speed is kept.
            if (!followOwner)
            {
                lerpTimer += Time.deltaTime;
                // With speedLerpTime 1, startSpeed 2 and moveSpeed 10, the speed is 6 after half a
                // second and 10 from one second on.
                var normalizedTime = Mathf.Clamp01(lerpTimer / speedLerpTime);
                locomotion.Speed = Mathf.Lerp(startSpeed, moveSpeed, normalizedTime);
            }
        }

        UpdateTransform();

        if (timer > lifeTime)
        {
            Kill();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;
        
        var result = other.GetComponent<IDamageable>();
        if (result != null) result.Damage(damage);
        if (bombFx)
            ParticlePool.Instance.CreateFx(bombFx, transform.position, Quaternion.identity);
        Kill();
    }

    #endregion
    
    #region PrivateMethod

    public void EnableGroundFx(bool enable)
    {
        ParticleSystemPlayHelper.PlayFx(groundFx, enable);
    }
    
    #endregion

    #region PublicMethod

    public void Init(CurvySpline spline, Vector3 position, Quaternion _startRotation, IBulletContainer container, GameObject prefab)
    {
        // A big bullet is shifted by bigBulletOffset, and UpdateTransform keeps that shift each
        // frame.
        transform.position = isBigBullet ? position + bigBulletOffset : position;
        startRotation = _startRotation;
        transform.rotation = startRotation;

        offset = Vector3.zero;
        offset.y = position.y;

        owner = container;
        bulletPrefab = prefab;

        if (GameAudioManager.GetInstance() && !string.IsNullOrEmpty(audioName))
        {
            GameAudioManager.GetInstance().PlayMultipleAudio(audioName, this);
        }
    }

    void UpdateTransform()
    {
        if (locomotion == null)
            return;
        
        // Moves along world forward whatever the rotation; the locomotion supplies only the speed,
        // not a path along its spline.
        var nextPosition = transform.position + locomotion.Speed * Vector3.forward * Time.deltaTime;
        nextPosition.y = 0;
        if (isBigBullet)
        {
            // For a big bullet x is forced to 0, and the offset's z is taken off here and added
            // back below, so z advances only by the frame's move instead of gaining
            // bigBulletOffset.z every frame.
            nextPosition.x = 0;
            nextPosition.z -= bigBulletOffset.z;
        }
        transform.position = isBigBullet ? nextPosition + offset + bigBulletOffset : nextPosition + offset;
    }

    public void Kill()
    {
        if (GameAudioManager.GetInstance() && !string.IsNullOrEmpty(audioName))
        {
            GameAudioManager.GetInstance().StopMultipleAudio(audioName, this);
        }

        if (owner != null)
            owner.RecycleBullet(gameObject, bulletPrefab);
        else
            Destroy(gameObject);

        // Timers are reset after recycling so a reused bullet starts its lifetime and speed ramp
        // from zero.
        timer = 0;
        lerpTimer = 0;
    }

    /// <summary>
    /// Any damage removes the bullet and reports success.
    /// </summary>
    public bool Damage(DamageArgs args)
    {
        Kill();
        return true;
    }

    #endregion
}
