/*
 * Starts the camera rotate effect with the configured arguments when a collider carrying any of
 * the listed tags enters this trigger.
 */
using UnityEngine;
using Gravity;

public class CameraRotateTrigger : MonoBehaviour
{
  public CameraRotateEffect.RotateCameraArgs rotateArgs;
  [Tag]
  public string[] tagetTags;

  void OnTriggerEnter(Collider other)
  {
    if(!Tag.CheckTag(other, tagetTags))
    {
      return;
    }

    CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", rotateArgs);
  }
}
