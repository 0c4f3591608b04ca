/*
 * Runs the main menu screen: it creates the commands that push panels or open dialogs, registers
 * itself plus the shared player and bag sources for binding, and prepares the 3D scene and camera
 * each time the panel is entered. It also drives the Escape-key exit flow, a timed input mask, a
 * delayed hint finger and a few tutorial checks. Start and OnDestroy are paired: every source,
 * event and screen-state handler added in one is removed in the other, and shared binding sources
 * are removed only if this view model added them. Button click counters are raised and reset
 * within one call.
 */
using System.Collections;
using System.Collections.Generic;
using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.Platform;
using Gravity.Platform.Android;
using UnityEngine;

//Time:3/18/2019 10:16:14 AM
public class MainMenuViewModel : BindableMonoBehaviour
{
    #region constant

    private const string bindName = "MainMenuViewModel";

    #endregion constant

    #region inspector

    /// <summary>
    /// Seconds after which StartMask closes the mask by itself; 20 unless changed in the inspector.
    /// </summary>
    [SerializeField]
    private float maskTimeout = 20f;

    #endregion inspector

    #region fields

    /// <summary>
    /// 当前打开的主界面选项
    /// </summary>
    public OpenPageType openPage;

    /// <summary>
    /// Set in Start to record whether this view model, rather than another screen, registered each
    /// shared binding source.
    /// </summary>
    private bool enableIndicateFinger;
    private bool addedPlayerInfoSource;
    private bool addedBagManagerSource;

    /// <summary>
    /// Click counters are bound values that each Open method raises by one and then sets back to
    /// zero, so they rest at zero between clicks.
    /// </summary>
    private int clickChallengeButton;

    private int clickRoleButton;

    private int clickWeaponButton;

    private int clickTimeBoxButton;

    private int clickPetButton;

    private int clickEndlessButton;

    /// <summary>
    /// While true, Update ignores the Escape key; OnGameExit and CustomGameExitCallback set it back
    /// to false.
    /// </summary>
    private bool pressEscapeKey;

    /// <summary>
    /// Pending mask timeout task; non-null means a mask is showing and blocks a second StartMask.
    /// </summary>
    private IEnumerator timeoutTask;

    /// <summary>
    /// Running hint-finger coroutine, kept so that a new request can stop the old one first.
    /// </summary>
    private Coroutine indicateTask;

    #endregion fields

    #region method

    #region properties

    /// <summary>
    /// Reports the unlocked level as cleared only if it has a star rating. For example, with
    /// UnlockedLevels 5 and level 5 rated, the result is 5; if level 5 is unrated or has no state,
    /// it is 4. Mathf.Max keeps the result at 0 or more when UnlockedLevels is 0.
    /// </summary>
    public int UnlockLevels
    {
        get
        {
            StateMessage state = GameStateManager.Instance.StateMsg;
            LevelState levelState;
            if (state.LevelStates.TryGetValue(state.UnlockedLevels, out levelState))
            {
                return levelState.BestStarLevel != LevelStarNumber.None ? Mathf.Max(0, state.UnlockedLevels) : Mathf.Max(0, state.UnlockedLevels - 1);
            }
            return Mathf.Max(0, state.UnlockedLevels - 1);
        }
    }

    #region TimerBox

    /// <summary>
    /// Counts occupied slots of the collect gachabox type. This getter has a side effect: when the
    /// count is above zero and neither the EndlessTimeBox nor the OpenFreeTimeBox tutorial stage is
    /// complete, it saves OpenFreeTimeBox tutorial state, so reading it from a binding can advance
    /// tutorial progress.
    /// </summary>
    public int TimeBoxCondition
    {
        get
        {
            var gachaState = GameStateManager.Instance.StateMsg.GachaboxSlotStates;
            int collectGachaBoxCount = 0;
            foreach (KeyValuePair<int, GachaboxSlotState> pair in gachaState)
            {
                if (pair.Value.GachaboxType == TimeGachaboxType.CollectGachabox && pair.Value.IsOccupy)
                {
                    collectGachaBoxCount++;
                }
            }
            var tutorialManager = TutorialGuideManagerZMCYB.Instance;
            if (collectGachaBoxCount > 0 && !tutorialManager.CheckConditionStageStateComplete(ConditionTutorialStage.EndlessTimeBox) && !tutorialManager.CheckConditionStageStateComplete(ConditionTutorialStage.OpenFreeTimeBox))
            {
                tutorialManager.SaveConditonTutorialState(ConditionTutorialStage.OpenFreeTimeBox);
            }
            return collectGachaBoxCount;
        }
    }

