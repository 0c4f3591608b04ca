/// <summary>
/// 状态基类: a state of a HierarchicalStateMachine, nested in its owner T so it can reach the owner's
/// private members. States are looked up by their class names; a state inside a CompositeState is
/// named "Parent::Child".
/// </summary>
public abstract class State<T> : IState
{
    protected T owner;

    protected HierarchicalStateMachine hsm;

    /// <summary>
    /// The CompositeState holding this state, set by its Init; null for a top-level state.
    /// </summary>
    internal IState parent;

    protected State(T owner, HierarchicalStateMachine hsm)
    {
        this.owner = owner;
        this.hsm = hsm;
    }

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }

    public virtual void OnStateChange(string newState)
    {
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public string Name
    {
        get { return GetType().Name; }
    }

    public string HierachicalName
    {
        get { return parent == null ? Name : parent.HierachicalName + "::" + Name; }
    }
}
