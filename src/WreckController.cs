// WreckController: the burst of a coin explosion. Init plays it for duration (in real time with
// ignoreTimeScale), keeping it at offsetToTarget from targetTrack when moveToTrackTarget is set; then
// WreckOver runs (the coins fly off) and the burst goes back to GameElementController's pool.
using System;
using UnityEngine;

public class WreckController : MonoBehaviour
{
    [SerializeField]
    private float duration = 0.5f;

    internal Action WreckOver;
    internal bool ignoreTimeScale;
    internal bool moveToTrackTarget;
    internal Vector3 offsetToTarget;
    internal Transform targetTrack;

    private float timer;
    private bool playing;

    public void Init()
    {
        timer = 0;
        playing = true;
        ParticleSystemPlayHelper.PlayFx(gameObject);
    }

    void Update()
    {
        if (!playing)
            return;
        if (moveToTrackTarget && targetTrack)
            transform.position = targetTrack.position + offsetToTarget;
        timer += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (timer < duration)
            return;
        playing = false;
        if (WreckOver != null)
            WreckOver();
        GameElementController.Instance.pool.SetFreeObject(gameObject);
    }
}
