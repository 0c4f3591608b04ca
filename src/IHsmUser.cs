/// <summary>
/// Gives access to a HierarchicalStateMachine through one read-only property.
/// </summary>
public interface IHsmUser
{
    HierarchicalStateMachine Hsm { get; }
}