    #endregion TimerBox

    /// <summary>
    /// Line of the currently equipped character; refreshed through OnReplySelectCharacterEvent.
    /// </summary>
    public string Phrase
    {
        get
        {
            var bag = BagManager.Instance;
            return bag.CurrentCharacterItem.Phrase;
        }
    }

    public bool EnableIndicateFinger
    {
        get
        {
            return enableIndicateFinger;
        }
        set
        {
            SetProperty(ref enableIndicateFinger, value, "EnableIndicateFinger");
        }
    }

    public bool IsEgame => false;

    #endregion properties

    #region command

    public ICommand RoleCommand { get; private set; }

    public ICommand PetCommand { get; private set; }

    public ICommand ImprintCommand { get; private set; }

    public ICommand ClearLevelBundleCommand { get; private set; }

    public ICommand SPetCommand { get; private set; }

    public ICommand MissionCommand { get; private set; }

    public ICommand AchivementCommand { get; private set; }

    public ICommand SignCommand { get; private set; }

    public ICommand MailBoxCommand { get; private set; }

    public ICommand SettingCommand { get; private set; }

    public ICommand ArmorCommand { get; private set; }

    public ICommand StoryNodeCommand { get; private set; }

    public ICommand TimerDropsCommand { get; private set; }

    public ICommand EndlessCommand { get; private set; }

    public ICommand ShopCommand { get; private set; }

    public ICommand VIPCommand { get; private set; }

    public ICommand AllCharacterCommand { get; private set; }

    public ICommand EndlessLockCommand { get; private set; }

    public ICommand PetLockCommand { get; private set; }

    public ICommand FeedbackCommand { get; private set; }

    public ICommand MoreGameCommand { get; private set; }

    public ICommand AvatarCommand { get; private set; }

    #region PurchaseCommand

    public ICommand StarPackageCommand { get; private set; }

    public ICommand PetPackageCommand { get; private set; }

    #endregion PurchaseCommand

    #endregion command

    public int ClickEndlessButton
    {
        get
        {
            return clickEndlessButton;
        }
        set
        {
            SetProperty(ref clickEndlessButton, value, "ClickEndlessButton");
        }
    }

    public int ClickPetButton
    {
        get
        {
            return clickPetButton;
        }
        set
        {
            SetProperty(ref clickPetButton, value, "ClickPetButton");
        }
    }

    public int ClickTimeBoxButton
    {
        get
        {
            return clickTimeBoxButton;
        }
        set
        {
            SetProperty(ref clickTimeBoxButton, value, "ClickTimeBoxButton");
        }
    }

    public int ClickChallengeButton
    {
        get
        {
            return clickChallengeButton;
        }
        set
        {
            SetProperty(ref clickChallengeButton, value, "ClickChallengeButton");
        }
    }

    public int ClickRoleButton
    {
        get
        {
            return clickRoleButton;
        }
        set
        {
            SetProperty(ref clickRoleButton, value, "ClickRoleButton");
        }
    }

    public int ClickWeaponButton
    {
        get
        {
            return clickWeaponButton;
        }
        set
        {
            SetProperty(ref clickWeaponButton, value, "ClickWeaponButton");
        }
    }

    #endregion method

    #region Unity method

    /// <summary>
    /// RegisterCommand runs before AddSource so the command properties are already set when this
    /// view model is registered.
    /// </summary>
    private void Start()
    {
        openPage = OpenPageType.None;
        RegisterCommand();
        BindUtility.AddSource(this, bindName);
        // Checked before AddSource: true means no "PlayerInfo" source existed, so the next line is
        // the one that adds it. It is false when BindingManager.Instance is null.
        addedPlayerInfoSource = BindingManager.Instance != null && BindingManager.Instance.GetSource("PlayerInfo") == null;
        BindUtility.AddSource(PlayerCharacter.Instance, "PlayerInfo");
        addedBagManagerSource = BindingManager.Instance != null && BindingManager.Instance.GetSource("GameBagManager") == null;
        BindUtility.AddSource(BagManager.Instance, "GameBagManager");

        ScreenStates.RegisterStateEvent("MainMenuPanel", EnterPanel, ExitPanel);

        // After Start this flag is always true.
        if (!GameStateManager.Instance.IsPopVIPBundle)
        {
            GameStateManager.Instance.IsPopVIPBundle = true;
        }

        ServiceProviderManager.Instance.GameExit += OnGameExit;
        ServiceProviderManager.Instance.ShowGameExit += OnShowGameExit;
        EnableIndicateFinger = false;

        ClientService.Instance.ReplySelectCharacterEvent += OnReplySelectCharacterEvent;

        AutoRestorePurcharse();
    }

