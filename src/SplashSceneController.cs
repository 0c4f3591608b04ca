/*
 * Plays a timed sequence of splash actions, then lets a continue command open the info panel.
 * Awake lays the actions end to end on a timeline, keeping only those for all platforms or Test,
 * and executes the first. Update advances the timer; once an action's start time plus duration has
 * passed, it drops that action and executes the next, possibly several in one frame. Only after
 * the last action is end set, and only then does ContinueCommand mark Done, push InfoPanel and
 * show the start-up and character objects.
 */
using Gravity;
using Gravity.DataBinding;
using Gravity.Platform;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 欢迎界面动画及剧情表现的控制
/// </summary>
public class SplashSceneController : BindableMonoBehaviour
{
    const string BindName = "SplashSceneController";
        
    /// <summary>
    /// 开始菜单
    /// </summary>
    public GameObject startUp;
    public GameObject character;

    /// <summary>
    /// Action here is the nested class below, not System.Action.
    /// </summary>
    public Action[] actions;
    /// <summary>
    /// debug模式
    /// </summary>
    public bool enableDebug = true;

    private Timer timer;
    private Action current;
    private List<Action> pendingActionList;
    /// <summary>
    /// Running sum of the kept durations; each kept action starts at the total so far.
    /// </summary>
    private float totalTimer;
    private bool end;

    private bool done;

    public bool Done
    {
        get
        {
            return done;
        }
        set
        {
            SetProperty(ref done, value);
        }
    }

    public ICommand ContinueCommand
    {
        get;
        private set;
    }

    //-----------------------------------------函数---------------------------------

    void Awake()
    {
        pendingActionList = new List<Action>();
        if (Application.isMobilePlatform)
        {
            Application.targetFrameRate = 60;
        }
        ResetAction();
    }

    
    void Start()
    {
        ContinueCommand = new RelayCommand(StartGameLoading);
        BindUtility.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    // Update is called once per frame
    void Update()
    {
        timer.Update();

        // Loops so that a long frame can finish several short actions at once; with durations 1
        // and 0.5, once the timer exceeds 1.5 both advances can happen in the same frame.
        while (current != null)
        {
            if (!timer.Exceed(current.time + current.duration))
                break;
            Advance();
        }
    }

    void Advance()
    {
        pendingActionList.Remove(current);

        current = GetCurrentAction();
        if (current == null)
        {
            OnEnd();
        }
        else
        {
            ExecuteAction(current);
        }
    }

    void OnEnd()
    {
        if (enableDebug)
        {
            Debug.LogFormat("OnEnd, elapsed={0}", timer.Elapsed);
        }
        end = true;
    }

    void ResetAction()
    {
        pendingActionList.Clear();

        foreach (var action in actions)
        {
            // Only unfiltered (None) and Test entries run; filtered entries take no time in the schedule.
            if (action.platformFilter != PlatformType.None
                && action.platformFilter != PlatformType.Test)
                continue;

            action.time = totalTimer;
            totalTimer += action.duration;

            // BaiDuPanel entries still take up their time on the timeline but are never executed,
            // which leaves a gap in the sequence.
            if(action.stringValue == "BaiDuPanel")
            {
                continue;
            }
            pendingActionList.Add(action);
        }

        // Orders pending entries by start time; GetCurrentAction always takes the first.
        pendingActionList.Sort((lhs, rhs) => lhs.time.CompareTo(rhs.time));
        current = null;
        Advance();
    }

    Action GetCurrentAction()
    {
        if (pendingActionList.Count == 0)
            return null;
        return pendingActionList[0];
    }

    /// <summary>
    /// Only ChangeMenu is handled, by pushing the screen state named by stringValue; any other
    /// function only logs an error.
    /// </summary>
    void ExecuteAction(Action action)
    {
        switch (action.function)
        {
            case Function.ChangeMenu:
                ScreenManagerEx.Instance.PushState(action.stringValue);
                break;

            default:
                Debug.LogErrorFormat("Unhandled function {0}", action.function);
                break;

        }

        if (enableDebug)
        {
            Debug.LogFormat("Execute action={0}, value={1}, elapsed={2}", action.function,
                action.stringValue, timer.Elapsed);
        }
    }

    private void StartGameLoading()
    {
        // Ignored until the whole sequence has ended.
        if (!end)
            return;

        Done = true;

        ScreenManagerEx.Instance.PushState("InfoPanel");
        startUp.SetActive(true);
        character.SetActive(true);
    }

    public enum Function
    {
        ChangeMenu,
    }

    [Serializable]
    public class Action
    {
        public float duration;
        public PlatformType platformFilter = PlatformType.None;

        public Function function;
        public string stringValue;

        /// <summary>
        /// Start time in seconds, filled in by ResetAction; with kept durations 2, 3 and 1 the
        /// entries start at 0, 2 and 5.
        /// </summary>
        internal float time;
    }

    
}
