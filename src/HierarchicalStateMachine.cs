using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 分层状态机 of the player, enemies, bosses, FPS mode, the friends widget and the sequence simulator.
/// All states are added before Init, which enters the initial one; the owner calls Update each frame.
/// - A state is named by its class name. "Top" names a top-level state, "Top::Sub" a sub-state of a
///   CompositeState. When Top is already active, "Top::Sub" switches only its sub-state; otherwise the
///   active states are exited from the leaf up and Top is entered with Sub active, top down.
/// - ChangeState(name, reenter): the bool says what a change to a state that is already active does.
///   true (and ChangeState(name)) exits and enters it again, as a new hit restarts BackState; false
///   leaves it running, as the death paths do so a second lethal hit does not restart the dying.
///   ForceChangeState always re-enters.
/// - A change applies at once, also from a state's Update. One requested from an OnExit or OnEnter
///   while a change runs is ignored: the running change decides (SkillState's OnExit cancels the
///   skill, whose cancel asks for IdleState while the player is going elsewhere).
/// - An unknown name is logged as an error and the state stays.
/// - In is true when one of the names is the active top-level state or the active sub-state.
/// </summary>
public class HierarchicalStateMachine
{
    private bool enableDebug;

    private GameObject owner;

    private List<IState> states;

    private IState current;

    private bool changing;

    public HierarchicalStateMachine(bool enableDebug, GameObject owner)
    {
        this.enableDebug = enableDebug;
        this.owner = owner;
    }

    /// <summary>
    /// The active leaf state: the active top-level state, or the active sub-state of a composite.
    /// </summary>
    public IState CurrentState { get; internal set; }

    public string CurrentStateName
    {
        get { return CurrentState.HierachicalName; }
    }

    public string PreviousStateName { get; private set; }

    public void Init(List<IState> states, string initialStateName)
    {
        this.states = states;
        current = CurrentState = GetStateByName(initialStateName);
        current.OnEnter();
    }

    public void Update()
    {
        current.Update();
    }

    public IState GetStateByName(string name)
    {
        return states.Find(x => x.Name == name);
    }

    public bool In(params string[] names)
    {
        foreach (var name in names)
        {
            if (name == current.Name || name == CurrentState.Name)
                return true;
        }
        return false;
    }

    public void ForceChangeState(string name)
    {
        ChangeState(name, true);
    }

    public void ChangeState(string name, bool reenter = true)
    {
        if (changing)
        {
            if (enableDebug)
                Debug.Log("HSM ignores " + name + " while changing from " + PreviousStateName, owner);
            return;
        }

        int split = name.IndexOf("::");
        var state = GetStateByName(split < 0 ? name : name.Substring(0, split));
        string sub = split < 0 ? null : name.Substring(split + 2);
        if (state == null)
        {
            Debug.LogError("HSM has no state " + name, owner);
            return;
        }
        if (!reenter && state == current && (sub == null || sub == CurrentState.Name))
            return;

        changing = true;
        try
        {
            PreviousStateName = CurrentStateName;
            if (state == current && sub != null)
            {
                CurrentState.OnExit();
                current.OnStateChange(sub);
                CurrentState.OnEnter();
            }
            else
            {
                current.OnExit();
                current = CurrentState = state;
                if (sub != null)
                    state.OnStateChange(sub);
                state.OnEnter();
            }
        }
        finally
        {
            changing = false;
        }
        if (enableDebug)
            Debug.Log("HSM " + PreviousStateName + " -> " + CurrentStateName, owner);
    }
}
