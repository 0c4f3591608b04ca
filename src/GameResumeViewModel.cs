/*
 * Serves as the data-bound view model for the pause panel, the resume countdown, and a second
 * countdown called "without GO". Awake registers it with BindingManager under bindName and wraps
 * the actions in RelayCommands. PauseGame switches the level to PauseState, shows the panel, masks
 * input and blocks further pausing. ResumeButtonClick starts DownCount at countTimes. Update
 * lowers the count once per real-time second, so it keeps running while timeScale is 0. At zero it
 * returns the level to NormalState, then clears the flags after delayTime. DownCount and
 * DownCountWithoutGO share the downCount field. Pausing saves the shared value, and the end of the
 * resume countdown restores it.
 */
using UnityEngine;
using Gravity.DataBinding;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Gravity.DravoRo;
using DG.Tweening;

public class GameResumeViewModel : BindableMonoBehaviour {
	public readonly string bindName = "GameResumeViewModel";
	/// <summary>
	/// Gates the resume countdown in Update. It is set by ResumeButtonClick and cleared when the
	/// countdown finishes or a new pause starts.
	/// </summary>
	private bool resumeButtonClicked =false;
	/// <summary>
	/// Real-time stamp of the last decrement, shared by both countdowns.
	/// </summary>
	float lastFrameTime;
	internal bool pauseTimer = false;
	/// <summary>
	/// True when the pause panel was opened while the level was already paused, so finishing the
	/// countdown leaves the state machine as it was.
	/// </summary>
	bool enterWithPauseState = false;
	float timer;
	public int countTimes = 3;
	public float delayTime = 0.5f;
	public int DownCount{
		get{return downCount;}
		set{
			// Each change fires CountEvent so the view can animate every number. Reaching zero
			// also ends the resume flow.
			if(SetProperty(ref downCount,value)){
				if(downCount <= 0)
				{
					if(!enterWithPauseState)
						LevelStateMachine.GetInstance().ChangeState("NormalState");
					
					// A dead player has everything cleared at once, with no delayTime wait. The
					// saved without-GO count is restored here, since the resume count overwrote
					// the shared field.
					if(PlayerController.Instance.IsDead)
					{
						// revive
						timer = 0;
						resumeButtonClicked = false;
						pauseCanExcute = true;
						enterWithPauseState = false;
						EnableDownCount = false;
						EnableInputMask = false;
						if(EnableDownCountWithoutGO)
							DownCountWithoutGO = savedDownCountWithoutGO;
					}
					else
					{
						// Update then spends delayTime, for example 0.5 s, on the zero display
						// before it clears the flags.
						timer = delayTime;
					}
					CountEvent.SetTrigger();
				}
				else
				{
					CountEvent.SetTrigger();
				}
				
			}
		}
	}

	int downCount=0;
	public int DownCountWithoutGO{
		get{return downCount;}
		set{
			// Negative values clamp to 0. The change is raised under the name "DownCount" because
			// both counters share one field and one binding.
			if(!SetProperty(ref downCount,value < 0 ? 0 : value,"DownCount"))
				return;
			if(downCount == 0){
				// With timer at 0, the clean-up in UpdateDownCountWithoutGO runs as soon as the
				// timer drops below zero, with no extra wait.
				timer = 0;
				CountEvent.SetTrigger();
			}else{
				CountEvent.SetTrigger();
			}
		}
	}

	bool downCountWithoutGO = false;
	/// <summary>
	/// Holds the without-GO count at the moment of pausing, because the resume countdown reuses the
	/// same field.
	/// </summary>
	int savedDownCountWithoutGO = 0;
	public bool EnableDownCountWithoutGO{
		get{return downCountWithoutGO;}
		set{SetProperty(ref downCountWithoutGO,value);}
	}

	/// <summary>
	/// Runs once on the next actual change of EnableInputMask, whichever way it changes, and is
	/// then cleared.
	/// </summary>
	internal System.Action PendingAction = null;
	bool enableInputMask =false;
	public bool EnableInputMask{
		get{return enableInputMask;}
		set{
			if(SetProperty(ref enableInputMask,value)){
				if(PendingAction != null){
					PendingAction();
					PendingAction = null;
				}
			}
		}
	}

