/*
 * Turns this object every frame to face the CameraEffectManager main camera, and skips frames when
 * there is no camera.
 */
using UnityEngine;

public class CharacterHintBillboard : MonoBehaviour
{
	void Update ()
    {
        var instance = CameraEffectManager.GetInstance();
        if (instance == null || instance.mainCamera == null)
            return;

        transform.LookAt(instance.mainCamera.transform);
    }
}
