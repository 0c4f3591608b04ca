/*
 * Rocks an object about its local z axis in swings of frequency seconds, whose amplitude fades to
 * zero over duration. The public StartShake moves the pivot to a ground point, keeps the model in
 * place, sets the amplitude from the ground distance and starts both timers. Update then drives
 * the swings until the duration timer ends and resets the rotation, or StopShake halts it where it
 * is.
 */
using UnityEngine;

public class SpearShake : MonoBehaviour
{
    public Transform model;

    /// <summary>
    /// 晃动的幅度
    /// </summary>
    public float shakeFactor;
    /// <summary>
    /// 振幅持续时间
    /// </summary>
    public float duration;
    /// <summary>
    /// 每次晃动持续的时间
    /// </summary>
    public float frequency;

    public Vector2 distanceRange;

    private Timer timer;
    private Timer frequencyTimer;
    private bool startShake;

    private int shakeCount;

    float currentFactor;
    float startFactor;

    Quaternion startRotation;
    Quaternion targetRotation;


    private void Awake()
    {
        // The timers take duration and frequency in Awake, so later edits to those fields do not
        // change them.
        timer = new Timer(duration);
        frequencyTimer = new Timer(frequency);
    }

    void Update()
    {
        if (!startShake)
            return;

        frequencyTimer.Update();
        timer.Update();

        // Each swing lerps from +currentFactor to -currentFactor degrees about local z over one
        // frequency period.
        transform.localRotation = Quaternion.Lerp(startRotation, targetRotation, frequencyTimer.NormalizedTime);

        // The amplitude decays from the distance-based start factor to 0 over duration.
        currentFactor = Mathf.Lerp(startFactor, 0, timer.NormalizedTime);

        if (frequencyTimer.IsEnd)
        {
            frequencyTimer.Reset();

            // Each new swing uses the decayed amplitude and again runs from + to -.
            targetRotation = Quaternion.Euler(0, 0, -currentFactor);
            startRotation = Quaternion.Euler(0, 0, currentFactor);
        }
        if (timer.IsEnd)
        {
            startShake = false;
            transform.localRotation = Quaternion.identity;
        }
    }

    private void StartShake()
    {
        startShake = true;

        shakeCount = 0;

        timer.Reset();
        frequencyTimer.Reset();
        currentFactor = startFactor;

        targetRotation = Quaternion.Euler(0, 0, -currentFactor);
        startRotation = Quaternion.Euler(0, 0, currentFactor);
    }

    public void StartShake(Vector3 position, float groundDistance)
    {
        // Amplitude is the ground distance remapped from distanceRange onto shakeFactor down to 0,
        // so a distance at distanceRange.x gives the full shakeFactor and one at distanceRange.y
        // gives none.
        startFactor = Utils.MathUtility.Remap(groundDistance, distanceRange.x, distanceRange.y, shakeFactor, 0);

        // The pivot moves to the hit point while the model keeps its world position, so the spear
        // rocks about the ground contact without jumping.
        Vector3 pos = model.position;
        transform.position = position;
        model.transform.position = pos;
        StartShake();
    }

    public void StopShake()
    {
        startShake = false;
    }



}