	bool pausePanelEnable = false;
	public bool PausePanelEnable{
		get{return pausePanelEnable;}
		set{
			SetProperty(ref pausePanelEnable,value);
		}
	}
	bool enableDownCount = false;
	public bool EnableDownCount{
		get{return enableDownCount;}
		set{
			SetProperty(ref enableDownCount,value);
		}
	}

	internal bool lockPause = false;
	ICommand resumeCommand;
	public ICommand ResumeCommand{
		get{return resumeCommand;}
		set{SetProperty(ref resumeCommand,value);}
	}
	ICommand exitCommand;
	public ICommand ExitCommand{
		get{return exitCommand;}
		set{SetProperty(ref exitCommand,value);}
	}
	ICommand pauseCommand;
	public ICommand PauseCommand{
		get{return pauseCommand;}
		set{SetProperty(ref pauseCommand,value);}
	}
	ICommand restartCommand;
	public ICommand RestartCommand{
		get{
			return restartCommand;
		}
		set{
			SetProperty(ref restartCommand,value);
		}
	}
	AnimatorTrigger countEvent = new AnimatorTrigger();
	public AnimatorTrigger CountEvent{
		get{
			return countEvent;
        }
		set{
			SetProperty(ref countEvent,value);
		}
	}
	/// <summary>
	/// Serves as the CanExecute of PauseCommand and stops the Escape path. It is false from
	/// PauseGame until the resume countdown completes.
	/// </summary>
	bool pauseCanExcute = true;
	void Awake()
	{
		pauseCanExcute = true;
		BindingManager manager = BindingManager.Instance;
		// Registers under bindName so bindings can find this source. OnDestroy removes it again.
		manager.AddSource(this,bindName);
		resumeCommand = new RelayCommand(ResumeButtonClick);
		exitCommand = new RelayCommand(ExitGame);
		// Pause is the only command with an execute check, so it is disabled while a pause or
		// resume is in progress.
		pauseCommand = new RelayCommand(PauseGame,PauseCanExcute);
		restartCommand = new RelayCommand(RestartGame);
	}

