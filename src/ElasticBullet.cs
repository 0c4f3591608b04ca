/*
 * Moves an enemy bullet along a spline lane through LaneLocomotion while a vertical offset, added
 * on top of the lane position, makes it bounce between minHeight and maxHeight. Init places it on
 * the spline, stores the owning container and prefab, and calls EnableMove. Each Update then
 * counts down the lifetime, updates height and forward speed, writes the transform and runs the
 * scale pulse, in that order. Each bounce holds the bullet still while it scales up to
 * targetScale, and it moves on as the scale returns to one. Hitting a collider that passes tags,
 * being damaged, or running out of lifetime returns it to its container.
 */
using UnityEngine;
using System;
using FluffyUnderware.Curvy;

public class ElasticBullet : MonoBehaviour, IDynamicGroupElement, IDamageable, IEnemyBullet
{
    [TagAttribute]
    public string[] tags;
    public LaneLocomotion locomotion;
    public DamageArgs damage;
    public float moveSpeed;
    public float maxSpeed;
    public float forwardAcceleration;
    public float maxHeight = 2f, minHeight = .5f;
    public float maxUpSpeed;
    public float acceleration;
    public float lifeTime;

    public GameObject bombFx;

    //Scale
    public Vector3 targetScale;
    public float scaleFadeDuration = .5f;
    private float fadeTimer;
    public enum ScaleFade
    {
        None,
        FadeIn, FadeOut
    }

    private ScaleFade fadeState = ScaleFade.None;
    /// <summary>
    /// Changing state restarts fadeTimer, while assigning the current value does nothing, so a
    /// running fade is not restarted. Entering FadeIn also applies one step of vertical motion
    /// here, because UpdateHeigthOffset skips that step for as long as FadeIn lasts.
    /// </summary>
    public ScaleFade FadeState
    {
        get { return fadeState; }
        set
        {
            if (fadeState == value)
                return;
            fadeState = value;
            fadeTimer = 0;
            if (fadeState == ScaleFade.FadeIn)
            {
                currentSpeed += Time.deltaTime * currentAcceleration;
                offset.y += currentSpeed * Time.deltaTime;
            }
        }
    }

    public ParticleSystem groundedFx;

    /// <summary>
    /// Slerp starts from the current scale each frame rather than from a fixed start, so the scale
    /// closes in faster than linearly, and once t reaches 1 it lands exactly on the target. FadeIn
    /// grows toward targetScale, then FadeOut returns to Vector3.one, then None ends the pulse.
    /// </summary>
    private void UpdateScale()
    {
        if (FadeState == ScaleFade.FadeIn)
        {
            fadeTimer += Time.deltaTime;

            float t = fadeTimer / scaleFadeDuration;
            transform.localScale = Vector3.Slerp(transform.localScale, targetScale, t);
            if (fadeTimer > scaleFadeDuration)
            {
                FadeState = ScaleFade.FadeOut;
            }
        }
        else if (FadeState == ScaleFade.FadeOut)
        {
            fadeTimer += Time.deltaTime;
            float t = fadeTimer / scaleFadeDuration;
            transform.localScale = Vector3.Slerp(transform.localScale, Vector3.one, t);
            if (fadeTimer > scaleFadeDuration)
            {
                FadeState = ScaleFade.None;
            }
        }
    }

    void OnTriggerEnter(Collider obj)
    {
        if (!Tag.CheckTag(obj, tags))
            return;

        if (bombFx)
        {
            ParticlePool.Instance.CreateFx(bombFx, transform.position, transform.rotation);
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Explosion);
        }

        // IDamageable is looked up on the attached rigidbody when there is one, so a hit on any
        // child collider reaches the body's component.
        IDamageable damagable = obj.attachedRigidbody ? obj.attachedRigidbody.GetComponent<IDamageable>() : obj.GetComponent<IDamageable>();
        if (damagable != null)
        {
            damagable.Damage(damage);
        }

