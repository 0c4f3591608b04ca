using System.Collections.Generic;

/// <summary>
/// 复合状态: a state holding sub-states, one of them active while it is. Subclasses build their
/// sub-states with the root hsm and pass them to Init from their constructor; their OnEnter, Update
/// and OnExit call the base ones, which enter, update and exit the active sub-state. Leaving the
/// composite makes its initial sub-state the one entered next time.
/// </summary>
public abstract class CompositeState<T> : State<T>
{
    private List<IState> states;

    private IState initialState;

    private IState activeState;

    protected CompositeState(T owner, HierarchicalStateMachine hsm) : base(owner, hsm)
    {
    }

    protected void Init(List<IState> states, string initialStateName)
    {
        this.states = states;
        foreach (State<T> state in states)
        {
            state.parent = this;
        }
        initialState = states.Find(x => x.Name == initialStateName);
        activeState = initialState;
    }

    public override void OnEnter()
    {
        hsm.CurrentState = activeState;
        activeState.OnEnter();
    }

    public override void Update()
    {
        activeState.Update();
    }

    public override void OnExit()
    {
        activeState.OnExit();
        activeState = initialState;
    }

    /// <summary>
    /// Makes the sub-state named newState the active one; the machine exits and enters around it.
    /// </summary>
    public override void OnStateChange(string newState)
    {
        activeState = states.Find(x => x.Name == newState);
        hsm.CurrentState = activeState;
    }
}
