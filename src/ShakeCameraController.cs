/*
 * Shakes the camera pivot by adding a fresh random offset to its starting local x and y every
 * frame while keeping z. The starting local position is restored when the effect object is
 * disabled.
 */
using System;
using UnityEngine;

public class ShakeCameraController : BaseCameraEffect {

    public bool needAttenuation;
    public float factor;

    private Transform cameraTransform;
    private Vector2 shakeOffset;
    private Vector3 originalPosition;

    protected override void EffectOnEnable()
    {
        this.cameraTransform = cameraPivot.transform;
        this.originalPosition = this.cameraTransform.localPosition;
    }


    protected override void EffectOnDisable()
    {
        this.cameraTransform.localPosition = this.originalPosition;
    }

    protected override void EffectOnLateUpdate()
    {
        float f = this.factor;
        // With needAttenuation the amplitude falls linearly from factor to 0 as timer approaches
        // duration.
        if (this.needAttenuation)
            f = Mathf.Lerp(this.factor,0 , timer / duration);
        timer += Time.unscaledDeltaTime;
        shakeOffset = UnityEngine.Random.insideUnitSphere * f;
        this.cameraTransform.localPosition = new Vector3(this.originalPosition.x + this.shakeOffset.x,this.originalPosition.y + this.shakeOffset.y,this.originalPosition.z);
    }
}
