// IntUnityEvent: a UnityEvent with an int argument.
using UnityEngine.Events;

/// <summary>
/// A concrete non-generic subclass so an int event can be serialized and edited in the Unity
/// inspector.
/// </summary>
[System.Serializable]
public class IntUnityEvent : UnityEvent<int> {
}
