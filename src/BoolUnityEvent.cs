/*
 * Serializable non-generic subclass of UnityEvent<bool>, for listeners that take one bool.
 */
using UnityEngine.Events;

[System.Serializable]
public class BoolUnityEvent : UnityEvent<bool> {
}
