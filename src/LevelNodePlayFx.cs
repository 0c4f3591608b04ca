/*
 * Shows a named EffectManager effect at this transform while the object is enabled and hides it
 * when disabled. OnEnable positions and activates the effect and reapplies the screen manager's
 * sorting order. OnDisable deactivates the effect and drops the manager reference, so the next
 * enable fetches it again. Start hooks the nearest ScrollRect's value changes to UpdatePosition.
 */
using Gravity;
using UnityEngine;
using UnityEngine.UI;

public class LevelNodePlayFx : MonoBehaviour
{
    [SerializeField]
    private string effectItemName;
    public string EffectItemName
    {
        get
        {
            return effectItemName;
        }
        set
        {
            effectItemName = value;
        }
    }

    private EffectManager effectManager;
    private ScrollRect scrollRect;

    private void OnEnable()
    {
        if (effectManager == null)
        {
            effectManager = EffectManager.Instance;
        }

        if (effectManager != null)
        {
            effectManager.SetEffectPosition(effectItemName, transform);
            effectManager.SetEffectActive(effectItemName, true, transform);
        }

        ScreenManagerEx.Instance.ApplySortingOrder();
    }

    private void Start()
    {
        scrollRect = FindScrollRect(transform);
        scrollRect.onValueChanged.AddListener(UpdatePosition);
        
        UpdatePosition(Vector2.zero);
    }

    private void OnDisable()
    {
        if (effectManager != null)
        {
            effectManager.SetEffectActive(effectItemName, false);
        }

        effectManager = null;
    }

    /// <summary>
    /// Removes the scroll listener so a ScrollRect that outlives this node no longer calls into it.
    /// </summary>
    private void OnDestroy()
    {
        if (scrollRect != null)
        {
            scrollRect.onValueChanged.RemoveListener(UpdatePosition);
        }

        scrollRect = null;
        effectManager = null;
    }

    private void UpdatePosition(Vector2 delta)
    {
    }

    /// <summary>
    /// Checks current first, then each parent in turn, and returns the first ScrollRect found; it
    /// returns null when none exists up to the root.
    /// </summary>
    public ScrollRect FindScrollRect(Transform current)
    {
        ScrollRect scrollRect = null;
        while (current != null)
        {
            scrollRect = current.GetComponent<ScrollRect>();
            if (scrollRect != null)
            {
                break;
            }
            current = current.parent;
        }
        return scrollRect;
    }
}
