/// <summary>
/// 状态机的状态.
/// </summary>
public interface IState
{
    void OnEnter();

    void OnExit();

    /// <summary>
    /// Receives the name of the new state as a string.
    /// </summary>
    void OnStateChange(string newState);

    void Update();

    void FixedUpdate();

    /// <summary>
    /// Plain state name; HierachicalName is a separate string.
    /// </summary>
    string Name { get; }

    string HierachicalName { get; }
}
