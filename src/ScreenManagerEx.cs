// ScreenManagerEx: the menu's stack of named screen states. The state on top is the one entered: pushing a
// state shows its panel and enters it while the state it covers exits; popping exits and hides the top and
// enters the state below again.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenManagerEx : Gravity.Octagon.ScreenManager
{
    /// <summary>
    /// A stack kept across a scene load: the state names from the bottom up, and a message box to open
    /// over the top one.
    /// </summary>
    public class StateMemento
    {
        public List<string> stateList = new List<string>();
        public string messageBox;

        public void SetData(StateMemento other)
        {
            stateList.Clear();
            stateList.AddRange(other.stateList);
            messageBox = other.messageBox;
        }

        public void Reset()
        {
            stateList.Clear();
            messageBox = null;
        }
    }

    /// <summary>
    /// The state at the bottom of the stack, entered when the scene starts.
    /// </summary>
    public string startState;

    private readonly List<string> stateStack = new List<string>();
    // A state's panel is the child object named after it; a state without one only runs its events.
    private readonly Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
    private readonly Dictionary<string, Action> enterEvents = new Dictionary<string, Action>();
    private readonly Dictionary<string, Action> exitEvents = new Dictionary<string, Action>();
    private readonly Dictionary<string, Action> mementoEvents = new Dictionary<string, Action>();

    public static new ScreenManagerEx Instance
    {
        get { return Gravity.Octagon.ScreenManager.Instance as ScreenManagerEx; }
    }

    protected override void Awake()
    {
        base.Awake();
        foreach (Transform child in transform)
        {
            panels[child.name] = child.gameObject;
        }
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(startState))
        {
            PushState(startState);
        }
    }

    #region State stack

    public void PushState(string state)
    {
        if (stateStack.Count > 0)
        {
            Raise(exitEvents, GetPeekStateName());
        }
        stateStack.Add(state);
        EnterState(state);
    }

    public void PopState()
    {
        if (stateStack.Count == 0)
        {
            return;
        }
        LeaveTop();
        if (stateStack.Count > 0)
        {
            EnterState(GetPeekStateName());
        }
    }

    /// <summary>
    /// Replaces the top state: it exits and hides, and the new state is entered in its place.
    /// </summary>
    public void ChangeState(string state)
    {
        if (stateStack.Count > 0)
        {
            LeaveTop();
        }
        stateStack.Add(state);
        EnterState(state);
    }

    /// <summary>
    /// The name of the top state, or null while the stack is empty.
    /// </summary>
    public string GetPeekStateName()
    {
        return stateStack.Count > 0 ? stateStack[stateStack.Count - 1] : null;
    }

    /// <summary>
    /// Puts the panels in the order of the stack among their siblings, so the top state draws last.
    /// </summary>
    public void ApplySortingOrder()
    {
        foreach (string state in stateStack)
        {
            GameObject panel;
            if (panels.TryGetValue(state, out panel))
            {
                panel.transform.SetAsLastSibling();
            }
        }
    }

    private void EnterState(string state)
    {
        SetPanelActive(state, true);
        Raise(enterEvents, state);
    }

    private void LeaveTop()
    {
        string state = GetPeekStateName();
        stateStack.RemoveAt(stateStack.Count - 1);
        Raise(exitEvents, state);
        SetPanelActive(state, false);
    }

    private void SetPanelActive(string state, bool active)
    {
        GameObject panel;
        if (panels.TryGetValue(state, out panel))
        {
            panel.SetActive(active);
        }
    }

    #endregion

    #region Memento

    /// <summary>
    /// Puts a saved stack back in place of the current one. The state shown now exits; the saved states
    /// are not entered: RestoreMementoState enters the top one.
    /// </summary>
    public void SetStateStackMemento(StateMemento memento)
    {
        if (stateStack.Count > 0)
        {
            LeaveTop();
        }
        stateStack.Clear();
        stateStack.AddRange(memento.stateList);
    }

    /// <summary>
    /// Enters a state put back from a memento, then runs its restore events, which set at once what
    /// entering it would animate.
    /// </summary>
    public void RestoreMementoState(string state)
    {
        EnterState(state);
        Raise(mementoEvents, state);
    }

    #endregion

    #region State events

    public void RegisterStateEvent(string state, Action onEnter, Action onExit = null)
    {
        Add(enterEvents, state, onEnter);
        Add(exitEvents, state, onExit);
    }

    public void UnregisterStateEvent(string state, Action onEnter, Action onExit = null)
    {
        Remove(enterEvents, state, onEnter);
        Remove(exitEvents, state, onExit);
    }

    internal void RegisterMementoStateEvent(string state, Action onRestore)
    {
        Add(mementoEvents, state, onRestore);
    }

    internal void UnregisterMementoStateEvent(string state, Action onRestore)
    {
        Remove(mementoEvents, state, onRestore);
    }

    private static void Add(Dictionary<string, Action> events, string state, Action action)
    {
        Action current;
        events.TryGetValue(state, out current);
        events[state] = current + action;
    }

    private static void Remove(Dictionary<string, Action> events, string state, Action action)
    {
        Action current;
        if (events.TryGetValue(state, out current))
        {
            events[state] = current - action;
        }
    }

    private static void Raise(Dictionary<string, Action> events, string state)
    {
        Action current;
        if (events.TryGetValue(state, out current) && current != null)
        {
            current();
        }
    }

    #endregion
}
