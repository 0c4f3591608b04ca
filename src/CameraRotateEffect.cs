/*
 * Blends the camera pivot's local position and rotation from the pose captured at start toward
 * targetPosition and targetRotation over duration. It can keep the target x on the player's x
 * within plus or minus horizontalOffset. When the effect object is disabled, it can ask
 * CameraEffectManager to blend the pivot back.
 */
using UnityEngine;
using System;
public class CameraRotateEffect : BaseCameraEffect
{

    [Serializable]
    public class RotateCameraArgs : CameraEffectManager.CameraEffectArgs
    {
        

        public bool disableHorizontalAlign;

        public Vector3 targetPosition;
        public Vector3 targetRotation;
        public float horizontalOffset;
        public float duration;
        public bool enableAutoResume;
    }

	public Vector3 targetPosition;
	public Vector3 targetRotation;
	public float horizontalOffset;

	private Quaternion rotation;
	private Transform target;
	private Vector3 originalPosition;
	private Quaternion originalQuaternion;
	private bool disableHorizontalAlign;
	private bool enableAutoResume;
	

	protected override void EffectOnEnable()
	{
		target = cameraPivot.transform;
		originalPosition = target.localPosition;
		originalQuaternion = target.localRotation;
		// Computed here from targetRotation, so arguments must be applied before the effect
		// begins, as CameraEffectManager.StartEffect does.
		rotation = Quaternion.Euler(targetRotation);
	}

	protected override void EffectOnLateUpdate()
	{
		if (!disableHorizontalAlign)
		{
			// Overwrites the targetPosition field each frame. With horizontalOffset 2, a player at
			// x 3.5 gives 2 and one at -5 gives -2.
			this.targetPosition.x = PlayerController.Instance.transform.position.x;

			if (this.targetPosition.x > horizontalOffset)
				this.targetPosition.x = horizontalOffset;
			else if (this.targetPosition.x < -horizontalOffset)
				this.targetPosition.x = -horizontalOffset;
		}
		target.localPosition = Vector3.Slerp(originalPosition,targetPosition,timer/duration);
		target.localRotation = Quaternion.Slerp(originalQuaternion,rotation,timer/duration);
	}

    public override void ApplyCameraEffectArgs(CameraEffectManager.CameraEffectArgs args)
    {
        if (args is CameraRotateEffect.RotateCameraArgs)
        {
            var rotateCameraArgs = args as CameraRotateEffect.RotateCameraArgs;
            this.disableHorizontalAlign = rotateCameraArgs.disableHorizontalAlign;
            this.targetPosition = rotateCameraArgs.targetPosition;
            this.targetRotation = rotateCameraArgs.targetRotation;
            this.horizontalOffset = rotateCameraArgs.horizontalOffset;
            this.duration = rotateCameraArgs.duration;
            this.enableAutoResume = rotateCameraArgs.enableAutoResume;
        }
    }

	protected override void EffectOnDisable()
	{
		// StartResumeCamera blends from wherever the pivot is now back to the manager's recorded
		// pose over its resumeTime.
		if(enableAutoResume)
        	CameraEffectManager.GetInstance().StartResumeCamera();
	}

    public override void ResetCamera()
    {
        // target and the saved pose exist only after EffectOnEnable has run at least once.
        this.target.localPosition = this.originalPosition;
        this.target.localRotation = this.originalQuaternion;
    }
}
