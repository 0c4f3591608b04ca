/// <summary>
/// Receives animation event notifications, each carried as a single string message.
/// </summary>
public interface IAnimationEventReceiver
{
    void OnNotifyAnimationEvent(string message);
}
