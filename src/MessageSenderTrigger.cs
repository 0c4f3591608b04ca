/*
 * When a collider with a matching tag enters, delivers message to its ICollideMessageReceiver with
 * owner as the sender. If owner also has a receiver, the same message goes back to it naming the
 * other object.
 */
using UnityEngine;

public class MessageSenderTrigger : MonoBehaviour
{
    [Tag]
    public string[] targetTag;
    public Message message;

    public GameObject owner;

    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, targetTag))
        {
            return;
        }
        var otherMessageReceiver = other.GetComponent<ICollideMessageReceiver>();
        // The owner is told only when the other object had a receiver.
        if (otherMessageReceiver == null)return;
        otherMessageReceiver.HandleMessage(message, owner);
        if(owner == null)return;
        var receiver = owner.GetComponent<ICollideMessageReceiver>();
        if (receiver == null)return;
        receiver.HandleMessage(message, other.gameObject);
    }
}
