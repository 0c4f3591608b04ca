/*
 * Runs in-run tutorial prompts for the player. SetCurrentPendingTrigger maps a trigger to arrow or
 * skill hints, hint text from the tutorial table, and a time scale that follows curve over
 * pauseFadeTime. While a trigger is pending, Update turns a matching direction press into a forced
 * player state, and DisableHint then clears the hints and restores time scale 1. Text-only
 * triggers just show a description, which a timer hides after delayTime. Level tutorials depend on
 * an index reported through ClientService, and endless-mode tips show once and are remembered in
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Gravity.UIKit;
using Gravity.DravoRo;
using Gravity.DataBinding;

/// <summary>
/// 教程管理器
/// </summary>
public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// 教程完成标记
    /// </summary>
    public static readonly string TutorialCompleted = "Completed";
    /// <summary>
    /// 效果标签
    /// </summary>
    public static readonly string TimeScaleTag = "Tutorial";
    /// <summary>
    /// 动画曲线
    /// </summary>
    public AnimationCurve curve;
    /// <summary>
    /// When set, DisableHint counts dismissals. The first one only raises releaseCount to 1, and
    /// from the second on each dismissal restores player input.
    /// </summary>
    public bool freeMode;
    /// <summary>
    /// Scaled seconds before UpdateTimer hides a text-only description.
    /// </summary>
    public float delayTime = 4f;
    /// <summary>
    /// Unscaled seconds that UpdateDelayTimer waits before applying delayPendingTrigger.
    /// </summary>
    public float delaySetTrigger = 0f;
    public float scale = 1f;
    /// <summary>
    /// Unscaled seconds over which the time scale follows curve from input 0 to input 1.
    /// </summary>
    public float pauseFadeTime = 0.5f;
    public float lengthOffset = 0.1f;
    /// <summary>
    /// 教程状态
    /// </summary>
    public enum TutorialState
    {
        None,
        FadeIn,
        Hold,
        FadeOut
    }

    /// <summary>
    /// 提示触发条件
    /// </summary>
    [Gravity.ExcelSerializer.IgnoreEnumValidation]
    public enum TutorialTrigger
    {
        None,               // 无触发条件
        LockInput,          // 输入锁
        ResumeInput,        // 继续输入
        Jump,               // 跳
        Roll,               // 翻滚
        SideLeft,           // 左右移动
        SideRight,          // 左右移动
        PerfectRoll,
        NormalRoll,
        Skill,               // 释放技能
        IgnoreTarget,        // 无视目标
        ResumeLock,          // 恢复锁定
        BumperButton,        // 弹丸机关
        BumperCar,
        Thief,
        AttackHint,
        JumpHint,
        DodgeObstacle,
        RollHint,
        SkillHint,
        BrokenCrateHint,
        EnergyItemHint,
        CoinUpgradeHint,
        DangerConvertHint,
        MagnetHint,
        PerfectHint,
        ShieldHint,
        ShooseHint,
        ScoreUpgradeHint,
        SkillPauseHint,
        SpeedUpHint,
        EnemyGrowthHint,
        BumperHint,
        BrokenCrate,
        AttackLeft,
        AttackRight,
        AttackLeftHighHP,
        AttackRightHighHP,
        TransformSkill,
        TreasureGotHint,
        EludeLeftFlying,
        EludeRightFlying,
        EludeLeftRush,
        EludeRightRush,
        JumpOverBomb,
        GameBegin
    }

    /// <summary>
    /// 道具预设
    /// </summary>
    public GameElementSplineMove.TutorialItemConfig[] itemPrefabConfig;

    Quaternion startRotation;
    float timer = 0;
    bool enableAutoRelease;

    bool enableDelay;
    TutorialTrigger delayPendingTrigger;        // 即将激活的触发器
    float delayTimer;                           // 延迟计时

    #region Desc Data
    bool enableLeftHint;
    /// <summary>
    /// 显示向左指示
    /// </summary>
    public bool EnableLeftHint
    {
        get { return enableLeftHint; }
        set
        {
            // Each hint setter forwards to InputGuiderHint only when the value changes, so
            // DisableHint can reset every flag without redundant UI updates.
            if (enableLeftHint == value) return;

            enableLeftHint = value;
            InputGuiderHint.Instance.EnableLeftHint = enableLeftHint;
        }
    }

    bool enableRightHint;
    /// <summary>
    /// 显示向右指示
    /// </summary>
    public bool EnableRightHint
    {
        get { return enableRightHint; }
        set
        {
            if (enableRightHint == value) return;

            enableRightHint = value;
            InputGuiderHint.Instance.EnableRightHint = enableRightHint;
        }
    }

    bool enableUpHint;
    /// <summary>
    /// 显示向上指示
    /// </summary>
    public bool EnableUpHint
    {
        get { return enableUpHint; }
        set
        {
            if (enableUpHint == value) return;

            enableUpHint = value;
            InputGuiderHint.Instance.EnableUpHint = enableUpHint;
        }
    }

    bool enableDownHint;
    /// <summary>
    /// 显示向下指示
    /// </summary>
    public bool EnableDownHint
    {
        get { return enableDownHint; }
        set
        {
            if (enableDownHint == value) return;

            enableDownHint = value;
            InputGuiderHint.Instance.EnableDownHint = enableDownHint;
        }
    }

    bool enableTapHint;
    /// <summary>
    /// 显示双击指示
    /// </summary>
    public bool EnableTapHint
    {
        get { return enableTapHint; }
        set
        {
            if (enableTapHint == value) return;

            enableTapHint = value;
            InputGuiderHint.Instance.EnableDoubleTapHint = enableTapHint;
        }
    }

    string hintDesc;
    /// <summary>
    /// 设置描述
    /// </summary>
    public string HintDesc
    {
        get { return hintDesc; }
        set
        {
            if (hintDesc == value) return;

            hintDesc = value;
            InputGuiderHint.Instance.HintDesc = hintDesc;
        }
    }

    bool enableDesc;
    /// <summary>
    /// 显示说明
    /// </summary>
    public bool EnableDesc
    {
        get { return enableDesc; }
        set
        {
            if (enableDesc == value) return;

            enableDesc = value;
            InputGuiderHint.Instance.EnableDesc = value;
        }
    }

    bool changeFrontTargetToRight;

    bool enableSkillHint;
    /// <summary>
    /// 显示使用技能
    /// </summary>
    public bool EnableSkillHint
    {
        get { return enableSkillHint; }
        set
        {
            if (enableSkillHint == value) return;

            enableSkillHint = value;
            InputGuiderHint.Instance.EnableSkillHint = enableSkillHint;
        }
    }
    #endregion

    int releaseCount;
    /// <summary>
    /// The trigger waiting for player input. None means Update skips all input handling.
    /// </summary>
    TutorialTrigger currentPendingTrigger;
    /// <summary>
    /// PerfectRoll and NormalRoll are recorded here instead of becoming the input-waiting trigger.
    /// </summary>
    TutorialTrigger pendingTrigger;
    Dictionary<TutorialTrigger, TutorialItemData> descDictionary; // 提示说明
    Dictionary<string, LevelTutorialData> levelDescDictionary;    // 关卡提示说明
    /// <summary>
    /// A non-null indicator turns a PerfectRoll press into the slide-attack state. It is cleared
    /// after any handled roll press.
    /// </summary>
    Indicator currentIndicator;
    float pauseTimer;
    bool enablePauseFade;
    /// <summary>
    /// Tracks only the three endless-mode triggers built in Start, and SetEndlessTutorial ignores
    /// any other trigger.
    /// </summary>
    Dictionary<TutorialTrigger, bool> tutorialCompleteData;

    #region Singtone
    static TutorialManager instance;
    static bool excuteOnce;
    public static TutorialManager Instance
    {
        get
        {
            // FindObjectOfType runs at most once until OnDisable resets the flag, so a missing
            // manager does not cause a scene search on every access. Awake sets the instance
            // directly.
            if (!instance && excuteOnce == false)
            {
                instance = FindObjectOfType<TutorialManager>();
                excuteOnce = true;
            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// The level tutorial index reported as reached. A level's GameBegin tutorial shows only if its
    /// own index is higher. It stays 0 when no reply arrives.
    /// </summary>
    int currentLevelTutorialIndex;
    private void Awake()
    {
        instance = this;
    }

    private void OnDisable()
    {
        // Disabling clears the static reference and re-arms the one-time search, so a later access
        // can find a new manager.
        instance = null;
        excuteOnce = false;
    }

    private void OnDestroy()
    {
        // Pairs with the subscription in Start, so the service holds no handler once this object
        // is gone.
        ClientService.Instance.ReplyGetLevelTutorialStateEvent -= Instance_ReplyGetLevelTutorialStateEvent;
    }

    void Start()
    {
        PlayerController pc = PlayerController.Instance;
        transform.SetParent(pc.transform);           // 角色是预加载的，因此隔1帧指定引导位置没问题（加载中）
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        GameDataManager gdm = GameDataManager.GetInstance();

        // Builds the game data tables on demand if the tutorial dictionary has not been loaded
        // yet.
        if (GameDataSet.Instance.tutorialItemDictionary == null)
        {
            GameDataSet.Instance.Init();
        }
        descDictionary = GameDataSet.Instance.tutorialItemDictionary;
        levelDescDictionary = GameDataSet.Instance.levelTutorialDictionary;
        // Wires the hint UI's skill and exit buttons to OnTakeSkill and OnExitCurrentTutorial.
        InputGuiderHint.Instance.TakeSkillCommand = new RelayCommand(OnTakeSkill);
        InputGuiderHint.Instance.ExitTutorialCommand = new RelayCommand(OnExitCurrentTutorial);

        if (GameElementSplineMove.Instance)
        {
            GameElementSplineMove.Instance.config = itemPrefabConfig;
        }

        // 无尽教程已完成的项目
        tutorialCompleteData = new Dictionary<TutorialTrigger, bool>
        {
            { TutorialTrigger.SpeedUpHint,      CheckTutorialCompleted(TutorialTrigger.SpeedUpHint) },
            { TutorialTrigger.EnemyGrowthHint,  CheckTutorialCompleted(TutorialTrigger.EnemyGrowthHint) },
            { TutorialTrigger.TreasureGotHint,  CheckTutorialCompleted(TutorialTrigger.TreasureGotHint) }
        };

        // Level progress arrives through this event. The request is sent only when external data
        // is in use.
        ClientService.Instance.ReplyGetLevelTutorialStateEvent += Instance_ReplyGetLevelTutorialStateEvent;
        if (GameData.Instance.UseExternalData)
        {
            LocalServerService.Instance.GetLevelTutorialState();
        }
    }

    private void Instance_ReplyGetLevelTutorialStateEvent(TutorialResult arg1, int arg2)
    {
        // Failed replies leave the current index unchanged.
        if (arg1 == TutorialResult.Success)
        {
            currentLevelTutorialIndex = arg2;
        }
    }

    void Update()
    {
        // The timers run before the pending check, so the auto-hide, the delayed trigger and the
        // fade keep advancing with no trigger pending.
        UpdateTimer();
        UpdateDelayTimer();
        UpdatePauseFadeTimer();

        if (currentPendingTrigger == TutorialTrigger.None) return;

        PlayerController pc = PlayerController.Instance;
        AvailableTargets avt = pc.availableTargets;

        // 模拟指定动作
        if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Left))
        {
            // Buttons are checked in the order Left, Right, Down, Up, and only the first one down
            // this frame is considered. A press that doesn't match the pending trigger leaves the
            // hint in place.
            if (currentPendingTrigger == TutorialTrigger.SideLeft || currentPendingTrigger == TutorialTrigger.AttackLeftHighHP || currentPendingTrigger == TutorialTrigger.AttackLeft
                 || currentPendingTrigger == TutorialTrigger.EludeLeftFlying || currentPendingTrigger == TutorialTrigger.EludeLeftRush)
            {
                pc.ForceChangeState("StepLeftState");
                DisableHint();
            }
        }
        else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Right))
        {
            if (currentPendingTrigger == TutorialTrigger.SideRight || currentPendingTrigger == TutorialTrigger.AttackRight
                || currentPendingTrigger == TutorialTrigger.AttackRightHighHP || currentPendingTrigger == TutorialTrigger.EludeRightFlying || currentPendingTrigger == TutorialTrigger.EludeRightRush)
            {
                pc.ForceChangeState("StepRightState");
                DisableHint();
            }
        }
        else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Down))
        {
            if (currentPendingTrigger == TutorialTrigger.Roll || currentPendingTrigger == TutorialTrigger.NormalRoll
                || currentPendingTrigger == TutorialTrigger.PerfectRoll || currentPendingTrigger == TutorialTrigger.BrokenCrate)
            {
                // A perfect roll with an indicator uses the tutorial slide-attack state, and every
                // other roll trigger uses the plain slide.
                if (currentPendingTrigger == TutorialTrigger.PerfectRoll && currentIndicator != null)
                {
                    pc.ForceChangeState("TutorialSlideAttackState");
                }
                else
                {
                    pc.ForceChangeState("SlideState");
                }
                DisableHint();
                currentIndicator = null;
            }
        }
        else if (GameInput.Instance.IsButtonDown(GameInput.VirtualButton.Up))
        {
            if (currentPendingTrigger == TutorialTrigger.Jump || currentPendingTrigger == TutorialTrigger.JumpOverBomb)
            {
                pc.ForceChangeState("JumpState");
                DisableHint();
            }
        }
    }

    private void UpdateDelayTimer()
    {
        if (enableDelay == false) return;

        // Uses unscaled time so the tutorial's own time scale does not stretch the delay.
        delayTimer += Time.unscaledDeltaTime;
        if (delayTimer > delaySetTrigger)
        {
            enableDelay = false;
            // Because the check uses >, a delaySetTrigger of 0 fires on the first frame with a
            // nonzero unscaled delta.
            SetCurrentPendingTrigger(delayPendingTrigger);
        }
    }

    private void UpdatePauseFadeTimer()
    {
        if (enablePauseFade == false) return;

        pauseTimer += Time.unscaledDeltaTime;
        // For example, with pauseFadeTime 0.5, after 0.25 unscaled seconds the input is 0.5 and
        // the time scale becomes curve(0.5).
        float rate = Mathf.Clamp01(pauseTimer / pauseFadeTime);

        TimeController tc = TimeController.GetInstance();
        float val = curve.Evaluate(rate);
        tc.SetTimeScale(TimeScaleTag, val);

        // The last frame clamps the input to 1, so the final scale applied before the fade stops
        // is curve(1).
        if (pauseTimer > pauseFadeTime)
        {
            pauseTimer = 0;
            enablePauseFade = false;
        }
    }

    void UpdateTimer()
    {
        if (enableAutoRelease == false) return;

        // Uses scaled delta, unlike the other timers, so the auto-hide slows down along with the
        // tutorial time scale.
        timer += Time.deltaTime;
        if (timer > delayTime)
        {
            enableAutoRelease = false;
            timer = 0;
            EnableDesc = false;

            InputGuiderHint.Instance.EnableTutorialHintDesc = false;
        }
    }

    void DisableHint()
    {
        // Clearing the pending trigger first stops Update from acting on the same prompt again.
        currentPendingTrigger = TutorialTrigger.None;

        TimeController tc = TimeController.GetInstance();
        tc.SetTimeScale(TimeScaleTag, 1f);

        CameraEffectManager ce = CameraEffectManager.GetInstance();
        ce.useScaledTime = false;

        EnableUpHint = false;
        EnableDownHint = false;
        EnableLeftHint = false;
        EnableRightHint = false;
        EnableTapHint = false;
        EnableDesc = false;
        EnableSkillHint = false;

        // Cancels any fade in progress, which could otherwise push the time scale away from the 1
        // just restored.
        enablePauseFade = false;
        pauseTimer = 0;

        if (freeMode && releaseCount == 1)
        {
            ResumeInput();
        }
        else if (freeMode)
        {
            releaseCount++;
        }
    }

    void LockInput()
    {
        PlayerController pc = PlayerController.Instance;
        // Puts both the player controller and its current character skill into tutorial mode.
        // ResumeInput undoes both.
        pc.tutorialMode = true;

        BaseCharacterSkill sm = pc.skillManager.CharacterSkill;
        sm.TutorialMode = true;
    }

    void ResumeInput()
    {
        PlayerController pc = PlayerController.Instance;
        pc.tutorialMode = false;

        BaseCharacterSkill sm = pc.skillManager.CharacterSkill;
        sm.TutorialMode = false;
    }

    public void OnTakeSkill()
    {
        // Ignored unless a Skill or TransformSkill prompt is pending.
        if (currentPendingTrigger != TutorialTrigger.Skill && currentPendingTrigger != TutorialTrigger.TransformSkill) return;

        SkillManager skcm = PlayerController.Instance.skillManager;
        BaseCharacterSkill sm = skcm.CharacterSkill;
        // Tutorial mode is lifted only around TakeSkill, so this one cast goes through and the
        // skill then returns to tutorial mode.
        sm.TutorialMode = false;
        sm.TakeSkill();
        sm.TutorialMode = true;

        DisableHint();
    }

    /// <summary>
    /// 设置操作教程
    /// </summary>
    /// <param name="trigger"></param>
    public void SetCurrentPendingTrigger(TutorialTrigger trigger)
    {
        // Shows nothing once the player is dead.
        if (PlayerController.Instance.IsDead) return;

        if (trigger == TutorialTrigger.GameBegin)
        {
            // A level tutorial needs external data, an entry for the level ID, and an entry index
            // above currentLevelTutorialIndex. For example, a reported index of 2 with entry index
            // 3 shows the hint and reports 3; entry index 2 shows nothing.
            if (!GameData.Instance.UseExternalData)
            {
                return;
            }

            string lid = GameStateManager.Instance.SelectedLevelNode.NestLevelData.LevelID.ToString();
            LevelTutorialData ltd = null;
            levelDescDictionary.TryGetValue(lid, out ltd);
            if (ltd == null)
            {
                return;
            }

            if (currentLevelTutorialIndex >= ltd.index)
            {
                return;
            }

            // The new index is reported before the hint is shown.
            LocalServerService.Instance.SetLevelTutorialState(ltd.index);
            // 对应关卡提示说明
            GameElementSplineMove.Instance.EnableTutorialItemHint(trigger, ltd != null ? ltd.hintDesc : string.Empty);
            return;
        }

        if (trigger == TutorialTrigger.LockInput)
        {
            LockInput();
        }
        else if (trigger == TutorialTrigger.ResumeInput)
        {
            // Unlocks input and shows the ResumeInput description, which UpdateTimer hides after
            // delayTime.
            ResumeInput();

            EnableDesc = true;
            if (descDictionary.ContainsKey(trigger))
            {
                HintDesc = descDictionary[trigger].hintDesc;
            }
            enableAutoRelease = true;
        }
        else
        {
            // Cases that set a hint, and the default case, fall through below to become the
            // pending trigger with a time-scale fade. Cases that return never wait for input.
            switch (trigger)
            {
                case TutorialTrigger.Jump:
                case TutorialTrigger.JumpOverBomb:
                    EnableUpHint = true;
                    break;
                case TutorialTrigger.Roll:
                case TutorialTrigger.BrokenCrate:
                    EnableDownHint = true;
                    break;
                case TutorialTrigger.SideLeft:
                case TutorialTrigger.AttackLeft:
                case TutorialTrigger.AttackLeftHighHP:
                case TutorialTrigger.EludeLeftFlying:
                case TutorialTrigger.EludeLeftRush:
                    EnableLeftHint = true;
                    break;
                case TutorialTrigger.SideRight:
                case TutorialTrigger.AttackRight:
                case TutorialTrigger.AttackRightHighHP:
                case TutorialTrigger.EludeRightFlying:
                case TutorialTrigger.EludeRightRush:
                    EnableRightHint = true;
                    break;
                case TutorialTrigger.Skill:
                    SkillManager skcm = PlayerController.Instance.skillManager;
                    BaseCharacterSkill sm = skcm.CharacterSkill;
                    // Lifts tutorial mode and refreshes the skill so the hint's skill button can
                    // cast it. OnTakeSkill restores tutorial mode afterwards.
                    sm.TutorialMode = false;
                    sm.RefeshSkill();

                    EnableSkillHint = true;
                    break;
                case TutorialTrigger.IgnoreTarget:
                case TutorialTrigger.ResumeLock:
                    // These two triggers are accepted but do nothing here.
                    return;
                case TutorialTrigger.PerfectRoll:
                case TutorialTrigger.NormalRoll:
                    pendingTrigger = trigger;
                    return;
                case TutorialTrigger.BumperButton:
                case TutorialTrigger.BumperCar:
                case TutorialTrigger.Thief:
                case TutorialTrigger.AttackHint:
                case TutorialTrigger.JumpHint:
                case TutorialTrigger.DodgeObstacle:
                case TutorialTrigger.RollHint:
                case TutorialTrigger.SkillHint:
                case TutorialTrigger.BrokenCrateHint:
                case TutorialTrigger.EnergyItemHint:
                case TutorialTrigger.CoinUpgradeHint:
                case TutorialTrigger.DangerConvertHint:
                case TutorialTrigger.MagnetHint:
                case TutorialTrigger.PerfectHint:
                case TutorialTrigger.ShieldHint:
                case TutorialTrigger.ShooseHint:
                case TutorialTrigger.ScoreUpgradeHint:
                case TutorialTrigger.SkillPauseHint:
                case TutorialTrigger.BumperHint:
                    // Text-only hints set the description and start the auto-hide, with no pause
                    // and no pending input.
                    if (descDictionary.ContainsKey(trigger))
                    {
                        HintDesc = descDictionary[trigger].hintDesc;
                    }
                    OnTutorialTriggerEnter(trigger);
                    return;
                // Unlisted triggers such as TransformSkill reach here and become pending without
                // an arrow hint.
                default:
                    break;
            }

            currentPendingTrigger = trigger;
            // Restarts the time-scale fade from the beginning of curve.
            enablePauseFade = true;
            pauseTimer = 0;

            EnableDesc = true;
            // Input is enabled so Update can read the prompted press.
            GameInput.Instance.EnableInput = true;
            if (descDictionary.ContainsKey(trigger))
            {
                HintDesc = descDictionary[trigger].hintDesc;
            }
        }
    }

    /// <summary>
    /// 触发时继续游戏并自动解除提示(装备词条激活)
    /// </summary>
    public void OnTutorialTriggerEnter(TutorialTrigger trigger)
    {
        // 无尽模式不暂停 没有Desc输入
        InputGuiderHint.Instance.EnableTutorialHintDesc = true;

        // Starts the same scaled-time auto-hide that ResumeInput uses.
        enableAutoRelease = true;
    }

    public void OnExitCurrentTutorial()
    {
        // Hides the description and restores the time scale, but leaves the pending trigger and
        // arrow hints in place.
        EnableDesc = false;

        TimeController tc = TimeController.GetInstance();
        tc.SetTimeScale(TimeScaleTag, 1f);
    }

    /// <summary>
    /// 无尽模式教程
    /// </summary>
    public void SetEndlessTutorial(TutorialTrigger trigger)
    {
        // 对应无尽提示说明
        if (tutorialCompleteData == null || !tutorialCompleteData.ContainsKey(trigger) || tutorialCompleteData[trigger]) return;

        // A tracked, not-yet-completed trigger gets its table text, or an empty hint if the table
        // has no entry, and is then marked completed.
        TutorialItemData tid = null;
        descDictionary.TryGetValue(trigger, out tid);
        GameElementSplineMove.Instance.EnableTutorialItemHint(trigger, tid != null ? tid.hintDesc : string.Empty);

        // 无尽教程只弹出一次
        SaveTutorialCompleted(trigger);
    }

    /// <summary>
    /// 存储提示已完成
    /// </summary>
    /// <param name="trigger"></param>
    void SaveTutorialCompleted(TutorialTrigger trigger)
    {
        // Updates the in-memory flag so the tip stays hidden this session, and saves it under the
        // trigger's enum name for later sessions.
        if (tutorialCompleteData.ContainsKey(trigger))
        {
            tutorialCompleteData[trigger] = true;
        }

        PlayerPrefs.SetString(trigger.ToString(), TutorialCompleted);
        // PlayerPrefs.Save writes to storage now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 判断提示是否已完成
    /// </summary>
    /// <param name="trigger"></param>
    /// <returns></returns>
    bool CheckTutorialCompleted(TutorialTrigger trigger)
    {
        string idKey = trigger.ToString();
        // Counts as completed only when the stored string exactly equals TutorialCompleted; a
        // missing key or any other value counts as not completed.
        if (!PlayerPrefs.HasKey(idKey)) return false;
        string val = PlayerPrefs.GetString(idKey);
        if (string.IsNullOrEmpty(val) || val != TutorialCompleted) return false;
        return true;
    }
}
