/*
 * Starts the camera FOV effect with the configured arguments when a collider carrying one of the
 * listed tags enters.
 */
using UnityEngine;
using Gravity;

public class CameraFovTrigger : MonoBehaviour
{
  public CameraFovEffect.FovEffectArgs fovArgs;
  [Tag]
  public string[] tagetTags;

  void OnTriggerEnter(Collider other)
  {
    if(!Tag.CheckTag(other, tagetTags))
    {
      return;
    }

    CameraEffectManager.GetInstance().StartEffect("FovEffect", fovArgs);
  }
}
