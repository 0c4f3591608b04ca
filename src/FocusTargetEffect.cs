/*
 * Turns the camera pivot toward a fixed local rotation and moves it in world space from its start
 * position toward a target transform plus offset over duration. The target position is read every
 * frame, so a moving target is followed until duration ends.
 */
using UnityEngine;
public class FocusTargetEffect : BaseCameraEffect
{
	public class FocusTargetArgs : CameraEffectManager.CameraEffectArgs
	{
		public Vector3 targetRotation;
		public Vector3 offset;
		public Transform target;
		public float duration;
	}


	public Vector3 targetRotation;
	public Vector3 offset;
    public Transform target;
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
		if(!(args is FocusTargetArgs))
			return;
		var focusArgs = args as FocusTargetArgs;
	    this.targetRotation = focusArgs.targetRotation;
		this.offset = focusArgs.offset;
		this.target = focusArgs.target;
		this.duration = focusArgs.duration;
	}

	protected override void EffectOnLateUpdate()
	{
		base.EffectOnLateUpdate();
        // The final rotation is written first so it holds once timer reaches duration. Before
        // that, only the quaternion's x component is interpolated from the start rotation; the
        // others come from the final rotation.
        this.cameraTransform.localRotation = this.rotation;
	    float t = Mathf.Clamp01(this.timer / this.duration);
        if (this.timer < this.duration)
	    {
            Quaternion newRotation = this.rotation;
            newRotation.x = Mathf.Lerp(this.startRotation.x, this.rotation.x, t);
            this.cameraTransform.localRotation = newRotation;
            this.cameraTransform.position  = Vector3.Lerp(this.startPosition,this.target.transform.position + this.offset,t);
	    }
    }
}
