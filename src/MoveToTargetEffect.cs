/*
 * Moves the camera pivot in world space from its start position to a fixed targetPosition while
 * turning its local rotation toward targetRotation. Both use the same clamped fraction of
 * duration, and the pivot snaps to that final pose when the effect object is disabled.
 */
using UnityEngine;
using System;
public class MoveToTargetEffect : BaseCameraEffect
{
    [Serializable]
    public class MoveToTargetTargetArgs : CameraEffectManager.CameraEffectArgs
    {
        public Vector3 targetRotation;
        public Vector3 targetPosition;
        public float duration;
    }

    public Vector3 targetRotation;
    public Vector3 targetPosition;
    private Transform cameraTransform;
    private Quaternion rotation;
    private Vector3 startPosition;
    private Quaternion startRotation;

    protected override void EffectOnEnable()
    {
        base.EffectOnEnable();
        this.cameraTransform = cameraPivot.transform;
        rotation = Quaternion.Euler(targetRotation);
        startPosition = this.cameraTransform.position;
        startRotation = this.cameraTransform.localRotation;
    }


    public override void ApplyCameraEffectArgs(CameraEffectManager.CameraEffectArgs args)
    {
        if (!(args is MoveToTargetTargetArgs))
            return;
        var focusArgs = args as MoveToTargetTargetArgs;
        this.targetRotation = focusArgs.targetRotation;
        this.targetPosition = focusArgs.targetPosition;
        this.duration = focusArgs.duration;
    }

    protected override void EffectOnLateUpdate()
    {
        base.EffectOnLateUpdate();
        // On frames after duration only this rotation is written, and the position stays where the
        // last blend put it; EffectOnDisable then snaps it to targetPosition.
        this.cameraTransform.localRotation = this.rotation;
        float t = Mathf.Clamp01(this.timer / this.duration);
        if (this.timer < this.duration)
        {
            Quaternion newRotation = this.rotation;
            newRotation = Quaternion.Lerp(this.startRotation,this.rotation,t);
            this.cameraTransform.localRotation = newRotation;
            this.cameraTransform.position = Vector3.Lerp(this.startPosition, this.targetPosition, t);
        }
    }

    protected override void EffectOnDisable()
    {
        // cameraTransform is null if the object is disabled before the effect ever began. Stopping
        // early through StopEffect still jumps to the final pose.
        if (cameraTransform != null)
        {
            this.cameraTransform.localRotation = this.rotation;
            this.cameraTransform.position = this.targetPosition;
        }
    }
}
