using UnityEngine.Events;

/// <summary>
/// A concrete non-generic subclass so a bool event can be serialized and edited in the Unity
/// inspector.
/// </summary>
public class BoolUnityEvent : UnityEvent<bool> {
}
