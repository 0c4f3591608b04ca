/*
 * A pooled three-pane breakable window. Start subscribes one handler per pane sensor. When a
 * sensor fires, that pane is hidden, the single shared break effect is moved to the matching
 * anchor and replayed, and the time-scale controller is switched on. ActiveInstance restores all
 * three panes and hides the effect so a recycled window starts intact. Kill hands the object back
 * to the shared pool, or only deactivates it when no GameElementController exists.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class GlassWindow : MonoBehaviour, IRecyclableInstance,IDynamicGroupElement
{
    public SensorController leftWindow;
    public SensorController rightWindow;
    public SensorController centerWindow;
    /// <summary>
    /// Anchor points where brokenFx is placed when the left, center or right pane breaks.
    /// </summary>
    public Transform left;
    public Transform center;
    public Transform right;
    public TimeScaleController timeScale;
    public ParticleSystem brokenFx;

    private void Start()
    {
        // Subscribed once in Start; recycling through ActiveInstance does not resubscribe, so the
        // handlers stay attached across pool reuse.
        leftWindow.TriggerEnter += LeftWindowTriggerEnter;
        rightWindow.TriggerEnter += RightWindowTriggerEnter;
        centerWindow.TriggerEnter += CenterWindowTriggerEnter;
    }

    public void Kill()
    {
        if( GameElementController.Instance )
        {
            GameElementController.Instance.pool.SetFreeObject(gameObject);
        }
        else
        {
            DeActiveInstance();
        }
    }

    /// <summary>
    /// The three pane handlers differ only in which pane they hide and which anchor positions the
    /// effect; brokenFx is shared, so a second break moves it and restarts it.
    /// </summary>
    private void CenterWindowTriggerEnter(Collider obj)
    {
        var audioMgr = GameAudioManager.GetInstance();
        if (audioMgr)
        {
        }
        centerWindow.gameObject.SetActive(false);
        if( brokenFx )
        {
            brokenFx.transform.position = center.transform.position;
            brokenFx.gameObject.SetActive(true);
            brokenFx.Play();
        }

        if (timeScale)
        {
            timeScale.EnableTimeScale(true);
        }
    }

    private void RightWindowTriggerEnter(Collider obj)
    {
        var audioMgr = GameAudioManager.GetInstance();
        if (audioMgr)
        {
        }
        rightWindow.gameObject.SetActive(false);
        if (brokenFx)
        {
            brokenFx.transform.position = right.transform.position;
            brokenFx.gameObject.SetActive(true);
            brokenFx.Play();
        }
        if (timeScale)
        {
            timeScale.EnableTimeScale(true);
        }
    }

    private void LeftWindowTriggerEnter(Collider obj)
    {
        var audioMgr = GameAudioManager.GetInstance();
        if (audioMgr)
        {
        }
        leftWindow.gameObject.SetActive(false);
        if (brokenFx)
        {
            brokenFx.transform.position = left.transform.position;
            brokenFx.gameObject.SetActive(true);
            brokenFx.Play();
        }
        if (timeScale)
        {
            timeScale.EnableTimeScale(true);
        }
    }

    /// <summary>
    /// Re-shows every pane hidden by earlier breaks and hides the effect before the window is
    /// reused.
    /// </summary>
    public void ActiveInstance()
    {
        gameObject.SetActive(true);
        leftWindow.gameObject.SetActive(true);
        rightWindow.gameObject.SetActive(true);
        centerWindow.gameObject.SetActive(true);
        if( brokenFx )
        {
            brokenFx.gameObject.SetActive(false);
        }
    }

    public void DeActiveInstance()
    {
        gameObject.SetActive(false);
    }

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }
}
