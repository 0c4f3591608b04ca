/*
 * Runs the intro through a hierarchical state machine with four states: Idle, Stand, TurnBack and
 * Move. Awake builds the states, starts in Idle, hides the UI and event system and turns off input
 * and skill updates, and the first Update places the player, the runner camera and the portals.
 * StartIntroSequence, hooked to GameInitialized when playOnStart is set, enters Stand. Stand hands
 * off to TurnBack and then Move when their timers end. Move runs until EndIntroSequence returns to
 * Idle, restores the UI and input, and destroys this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// 过场动画
/// </summary>
public class SequenceSimulator : MonoBehaviour
{
    class IdleState : State<SequenceSimulator>
    {
        public IdleState(SequenceSimulator owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        { }
    }

    class StandState : State<SequenceSimulator>
    {
        private Timer timer;
        private bool portalEnabled;
        private bool actionEnabled;
        public StandState(SequenceSimulator owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // The timer length is read once here, so later changes to standDuration do not affect
            // this state.
            timer = new Timer(owner.standDuration, false);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.Play("Idle", 0);
            // The player faces backwards at the start, rotated 180 degrees around Y. TurnBackState
            // later rotates it to face forward.
            owner.player.transform.localRotation = Quaternion.Euler(0, 180, 0);

            portalEnabled = false;
            actionEnabled = false;
        }

        public override void Update()
        {
            timer.Update();
            
            if (timer.IsEnd)
            {
                hsm.ChangeState("TurnBackState", true);
            }

            // Each flag makes its action fire once per entry into the state, on the first frame
            // the timer's Exceed check holds for actionPoint or portalChangePoint.
            if(!actionEnabled && timer.Exceed(owner.actionPoint))
            {
                actionEnabled = true;
                PlayerController.Instance.TurnAround();
            }

            if (!portalEnabled && timer.Exceed(owner.portalChangePoint))
            {
                portalEnabled = true;
                owner.enterDoorEffect.Play("ScaleIn", 0);

            }
        }
    }

    class TurnBackState : State<SequenceSimulator>
    {
        private Timer timer;

        public TurnBackState(SequenceSimulator owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.turnBackDuration, false);
        }

        public override void OnEnter()
        {
            timer.Reset();
        }

        public override void Update()
        {
            timer.Update();
            // Each frame lerps from the rotation set on the previous frame, so the turn does not
            // run at constant angular speed. OnExit snaps to identity so the player ends exactly
            // forward.
            owner.player.transform.localRotation =Quaternion.Lerp(owner.player.transform.localRotation, Quaternion.Euler(0, 0, 0), timer.NormalizedTime);
            if (timer.IsEnd)
            {
                hsm.ChangeState("MoveState", true);
            }
        }

        public override void OnExit()
        {
            owner.player.transform.localRotation = Quaternion.identity;
        }
    }

    class MoveState : State<SequenceSimulator>
    {
        private float moveSpeed;
        public MoveState(SequenceSimulator owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {

            owner.animator.Play("Null", 1);
            owner.animator.Play("Run", 0);

            // Speed starts at passagewayMoveSpeed and is mirrored into PlayerController.MoveSpeed
            // each frame.
            PlayerController.Instance.MoveSpeed = owner.passagewayMoveSpeed;
            moveSpeed = owner.passagewayMoveSpeed;
        }

        public override void Update()
        {
                // Speed grows by acceleration per second. For example, passagewayMoveSpeed 5 and
                // acceleration 2 give 7 after one second.
                moveSpeed += owner.acceleration * Time.deltaTime;
                Vector3 moveForward = owner.player.transform.forward * Time.deltaTime * moveSpeed;

                PlayerController.Instance.MoveSpeed = moveSpeed;
                // The vertical part is replaced by one frame of gravity rather than accumulated,
                // pushing the CharacterController downward at a steady rate each frame.
                moveForward.y = Physics.gravity.y * Time.deltaTime;
                owner.player.characterController.Move(moveForward);
        }
    }

    public CharacterAnimatorController animator;
    public PortalController portalController;
    public PortalController portalBController;
    public Transform pointCamera;
    public Transform startPoint;
    public Animator enterDoorEffect;

    public float moveSpeed;
    public float passagewayMoveSpeed;
    public float standDuration;
    public float turnBackDuration;

    public bool playOnStart;
    public float acceleration;
    public float portalChangePoint;
    public float actionPoint;

    public List<string> actionList;
    public bool enableDebug;

    private HierarchicalStateMachine hsm;
    private PlayerController player;

    private bool waitPlayerInit;

    private GameObject gameGUI;
    private static SequenceSimulator instance;
    private EventSystem eventSystem;

    /// <summary>
    /// Falls back to a scene search when no instance is stored. Awake stores this object and
    /// OnDisable clears it.
    /// </summary>
    public static SequenceSimulator Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<SequenceSimulator>();
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        hsm = new HierarchicalStateMachine(enableDebug, this.gameObject);
        List<IState> states = new List<IState>();
        states.Add(new IdleState(this, hsm));
        states.Add(new StandState(this, hsm));
        states.Add(new TurnBackState(this, hsm));
        states.Add(new MoveState(this, hsm));
        hsm.Init(states, "IdleState");

        if (animator == null)
        {
            // Without an assigned animator, the player's customization animator is used, and the
            // states play Idle and Run on it.
            animator = PlayerController.Instance.customization.animatorController;
        }

        player = PlayerController.Instance;

        if (playOnStart)
        {
            LevelStateMachine.GetInstance().GameInitialized += StartIntroSequence;
        }

        if (eventSystem == null)
        {
            eventSystem = FindObjectOfType<EventSystem>();
        }

        GameGUIInstance ggInstance = GameGUIInstance.Instance;
        if (gameGUI == null && ggInstance != null)
        {
            gameGUI = ggInstance.uiCamera.gameObject;
        }

        if (gameGUI != null)
        {
            gameGUI.SetActive(false);
        }
        // The UI and event system stay off until EndIntroSequence switches them back on.
        eventSystem.gameObject.SetActive(false);

        //禁用EnableInput
        GameInput.Instance.EnableInput = false;
        PlayerController.Instance.skillManager.StartUpdateSkill = false;
    }

    void OnDisable()
    {
        instance = null;
    }

    void Update()
    {
        // The flag marks setup as done. Setup runs on the first Update rather than in Awake, and
        // gameGUI is fetched again here in case GameGUIInstance was not available during Awake.
        if(!waitPlayerInit)
        {
            waitPlayerInit = true;

            if (gameGUI == null && GameGUIInstance.Instance != null)
            {
                gameGUI = GameGUIInstance.Instance.uiCamera.gameObject;
                gameGUI.SetActive(false);
            }

            PreparePlayer();
            portalBController.portalB = ChunkManager.Instance.portalEnterNode;
        }

        hsm.Update();
    }

    void PreparePlayer()
    {
        PlayerController.Instance.OnSignal(IntroMessage.GameStartIntroStart);

        // Portal A follows the player, and both portals share the camera under the runner camera's
        // pivot. The pivot takes pointCamera's local pose before BeginPortal starts.
        portalController.portalA = player.transform;

        player.transform.position = startPoint.position;

        Transform runnerPivot = RunnerCamera.Instance.pivotNode;
        runnerPivot.transform.localPosition = pointCamera.transform.localPosition;
        runnerPivot.transform.localRotation = pointCamera.transform.localRotation;

        RunnerCamera.Instance.transform.position = startPoint.position;

        portalController.mainCamera = RunnerCamera.Instance.pivotNode.GetComponentInChildren<Camera>();
        portalBController.mainCamera = portalController.mainCamera;
        portalController.BeginPortal();
    }

    public void StartIntroSequence()
    {
        hsm.ChangeState("StandState", true);
    }

    public void EndIntroSequence()
    {
        PlayerController.Instance.OnSignal(IntroMessage.GameStartIntroEnd);
        CameraEffectManager.GetInstance().StartResumeCamera();
        // Returning to Idle stops MoveState's movement before the object is destroyed.
        hsm.ChangeState("IdleState", true);

        if (playOnStart)
        {
            LevelStateMachine.GetInstance().isIntroEnd = true;
        }

        gameGUI.SetActive(true);
        eventSystem.gameObject.SetActive(true);

        LevelManager levelManager = LevelManager.Instance;
        // Boss levels keep input off and disable battle targets, while other levels re-enable
        // input, matching the cutscene controller's exit.
        if (levelManager && levelManager.levelType == LevelType.BossLevel)
        {
            GameInput.Instance.EnableInput = false;
            if (GameGUIInstance.Instance)
            {
                GameGUIInstance.Instance.SetEnableBattleTargets(false);
            }
        }
        else
        {
            GameInput.Instance.EnableInput = true;
        }

        //激活地图
        MiniMapController mapController = MiniMapController.Instance;
        if (mapController && playOnStart)
        {
            mapController.InitHintPointsDistance();
        }

        PlayerController.Instance.skillManager.StartUpdateSkill = true;
        // Destroying the object triggers OnDisable, which clears the static instance.
        Destroy(gameObject);
    }
}
