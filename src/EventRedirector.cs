/*
 * Re-sends animation events raised on the animator's object, under the same method name, to
 * another object, so their handlers can live elsewhere in the hierarchy.
 */
using UnityEngine;

// This script is designed to be attchted on child object with animator.
// And it will redirect animation event to client's target obejct.
public class EventRedirector : MonoBehaviour {
    /// <summary>
    /// Receiver of forwarded events. When it is left unassigned, events go to the parent transform
    /// instead, so the object then needs a parent.
    /// </summary>
    public Transform target;
    void SendEvent(string eventName) {
        if (target != null) {
            // DontRequireReceiver turns an event that has no handler on the receiver into a silent
            // no-op rather than an error.
            target.SendMessage(eventName, SendMessageOptions.DontRequireReceiver);
        }
        else {
            transform.parent.SendMessage(eventName, SendMessageOptions.DontRequireReceiver);
        }
    }
    void EnableAttackBox() {
        SendEvent("EnableAttackBox");
    }

    void DisableAttackBox() {
        SendEvent("DisableAttackBox");
    }

    void FootTrample() {
        SendEvent("FootTrample");
    }

    /// <summary>
    /// The string-argument forwarders below make the same target-or-parent choice and pass the
    /// message string along unchanged.
    /// </summary>
    void PlayFx(string message) {
        if (target != null) {
            target.SendMessage("PlayFx", message, SendMessageOptions.DontRequireReceiver);
        }
        else {
            transform.parent.SendMessage("PlayFx", message, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnCharacterAnimationEvent(string message) {
        if (target != null) {
            target.SendMessage("OnCharacterAnimationEvent", message, SendMessageOptions.DontRequireReceiver);
        }
        else {
            transform.parent.SendMessage("OnCharacterAnimationEvent", message, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnPlayFxEvent(string message) {
        if (target != null) {
            target.SendMessage("OnPlayFxEvent", message, SendMessageOptions.DontRequireReceiver);
        }
        else {
            transform.parent.SendMessage("OnPlayFxEvent", message, SendMessageOptions.DontRequireReceiver);
        }
    }

    void NotifyAnimationEvent(string message) {
        if (target != null) {
            target.SendMessage("NotifyAnimationEvent", message, SendMessageOptions.DontRequireReceiver);
        }
        else {
            transform.parent.SendMessage("NotifyAnimationEvent", message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
