/*
 * Runs a timed first-person archery mode. Awake picks a level's spawn config and builds a state
 * machine, and EnterFPSMode hooks screen taps and moves that machine to the prepare state.
 * PauseAttackState then counts down the round, spawns configured enemy waves and ends the mode.
 * Each tap spends an arrow and fires one toward whatever a sphere cast hits, or toward a point
 * ahead on a miss, while kills raise the star stage and the progress bar. ExitFPSMode unhooks
 * input and turns the reached stage into reward models, and the exit and statistic states play
 * their views before returning to idle. Most UI values are bindable properties that notify through
 * SetProperty.
 */
using System;
using Gravity;
using System.Collections.Generic;
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public class FPSModeController : Gravity.DataBinding.BindableMonoBehaviour, IHsmUser
{
    /// <summary>
    /// Half-gap between lanes: Awake builds the lane offsets -2.5, 0 and 2.5 from it.
    /// </summary>
    public static readonly float RoadWidth = 2.5f;
    public static readonly string PrepareDesc = "准备中...";
    public static readonly string ReloadingDesc = "射击冷却";
    public static readonly string ArrowOver = "弓箭已用完";
    public FpsSpawnPointController spawnPointController;
    public CameraRotateEffect.RotateCameraArgs rotateCameraArgs;
    public LayerMask targetLayer;

    public float duration;
    public float spawnSpan;
    /// <summary>
    /// Distance along the tap ray used as the arrow's target point when the sphere cast hits
    /// nothing.
    /// </summary>
    public float virtualTargetDistance;
    public DamageArgs damage;
    /// <summary>
    /// Kill thresholds for the three stars, overwritten in Awake by the loaded config. OnKillEnemy
    /// stops at the first unmet entry, so the values are read as ascending.
    /// </summary>
    public List<int> rewardStage;
    public TimeScaleController attackTimeScale;
    public GameObject arrow;

    /// <summary>
    /// These durations are copied into each state's Timer when the states are built in Awake, so
    /// later changes to the fields do not reach running timers.
    /// </summary>
    [Header("Duration Config")]
    public float prepareDuration;
    public float exitDuration;
    public float statisticDuration;
    /// <summary>
    /// Time into the statistic state at which the fade-out and reward fly animations start, once
    /// per visit.
    /// </summary>
    public float viewOutPoint;
    
    public bool enableDebug;

    /// <summary>
    /// Result of OnKillEnemy: -1 before the first target, otherwise the index of the highest target
    /// reached (0 to 2).
    /// </summary>
    internal int rewardCount;

    #region Tutorial
    
    private AnimatorTrigger fadeOutTrigger = new AnimatorTrigger();
    private AnimatorTrigger starOneTrigger = new AnimatorTrigger();
    private AnimatorTrigger starTwoTrigger = new AnimatorTrigger();
    private AnimatorTrigger starThreeTrigger = new AnimatorTrigger();
    private AnimatorTrigger arrowCountTrigger = new AnimatorTrigger();
    #endregion
    
    /// <summary>
    /// Index of the last spawned entry in configContainer. EnterFPSMode resets it to -1 so that the
    /// first wave spawned is entry 0.
    /// </summary>
    private int lastTimeStampIndex;
    
    private int currentKilledEnemy;
    
    private List<float> positionContainer;
    private List<float> runningTimeContainer;
    /// <summary>
    /// Enemies currently alive in the mode. EnemyRecycled removes them one at a time, and the
    /// state's OnExit clears the whole list after making them escape.
    /// </summary>
    private List<GameObject> enemyContainer;
    private List<Transform> spawnPointContainer;
    /// <summary>
    /// Two-point path (spawn position, then the same x and z at a target height), cleared and
    /// refilled for every spawned enemy.
    /// </summary>
    private List<Vector3> pathPositionCache;
    private List<SpawnConfigItem> configContainer;
    private List<Reward> rewardList;


    public AnimatorTrigger ArrowCountTrigger
    {
        get { return arrowCountTrigger; }
        set
        {
            arrowCountTrigger = value;
        }
    }
    public AnimatorTrigger StarOneTrigger
    {
        get { return starOneTrigger; }
        set
        {
            SetProperty(ref starOneTrigger, value);
        }
    }

    public AnimatorTrigger StarTwoTrigger
    {
        get { return starTwoTrigger; }
        set
        {
           SetProperty(ref starTwoTrigger, value);
        }
    }

    public AnimatorTrigger StarThreeTrigger
    {
        get { return starThreeTrigger; }
        set
        {
            SetProperty(ref starThreeTrigger, value);
        }
    }

    public AnimatorTrigger FadeOutTrigger
    {
        get { return fadeOutTrigger; }
        set
        {
            SetProperty(ref fadeOutTrigger, value);
        }
    }

    /// <summary>
    /// Arrows granted on each EnterFPSMode, taken from the level config.
    /// </summary>
    private int arrowCountMax;
    private bool enableEnterView;
    private bool enableExitView;
    private bool enableStatisticView;
    
    
    private string reloadDesc;
    public string ReloadDesc
    {
        get { return reloadDesc; }
        set { SetProperty(ref reloadDesc, value); }
    }

    //UI Observing properties ======================
    private bool enableFpsMode;
    private float progress;
    private float remainTime;
    private int remainTimeCount;
    private int arrowCount;
    private float remainProgress;
    private TargetStage stage;
    private float reloadProgress;
    private float viewProgress;
    private ObservableList<RewardItemModel> rewardModelList;

    
    public int RemainTimeCount
    {
        get { return remainTimeCount; }
        set { SetProperty(ref remainTimeCount, value); }
    }
    
    public bool EnableStatisticView
    {
        get { return enableStatisticView; }
        set { SetProperty(ref enableStatisticView, value); }
    }

    public bool EnableExitView
    {
        get { return enableExitView; }
        set { SetProperty(ref enableExitView, value); }
    }

    /// <summary>
    /// 控制进入动画
    /// </summary>
    public bool EnableEnterView
    {
        get { return enableEnterView; }
        set { SetProperty(ref enableEnterView, value); }
    }
    
    public float ReloadProgress
    {
        get { return reloadProgress;}
        set
        {
            // Work is done only when the value actually changed.
            if (!SetProperty(ref reloadProgress, value))
            {
                return;
            }

            if (reloadProgress >= 1)
            {
                ReloadDesc = ReloadingDesc;
            }
            else
            {
                ReloadDesc = ReloadingDesc;
            }
        }
    }

    #region Rewards
    /// <summary>
    /// These read rewardStage by fixed index, so the progress formulas in OnKillEnemy need three
    /// targets once a stage beyond None is reached.
    /// </summary>
    public int ThirdTarget { get { return rewardStage[2];}}

    public int SecondTarget { get { return rewardStage[1]; } }

    public int FirstTarget { get { return rewardStage[0]; } }

    public TargetStage Stage
    {
        get
        {
            return stage;
        }

        set
        {
            // Star triggers fire only on a real change, so repeated kills within the same stage do
            // not replay the star animation.
            if (!SetProperty(ref stage, value))
            {
                return;
            }

            // TargetStage.None matches no case, so resetting the stage plays nothing.
            switch (stage)
            {
                case TargetStage.One:
                    StarOneTrigger.SetTrigger();
                    break;
                case TargetStage.Two:
                    StarTwoTrigger.SetTrigger();
                    break;
                case TargetStage.Three:
                    StarThreeTrigger.SetTrigger();
                    break;
                default:
                    break;
            }
        }
    }
#endregion
    public int ArrowCount
    {
        get { return arrowCount;} 
        set
        {
            // ArrowCountDesc is derived from this value, so its change is announced by name after
            // a successful set.
            if (!SetProperty(ref arrowCount, value))
            {
                return;
            }
            NotifyPropertyChanged("ArrowCountDesc");
            ArrowCountTrigger.SetTrigger();
        }
    }

    public string ArrowCountDesc
    {
        get
        {
            // With lowArrowCount 5, 6 arrows show white, 5 down to 1 show amber and 0 shows red.
            if (ArrowCount > lowArrowCount)
            {
                return string.Format("<color=#FFFFFFFF>x{0}</color>", arrowCount);
            }

            if (ArrowCount > 0)
            {
                return string.Format("<color=#FFC11FFF>x{0}</color>", arrowCount);
            }

            return string.Format("<color=red>x{0}</color>", arrowCount);
        }
    } 

    public float RemainTime
    {
        get { return remainTime; }
        set
        {
            SetProperty(ref remainTime, value);
            // The integer countdown follows the float time; for example, 12.6 seconds shows 13,
            // and Unity rounds 12.5 to the even 12.
            RemainTimeCount = Mathf.RoundToInt(remainTime);
        }
    }
    
    public float RemainProgress
    {
        get { return remainProgress; }
        set { SetProperty(ref remainProgress, value); }
    }
    
    public float Progress
    {
        get { return progress; }
        set { SetProperty(ref progress, value); }
    }
    
    public float ViewProgress
    {
        get
        {
            return viewProgress;
        }
        set
        {
            // Update lerps this value every frame, so changes under 0.001 are dropped to avoid a
            // notification per frame once it has nearly settled.
            if (MathUtility.Approximately(value,viewProgress,0.001f))
            {
                return;
            }
            SetProperty(ref viewProgress, value);
        }
    }
    
    public bool EnableFpsMode
    {
        get { return enableFpsMode; }
        set { SetProperty(ref enableFpsMode, value); }
    }

    public ObservableList<RewardItemModel> RewardModelList
    {
        get { return rewardModelList; }
        set { SetProperty(ref rewardModelList, value); }
    }

    //UI Properties End=================================================

    public float maxDetectDistance = 10;
    public Color lowArrowCountColor = Color.yellow;
    public int lowArrowCount = 5;

    public float reloadSpeed = 0.25f;
    public float lerpSpeed = 1;


    public HierarchicalStateMachine Hsm { get { return hsm; } }

    private static FPSModeController instance;

    private HierarchicalStateMachine hsm;

    private PauseAttackState fpsState;
    private Camera mainCamera;
    private bool lastWaveEnemy;

    public static FPSModeController Instance
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed controller as missing. After
            // OnDisable clears the field, the next access searches the scene again.
            if (!instance)
            {
                instance = GameObject.FindObjectOfType<FPSModeController>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        instance = this;

        hsm = new HierarchicalStateMachine(enableDebug, gameObject);
        List<IState> stateList = new List<IState>();
        stateList.Add(new IdleState(this, hsm));
        stateList.Add(new PrepareState(this, hsm));
        stateList.Add(new FpsState(this, hsm));
        stateList.Add(new ExitState(this, hsm));
        stateList.Add(new StatisticState(this, hsm));
        stateList.Add(fpsState = new PauseAttackState(this, hsm));

        // Six states are registered, and the machine starts in IdleState until EnterFPSMode is
        // called.
        hsm.Init(stateList, FPSModeControllerStateName.IdleState);

        // -RoadWidth, 0 and RoadWidth give the lane offsets -2.5, 0 and 2.5.
        positionContainer = new List<float>{-RoadWidth, 0, RoadWidth,};

        runningTimeContainer = new List<float>();
        enemyContainer = new List<GameObject>();
        spawnPointContainer = new List<Transform>();
        pathPositionCache = new List<Vector3>();

        // Config comes from the game's data set when external data is on. Otherwise the first
        // entry of the local "Client/FpsSpawnData" container is used.
        if (GameData.Instance.UseExternalData)
        {
            // A selected level outside endless mode uses that level's config. With external data
            // on but no selected level and no endless mode, neither branch runs and no config is
            // loaded.
            if(GameStateManager.Instance.SelectedLevelNode!=null&&GameDataManager.GetInstance().statisticData.levelModel!=GameLevelModeType.EndlessMode)
            {
                int levelId = GameStateManager.Instance.SelectedLevelNode.NestLevelData.LevelID;
                FpsSpawnConfigData configData = GameDataSet.Instance.GetSpawnConfigData(levelId);
                // A missing level config returns from Awake at once, before RewardModelList is
                // created and the stage is reset.
                if (configData == null)
                {
                    return;
                }
                configContainer = configData.ConfigItems;
                rewardList = configData.Rewards;
                rewardStage = configData.TargetValues;
                arrowCountMax = configData.ArrowCount;
            }else if(GameDataManager.GetInstance().statisticData.levelModel ==GameLevelModeType.EndlessMode)
            {
                //选择一种模式
                var data = DataManager.Instance;
                // Endless mode gathers every LevelID in the dictionary and draws one at random.
                // The dictionary is then indexed by that LevelID, which assumes it is keyed by it.
                var dictionaryFps=GameDataSet.Instance.fpsSpawnConfigDictionary;
                List<int> levelId = new List<int>();
                foreach (var item in dictionaryFps)
                {
                    levelId.Add(item.Value.LevelID);
                }
                // The int overload of Random.Range excludes its upper bound, so the index stays
                // within the list.
                int randomIndex = UnityEngine.Random.Range(0, levelId.Count);
                int levelid =levelId[randomIndex];
                FpsSpawnConfigData configData = dictionaryFps[levelid];
                configContainer = configData.ConfigItems;
                rewardList = configData.Rewards;
                rewardStage = configData.TargetValues;
                arrowCountMax = configData.ArrowCount;
            }
            
        }
        else
        {
            DataManager data = DataManager.Instance;
            FpsSpawnConfigContainer configData = data.Load<FpsSpawnConfigContainer>("Client/FpsSpawnData");
            FpsSpawnConfigData levelConfig = configData.ConfigData[0];
            configContainer = levelConfig.ConfigItems;
            rewardList = levelConfig.Rewards;
            rewardStage = levelConfig.TargetValues;
	        arrowCountMax = levelConfig.ArrowCount;
        }

        // Created once here and refilled by ExitFPSMode each round, so bindings keep the same list
        // object.
        RewardModelList = new ObservableList<RewardItemModel>();
        
        Stage = TargetStage.None;
    }

    void Start()
    {
        // Registers this controller under the name FPSModeController as a data-binding source.
        // OnDestroy removes it again.
        BindingManager.Instance.AddSource(this, "FPSModeController");

        mainCamera = CameraEffectManager.GetInstance().mainCamera;

        // Shows the full round time before the first round starts.
        RemainTime = duration;
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    void OnDisable()
    {
        instance = null;
    }

    void Update()
    {
        hsm.Update();

        // Eases the displayed bar toward the true progress: with lerpSpeed 1 and a 0.02 s frame,
        // it closes 2% of the gap that frame.
        ViewProgress = Mathf.Lerp(viewProgress, Progress, lerpSpeed * Time.deltaTime);
    }


    void OnTap(Vector3 position)
    {
        // A tap is refused when no arrows are left or when the reload timer from the previous shot
        // is still running. The toast names which of the two applies.
        if (arrowCount <= 0 || !fpsState.reloadTimer.IsEnd)
        {
            ToastViewModel toast = InstanceManager.Instance.toast;
            if (arrowCount <= 0)
            {
                toast.ShowGeneralText(ArrowOver);
            }
            else
            {
                toast.ShowGeneralText(ReloadingDesc);
            }
            
            return;
        }

        // Restarts the cooldown; PauseAttackState shows its normalized time as ReloadProgress.
        fpsState.reloadTimer.Reset();
        ArrowCount--;
        Ray ray = mainCamera.ScreenPointToRay(position);
        GameGUIInstance.Instance.PlayScreenFx(position);
        RaycastHit hit;

        // Sphere of radius 1 swept along the tap ray, up to maxDetectDistance, against targetLayer
        // only.
        if (Physics.SphereCast(ray, 1, out hit, maxDetectDistance, targetLayer))
        {
            Debug.DrawLine(ray.origin, ray.origin + ray.direction * maxDetectDistance, Color.red, 10);

            if (enableDebug)
            {
	            Debug.Log(hit.collider.attachedRigidbody);
            }
            
            FpsRaycaster raycaster = hit.collider.GetComponent<FpsRaycaster>();

            Transform shootTransform = PlayerController.Instance.attackController.bowShootPoint;

            // Past this check the arrow is already spent and ShootArrow still runs, even though no
            // arrow object is spawned.
            if (raycaster 
                && raycaster.transform.position.z<shootTransform.position.z
                )
            {
                //射线碰撞到对象低于手，不会命中
                //不做任何处理
            }
            else if(raycaster != null)
            {
                // Only targets implementing IFpsEnemy are told they are aimed at, but an arrow is
                // spawned for any raycaster.
                IFpsEnemy fpsEnemy = raycaster.damageTarget as IFpsEnemy;
                if (fpsEnemy != null)
                {
                    fpsEnemy.AimedEnemy();
                }
                
                GameObject instance = Instantiate(arrow);
                Arrow arrowController = instance.GetComponent<Arrow>();

                instance.transform.position = shootTransform.position;

                // The arrow flies from the bow shoot point toward the raycaster's owner. The last
                // flag is true only when the damage target is an FpsEnemy.
                arrowController.Init(shootTransform.position, raycaster.owner.transform, -30, raycaster.damageTarget is FpsEnemy);
            }
        }
        else
        {
            //没有击中则虚拟一个点
            Transform shootTransform = PlayerController.Instance.attackController.bowShootPoint;
            GameObject instance = Instantiate(arrow);
            Arrow arrowController = instance.GetComponent<Arrow>();

            instance.transform.position = shootTransform.position;

            // A miss still spawns an arrow, aimed at a point virtualTargetDistance along the ray,
            // with the flag false.
            arrowController.Init(shootTransform.position, ray.GetPoint(virtualTargetDistance), -30, false);       
        }
        
        PlayerController.Instance.ShootArrow();
    }

    void SpawnEnemy()
    {
    }

    /// <summary>
    /// Spawns one wave: flying enemies first, then normal ones, each on its own randomly chosen
    /// spawn point. Enemies the spawner fails to create are skipped and never tracked.
    /// </summary>
    private void SpawnEnemyWithConfig(SpawnConfigItem data)
    {
        if (data == null)
        {
            return;
        }
        // The spawn point controller appends without clearing, so the shared list is emptied
        // before each request.
        spawnPointContainer.Clear();
        spawnPointController.GetFlyingSpawnPoints(data.FlyingCount, spawnPointContainer);
        foreach (Transform point in spawnPointContainer)
        {
            pathPositionCache.Clear();

            Vector3 top = point.position;
            pathPositionCache.Add(top);
            // Only the height changes, so the enemy moves vertically from its spawn point to a
            // height from that point's ground or top height list.
            top.y = spawnPointController.GetTargetHeight(point);
            pathPositionCache.Add(top);

            GameObject instance = EnemySpawner.Instance.SpawnFpsEnemy(pathPositionCache, EnemySpawner.EnemyType.FpsFlyingEnemy);
            if (instance == null)
            {
                continue;
            }
            enemyContainer.Add(instance);
        }

        spawnPointContainer.Clear();
        spawnPointController.GetNormalSpawnPoints(data.NormalCount, spawnPointContainer);
        foreach (Transform point in spawnPointContainer)
        {
            pathPositionCache.Clear();

            Vector3 top = point.position;
            pathPositionCache.Add(top);
            top.y = spawnPointController.GetTargetHeight(point);
            pathPositionCache.Add(top);

            GameObject instance = EnemySpawner.Instance.SpawnFpsEnemy(pathPositionCache, EnemySpawner.EnemyType.FpsEnemy);
            if (instance == null)
            {
                continue;
            }
            enemyContainer.Add(instance);
        }
    }

    /// <summary>
    /// Spawns at most one wave per call, the next one after lastTimeStampIndex, and only once its
    /// time stamp is due. With stamps 0, 5 and 12, the call at 0 spawns entry 0 and a call at
    /// elapsed 6 spawns entry 1. Entries are taken in list order, so they are expected to be sorted
    /// by time.
    /// </summary>
    private void SpawnEnemyWithConfig(float timeStamp)
    {
        int next = lastTimeStampIndex + 1;
        if (next>=configContainer.Count)
        {
            return;
        }
        SpawnConfigItem data =configContainer[next];
        // The last-wave flag is set as soon as the final entry is next in line, before its time
        // stamp is reached.
        if (next == configContainer.Count-1)
        {
            lastWaveEnemy = true;
        }

        if (data.TimeStamp <= timeStamp)
        {
            lastTimeStampIndex = next;
            SpawnEnemyWithConfig(data);
        }
    }

    /// <summary>
    /// Called when an enemy is removed from play. An emptied list, with lastWaveEnemy set, ends the
    /// round in PauseAttackState.
    /// </summary>
    public void EnemyRecycled(GameObject instance)
    {
        enemyContainer.Remove(instance);
    }

    /// <summary>
    /// Each kill pays gold from the BowLevelScore parameter, then recounts the targets reached.
    /// With targets 5, 10 and 20: 3 kills give stage None and progress 3/5*0.33 = 0.198; 7 kills
    /// give stage One and 0.33 + 2/5*0.33 = 0.462; 12 kills give stage Two and 0.67 + 2/10*0.33 =
    /// 0.736; 20 kills give stage Three and progress 1.
    /// </summary>
    public void OnKillEnemy()
    {
        if (rewardStage.Count == 0)
        {
            Debug.LogError("FPS reward config error");
            return;
        }

        currentKilledEnemy++;
        
        // Reset before counting, so the loop below counts from scratch on every kill.
        rewardCount = -1;
        var FPSModeAdd = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.BowLevelScore);

        GameData.Instance.GoldNumber +=Mathf.RoundToInt(FPSModeAdd);
        ScoreAddController.Instance.PopCoinItem(Mathf.RoundToInt(FPSModeAdd));
        for (int index=0;index < rewardStage.Count; index ++)
        {
            if(rewardStage[index]<=currentKilledEnemy)
            {
                rewardCount ++;
            }
            else
            {
                break;
            }
        }

        // rewardCount -1 to 2 maps directly onto None to Three, because None is -1.
        Stage = (TargetStage)(rewardCount);

        if (rewardCount == -1)
        {
            Progress = (float)currentKilledEnemy / (float)FirstTarget *0.33f;
        }else if (rewardCount == 0)
        {
            Progress = 0.33f +(float) (currentKilledEnemy - FirstTarget) / (float)(SecondTarget-FirstTarget) *0.33f;
        }else if (rewardCount == 1)
        {
            Progress = 0.67f +(float) (currentKilledEnemy - SecondTarget) / (float)(ThirdTarget-SecondTarget) *0.33f;
        }
        else
        {
            Progress = 1;
        }
    }

    public void OnDamage(float damagePoint)
    {
        if (enableDebug)
        {
            Debug.LogFormat("OnDamaged {0}", damagePoint);
        }
        // Damage shortens the round: the damage amount is fed to the round timer as an extra
        // update step.
        fpsState.DecreaseTimer(damagePoint);
        PlayerController.Instance.attributeConfig.HurtAnimationEvent.SetTrigger(); 
        
        CameraEffectManager.GetInstance().StartEffect("ShakeCameraEffect",null);
        
    }

    /// <summary>
    /// Resets per-round state and starts the prepare phase. OnTap is subscribed here and
    /// unsubscribed in ExitFPSMode, so calls must come in pairs to avoid a double subscription.
    /// </summary>
    public void EnterFPSMode()
    {
        EnableFpsMode = true;
        GameInput.Instance.touchInput.OnTapScreen += OnTap;
        PlayerController.Instance.EnterFPS(true);
        hsm.ChangeState(FPSModeControllerStateName.PrepareState, true);
        // -1 makes the first SpawnEnemyWithConfig call consider entry 0.
        lastTimeStampIndex = -1;

        // The setter only fires the arrow trigger if the count differs from the last round's
        // leftover.
        ArrowCount = arrowCountMax;
        
        GameGUIInstance.Instance.SetEnableFpsModeTargets(false);
        Progress = 0;
        currentKilledEnemy = 0;
        Stage = TargetStage.None;
        RemainProgress = 1;
        lastWaveEnemy = false;
        ReloadDesc = PrepareDesc;
        CameraEffectManager.GetInstance().CancelResumeCamera();
        CameraEffectManager.GetInstance().StopEffect("FovEffect");
        CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect",rotateCameraArgs);

    }
    /// <summary>
    /// Ends the round and builds one reward model per reached stage. The loop runs to (int)stage
    /// inclusive: None gives no rewards, One gives rewardList[0], and Three gives the first three
    /// entries.
    /// </summary>
    public void ExitFPSMode()
    {
        EnableFpsMode = false;
        GameGUIInstance.Instance.SetEnableFpsModeTargets(true);
        GameInput.Instance.touchInput.OnTapScreen -= OnTap;
        CameraEffectManager.GetInstance().StartResumeCamera();
        PlayerController.Instance.EnterFPS(false);
        hsm.ChangeState(FPSModeControllerStateName.ExitState, true);

        RewardModelList.Clear();
        for (int i = 0; i <=(int)stage; i++)
        {
            RewardItemModel rewardModel = new RewardItemModel(rewardList[i]);
            rewardModelList.Add(rewardModel);

            // Each model gets its own command, because rewardModel is declared inside the loop.
            // The reward is added to GameData only when the fly animation invokes it.
            rewardModel.FlyFinishCommand = new RelayCommand(() =>
            {
                AddRewardData(rewardModel);
            });
        }
    }

    /// <summary>
    /// Only currency and fragment rewards change the player's data; other item types are ignored
    /// here.
    /// </summary>
    private void AddRewardData(RewardItemModel model)
    {
        if (model.ItemType == ItemType.Currency)
        {
            GameData.Instance.GoldNumber += model.Count;
        } else if (model.ItemType == ItemType.Fragment)
        {
            GameData.Instance.DogFoodCount += model.Count;;
        }
    }


    private class IdleState : State<FPSModeController>
    {
        public IdleState(FPSModeController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            
        }
    }

    /// <summary>
    /// Shows the enter view for prepareDuration, then switches to PauseAttackState, which runs the
    /// actual round.
    /// </summary>
    private class PrepareState : State<FPSModeController>
    {
        private Timer timer;

        public PrepareState(FPSModeController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.prepareDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.EnableEnterView = true;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                hsm.ChangeState(FPSModeControllerStateName.PauseAttackState, true);
            }
        }

        public override void OnExit()
        {
            owner.EnableEnterView = false;
        }
    }

    /// <summary>
    /// Round state driven by the empty SpawnEnemy at fixed intervals. On exit, only enemies with an
    /// FPSFlyingEnemy component are made to escape.
    /// </summary>
    private class FpsState : State<FPSModeController>
    {
        private Timer timer;
        private Timer spawnTimer;


        public FpsState(FPSModeController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.duration);
            spawnTimer = new Timer(owner.spawnSpan);
        }

        public override void OnEnter()
        {
            timer.Reset();
            spawnTimer.Reset();
            owner.SpawnEnemy();
        }

        public override void Update()
        {
            timer.Update();
            // The countdown and spawn timers share the same frame, so the round can end and still
            // spawn in one Update.
            owner.RemainProgress = 1 - timer.NormalizedTime;
            owner.RemainTime = timer.RemainTime;
            if (timer.IsEnd)
            {
                owner.ExitFPSMode();
            }

            spawnTimer.Update();
            if (spawnTimer.IsEnd)
            {
                spawnTimer.Reset();
                owner.SpawnEnemy();
            }

        }

        public void DecreaseTimer(float value)
        {
            timer.Update(value);
        }

        public override void OnExit()
        {
            foreach (GameObject instance in owner.enemyContainer)
            {
                FPSFlyingEnemy instanceCompontnt = instance.GetComponent<FPSFlyingEnemy>();
                if (instanceCompontnt == null)
                {
                    continue;
                }

                instanceCompontnt.Escape();
            }
            owner.enemyContainer.Clear();
        }
    }

    /// <summary>
    /// Shows the exit view for exitDuration, then goes to the statistics only if at least the first
    /// star was reached.
    /// </summary>
    private class ExitState : State<FPSModeController>
    {
        private Timer timer;

        public ExitState(FPSModeController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.exitDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.EnableExitView = true;
        }

        public override void Update()
        {
            timer.Update();
            if (timer.IsEnd)
            {
                // Stage None (-1) means no reward models were built, so the statistics view is
                // skipped.
                if ((int)owner.stage<0)
                {
                    hsm.ChangeState(FPSModeControllerStateName.IdleState, true);
                }
                else
                {
                    hsm.ChangeState("StatisticState", true);
	            }
                
            }
        }

        public override void OnExit()
        {
            owner.EnableExitView = false;
        }
    }

    /// <summary>
    /// Shows the statistics view for statisticDuration. At viewOutPoint it fades the view once and
    /// sends each reward model flying, which in turn credits the reward through its command.
    /// </summary>
    private class StatisticState : State<FPSModeController>
    {
        private Timer timer;
        private bool animationPlayed;

        public StatisticState(FPSModeController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.statisticDuration);
        }

        public override void OnEnter()
        {
            timer.Reset();
            owner.EnableStatisticView = true;
            animationPlayed = false;
        }

        public override void Update()
        {
            timer.Update();

            // animationPlayed keeps the fade and fly triggers from firing every frame after the
            // point is passed. OnEnter clears it for the next visit.
            if (timer.Exceed(owner.viewOutPoint) && !animationPlayed)
            {
                animationPlayed = true;
                owner.FadeOutTrigger.SetTrigger();

                foreach (RewardItemModel model in owner.rewardModelList)
                {
                    model.FlyEvent.SetTrigger();
                }
            }

            if (timer.IsEnd)
            {
                hsm.ChangeState(FPSModeControllerStateName.IdleState, true);
            }
        }

        public override void OnExit()
        {
            owner.EnableStatisticView = false;
        }
    }

    /// <summary>
    /// The round state reached from PrepareState. It counts down duration, drives the reload and
    /// remaining-time UI, spawns config waves every spawnSpan seconds, and ends the mode either on
    /// timeout or when the final wave is flagged and no enemies remain.
    /// </summary>
    private class PauseAttackState : State<FPSModeController>
    {
        private Timer timer;

        private Timer spawnTimer;

        /// <summary>
        /// Public because OnTap checks and resets it to gate shots.
        /// </summary>
        public Timer reloadTimer;

        public PauseAttackState(FPSModeController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
            timer = new Timer(owner.duration);
            spawnTimer = new Timer(owner.spawnSpan);
            reloadTimer = new Timer(owner.reloadSpeed);
        }

        public override void OnEnter()
        {
            timer.Reset();
            spawnTimer.Reset();
            owner.SpawnEnemyWithConfig(0);
            // Steps the reload timer by its whole length, so the first shot of a round is not held
            // back by a cooldown.
            reloadTimer.Update(owner.reloadSpeed);
        }

        public override void Update()
        {
            timer.Update();
            reloadTimer.Update();

            owner.ReloadProgress = reloadTimer.NormalizedTime;
            owner.RemainProgress = 1 - timer.NormalizedTime;
            owner.RemainTime = timer.RemainTime;

            // Both branches end the mode; the first one lets a cleared final wave finish the round
            // before the time runs out.
            if (owner.lastWaveEnemy && owner.enemyContainer.Count == 0)
            {
                owner.ExitFPSMode();
            }
            else if (timer.IsEnd)
            {
                owner.ExitFPSMode();
            }

            spawnTimer.Update();
            if (spawnTimer.IsEnd)
            {
                spawnTimer.Reset();
                // Waves are checked only on this spawnSpan tick, using the round's elapsed time,
                // so a due wave can wait up to spawnSpan seconds.
                owner.SpawnEnemyWithConfig(timer.Elapsed);
            }
        }

        public void DecreaseTimer(float value)
        {
            timer.Update(value);
        }

        /// <summary>
        /// Every tracked enemy that implements IFpsEnemy is told to escape, then tracking is
        /// cleared, so the next round starts with an empty list.
        /// </summary>
        public override void OnExit()
        {
            foreach (GameObject instance in owner.enemyContainer)
            {
                IFpsEnemy instanceCompontnt = instance.GetComponent<IFpsEnemy>();
                if (instanceCompontnt == null)
                {
                    continue;
                }

                instanceCompontnt.Escape();
            }
            owner.enemyContainer.Clear();
        }
    }

    /// <summary>
    /// None is -1 so that OnKillEnemy's count and ExitFPSMode's reward loop bound map onto it
    /// directly.
    /// </summary>
    public enum TargetStage
    {
        None=-1,
        One,
        Two,
        Three,
    }
}
