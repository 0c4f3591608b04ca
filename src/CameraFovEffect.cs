/*
 * Zooms the camera's field of view in three phases. It fades from the current value to targetFov,
 * holds, then fades back to CameraEffectManager's originalFov, which is also set when the effect
 * object is disabled.
 */
using System;
using UnityEngine;

public class CameraFovEffect : BaseCameraEffect
{
    [Serializable]
    public class FovEffectArgs : CameraEffectManager.CameraEffectArgs
    {
        public float targetFov;
        public float fadeInDuration;
        public float fadeOutDuration;
        public float duration;
    }

    public float targetFov;
    public float fadeInDuration;
    public float fadeOutDuration;

    private float originalFov;
    private Camera mainCamera;

    private float holdDuration;

    protected override void EffectOnEnable()
    {
        // Logs when the two fades alone exceed the total duration, since the object is deactivated
        // at duration whether or not the fade-out has finished.
        if (this.fadeInDuration + this.fadeOutDuration > this.duration)
        {
            Debug.LogError("fade 异常 duration:" + duration + "fadein:" + this.fadeInDuration + "fadeout:" + this.fadeOutDuration);
        }
        // Uses the first Camera found under cameraPivot, inactive ones included; with none, the
        // index throws.
        this.mainCamera = cameraPivot.GetComponentsInChildren<Camera>(true)[0];
        this.originalFov = this.mainCamera.fieldOfView;
    }

    protected override void EffectOnLateUpdate()
    {
        // With fadeIn 0.2, hold 1 and fadeOut 0.3: below 0.2 the view zooms in and from 0.2 to 1.2
        // the value is left untouched. Above 1.2 the factor is (timer - 1.2) / 0.3, reaching the
        // original value at 1.5.
        if (this.timer < this.fadeInDuration)
        {
            float factor = Mathf.Clamp01(this.timer / this.fadeInDuration);
            this.mainCamera.fieldOfView = Mathf.Lerp(this.originalFov, this.targetFov, factor);
        }
        else if (this.timer > this.holdDuration + this.fadeInDuration)
        {
            float factor = Mathf.Clamp01((this.timer - (this.holdDuration + this.fadeInDuration)) / this.fadeOutDuration);
            this.mainCamera.fieldOfView = Mathf.Lerp(this.targetFov, CameraEffectManager.GetInstance().originalFov, factor);
        }
    }

    protected override void EffectOnDisable()
    {
        this.mainCamera.fieldOfView = CameraEffectManager.GetInstance().originalFov;
    }

    public override void ApplyCameraEffectArgs(CameraEffectManager.CameraEffectArgs args)
    {
        if (args is FovEffectArgs)
        {
            FovEffectArgs fovEffectArgs = args as FovEffectArgs;
            this.targetFov = fovEffectArgs.targetFov;
            // The args duration is the hold time; the effect's total duration adds both fades to
            // it.
            this.duration = fovEffectArgs.duration + fovEffectArgs.fadeInDuration + fovEffectArgs.fadeOutDuration;
            this.fadeInDuration = fovEffectArgs.fadeInDuration;
            this.fadeOutDuration = fovEffectArgs.fadeOutDuration;
            this.holdDuration = fovEffectArgs.duration;
        }
    }
}
