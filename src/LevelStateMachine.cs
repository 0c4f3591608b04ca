// LevelStateMachine: the run of a level scene. InitState waits for the first frame, when everything in the
// scene has started, and raises GameInitialized; IntroState lasts until the intro sets isIntroEnd (a scene
// with no intro has nothing to wait for), then GameStarted is raised and NormalState runs the game.
// ChangeState("PauseState") stops game time until ChangeState("NormalState").
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelStateMachine : MonoBehaviour
{
    private const string PauseTimeScaleName = "LevelPause";

    public bool isIntroEnd;

    public event Action GameInitialized;
    public event Action GameStarted;

    private HierarchicalStateMachine hsm;

    private static LevelStateMachine instance;

    #region States

    private class InitState : State<LevelStateMachine>
    {
        public InitState(LevelStateMachine owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void Update()
        {
            if (owner.GameInitialized != null)
                owner.GameInitialized();
            else
                owner.isIntroEnd = true;
            hsm.ChangeState(typeof(IntroState).Name);
        }
    }

    private class IntroState : State<LevelStateMachine>
    {
        public IntroState(LevelStateMachine owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void Update()
        {
            if (!owner.isIntroEnd)
                return;
            hsm.ChangeState(typeof(NormalState).Name);
            if (owner.GameStarted != null)
                owner.GameStarted();
        }
    }

    private class NormalState : State<LevelStateMachine>
    {
        public NormalState(LevelStateMachine owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
    }

    /// <summary>
    /// Stops game time through TimeController when the scene has one, so its other time scales come
    /// back as they were.
    /// </summary>
    private class PauseState : State<LevelStateMachine>
    {
        public PauseState(LevelStateMachine owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            var timeController = TimeController.GetInstance();
            if (timeController)
                timeController.SetTimeScale(PauseTimeScaleName, 0f);
            else
                Time.timeScale = 0f;
        }

        public override void OnExit()
        {
            var timeController = TimeController.GetInstance();
            if (timeController)
                timeController.RemoveTimeScale(PauseTimeScaleName);
            else
                Time.timeScale = 1f;
        }
    }

    #endregion

    public static LevelStateMachine GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(LevelStateMachine)) as LevelStateMachine;
            if (!instance)
                Debug.Log("Can not find LevelStateMachine instance");
        }
        return instance;
    }

    public string CurrentStateName
    {
        get { return hsm.CurrentStateName; }
    }

    public bool IsPaused
    {
        get { return hsm.In(typeof(PauseState).Name); }
    }

    void Awake()
    {
        instance = this;
        hsm = new HierarchicalStateMachine(false, gameObject);
        var states = new List<IState>();
        states.Add(new InitState(this, hsm));
        states.Add(new IntroState(this, hsm));
        states.Add(new NormalState(this, hsm));
        states.Add(new PauseState(this, hsm));
        hsm.Init(states, typeof(InitState).Name);
    }

    void OnDisable()
    {
        instance = null;
    }

    void Update()
    {
        hsm.Update();
    }

    public void ChangeState(string stateName)
    {
        hsm.ChangeState(stateName);
    }

    /// <summary>
    /// Lets go of the intro's clips once the intro object is gone (it is destroyed at the end of this
    /// frame).
    /// </summary>
    public void StartUnloadAssets(List<UnityEngine.Object> assets)
    {
        StartCoroutine(UnloadAssets(assets));
    }

    IEnumerator UnloadAssets(List<UnityEngine.Object> assets)
    {
        yield return null;
        foreach (var asset in assets)
        {
            if (!(asset is Component) && !(asset is GameObject))
                Resources.UnloadAsset(asset);
        }
        yield return Resources.UnloadUnusedAssets();
    }
}
