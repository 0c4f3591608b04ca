/*
 * Deactivates the object duration seconds after StartRelease is called. The call is ignored while
 * the object is inactive, and calling it again restarts the countdown.
 */
using UnityEngine;

public class AutoReleaseGameObject : MonoBehaviour
{
    public float duration;
    private float timer;
    private bool enableAutoRelease;

    /// <summary>
    /// 延迟释放
    /// </summary>
    public void StartRelease()
    {
        if (gameObject.activeInHierarchy == false) return;

        enableAutoRelease = true;
        timer = 0;
    }

    void Update()
    {
        if (enableAutoRelease == false) return;

        timer += Time.deltaTime;
        if (timer > duration)
        {
            gameObject.SetActive(false);
            timer = 0;
            enableAutoRelease = false;
        }
    }
}
