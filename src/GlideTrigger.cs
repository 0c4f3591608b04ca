/*
 * Starts or ends gliding for the player when a Player-tagged collider enters, depending on
 * triggerType. None does nothing.
 */
using UnityEngine;

public class GlideTrigger : MonoBehaviour
{
    public enum TriggerType
    {
        None,
        EnterGlide,
        ExitGlide,
    }

    public TriggerType triggerType = TriggerType.None;
    public float moveSpeed;
    public CameraRotateEffect.RotateCameraArgs args;

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        switch (triggerType)
        {
            case TriggerType.None:
                break;

            case TriggerType.EnterGlide:
                PlayerController.Instance.OnEnterGlide(true, moveSpeed, args);
                break;

            case TriggerType.ExitGlide:
                // Exiting passes null camera arguments, but moveSpeed is still passed on.
                PlayerController.Instance.OnEnterGlide(false, moveSpeed, null);
                break;
            default:
                break;
        }
    }
}
