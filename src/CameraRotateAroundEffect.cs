/*
 * Yaws the camera pivot's parent by totalAngle over duration, relative to the parent's local
 * rotation captured when the effect begins. Nothing here restores that rotation;
 * CameraEffectManager.ResumeCameraImmediately resets it to identity.
 */
using System;
using UnityEngine;

public class CameraRotateAroundEffect : BaseCameraEffect
{
    [Serializable]
    public class RotateAroundArgs : CameraEffectManager.CameraEffectArgs
    {
        public float duration;
        public float totalAngle;
        public bool revert;
    }

    private float totalAngle;
    private bool revert;

    private Quaternion originalRotation;

    protected override void EffectOnEnable()
    {
        originalRotation = this.cameraPivot.transform.parent.localRotation;
    }

    protected override void EffectOnDisable()
    {

    }

    protected override void EffectOnLateUpdate()
    {
        var t = this.timer / this.duration;

        // The yaw grows from 0 toward totalAngle as t goes from 0 to 1, and Slerp clamps t at 1
        // once timer reaches duration.
        var target = Vector3.Slerp(Vector3.zero, Vector3.up * totalAngle, t);
        var quaternion = Quaternion.Euler(target);
        this.cameraPivot.transform.parent.localRotation = originalRotation * quaternion; 
    }

    public override void ApplyCameraEffectArgs(CameraEffectManager.CameraEffectArgs args)
    {
        var rotateAroundArgs = args as CameraRotateAroundEffect.RotateAroundArgs;
        if (rotateAroundArgs == null)
            return;
        duration = rotateAroundArgs.duration;
        // revert false negates the configured angle: a totalAngle of 90 turns by -90 degrees,
        // while revert true turns by +90.
        totalAngle = rotateAroundArgs.revert ? rotateAroundArgs.totalAngle : -rotateAroundArgs.totalAngle;
        revert = rotateAroundArgs.revert;
    }
}
