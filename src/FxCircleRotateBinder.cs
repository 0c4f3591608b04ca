/*
 * Binds a value from the nearest data context to FillAmount and turns the pivot around Z to match.
 * It also clears and replays an optional particle effect each time the object is enabled.
 */
using Gravity.DataBinding;
using UnityEngine;

public class FxCircleRotateBinder : MonoBehaviour
{
    public string sourcePath;
    public RectTransform pivot;
    public Vector2 angleRange;
    public ParticleSystem fx;

    IBinding binding;
    IDataContext dataContext;
    float fillAmount;

    public float FillAmount
    {
        get { return fillAmount; }
        set
        {
            if (fillAmount == value)
                return;

            fillAmount = value;
            // With angleRange (0, -180) and a fill of 0.25, the angle is -45. Mathf.Lerp clamps
            // its t, so fills outside 0..1 stop at the ends of the range.
            float angle = Mathf.Lerp(angleRange.x, angleRange.y, fillAmount);
            pivot.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }

    // Use this for initialization
    void Start()
    {
        binding = new Gravity.DataBinding.Binding(sourcePath, this, "FillAmount");
        // The binding is made only in Start. If no data context is found, the error is logged and
        // FillAmount never changes.
        dataContext = BindingUtility.FindDataContext(transform);
        if (dataContext == null)
            Debug.LogError("Failed to find data context");
        else
            dataContext.AddBinding(binding);
    }

    void OnEnable()
    {
        if (fx)
        {
            fx.Clear();
            fx.Play();
        }
    }

    void OnDestroy()
    {
        if (dataContext != null)
            dataContext.RemoveBinding(binding);
    }
}
