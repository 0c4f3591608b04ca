/*
 * Base for timed camera effects run by CameraEffectManager, which sets owner and cameraPivot,
 * applies arguments, calls OnBeginEffect and then activates the object. While started, LateUpdate
 * advances timer by scaled or unscaled time as owner.useScaledTime says, freezing it while
 * owner.checkPause is set and the level is paused. Once timer reaches duration the object
 * deactivates itself, and OnDisable then runs the subclass cleanup in EffectOnDisable.
 */
using UnityEngine;

public class BaseCameraEffect : MonoBehaviour
{
    public float duration;
    public Transform cameraPivot;

    internal CameraEffectManager owner;
    private bool isStartEffect;
    protected float timer;

    void OnDisable()
    {
        EffectOnDisable();
    }

    void LateUpdate()
    {
        if (!isStartEffect)
            return;

        // 检测暂停状态
        var isPause = false;
        if (owner.checkPause)
        {
            isPause = LevelStateMachine.GetInstance() ? LevelStateMachine.GetInstance().IsPaused : false;
        }
        if (owner.useScaledTime)
            timer += isPause ? 0 : Time.deltaTime;
        else
            timer += isPause ? 0 : Time.unscaledDeltaTime;

        // The per-frame hook also runs on the frame the timer passes duration, so subclasses see
        // timer >= duration once before deactivation.
        if(!isPause)
            EffectOnLateUpdate();
        if (timer < duration)
        {
            return;
        }
        isStartEffect = false;
        gameObject.SetActive(false);
    }

    public void OnBeginEffect()
    {
        timer = 0f;
        isStartEffect = true;
        EffectOnEnable();
    }

    public virtual void ResetCamera()
    {

    }

    public virtual void ApplyCameraEffectArgs(CameraEffectManager.CameraEffectArgs args)
    {

    }

    protected virtual void EffectOnEnable()
    {

    }

    protected virtual void EffectOnLateUpdate() { }

    protected virtual void EffectOnDisable()
    {

    }
}
