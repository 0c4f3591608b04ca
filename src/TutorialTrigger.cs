/*
 * The first time a Player-tagged collider enters, passes triggerType to TutorialManager as the
 * pending trigger. Nothing happens while the manager is absent.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public TutorialManager.TutorialTrigger triggerType;
    private bool triggered;
    void OnTriggerEnter(Collider other)
    {
        if (triggered || TutorialManager.Instance == null)
        {
            return;
        }
        if (!other.CompareTag("Player"))
        {
            return;
        }
        // Set only after both checks pass, so an entry with no manager, or one by a non-player
        // collider, does not use up the trigger.
        triggered = true;
        TutorialManager.Instance.SetCurrentPendingTrigger(triggerType);
    }
}
