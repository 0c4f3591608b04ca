/*
 * Drives a bullet that follows a Curvy spline through a LaneLocomotion while sinking from
 * startHeight toward minHeight. InitSpline puts it on the spline point nearest a given position
 * and sets up the locomotion. Each Update advances a timer, derives the height from downCurve, and
 * moves the transform to the locomotion's world position raised by that height. The bullet spawns
 * its effect and destroys itself after lifeTime or when its AttackBox raises DamageEvent.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class BackAttackBullet : MonoBehaviour
{
    #region Public Variables
    
    public LaneLocomotion locomotion;
    public AttackBox attackBox;
    public float velocity;
    public float lifeTime;
    public float startHeight;
    public float minHeight;
    public float downDuration;
    public AnimationCurve downCurve;
    public GameObject fx;

    #endregion

    #region Private Variables

    float height;
    float timer;

    #endregion

    #region UnityCallback

    private void Start()
    {
        attackBox.DamageEvent += DamagedTarget;
    }

    void DamagedTarget(GameObject obj)
    {
        KillBullet();
    }

    void Update()
    {
        UpdateTimer();
        UpdateTransform();
    }

    #endregion

    #region PrivateMethod

    void UpdateTimer()
    {
        timer += Time.deltaTime;
        // With downDuration 2 and timer 1 this is 0.5; once timer passes downDuration it stays at
        // 1.
        var normalizedTime = Mathf.Clamp01(timer / downDuration);
        // A curve value of 1 gives startHeight and 0 gives minHeight; e.g. start 4, min 1 and a
        // value of 0.5 give a height of 2.5.
        height = downCurve.Evaluate(normalizedTime) * (startHeight - minHeight) + minHeight;

        if (timer > lifeTime)
        {
            KillBullet();
        }
    }

    void UpdateTransform()
    {
        var startPosition = transform.position;
        locomotion.UpdateLocomotion();
        var position = locomotion.WorldPosition;
        // The height is added only to the transform, so the locomotion's own position stays on the
        // spline.
        position.y += height;
        transform.position = position;

        transform.rotation = locomotion.LocalRotation;
    }

    void KillBullet()
    {
        if (fx)
        {
            ParticlePool.Instance.CreateFx(fx, transform.position, transform.rotation);
        }

        Destroy(gameObject);
    }

    public LaneLocomotion Locomotion => locomotion;

    #endregion

    #region PublicMethod

    public void InitSpline(CurvySpline spline, Vector3 position)
    {
        // The nearest-point query works in spline-local space, so the position is converted into
        // it and the result back to world space.
        var inputRelatedPosition = spline.transform.InverseTransformPoint(position);
        var t = spline.GetNearestPointTF(inputRelatedPosition);
        var splinePosition = spline.Interpolate(t);
        var worldPosition = spline.transform.TransformPoint(splinePosition);
        // This matches the first frame's height only when downCurve evaluates to 1 at time zero.
        worldPosition.y += startHeight;
        transform.position = worldPosition;

        locomotion.Speed = velocity;
        locomotion.Init(spline, position);
        locomotion.ignoreDirection = true;
    }

    #endregion
}