    private void OnDestroy()
    {
        if (ServiceProviderManager.Instance)
        {
            ServiceProviderManager.Instance.GameExit -= OnGameExit;
            ServiceProviderManager.Instance.ShowGameExit -= OnShowGameExit;
        }
        BindUtility.RemoveSource(this);
        // The shared sources are removed only if this view model added them.
        if (addedPlayerInfoSource)
            BindUtility.RemoveSource(PlayerCharacter.Instance);
        if (addedBagManagerSource)
            BindUtility.RemoveSource(BagManager.Instance);

        ScreenStates.UnregisterStateEvent("MainMenuPanel", EnterPanel, ExitPanel);

        // Unsubscribed without a null check, unlike the ServiceProviderManager events above.
        ClientService.Instance.ReplySelectCharacterEvent -= OnReplySelectCharacterEvent;
    }

    /// <summary>
    /// Escape is ignored while a tutorial view is shown or while pressEscapeKey is set; otherwise
    /// GameExit either backs out of a panel or starts the platform exit flow.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !pressEscapeKey)
        {
            if (TutorialGuideManagerZMCYB.Instance.IsTutorialViewEnabled)
            {
                return;
            }
            GameExit();
        }
    }

    #endregion Unity method

    private void RegisterCommand()
    {
        StarPackageCommand = new RelayCommand(OpenStarPackage, null);
        PetPackageCommand = new RelayCommand(OpenPetPackage, null);
        AvatarCommand = new RelayCommand(OpenAvatar, null);

        RoleCommand = new RelayCommand(OpenRole, null);
        ArmorCommand = new RelayCommand(OpenArmor, null);
        PetCommand = new RelayCommand(OpenPet, null);
        PetLockCommand = new RelayCommand(PetLockTip, null);
        ImprintCommand = new RelayCommand(OpenImprint, null);
        MissionCommand = new RelayCommand(OpenMission, null);
        AchivementCommand = new RelayCommand(OpenAchivement, null);
        SignCommand = new RelayCommand(OpenSign, null);
        MailBoxCommand = new RelayCommand(OpenMailBox, null);
        SettingCommand = new RelayCommand(OpenSetting, null);
        StoryNodeCommand = new RelayCommand(OpenStory, null);
        TimerDropsCommand = new RelayCommand(OpenDrops, null);
        EndlessCommand = new RelayCommand(OpenEndless, null);
        ShopCommand = new RelayCommand(OpenShop, null);
        VIPCommand = new RelayCommand(OpenVIP, null);
        EndlessLockCommand = new RelayCommand(EndlessLockTip, null);
        MoreGameCommand = new RelayCommand(MoreGame, null);

        FeedbackCommand = new RelayCommand(() =>
        {
            MessageBoxManager.Instance.Open("FeedbackMessageBox", new MessageBoxManager.MessageBoxArgs());
        }, null);
    }

    /// <summary>
    /// Runs each time the MainMenuPanel state is entered. It shows the main menu and character
    /// model groups, hides the role and weapon scenes, and switches to the MainMenuCharacter
    /// camera.
    /// </summary>
    public void EnterPanel()
    {
        GameMainMenuModelManager modelManager = GameMainMenuModelManager.GetInstance();
        modelManager.ActiveModelGroup("MainMenuScene", true);
        modelManager.ActiveModelGroup("RoleScene", false);
        modelManager.ActiveModelGroup("WeaponScene", false);
        modelManager.ActiveModelGroup("CharacterModel", true);

        MainMenuCameraGroupManager cameraManager = MainMenuCameraGroupManager.GetInstance();
        cameraManager.ActiveSingleCamera("MainMenuCharacter");
        // The effect is stopped before it is started again, so re-entering the panel restarts the
        // camera move from its beginning.
        CameraEffectManager.GetInstance().StopEffect("MoveToTargetEffect");
        CameraEffectManager.GetInstance().StartEffect("MoveToTargetEffect", cameraManager.enterMainMenuArgs);

        CharacterCustomManager.GetInstance().InitAllModels();
        CharacterCustomManager.GetInstance().ActiveModel(CustomizationGroup.RolePanel);
        CharacterCustomManager.GetInstance().ActivePetModel(CustomizationPosition.PetLeft, true);
        CharacterCustomManager.GetInstance().ActivePetModel(CustomizationPosition.PetRight, true);
        EnableIndicateFinger = false;
        // The personality animation trigger is set one frame later, after the models activated
        // above have had a frame.
        StartCoroutine(DelayFrameExecute(DelayPlayRoleAnimation));
    }

    public void ExitPanel()
    {
        EnableIndicateFinger = false;
    }

    private void DelayPlayRoleAnimation()
    {
        GameMainMenuModelManager modelManager = GameMainMenuModelManager.GetInstance();
        if (modelManager != null)
        {
            modelManager.SetModelAnimatorTrigger("CharacterModel", "PlayPersonality");
        }
    }

    /// <summary>
    /// Waits exactly one frame before invoking the callback; a null callback makes it a plain
    /// one-frame wait.
    /// </summary>
    private IEnumerator DelayFrameExecute(System.Action callback)
    {
        yield return null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Selections for the second position are ignored; a successful selection for any other
    /// position refreshes the bound Phrase.
    /// </summary>
    private void OnReplySelectCharacterEvent(SelectionResult result, SelectPetPosition slot)
    {
        if (slot == SelectPetPosition.SecondPosition)
        {
            return;
        }
        if (result == SelectionResult.Success)
        {
            NotifyPropertyChanged("Phrase");
        }
    }

    #region OpenCommand

    private void OpenRole()
    {
        PlayConfirmAudio();
        // Raises the bound counter to 1 and returns it to 0, so views bound to ClickRoleButton see
        // the click while the stored value stays at zero. OpenArmor, OpenPet, OpenStory, OpenDrops
        // and OpenEndless follow the same pattern.
        ClickRoleButton += 1;
        ClickRoleButton = 0;
        ScreenManagerEx.Instance.PushState("RoleMenuPanel");
        if (TutorialGuideManagerZMCYB.Instance.CheckSatgeStateComplete(GuideStageType.CharacterPanel))
        {
        }
    }

    private void OnPackageExit()
    {
        TutorialGuideManagerZMCYB.Instance.UnlockingSystem = false;
    }

    private void OpenArmor()
    {
        PlayConfirmAudio();
        ClickWeaponButton += 1;
        ClickWeaponButton = 0;
        ScreenManagerEx.Instance.PushState("WeaponMenuPanel");
    }

    private void OpenAvatar()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("AvatarPanel");
    }

    #region SPet

    private void OpenPet()
    {
        PlayConfirmAudio();

        ClickPetButton += 1;
        ClickPetButton = 0;

        ScreenManagerEx.Instance.PushState("PetPanel");
    }

    /// <summary>
    /// The locked-feature toast is suppressed while the tutorial is unlocking a system;
    /// EndlessLockTip follows the same rule.
    /// </summary>
    private void PetLockTip()
    {
        if (TutorialGuideManagerZMCYB.Instance.UnlockingSystem)
        {
            return;
        }
        InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("PetLockText"));
    }

    #endregion SPet

    private void OpenImprint()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("ImprintPanel");
    }

    private void OpenMission()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("MissionPanel");
    }

    private void OpenAchivement()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("AchievementPanel");
    }

    private void OpenSign()
    {
        PlayConfirmAudio();
        MessageBoxManager.Instance.Open("SignInPanel", new MessageBoxManager.MessageBoxArgs());
    }

    private void OpenMailBox()
    {
        PlayConfirmAudio();
        MessageBoxManager.Instance.Open("MailBoxMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    private void OpenSetting()
    {
        PlayConfirmAudio();
        MessageBoxManager.Instance.Open("SettingMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    private void OpenStory()
    {
        PlayConfirmAudio();
        ClickChallengeButton += 1;
        ClickChallengeButton = 0;
        ScreenManagerEx.Instance.PushState("GameStoryPanel");
    }

    #region CollectGachaBox

    private void OpenDrops()
    {
        PlayConfirmAudio();
        ClickTimeBoxButton += 1;
        ClickTimeBoxButton = 0;
        ScreenManagerEx.Instance.PushState("TimerDropsPanel");
    }

    #endregion CollectGachaBox

    #region Endless

    private void OpenEndless()
    {
        PlayConfirmAudio();
        ClickEndlessButton += 1;
        ClickEndlessButton = 0;
        ScreenManagerEx.Instance.PushState("EndlessPanel");
    }

    private void EndlessLockTip()
    {
        if (TutorialGuideManagerZMCYB.Instance.UnlockingSystem)
        {
            return;
        }
        InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("EndlessModelLock"));
    }

    #endregion Endless

    private void OpenShop()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("ShopPanel");
    }

    private void OpenVIP()
    {
        PlayConfirmAudio();
        ScreenManagerEx.Instance.PushState("VIPPanel");
    }

    private void OpenStarPackage()
    {
        PlayConfirmAudio();
        PopManager.Instance.PopItemWithNoramlState(PackageCategoryFlag.SIBCharacterBundle, null, null);
    }

    private void OpenPetPackage()
    {
        PlayConfirmAudio();
        PopManager.Instance.PopItemWithNoramlState(PackageCategoryFlag.SPetBundle, null, null);
    }

    #endregion OpenCommand

    #region UnityAudioEffect

    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    #endregion UnityAudioEffect

    #region HintLogic

    /// <summary>
    /// Only one hint timer runs at a time: a new call cancels the pending one and starts counting
    /// its own duration from now.
    /// </summary>
    public void EnableCharacterPackageIndicate(float duration)
    {
        if (indicateTask != null)
        {
            StopCoroutine(indicateTask);
        }
        indicateTask = StartCoroutine(WaitPopCharacterIndicate(duration));
    }

    /// <summary>
    /// After the delay the finger is shown only if no tutorial is active at that moment, not at the
    /// moment the timer started.
    /// </summary>
    private IEnumerator WaitPopCharacterIndicate(float delta)
    {
        yield return new WaitForSeconds(delta);
        if (TutorialGuideManagerZMCYB.Instance.CheckTutorialEnabled())
        {
            EnableIndicateFinger = false;
        }
        else
        {
            EnableIndicateFinger = true;
        }
    }

    #endregion HintLogic

    #region GameExit

    /// <summary>
    /// Platform callback for the exit decision: quits on true, and in both cases re-enables Escape
    /// handling.
    /// </summary>
    private void OnGameExit(bool quit)
    {
        if (quit)
        {
            Application.Quit();
        }
        pressEscapeKey = false;
    }

    /// <summary>
    /// Platform request to show our own exit confirmation; the answer arrives in
    /// CustomGameExitCallback.
    /// </summary>
    private void OnShowGameExit()
    {
        MessageBoxManager.MessageBoxArgs customArgs = new MessageBoxManager.MessageBoxArgs();
        customArgs.titleText = GameDataSet.GetHintText("GameExit_Title_Text");
        customArgs.messageText = GameDataSet.GetHintText("GameExit_Message");
        customArgs.resultCallback = CustomGameExitCallback;
        MessageBoxManager.Instance.Open("GameExitMessagebox", customArgs);
    }

    /// <summary>
    /// Returns true when Escape has been used up here. With the event system inactive it does
    /// nothing; with a panel above the start state it pops that one panel. It returns false only on
    /// the start state, which lets GameExit go on to the platform exit.
    /// </summary>
    private bool CheckScreenPanelStack()
    {
        if (!InstanceManager.Instance.eventSystem.activeInHierarchy)
        {
            return true;
        }
        if (ScreenManagerEx.Instance.GetPeekStateName() != ScreenManagerEx.Instance.startState)
        {
            ScreenManagerEx.Instance.PopState();
            return true;
        }
        return false;
    }

    private void GameExit()
    {
        if (CheckScreenPanelStack())
        {
            return;
        }
        UCServiceProvider.Instance.ExitGame();
    }

    private void CustomGameExitCallback(MessageBoxResult result)
    {
        if (result == MessageBoxResult.Yes)
        {
            Application.Quit();
        }
        pressEscapeKey = false;
    }

    #endregion GameExit

    private void MoreGame()
    {
    }

    #region Mask

    public void StartMask()
    {
        if (timeoutTask != null)
        {
            return;
        }
        MessageBoxManager.Instance.Open("MaskMessageBox", new MessageBoxManager.MessageBoxArgs());
        // Schedules StopMaskTask after maskTimeout seconds, so the mask closes even if nobody
        // calls StopMaskTask.
        timeoutTask = Gravity.DravoRo.TimeService.Instance.CreateScheduledAction(StopMaskTask, System.TimeSpan.FromSeconds(maskTimeout));
        Gravity.DravoRo.TimeService.Instance.StartTask(timeoutTask);
    }

    /// <summary>
    /// Can be called early or by the timer; clearing timeoutTask lets the next StartMask open a new
    /// mask.
    /// </summary>
    public void StopMaskTask()
    {
        MessageBoxManager.Instance.Close("MaskMessageBox", true);
        if (timeoutTask != null)
        {
            Gravity.DravoRo.TimeService.Instance.StopTask(timeoutTask);
            timeoutTask = null;
        }
    }

    #endregion Mask

    /// <summary>
    /// Only resuming (pause false) is reported to the server, as a BackGame ad view.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            ClientService.Instance.ServerService.ViewAd(AdCategory.BackGame);
        }
    }

    #region AutoRestore[IAP]

    private void AutoRestorePurcharse()
    {
    }

    #endregion AutoRestore[IAP]
}
