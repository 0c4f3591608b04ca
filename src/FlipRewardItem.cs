/*
 * Each time the object is enabled, hides content and rotates target about the up axis by the curve
 * value at the timer's normalized time; when the timer ends, it shows content and deactivates
 * itself.
 */
using UnityEngine;

public class FlipRewardItem : MonoBehaviour
{
    public float duration;
    public AnimationCurve animationCurve;
    public Transform target;

    public CanvasGroup content;

    private Timer timer;

    private void Awake()
    {
        timer = new Timer(duration, true);
    }

    void OnEnable()
    {
        timer.Reset();
        content.alpha = 0;
    }

    private void Update()
    {
        timer.Update();

        if(timer.IsEnd)
        {
            content.alpha = 1;
            gameObject.SetActive(false);
        }

        target.localRotation = Quaternion.AngleAxis(animationCurve.Evaluate(timer.NormalizedTime), Vector3.up);
    }
}
