/*
 * Receives a Message enum value together with the GameObject that sent it.
 */
using UnityEngine;

public interface ICollideMessageReceiver
{
    void HandleMessage(Message message, GameObject sender);
}