        lifeTimer = lifeTime;
        this.owner.RecycleBullet(gameObject, bulletPrefab);

    }

    public Transform model;

    /// <summary>
    /// Vertical speed starts at 0 and forward speed at maxSpeed, which UpdateHeigthOffset later
    /// brings toward moveSpeed.
    /// </summary>
    private void EnableMove()
    {
        enableMove = true;
        currentSpeed = 0;
        currentAcceleration = acceleration;
        locomotion.Speed = maxSpeed;
        currentForwardSpeed = maxSpeed;
    }

    private IBulletContainer owner;
    private Vector3 offset;
    private GameObject bulletPrefab;


    public Vector3 rotateSpeed;

    private float currentAcceleration;
    private float currentSpeed;
    private float currentForwardSpeed;
    private float lifeTimer;
    public bool enableMove;

    void Update()
    {
        if (!enableMove)
            return;

        if (model)
        {
            model.transform.localRotation *= Quaternion.Euler(rotateSpeed * Time.deltaTime);
        }

        // On expiry the bullet stops, plays bombFx without the explosion sound used on a hit, and
        // goes back to its container; the return keeps the recycled object from being moved this
        // frame.
        lifeTimer -= Time.deltaTime;
        if (lifeTimer < 0)
        {
            locomotion.Speed = 0;
            if (bombFx)
            {
                ParticlePool.Instance.CreateFx(bombFx, transform.position, transform.rotation);
            }
            this.owner.RecycleBullet(gameObject, bulletPrefab);
            return;
        }

        UpdateHeigthOffset();
        UpdateTransform();
        UpdateScale();
    }

    /// <summary>
    /// 更新高度偏移
    /// </summary>
    private void UpdateHeigthOffset()
    {
        // Above maxHeight the vertical speed is zeroed so acceleration takes over. Below
        // minHeight, while falling or at rest, the bullet is launched at maxUpSpeed and a FadeIn
        // pulse and groundedFx start; the currentSpeed <= 0 check stops a second launch while it
        // is still rising through the low band.
        if (offset.y > maxHeight)
        {
            currentSpeed = 0;
        }
        else if (offset.y < minHeight && currentSpeed <= 0)
        {
            currentSpeed = maxUpSpeed;
            FadeState = ScaleFade.FadeIn;
            Gameplay.ParticleSystemPlayHelper.PlayFx(groundedFx, true);
        }

        // While FadeIn lasts, both height and lane movement stop, so the bullet holds still at the
        // bounce point during the scale-up.
        if (FadeState != ScaleFade.FadeIn)
        {
            currentSpeed += Time.deltaTime * currentAcceleration;
            offset.y += currentSpeed * Time.deltaTime;

            // Forward speed starts at maxSpeed and changes by forwardAcceleration per second while
            // above moveSpeed, then holds at moveSpeed. Example: maxSpeed 20, moveSpeed 10 and
            // forwardAcceleration -5 reach 10 after 2 seconds.
            if (currentForwardSpeed > moveSpeed)
            {
                currentForwardSpeed += Time.deltaTime * forwardAcceleration;
            }
            else
            {
                currentForwardSpeed = moveSpeed;
            }
            locomotion.Speed = currentForwardSpeed;
        }
        else
        {
            locomotion.Speed = 0;
        }
    }

    private void UpdateTransform()
    {
        var currentPosition = transform.position;
        // If the locomotion throws, movement is switched off and Update returns early from then
        // on; the position below is still written once from the last WorldPosition.
        try
        {
            locomotion.UpdateLocomotion();
        }
        catch (Exception)
        {
            enableMove = false;
        }

        var newPosition = locomotion.WorldPosition;
        // offset is added in world space, so the bounce is along world Y whatever the lane's
        // rotation.
        newPosition += offset;
        transform.position = newPosition;
        transform.localRotation = locomotion.LocalRotation;
    }

    public void Kill()
    {
        this.owner.RecycleBullet(gameObject, bulletPrefab);
    }

    public bool Damage(DamageArgs args)
    {
        Kill();
        return true;
    }

    public void Init(CurvySpline spline, Vector3 position, Quaternion rotation, IBulletContainer container, GameObject prefab)
    {
        lifeTimer = lifeTime;
        transform.position = position;
        locomotion.Init(spline, position);
        locomotion.ignoreDirection = true;
        locomotion.Speed = maxSpeed;
        currentForwardSpeed = maxSpeed;
        owner = container;
        bulletPrefab = prefab;
        EnableMove();
    }
}
