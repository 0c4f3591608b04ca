// UIScrollRect: a scroll view that also tells when it is shown, so the level map can scroll to the player's
// level once its chapter's view is enabled.
using UnityEngine;
using UnityEngine.UI;

public class UIScrollRect : ScrollRect
{
    // Which of the chapter map's views this is, set in the inspector.
    [SerializeField] private int scrollIndex;

    private IntUnityEvent onEnableEvent = new IntUnityEvent();

    /// <summary>
    /// Raised with the view's index each time the view is enabled.
    /// </summary>
    public IntUnityEvent OnEnableEvent
    {
        get { return onEnableEvent; }
    }

    void OnEnable()
    {
        onEnableEvent.Invoke(scrollIndex);
    }
}
