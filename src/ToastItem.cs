/*
 * One pooled toast that fades and rises over fadeDuration, then returns itself to its
 * ToastController.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(RectTransform))]
public class ToastItem : MonoBehaviour
{

    public CanvasGroup canvasGroup;
    public RectTransform rectTransformItem;
    public Text textContent;
    public float fadeDuration = 1f;
    [Header("Alpha")]
    public AnimationCurve alpha;

    [Header("Y axis")]
    public AnimationCurve yCurve;
    public float yMax;

    private ToastController owner;

    private Timer timer;

    // Use this for initialization
    void Start()
    {
        timer = new Timer(fadeDuration, false);
    }

    /// <summary>
    /// Each activation starts again from transparent at the origin, so a reused item replays its
    /// whole animation.
    /// </summary>
    void OnEnable()
    {
        canvasGroup.alpha = 0;
        if (timer.Duration > 0)
        {
            timer.Reset();
        }
        rectTransformItem.anchoredPosition3D = Vector3.zero;
    }

    void LateUpdate()
    {
        if (timer.IsEnd)
        {
            owner.ReleaseToastItem(this);
            return;
        }
        timer.Update();
        // Both curves are sampled at the timer's normalized time. The y position is the curve
        // value times yMax; for example, 0.5 with yMax 80 gives 40.
        canvasGroup.alpha = alpha.Evaluate(timer.NormalizedTime);
        rectTransformItem.anchoredPosition = new Vector2(0, yCurve.Evaluate(timer.NormalizedTime) * yMax);
    }

    public void SetUp(ToastController owner)
    {
        this.owner = owner;
    }
}
