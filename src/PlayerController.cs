/*
 * Runs the player character of a lane runner. A HierarchicalStateMachine of nested State classes
 * decides what the character is doing. Update reads input, ticks the machine, and then moves the
 * CharacterController along the current spline through LaneLocomotion. States share controller
 * fields rather than calling each other: disableLocomotion, applyJumpMovement with
 * jumpConfig.jumpMovement, ignoreUpdateMoveSpeed, applyOverridePosition and MoveSpeed. Because of
 * this, what a state's OnEnter sets, its OnExit must undo. Hits arrive through Damage, the front
 * block sensor and Kill, lower attributeConfig.HP and lead into hurt, crash, knock-back or dead
 * states. Dead then chooses between Revive, a relay or ability AutoRevive, or a paused wait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FluffyUnderware.Curvy;
using Gravity.DataBinding;
using Gravity.DravoRo;

public partial class PlayerController : MonoBehaviour, IDamageable, ICameraTarget, ICollideMessageReceiver, IHsmUser
{
    #region Types
    /// <summary>
    /// Cause of the latest death, set by obstacles, Kill and Damage. DeadState stops following the
    /// character's position when it is FallDownCliff. Revive and AutoRevive treat FallDownCliff
    /// like a safe-point revive and route it through RevivingState.
    /// </summary>
    public enum DeadType
    {
        None,
        TakeDamage,
        KnockWall,
        KnockCan,
        KnockMoveCar,
        KnockBarrier,
        KnockIdleCar,
        FallDownCliff,
    }

    /// <summary>
    /// Drives UpdateMoveSpeed. Boost, RideRocket and Stop leave the speed untouched. SpeedUp
    /// accelerates until boostMoveSpeed and then turns into Boost. Normal eases back to
    /// moveSpeedBackup. Damage refuses every hit while the type is Boost or RideRocket.
    /// </summary>
    public enum PlayerMoveType
    {
        Normal,
        Boost,
        SpeedUp,
        RideRocket,
        Stop,
    }

    /// <summary>
    /// Reason hits are currently ignored. Effect can be replaced only through ChangeInvincibleType
    /// with isEffect true, so a timed grace cannot end an item's invincibility. When a Revive or
    /// ShieldEffect grace runs out, the timer is rebuilt with the default invincibleTime.
    /// </summary>
    public enum InvincibleType
    {
        None,
        Normal,
        Revive,
        Effect,
        ShieldEffect,
    }

    /// <summary>
    /// Side WallRunFadeState drifts toward. With None, that state leaves horizontalOffset
    /// untouched.
    /// </summary>
    public enum ComboWallRunDirection
    {
        None,
        Left,
        Right,
    }

    /// <summary>
    /// Kind of recovery Dead has chosen. Normal means none has been used yet. AbilityRevive is set
    /// on the ability path. RelayRevive is set when a secondary character takes over. Revive sets
    /// it back to Normal.
    /// </summary>
    public enum ReviveState
    {
        Normal,
        AbilityRevive,
        RelayRevive,
    }
    #endregion

    #region Inspector
    [Header("Components")]
    public LaneLocomotion locomotion;
    public CustomizationController customization;
    public TimeScaleController hurtTimeScaleController;
    public TimeScaleController goalZoneScaleController;
    public TimeScaleController throwScaleController;
    public ComboController comboController;
    public PerfectAttackController perfectAttackController;
    public BoostController boostController;
    public AvailableTargets availableTargets;
    public PlayerConfig attributeConfig;
    public SkillManager skillManager;
    public CounterController counterController;
    public AttackController attackController;

    [Header("Sensor")]
    public SensorController blockSensor;
    public SensorController footSensor;
    public SensorController enemySensor;
    public SensorController footObstacleSensor;
    public LayerMask groundLayerMask;
    /// <summary>
    /// Speed band for the run animation parameter. Below x the value turns negative, and at y it
    /// reaches 1. See UpdateRunAnimationSpeed.
    /// </summary>
    public Vector2 speedRange;

    /// <summary>
    /// Seconds DeadState waits before calling Dead. reviveDuration below is the hold time of
    /// RevivingState and RevivingShowState.
    /// </summary>
    public float deadDuration;
    public float reviveDuration;
    /// <summary>
    /// Length of SpecialMoveState when StartSpeedUp flagged it as a boss battle acceleration. Other
    /// speed zones have no timed end inside that state.
    /// </summary>
    public float bossBattleAccelerationTime = 2f;
    public float reviveSnapDuration = 0.5f;
    public float victoryDuration = 1f;
    public float victoryView = 1f;
    public float showTime = 2.5f;
    public float victoryAudioFade = 3f;

    public float counterAttackDuration = 2f;
    public float hintDuration = 2f;
    /// <summary>
    /// Default grace after a hit. Revives, the throw skill and the end of flight use
    /// reviveInvincibleTime instead.
    /// </summary>
    public float invincibleTime = 0.5f;
    public float reviveInvincibleTime = 2f;
    /// <summary>
    /// Passed to ReviveController together with autoReviveSpan, which becomes the length of its
    /// revive window.
    /// </summary>
    public int maxReviveCount = 4;
    public float autoReviveSpan = 4f;

    /// <summary>
    /// Air lane switches allowed before landing. The check is switchCount &lt;= airSwitchMaxCount,
    /// so a value of 2 admits switches at counts 0, 1 and 2, which is three switches in total.
    /// </summary>
    public int airSwitchMaxCount = 2;
    public bool enableAirJump;
    public float cameraLookForwardDistance = 6;

    /// <summary>
    /// Random gap in seconds between idle emotion animations in IdleState, with x as the minimum
    /// and y as the maximum.
    /// </summary>
    public Vector2 emotionTimeRange = new Vector2(5, 10);

    /// <summary>
    /// CharacterController center used while the gaint effect is active and during DeadState.
    /// rollingConfig.srcCenter restores the normal one.
    /// </summary>
    public Vector3 gaintCenter;
    /// <summary>
    /// When false, the MoveSpeed setter forces the locomotion speed to zero, whatever value is
    /// assigned.
    /// </summary>
    public bool enableMove;

    [Header("ParticleSystem")]
    public ParticleSystem hitFx;
    public ParticleSystem boostFx;
    public ParticleSystem runFx;
    public ParticleSystem sliceFx;
    public ParticleSystem airAttackFx;
    public ParticleSystem handFx;
    public ParticleSystem collideFx;
    public ParticleSystem collideHitFx;
    public Transform engineFx;
    public ParticleSystem leftFootFx;
    public ParticleSystem rightFootFx;
    public ParticleSystem landedFx;
    public ParticleSystem wallRunRightFx;
    public ParticleSystem wallRunLeftFx;
    public ParticleSystem glideFx;
    public ParticleSystem normalGlideFx;
    public ParticleSystem springJumplandedFx;
    public ParticleSystem collectFx;
    public ParticleSystem skillChargeFx;

    [Header("Config")]
    public MoveConfig moveConfig;
    public CrachConfig crashConfig;
    public JumpConfig jumpConfig;
    public AirJumpConfig airJumpConfig;
    public AirAttackConfig airAttackConfig;
    public SliceAttackConfig sliceConfig;
    public ImpactConfig impactConfig;
    public RollingConfig rollingConfig;
    public BossDizzyBattleConfig dizzyBattleConfig;
    public FlyingConfig engineConfig;
    public WallRunConfig wallRunConfig;
    public CounterDeadConfig counterDeadConfig;
    public KnockConfig knockConfig;
    public RelayReviveConfig relayReviveConfig;

    [Header("CameraArgs")]
    public CameraRotateEffect.RotateCameraArgs victoryCameraArgs;
    public CameraRotateEffect.RotateCameraArgs deadCameraArgs;
    public CameraRotateAroundEffect.RotateAroundArgs rotateAroundArgs;
    public CameraRotateEffect.RotateCameraArgs huntingCameraArgs;

    public CameraRotateEffect.RotateCameraArgs wallRunLeftArgs;
    public CameraRotateEffect.RotateCameraArgs wallRunRightArgs;

    /// <summary>
    /// Sideways camera focus shift applied by OnSwitchEnd on edge lanes. It is positive when there
    /// is no left lane and negative when there is no right lane.
    /// </summary>
    public float laneFocusX = 0.5f;

    /// <summary>
    /// Local offset of the camera target. The lane shift is added to it before it is converted to
    /// world space in TargetPosition.
    /// </summary>
    public Vector3 focusOffset;

    [Header("Debug")]
    public int windowID = 1;
    public Rect windowRect = new Rect(10, 10, 500, 100);

    public bool enableDebug;
    public bool enableIntro;
    #endregion

    #region Action
    /// <summary>
    /// Invoked near the end of every Update, after the transform has moved and the timers have
    /// ticked.
    /// </summary>
    public Action OnPositionUpdate;
    #endregion

    #region Operable Variables
    /// <summary>
    /// Swaps left and right input in Update and HandleStepEnd. Hunting and gaint set it, and the
    /// revive paths clear it.
    /// </summary>
    internal bool revertInput;
    /// <summary>
    /// Item whose effect Revive applies on a normal revive. Set by ReviveWithProp.
    /// </summary>
    internal GamePropManager.ReviveItem pendingProp;
    internal CharacterFlickerController flickerController;

    #endregion

    #region External Refs
    /// <summary>
    /// Absorbs one hit. Damage, FrontTriggerEnter and Kill consume it, replace the grace timer with
    /// its invicinbleTime and then set it to null.
    /// </summary>
    internal ShieldEffect shieldEffect;
    #endregion

    #region Interal State
    internal CharacterController characterController;
    /// <summary>
    /// Bumper spline data read by SplineJumpState and SplineMoveState. Stored by DoSplineMove and
    /// DoSplineMoveDisableSwitchLane just before the forced state change.
    /// </summary>
    private SplineBumper.SplineMoveData splineMovedata;
    internal GameObject shadow;
    internal ParticleSystem victoryFx;
    private PlayerMoveType moveType;
    internal bool tutorialMode;
    /// <summary>
    /// Running travelled distance. CalculateDistance and the safe-point revives add to it, and the
    /// start intro recomputes it from the spline.
    /// </summary>
    internal float calculatedDistance;
    #endregion

    #region Private State
    private HierarchicalStateMachine hsm;
    private List<IState> debugStates;
    /// <summary>
    /// Move buffered during a step, jump or slide. HandleStepEnd, HandleJumpEnd and HandleSlideEnd
    /// consume it, and each clears it afterwards.
    /// </summary>
    private GameInput.VirtualButton pendingMove;
    /// <summary>
    /// Normal running speed, taken in Start after the MoveSpeed setter. States and UpdateMoveSpeed
    /// return to it.
    /// </summary>
    private float moveSpeedBackup;
    private Timer invincibleTimer;
    private InvincibleType invincibleType;
    /// <summary>
    /// Air lane switches since the last landing. IdleState, SpringIdleState and AirAttackFallState
    /// reset it to zero on entry.
    /// </summary>
    private int switchCount;
    private DeadType deadType;
    private bool isSliceAttacking;
    /// <summary>
    /// Set once by OnTouchGround after a fall begins. The jump states clear it when they turn on
    /// the foot sensor.
    /// </summary>
    private bool touchGround;
    private bool inGaint;
    /// <summary>
    /// Makes UpdateTransform return at once, so the current state can move or hold the transform by
    /// itself.
    /// </summary>
    private bool disableLocomotion;
    /// <summary>
    /// Grounded value stored at the end of the previous Update. IsGrounded needs both this and the
    /// current value, so a single frame of contact does not count.
    /// </summary>
    private bool groundedFlag;
    private bool previousIsCounter;
    /// <summary>
    /// When true, UpdateTransform takes jumpConfig.jumpMovement as this frame's vertical step
    /// instead of using gravity.
    /// </summary>
    private bool applyJumpMovement;
    private bool isHuntingState;
    /// <summary>
    /// Makes KnockBackState play BackCrash instead of CollideMoveCar. Cleared when that state
    /// exits.
    /// </summary>
    private bool willBackCrash;
    private Animator currentEngineAnimator;
    private bool reviveWithSafePoint;
    /// <summary>
    /// Replaces gravitySpeed in UpdateTransform while it is non-zero. Jump ends set it from the
    /// curve's end tangent, and IdleState clears it.
    /// </summary>
    private float verticalSpeed;
    /// <summary>
    /// moveConfig.moveSpeed captured in Start. Spring run and gaint run at this speed.
    /// </summary>
    private float baseMoveSpeed;
    /// <summary>
    /// Set when the boss becomes dizzy while the player is dead. RevivingState and
    /// RevivingPositionSnapState then enter PrepareDizzyBattleState when they finish.
    /// </summary>
    private bool pendingPrepareDizzyBattle;
    /// <summary>
    /// Requests a magnet effect when RevivingShowState exits. Set by Revive.
    /// </summary>
    private bool needMagnetEffect;
    /// <summary>
    /// Bumper move that arrived while another was running. SplineJumpState starts it when its
    /// spline reaches the end.
    /// </summary>
    private SplineBumper.SplineMoveData pendingSplineMove;
    private PlayerStateEffect gaintStateEffect;
    private bool isDead;
    private bool isGlideState;
    private float distance;
    private bool isBossBattleAcceleration;
    /// <summary>
    /// Stops UpdateMoveSpeed from easing the speed while a state sets the speed itself.
    /// </summary>
    private bool ignoreUpdateMoveSpeed;
    private bool ignoreUpdateAnimationSpeed;
    private bool skillLocked;
    /// <summary>
    /// Suppresses the LeftEdge and RightEdge triggers that play when a lane switch is refused.
    /// </summary>
    private bool disableEdgeAnimation;
    private bool previousIsJumping;
    private bool fpsModeEnabled;
    /// <summary>
    /// Spline taken from an obstacle. NormalRevive searches it instead of the current spline, and
    /// RevivingState clears it on exit.
    /// </summary>
    private CurvySpline overrideReviveSpline;
    /// <summary>
    /// Direction handed to the safe-segment search. FrontTriggerEnter revives at once when an
    /// obstacle sets it negative.
    /// </summary>
    private int reviveDirection;
    /// <summary>
    /// Camera target while applyOverridePosition is set, so the camera stays on the death spot or
    /// follows a sinking body.
    /// </summary>
    private Vector3 deadOverridePosition;
    private bool applyOverridePosition;
    private ReviveController reviveController;
    /// <summary>
    /// True from AutoRevive until the next Revive. While set, Dead does not revive straight away
    /// through the revive window.
    /// </summary>
    private bool autoRevive;
    /// <summary>
    /// Extra time scale accumulated by SpeedUpByDistance.
    /// </summary>
    private float currentTimeScale;
    private HuntingCar huntingCar;
    private Renderer[] renders;
    private ReviveState reviveState;
    private HintViewModel hintViewModel;
    private PlayerInputExtention inputExtention;
    private GameInput.VirtualButton pendingInput;
    /// <summary>
    /// Lifetime of pendingInput. GetInput drops the input on the frame this timer runs out.
    /// </summary>
    private Timer inputTimer;

    /// <summary>
    /// Seconds double tap stays disabled after hunting ends.
    /// </summary>
    private const float DisableDoubleTapDuration = 0.5f;
    #endregion

    #region Safe Mode
    /// <summary>
    /// Preset revive point. RelayViewState and RevivingState move onto it and then set it to null,
    /// so it is used once.
    /// </summary>
    internal CurvySplineSegment safeSegment;
    #endregion

    #region Animation
    private Animator mainAnimator;
    internal CharacterAnimatorController animator;
    private AnimatorStateController animatorStateController;
    #endregion

    #region Enum
    /// <summary>
    /// Animator tag hashes. Start pairs them with layers: Roll and Jump with layer 1, Hit with
    /// layer 6, and the attack tags with layer 5.
    /// </summary>
    private static readonly int RollTagHash = Animator.StringToHash("Roll");
    private static readonly int HurtTagHash = Animator.StringToHash("Hit");
    private static readonly int JumpTagHash = Animator.StringToHash("Jump");
    private static readonly int AttackTagHash = Animator.StringToHash("Attack");
    private static readonly int ThrowTaghash = Animator.StringToHash("Throw");
    private static readonly int AirAttackTagHash = Animator.StringToHash("AirAttack");
    private static readonly int BossCounterAttackTagHash = Animator.StringToHash("BossCounterAttack");
    #endregion

    #region Config Class
    /// <summary>
    /// Jump tuning plus runtime values shared by the jump states and UpdateTransform. jumpMovement
    /// is the height step for the current frame. jumpStartHeight is the height where the jump
    /// began, which the camera holds during JumpState.
    /// </summary>
    [Serializable]
    public class JumpConfig
    {
        /// <summary>
        /// Ground distance below which the camera follows the jump height instead of holding
        /// jumpStartHeight.
        /// </summary>
        public float heightDelta = 0.5f;
        public AnimationCurve curve;
        public float jumpTime;
        public float waitTime;
        /// <summary>
        /// Normalized jump time at which the rise ends, the foot sensor turns on and landing is
        /// accepted.
        /// </summary>
        public float upPercentage;
        public float height;
        /// <summary>
        /// Longest ray TargetPosition casts downward while looking for ground during a jump.
        /// </summary>
        public float maxGroundDetect = 10f;

        internal float jumpMovement;
        internal float jumpStartHeight;
        internal float airAttackHeight;

        public JumpConfig()
        {
            // The default curve eases from 0 to 1 with flat ends. Its last inTangent is therefore
            // zero, so a jump ending on it gives no verticalSpeed override.
            curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }

    [Serializable]
    public class AirJumpConfig
    {
        public AnimationCurve curve;

        public float duration;
        public float scaleY;
        public float inputDetectionTime;

        public AirJumpConfig()
        {
            duration = 1.0f;
            scaleY = 1.0f;
            curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }

    [Serializable]
    public class AirAttackConfig
    {
        /// <summary>
        /// The constructor runs after the field initializers and sets fallDuration to 1 and scaleY
        /// to 1, so a new instance starts with those values.
        /// </summary>
        public float fallDuration = 0.5f;
        public float upPercentage = 0.3f;
        public float prepareDuration = 0.5f;
        public float forwardOffset = 1.0f;

        public AnimationCurve comboCurve;
        public float scale;

        public AnimationCurve curve;
        public float scaleY;
        public float inputDetectionTime;

        /// <summary>
        /// Locked indicator that the pre-air states chase and AirAttackFallState damages.
        /// </summary>
        internal Indicator currentTarget;
        /// <summary>
        /// Straight-line height between jump start and target during PreAirComboState. comboCurve
        /// is added on top of it.
        /// </summary>
        internal float comboSnapHeight;
        internal float snapHeight;
        /// <summary>
        /// Target's current height, refreshed every frame by the pre-air states and used as the
        /// base of the fall curve.
        /// </summary>
        internal float maxHeight;

        public AirAttackConfig()
        {
            fallDuration = 1.0f;
            scaleY = 1.0f;
            curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }
    }

    [Serializable]
    public class ImpactConfig
    {
        public float minHeight;
        public float speed;
        public AttackBox attackBox;
        public GameObject fxPrefab;

        public ImpactConfig()
        {
            minHeight = 2f;
            // Negative, so it points downward.
            speed = -15f;
        }
    }

    /// <summary>
    /// Slide settings together with the collider shapes saved in Start. SlideState shrinks the
    /// colliders on entry, and its OnExit restores srcCenter, srcHeight, frontSrcSize and
    /// frontSrcCenter.
    /// </summary>
    [Serializable]
    public class RollingConfig
    {
        public float slideGravity;
        public float duration;
        public float delayAttack;

        public ParticleSystem slideFx;

        public float colliderHeight;
        public Vector3 colliderCenter;

        public AttackBox attackBox;
        public SensorController attackSensor;

        internal Vector3 srcCenter;
        internal float srcHeight;

        internal Vector3 frontSrcSize;
        internal Vector3 frontSrcCenter;

        /// <summary>
        /// Enemies currently in the front enemy sensor, kept without duplicates. SlideState forces
        /// a perfect attack when any of them is preparing an attack.
        /// </summary>
        internal List<IEnemy> currentTartgets = new List<IEnemy>();
        internal List<IEnemy> pendingList = new List<IEnemy>();
    }

    [Serializable]
    public class SpecialMoveConfig
    {
        public float duration;
        public Vector3 maxSpeed;
        public GameObject fx;
    }

    [Serializable]
    public class KnockConfig
    {
        /// <summary>
        /// viewportPosition plus offset gives a viewport point. KnockBackState converts it to world
        /// space and then subtracts positionOffset.
        /// </summary>
        public Vector3 viewportPosition;
        public Vector3 offset;

        public Vector3 positionOffset;

        public float upDuration;
        public float airHoldDuration;
        public float downFallDuration;
        public float downAcceleration;
    }

    [Serializable]
    public class CrachConfig
    {
        public CameraRotateEffect.RotateCameraArgs collideCanArgs;
        public float nromalCrashDuration = 2;
        public float canColliderDuration = 4;
    }

    [Serializable]
    public class BossDizzyBattleConfig
    {
        public float duration;
        public BossEnemy bossTarget;
        public float tauntDuration = 2;
        public float offset = 3;
    }

    [Serializable]
    public class MoveConfig
    {
        public CurvySpline spline;
        /// <summary>
        /// Mirror of the locomotion speed; the MoveSpeed setter writes it on every assignment.
        /// </summary>
        public float moveSpeed;
        public float huntingBoostSpeed = 25f;
        public float boostMoveSpeed;
        public float forwardAcceleration;
        public float gravitySpeed;
        public float impactSpeed;
        public float waitTime;
        public float switchDuration;
        /// <summary>
        /// Step time after which UpdatePendingMove starts buffering a follow-up input.
        /// </summary>
        public float switchInputDetectTime;
        public float counterMoveSpeed = 5f;
        public float gaintAnimationSpeed = 0.5f;
        public AnimationCurve glideJumpCurve;
        public float glideSideMoveHeight = 1f;

        /// <summary>
        /// Seconds a pressed direction stays pending before GetInput drops it.
        /// </summary>
        public float inputTTL;

        public RandomAnimationConfig[] emotionConfig;
        public float maxSpeedScale = 1.5f;


        /// <summary>
        /// Speed SpecialMoveState holds every frame. Set by StartSpeedUp.
        /// </summary>
        internal float accelerationZoneSpeed;
    }

    [Serializable]
    public class SliceAttackConfig
    {
        public float sliceAttackDuration = 0.2f;
        public float sliceAttackDelay = 0.1f;
    }

    [Serializable]
    public class FlyingConfig
    {
        public float flyingMaxHeight = 5f;
        public float prepareDuration = 1f;

        public float carPrepareDuration = 2f;
        public float carMoveSpeed;
        public float carStartSpeed = 50;

        public float flyEngineMoveSpeed;
        /// <summary>
        /// x is engineFx's local z at the start of PrepareFlyState and y its local z at the end.
        /// </summary>
        public Vector2 fxOffset = new Vector2(-0.7f, -0.9f);

        /// <summary>
        /// Height PrepareFlyState ramps up. UpdateTransform adds it during PrepareFlyState and
        /// FlyingState.
        /// </summary>
        internal float flyingHeight;
        internal Vector3 carLocalPositionBake;
        internal GameObject spriteShadow;
    }

    [Serializable]
    public class WallRunConfig
    {
        public float offset = 0.5f;
        /// <summary>
        /// Lerp factor per second used to ease horizontalOffset back. At 10 and 60 fps, each frame
        /// removes about a sixth of the remaining offset.
        /// </summary>
        public float smoothSpeed = 10f;
        public float wallRunDuration;
        public float wallDetectionTime;
        public float wallRunHeight;
        public AnimationCurve heightCurve;
        public float switchDuration = 0.7f;

        public float horizontalSpeed = 5f;
        public float maxWallRunFadeDuration = 1f;

        /// <summary>
        /// Counted down by UpdateSensorTimer while the matching IsWall flag is set. Below zero the
        /// flag clears and an active wall run falls.
        /// </summary>
        internal float leftSideWallTimer;
        internal float rightSideWallTimer;

        internal bool leftSideIsWall;
        internal bool rightSideIsWall;

        /// <summary>
        /// Sideways push that UpdateTransform adds along transform.right. IdleState and FallState
        /// ease it back to zero.
        /// </summary>
        internal float horizontalOffset;

        internal Collider leftWall;
        internal Collider rightWall;

        internal float startY;
        internal bool previousIsWallRun;

        internal ComboWallRunDirection wallRunDirection = ComboWallRunDirection.None;
    }
    [Serializable]
    public class CounterDeadConfig
    {
        public float duration;
        public float downSpeed;
    }

    [Serializable]
    public class RelayReviveConfig
    {
        public float relayViewDuration = 1.0f;
        public float disableViewPoint = 1.0f;
        public float jumpInDuration = 0.5f;
        public Vector3 startOffset;
        public float heightScale;
        public AnimationCurve curve;
        public ParticleSystem landFx;
        public float playFxPoint;

        /// <summary>
        /// Lane point the relay character lands on. TargetPosition also returns it as the camera
        /// target while RelayViewState runs.
        /// </summary>
        internal Vector3 targetPosition;
    }
    #endregion

    #region States

    /// <summary>
    /// Holds the character in place while the intro plays by making UpdateTransform skip.
    /// </summary>
    private class IntroState : State<PlayerController>
    {
        public IntroState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }
    }

    /// <summary>
    /// Grounded running. Keeps the run or glide effects on, eases the wall-run offset back, plays
    /// random emotion animations and falls after two ungrounded frames.
    /// </summary>
    private class IdleState : State<PlayerController>
    {
        bool lastGround;
        private Timer motionTimer;

        float lastHorizontalOffset;
        public IdleState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            motionTimer = new Timer();
        }
        public override void OnEnter()
        {
            // Starting as true gives a grace frame: the character must be off the ground for two
            // consecutive Updates before FallState is entered.
            lastGround = true;
            owner.switchCount = 0;

            // Clears layer 1, where the jump and roll animations play.
            owner.animator.Play("Null", 1, 0);

            lastHorizontalOffset = owner.wallRunConfig.horizontalOffset;

            if (owner.isGlideState)
            {
                ParticleSystemPlayHelper.PlayFx(owner.glideFx, true);
                ParticleSystemPlayHelper.PlayFx(owner.runFx, false);
                CameraEffectManager.GetInstance().StartScreenEffect("Speedline", true);
                owner.animator.Play("Glide", 0, 0);
            }
            else
            {
                ParticleSystemPlayHelper.PlayFx(owner.glideFx, false);
                ParticleSystemPlayHelper.PlayFx(owner.runFx, true);
                ResetMotionTimer();
            }
            if (owner.inGaint)
            {
            }

            // Drops any leftover landing speed, so UpdateTransform returns to plain gravity.
            owner.verticalSpeed = 0;

            owner.disableLocomotion = false;
        }

        private void ResetMotionTimer()
        {
            // With the default range of 5 to 10, the next emotion plays between 5 and 10 seconds
            // from now.
            motionTimer.Duration = UnityEngine.Random.Range(owner.emotionTimeRange.x, owner.emotionTimeRange.y);
            motionTimer.Reset();
        }

        public override void Update()
        {
            // Also checks the previous frame's grounded value, so one frame off the ground, such
            // as on a small edge, does not start a fall.
            if (!owner.characterController.isGrounded && !lastGround)
            {
                hsm.ChangeState(typeof(FallState).Name, true);
            }

            var wallRunConfig = owner.wallRunConfig;
            // Snaps to exactly zero once the offset is within 0.001, because the Lerp alone would
            // only keep shrinking it.
            if (!MathUtility.Approximately(wallRunConfig.horizontalOffset, 0, 0.001f))
            {
                wallRunConfig.horizontalOffset = Mathf.Lerp(wallRunConfig.horizontalOffset, 0, wallRunConfig.smoothSpeed * Time.deltaTime);
            }
            else
            {
                wallRunConfig.horizontalOffset = 0;
            }

            if (!owner.inGaint && !owner.isGlideState)
            {
                motionTimer.Update();
                // During boost the emotion is skipped but the timer is not reset. The ended timer
                // therefore fires on the first frame after boost stops.
                if (motionTimer.IsEnd && !owner.inGaint && !owner.boostController.BoostEnabled)
                {
                    var randomConfig = RandomAnimationConfig.GetRandomAnimationConfig(owner.moveConfig.emotionConfig);
                    owner.animator.SetTrigger(randomConfig.animationTriggerName);
                    ResetMotionTimer();
                }
            }

            lastGround = owner.characterController.isGrounded;
        }

        public override void OnExit()
        {
            ParticleSystemPlayHelper.PlayFx(owner.glideFx, false);
            ParticleSystemPlayHelper.PlayFx(owner.runFx, false);
            if (owner.isGlideState)
            {
                CameraEffectManager.GetInstance().StartScreenEffect("Speedline", false);
            }

            if (GameAudioManager.GetInstance())
            {
            }
        }
    }

    /// <summary>
    /// Step to the left lane. The step waits waitTime, requests one lane switch, buffers new input
    /// after switchInputDetectTime and hands off through HandleStepEnd when the timer ends. It also
    /// carries slice-attack bookkeeping and, while gliding, a small jump arc.
    /// </summary>
    private class StepLeftState : State<PlayerController>
    {
        Timer timer;
        private float attackAnimationTime;
        private bool damageEnabled;
        private bool attackAnimationEnabed;
        Timer delayAttackTimer;
        Indicator attackTarget;
        bool sliceState;
        float lastHeight;
        bool flag;
        public StepLeftState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // The durations are read again in OnEnter, so config changes made after construction
            // still take effect.
            timer = new Timer(owner.moveConfig.switchDuration);
            delayAttackTimer = new Timer(owner.sliceConfig.sliceAttackDelay);
        }

        public override void OnEnter()
        {
            flag = false;

            timer.Reset();
            delayAttackTimer.Reset();

            timer.Duration = owner.moveConfig.switchDuration;
            owner.locomotion.switchDuration = owner.moveConfig.switchDuration;

            // In gaint the step animation plays at gaintAnimationSpeed; otherwise at normal speed.
            if (owner.inGaint)
                owner.animator.SetFloat("AnimationSpeed", owner.moveConfig.gaintAnimationSpeed);
            else
                owner.animator.SetFloat("AnimationSpeed", 1);

            if (owner.isGlideState)
            {
                // Layer 3 carries the step animation. The glide variant also turns on
                // jumpMovement, so UpdateGlideSideMoveJumpMovement can lift the character along
                // the glide curve.
                owner.animator.Play("Glide_Move_L", 3, 0);
                lastHeight = owner.transform.position.y;
                owner.applyJumpMovement = true;
            }
            else
            {
                owner.animator.Play("Move_L", 3, 0);
            }
            sliceState = false;
            if (GameAudioManager.GetInstance())
            {
            }
            // Clears layer 6, which Start binds to the Hit tag.
            owner.animator.Play("Null", 6);
        }

        public override void OnExit()
        {
            attackTarget = null;
            // Leaves no buffered move, slice flag or jump movement for the next state, and puts
            // the run pose back.
            owner.ResetPendingMove();
            owner.IsSliceAttacking = false;
            owner.SyncMoveAnimation();
            owner.applyJumpMovement = false;
            owner.locomotion.switchDuration = owner.moveConfig.switchDuration;
            ParticleSystemPlayHelper.PlayFx(owner.handFx, false);
            if (!attackAnimationEnabed && sliceState)
            {
                owner.animator.ResetTrigger("PreAttackLeft");
                owner.animator.Play("Null", 5, 0);
            }

            // Lets the attack controller re-evaluate its target now that the step is over.
            owner.attackController.ForceRefreshAttack();
        }

        public override void Update()
        {
            timer.Update();

            UpdateSlice();

            if(owner.IsGlideState)
            {
                owner.UpdateGlideSideMoveJumpMovement(timer.NormalizedTime, ref lastHeight);
            }

            // flag limits SwitchLane to a single request per step.
            if (!flag && timer.Exceed(owner.moveConfig.waitTime))
            {
                flag = true;
                owner.locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
            }

            if (timer.Exceed(owner.moveConfig.switchInputDetectTime))
            {
                owner.UpdatePendingMove();
            }

            // The step also ends early when a slice target exists and is no longer valid.
            if (timer.IsEnd || (attackTarget != null && !attackTarget.CheckTargetValid()))
            {
                owner.HandleStepEnd();
            }
        }

        /// <summary>
        /// Runs only while slice attacking and until damage has been dealt. After the attack
        /// trigger, delayAttackTimer waits sliceAttackDelay and then damages the locked target from
        /// the left.
        /// </summary>
        void UpdateSlice()
        {
            if (!owner.IsSliceAttacking)
               return;

            if (damageEnabled)
                return;

            if (!attackAnimationEnabed)
            {
                if (sliceState && timer.Exceed(attackAnimationTime))
                {
                    owner.animator.SetTrigger("Attack");
                    attackAnimationEnabed = true;
                }
            }

            if (attackAnimationEnabed)
            {
                delayAttackTimer.Update();
                if (delayAttackTimer.Exceed(owner.sliceConfig.sliceAttackDelay) && !damageEnabled)
                {
                    damageEnabled = true;
                    if (attackTarget != null)
                    {
                        owner.availableTargets.OnDamageTarget(attackTarget.slicableTarget.CurrentPosition, InputDirectionType.Left);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirror of StepLeftState for the right lane. It uses the Move_R animations and deals
    /// Right-direction slice damage.
    /// </summary>
    private class StepRightState : State<PlayerController>
    {
        Timer timer;
        Timer delayAttackTimer;
        Indicator attackTarget;
        private float attackAnimationTime ;
        bool damageEnabled;
        bool attackAnimationEnabed;
        bool sliceState;
        float lastHeight;

        bool flag;
        public StepRightState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.moveConfig.switchDuration);
            delayAttackTimer = new Timer(owner.sliceConfig.sliceAttackDelay);
        }

        public override void OnEnter()
        {
            flag = false;
            timer.Reset();
            delayAttackTimer.Reset();

            timer.Duration = owner.moveConfig.switchDuration;
            owner.locomotion.switchDuration = owner.moveConfig.switchDuration;

            if (owner.inGaint)
                owner.animator.SetFloat("AnimationSpeed", owner.moveConfig.gaintAnimationSpeed);
            else
                owner.animator.SetFloat("AnimationSpeed", 1);

            if(owner.isGlideState)
            {
                owner.animator.Play("Glide_Move_R", 3, 0);
                lastHeight = owner.transform.position.y;
                owner.applyJumpMovement = true;
            }
            else
            {
                owner.animator.Play("Move_R", 3, 0);
            }

            sliceState = false;
            if (GameAudioManager.GetInstance())
            {
            }
            owner.animator.Play("Null", 6);
        }

        public override void OnExit()
        {
            attackTarget = null;
            owner.ResetPendingMove();
            owner.IsSliceAttacking = false;
            owner.SyncMoveAnimation();
            owner.applyJumpMovement = false;
            owner.locomotion.switchDuration = owner.moveConfig.switchDuration;
            ParticleSystemPlayHelper.PlayFx(owner.handFx, false);
            if (!attackAnimationEnabed && sliceState)
            {
                owner.animator.ResetTrigger("PreAttackRight");
                owner.animator.Play("Null", 5, 0);
            }

            owner.attackController.ForceRefreshAttack();

        }

        public override void Update()
        {
            timer.Update();
            UpdateSlice();

            if (owner.IsGlideState)
            {
                owner.UpdateGlideSideMoveJumpMovement(timer.NormalizedTime, ref lastHeight);
            }

            if (!flag && timer.Exceed(owner.moveConfig.waitTime))
            {
                flag = true;
                owner.locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
            }

            if (timer.Exceed(owner.moveConfig.switchInputDetectTime))
            {
                owner.UpdatePendingMove();
            }

            if (timer.IsEnd || (attackTarget != null && !attackTarget.CheckTargetValid()))
            {
                owner.HandleStepEnd();
            }
        }

        /// <summary>
        /// Same slice sequence as the left step, except that here the attack trigger also needs a
        /// target.
        /// </summary>
        void UpdateSlice()
        {
            if (!owner.IsSliceAttacking) 
                return;

            if (damageEnabled)
                return;
            if (!attackAnimationEnabed && attackTarget != null)
            {
                if (sliceState)
                {
                    if(timer.Exceed(attackAnimationTime))
                    {
                        owner.animator.SetTrigger("Attack");
                        attackAnimationEnabed = true;
                    }
                }
            }

            if(attackAnimationEnabed)
            {
                delayAttackTimer.Update();
                if (delayAttackTimer.Exceed(owner.sliceConfig.sliceAttackDelay) && !damageEnabled)
                {
                    damageEnabled = true;
                    owner.availableTargets.OnDamageTarget(attackTarget.slicableTarget.CurrentPosition, InputDirectionType.Right);
                }
            }
        }
    }

    /// <summary>
    /// Brief airborne phase after a wall run. The character plays the jump pose and slides toward
    /// wallRunDirection. It enters the matching wall run state when that side reports a wall.
    /// Otherwise, after maxWallRunFadeDuration, it goes to Idle or Fall.
    /// </summary>
    private class WallRunFadeState : State<PlayerController>
    {
        Timer timer;

        public WallRunFadeState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.wallRunConfig.maxWallRunFadeDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.Play("Jump", 1, 0);
            // Only the jump step is cleared; applyJumpMovement is not set here, so gravity drives
            // the height.
            owner.jumpConfig.jumpMovement = 0;
        }

        public override void Update()
        {
            timer.Update();
            var wallRunConfig = owner.wallRunConfig;
            switch (wallRunConfig.wallRunDirection)
            {
                case ComboWallRunDirection.Left:
                    if (wallRunConfig.leftSideIsWall)
                    {
                        wallRunConfig.previousIsWallRun = true;
                        hsm.ChangeState("WallRunLeftState", true);
                    }
                    else
                    {
                        // Moving left lowers horizontalOffset, which UpdateTransform applies along
                        // transform.right. At horizontalSpeed 5 and 60 fps, the offset changes by
                        // about 0.083 per frame.
                        wallRunConfig.horizontalOffset -= wallRunConfig.horizontalSpeed * Time.deltaTime;
                    }
                    break;
                case ComboWallRunDirection.Right:
                    if (wallRunConfig.rightSideIsWall)
                    {
                        wallRunConfig.previousIsWallRun = true;
                        hsm.ChangeState("WallRunRightState", true);
                    }
                    else
                    {
                        wallRunConfig.horizontalOffset += wallRunConfig.horizontalSpeed * Time.deltaTime;
                    }
                    break;
                default:
                    break;
            }

            if (timer.IsEnd)
            {
                // IsGrounded needs two grounded frames in a row; otherwise the fade ends in a
                // fall.
                if (owner.IsGrounded)
                {
                    hsm.ChangeState(typeof(IdleState).Name, true);
                }
                else
                {
                    hsm.ChangeState(typeof(FallState).Name, true);
                }
            }
        }

        public override void OnExit()
        {
            // Clears the direction so the next fade starts without one.
            owner.wallRunConfig.wallRunDirection = ComboWallRunDirection.None;
            owner.animator.Play("Null", 1, 0);
        }
    }

    /// <summary>
    /// Scripted tutorial slide. On entry it damages the locked indicator once, forced to perfect,
    /// then returns to Idle after rollingConfig.duration.
    /// </summary>
    private class TutorialSlideAttackState : State<PlayerController>
    {
        Timer timer;

        public TutorialSlideAttackState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.rollingConfig.duration);
        }

        public override void OnEnter()
        {
            timer.Reset();

            Indicator target = owner.availableTargets.CurrentLockedIndicator;
            if(owner.availableTargets && target != null)
            {
                // Forces the hit to count as perfect, so the tutorial step succeeds.
                target.mustPerfect = true;
                owner.availableTargets.OnDamageTarget(target.slicableTarget.CurrentPosition, InputDirectionType.Down);
            }

            owner.animator.SetTrigger("Slide");
            owner.animator.ResetTrigger("ExitSlide");

            ParticleSystemPlayHelper.PlayFx(owner.rollingConfig.slideFx, true);
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
        }

        public override void OnExit()
        {
            owner.animator.SetTrigger("ExitSlide");
            ParticleSystemPlayHelper.PlayFx(owner.rollingConfig.slideFx, false);
        }
    }

    private class RollFallState : State<PlayerController>
    {
        public RollFallState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
    }

    /// <summary>
    /// Low slide attack. It shrinks the CharacterController and block collider, enables the slide
    /// attack box with a damage roll that may be critical, and returns to Idle after
    /// rollingConfig.duration. OnExit restores the shapes saved in Start and the original damage.
    /// </summary>
    private class SlideState : State<PlayerController>
    {
        Timer timer;

        BoxCollider blockCollider;

        bool isMustPerfect;
        float coinNumber;
        bool isCriticalDamage;

        float originalDamagePoint;

        #region State Impl
        public SlideState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.rollingConfig.duration);
            blockCollider = owner.blockSensor.GetComponent<BoxCollider>();

            // Subscribed once at construction; DamagedTarget stays attached for the lifetime of
            // this state object.
            owner.rollingConfig.attackBox.DamageEvent += DamagedTarget;
        }

        public override void OnEnter()
        {
            timer.Reset();

            owner.characterController.height = owner.rollingConfig.colliderHeight;
            owner.characterController.center = owner.rollingConfig.colliderCenter;

            {
                // Halves both the height and the center of the block box. A box of height 2
                // centered at 1, spanning 0 to 2, becomes height 1 centered at 0.5, spanning 0 to
                // 1.
                Vector3 size = blockCollider.size;
                size.y *= 0.5f;
                blockCollider.size = size;
                size = blockCollider.center;
                size.y *= 0.5f;
                blockCollider.center = size;
            }

            owner.rollingConfig.attackBox.SetEnable(true);
            owner.rollingConfig.attackBox.enableTargetCheck = true;
            owner.animator.SetTrigger("Slide");
            owner.animator.ResetTrigger("ExitSlide");

            {
                // CheckCriticalDamage may change damagePoint through ref. The unmodified value is
                // kept so OnExit can restore it, which stops a critical roll from carrying over to
                // the next slide.
                float damagePoint = owner.rollingConfig.attackBox.damage.damagePoint;
                originalDamagePoint = damagePoint;
                isCriticalDamage = GameDataSourceModel.CheckCriticalDamage(ref damagePoint);
                owner.rollingConfig.attackBox.damage.damagePoint = damagePoint;
            }

            bool hasTargetPreparing = false;
            // Any enemy in front that is winding up an attack turns this slide into a perfect
            // attack.
            foreach (var target in owner.rollingConfig.currentTartgets)
            {
                if(target != null && target.IsPreparingAttack)
                {
                    hasTargetPreparing = true;
                    break;
                }
            }

            var data = GameData.Instance.DataSource;
            // coinNumber receives the ability's coin value and is used later in DamagedTarget.
            isMustPerfect = CheckMustPerfect(ref coinNumber);
            if (hasTargetPreparing || isMustPerfect)
            {
                owner.perfectAttackController.SetPerfectAttack();
            }

            owner.animator.ResetTrigger("ExitSlide");

            ParticleSystemPlayHelper.PlayFx(owner.rollingConfig.slideFx, true);

            if (GameAudioManager.GetInstance())
            {
            }
        }

        public override void OnExit()
        {
            owner.ResetPendingMove();

            // Disables the box and clears EnemyCheckList, so the next slide starts with an empty
            // list.
            owner.rollingConfig.attackBox.SetEnable(false);
            owner.rollingConfig.attackBox.enableTargetCheck = false;
            owner.rollingConfig.attackBox.EnemyCheckList.Clear();
            owner.animator.SetTrigger("ExitSlide");
            ParticleSystemPlayHelper.PlayFx(owner.rollingConfig.slideFx, false);

            owner.characterController.height = owner.rollingConfig.srcHeight;
            owner.characterController.center = owner.rollingConfig.srcCenter;
            blockCollider.size = owner.rollingConfig.frontSrcSize;
            blockCollider.center = owner.rollingConfig.frontSrcCenter;

            owner.rollingConfig.attackBox.damage.damagePoint = originalDamagePoint;
            if (GameAudioManager.GetInstance())
            {
            }
            // Clears the flag HandleInputDown set when the slide interrupted a jump; while it is
            // set, UpdateTransform falls at impactSpeed.
            owner.previousIsJumping = false;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }


        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false when GameData is missing. Otherwise reports whether the ForwardPerfectCoin
        /// ability is present and writes its value into coinNumber.
        /// </summary>
        bool CheckMustPerfect(ref float coinNumber)
        {
            if (GameData.Instance == null)
                return false;

            var data = GameData.Instance.DataSource;
            var result = data.CheckHasAbility(ModifyDataType.ForwardPerfectCoin, ref coinNumber);
            return result;
        }

        #endregion

        #region Event Handle

        /// <summary>
        /// Attack box callback for each enemy hit. It adds the enemy to EnemyCheckList, shows a
        /// critical marker when the slide rolled a critical, and updates the enemy's slide task.
        /// With the perfect-coin ability it also adds coins, and pays gold only if that enemy is
        /// now dead.
        /// </summary>
        private void DamagedTarget(GameObject other)
        {
            var viewModel = TaskViewModel.Instance;
            var baseEnemy = other.GetComponent<IEnemy>();
            var enemy = baseEnemy as IDamageable;
            owner.rollingConfig.attackBox.EnemyCheckList.Add(enemy);
            if (isCriticalDamage && ScoreAddController.Instance)
            {
                ScoreAddController.Instance.EnableCriticalItem();
            }

            if (GameAudioManager.GetInstance())
            {
                if(isCriticalDamage)
                {
                }
            }

            if (baseEnemy != null)
            {
                baseEnemy.UpdateSlideTask();
            }

            if (!isMustPerfect || GameData.Instance == null)
                return;
            // The cast truncates, so 2.7 coins show as 2, while the gold uses CalculateFloatGold
            // on the full value.
            ScoreAddController.Instance.AddCoinItem((int)coinNumber);

            var data = GameData.Instance.DataSource;
            if(baseEnemy != null && baseEnemy.IsDead)
                GameData.Instance.GoldNumber += GameData.CalculateFloatGold(coinNumber);
        }
        #endregion
    }

    /// <summary>
    /// Middle stage of a knock-back. With speed zero and locomotion off, the character hangs for
    /// airHoldDuration and then goes to KnockFallState.
    /// </summary>
    private class KnockAirState : State<PlayerController>
    {
        Timer timer;

        public KnockAirState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.knockConfig.airHoldDuration);

        }

        public override void OnEnter()
        {
            // Item effects are removed as the death sequence continues.
            ItemEffectManager.Instance.DeadRemove();
            owner.MoveSpeed = 0;
            timer.Reset();
            owner.disableLocomotion = true;
            owner.applyOverridePosition = true;
        }

        public override void OnExit()
        {
            owner.applyOverridePosition = false;
        }

        public override void Update()
        {
            timer.Update();
            if(timer.IsEnd)
            {
                hsm.ChangeState(typeof(KnockFallState).Name, true);
            }
        }
    }

    /// <summary>
    /// Final drop of a knock-back. The fall speed grows by downAcceleration per second and is
    /// applied through the CharacterController; after downFallDuration, Dead is called.
    /// </summary>
    private class KnockFallState : State<PlayerController>
    {
        Timer timer;

        float downSpeed;

        public KnockFallState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.knockConfig.downFallDuration);
        }

        public override void OnEnter()
        {
            owner.MoveSpeed = 0;
            timer.Reset();
            downSpeed = 0;
            owner.applyOverridePosition = true;
        }

        public override void OnExit()
        {
            owner.applyOverridePosition = false;
        }

        public override void Update()
        {
            timer.Update();
            var knockConfig = owner.knockConfig;

            // Downward motion needs a negative acceleration. At -20, the speed is -10 after half a
            // second, which moves about 0.17 per frame at 60 fps.
            downSpeed += knockConfig.downAcceleration * Time.deltaTime;

            Vector3 movement = new Vector3(0, downSpeed * Time.deltaTime, 0);

            owner.characterController.Move(movement);
            if (timer.IsEnd)
            {
                owner.Dead();
            }
        }
    }

    /// <summary>
    /// First stage of a knock-back. HP drops to zero, the character turns by the camera pivot's
    /// local rotation, and it slides for upDuration toward a point fixed in the camera's viewport
    /// before entering KnockAirState.
    /// </summary>
    private class KnockBackState : State<PlayerController>
    {
        Timer timer;

        Vector3 targetPosition;
        public KnockBackState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.knockConfig.upDuration);
        }

        public override void OnEnter()
        {
            owner.attributeConfig.HP = 0;
            owner.applyOverridePosition = true;
            owner.MoveSpeed = 0;
            timer.Reset();
            owner.disableLocomotion = true;
            // Camera target stays at the spot of the hit while the body is thrown.
            owner.deadOverridePosition = owner.transform.position;

            if(owner.isHuntingState || owner.willBackCrash)
            {
                owner.animator.SetTrigger("BackCrash");
            }
            else
            {
                owner.animator.SetTrigger("CollideMoveCar");
            }


            var cameraTransform = CameraEffectManager.GetInstance().cameraPivot;
            var cameraRotation = cameraTransform.localRotation.eulerAngles;
            // When the character faces away from the camera pivot, the Euler angles are negated so
            // the added turn still matches the camera.
            if(Vector3.Dot(owner.transform.forward, cameraTransform.forward) < 0)
            {
                cameraRotation = -cameraRotation;
            }
            owner.transform.rotation *= Quaternion.Euler(cameraRotation); 
        }

        public override void OnExit()
        {
            owner.applyOverridePosition = false;
            owner.willBackCrash = false;
            owner.isHuntingState = false;
        }

        public override void Update()
        {
            var knockConfig = owner.knockConfig;
            var camera = CameraEffectManager.GetInstance().mainCamera;

            // Recomputed every frame because the camera keeps moving.
            targetPosition = camera.ViewportToWorldPoint(knockConfig.offset + knockConfig.viewportPosition);
            targetPosition -= knockConfig.positionOffset;

            timer.Update();

            // Lerps from the current position by the normalized time, so the gap closes fully at
            // 1. At t = 0.5 the character covers half of what is left.
            var ratio = timer.NormalizedTime;
            Vector3 targetMovePosition = Vector3.Lerp(owner.transform.position, targetPosition, ratio);
            Vector3 movement = targetMovePosition - owner.transform.position;

            owner.characterController.Move(movement);

            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(KnockAirState).Name, true);
            }
        }
    }

    /// <summary>
    /// Death against an obstacle. It zeroes HP and speed, plays the collide animation with its
    /// camera effect and particles, sinks under gravity for canColliderDuration and then calls
    /// Dead.
    /// </summary>
    private class CrashState : State<PlayerController>
    {
        Timer timer;

        public CrashState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.crashConfig.canColliderDuration);
        }

        #region Override Methods
        public override void OnEnter()
        {
            ItemEffectManager.Instance.DeadRemove();
            owner.attributeConfig.HP = 0;
            timer.Reset();
            owner.deadOverridePosition = owner.transform.position;
            owner.animator.SetTrigger("CollideCan");
            CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", owner.crashConfig.collideCanArgs);
            // Snaps the camera to its target at once, with no easing.
            RunnerCamera.Instance.SnapToTarget();

            owner.MoveSpeed = 0;

            owner.applyOverridePosition = true;

            owner.disableLocomotion = true;
            ParticleSystemPlayHelper.PlayFx(owner.collideFx, true);
            ParticleSystemPlayHelper.PlayFx(owner.collideHitFx, true);

            ParticleSystemPlayHelper.PlayFx(owner.runFx, false);
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
            // Re-aligns rotation and locomotion with the position the body has sunk to.
            owner.transform.rotation = owner.locomotion.LocalRotation;
            owner.locomotion.SetPosition(owner.locomotion.CurrentSpline, owner.transform.position);
            ParticleSystemPlayHelper.PlayFx(owner.collideFx, false);
            owner.applyOverridePosition = false;
        }

        public override void Update()
        {
            timer.Update();
            Vector3 movement = new Vector3(0, owner.moveConfig.gravitySpeed, 0) * Time.deltaTime;
            owner.characterController.Move(movement);
            // The camera override follows the sinking body.
            owner.deadOverridePosition = owner.transform.position;
            if (timer.IsEnd)
            {
                owner.Dead();
            }
        }
        #endregion
    }

    /// <summary>
    /// Generic death. It stops movement, plays Crash with the death camera, and after deadDuration
    /// turns locomotion back on and calls Dead, which picks the revive path.
    /// </summary>
    private class DeadState : State<PlayerController>
    {
        public DeadState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.deadDuration);
        }

        Timer timer;

        public override void OnEnter()
        {
            ItemEffectManager.Instance.DeadRemove();
            owner.attributeConfig.HP = 0;
            owner.disableLocomotion = true;
            owner.animator.SetTrigger("Crash");
            timer.Reset();

            owner.MoveSpeed = 0;
            if(CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().ResumeCameraImmediately();
                CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", owner.deadCameraArgs);
            }

            // Moves the collider center to gaintCenter while dead; OnExit puts srcCenter back.
            owner.characterController.center = owner.gaintCenter;

            RunnerCamera.Instance.SnapToTarget();
            ParticleSystemPlayHelper.PlayFx(owner.runFx, false);
            ParticleSystemPlayHelper.PlayFx(owner.rollingConfig.slideFx, false);
            owner.applyOverridePosition = true;
        }

        public override void OnExit()
        {
            owner.characterController.center = owner.rollingConfig.srcCenter;
            owner.applyOverridePosition = false;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                // Dead can switch to another state; locomotion is enabled first so that state
                // starts with it on.
                owner.disableLocomotion = false;
                owner.Dead();
            }
            // gravitySpeed is a per-second speed, scaled by deltaTime here.
            Vector3 movement = new Vector3(0, owner.moveConfig.gravitySpeed, 0) * Time.deltaTime;
            owner.characterController.Move(movement);

            // For a cliff fall, the camera keeps the position Kill recorded instead of following
            // the drop.
            if(owner.deadType != DeadType.FallDownCliff)
                owner.deadOverridePosition = owner.transform.position;
        }
    }

    /// <summary>
    /// Ground jump driven by jumpConfig.curve. Each frame the curve height at the current point of
    /// jumpTime becomes a step for UpdateTransform. After upPercentage the foot sensor turns on.
    /// Landing then goes to Idle, and reaching the end hands off with the curve's end slope as the
    /// falling speed.
    /// </summary>
    private class JumpState : State<PlayerController>
    {
        private Timer timer;
        bool fallFlag;
        float lastHeight;

        public JumpState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.jumpConfig.jumpTime);
        }

        public override void OnEnter()
        {
            timer.Reset();

            var jumpConfig = owner.jumpConfig;
            jumpConfig.jumpStartHeight = owner.transform.position.y;
            jumpConfig.jumpMovement = 0;

            fallFlag = false;

            lastHeight = 0;

            // The foot sensor stays off during the rise so the take-off contact does not count as
            // a landing.
            owner.footSensor.SetEnable(false);

            owner.animator.Play("Null", 3, 0);
            owner.animator.Play("Jump", 1, 0);
            owner.animator.ResetTrigger("StartFall");
            owner.animator.ResetTrigger("ExitFall");
            owner.applyJumpMovement = true;


            {
                var audioManager = GameAudioManager.GetInstance();
                if (audioManager)
                {
                }
            }
        }

        public override void OnExit()
        {
            owner.footSensor.SetEnable(false);
            
            owner.ResetPendingMove();

            owner.animator.ResetTrigger("StartFall");
            owner.animator.SetTrigger("ExitFall");

            owner.applyJumpMovement = false;
        }

        public override void Update()
        {
            timer.Update();
            var normalizedTime = timer.NormalizedTime;
            // Only the change since the last frame is applied, so the total rise equals curve
            // value times height. With height 3 and the curve at 0.5, the character is 1.5 above
            // its start.
            float curveHeight = owner.jumpConfig.curve.Evaluate(normalizedTime) * owner.jumpConfig.height;
            owner.jumpConfig.jumpMovement = curveHeight - lastHeight;
            lastHeight = curveHeight;

            if (timer.NormalizedExceed(owner.jumpConfig.upPercentage) && !fallFlag)
            {
                owner.footSensor.SetEnable(true);
                owner.touchGround = false;
                fallFlag = true;
                owner.animator.SetTrigger("StartFall");
            }

            // Landing counts only after the rise, so the ground contact at take-off cannot end the
            // jump.
            if (owner.IsGrounded && timer.NormalizedExceed(owner.jumpConfig.upPercentage))
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
            else if(timer.IsEnd)
            {
                var jumpCurveKeys = owner.jumpConfig.curve.keys;
                // Turns the curve's last incoming slope into a falling speed, so the motion
                // continues after the curve ends. A flat last key gives zero, which
                // UpdateTransform treats as no override.
                owner.verticalSpeed = jumpCurveKeys[jumpCurveKeys.Length - 1].inTangent * owner.jumpConfig.height;
                owner.HandleJumpEnd();
            }
        }
    }

    /// <summary>
    /// Second jump in the air, entered only when enableAirJump is set. It plays Jump and then waits
    /// airJumpConfig.duration before HandleJumpEnd.
    /// </summary>
    private class AirJumpState : State<PlayerController>
    {
        private Timer timer;
        float startY;

        public AirJumpState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.airJumpConfig.duration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            startY = owner.transform.position.y;

            owner.animator.SetTrigger("Jump");
            owner.applyJumpMovement = true;

        }

        public override void OnExit()
        {
            owner.ResetPendingMove();
            owner.ResetAnimator(false);
            owner.applyJumpMovement = false;
        }

        public override void Update()
        {
            timer.Update();

            if (timer.IsEnd)
            {
                owner.HandleJumpEnd();
            }
        }
    }

    /// <summary>
    /// Closes in on the locked target for an air attack. The forward speed is chosen to cover the
    /// remaining distance minus forwardOffset in prepareDuration, but is never above the normal
    /// speed. Meanwhile the height eases up to the target's height.
    /// </summary>
    private class PreAirAttackState : State<PlayerController>
    {
        Timer timer;
        float lastHeight;

        public PreAirAttackState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.airAttackConfig.prepareDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            var airAttackConfig = owner.airAttackConfig;
            owner.jumpConfig.jumpStartHeight = owner.transform.position.y;
            owner.jumpConfig.jumpMovement = 0f;
            lastHeight = owner.transform.position.y;


            owner.animator.SetTrigger("PreAirAttack");
            var target = owner.availableTargets.CurrentLockedIndicator;
            airAttackConfig.currentTarget = target;

            float totalDistance = CurvySplineHelper.DistanceBetweenTarget(target.slicableTarget.Locomotion, owner.locomotion);
            float moveToDuration = owner.airAttackConfig.prepareDuration;
            // Example: a target 20 units away, an offset of 1 and a duration of 0.5 give a speed
            // of 38. If the normal speed is 15, the speed is capped at 15 and the timer stretched
            // to 19/15, about 1.27 seconds.
            owner.MoveSpeed = (totalDistance - airAttackConfig.forwardOffset) / moveToDuration;
            if(owner.MoveSpeed > owner.moveSpeedBackup)
            {
                owner.MoveSpeed = owner.moveSpeedBackup;
                timer.Duration = (totalDistance - airAttackConfig.forwardOffset) / owner.MoveSpeed;
            }

            owner.footSensor.SetEnable(false);

            owner.applyJumpMovement = true;
            // Keeps UpdateMoveSpeed from easing this chosen speed back.
            owner.ignoreUpdateMoveSpeed = true;

            float animationSpeed = 0f;
            // Lets availableTargets scale the wind-up animation to the final duration.
            owner.availableTargets.InitAirPreAttackAnimationSpeed(timer.Duration, out animationSpeed);
            owner.animator.SetFloat("PreAttackSpeed", animationSpeed);
        }

        public override void OnExit()
        {
            owner.applyJumpMovement = false;
            owner.ignoreUpdateMoveSpeed = false;
        }

        public override void Update()
        {
            timer.Update();
            var airAttackConfig = owner.airAttackConfig;
            // The target may move, so its height is read every frame.
            airAttackConfig.maxHeight = airAttackConfig.currentTarget.slicableTarget.CurrentPosition.y;
            var normalizedTime = timer.NormalizedTime;
            // t(2 - t) eases out. At t = 0.5 the character is 75% of the way up, and at 1 it
            // reaches the target height.
            normalizedTime = -normalizedTime * normalizedTime + 2.0f * normalizedTime;
            float curveHeight = Mathf.Lerp(owner.jumpConfig.jumpStartHeight, airAttackConfig.maxHeight, normalizedTime);
            owner.jumpConfig.jumpMovement = curveHeight - lastHeight;
            lastHeight = curveHeight;
            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(AirAttackFallState).Name, true);
            }
        }
    }

    /// <summary>
    /// Same approach as PreAirAttackState for a chained air attack. Here the height follows a
    /// straight line to the target plus comboCurve scaled by scale, which forms an arc over that
    /// line.
    /// </summary>
    private class PreAirComboState : State<PlayerController>
    {
        Timer timer;
        float lastHeight;

        public PreAirComboState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.airAttackConfig.prepareDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            var airAttackConfig = owner.airAttackConfig;

            owner.jumpConfig.jumpStartHeight = owner.transform.position.y;
            owner.jumpConfig.jumpMovement = 0;
            lastHeight = owner.transform.position.y;

            owner.animator.SetTrigger("PreAirAttack");
            var currentTarget = owner.availableTargets.CurrentLockedIndicator;
            airAttackConfig.currentTarget = currentTarget;

            float totalDistance = CurvySplineHelper.DistanceBetweenTarget(currentTarget.slicableTarget.Locomotion, owner.locomotion);
            float moveToDuration = owner.airAttackConfig.prepareDuration;
            owner.MoveSpeed = (totalDistance - airAttackConfig.forwardOffset) / moveToDuration;
            if(owner.MoveSpeed > owner.moveSpeedBackup)
            {
                owner.MoveSpeed = owner.moveSpeedBackup;
                timer.Duration = (totalDistance - airAttackConfig.forwardOffset) / owner.MoveSpeed;
            }

            // Starts the straight-line height at the current height; Update then moves it toward
            // the target.
            owner.airAttackConfig.comboSnapHeight = lastHeight;

            owner.footSensor.SetEnable(false);
            owner.applyJumpMovement = true;
            owner.ignoreUpdateMoveSpeed = true;
            float animationSpeed = 0f;
            owner.availableTargets.InitAirPreAttackAnimationSpeed(timer.Duration, out animationSpeed);
            owner.animator.SetFloat("PreAttackSpeed", animationSpeed);
        }

        public override void OnExit()
        {
            owner.applyJumpMovement = false;
            owner.ignoreUpdateMoveSpeed = false;
        }

        public override void Update()
        {
            timer.Update();
            var airAttackConfig = owner.airAttackConfig;
            airAttackConfig.maxHeight = airAttackConfig.currentTarget.slicableTarget.CurrentPosition.y;
            var normalizedTime = timer.NormalizedTime;
            airAttackConfig.comboSnapHeight = Mathf.Lerp(owner.jumpConfig.jumpStartHeight, airAttackConfig.maxHeight, normalizedTime);
            float curveHeight = airAttackConfig.comboCurve.Evaluate(normalizedTime) * airAttackConfig.scale + airAttackConfig.comboSnapHeight;
            owner.jumpConfig.jumpMovement = curveHeight - lastHeight;
            lastHeight = curveHeight;
            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(AirAttackFallState).Name, true);
            }
        }
    }

    /// <summary>
    /// Strike and descent. On entry it damages the locked target and restores the normal speed. It
    /// then follows airAttackConfig.curve, scaled by scaleY, above maxHeight for fallDuration
    /// before HandleJumpEnd.
    /// </summary>
    private class AirAttackFallState : State<PlayerController>
    {
        Timer timer;
        float lastHeight;

        public AirAttackFallState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.airAttackConfig.fallDuration);
        }


        public override void OnEnter()
        {
            var airAttackConfig = owner.airAttackConfig;
            timer.Reset();
            owner.jumpConfig.airAttackHeight = airAttackConfig.currentTarget.slicableTarget.CurrentPosition.y;
            owner.jumpConfig.jumpStartHeight = owner.transform.position.y;
            lastHeight = owner.jumpConfig.jumpStartHeight;

            owner.jumpConfig.jumpMovement = 0;
            owner.footSensor.SetEnable(true);
            owner.animator.SetTrigger("AirAttack");
            owner.availableTargets.OnDamageTarget(airAttackConfig.currentTarget.slicableTarget.CurrentPosition, InputDirectionType.Jump);

            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.SetMoveAnimationSpeed(0f);

            owner.applyJumpMovement = true;
            owner.touchGround = false;
            owner.footSensor.SetEnable(true);
            // Records the target height the fall curve is measured from.
            airAttackConfig.snapHeight = airAttackConfig.maxHeight;
            owner.switchCount = 0;
        }

        public override void Update()
        {
            timer.Update();

            AirAttackConfig airConfig = owner.airAttackConfig;

            float normalizedTime = timer.NormalizedTime;
            // Heights are absolute: the curve value times scaleY is added to maxHeight, and
            // lastHeight starts at the current height. The first step therefore moves from the
            // current height to the curve's starting point.
            float curveHeight = airConfig.curve.Evaluate(normalizedTime) * airConfig.scaleY + airConfig.maxHeight;
            owner.jumpConfig.jumpMovement = curveHeight - lastHeight;
            lastHeight = curveHeight;

            if (timer.IsEnd)
            {
                var jumpCurveKeys = owner.jumpConfig.curve.keys;
                // Uses the jump curve's end slope, scaled by this state's scaleY, as the falling
                // speed.
                owner.verticalSpeed = jumpCurveKeys[jumpCurveKeys.Length - 1].inTangent * airConfig.scaleY;
                owner.HandleJumpEnd();
            }
        }

        public override void OnExit()
        {
            owner.ResetPendingMove();
            ParticleSystemPlayHelper.PlayFx(owner.airAttackFx, false);
            owner.animator.Play("Null", 5);
            owner.applyJumpMovement = false;
        }
    }

    /// <summary>
    /// Rides a bumper spline at the speed stored in its HeightMetaData. In this state
    /// UpdateTransform places the character directly on the locomotion point. When locomotion
    /// leaves the spline it was entered on, the state hands off through HandleJumpEnd.
    /// </summary>
    private class SplineMoveState : State<PlayerController>
    {
        CurvySpline splineRef;
        float distance;
        public SplineMoveState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            owner.locomotion.SetPosition(owner.splineMovedata.splineData, owner.transform.position);
            distance = owner.splineMovedata.distance2Start;
            splineRef = owner.splineMovedata.splineData;
            // Coming out of a counter, the Fall pose is played on layer 1 instead of the ride
            // pose.
            if(owner.previousIsCounter)
            {
                owner.animator.Play("Fall", 1);
            }
            owner.ignoreUpdateAnimationSpeed = true;
            owner.customization.PlayBoostFx(true);
        }

        public override void Update()
        {
            if(owner.locomotion.CurrentSpline != splineRef)
            {
                owner.HandleJumpEnd();
            }

            // The HeightMetaData values are used as the move speed, sampled at the locomotion's
            // current TF.
            var speed = owner.locomotion.CurrentSpline.InterpolateMetadata<HeightMetaData, float>(owner.locomotion.CurrentTF);
            owner.MoveSpeed = speed;
        }

        public override void OnExit()
        {
            owner.SetMoveAnimationSpeed(0f);
            if (!owner.previousIsCounter)
            {
                owner.animator.Play("Null", 5);
            }
            else
            {
                owner.animator.Play("Null", 1);
            }

            owner.previousIsCounter = false;
            owner.ignoreUpdateAnimationSpeed = false;

            // Hands the distance taken from the spline data over to the travelled-distance
            // counter.
            owner.calculatedDistance = distance;
            owner.customization.transform.localRotation = Quaternion.identity;
            CameraEffectManager.GetInstance().StartResumeCamera();
            owner.customization.PlayBoostFx(false);
        }
    }

    /// <summary>
    /// Bumper jump along splineMovedata. Each frame tf advances by the metadata speed, the spline
    /// point is converted to world space, and its height becomes the jump step while its z gain
    /// sets the forward speed.
    /// </summary>
    private class SplineJumpState : State<PlayerController>
    {
        bool fallFlag;
        float lastHeight;

        public SplineJumpState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            fallFlag = false;
            owner.jumpConfig.jumpStartHeight = owner.transform.position.y;
            owner.jumpConfig.jumpMovement = 0;

            owner.animator.Play("BumperJump", 1, 0);
            owner.animator.ResetTrigger("StartFall");
            owner.animator.ResetTrigger("ExitFall");
            
            lastHeight = 0;
            var data = owner.splineMovedata.splineData;

            CurvySplineSegment start = data.ControlPoints[0];
            CurvySplineSegment end = data.ControlPoints[data.ControlPointCount-1];
            var dir = end.transform.position - start.transform.position;
            // Moves forward along the spline.
            owner.splineMovedata.direction = 1;

            owner.applyJumpMovement = true;
            owner.ignoreUpdateAnimationSpeed = true; 
            owner.disableEdgeAnimation = true;
        }

        public override void OnExit()
        {
            owner.ResetPendingMove();

            owner.animator.ResetTrigger("StartFall");
            owner.animator.SetTrigger("ExitFall");

            owner.SetMoveAnimationSpeed(0f);
            owner.splineMovedata.ResetSplineTF();
            owner.applyJumpMovement = false;
            owner.ignoreUpdateAnimationSpeed = false;
            owner.disableEdgeAnimation = false;
            owner.footSensor.SetEnable(false);
        }

        public override void Update()
        {

            var data = owner.splineMovedata.splineData;
            var moveData = owner.splineMovedata;
            float heightSpeed = data.InterpolateMetadata<HeightMetaData, float>(moveData.tf);

            float distance = heightSpeed * Time.deltaTime;
            // With Clamp, MoveBy stops tf at the end of the spline instead of wrapping.
            var position = data.MoveBy(ref moveData.tf, ref moveData.direction, distance, CurvyClamping.Clamp);

            position = data.transform.TransformPoint(position);


            float height = position.y;
            float forwardMovement = position.z - owner.transform.position.z;
            // Forward speed comes from the z change and is clamped between 0 and three times the
            // normal speed. It is skipped when deltaTime is near zero, to avoid dividing by it.
            if (!MathUtility.Approximately(Time.deltaTime, 0, 0.001f))
                owner.MoveSpeed = Mathf.Clamp(forwardMovement / Time.deltaTime, 0, 3 * owner.moveSpeedBackup);

            owner.jumpConfig.jumpMovement = height - lastHeight;
            lastHeight = height;

            // The foot sensor turns on at the first downward step.
            if (owner.jumpConfig.jumpMovement < 0 && !fallFlag)
            {
                owner.footSensor.SetEnable(true);
                owner.touchGround = false;
                fallFlag = true;
            }

            // Clamping makes tf reach exactly 1 at the end, so this equality test is met. A queued
            // bumper move starts straight away, forced past the in-jump check.
            if (moveData.tf == 1)
            {
                if(owner.pendingSplineMove != null)
                {
                    owner.DoSplineMove(owner.pendingSplineMove, true);
                }
                else
                {
                    owner.HandleJumpEnd();
                }
            }
        }
    }

    /// <summary>
    /// Airborne without a jump curve. Gravity in UpdateTransform brings the character down while
    /// the wall-run offset eases back, and grounded contact returns to Idle. Speed easing is paused
    /// meanwhile.
    /// </summary>
    private class FallState : State<PlayerController>
    {
        public FallState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetTrigger("StartFall");
            owner.animator.ResetTrigger("ExitFall");
            owner.ignoreUpdateMoveSpeed = true;
        }

        public override void OnExit()
        {
            owner.animator.ResetTrigger("StartFall");
            owner.animator.SetTrigger("ExitFall");
            owner.ignoreUpdateMoveSpeed = false;
        }

        public override void Update()
        {
            var wallRunConfig = owner.wallRunConfig;
            if (!MathUtility.Approximately(wallRunConfig.horizontalOffset, 0, 0.001f))
            {
                wallRunConfig.horizontalOffset = Mathf.Lerp(wallRunConfig.horizontalOffset, 0, wallRunConfig.smoothSpeed * Time.deltaTime);
            }
            else
            {
                wallRunConfig.horizontalOffset = 0;
            }

            if (owner.characterController.isGrounded)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
        }
    }

    /// <summary>
    /// Ground pound. It enables the foot sensor and waits for IsGrounded before sliding. While in
    /// this state, UpdateTransform falls at impactSpeed.
    /// </summary>
    private class ImpactState : State<PlayerController>
    {
        public ImpactState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.touchGround = false;
            owner.footSensor.SetEnable(true);

            owner.animator.ResetTrigger("JumpEnd");
            owner.animator.SetTrigger("JumpDown");
        }

        public override void OnExit()
        {
            owner.footSensor.SetEnable(false);
            owner.animator.SetTrigger("JumpEnd");
        }

        public override void Update()
        {
            if (owner.IsGrounded)
            {
                hsm.ChangeState(typeof(SlideState).Name, true);
            }
        }
    }

    /// <summary>
    /// Stands still for a boss taunt. Its timer triggers no exit, so the state lasts until
    /// something outside changes it.
    /// </summary>
    private class TauntState : State<PlayerController>
    {
        Timer timer;
        public TauntState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.dizzyBattleConfig.tauntDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.animator.Play("Idle", 0);
            owner.disableLocomotion = true;
        }

        public override void Update()
        {
            timer.Update();
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }
    }

    /// <summary>
    /// Lead-in to the dizzy boss battle. The character moves to the center lane at boostMoveSpeed,
    /// and the normal speed returns when the state exits.
    /// </summary>
    private class PrepareDizzyBattleState : State<PlayerController>
    {
        public PrepareDizzyBattleState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }


        public override void OnEnter()
        {
            owner.AutoSnapToCenter();
            owner.ResetAnimator(false);

            owner.MoveSpeed = owner.moveConfig.boostMoveSpeed;
            owner.ignoreUpdateMoveSpeed = true;
        }

        public override void OnExit()
        {
            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.ignoreUpdateMoveSpeed = false;
        }
    }

    /// <summary>
    /// Glide visuals only: pose, speed lines and glide particles. Movement is left to
    /// UpdateTransform.
    /// </summary>
    private class GlideState : State<PlayerController>
    {
        public GlideState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.Play("Glide", 0, 0);
            owner.ResetAnimator(false);

            if(CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartScreenEffect("Speedline", true);
            }

            ParticleSystemPlayHelper.PlayFx(owner.normalGlideFx, true);

            if (GameAudioManager.GetInstance())
            {
            }
        }

        public override void OnExit()
        {
            owner.animator.Play("Run", 0, 0);
            if(CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartScreenEffect("Speedline", false);
            }
            ParticleSystemPlayHelper.PlayFx(owner.normalGlideFx, false);


            if (GameAudioManager.GetInstance())
            {
            }
        }

        public override void Update()
        {

        }
    }

    /// <summary>
    /// Speed zone that holds accelerationZoneSpeed every frame. When it was started for a boss
    /// battle, the character centers and the state ends itself after bossBattleAccelerationTime.
    /// Otherwise EndSpeedUp or another state ends it.
    /// </summary>
    private class SpecialMoveState : State<PlayerController>
    {
        Timer timer;

        public SpecialMoveState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.bossBattleAccelerationTime);
        }

        public override void OnEnter()
        {
            owner.ResetAnimator(false);
            owner.ignoreUpdateMoveSpeed = true;

            if(owner.InBossBattleAcceleration)
            {
                owner.AutoSnapToCenter();
                timer.Reset();
            }
        }

        public override void Update()
        {
            owner.MoveSpeed = owner.moveConfig.accelerationZoneSpeed;
            if(owner.InBossBattleAcceleration)
            {
                timer.Update();
                if (timer.IsEnd)
                {
                    hsm.ChangeState(typeof(IdleState).Name, true);
                    // The state change comes first; OnExit also clears this flag.
                    owner.isBossBattleAcceleration = false;
                    owner.ClearInput();
                }

            }
        }

        public override void OnExit()
        {
            owner.ignoreUpdateMoveSpeed = false;
            if (owner.boostFx)
            {
                owner.boostFx.gameObject.SetActive(false);
                owner.boostFx.Stop();
            }

            owner.disableEdgeAnimation = false;
            owner.isBossBattleAcceleration = false;
            owner.boostController.EnableAccelerationZoneAttack(false, GenericAttackType.AccelerationAttack);

            // Hands the speed line particle to its AutoReleaseGameObject when both exist.
            var particle = CameraEffectManager.GetInstance() ? CameraEffectManager.GetInstance().GetSpeedLine() : null;
            if (particle)
            {
                var autoRelease = particle.GetComponent<AutoReleaseGameObject>();
                if (autoRelease)
                {
                    autoRelease.StartRelease();
                }
            }
        }
    }

    /// <summary>
    /// Holds the character still, at speed zero, while the game waits for the revive choice.
    /// </summary>
    private class WaittingReviveState : State<PlayerController>
    {
        public WaittingReviveState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;
            owner.MoveSpeed = 0;
        }

        public override void OnExit()
        {
            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.disableLocomotion = false;
            owner.ResetAnimator(false);
        }
    }

    /// <summary>
    /// Last revive step. It re-seats locomotion on the current spline and lerps from the current
    /// position to the lane point over switchDuration, playing the step animation of the opposite
    /// direction to the interrupted switch.
    /// </summary>
    private class RevivingPositionSnapState : State<PlayerController>
    {
        Timer timer;
        Vector3 startPosition;
        Vector3 targetPosition;
        LaneLocomotion.SwitchDirection switchDirection;

        public RevivingPositionSnapState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // Uses locomotion.switchDuration as it was when this state was built.
            timer = new Timer(owner.locomotion.switchDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            var locomotion = owner.locomotion;

            switchDirection = locomotion.CurrentSwitchDirection;

            locomotion.InitWithoutRotationReset(locomotion.CurrentSpline, owner.transform.position);
            locomotion.UpdateLocomotion();

            startPosition = owner.transform.position;
            targetPosition = locomotion.WorldPosition;

            CameraEffectManager.GetInstance().StartResumeCamera();
            owner.disableLocomotion = true;
            switch (switchDirection)
            {
                case LaneLocomotion.SwitchDirection.Left:
                    // An interrupted leftward switch plays Move_R and a rightward one Move_L.
                    owner.animator.Play("Move_R", 3);
                    break;
                case LaneLocomotion.SwitchDirection.Right:
                    owner.animator.Play("Move_L", 3);
                    break;
                default:
                    break;
            }
        }

        public override void Update()
        {
            timer.Update();

            owner.MoveSpeed = 0;

            owner.transform.position = Vector3.Lerp(startPosition, targetPosition, timer.NormalizedTime);

            // With no interrupted switch the snap ends on the first Update. A pending dizzy battle
            // takes priority over the grounded check.
            if (timer.IsEnd || switchDirection == LaneLocomotion.SwitchDirection.None)
            {
                if(owner.pendingPrepareDizzyBattle)
                {
                    hsm.ChangeState(typeof(PrepareDizzyBattleState).Name, true);
                    owner.pendingPrepareDizzyBattle = false;
                    return;
                }
                if (owner.characterController.isGrounded)
                {
                    hsm.ChangeState(typeof(IdleState).Name, true);
                }
                else
                    hsm.ChangeState(typeof(FallState).Name, true);
            }
        }
        public override void OnExit()
        {
            // Only here is the death flag cleared and speed and control handed back.
            owner.isDead = false;

            owner.ClearInput();
            owner.ResetAnimator(false);
            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.UpdateRunAnimationSpeed(true);
            owner.disableLocomotion = false;
        }
    }

    /// <summary>
    /// Revive pose in place. Locomotion is off and speed zero for reviveDuration, then
    /// RevivingPositionSnapState follows. The relay revive skips the Resurrection animation.
    /// </summary>
    private class RevivingShowState : State<PlayerController>
    {
        Timer timer;

        public RevivingShowState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.reviveDuration);
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;

            timer.Reset();
            owner.locomotion.gameObject.SetActive(true);
            owner.animator.SetFloat(SpeedTimeScale, 1);

            if (owner.reviveState != ReviveState.RelayRevive)
                owner.animator.Play("Resurrection", 6);
        }

        public override void Update()
        {
            timer.Update();
            owner.MoveSpeed = 0;
            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(RevivingPositionSnapState).Name, true);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
            // Revive adds the magnet effect here, after the show. The value 5 is passed to
            // ModifyDuration when the effect supports it.
            if (owner.needMagnetEffect)
            {
                BaseEffect effect = ItemEffectManager.Instance.AddEffect(EffectType.MagnetEffect.ToString(), EffectDisplayType.Collected, true);
                var delayable = effect as IParaModifiable;
                if (delayable != null)
                    delayable.ModifyDuration(5);

                owner.needMagnetEffect = false;
            }
        }
    }

    /// <summary>
    /// Relay revive. It swaps in the relay character and places it startOffset beside the revive
    /// lane point, mirrored on a coin flip. The character jumps in over jumpInDuration using
    /// unscaled time, and AutoRevive is called after relayViewDuration.
    /// </summary>
    private class RelayViewState : State<PlayerController>
    {
        Timer timer;
        Timer jumpInTimer;

        Vector3 startPosition;
        Vector3 targetPosition;

        bool trailFxEnabled;
        bool landFxEnabled;

        public RelayViewState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.relayReviveConfig.relayViewDuration);
            jumpInTimer = new Timer(owner.relayReviveConfig.jumpInDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            jumpInTimer.Reset();
            owner.attributeConfig.EnableRelayView = true;

            owner.ClearInput();

            owner.customization.ChangeRelayCharacter();

            owner.ResetAnimator(false);
            owner.animator.Play("FlyingSkill_Start", 1);
            owner.disableLocomotion = true;

            owner.MoveSpeed = 0;

            var config = owner.relayReviveConfig;

            var locomotion = owner.locomotion;
            if (owner.safeSegment)
            {
                ReviveOnPreConfigPoint();
            }
            else
            {
                locomotion.InitWithoutRotationReset(locomotion.CurrentSpline, owner.transform.position);
                locomotion.UpdateLocomotion();
            }

            startPosition = owner.transform.position;
            targetPosition = locomotion.WorldPosition;
            // Half of the time the x offset is mirrored, so the jump-in comes from either side.
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
            {
                startPosition = targetPosition + config.startOffset;
            }
            else
            {
                var offset = config.startOffset;
                offset.x = -offset.x;
                startPosition = targetPosition + offset;
            }

            owner.transform.position = startPosition;


            owner.customization.PlayBoostFx(true);
            trailFxEnabled = true;

            config.targetPosition = targetPosition;
            landFxEnabled = false;
        }

        /// <summary>
        /// Moves onto the preset safe segment. It adds the skipped distance, keeps any height the
        /// character had above the segment, updates locomotion twice, records the lane segment and
        /// clears safeSegment. Unlike the RevivingState version, it adds no extra lift.
        /// </summary>
        void ReviveOnPreConfigPoint()
        {
            var safeSegment = owner.safeSegment;
            var value = CurvySplineHelper.GetDistanceByPositionOnSafePoint(owner.transform.position, safeSegment);
            owner.calculatedDistance += value;
            float heightDelta = 0;
            if (safeSegment.transform.position.y < owner.transform.position.y)
            {
                heightDelta = owner.transform.position.y - safeSegment.transform.position.y;
            }
            owner.locomotion.InitWithoutRotationReset(safeSegment.Spline, safeSegment.transform.position);
            owner.locomotion.UpdateLocomotion();
            owner.locomotion.UpdateLocomotion();
            owner.MoveSpeed = 0;
            owner.transform.position = safeSegment.transform.position + new Vector3(0, heightDelta, 0);
            var laneSegment = owner.safeSegment.GetComponent<LaneSegment>();
            owner.locomotion.UpdateCurrentLaneSegment(laneSegment);
            owner.safeSegment = null;
        }

        public override void Update()
        {
            // While paused nothing advances, because this state ticks its timers with unscaled
            // time.
            if (LevelStateMachine.GetInstance().IsPaused)
                return;
            // Unscaled time keeps the relay running at full speed when the game's time scale has
            // been changed.
            timer.Update(Time.unscaledDeltaTime);
            jumpInTimer.Update(Time.unscaledDeltaTime);
            // Steps the animator manually with the same unscaled delta.
            owner.animator.UpdateAnimator(Time.unscaledDeltaTime);
            if (timer.Exceed(owner.relayReviveConfig.disableViewPoint) && owner.attributeConfig.EnableRelayView)
            {
                owner.attributeConfig.EnableRelayView = false;
            }

            var config = owner.relayReviveConfig;

            float jumpInPoint = jumpInTimer.NormalizedTime;

            Vector3 currentPosition = Vector3.Lerp(startPosition, targetPosition, jumpInPoint);
            // Height uses 1 minus the curve. When the curve is 0 the character is at the start
            // height, and as it reaches 1 the character drops to the target height. Clamp01 keeps
            // overshooting keys in range.
            float heightValue = Mathf.Lerp(startPosition.y, targetPosition.y, Mathf.Clamp01(1 - config.curve.Evaluate(jumpInPoint)));

            currentPosition.y = heightValue;
            owner.transform.position = currentPosition;

            if (jumpInTimer.IsEnd && trailFxEnabled)
            {
                owner.customization.PlayBoostFx(false);
                trailFxEnabled = false;
                owner.animator.SetTrigger("ExitSpringJump");
                owner.animator.Play("Idle", 0);
                owner.animator.Play("Run", 0, 0);
            }

            // Plays the landing particles once, at playFxPoint.
            if(timer.Exceed(config.playFxPoint) && !landFxEnabled)
            {
                landFxEnabled = true;
                ParticleSystemPlayHelper.PlayFx(config.landFx, true);
            }

            if (timer.IsEnd)
            {
                owner.AutoRevive();
            }
        }

        public override void OnExit()
        {
            owner.attributeConfig.EnableRelayView = false;

            var config = owner.relayReviveConfig;
            owner.deadType = DeadType.None;
            owner.reviveWithSafePoint = false;
            owner.disableLocomotion = false;

            CameraEffectManager.GetInstance().StartResumeCamera();
            ParticleSystemPlayHelper.PlayFx(config.landFx, false);
            // Leaves the fury effect active but hides its particle.
            var item = ItemEffectManager.Instance.AddEffect(EffectType.FuryAttackEffect.ToString(), EffectDisplayType.None, false);
            ParticleSystemPlayHelper.PlayFx(item.effectFx, false);
        }

    }
    /// <summary>
    /// Standard revive. The character is placed two units above a safe segment, either preset or
    /// found by search. After reviveDuration it enters PrepareDizzyBattleState if one was
    /// requested, otherwise Idle or Fall. OnExit restores HP, adds fury and magnet effects and the
    /// normal speed.
    /// </summary>
    private class RevivingState : State<PlayerController>
    {
        Timer timer;
        Vector3 start;

        public RevivingState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.reviveDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.locomotion.gameObject.SetActive(true);
            owner.animator.SetFloat(SpeedTimeScale, 1);
            if(owner.reviveState != ReviveState.RelayRevive)
                owner.animator.Play("Resurrection", 6);
            if (owner.safeSegment)
            {
                ReviveOnPreConfigPoint();
            }
            else
            {
                NormalRevive();
            }

            if (ChunkManager.Instance)
            {
                ChunkManager.Instance.ResetPlayerDistance();
            }
            owner.OnSwitchEnd();
        }

        void ReviveOnPreConfigPoint()
        {
            var safeSegment = owner.safeSegment;
            var value = CurvySplineHelper.GetDistanceByPositionOnSafePoint(owner.transform.position, safeSegment);
            owner.calculatedDistance += value;
            float heightDelta = 0;
            if (safeSegment.transform.position.y < owner.transform.position.y)
            {
                heightDelta = owner.transform.position.y - safeSegment.transform.position.y;
            }
            owner.locomotion.InitWithoutRotationReset(safeSegment.Spline, safeSegment.transform.position);
            owner.locomotion.UpdateLocomotion();
            owner.locomotion.UpdateLocomotion();
            owner.MoveSpeed = 0;
            // Places the character 2 units above the segment, plus whatever height it already had
            // above it.
            owner.transform.position = safeSegment.transform.position + new Vector3(0,2 +heightDelta, 0);
            var laneSegment = owner.safeSegment.GetComponent<LaneSegment>();
            owner.locomotion.UpdateCurrentLaneSegment(laneSegment);
            owner.safeSegment = null;
            RunnerCamera.Instance.SnapToTarget();
        }

        /// <summary>
        /// Searches the obstacle's override spline, or else the current one, for a safe segment
        /// near the position in reviveDirection; 10 is passed as the search argument. When none is
        /// found, the character is re-seated where it stands.
        /// </summary>
        void NormalRevive()
        {
            float distance = 0;


            var currentSpline = owner.overrideReviveSpline ? owner.overrideReviveSpline : owner.locomotion.CurrentSpline;
            // distance receives the spline distance to the segment, which is added to
            // calculatedDistance.
            var safeSegement = CurvySplineHelper.GetSafeSegment(currentSpline, owner.transform.position, out distance, owner.reviveDirection, 10);
            if (safeSegement == null)
            {
                owner.MoveSpeed = 0;
                owner.locomotion.InitWithoutRotationReset(owner.locomotion.CurrentSpline, owner.transform.position);
                owner.locomotion.UpdateLocomotion();
                owner.locomotion.UpdateLocomotion();
                owner.MoveSpeed = 0;
            }
            else
            {
                owner.calculatedDistance += distance;
                float heightDelta = 0;
                if (safeSegement.transform.position.y < owner.transform.position.y)
                {
                    heightDelta = owner.transform.position.y - safeSegement.transform.position.y;
                }
                var reviveSpline = safeSegement.GetComponent<CurvySplineSegment>().Spline;
                owner.MoveSpeed = 0;
                owner.locomotion.InitWithoutRotationReset(reviveSpline, safeSegement.transform.position);

                owner.locomotion.UpdateLocomotion();
                var laneSegment = safeSegement.GetComponent<LaneSegment>();
                owner.locomotion.UpdateCurrentLaneSegment(laneSegment);
                owner.transform.position = safeSegement.transform.position + new Vector3(0, 2 + heightDelta, 0);
                RunnerCamera.Instance.SnapToTarget();
            }
        }

        public override void Update()
        {
            timer.Update();
            owner.MoveSpeed = 0;
            if (timer.IsEnd)
            {
                if(owner.pendingPrepareDizzyBattle)
                {
                    hsm.ChangeState(typeof(PrepareDizzyBattleState).Name, true);
                    owner.pendingPrepareDizzyBattle = false;
                    return;
                }
                if (owner.characterController.isGrounded)
                {
                    hsm.ChangeState(typeof(IdleState).Name, true);
                }
                else
                    hsm.ChangeState(typeof(FallState).Name, true);
            }
        }

        public override void OnExit()
        {
            owner.overrideReviveSpline = null;
            owner.isDead = false;
            owner.reviveWithSafePoint = false;
            // Resets attributes only when HP is still at or below zero, so an HP value set by
            // AutoRevive is kept.
            if (owner.attributeConfig.HP <= 0)
                owner.attributeConfig.Reset();

            ItemEffectManager manager = ItemEffectManager.Instance;
            if (manager != null)
            {
                BaseEffect furyEffect = ItemEffectManager.Instance.AddEffect(EffectType.FuryAttackEffect.ToString(), EffectDisplayType.None, false);

                BaseEffect effect = ItemEffectManager.Instance.AddEffect(EffectType.MagnetEffect.ToString(), EffectDisplayType.Collected, true);
                var delayable = effect as IParaModifiable;
                if (delayable != null)
                    delayable.ModifyDuration(5);
            }

            owner.ClearInput();
            owner.ResetAnimator(false);
            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.UpdateRunAnimationSpeed(true);
            CameraEffectManager.GetInstance().StartResumeCamera();
        }
    }

    /// <summary>
    /// Finishing run. It disables input, centers the character, fades to the victory music and
    /// keeps moving at the normal speed until the character passes victoryFx in z; without
    /// victoryFx the goal counts as reached at once. After victoryDuration, with no lane switch
    /// running and the goal reached, ShowState starts.
    /// </summary>
    private class VictoryState : State<PlayerController>
    {
        Timer timer;

        private bool animationPlayed;

        private bool reachGoal;
        public VictoryState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.victoryDuration, true);
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = false;
            if(CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().ResumeCameraImmediately();
                CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", owner.victoryCameraArgs);
            }
            animationPlayed = false;
            owner.goalZoneScaleController.EnableTimeScale(true);
            owner.AutoSnapToCenter();
            GameInput.Instance.EnableInput = false;

            {
                var audio = GameAudioManager.GetInstance();
                if(audio)
                {
                    audio.FadeAudio(owner.victoryAudioFade, AudioName.Level_BGM, AudioName.Victory);
                }
            }

            if(GameGUIInstance.Instance)
            {
                GameGUIInstance.Instance.SetEnableBattleTargets(false);
            }
            owner.MoveSpeed = owner.MoveSpeedBake;

            if (owner.victoryFx)
            {
                reachGoal = false;
            }
            else
            {
                reachGoal = true;
            }
        }

        public override void Update()
        {
            timer.Update();
            if(owner.victoryFx)
            {
                // The goal is reached once victoryFx is at or behind the character along z; the
                // character then stops.
                if(owner.victoryFx.transform.position.z <= owner.transform.position.z)
                {
                    reachGoal = true;
                    owner.MoveSpeed = 0;
                }
            }

            if (timer.IsEnd && !animationPlayed && !owner.locomotion.IsSwitching && reachGoal)
            {
                owner.disableLocomotion = true;
                animationPlayed = true;
                owner.customization.InversePetForward(false);
                hsm.ChangeState(typeof(ShowState).Name, true);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
            GameInput.Instance.EnableInput = true;
        }
    }

    /// <summary>
    /// Plays the victory animation and particles with locomotion off for showTime, then hands over
    /// to VictoryViewState.
    /// </summary>
    private class ShowState : State<PlayerController>
    {
        Timer timer;
        public ShowState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.showTime);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.disableLocomotion = true;
            owner.animator.SetTrigger("Victory");
            ParticleSystemPlayHelper.PlayFx(owner.victoryFx, true);

        }

        public override void Update()
        {
            timer.Update();
            if(timer.IsEnd)
            {
                hsm.ChangeState(typeof(VictoryViewState).Name, true);
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }

    }

    /// <summary>
    /// Turns on the victory view and, after victoryView seconds, tells the task model the goal zone
    /// is entered. The victory flag makes that call happen once.
    /// </summary>
    private class VictoryViewState : State<PlayerController>
    {
        Timer timer;
        bool victory;
        public VictoryViewState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.victoryView);

        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.attributeConfig.EnableVictoryView = true;
            victory = false;
            owner.disableLocomotion = true;
            owner.animator.Play("Idle", 0, 0);
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd && !victory)
            {
                victory = true;
                TaskViewModel.Instance.successViewDuration = 0;
                TaskViewModel.Instance.EnterGoalZone();
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }

    }

    /// <summary>
    /// Take-off before flight. Input is blocked while flyingHeight ramps from 0 to flyingMaxHeight
    /// and the engine particles slide from fxOffset.x to fxOffset.y over prepareDuration.
    /// </summary>
    private class PrepareFlyState : State<PlayerController>
    {
        private Timer timer;

        public PrepareFlyState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.engineConfig.prepareDuration);
        }

        public override void OnEnter()
        {

            owner.animator.SetTrigger("StartFly");
            timer.Reset();

            var modelTransform = owner.customization.GetModelTransform(CustomizationPosition.Body);
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localRotation = Quaternion.identity;
            modelTransform.localScale = Vector3.one;

            if (CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartScreenEffect("Speedline", true);
            }
            owner.ignoreUpdateAnimationSpeed = true;

            GameInput.Instance.EnableInput = false;
        }

        public override void OnExit()
        {
            owner.ignoreUpdateAnimationSpeed = false;
            GameInput.Instance.EnableInput = true;
        }

        public override void Update()
        {

            timer.Update();
            var t = timer.NormalizedTime;
            // Halfway through, with a maximum of 5, the flight height is 2.5.
            owner.engineConfig.flyingHeight = Mathf.Lerp(0, owner.engineConfig.flyingMaxHeight, t);

            var pos = owner.engineFx.localPosition;
            pos.z = Mathf.Lerp(owner.engineConfig.fxOffset.x, owner.engineConfig.fxOffset.y, t);
            owner.engineFx.localPosition = pos;

            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(FlyingState).Name, true);
            }


        }

    }

    /// <summary>
    /// Flight at flyEngineMoveSpeed with speed and animation updates paused. UpdateTransform adds
    /// flyingHeight and sets the position directly.
    /// </summary>
    private class FlyingState : State<PlayerController>
    {

        public FlyingState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {

            owner.MoveSpeed = owner.engineConfig.flyEngineMoveSpeed;
            owner.ignoreUpdateMoveSpeed = true;
            owner.ignoreUpdateAnimationSpeed = true;

        }

        public override void OnExit()
        {
            owner.ignoreUpdateMoveSpeed = false;
            owner.ignoreUpdateAnimationSpeed = false;
            owner.currentEngineAnimator = null;
            var modelTransform = owner.customization.GetModelTransform(CustomizationPosition.Body);
            // Re-parents the body model under customization and resets its local transform.
            modelTransform.parent = owner.customization.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localRotation = Quaternion.identity;
            modelTransform.localScale = Vector3.one;
            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.SetMoveAnimationSpeed(0f);

            if (CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartScreenEffect("Speedline", false);
            }

        }
    }

    /// <summary>
    /// Eases out of a boss counter. The speed is lerped from counterMoveSpeed to the normal speed
    /// over delayExitBossCounterDuration, then Idle follows. With 5 and 15, the speed is 10 halfway
    /// through.
    /// </summary>
    private class BossCounterExitState : State<PlayerController>
    {

        Timer timer;
        public BossCounterExitState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.counterController.delayExitBossCounterDuration, true);
        }

        public override void OnEnter()
        {

            timer.Reset();
            owner.MoveSpeed = owner.moveConfig.counterMoveSpeed;
            owner.ignoreUpdateMoveSpeed = true;
        }

        public override void Update()
        {
            timer.Update();
            owner.MoveSpeed = Mathf.Lerp(owner.moveConfig.counterMoveSpeed, owner.moveSpeedBackup, timer.NormalizedTime);

            if (timer.IsEnd)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
        }

        public override void OnExit()
        {
            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.ignoreUpdateMoveSpeed = false;
            owner.ClearInput();
        }

    }

    /// <summary>
    /// Counter sequence. The character slows to counterMoveSpeed with locomotion off, and Attack is
    /// subscribed to correct inputs. Once OnCounterExit sets exitFlag, a countdown of
    /// counterAttackDuration drives the animation speed and steps the animator manually. At zero
    /// the state returns to SplineMoveState or Idle.
    /// </summary>
    private class CounterState : State<PlayerController>
    {
        internal bool exitFlag;
        float timer;

        public CounterState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {

            owner.MoveSpeed = owner.moveConfig.counterMoveSpeed;

            exitFlag = false;
            owner.disableLocomotion = true;
            timer = owner.counterAttackDuration;
            owner.ResetAnimator(false);

            // After PrepareDizzyBattleState the jump-down attack animation is skipped.
            if (hsm.PreviousStateName != typeof(PrepareDizzyBattleState).Name)
            {
                owner.animator.Play("Atk_Jump_Down", 5);
            }

            if(CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", owner.counterController.flyingCounterArgs);
            }

            owner.counterController.OnCorrectInput += Attack;
        }

        public override void OnExit()
        {

            owner.disableLocomotion = false;
            owner.MoveSpeed = owner.moveSpeedBackup;
            owner.disableLocomotion = false;
            owner.SetMoveAnimationSpeed(0f);
            owner.animator.Play("Null", 5);
            owner.previousIsCounter = true;

            if (CameraEffectManager.GetInstance() && !owner.IsDead)
                CameraEffectManager.GetInstance().StartResumeCamera();

            owner.animator.SetFloat("AnimationSpeed", 1f);
            // A target that is not a CounterEnemy takes its damage when the counter ends.
            if (!(owner.counterController.target is CounterEnemy))
            {
                owner.counterController.DamageTarget();
            }
            // Unsubscribes, so the next counter does not add a second handler.
            owner.counterController.OnCorrectInput -= Attack;
        }

        public override void Update()
        {
            if (exitFlag == false)
                return;


            if (exitFlag == true)
            {
                timer -= Time.deltaTime;

                // normalizedTime runs from 1 down to 0, so the animation speed starts at range.y
                // and ends at range.x. With a duration of 2, after 1 second it sits at the
                // midpoint.
                var normalizedTime = Mathf.Clamp01(timer / owner.counterAttackDuration);

                var range = owner.counterController.animationSpeedRange;

                var value = Mathf.Lerp(range.x, range.y, normalizedTime);

                owner.animator.SetFloat("AnimationSpeed", value);
                var isPaused = LevelStateMachine.GetInstance() ? LevelStateMachine.GetInstance().IsPaused : false;
                // When paused the manual animator step uses zero delta; otherwise the unscaled
                // delta.
                float delta = isPaused ? 0f : Time.unscaledDeltaTime;
                owner.animator.UpdateAnimator(delta);
                if (timer < 0)
                {
                    if (hsm.PreviousStateName == typeof(SplineMoveState).Name)
                    {
                        hsm.ChangeState(typeof(SplineMoveState).Name, true);
                    }
                    else
                        hsm.ChangeState(typeof(IdleState).Name, true);
                }
            }
        }

        /// <summary>
        /// Plays the counter attack only when the correct inputs reach maxCount.
        /// </summary>
        internal void Attack(int correctInput, int maxCount)
        {
            if (correctInput < maxCount)
                return;

            owner.animator.SetTrigger("CounterAttack");

        }

    }

    /// <summary>
    /// Spring run with SpringIdleState and SpringJumpState as children. The engine object is
    /// switched on before base.OnEnter, because SpringIdleState plays currentEngineAnimator on
    /// entry. On exit the children exit before StartSpringRun(false) clears that animator.
    /// </summary>
    private class SpringRunState : CompositeState<PlayerController>
    {
        public SpringRunState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            var states = new List<IState>();
            states.Add(new SpringIdleState(owner, hsm));
            states.Add(new SpringJumpState(owner, hsm));

            Init(states, typeof(SpringIdleState).Name);
        }

        public override void OnEnter()
        {
            owner.MoveSpeed = owner.baseMoveSpeed;
            owner.StartSpringRun(true);
            base.OnEnter();
            owner.ignoreUpdateMoveSpeed = true;
            owner.ignoreUpdateAnimationSpeed = true;
        }

        public override void OnExit()
        {
            owner.MoveSpeed = owner.moveSpeedBackup;
            base.OnExit();
            owner.StartSpringRun(false);
            owner.ignoreUpdateMoveSpeed = false;
            owner.ignoreUpdateAnimationSpeed = false;
        }

        public override void Update()
        {
            base.Update();
        }
    }

    /// <summary>
    /// Spring running pose on the body and the engine; it also resets the air switch count.
    /// </summary>
    private class SpringIdleState : State<PlayerController>
    {
        public SpringIdleState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.animator.SetBool("SpringMove", true);
            owner.animator.Play("SpringMove", 0);
            owner.currentEngineAnimator.Play("Move", 0);
            owner.switchCount = 0;
        }

        public override void OnExit()
        {
            owner.animator.SetBool("SpringMove", false);
        }
    }

    /// <summary>
    /// Death after a failed counter. The body sinks at downSpeed while the camera looks at it, and
    /// Dead is called after duration.
    /// </summary>
    private class CounterDeadState : State<PlayerController>
    {
        Timer timer;
        Transform camera;
        public CounterDeadState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.counterDeadConfig.duration);
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = true;
            owner.animator.SetTrigger("CounterDead");
            // The camera transform is looked up on first entry and cached.
            if (camera == null)
            {
                camera = RunnerCamera.Instance.GetComponentInChildren<Camera>().transform;
            }
            timer.Reset();
        }

        public override void Update()
        {
            timer.Update();
            var counterDeadConfig = owner.counterDeadConfig;
            Vector3 movement = new Vector3(0, counterDeadConfig.downSpeed * Time.deltaTime, 0);

            owner.characterController.Move(movement);

            camera.LookAt(owner.transform.position);

            if (timer.IsEnd)
            {
                owner.Dead();
            }
        }

        public override void OnExit()
        {
            owner.disableLocomotion = false;
        }
    }

    /// <summary>
    /// Jump on the spring. It follows the normal jump curve at twice jumpConfig.height and returns
    /// to SpringIdleState on landing after upPercentage or when jumpTime ends.
    /// </summary>
    private class SpringJumpState : State<PlayerController>
    {
        private Timer timer;
        bool fallFlag;
        float lastHeight;
        public SpringJumpState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.jumpConfig.jumpTime);
        }

        public override void OnEnter()
        {
            owner.animator.Play("SpringJump", 1);
            owner.currentEngineAnimator.Play("Jump", 0);
            timer.Reset();

            var jumpConfig = owner.jumpConfig;
            jumpConfig.jumpStartHeight = owner.transform.position.y;
            jumpConfig.jumpMovement = 0;

            fallFlag = false;

            lastHeight = 0;

            owner.footSensor.SetEnable(false);

            owner.applyJumpMovement = true;

            var audioManager = GameAudioManager.GetInstance();
            if (audioManager)
            {
                audioManager.PlaySingleAudio(AudioName.Bumper);
            }
        }

        public override void OnExit()
        {
            owner.footSensor.SetEnable(false);
            owner.ResetPendingMove();
            owner.animator.Play("Null", 1);
            owner.applyJumpMovement = false;
            ParticleSystemPlayHelper.PlayFx(owner.springJumplandedFx, true);
        }

        public override void Update()
        {
            timer.Update();

            var normalizedTime = timer.NormalizedTime;
            float curveHeight = owner.jumpConfig.curve.Evaluate(normalizedTime) * owner.jumpConfig.height * 2;
            owner.jumpConfig.jumpMovement = curveHeight - lastHeight;
            lastHeight = curveHeight;

            if (timer.NormalizedExceed(owner.jumpConfig.upPercentage) && !fallFlag)
            {
                owner.footSensor.SetEnable(true);
                owner.touchGround = false;
                fallFlag = true;
            }

            if(fallFlag && owner.characterController.isGrounded)
            {
                // Hierarchical state names are written as Parent::Child.
                hsm.ChangeState("SpringRunState::SpringIdleState", true);
            }

            if (timer.IsEnd)
            {
                hsm.ChangeState("SpringRunState::SpringIdleState", true);
            }


        }
    }

    /// <summary>
    /// Character skill in progress, lasting the skill's skillDuration. forceCancel stays true
    /// unless the timer finishes, so leaving the state early cancels the skill.
    /// </summary>
    public class SkillState : State<PlayerController>
    {
        public Timer timer;

        bool forceCancel;

        public SkillState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(1);
        }

        public override void OnEnter()
        {
            var skill = owner.skillManager.CharacterSkill;
            if (skill == null)
            {
                Debug.LogError("Invalid Character Skill");
            }
            timer.Duration = skill.skillDuration;

            timer.Reset();

            forceCancel = true;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                forceCancel = false;
                owner.HandleJumpEnd();
            }
        }

        public override void OnExit()
        {
            var skill = owner.skillManager.CharacterSkill;
            if (skill == null)
            {
                Debug.LogError("Invalid Character Skill");
            }
            owner.animator.SetTrigger("EndSkill");
            if (forceCancel)
                skill.CancelSkill();
        }
    }

    /// <summary>
    /// Bow mode made of a prepare, an idle and a shoot child. The character centers, stops and
    /// keeps locomotion on until the prepare step finishes.
    /// </summary>
    private class BowAttackState : CompositeState<PlayerController>
    {
        public BowAttackState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            var states = new List<IState>();
            states.Add(new PrepareBowAttackState(owner, hsm));
            states.Add(new BowAttackIdleState(owner, hsm));
            states.Add(new DoBowAttackState(owner, hsm));
            Init(states, typeof(PrepareBowAttackState).Name);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            owner.AutoSnapToCenter();
            owner.disableLocomotion = false;
            owner.MoveSpeed = 0;
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
            owner.disableLocomotion = false;
            owner.animator.Play("Null", 5);
            owner.customization.SwitchToBow(false);
            owner.animator.SetFloat(SpeedTimeScale, 0f);
            owner.animator.Play("Run", 0, 0);
        }
    }

    private class PrepareBowAttackState : State<PlayerController>
    {
        public PrepareBowAttackState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            owner.disableLocomotion = false;
            owner.MoveSpeed = 0;
        }

        /// <summary>
        /// Waits for any lane switch to finish before drawing the bow.
        /// </summary>
        public override void Update()
        {
            if (owner.locomotion.IsSwitching)
                return;
            owner.animator.Play("ATK_Archery_Idle", 5, 0);
            hsm.ChangeState("BowAttackState::BowAttackIdleState", true);
            owner.customization.SwitchToBow(true);
        }

        public override void OnExit()
        {
            owner.animator.Play("Idle", 0);
            // Locomotion turns off once the bow is drawn, so the bow states hold position.
            owner.disableLocomotion = true;
        }
    }

    private class BowAttackIdleState : State<PlayerController>
    {
        public BowAttackIdleState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        /// <summary>
        /// Applies gravitySpeed as a direct per-frame displacement while locomotion is off.
        /// </summary>
        public override void Update()
        {
            Vector3 movement = new Vector3(0, owner.moveConfig.gravitySpeed, 0);
            owner.characterController.Move(movement);
        }
    }

    private class DoBowAttackState : State<PlayerController>
    {
        Timer timer;
        public DoBowAttackState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            // Reload time comes from FPSModeController when one exists; otherwise 1 second.
            if (FPSModeController.Instance)
            {
                timer = new Timer(FPSModeController.Instance.reloadSpeed);
            }
            else
            {
                timer = new Timer(1f);
            }
        }

        public override void OnEnter()
        {
            owner.animator.Play("ATK_Archery", 5, 0);
            timer.Reset();
            owner.customization.SetEnableArrow(false);
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState("BowAttackState::BowAttackIdleState", true);
            }
        }

        public override void OnExit()
        {
            owner.customization.SetEnableArrow(true);
        }
    }
    #endregion

    #region Inner Class

    /// <summary>
    /// Counts revives against maxReviveCount and relays against MaxRelayCount, and keeps a window
    /// timer of autoReviveSpan that AddReiveCount and ResetTimer restart. CheckCanRevive holds only
    /// after at least one revive, under the limit and before the window ends. With a maximum of 4,
    /// a count of 1 inside the window gives true, and a count of 0 gives false.
    /// </summary>
    public class ReviveController
    {
        static readonly int MaxRelayCount = 1;

        private int maxReviveCount;
        private int currentReviveCount;

        /// <summary>
        /// Incremented by DoRelay. Reset leaves it unchanged.
        /// </summary>
        private int currentRelayCount;

        Timer timer;

        public ReviveController(int _maxReviveCount, float duration)
        {
            maxReviveCount = _maxReviveCount;
            timer = new Timer(duration);
        }

        public void AddReiveCount()
        {
            currentReviveCount += 1;
            timer.Reset();
        }

        public void Update()
        {
            timer.Update();
        }

        public void ResetTimer()
        {
            timer.Reset();
        }

        public void Reset()
        {
            currentReviveCount = 0;
            timer.Reset();
        }

        public bool CheckReviveCountValid()
        {
            return currentReviveCount < maxReviveCount;
        }

        public bool CheckCanRevive()
        {
            return currentReviveCount < maxReviveCount && !timer.IsEnd && currentReviveCount > 0;
        }

        public bool CheckCanRelay()
        {
            return currentRelayCount < MaxRelayCount;
        }

        public void DoRelay()
        {
            currentRelayCount += 1;
        }
    }

    /// <summary>
    /// Drives the flicker animation triggers. A request shorter than the remaining flicker is
    /// ignored, and OnUpdate ends the flicker when its timer runs out.
    /// </summary>
    public class CharacterFlickerController
    {
        private PlayerController owner;
        bool flickerEnabed;
        Timer flickerTimer;

        public CharacterFlickerController(PlayerController p_owner)
        {
            owner = p_owner;

            flickerEnabed = false;
        }

        public void StartFlicker(float duration)
        {
            // With 1.5 seconds left, a request of 1 is ignored and a request of 2 restarts the
            // flicker with a new 2-second timer.
            if (flickerEnabed && flickerTimer.RemainTime > duration)
                return;
            flickerEnabed = true;
            flickerTimer = new Timer(duration);
            owner.animator.ResetTrigger("EndFlicker");
            owner.animator.SetTrigger("StartFlicker");

        }

        public void OnUpdate()
        {
            if (!flickerEnabed)
                return;

            flickerTimer.Update();

            if (flickerTimer.IsEnd)
            {
                EndFlicker();
            }
        }

        public void EndFlicker()
        {
            owner.animator.ResetTrigger("StartFlicker");
            owner.animator.SetTrigger("EndFlicker");
            flickerEnabed = false;
        }
    }
    #endregion

    #region CameraTarget
    /// <summary>
    /// Camera target. While applyOverridePosition is set it is the override position; otherwise it
    /// is focusOffset plus the lane shift, converted from local space. During JumpState the height
    /// stays at the jump start while the ground below is more than heightDelta away. During
    /// RelayViewState the relay landing point is used.
    /// </summary>
    public Vector3 TargetPosition
    {
        get
        {
            Vector3 pos = Vector3.zero;

            pos = focusOffset + new Vector3(horizontalFocusOffset, 0, 0);
            if (applyOverridePosition)
            {
                return deadOverridePosition;
            }
            var resultPosition = transform.TransformPoint(pos);

            if(hsm.In(typeof(JumpState).Name))
            {
                RaycastHit hitInfo;
                bool detected = Physics.Raycast(transform.position, Vector3.down, out hitInfo, jumpConfig.maxGroundDetect, groundLayerMask);

                if(detected && hitInfo.distance > jumpConfig.heightDelta && !IsGrounded)
                {
                    resultPosition.y = jumpConfig.jumpStartHeight;
                }
            }
            else if (hsm.In(typeof(RelayViewState).Name))
            {
                return relayReviveConfig.targetPosition;
            }


            return resultPosition;
        }
    }

    public Vector3 TargetForward
    {
        get
        {
            return Vector3.forward;
        }
    }

    public string TargetState
    {
        get
        {
            return hsm.CurrentState.Name;
        }
    }
    #endregion

    #region Public Interface
    public bool InBossBattleAcceleration
    {
        get
        {
            return this.isBossBattleAcceleration;
        }
    }

    public float Distance
    {
        get
        {
            return distance;
        }
        set
        {
            distance = value;
        }
    }

    public PlayerInputExtention InputExtention
    {
        get
        {
            return this.inputExtention;
        }
    }

    public HintViewModel HintViewModel
    {
        get
        {
            return this.hintViewModel;
        }
    }

    /// <summary>
    /// True while a left or right step runs.
    /// </summary>
    public bool InSideStep
    {
        get
        {
            return hsm.In(new string[]
            {
                typeof (StepLeftState).Name,
                typeof (StepRightState).Name
            });
        }
    }

    public bool IsBoostMoving
    {
        get
        {
            return boostController.BoostEnabled;
        }   
    }

    public bool IsDriving
    {
        get
        {
            return hsm.In("DrivingCarState");
        }
    }

    public bool IsRidingRocket
    {
        get { return hsm.In("FlyingState"); }
    }

    /// <summary>
    /// True in the normal jump, the air jump or the spring jump child.
    /// </summary>
    public bool IsJumping
    {
        get { return hsm.In(typeof(JumpState).Name, typeof(AirJumpState).Name) 
                  || hsm.CurrentState.HierachicalName == "SpringRunState::SpringJumpState"; }
    }

    public bool IsMounting
    {
        get
        {
            return false;
        }
    }

    public PlayerMoveType MoveType
    {
        get { return moveType; }
        set
        {
            if (moveType == value)
                return;
            moveType = value;
        }
    }

    /// <summary>
    /// True when either this controller or the attributes report death.
    /// </summary>
    public bool IsDead
    {
        get
        {
            {
                return isDead || attributeConfig.IsDead;
            }
        }
    }
    
    /// <summary>
    /// Grounded this frame and the previous one; see groundedFlag.
    /// </summary>
    public bool IsGrounded
    {
        get
        {
            return characterController.isGrounded && groundedFlag;
        }
    }

    public bool IsGlideState
    {
        get
        {
            return isGlideState;
        }
    }

    public bool IsDeadState
    {
        get
        {
            return hsm.In("DeadState", "CrashState", "KnockBackState", "KnockFallState", "KnockAirState");
        }
    }

    public bool IsSliceAttacking
    {
        get
        {
            return isSliceAttacking;
        }
        set
        {
            if (isSliceAttacking == value)
                return;
            isSliceAttacking = value;
        }
    }

    /// <summary>
    /// Slicing is refused during boost, gaint, driving, rocket riding or death.
    /// </summary>
    public bool CanSlice
    {
        get
        {
            return !IsBoostMoving && !inGaint && !IsDriving && !IsDead && !IsRidingRocket;
        }
    }

    public bool IsSkillLocked
    {
        get
        {
            return skillLocked;
        }
    }

    public bool IsVictory
    {
        get
        {
            return hsm.In("VictoryState");
        }
    }

    public bool IsValidAttackState
    {
        get
        {
            return hsm.In(typeof(IdleState).Name) && !IsBoostMoving;

        }
    }

    /// <summary>
    /// Skills are allowed only from running, sliding, stepping or jumping, and not while dead, in
    /// gaint or hunting.
    /// </summary>
    public bool CanUseSkill
    {
        get
        {
            if (IsDead || inGaint || isHuntingState)
                return false;
            if (!hsm.In(typeof(IdleState).Name, typeof(SlideState).Name, typeof(StepLeftState).Name, typeof(StepRightState).Name, typeof(JumpState).Name))
                return false;
            return true;
        }
    }

    public float MoveSpeedBake
    {
        get
        {
            return moveSpeedBackup;
        }
    }

    /// <summary>
    /// Reads and writes the locomotion speed. With enableMove false the setter writes 0, and
    /// moveConfig.moveSpeed mirrors whatever was stored.
    /// </summary>
    public float MoveSpeed
    {
        get
        {
            return locomotion.Speed;
        }
        set
        {
            if (enableMove)
                locomotion.Speed = value;
            else
                locomotion.Speed = 0f;
            moveConfig.moveSpeed = locomotion.Speed;
        }
    }

    public HierarchicalStateMachine Hsm
    {
        get
        {
            return hsm;
        }
    }

    static PlayerController instance = null;
    /// <summary>
    /// Returns the instance Awake stored or finds one in the scene. OnDisable clears it, so the
    /// next access searches again.
    /// </summary>
    public static PlayerController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<PlayerController>();
                if (!instance)
                    Debug.Log("Can't find PlayerController instance");
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// One-time setup. The state constructors read config durations into their timers, so the
    /// configs must hold their final values by this point. Sensors and locomotion are hooked to
    /// controller handlers, the collider shapes are saved for SlideState, and the machine starts in
    /// IntroState or IdleState.
    /// </summary>
    void Start()
    {
        customization.LoadModel();

        animator.SetFloat("PreAttackSpeed", attackController.attackAnimationSpeed);

        inputTimer = new Timer(moveConfig.inputTTL);
        inputExtention = new PlayerInputExtention();
        reviveController = new ReviveController(maxReviveCount, autoReviveSpan);
        baseMoveSpeed = moveConfig.moveSpeed;
        shadow = GetComponentInChildren<SpriteShadow>().gameObject;

        RandomAnimationConfig.SetupRandomConfig(moveConfig.emotionConfig);

        characterController = GetComponent<CharacterController>();
        locomotion.switchDuration = moveConfig.switchDuration;
        locomotion.Init(moveConfig.spline, this.transform.position);
        MoveSpeed = moveConfig.moveSpeed;
        // Read back through the getter, so with enableMove false the saved normal speed is 0.
        moveSpeedBackup = MoveSpeed;
        this.transform.position = locomotion.transform.position;

        flickerController = new CharacterFlickerController(this);

        MoveType = PlayerMoveType.Normal;
        invincibleType = InvincibleType.None;
        invincibleTimer = new Timer(invincibleTime);

        BindingManager manager = BindingManager.Instance;
        hintViewModel = new HintViewModel(hintDuration);
        manager.AddSource(hintViewModel, "HintViewModel");

        attributeConfig.BindSource(true);
        attributeConfig.Reset();
        attributeConfig.AttackPoint = GameData.Instance ? GameData.Instance.DataSource.AttackPoint : 1;

        rollingConfig.attackBox.SetEnable(false);
        impactConfig.attackBox.SetEnable(false);

        // Saved before any slide can shrink the collider.
        rollingConfig.srcCenter = characterController.center;
        rollingConfig.srcHeight = characterController.height;

        var col = blockSensor.GetComponent<BoxCollider>();
        rollingConfig.frontSrcSize = col.size;
        rollingConfig.frontSrcCenter = col.center;

        // OnSwitchEnd updates the camera lane shift after every finished switch.
        locomotion.SwitchEnd += OnSwitchEnd;

        rollingConfig.attackBox.perfectAttackCheck = perfectAttackController;

        blockSensor.TriggerEnter += FrontTriggerEnter;
        footSensor.TriggerEnter += OnTouchGround;
        enemySensor.TriggerEnter += OnFrontTargetInsight;
        enemySensor.TriggerExit += OnFrontTargetExitSight;
        // The foot sensor stays off until a jump or fall state needs landing detection.
        footSensor.SetEnable(false);

        footObstacleSensor.TriggerEnter += FootObstacleSensorEnter;

        animatorStateController.BindTagLayer(RollTagHash, 1);
        animatorStateController.BindTagLayer(JumpTagHash, 1);
        animatorStateController.BindTagLayer(HurtTagHash, 6);
        animatorStateController.BindTagLayer(AttackTagHash, 5);
        animatorStateController.BindTagLayer(ThrowTaghash, 5);
        animatorStateController.BindTagLayer(AirAttackTagHash, 5);
        animatorStateController.BindTagLayer(BossCounterAttackTagHash, 5);

        renders = animator.GetComponentsInChildren<Renderer>();

        hsm = new HierarchicalStateMachine(enableDebug, gameObject);
        var states = new List<IState>();
        states.Add(new IdleState(this, hsm));
        states.Add(new SplineJumpState(this, hsm));
        states.Add(new SpecialMoveState(this, hsm));
        states.Add(new StepLeftState(this, hsm));
        states.Add(new StepRightState(this, hsm));
        states.Add(new WallRunFadeState(this, hsm));
        states.Add(new TutorialSlideAttackState(this, hsm));
        states.Add(new SlideState(this, hsm));
        states.Add(new KnockBackState(this, hsm));
        states.Add(new KnockAirState(this, hsm));
        states.Add(new KnockFallState(this, hsm));
        states.Add(new CrashState(this, hsm));
        states.Add(new JumpState(this, hsm));
        states.Add(new AirJumpState(this, hsm));
        states.Add(new FallState(this, hsm));
        states.Add(new ImpactState(this, hsm));
        states.Add(new PreAirAttackState(this, hsm));
        states.Add(new PreAirComboState(this, hsm));
        states.Add(new AirAttackFallState(this, hsm));
        states.Add(new WaittingReviveState(this, hsm));
        states.Add(new DeadState(this, hsm));
        states.Add(new GlideState(this, hsm));
        states.Add(new RevivingPositionSnapState(this, hsm));
        states.Add(new RevivingShowState(this, hsm));
        states.Add(new RevivingState(this, hsm));
        states.Add(new PrepareDizzyBattleState(this, hsm));
        states.Add(new TauntState(this, hsm));
        states.Add(new IntroState(this, hsm));
        states.Add(new VictoryState(this, hsm));
        states.Add(new PrepareFlyState(this, hsm));
        states.Add(new FlyingState(this, hsm));
        states.Add(new SplineMoveState(this, hsm));
        states.Add(new SpringRunState(this, hsm));
        states.Add(new SkillState(this, hsm));
        states.Add(new CounterState(this, hsm));
        states.Add(new BossCounterState(this, hsm));
        states.Add(new BossCounterExitState(this, hsm));
        states.Add(new CounterDeadState(this, hsm));
        states.Add(new BowAttackState(this, hsm));
        states.Add(new RelayViewState(this, hsm));
        states.Add(new VictoryViewState(this, hsm));
        states.Add(new ShowState(this, hsm));
        // With the intro, the model stays hidden until something outside shows it.
        if (enableIntro)
        {
            hsm.Init(states, typeof(IntroState).Name);
            animator.gameObject.SetActive(false);
        }
        else
        {
            hsm.Init(states, typeof(IdleState).Name);
        }

        // States shown by the debug window.
        debugStates = new List<IState>();
        debugStates.Add(states.Find(x => x.GetType() == typeof(StepLeftState)));
        debugStates.Add(states.Find(x => x.GetType() == typeof(StepRightState)));
        debugStates.Add(states.Find(x => x.GetType() == typeof(JumpState)));
        debugStates.Add(states.Find(x => x.GetType() == typeof(PreAirAttackState)));
        debugStates.Add(states.Find(x => x.GetType() == typeof(CrashState)));
        debugStates.Add(states.Find(x => x.GetType() == typeof(KnockBackState)));
        debugStates.Add(states.Find(x => x.GetType() == typeof(VictoryState)));
    }

    /// <summary>
    /// Recomputes the camera's sideways focus. It is zero in gaint or in a middle lane, +laneFocusX
    /// without a left neighbor and -laneFocusX without a right neighbor; the right-side check wins
    /// if both are missing.
    /// </summary>
    private void OnSwitchEnd()
    {
        if(inGaint)
        {
            horizontalFocusOffset = 0;
        }
        else
        {
            horizontalFocusOffset = 0;
            if (locomotion.CurrentLane && locomotion.CurrentLane.leftSpline == null)
            {
                horizontalFocusOffset = laneFocusX;
            }
            if (locomotion.CurrentLane && locomotion.CurrentLane.rightSpline == null)
            {
                horizontalFocusOffset = -laneFocusX;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Per frame: timers, speed easing and input come first, then input is dispatched to the
        // handlers, then hsm.Update, UpdateTransform, invincibility, animation speed, flicker and
        // wall timers. groundedFlag is stored last, so IsGrounded compares the next frame against
        // this one.
        inputExtention.Update();
        // The revive window is frozen while a death state runs.
        if (!IsDeadState)
        {
            reviveController.Update();
        }

        hintViewModel.Update();

        UpdateMoveSpeed();
        GetInput();
        // Tutorial and FPS modes handle input elsewhere. Down and Up go first, then left and right
        // with revertInput swapping them.
        if (!tutorialMode && !fpsModeEnabled)
        {
            if (pendingInput == GameInput.VirtualButton.Down)
            {
                HandleInputDown();
            }
            else if (pendingInput == GameInput.VirtualButton.Up)
            {
                HandleInputUp();
            }
            else
            {
                if (pendingInput == GameInput.VirtualButton.Left)
                {
                    if (revertInput)
                        HandleInputRight();
                    else
                        HandleInputLeft();
                }
                else if (pendingInput == GameInput.VirtualButton.Right)
                {
                    if (revertInput)
                        HandleInputLeft();
                    else
                        HandleInputRight();
                }
                else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Bomb) && inputExtention.IsDoubleTapValid())
                {
                    HandleInputBomb();
                }
                //Single Tap
                else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.SingleTap))
                {
                    if (!counterController.disableSingleTap && !inGaint && !IsDriving && !IsBoostMoving && !IsRidingRocket)
                    {
                        PowerUpItemCreator.Instance.TakeWeaponSkill();
                    }
                }
            }
        }

        hsm.Update();

        UpdateTransform();

        UpdateInvincibleTimer();

        UpdateRunAnimationSpeed();

        flickerController.OnUpdate();

        UpdateSensorTimer();

        groundedFlag = this.characterController.isGrounded;

        if (OnPositionUpdate != null)
        {
            OnPositionUpdate();
        }

        // Finishes an AutoSnapToCenter that had to wait for a running switch.
        if(!locomotion.IsSwitching && pendingAutoSwitch)
        {
            AutoSnapToCenter();
            pendingAutoSwitch = false;
        }
    }

    #endregion

    #region Logic Methon
    /// <summary>
    /// Clears the static reference so Instance does not return a disabled object.
    /// </summary>
    void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// Unbinds the attribute source and removes the hint view model registered in Start.
    /// </summary>
    void OnDestroy()
    {
        attributeConfig.BindSource(false);
        var manager = BindingManager.Instance;
        manager.RemoveSource(hintViewModel);
    }
    #region Death Process

    /// <summary>
    /// Fall off a cliff. If the player is already dead, it only marks a safe-point revive. In
    /// death, waiting or reviving states, or in victory, it does nothing. Otherwise it applies a
    /// hit when not invincible (shield, or one HP with a grace period), then revives at a safe
    /// point if HP remains, even while invincible, or enters DeadState.
    /// </summary>
    void Kill()
    {
        if (IsDead)
        {
            reviveDirection = 1;
            attributeConfig.HP = 0;
            reviveWithSafePoint = true;
            return;
        }
        if (hsm.In("DeadState", "WaittingReviveState", "RevivingState"))
        {
            return;
        }

        if (hsm.In("VictoryState"))
            return;

        deadType = DeadType.FallDownCliff;
        deadOverridePosition = transform.position;
        reviveDirection = 1;
        reviveWithSafePoint = true;

        // A shield is used before HP is touched.
        if (invincibleType == InvincibleType.None)
        {
            if (shieldEffect != null)
            {
                shieldEffect.HandleDamage();
                invincibleTimer = new Timer(shieldEffect.invicinbleTime);
                ChangeInvincibleType(InvincibleType.ShieldEffect);
                shieldEffect = null;
            }
            else if (!IsBoostMoving && (invincibleTimer.IsEnd || invincibleType == InvincibleType.None))
            {
                animator.SetTrigger("StartColor");
                invincibleTimer.Reset();
                invincibleType = InvincibleType.Normal;
                attributeConfig.HP--;
                attributeConfig.HurtAnimationEvent.SetTrigger();

                // Runs after the HP loss, so an ability that restores HP on hurt can keep the
                // player alive.
                attributeConfig.ApplyHurtResumeHpAbility();
                if (attributeConfig.HP > 0)
                {
                    if (hitFx)
                    {
                        hitFx.gameObject.SetActive(true);
                        hitFx.Play();
                    }
                    animator.SetTrigger("Hit");
                    flickerController.StartFlicker(invincibleTimer.Duration);
                }

                if (GameAudioManager.GetInstance())
                {
                    GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Injured);
                }
            }
        }

        // Item effects are cancelled before the revive.
        if (attributeConfig.HP > 0)
        {
            isDead = false;
            ItemEffectManager.Instance.CancelEffect();
            hsm.ChangeState(typeof(RevivingState).Name, true);
        }
        else
        {
            isDead = true;
            hsm.ChangeState(typeof(DeadState).Name, true);
        }
    }
    #endregion

    #region Input
    bool pendingAutoSwitch;

    /// <summary>
    /// Drops the buffered direction.
    /// </summary>
    public void ClearInput()
    {
        pendingInput = GameInput.VirtualButton.None;
    }

    /// <summary>
    /// Keeps one buffered direction. A new press replaces it and restarts inputTimer; after
    /// inputTTL the input is dropped, detected on the frame the timer goes from running to ended.
    /// One direction per frame is taken, checked in the order Left, Right, Up, Down.
    /// </summary>
    void GetInput()
    {
        bool next = inputTimer.IsEnd;
        inputTimer.Update();
        if (!next && inputTimer.IsEnd && pendingInput != GameInput.VirtualButton.None)
        {
            if (enableDebug)
                Debug.LogFormat("Input {0} timeout", pendingInput);
            pendingInput = GameInput.VirtualButton.None;
        }
        if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Left))
        {
            inputTimer.Reset();
            pendingInput = GameInput.VirtualButton.Left;
        }
        else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Right))
        {
            inputTimer.Reset();
            pendingInput = GameInput.VirtualButton.Right;
        }
        else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Up))
        {
            inputTimer.Reset();
            pendingInput = GameInput.VirtualButton.Up;
        }
        else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Down))
        {
            inputTimer.Reset();
            pendingInput = GameInput.VirtualButton.Down;
        }
    }

    /// <summary>
    /// Consumes the buffered input once a handler acts on it.
    /// </summary>
    private void AcceptInput()
    {
        if (enableDebug)
            Debug.LogFormat("Accept Input {0}", pendingInput);
        pendingInput = GameInput.VirtualButton.None;
    }

    #endregion

    #region Update Logic

    /// <summary>
    /// Advances locomotion and moves toward its point. Flight states set the position directly with
    /// flyingHeight added, and spline move and counter snap to the point. In every other state, the
    /// horizontal change plus the wall-run offset goes through CharacterController.Move with a
    /// vertical step taken from the jump step, verticalSpeed, impactSpeed or gravity.
    /// </summary>
    void UpdateTransform()
    {
        if (disableLocomotion)
            return;
        Vector3 src = transform.position;
        locomotion.UpdateLocomotion();
        Vector3 dest = locomotion.WorldPosition;
        if (hsm.In("FlyingState", "PrepareFlyState"))
        {
            dest.y += engineConfig.flyingHeight;
            transform.localRotation = locomotion.LocalRotation;
            transform.position = dest;
            CalculateDistance();

            return;
        }
        if(hsm.In("SplineMoveState", "CounterState"))
        {
            transform.position = dest;
            CalculateDistance();
            return;
        }
        Vector3 movement = dest - src;
        movement += transform.right * wallRunConfig.horizontalOffset;

        if (applyJumpMovement)
        {
            movement.y = jumpConfig.jumpMovement;
        }
        else
        {
            float speed = moveConfig.gravitySpeed;
            // A non-zero verticalSpeed from a jump end replaces gravity until IdleState clears it.
            if (!MathUtility.Approximately(verticalSpeed, 0f, 0.001f))
            {
                speed = verticalSpeed;
            }

            // A ground pound, or a slide that interrupted a jump, falls at impactSpeed.
            if (hsm.In(typeof(ImpactState).Name) || (hsm.In(typeof(SlideState).Name) && previousIsJumping))
            {
                speed = moveConfig.impactSpeed;
            }

            movement.y = speed * Time.deltaTime;
        }


        CollisionFlags collisionFlags = characterController.Move(movement);
        // Rotation follows the spline after the move.
        transform.localRotation = locomotion.LocalRotation;
        CalculateDistance();
    }

    /// <summary>
    /// Adds locomotion's absolute speed times deltaTime to both distance counters. At speed 12 and
    /// 60 fps that is 0.2 per frame.
    /// </summary>
    void CalculateDistance()
    {
        var value = locomotion.AbsSpeed * Time.deltaTime;
        calculatedDistance += value;
        distance += value;
    }
    #endregion

    #region Invincible Logic

    /// <summary>
    /// Counts down the wall contact timers. When one drops below zero, the side stops counting as a
    /// wall, and a wall run on that side falls.
    /// </summary>
    void UpdateSensorTimer()
    {
        if (wallRunConfig.leftSideIsWall)
        {
            wallRunConfig.leftSideWallTimer -= Time.deltaTime;
            if (wallRunConfig.leftSideWallTimer < 0f)
            {
                wallRunConfig.leftSideIsWall = false;
                if (hsm.In("WallRunLeftState"))
                {
                    if (enableDebug)
                    {
                        Debug.Log(wallRunConfig.leftSideWallTimer);
                        Debug.Log("Exit Wall Run left");
                    }

                    hsm.ChangeState(typeof(FallState).Name, true);
                }
            }
        }
        if (wallRunConfig.rightSideIsWall)
        {
            wallRunConfig.rightSideWallTimer -= Time.deltaTime;
            if (wallRunConfig.rightSideWallTimer < 0f)
            {
                wallRunConfig.rightSideIsWall = false;
                if (hsm.In("WallRunRightState"))
                {
                    if (enableDebug)
                        Debug.Log("Exit Wall Run Right");

                    hsm.ChangeState(typeof(FallState).Name, true);
                }
            }
        }
    }
    #endregion

    #region Handle Input

    /// <summary>
    /// Jump input. The checks run in order: an air target starts PreAirComboState from an
    /// air-attack fall and PreAirAttackState otherwise, unless one is already running. Then come a
    /// ground jump from Idle, Slide or ThrowState, an air jump when enabled, and the spring jump.
    /// Gaint, death and boss acceleration refuse it.
    /// </summary>
    public void HandleInputUp()
    {
        if (inGaint || IsDead || isBossBattleAcceleration)
            return;
        var hasTarget = availableTargets.CheckHasTargetToAttack(InputDirectionType.Jump);
        if (hasTarget && !hsm.In(typeof(PreAirComboState).Name, typeof(PreAirAttackState).Name))
        {
            AcceptInput();
            if (hsm.In(typeof(AirAttackFallState).Name))
            {
                hsm.ChangeState(typeof(PreAirComboState).Name, true);
            }
            else
            {
                hsm.ChangeState(typeof(PreAirAttackState).Name, true);
            }
        }
        else if (hsm.In(typeof(IdleState).Name, typeof(SlideState).Name, "ThrowState") && IsGrounded)
        {
            AcceptInput();
            hsm.ChangeState(typeof(JumpState).Name, true);
        }
        else if (enableAirJump && hsm.In(typeof(JumpState).Name) && !characterController.isGrounded)
        {
            AcceptInput();
            hsm.ChangeState(typeof(AirJumpState).Name, true);
        }
        else if (hsm.CurrentStateName == "SpringRunState::SpringIdleState" && IsGrounded)
        {
            AcceptInput();
            hsm.ChangeState("SpringRunState::SpringJumpState", true);
        }

    }

    /// <summary>
    /// Slide input, from the ground, from falling or from a jump. The jump case sets
    /// previousIsJumping, so UpdateTransform drops the slide at impactSpeed.
    /// </summary>
    public void HandleInputDown()
    {
        if (inGaint || isGlideState || IsDead)
            return;
        if (hsm.In(typeof(IdleState).Name, typeof(SlideState).Name, "ThrowState") )
        {
            AcceptInput();
            hsm.ChangeState(typeof(SlideState).Name, true);
        }
        else if (hsm.In(typeof(FallState).Name, typeof(AirAttackFallState).Name))
        {
            AcceptInput();
            hsm.ChangeState(typeof(SlideState).Name, true);
        }
        else if (hsm.In(typeof(JumpState).Name))
        {
            AcceptInput();
            hsm.ChangeState(typeof(SlideState).Name, true);
            previousIsJumping = true;
        }
    }

    /// <summary>
    /// Requests the switch first, then plays the turn animation on the body and engine when that
    /// side is reported switchable.
    /// </summary>
    private void FlySwitchLane(LaneLocomotion.SwitchDirection direction)
    {
        if (locomotion.IsSwitching)
            return;

        AcceptInput();
        locomotion.SwitchLane(direction);
        if (direction == LaneLocomotion.SwitchDirection.Left && locomotion.LeftLaneSwitchable)
        {
            animator.SetTrigger("FlyLeft");
            currentEngineAnimator.Play("TurnLeft",0);
        }
        else if (direction == LaneLocomotion.SwitchDirection.Right && locomotion.RightLaneSwitchable)
        {
            animator.SetTrigger("FlyRight");
            currentEngineAnimator.Play("TurnRight", 0);
        }
    }

    /// <summary>
    /// Right input; the first matching case wins. The cases are an air target combo, a ground step
    /// or edge bump, a step out of a fall, limited air switches, spring run, bumper jump, flying
    /// and skill.
    /// </summary>
    public void HandleInputRight()
    {
        if (IsDead)
            return;
        if (locomotion.IsSwitching)
            return;
        if (hsm.In(typeof(AirAttackFallState).Name, typeof(JumpState).Name, typeof(FallState).Name) && availableTargets.CheckHasTargetToAttack(InputDirectionType.Right))
        {
            AcceptInput();
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
            hsm.ChangeState(typeof(PreAirComboState).Name, true);
        }
        else if (hsm.In(typeof(IdleState).Name, typeof(SlideState).Name, typeof(SpecialMoveState).Name, "ThrowState")&& !isBossBattleAcceleration)
        {
            if (locomotion.RightLaneSwitchable)
            {
                AcceptInput();
                hsm.ChangeState(typeof(StepRightState).Name, true);
            }
            else if (!locomotion.RightLaneSwitchable)
            {
                AcceptInput();
                if (!disableEdgeAnimation)
                    animator.SetTrigger("RightEdge");
            }
        }
        else if (hsm.In(typeof(FallState).Name) && (!locomotion.IsSwitching && !wallRunConfig.rightSideIsWall))
        {
            if (locomotion.RightLaneSwitchable)
            {
                AcceptInput();
                hsm.ChangeState(typeof(StepRightState).Name, true);
            }
            else if (!locomotion.RightLaneSwitchable)
            {
                AcceptInput();
                if (!disableEdgeAnimation)
                    animator.SetTrigger("RightEdge");
            }
        }
        else if (hsm.In(typeof(JumpState).Name) && !IsGlideState && !locomotion.IsSwitching)
        {
            // Air switches stop once switchCount passes airSwitchMaxCount.
            if (locomotion.RightLaneSwitchable && switchCount <= airSwitchMaxCount)
            {
                AcceptInput();
                switchCount += 1;
                locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
            }
        }
        else if (hsm.In(typeof(AirAttackFallState).Name) && !IsGlideState && !locomotion.IsSwitching)
        {
            if (locomotion.RightLaneSwitchable && switchCount <= airSwitchMaxCount)
            {
                AcceptInput();
                switchCount += 1;
                locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
            }
        }
        else if(hsm.In(typeof(SpringRunState).Name) && !locomotion.IsSwitching)
        {
            if (hsm.CurrentStateName == "SpringRunState::SpringIdleState" && switchCount != 0)
                return;

            if (locomotion.RightLaneSwitchable)
            {
                AcceptInput();
                locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
            }
        } 
        else if(hsm.In(typeof(SplineJumpState).Name) && locomotion.RightLaneSwitchable && !locomotion.IsSwitching)
        {
            AcceptInput();
            switchCount += 1;
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
        }
        else if (hsm.In(typeof(FlyingState).Name))
        {
            FlySwitchLane(LaneLocomotion.SwitchDirection.Right);
        }
        else if(hsm.In(typeof(SkillState).Name) && !locomotion.IsSwitching)
        {
            SkillSwitchLane(LaneLocomotion.SwitchDirection.Right);
        }
    }

    /// <summary>
    /// Lane switch during a skill, ignored while one is already running.
    /// </summary>
    private void SkillSwitchLane(LaneLocomotion.SwitchDirection direction)
    {
        if (locomotion.IsSwitching)
            return;

        AcceptInput();
        locomotion.SwitchLane(direction);
    }


    /// <summary>
    /// Left input, with the same cases as HandleInputRight. The ground step is tested before the
    /// air combo.
    /// </summary>
    public void HandleInputLeft()
    {
        if (IsDead)
            return;
        if (locomotion.IsSwitching)
            return;
        if (hsm.In(typeof(IdleState).Name, typeof(SlideState).Name, typeof(SpecialMoveState).Name, "ThrowState")&& !isBossBattleAcceleration)
        {
            if (locomotion.LeftLaneSwitchable && !locomotion.IsSwitching)
            {
                AcceptInput();
                hsm.ChangeState(typeof(StepLeftState).Name, true);
            }
            else if (!locomotion.LeftLaneSwitchable)
            {
                AcceptInput();
                if (!disableEdgeAnimation)
                    animator.SetTrigger("LeftEdge");
            }
        }
        else if (hsm.In(typeof(AirAttackFallState).Name, typeof(JumpState).Name, typeof(FallState).Name) && availableTargets.CheckHasTargetToAttack(InputDirectionType.Left))
        {
            AcceptInput();
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
            hsm.ChangeState(typeof(PreAirComboState).Name, true);
        }
        else if (hsm.In(typeof(FallState).Name) && (!locomotion.IsSwitching && !wallRunConfig.leftSideIsWall))
        {
            if (locomotion.LeftLaneSwitchable && !locomotion.IsSwitching)
            {
                AcceptInput();
                hsm.ChangeState(typeof(StepLeftState).Name, true);
            }
            else if (!locomotion.LeftLaneSwitchable)
            {
                AcceptInput();
                if (!disableEdgeAnimation)
                    animator.SetTrigger("LeftEdge");
            }
        }
        else if (hsm.In(typeof(JumpState).Name, typeof(AirAttackFallState).Name) && !IsGlideState)
        {
            if (locomotion.LeftLaneSwitchable && switchCount <= airSwitchMaxCount)
            {
                AcceptInput();
                switchCount += 1;
                locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);

            }
        }
        else if (hsm.In(typeof(AirAttackFallState).Name) && !IsGlideState)
        {
            if (locomotion.LeftLaneSwitchable && switchCount <= airSwitchMaxCount)
            {
                AcceptInput();
                switchCount += 1;
                locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
            }
        }
        else if (hsm.In(typeof(SpringRunState).Name))
        {
            if(hsm.CurrentStateName == "SpringRunState::SpringIdleState" && switchCount > airSwitchMaxCount)
                return;
            if (locomotion.LeftLaneSwitchable)
            {
                AcceptInput();
                locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
            }
        }
        else if (hsm.In(typeof(SplineJumpState).Name))
        {
            AcceptInput();
            switchCount += 1;
            if (locomotion.LeftLaneSwitchable)
            {
                locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
            }
        }
        else if (hsm.In(typeof(FlyingState).Name))
        {
            FlySwitchLane(LaneLocomotion.SwitchDirection.Left);
        }
        else if(hsm.In(typeof(SkillState).Name))
        {
            SkillSwitchLane(LaneLocomotion.SwitchDirection.Left);
        }
    }

    /// <summary>
    /// Refused during counters and multi-click counters.
    /// </summary>
    public void HandleInputBomb()
    {
        if (hsm.In(typeof(CounterState).Name, "BossCounterState"))
            return;

        if (counterController.InMutipleClickCounter)
            return;

        if (isHuntingState)
        {
        }
        else if(hsm.In("DrivingCarState"))
        {
        }
    }
    #endregion

    /// <summary>
    /// Counts a jump-over for the task data when the character passes over an element that can be
    /// jumped while it is jumping. The component is looked up on the rigidbody if there is one.
    /// </summary>
    private void FootObstacleSensorEnter(Collider obj)
    {
        var rigidbody = obj.attachedRigidbody;
        var jumpOverObj = rigidbody ? rigidbody.GetComponent<IJumpOverElement>() : obj.GetComponent<IJumpOverElement>();
        if (jumpOverObj != null && jumpOverObj.CanJumpOver && IsJumping)
        {
            TaskViewModel.Instance.AddData(1, Gravity.DravoRo.KPIType.JumpOverObstacle);
        }
    }

    /// <summary>
    /// Every slicable target updates the roll target. Only targets on the current or next spline,
    /// and not boost-type attack enemies, join currentTartgets.
    /// </summary>
    private void OnFrontTargetInsight(Collider other)
    {
        var baseEnemy = other.GetComponent<IEnemy>();
        var slicableTarget = other.GetComponent<ISlicableTarget>();
        
        if (slicableTarget == null)
            return;

        availableTargets.UpdateRollTarget(slicableTarget);

        if(slicableTarget.Locomotion && slicableTarget.Locomotion.CurrentSpline != locomotion.CurrentSpline && slicableTarget.Locomotion.CurrentSpline != locomotion.CurrentSpline.NextSpline)
        {
            return;
        }
        var attackEnemy = baseEnemy as AttackEnemy;
        if (attackEnemy && attackEnemy.attackType == AttackEnemy.AttackType.Boost)
            return;

        if (!rollingConfig.currentTartgets.Contains(baseEnemy))
        {
            rollingConfig.currentTartgets.Add(baseEnemy);
        }
    }

    /// <summary>
    /// Removes the enemy when it leaves the sensor.
    /// </summary>
    private void OnFrontTargetExitSight(Collider other)
    {
        var baseEnemy = other.GetComponent<IEnemy>();



        if (rollingConfig.currentTartgets.Contains(baseEnemy))
        {
            rollingConfig.currentTartgets.Remove(baseEnemy);
        }
    }

    /// <summary>
    /// Block sensor contact. It is ignored in victory, boss acceleration, boost, death states and
    /// skills. Otherwise it applies a hit (shield or grace), damages or kills what was hit, and
    /// records death and revive data from an Obstacle. At zero HP it crashes or knocks back; with
    /// HP left it may revive at a safe point.
    /// </summary>
    void FrontTriggerEnter(Collider other)
    {

        if (hsm.In("VictoryState"))
            return;

        if (InBossBattleAcceleration)
            return;

        if (IsBoostMoving)
            return;
        if (IsDeadState)
        {
            return;
        }
        if (hsm.In(typeof(SkillState).Name))
            return;

        if (enableDebug)
            Debug.Log("Blocked by " + other.name, other);

        var obstacle = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<Obstacle>() : other.GetComponent<Obstacle>();

        if (invincibleType == InvincibleType.None && !hsm.In("RelayViewState"))
        {
            if (shieldEffect != null)
            {
                shieldEffect.HandleDamage();
                invincibleTimer = new Timer(shieldEffect.invicinbleTime);
                ChangeInvincibleType(InvincibleType.ShieldEffect);
                shieldEffect = null;
            }
            else if (invincibleTimer.IsEnd || invincibleType == InvincibleType.None || isHuntingState)
            {
                animator.SetTrigger("StartColor");
                invincibleTimer.Reset();
                invincibleType = InvincibleType.Normal;
                // While hunting, the car speeds up instead of HP being lost.
                if(isHuntingState && huntingCar)
                {
                    huntingCar.EnableFastMove();
                }
                else
                {
                    attributeConfig.HP--;
                    if (GameAudioManager.GetInstance())
                    {
                        GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Injured);
                    }
                }
                attributeConfig.HurtAnimationEvent.SetTrigger();
                attributeConfig.ApplyHurtResumeHpAbility();
                if (attributeConfig.HP > 0)
                {
                    if (hitFx)
                    {
                        hitFx.gameObject.SetActive(true);
                        hitFx.Play();
                    }
                    animator.SetTrigger("Hit");
                }
            }
        }

        // Anything damageable takes the boost attack box damage; a plain obstacle is killed
        // instead.
        var target = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<IDamageable>() : other.GetComponent<IDamageable>();
        if (target != null)
        {
            target.Damage(boostController.attackBox.damage);
        }
        else if (obstacle)
        {
            obstacle.Kill();
        }

        if (obstacle)
        {
            deadType = obstacle.effectPlayerDeadType;
            reviveWithSafePoint = obstacle.reviveWithSafePoint;
            reviveDirection = obstacle.safePointDirection;
            if (obstacle.overridedReviveSpline)
            {
                overrideReviveSpline = obstacle.overridedReviveSpline;
                if (obstacle.overridedReviveSpline == null)
                {
                    Debug.LogError("Spline is Null on obstacle " + obstacle.name);
                }
            }
        }
        else
        {
            deadType = DeadType.KnockWall;
        }

        // In the relay view the hit is recorded but causes no state change.
        if(hsm.In("RelayViewState"))
        {
            return;
        }
        
        if (attributeConfig.HP > 0)
        {
            // With HP left, a safe-point revive happens only for a negative direction or an
            // override spline.
            if (reviveWithSafePoint)
            {
                if (reviveDirection < 0 || (obstacle && obstacle.overridedReviveSpline))
                {
                    hsm.ChangeState(typeof(RevivingState).Name, true);
                }
            }
        }
        else
        {
            isDead = true;

            if (deadType == DeadType.KnockMoveCar)
            {
                hsm.ChangeState(typeof(KnockBackState).Name, true);
            }
            else
            {
                hsm.ChangeState(typeof(CrashState).Name, true);
            }
        }
    }

    /// <summary>
    /// First ground contact after a jump or fall sets touchGround once; a bumper jump also resets
    /// the animator.
    /// </summary>
    void OnTouchGround(Collider other)
    {
        if (hsm.In(typeof(JumpState).Name, "FallingState", typeof(SplineJumpState).Name, typeof(SplineMoveState).Name, typeof(AirAttackFallState).Name) && !touchGround)
        {
            if (enableDebug)
                Debug.Log("TouchGround");
            touchGround = true;
            if (hsm.In(typeof(SplineJumpState).Name))
                ResetAnimator(false);
        }
    }

    /// <summary>
    /// Later checks overwrite earlier ones, so when several buttons go down in one frame Down wins,
    /// then Up, Right and Left.
    /// </summary>
    private void UpdatePendingMove()
    {
        if (tutorialMode)
        {
            pendingMove = GameInput.VirtualButton.None;
            return;
        }
        if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Left))
        {
            pendingMove = GameInput.VirtualButton.Left;
        }
        if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Right))
        {
            pendingMove = GameInput.VirtualButton.Right;
        }
        if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Up))
        {
            pendingMove = GameInput.VirtualButton.Up;
        }
        if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Down))
        {
            pendingMove = GameInput.VirtualButton.Down;
        }
    }

    private void ResetPendingMove()
    {
        pendingMove = GameInput.VirtualButton.None;
    }

    /// <summary>
    /// End of a step. With no buffered move it goes to Idle or Fall. Otherwise, after swapping
    /// sides under revertInput, it chains a step, slide or jump if allowed. The buffer is cleared
    /// in every case.
    /// </summary>
    private void HandleStepEnd()
    {
        if (pendingMove == GameInput.VirtualButton.None)
        {
            if (characterController.isGrounded)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
            else
            {
                hsm.ChangeState(typeof(FallState).Name, true);
            }
            return;
        }

        if (revertInput)
        {
            if (pendingMove == GameInput.VirtualButton.Left)
            {
                pendingMove = GameInput.VirtualButton.Right;
            }
            else if (pendingMove == GameInput.VirtualButton.Right)
            {
                pendingMove = GameInput.VirtualButton.Left;
            }
        }

        if (pendingMove == GameInput.VirtualButton.Left && locomotion.LeftLaneSwitchable)
        {
            AcceptInput();
            hsm.ChangeState(typeof(StepLeftState).Name, true);
        }
        else if (pendingMove == GameInput.VirtualButton.Right && locomotion.RightLaneSwitchable)
        {
            AcceptInput();
            hsm.ChangeState(typeof(StepRightState).Name, true);
        }
        else if (pendingMove == GameInput.VirtualButton.Down && !inGaint)
        {
            AcceptInput();
            hsm.ChangeState(typeof(SlideState).Name, true);
        }
        else if (pendingMove == GameInput.VirtualButton.Up && IsGrounded && !inGaint)
        {
            AcceptInput();
            hsm.ChangeState(typeof(JumpState).Name, true);

        }
        pendingMove = GameInput.VirtualButton.None;
    }

    /// <summary>
    /// End of a jump. A buffered Up jumps again only when grounded, and no buffered input lands in
    /// Idle or falls. Other buffered moves cause no state change here. The buffer is cleared in
    /// every case.
    /// </summary>
    private void HandleJumpEnd()
    {
        if (pendingMove == GameInput.VirtualButton.Up)
        {
            if (characterController.isGrounded)
            {
                AcceptInput();
                hsm.ChangeState(typeof(JumpState).Name, true);
            }
        }
        else if (pendingMove == GameInput.VirtualButton.None)
        {
            if (characterController.isGrounded)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
            else
            {
                hsm.ChangeState(typeof(FallState).Name, true);
            }
        }
        pendingMove = GameInput.VirtualButton.None;
    }

    /// <summary>
    /// End of a slide. A buffered Down slides again, and no input returns to Idle.
    /// </summary>
    private void HandleSlideEnd()
    {
        if (pendingMove == GameInput.VirtualButton.Down)
        {
            AcceptInput();
            hsm.ChangeState(typeof(SlideState).Name, true);
        }
        else if (pendingMove == GameInput.VirtualButton.None)
        {
            hsm.ChangeState(typeof(IdleState).Name, true);
        }
        pendingMove = GameInput.VirtualButton.None;
    }


    /// <summary>
    /// Without isEffect, an Effect invincibility cannot be overwritten. Item effects and revives
    /// pass true.
    /// </summary>
    void ChangeInvincibleType(InvincibleType type, bool isEffect = false)
    {
        if (!isEffect)
        {
            if (invincibleType == InvincibleType.Effect)
                return;
        }
        invincibleType = type;
    }

    /// <summary>
    /// Ticks the grace timer. When it runs out the type returns to None, and after a Revive or
    /// ShieldEffect grace the timer is rebuilt with the default invincibleTime.
    /// </summary>
    void UpdateInvincibleTimer()
    {
        if (invincibleType == InvincibleType.None)
            return;
        invincibleTimer.Update();
        if (invincibleTimer.IsEnd)
        {
            if (invincibleType == InvincibleType.Revive || invincibleType == InvincibleType.ShieldEffect)
            {
                invincibleTimer = new Timer(invincibleTime);
            }
            ChangeInvincibleType(InvincibleType.None);
        }
    }

    /// <summary>
    /// Casts up to 5 units from the collider center along direction and returns the hit distance.
    /// When nothing is hit, the default RaycastHit gives 0.
    /// </summary>
    float CalculateWallOffset(Vector3 direction)
    {
        Ray ray = new Ray(transform.position + characterController.center, direction);
        RaycastHit hitInfo;
        Physics.Raycast(ray, out hitInfo, 5f, groundLayerMask);
        return hitInfo.distance;
    }

    #region Animator Event

    /// <summary>
    /// Animation event handler that forwards the message to the current skill when it receives
    /// animation events.
    /// </summary>
    void NotifyAnimationEvent(string message)
    {
        if (skillManager.CharacterSkill == null)
            return;
        if (skillManager.CharacterSkill is IAnimationEventReceiver)
        {
            var eventReceiver = skillManager.CharacterSkill as IAnimationEventReceiver;
            eventReceiver.OnNotifyAnimationEvent(message);
        }
    }

    /// <summary>
    /// Shakes the camera on footsteps, but only while the gaint effect is in its Hold phase.
    /// </summary>
    void FootTrample()
    {
        if (!gaintStateEffect || gaintStateEffect.FadeStateProperty != PlayerStateEffect.FadeState.Hold)
            return;

        if(CameraEffectManager.GetInstance())
        {
            CameraEffectManager.GetInstance().StartEffect("GaintShake", null);
        }
    }

    /// <summary>
    /// Shows or hides the engine object for spring run; hiding also clears the reference.
    /// </summary>
    void StartSpringRun(bool flag)
    {
        var modelTransform = customization.GetModelTransform(CustomizationPosition.Body);

        if (flag)
        {
            currentEngineAnimator.gameObject.SetActive(true);
        }
        else
        {
            currentEngineAnimator.gameObject.SetActive(false);
            currentEngineAnimator = null;
        }
    }

    /// <summary>
    /// Animation event handler. Footstep particles play only in gaint; attack messages play the
    /// weapon effect for the left or right hand.
    /// </summary>
    private void PlayFx(string message)
    {
        if (inGaint && message == LeftFoot)
        {
            leftFootFx.gameObject.SetActive(true);
            leftFootFx.Play();
        }
        else if(inGaint && message == RightFoot)
        {
            rightFootFx.gameObject.SetActive(true);
            rightFootFx.Play();
        }
        else if(message == LeftAttack)
        {
            customization.PlayAttackFx(true);
        }
        else if(message == RightAttack)
        {
            customization.PlayAttackFx(false);
        }
    }

    private const string SpeedTimeScale = "Speed";
    private const string LeftFoot = "LeftFoot";
    private const string RightFoot = "RightFoot";
    private const string LeftAttack = "LeftAttack";
    private const string RightAttack = "RightAttack";

    #endregion

    #region Hunting

    /// <summary>
    /// Turns hunting mode on or off. This swaps the camera effects (unless ignoreCameraEffect),
    /// flips the input sides, toggles the hunt hint, and on exit disables double tap for a short
    /// time. Enemy counter targets are hidden while hunting.
    /// </summary>
    void EnableHuntingState(bool flag, bool ignoreCameraEffect = false)
    {
        if(flag)
        {
            CameraEffectManager manager = CameraEffectManager.GetInstance();
            if (manager && !ignoreCameraEffect)
            {
                manager.StartEffect("RotateCameraEffect", huntingCameraArgs);

                manager.StartEffect("RotateAround", rotateAroundArgs);

            }

            revertInput = true;
            hintViewModel.AnimationEvent.SetTrigger();
            hintViewModel.EnableHuntHint = true;
        }
        else
        {
            CameraEffectManager manager = CameraEffectManager.GetInstance();
            if (manager && !ignoreCameraEffect)
            {
                rotateAroundArgs.revert = true;
                manager.StartResumeCamera();

                manager.StartEffect("RotateAround", rotateAroundArgs);

            }

            revertInput = false;
            hintViewModel.EnableHuntHint = false;
            var ext = Instance.InputExtention;
            ext.DisableDoubleTap(DisableDoubleTapDuration);
        }

        if(GameGUIInstance.Instance)
        {
            GameGUIInstance.Instance.SetEnableEnemyCounterTargets(!flag);
        }
    }

    /// <summary>
    /// Double tap while driving gives a small boost at boostMoveSpeed when the boost controller
    /// allows one.
    /// </summary>
    private void OnDrivingDoubleTap()
    {
        if (!boostController.CanSmallBoost())
            return;

        MoveSpeed = moveConfig.boostMoveSpeed;
        MoveType = PlayerMoveType.Boost;

        boostController.StartSmallBoost(BoostController.AttackType.None);

        InputGuiderHint.Instance.EnableDoubleTapHint = false;
    }

    /// <summary>
    /// Same as the driving boost but at huntingBoostSpeed.
    /// </summary>
    private void OnHuntingDoubleTap()
    {
        if (!boostController.CanSmallBoost())
            return;

        MoveSpeed = moveConfig.huntingBoostSpeed;
        MoveType = PlayerMoveType.Boost;

        boostController.StartSmallBoost(BoostController.AttackType.None);
    }

    #endregion

    #region Revive
    /// <summary>
    /// Clears the death data, adds a fury effect and starts the revive show.
    /// </summary>
    void DoAutoRevive()
    {
        deadType = DeadType.None;
        reviveWithSafePoint = false;
        disableLocomotion = false;
        float time = 0f;
        var data = GameData.Instance.DataSource;

        var status = data.CheckHasAbility(ModifyDataType.DeadBoostTime, ref time);
        BaseEffect effect = ItemEffectManager.Instance.AddEffect(EffectType.FuryAttackEffect.ToString(), EffectDisplayType.None, false);

        if (GameAudioManager.GetInstance())
        {
        }

        hsm.ChangeState(typeof(RevivingShowState).Name, true);
    }
    #endregion

    public void TurnAround()
    {
        animator.Play("Upgrade", 0, 0);
    }
    #endregion

    #region Custom
    public void UpdateAnimator(float deltaTime)
    {
        animator.UpdateAnimator(deltaTime);
    }

    public void PrepareSkill()
    {
        animator.Play("NormalSkill", 5);
        ParticleSystemPlayHelper.PlayFx(skillChargeFx, true);
    }

    /// <summary>
    /// Resets the animator; with resetAttack it also invalidates the current attack.
    /// </summary>
    public void ResetAnimator(bool resetAttack = false)
    {
        animator.ResetAnimator();
        if (resetAttack)
        {
            attackController.IsAttackValid = false;
        }
    }
    #region IHsmUser
    /// <summary>
    /// Hunting messages from a HuntingCar sender. Leaving hunting undoes the mode only if it was
    /// active.
    /// </summary>
    public void HandleMessage(Message message, GameObject sender)
    {
        switch(message)
        {
            case Message.None:
                break;
            case Message.Hunting:
                isHuntingState = true;
                huntingCar = sender.GetComponent<HuntingCar>();
                EnableHuntingState(true);
                break;
            case Message.ExitHunting:
                if(isHuntingState)
                {
                    EnableHuntingState(false);
                }
                isHuntingState = false;
                break;
            default:
                break;
        }

    }
    #endregion

    #region IDamageable
    /// <summary>
    /// Returns false when the hit is refused: victory, tutorial slide, relay, boss victory wait,
    /// slicing, gaint, driving, skills, dizzy prep, death, boss acceleration, a jump attack while
    /// airborne, grace (except while hunting or from a hunting car), boost, or a lucky miss roll.
    /// It returns true when a shield absorbs the hit or it is applied.
    /// </summary>
    public bool Damage(DamageArgs args)
    {
        if (hsm.In(typeof(VictoryState).Name, typeof(TutorialSlideAttackState).Name, typeof(RelayViewState).Name))
            return false;

        if(BossBattleController.Instance && BossBattleController.Instance.InVictoryWaitState())
        {
            return false;
        }

        if (IsSliceAttacking || inGaint
            || hsm.In("DrivingCarState", "PrepareDriveState", typeof(SkillState).Name, typeof(PrepareDizzyBattleState).Name))
            return false;

        if (IsDead)
            return false;

        if(IsDeadState)
        {
            return false;
        }

        if (InBossBattleAcceleration)
            return false;

        if(args.attackType == GenericAttackType.EnemyJumpAttack)
        {
            if(hsm.In(typeof(JumpState).Name, typeof(PreAirAttackState).Name, typeof(PreAirComboState).Name))
            {
                return false;
            }
        }
        // A hunting car hit, or any hit while hunting, ignores the grace.
        if (invincibleType != InvincibleType.None && !isHuntingState && args.attackType != GenericAttackType.HuntingCar)
            return false;

        if (MoveType == PlayerMoveType.Boost || MoveType == PlayerMoveType.RideRocket)
        {
            return false;
        }

        if (IsBoostMoving)
        {
            return false;
        }
        if(GameData.Instance)
        {
            var data = GameData.Instance.DataSource;
            // Rolls the IgnoreEnemyDamagePropobility parameter; on success the hit is a miss.
            bool status = GameDataSourceModel.TestPropbilty(data.GetFloatParameter(ModifyDataType.IgnoreEnemyDamagePropobility));
            if(status)
            {
                ScoreAddController.Instance.EnableMissItem();
                return false;
            }
        }

        if (shieldEffect != null)
        {
            shieldEffect.HandleDamage();
            invincibleTimer = new Timer(shieldEffect.invicinbleTime);
            ChangeInvincibleType(InvincibleType.ShieldEffect);
            shieldEffect = null;
            return true;
        }

        invincibleTimer.Reset();
        invincibleType = InvincibleType.Normal;

        // While hunting, a hit that is not from the hunting car speeds the car up instead of
        // costing HP.
        if(isHuntingState && huntingCar && args.attackType != GenericAttackType.HuntingCar)
        {
            huntingCar.EnableFastMove();
        }
        else
        {
            attributeConfig.HP -= args.damagePoint;

            if (GameAudioManager.GetInstance())
            {
                GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Injured);
            }
        }

        attributeConfig.HurtAnimationEvent.SetTrigger();
        attributeConfig.ApplyHurtResumeHpAbility();

        animator.SetTrigger("StartColor");
        // At zero HP the death state depends on the attack. Bombs, hunting cars and back crashes
        // knock back, counters lead to CounterDeadState, and everything else forces DeadState.
        if (attributeConfig.IsDead && !(hsm.In(typeof(DeadState).Name, typeof(CounterDeadState).Name)))
        {
            isDead = true;
            if (args.attackType == GenericAttackType.GPEBombAttack || args.attackType == GenericAttackType.HuntingCar || args.additionalEffect == AdditionalEffect.BackCrash)
            {
                deadType = DeadType.KnockMoveCar;
                hsm.ChangeState(typeof(KnockBackState).Name, true);
                if(args.additionalEffect == AdditionalEffect.BackCrash && BossBattleController.Instance)
                {
                    BossBattleController.Instance.ClearBullet();
                }
                if (isHuntingState)
                {
                    EnableHuntingState(false, true);
                }
            }
            else if(args.attackType == GenericAttackType.EnemyCounter)
            {
                hsm.ChangeState(typeof(CounterDeadState).Name, false);
            }
            else
            {
                deadType = DeadType.TakeDamage;
                hsm.ForceChangeState(typeof(DeadState).Name);
            }
        }
        else if (!hsm.In(typeof(DeadState).Name, typeof(RevivingState).Name, typeof(WaittingReviveState).Name, typeof(CrashState).Name, typeof(CounterDeadState).Name))
        {
            if (hitFx)
            {
                hitFx.gameObject.SetActive(true);
                hitFx.Play();
            }
            animator.SetTrigger("Hit");
            if (hurtTimeScaleController)
            {
                hurtTimeScaleController.EnableTimeScale(true);
            }
            if(CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect", null);
            }
            // A survivable hit during a counter ends it, returning to SplineMoveState or Idle.
            if (hsm.In(typeof(CounterState).Name))
            {
                if (hsm.PreviousStateName == typeof(SplineMoveState).Name)
                {
                    hsm.ChangeState(typeof(SplineMoveState).Name, true);
                }
                else
                    hsm.ChangeState(typeof(IdleState).Name, true);
            }
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Decides what follows a death. From Normal, a DeadBoostTime ability makes the revive an
    /// ability revive. Without it, one relay per ReviveController is possible when external data
    /// provides a secondary character. If the revive window allows it and this death did not follow
    /// an AutoRevive, Revive runs at once. Otherwise, without a relay, the game pauses in
    /// WaittingReviveState; with one, RelayViewState or AutoRevive follows.
    /// </summary>
    public void Dead()
    {
        attributeConfig.HP = 0;
        isDead = true;
        comboController.InterrupteCombo();
        perfectAttackController.InterruptePerfectCombo();
        CameraEffectManager.GetInstance().StartScreenEffect("Speedline", false);

        if (GameData.Instance == null)
            return;

        var data = GameData.Instance.DataSource;

        var manager = GamePropManager.Instance;
        float reviveTime = 0;

        bool enableRelay = false;
        if (reviveState == ReviveState.Normal)
        {
            enableRelay = data.CheckHasAbility(ModifyDataType.DeadBoostTime, ref reviveTime);
            // The else branch runs whenever the ability was found or no relay is left, so in both
            // cases reviveState becomes AbilityRevive.
            if (!enableRelay && reviveController.CheckCanRelay())
            {
                enableRelay = GameData.Instance.UseExternalData && BagManager.Instance.SecondaryCharacterItem != null;
                if(enableRelay)
                {
                    reviveState = ReviveState.RelayRevive;
                }
            }
            else
                reviveState = ReviveState.AbilityRevive;
        }
        else if (reviveState == ReviveState.AbilityRevive && reviveController.CheckCanRelay())
        {
            enableRelay = GameData.Instance.UseExternalData && BagManager.Instance.SecondaryCharacterItem != null;
            if (enableRelay)
            {
                reviveState = ReviveState.RelayRevive;
            }
        }
        else
            enableRelay = false;

        if (enableRelay)
        {
            
        }
        else
        {
            if (manager != null && !reviveController.CheckCanRevive())
            {
                manager.OverPropPanelEnable = true;
            }
        }

        // Revives straight away through the window ReviveController keeps after a previous revive.
        if (reviveController.CheckCanRevive() && !autoRevive)
        {
            Revive();
            return;
        }

        if (!enableRelay)
        {
            autoRevive = false;
            MoveType = PlayerMoveType.Normal;
            hsm.ChangeState(typeof(WaittingReviveState).Name, true);
            if (manager != null)
                manager.OverPropPanelEnable = true;
            LevelStateMachine.GetInstance().ChangeState("PauseState");
        }
        else
        {
            if(reviveState == ReviveState.RelayRevive)
            {
                hsm.ChangeState(typeof(RelayViewState).Name, false);
            }
            else
            {
                AutoRevive();
            }
        }
    }

    /// <summary>
    /// Finishes a relay or ability revive. It counts the relay or restores HP from the pet's revive
    /// skill, restarts the revive window, resumes the level with revive grace, and then goes to
    /// Idle for a relay, the revive show in place, or RevivingState for cliff and safe-point cases.
    /// </summary>
    public void AutoRevive()
    {
        ClearInput();
        if(reviveState == ReviveState.RelayRevive)
        {
            reviveController.DoRelay();
        }
        else if(reviveState == ReviveState.AbilityRevive)
        {
            var bagManager = BagManager.Instance;
            float reviveTime = 0;
            if (bagManager.CurrentPetItem.PetSkillModel.IsReviveSkill)
            {
                // ResetWithHP gets the first pet's revive CoolDownTime, the second pet's, or 0
                // when neither pet has a revive skill.
                reviveTime = bagManager.CurrentPetItem.PetSkillModel.CoolDownTime;
            }
            else if (bagManager.CurrentSecondPetItem.PetSkillModel.IsReviveSkill)
            {
                reviveTime = bagManager.CurrentSecondPetItem.PetSkillModel.CoolDownTime;
            }
            attributeConfig.ResetWithHP(reviveTime);
            customization.PlayPetReviveEffect();
        }
       

        // Two flicker requests follow. With autoReviveSpan 4 and reviveInvincibleTime 2, the
        // second is ignored because 4 seconds remain.
        if (reviveController.CheckReviveCountValid())
        {
            flickerController.StartFlicker(autoReviveSpan);
        }

        autoRevive = true;
        reviveController.ResetTimer();

        skillLocked = false;

        revertInput = false;

        LevelStateMachine.GetInstance().ChangeState("NormalState");

        invincibleTimer = new Timer(reviveInvincibleTime);
        ChangeInvincibleType(InvincibleType.Revive, true);
        flickerController.StartFlicker(reviveInvincibleTime);

        isDead = false;
        previousIsCounter = false;

        ResetAnimator(true);
        UpdateRunAnimationSpeed(true);
        BossBattleController.Instance.ResetBossAI();
        if(reviveState == ReviveState.RelayRevive)
        {
            hsm.ChangeState(typeof(IdleState).Name, true);
        }
        else if(deadType != DeadType.FallDownCliff && !reviveWithSafePoint)
        {
            locomotion.gameObject.SetActive(true);

            MoveSpeed = moveSpeedBackup;
            locomotion.InitWithoutRotationReset(locomotion.CurrentSpline, this.transform.position);

            locomotion.UpdateLocomotion();
            // Two locomotion updates after re-seating, as in the safe-point revives.
            locomotion.UpdateLocomotion();

            if (ChunkManager.Instance)
            {
                ChunkManager.Instance.ResetPlayerDistance();
            }
            DoAutoRevive();
        }
        else
        {
            hsm.ChangeState(typeof(RevivingState).Name, true);
        }
    }

    /// <summary>
    /// Full revive, run when the revive window allows it or a prop is spent. It resets attributes
    /// and revive state, revives in place through RevivingShowState, or through RevivingState after
    /// a cliff fall or safe-point death, and grants revive grace. It then counts the revive, which
    /// restarts the window.
    /// </summary>
    public void Revive()
    {
        ClearInput();
        attributeConfig.Reset();
        customization.ChangeBack();
        if (reviveController.CheckReviveCountValid())
        {
            flickerController.StartFlicker(autoReviveSpan);
        }

        autoRevive = false;

        reviveState = ReviveState.Normal;
        skillLocked = false;

        revertInput = false;

        LevelStateMachine.GetInstance().ChangeState("NormalState");
        // Only the in-place revive applies the pending prop and requests the magnet effect.
        if (deadType != DeadType.FallDownCliff && !reviveWithSafePoint)
        {
            ItemEffectManager manager = ItemEffectManager.Instance;
            if (manager != null && pendingProp != null)
            {
                manager.AddEffect(pendingProp.effectName, EffectDisplayType.None, false);
            }

            needMagnetEffect = true;

            disableLocomotion = false;
            locomotion.gameObject.SetActive(true);

            MoveSpeed = moveSpeedBackup;

            deadType = DeadType.None;
            reviveWithSafePoint = false;

            isDead = false;

            previousIsCounter = false;
            if (ChunkManager.Instance)
            {
                ChunkManager.Instance.ResetPlayerDistance();
            }

            hsm.ChangeState(typeof(RevivingShowState).Name, true);
        }
        else
        {
            hsm.ChangeState(typeof(RevivingState).Name, true);
        }

        invincibleTimer = new Timer(reviveInvincibleTime);
        ChangeInvincibleType(InvincibleType.Revive, true);

        if (GamePropManager.Instance)
        {
            GamePropManager.Instance.AddAutoPropEffect(Gravity.DravoRo.EffectOpportunity.GameOver);
        }

        flickerController.StartFlicker(reviveInvincibleTime);

        UpdateRunAnimationSpeed(true);
        skillManager.RefreshSkill();

        autoRevive = false;
        // Increments the count and restarts the window. With maxReviveCount 4, after the first
        // Revive the count is 1, so a death within autoReviveSpan seconds revives at once through
        // Dead.
        reviveController.AddReiveCount();
        ResetAnimator(true);
        if (GameAudioManager.GetInstance())
        {
        }
        BossBattleController.Instance.ResetBossAI();
    }

    /// <summary>
    /// Resets the revive count first, so the prop revive starts a fresh count of 1.
    /// </summary>
    public void ReviveWithProp(GamePropManager.ReviveItem prop)
    {
        pendingProp = prop;
        reviveController.Reset();
        Revive();
    }

    /// <summary>
    /// Height above the ground directly below, or float.MinValue when the ray finds no ground.
    /// </summary>
    public float GetProjectedHeight()
    {
        RaycastHit hitInfo;
        bool isDetected = Physics.Raycast(transform.position, Vector3.down, out hitInfo, float.PositiveInfinity, groundLayerMask);
        if (isDetected)
        {
            return transform.position.y - hitInfo.point.y;
        }
        else
        {
            return float.MinValue;
        }
    }
    #endregion

    #region Item Effect Event Notification

    /// <summary>
    /// An item effect has started, unless the player is dead. Every effect except Perfect and
    /// DeadBoost locks and cancels the character skill. Then the effect-specific setup runs:
    /// invincibility, boost, perfect, gaint, driving, flying or spring.
    /// </summary>
    public void EffectStartNotify(BaseEffect effect, StateEffectType effectType)
    {
        if (IsDead)
            return;

        skillLocked = (effectType != StateEffectType.Perfect) && !(effectType == StateEffectType.DeadBoost);

        BaseCharacterSkill skill = skillManager.CharacterSkill;
        if (skill && skillLocked)
        {
            skill.SetEnableSkill("PlayerController", true);
            skill.CancelSkill();
        }

        if (PowerUpItemCreator.Instance)
        {
            PowerUpItemCreator.Instance.SetEnableWeaponView(false);
        }

        switch (effectType)
        {
            case StateEffectType.None:
                break;
            case StateEffectType.Invincible:
                ChangeInvincibleType(InvincibleType.Effect, true);
                break;
            case StateEffectType.Boost:
                MoveType = PlayerMoveType.SpeedUp;
                boostController.StartBoost(BoostController.AttackType.Boost);
                boostController.attackBox.damage.attackType = GenericAttackType.PlayerBoost;
                break;
            case StateEffectType.DeadBoost:
                break;
            case StateEffectType.Perfect:
                perfectAttackController.mustPerfect = true;
                break;
            // Gaint disables the block sensor, moves at the base speed with a boost attack, raises
            // the collider center, flips input, and hides the pet and effect particles.
            case StateEffectType.Gaint:
                inGaint = true;
                gaintStateEffect = effect as PlayerStateEffect;
                blockSensor.SetEnable(false);
                MoveType = PlayerMoveType.Boost;
                MoveSpeed = baseMoveSpeed;
                boostController.attackBox.damage.attackType = GenericAttackType.PlayerSpecialSkill;
                boostController.StartBoost(BoostController.AttackType.Gaint);
                characterController.center = gaintCenter;
                hintViewModel.AnimationEvent.SetTrigger();
                hintViewModel.EnableGaintHint = true;
                revertInput = true;
                customization.SetEnablePet(false);
                if(ItemEffectManager.Instance)
                {
                    ItemEffectManager.Instance.SetEffectFxEnable(false);
                }
                break;
            case StateEffectType.Driving:
                if (IsDead)
                    return;
                hsm.ForceChangeState("PrepareDriveState");
                hintViewModel.AnimationEvent.SetTrigger();
                hintViewModel.EnableCarHint = true;
                break;
            case StateEffectType.Flying:
                if (IsDead)
                    return;
                hsm.ForceChangeState(typeof(PrepareFlyState).Name);
                hintViewModel.AnimationEvent.SetTrigger();
                hintViewModel.EnableFlyHint = true;
                break;
            case StateEffectType.Spring:
                if (IsDead)
                    return;
                hsm.ChangeState(typeof(SpringRunState).Name, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// An item effect has ended. It unlocks the skill, shows the weapon view and undoes the
    /// effect's setup.
    /// </summary>
    public void EffectEndNotify(BaseEffect effect, StateEffectType effectType)
    {
        skillLocked = false;

        BaseCharacterSkill skill = skillManager.CharacterSkill;
        if (skill)
        {
            skill.SetEnableSkill("PlayerController", false);
        }
       
        if (PowerUpItemCreator.Instance)
        {
            PowerUpItemCreator.Instance.SetEnableWeaponView(true);
        }

        switch (effectType)
        {
            case StateEffectType.None:
                break;
            case StateEffectType.Invincible:
                ChangeInvincibleType(InvincibleType.None, true);
                break;
            case StateEffectType.Boost:
                MoveType = PlayerMoveType.Normal;
                boostController.EndBoost(BoostController.AttackType.Boost);
                break;
            // When the death-boost effect ends, the character dies.
            case StateEffectType.DeadBoost:
                isDead = true;
                hsm.ChangeState(typeof(DeadState).Name, false);
                break;
            case StateEffectType.Perfect:
                perfectAttackController.mustPerfect = false;
                break;
            case StateEffectType.Gaint:
                characterController.center = rollingConfig.srcCenter;
                inGaint = false;
                blockSensor.SetEnable(true);
                MoveType = PlayerMoveType.Normal;
                boostController.EndBoost(BoostController.AttackType.Gaint);
                revertInput = false;
                MoveSpeed = moveSpeedBackup;
                if(customization.GetModel(CustomizationPosition.PetLeft))
                {
                    customization.GetModel(CustomizationPosition.PetLeft).SetActive(true);
                }
                if(!locomotion.IsSwitching)
                {
                    OnSwitchEnd();
                }
                if(ItemEffectManager.Instance)
                {
                    ItemEffectManager.Instance.SetEffectFxEnable(true);
                }
                break;
            case StateEffectType.Driving:
                if (!IsDead && !IsVictory)
                {
                    hsm.ChangeState(typeof(IdleState).Name, true);
                }
                break;
            case StateEffectType.Flying:
                if (!IsDead && !IsVictory)
                {
                    hsm.ChangeState(typeof(FallState).Name, true);
                }
                // Landing from flight grants grace, but ChangeInvincibleType without isEffect
                // leaves an Effect invincibility in place.
                invincibleTimer.Reset();
                ChangeInvincibleType(InvincibleType.Revive, false);
                break;
            case StateEffectType.Spring:
                if (IsDead || IsVictory)
                    break;
                if (IsGrounded)
                {
                    hsm.ChangeState(typeof(IdleState).Name, true);
                }
                else
                {
                    hsm.ChangeState(typeof(FallState).Name, true);
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region Spline Move State
    /// <summary>
    /// Starts SplineMoveState with the given data. It is refused while dead or switching lanes.
    /// Without force, a request during a running spline move is queued in pendingSplineMove.
    /// </summary>
    public bool DoSplineMoveDisableSwitchLane(SplineBumper.SplineMoveData moveData, bool force = false)
    {
        if (IsDead || attributeConfig.IsDead || locomotion.IsSwitching)
            return false;
        if (!force && hsm.In(typeof(SplineMoveState).Name))
        {
            pendingSplineMove = moveData;
            return true;
        }

        animator.Play("Null", 3, 0f);
        if (ItemEffectManager.Instance)
        {
            ItemEffectManager.Instance.CancelEffect();
        }

        pendingSplineMove = null;
        splineMovedata = moveData;
        hsm.ForceChangeState(typeof(SplineMoveState).Name);

        return true;
    }

    public void PlayBumperAnimation()
    {
        animator.SetTrigger("BumperJump");
    }

    /// <summary>
    /// Starts SplineJumpState with the given data, cancelling the skill and item effects. Without
    /// force, a request during a running bumper jump is queued in pendingSplineMove.
    /// </summary>
    public bool DoSplineMove(SplineBumper.SplineMoveData moveData, bool force = false)
    {
        if (IsDead || attributeConfig.IsDead)
            return false;

        if (!force && hsm.In(typeof(SplineJumpState).Name))
        {
            pendingSplineMove = moveData;
            return true;
        }

        // CharacterSkill is cancelled when one is equipped.
        if (skillManager.CharacterSkill)
            skillManager.CharacterSkill.CancelSkill();
        animator.Play("Null", 3, 0f);
        if (ItemEffectManager.Instance)
        {
            ItemEffectManager.Instance.CancelEffect();
        }

        pendingSplineMove = null;
        splineMovedata = moveData;
        hsm.ForceChangeState(typeof(SplineJumpState).Name);

        return true;
    }
    #endregion

    /// <summary>
    /// Enters a speed zone. It is ignored during boost, speed-up, death or an active zone.
    /// acceleration adds the speed particles, speed lines, the zone attack and the edge-animation
    /// block.
    /// </summary>
    public void StartSpeedUp(float maxSpeed, bool bossBattleAcceleration, bool acceleration = true, GenericAttackType attackType = GenericAttackType.AccelerationAttack)
    {
        if (moveType == PlayerMoveType.Boost || moveType == PlayerMoveType.SpeedUp)
            return;

        if (IsDead || hsm.In(typeof(SpecialMoveState).Name))
            return;

        isBossBattleAcceleration = bossBattleAcceleration;

        hsm.ChangeState(typeof(SpecialMoveState).Name, true);

        moveConfig.accelerationZoneSpeed = maxSpeed;

        if (boostFx && acceleration)
        {
            boostFx.gameObject.SetActive(true);
            boostFx.Play();
        }

        if (acceleration)
        {
            if(CameraEffectManager.GetInstance())
            {
                CameraEffectManager.GetInstance().StartScreenEffect("Speedline", true);
            }

            boostController.EnableAccelerationZoneAttack(true, attackType);

            {
                var audioManager = GameAudioManager.GetInstance();
                if (audioManager)
                {
                }
            }

            disableEdgeAnimation = true;
        }

    }
    /// <summary>
    /// Leaves a speed zone unless it is a boss acceleration or the player is dead. Steps and spline
    /// states finish by themselves; otherwise it goes to Idle or Fall.
    /// </summary>
    public void EndSpeedUp()
    {
        if (InBossBattleAcceleration || IsDead)
            return;
        disableEdgeAnimation = false;

        if (hsm.In(typeof(StepLeftState).Name, typeof(StepRightState).Name, typeof(SplineJumpState).Name, typeof(SplineMoveState).Name))
        {
        }
        else if (characterController.isGrounded)
        {
            hsm.ChangeState(typeof(IdleState).Name, true);
        }
        else
        {
            hsm.ChangeState(typeof(FallState).Name, true);
        }
    }

    #region Move Speed
    /// <summary>
    /// Eases the speed each frame by forwardAcceleration. SpeedUp climbs to boostMoveSpeed and then
    /// becomes Boost; otherwise the speed moves toward moveSpeedBackup without overshooting. With a
    /// normal speed of 15, an acceleration of 30 and a speed of 20 at 60 fps, the speed drops by
    /// 0.5 per frame and lands on exactly 15.
    /// </summary>
    public void UpdateMoveSpeed()
    {
        if (ignoreUpdateMoveSpeed || inGaint)
            return;

        if (MoveType == PlayerMoveType.Boost || MoveType == PlayerMoveType.RideRocket || MoveType == PlayerMoveType.Stop)
            return;

        if (MoveType == PlayerMoveType.SpeedUp)
        {
            float newSpeed = MoveSpeed + moveConfig.forwardAcceleration * Time.deltaTime;
            if (newSpeed > moveConfig.boostMoveSpeed)
            {
                MoveSpeed = moveConfig.boostMoveSpeed;
                MoveType = PlayerMoveType.Boost;
            }
            else
            {
                MoveSpeed = newSpeed;
            }
        }
        else
        {
            if (MoveSpeed > moveSpeedBackup)
            {
                var newSpeed = MoveSpeed - moveConfig.forwardAcceleration * Time.deltaTime;
                if (newSpeed < moveSpeedBackup)
                {
                    MoveSpeed = moveSpeedBackup;
                }
                else
                {
                    MoveSpeed = newSpeed;
                }
            }
            else if (MoveSpeed < moveSpeedBackup)
            {
                var newSpeed = MoveSpeed + moveConfig.forwardAcceleration * Time.deltaTime;
                if (newSpeed > moveSpeedBackup)
                {
                    MoveSpeed = moveSpeedBackup;
                }
                else
                {
                    MoveSpeed = newSpeed;
                }
            }
        }
    }
    #endregion

    #region

    public void PlayerHappy()
    {
        animator.SetTrigger("Happy");
    }

    /// <summary>
    /// Restarts the run pose and clears the step layer.
    /// </summary>
    void SyncMoveAnimation()
    {
        animator.Play("Run", 0, 0);
        animator.Play("Null", 3, 0);
    }

    /// <summary>
    /// Rebinds the animator references after a model change. Only the roll, hurt and jump tags are
    /// bound again here.
    /// </summary>
    public void UpdatePlayerAnimator(GameObject animatorRoot)
    {
        animator = customization.animatorController;
        mainAnimator = animatorRoot.GetComponent<Animator>();
        animatorStateController = animatorRoot.GetComponent<AnimatorStateController>();
        animatorStateController.BindTagLayer(RollTagHash, 1);
        animatorStateController.BindTagLayer(HurtTagHash, 6);
        animatorStateController.BindTagLayer(JumpTagHash, 1);
    }

    /// <summary>
    /// Sets the run animation parameter from the speed. Below speedRange.x it is negative, at the
    /// normal speed 0, and otherwise scaled into 0 to 1 across speedRange. With a range of 10 to
    /// 30, a speed of 20 gives 0.5 and a speed of 5 gives -0.5. Without force it is skipped at the
    /// normal speed.
    /// </summary>
    public void UpdateRunAnimationSpeed(bool force = false)
    {
        if (!mainAnimator.isInitialized)
            return;

        if (inGaint)
            return;

        if (ignoreUpdateAnimationSpeed)
            return;

        if (MathUtility.Approximately(MoveSpeed, moveSpeedBackup, 0.001f) && !force)
            return;

        float speedT = 0.0f;

        if (MoveSpeed < speedRange.x)
        {
            speedT = -Mathf.Clamp01((speedRange.x - MoveSpeed) / speedRange.x);
        }
        else if (MathUtility.Approximately(MoveSpeed, moveSpeedBackup, 0.001f))
        {
            speedT = 0.0f;
        }
        else
        {
            speedT = Mathf.Clamp01((MoveSpeed - speedRange.x) / (speedRange.y - speedRange.x));
        }

        animator.SetFloat(SpeedTimeScale, speedT);
    }
    #endregion

    #region Victory

    /// <summary>
    /// Starts the victory unless dead, removing item effects and cancelling the skill first.
    /// </summary>
    public void DoVictory(ParticleSystem fx)
    {
        if (IsDead)
            return;
        ItemEffectManager.Instance.DeadRemove();

        if (skillManager.CharacterSkill)
        {
            skillManager.CharacterSkill.CancelSkill();
        }
        victoryFx = fx;
        hsm.ForceChangeState(typeof(VictoryState).Name);
    }

    public void DoFail()
    {
        hsm.ForceChangeState("FailState");
    }

    public void ForceChangeToIdle()
    {
        hsm.ForceChangeState(typeof(IdleState).Name);
    }

    /// <summary>
    /// Stops or resumes running, centering the character and blocking input while stopped.
    /// </summary>
    public void StopMove(bool flag)
    {
        if (flag)
        {
            MoveSpeed = 0;
            MoveType = PlayerMoveType.Stop;
            AutoSnapToCenter();
            animator.SetTrigger("StopMove");
            GameInput.Instance.EnableInput = false;
        }
        else
        {
            MoveSpeed = moveSpeedBackup;
            MoveType = PlayerMoveType.Normal;
            animator.SetTrigger("ResumeMove");
            UpdateRunAnimationSpeed(true);
            GameInput.Instance.EnableInput = true;
        }
    }

    /// <summary>
    /// Moves off an edge lane toward the middle; during a switch the request waits for Update to
    /// finish it.
    /// </summary>
    public void AutoSnapToCenter()
    {
        if(locomotion.IsSwitching)
        {
            pendingAutoSwitch = true;
            return;
        }
        if (locomotion.CurrentLane.leftSpline == null)
        {
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Right);
        }
        else if (locomotion.CurrentLane.rightSpline == null)
        {
            locomotion.SwitchLane(LaneLocomotion.SwitchDirection.Left);
        }
    }

    /// <summary>
    /// Neighbor spline toward the middle from an edge lane, or the current spline.
    /// </summary>
    public CurvySpline GetCenterSpline()
    {
        if (locomotion.CurrentLane.leftSpline == null)
        {
            return locomotion.CurrentLane.rightSpline;
        }
        else if(locomotion.CurrentLane.rightSpline == null)
        {
            return locomotion.CurrentLane.leftSpline;
        }

        return locomotion.CurrentSpline;
    }

    #endregion

    #region Signal Behaviour

    /// <summary>
    /// Intro signals. The game start intro hides the shadow and pet. Its end places the character
    /// once on the spline, shows it, and recomputes calculatedDistance from the nearest spline
    /// point. Boss intros switch between TauntState and Idle.
    /// </summary>
    public void OnSignal(IntroMessage introMessage)
    {
        if (hsm == null)
            return;

        switch (introMessage)
        {
            case IntroMessage.GameStartIntroStart:
                shadow.SetActive(false);
                customization.SetEnablePet(false);
                hsm.ChangeState(typeof(IntroState).Name, true);
                disableLocomotion = true;
                ignoreUpdateAnimationSpeed = true;
                break;
            case IntroMessage.BossIntroStart:
                hsm.ChangeState(typeof(TauntState).Name, true);
                ResetAnimator(false);
                break;
            case IntroMessage.GameStartIntroEnd:
                hsm.ChangeState(typeof(IdleState).Name, true);
                locomotion.Init(moveConfig.spline, transform.position);
                disableLocomotion = false;
                // Locomotion is switched on for one UpdateTransform to place the character, then
                // switched off again.
                UpdateTransform();
                disableLocomotion = true;
                customization.SetEnablePet(true);
                shadow.SetActive(true);
                ignoreUpdateAnimationSpeed = false;
                MoveSpeed = MoveSpeedBake;
                Vector3 nearestPoint;
                var points = moveConfig.spline;
                // The nearest-point search works in the spline's local space, so the position is
                // converted first.
                var local = points.transform.InverseTransformPoint(transform.position);
                float tf = points.GetNearestPointTF(local, out nearestPoint);
                calculatedDistance = points.TFToDistance(tf);
                break;
            case IntroMessage.PlayerFury:
                animator.SetTrigger("BossInSight");
                break;
            case IntroMessage.BossIntroEnd:
                hsm.ChangeState(typeof(IdleState).Name, true);
                disableLocomotion = false;
                ResetAnimator(false);
                animator.Play("Run", 0);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the renderers, pet and shadow, except while preparing to drive.
    /// </summary>
    public void EnableModel()
    {
        if (hsm.In("PrepareDriveState"))
            return;
        foreach (var item in renders)
        {
            item.enabled = true;
        }
        customization.SetEnablePet(true);
        shadow.SetActive(true);
    }

    /// <summary>
    /// Starts the character skill, or cancels back to Idle when isCancel is set.
    /// </summary>
    public void TakeCharacterSkill(bool isCancel = false)
    {
        if (isCancel)
        {
            hsm.ChangeState(typeof(IdleState).Name, true);
            return;
        }
        if (IsDead || inGaint || isHuntingState)
            return;

        if (hsm.In("VictoryState"))
            return;
        hsm.ChangeState(typeof(SkillState).Name, true);
    }

    private float horizontalFocusOffset;

    /// <summary>
    /// Throw skill from Idle only, with revive-length grace and flicker.
    /// </summary>
    public void TakeThrowSkill()
    {
        if (tutorialMode)
            return;
        if (!hsm.In(typeof(IdleState).Name) || inGaint || isHuntingState)
            return;

        invincibleTimer = new Timer(reviveInvincibleTime);
        ChangeInvincibleType(InvincibleType.Revive, true);
        flickerController.StartFlicker(reviveInvincibleTime);

        hsm.ChangeState("ThrowState", true);

    }

    public void ForceChangeState(string stateName)
    {
        hsm.ForceChangeState(stateName);
    }

    #endregion

    #region Counter Event
    /// <summary>
    /// Sets the run animation parameter directly, skipping it while the animator is inactive.
    /// </summary>
    public void SetMoveAnimationSpeed(float speed)
    {
        if (!animator.isActiveAndEnabled)
            return;
        animator.SetFloat(SpeedTimeScale, speed);
    }

    /// <summary>
    /// Enters CounterState for a CounterEnemy target and BossCounterState otherwise.
    /// </summary>
    public void OnCounterEnter()
    {
        if (IsDead)
            return;

        if (counterController.target is CounterEnemy)
        {
            hsm.ChangeState(typeof(CounterState).Name, true);
        }
        else
        {
            hsm.ChangeState("BossCounterState", true);
        }
    }

    /// <summary>
    /// While dead the dizzy battle is deferred until a revive finishes.
    /// </summary>
    public void NotifyBossDizzy()
    {
        if (IsDead)
        {
            pendingPrepareDizzyBattle = true;
            return;
        }
        pendingPrepareDizzyBattle = false;
        hsm.ChangeState(typeof(PrepareDizzyBattleState).Name, true);
    }

    /// <summary>
    /// Ends a counter. CounterState starts its own countdown through exitFlag. A boss counter goes
    /// to Idle for counter zones and eases out through BossCounterExitState otherwise.
    /// </summary>
    public void OnCounterExit(ISupportCounter target)
    {
        if (hsm.In(typeof(CounterState).Name))
        {
            var counter = hsm.GetStateByName("CounterState");
            (counter as CounterState).exitFlag = true;
        }
        else if (hsm.In("BossCounterState"))
        {
            if (target is ICounterZoneSupport)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
            else
                hsm.ChangeState(typeof(BossCounterExitState).Name, true);
        }
    }

    public void TauntEnemy()
    {
        hsm.ChangeState(typeof(TauntState).Name, true);
    }

    /// <summary>
    /// Starts or ends gliding. GlideState is entered only when the camera args are enabled, and
    /// ending it lands in Idle or Fall.
    /// </summary>
    public void OnEnterGlide(bool flag, float moveSpeed, CameraRotateEffect.RotateCameraArgs args)
    {
        if (flag)
        {
            isGlideState = true;

            CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", args);

            animator.Play("Null", 1, 0);
            animator.Play("Glide", 0, 0);
            if(!args.disabled)
            {
                hsm.ChangeState(typeof(GlideState).Name, false);
            }
        }
        else
        {
            isGlideState = false;
            CameraEffectManager.GetInstance().StartScreenEffect("Speedline", false);
            if (IsGrounded)
            {
                hsm.ChangeState(typeof(IdleState).Name, true);
            }
            else
            {
                hsm.ChangeState(typeof(FallState).Name, true);
            }
            CameraEffectManager.GetInstance().StartResumeCamera();
        }
        disableEdgeAnimation = flag;
    }

    /// <summary>
    /// Accumulates a time scale increase and applies 1 plus the total, clamped to maxSpeedScale.
    /// With a maximum of 1.5 and a total of 0.7, the scale is 1.5.
    /// </summary>
    public void SpeedUpByDistance(float speedUp)
    {
        currentTimeScale += speedUp;
        TimeController.GetInstance().SetTimeScale(SpeedTimeScale, Mathf.Clamp(1 + currentTimeScale, 0f, moveConfig.maxSpeedScale));
    }

    /// <summary>
    /// Writes the height change of the glide curve since the previous call into jumpMovement.
    /// </summary>
    public void UpdateGlideSideMoveJumpMovement(float normalizedTime, ref float lastHeight)
    {
        float curveHeight = moveConfig.glideJumpCurve.Evaluate(normalizedTime) * moveConfig.glideSideMoveHeight;
        jumpConfig.jumpMovement = curveHeight - lastHeight;
        lastHeight = curveHeight;
    }

    #endregion

    #region Custom Impl

    /// <summary>
    /// Removes one side from a lane override, on the trigger if given, else on the lane segment. A
    /// matching type clears it to None, and removing one side of OverrideBoth leaves the other
    /// side.
    /// </summary>
    public void OverrideLaneSwitch(LaneSwitchTrigger trigger, LaneSegment laneSegment, LaneSegment.SegmentType type)
    {
        LaneSegment.SegmentType target = LaneSegment.SegmentType.None;
        if(trigger)
        {
            target = trigger.overrideType;
        }
        else if(laneSegment)
        {
            target = laneSegment.type;
        }
        else
        {
            return;
        }


        if(target == type)
        {
            target = LaneSegment.SegmentType.None;
        }
        else if(type == LaneSegment.SegmentType.OverrideLeft && target == LaneSegment.SegmentType.OverrideBoth)
        {
            target = LaneSegment.SegmentType.OverrideRight;
        }
        else if(type == LaneSegment.SegmentType.OverrideRight && target == LaneSegment.SegmentType.OverrideBoth)
        {
            target = LaneSegment.SegmentType.OverrideLeft;
        }
        if (trigger)
        {
            trigger.overrideType = target;
        }
        else if (laneSegment)
        {
            laneSegment.type = target;
        }
    }

    /// <summary>
    /// Plays or clears the attack animation on layer 4, using ATK_S for double-hand weapons.
    /// </summary>
    public void Attack(bool flag)
    {
        if(!flag)
        {
            animator.Play("Null", 4);
        }
        else
        {
            if (customization.weaponType == WeaponConfig.WeaponType.DoubleHand)
                animator.Play("ATK_S", 4);
            else
                animator.Play("Attack", 4);
        }
    }

    public void PlayCollectFx()
    {
        ParticleSystemPlayHelper.PlayFx(collectFx, true);
    }

    #region FPS

    /// <summary>
    /// Enters or leaves bow mode. Entering stops movement and removes item effects.
    /// </summary>
    public void EnterFPS(bool flag)
    {
        fpsModeEnabled = flag;
        if(flag)
        {
            hsm.ChangeState(typeof(BowAttackState).Name, true);
            MoveType = PlayerMoveType.Stop;
            ItemEffectManager.Instance.DeadRemove();
        }
        else
        {
            MoveType = PlayerMoveType.Normal;
            hsm.ChangeState(typeof(IdleState).Name, true);
        }
    }

    public void ShootArrow()
    {
        hsm.ChangeState("BowAttackState::DoBowAttackState", true);
    }

    #endregion

    /// <summary>
    /// Bumper hit: plays the roll or flying start pose and turns the model to the given rotation.
    /// </summary>
    public void CollideBumper(Quaternion rotation, bool enableRoll)
    {
        if(enableRoll)
        {
            animator.Play("RollFlyStart", 1, 0);
        }
        else
        {
            animator.Play("FlyingSkill_Start", 1, 0);
        }
        var trans = customization.transform;
        trans.localRotation = rotation;
    }
    #endregion
}