	void OnDestroy()
	{
		BindingManager manager = BindingManager.Instance;
		if(manager != null)
			manager.RemoveSource(this);
	}
    void RestartGame()
    {
        if(GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlayAudioIgnorePause(AudioName.Exit_Click);
        // The level state and timeScale are reset before the MainMenu load so the next scene does
        // not start paused.
        LevelStateMachine.GetInstance().ChangeState("NormalState");
        Time.timeScale = 1;
        GameDataManager gameDataManager = GameDataManager.GetInstance();
        // Without a GameDataManager the method stops here, and the tutorial guide reset below is
        // also skipped.
        if(gameDataManager == null)
            return;
        if(gameDataManager.statisticData.levelModel == GameLevelModeType.EndlessMode)
        {
            // The memento lists the panels MainMenu should reopen in order. Endless mode returns
            // to the endless panel.
            ScreenManagerEx.StateMemento memento2 = new ScreenManagerEx.StateMemento();
            memento2.Reset();
            memento2.stateList.Add("MainMenuPanel");
            memento2.stateList.Add("EndlessPanel");
            GameDataManager.GetInstance().StateMementtoSave.SetData(memento2);
            SceneLoaderManager.LoadScene("MainMenu");
            GameStateManager _gameStateManager = GameStateManager.Instance;
            if(_gameStateManager != null)
            {
                AnalyticsManager.Instance.MissionFailed("EndlessLevel", "Restart");
            }
        }
        else if(gameDataManager.statisticData.levelModel == GameLevelModeType.StoryMode)
        {
            ScreenManagerEx.StateMemento memento = new ScreenManagerEx.StateMemento();
            memento.Reset();
            memento.stateList.Add("MainMenuPanel");
            memento.stateList.Add("GameStoryPanel");
            // Story restarts also queue the begin message box so the level can be started again
            // directly.
            memento.messageBox = "StoryModeBeginMessageBox";
            GameDataManager.GetInstance().StateMementtoSave.SetData(memento);
            SceneLoaderManager.LoadScene("MainMenu");
            GameStateManager _gameStateManager = GameStateManager.Instance;
            if(_gameStateManager != null)
            {
                string levelName = _gameStateManager.SelectedLevelNode.NestLevelData.LevelID.ToString();
                AnalyticsManager.Instance.MissionFailed((levelName).ToString(), "Restart");

            }
        }
        else if(gameDataManager.statisticData.levelModel == GameLevelModeType.TutorialModel)
        {
            // Tutorial restarts load MainMenu without saving a memento.
            SceneLoaderManager.LoadScene("MainMenu");
        }
        TutorialGuideManagerZMCYB.Instance.ResetToLevelNodePanel();
        StatisticPowerUpItem();
    }

	
    void UpdateQuitButton()
    {
        if(Input.GetKey(KeyCode.Escape))
        {
            // not on in game, and not booting
            if(GameGUIInstance.Instance && GameGUIInstance.Instance.pauseButton && !GameGUIInstance.Instance.pauseButton.activeInHierarchy)
                return;
            if(!pauseCanExcute)
                return;
            LevelStateMachine stateMachine = LevelStateMachine.GetInstance();
            if(stateMachine == null)
                return;
            if(stateMachine.CurrentStateName == "InitState" || stateMachine.CurrentStateName == "IntroState")
                return;
            PauseGame();
        }
    }
    void UpdateDownCountWithoutGO()
    {
        // Also stops while pauseTimer is set locally, while the pause flow is active, or while GamePropManager.pauseTimer is set.
        if(!EnableDownCountWithoutGO || pauseTimer || !pauseCanExcute)
            return;
        // check if player use time slow powerup, if so pause this count down
        if(GamePropManager.Instance.pauseTimer)
            return;
        // The test is strictly greater than one second, so each step takes a little over a second
        // and that small drift adds up.
        if (Time.realtimeSinceStartup - lastFrameTime > 1)
        {
            DownCountWithoutGO--;
            lastFrameTime = Time.realtimeSinceStartup;
        }
        
        if (DownCountWithoutGO <= 0)
        {
            if(EnableDownCountWithoutGO)
            {
                // Uses scaled deltaTime, so this wait does not advance while timeScale is 0.
                timer -= Time.deltaTime;
                if(timer < 0)
                {
                    resumeButtonClicked = false;
                    pauseCanExcute = true;
                    enterWithPauseState = false;
                    EnableDownCount = false;
                    EnableInputMask = false;
                    // Also switches this countdown off, so it does not run again until
                    // EnableDownCountWithouGO is called.
                    EnableDownCountWithoutGO = false;
                }
            }
        }
    }
    void Update()
    {
        UpdateDownCountWithoutGO();
        // The resume countdown runs only after ResumeButtonClick.
        if (!resumeButtonClicked)
        {
            return;
        }
        // Lowering DownCount goes through its setter, which fires CountEvent and, at zero, handles
        // the state change and the choice of delay.
        if (Time.realtimeSinceStartup - lastFrameTime > 1)
        {
            DownCount--;
            lastFrameTime = Time.realtimeSinceStartup;
        }
        
        if (DownCount <= 0)
        {
            if(EnableDownCount)
            {
                timer -= Time.deltaTime;
                if(timer < 0)
                {
                    resumeButtonClicked = false;
                    pauseCanExcute = true;
                    enterWithPauseState = false;
                    EnableDownCount = false;
                    EnableInputMask = false;
                    if(EnableDownCountWithoutGO)
                        DownCountWithoutGO = savedDownCountWithoutGO;
                }
            }
        }
    }

    public void EnableDownCountWithouGO(int duration)
    {
        // The flag is set first, so the count written next is read by an active countdown. The
        // stamp then delays the first decrement by a full second.
        EnableDownCountWithoutGO = true;
        DownCountWithoutGO = duration;
        lastFrameTime = Time.realtimeSinceStartup;
    }
    public void DisableDownCountWithoutGo()
    {
        EnableDownCountWithoutGO = false;
    }
    public void SetDownCountWithoutGO(int count)
    {
        DownCountWithoutGO = count;
    }

    public void StatisticPowerUpItem()
    {
    }

	public void ResumeButtonClick()
	{
        if(GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
		// Stamping the time before setting the count makes the first decrement come one second
		// after the click. With countTimes 3, the display goes 3, 2, 1, 0, then waits delayTime.
		resumeButtonClicked = true;
        lastFrameTime = Time.realtimeSinceStartup;
		DownCount = countTimes;
		PausePanelEnable = false;
		EnableDownCount = true;
	}
    
	public void ExitGame()
	{
        if(GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);

		// Leaves PauseState and restores normal speed before the scene change.
		LevelStateMachine.GetInstance().ChangeState("NormalState");
		GameDataManager gameDataManager = GameDataManager.GetInstance();
		Time.timeScale = 1;
		// Tutorial and story exits both return to the story panel, and every other mode returns to
		// the endless panel.
		if(gameDataManager.statisticData.levelModel == GameLevelModeType.TutorialModel)
		{
			ScreenManagerEx.StateMemento memento = new ScreenManagerEx.StateMemento();
			memento.Reset();
			memento.stateList.Add("MainMenuPanel");
			memento.stateList.Add("GameStoryPanel");
			gameDataManager.StateMementtoSave.SetData(memento);
			SceneLoaderManager.LoadScene ("MainMenu");
		}
		else if(gameDataManager.statisticData.levelModel == GameLevelModeType.StoryMode)
		{
			ScreenManagerEx.StateMemento memento = new ScreenManagerEx.StateMemento();
			memento.Reset();
			memento.stateList.Add("MainMenuPanel");
			memento.stateList.Add("GameStoryPanel");
			gameDataManager.StateMementtoSave.SetData(memento);
			SceneLoaderManager.LoadScene ("MainMenu");
		}
		else {
			ScreenManagerEx.StateMemento memento = new ScreenManagerEx.StateMemento();
			memento.Reset();
			memento.stateList.Add("MainMenuPanel");
			memento.stateList.Add("EndlessPanel");
			gameDataManager.StateMementtoSave.SetData(memento);
			SceneLoaderManager.LoadScene ("MainMenu");
		}
		// Analytics are reported only for story and endless modes, and only when a
		// GameStateManager exists.
		if(gameDataManager.statisticData.levelModel == GameLevelModeType.StoryMode)
		{
			GameStateManager _gameStateManager = GameStateManager.Instance;
			if(_gameStateManager != null)
			{
                string levelName = _gameStateManager.SelectedLevelNode.NestLevelData.LevelID.ToString();
				AnalyticsManager.Instance.MissionFailed((levelName).ToString(), "Quit");
			}
		}else if(gameDataManager.statisticData.levelModel == GameLevelModeType.EndlessMode)
		{
			GameStateManager _gameStateManager = GameStateManager.Instance;
			if(_gameStateManager != null)
			{
				AnalyticsManager.Instance.MissionFailed("EndlessLevel", "Quit");
			}
		}
		StatisticPowerUpItem ();

		TutorialGuideManagerZMCYB.Instance.ResetToLevelPanel();
	}

	public void PauseGame()
	{
        // An external lock can block pausing even when the command is enabled.
        if(lockPause)
            return;
        if(GameAudioManager.GetInstance())
            GameAudioManager.GetInstance().PlayAudioIgnorePause(AudioName.Confirm_Click);
		enterWithPauseState = false;
		if(LevelStateMachine.GetInstance())
			enterWithPauseState = LevelStateMachine.GetInstance().IsPaused;

		if(!enterWithPauseState)
			LevelStateMachine.GetInstance().ChangeState("PauseState");
        
		if(EnableDownCountWithoutGO)
			savedDownCountWithoutGO = downCount;
		PausePanelEnable = true;
		resumeButtonClicked = false;
		pauseCanExcute = false;
		// Setting the mask last means any PendingAction runs after the panel and flags are already
		// set.
		EnableInputMask = true;
	}

	public bool PauseCanExcute()
	{
		return pauseCanExcute;
	}
}
