/*
 * Tracks a level's three tiered tasks, routes gameplay KPI values to them and turns their progress
 * into a bindable TotalProgress between 0 and 1. Start builds the models through InitStoryModeTask
 * from the selected story level, the endless ladder model or the inspector arrays, skipping all of
 * this in tutorial mode. The models are filed by KPI type, and gameplay code reaches them through
 * UpdateData, UpdateDataWithMax and AddData while a PropertyChanged handler recomputes
 * TotalProgress. EnterGoalZone shows the success view, Update waits successViewDuration, and
 * LoadStatisticLevel then switches scene. UpdateStatisticData copies stars and progress into
 * GameDataManager.
 */
using Gravity.DravoRo;
using Gravity.DravoRo.Model;
using Gravity.DravoRo.ToolKit.Statistics;
using Gravity.DataBinding;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TaskViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// Inspector KPI types and target values, used only by the fallback path of InitStoryModeTask.
    /// Entry i of taskID pairs with entry i of taskValue.
    /// </summary>
    public KPIType[] taskID = new KPIType[3]
    {
        KPIType.GoalZone,
        KPIType.CollectCoin,
        KPIType.KillEnemy
    };
    public float[] taskValue = new float[3]
    {
        1f,
        10f,
        20f
    };
    /// <summary>
    /// Filled only in debug mode, with one model per configured KPI type.
    /// </summary>
    public List<GameTaskModel> taskModelList;
    public readonly string ViewModelBindName = "TaskViewModel";
    public float successViewDuration = 2f;
    public bool isEndlessLevel;
    public bool enableDebug;
    private GameTaskModel firstTaskModel;
    private GameTaskModel secondTaskModel;
    private GameTaskModel thirdTaskModel;
    /// <summary>
    /// Maps each KPI type to the models that receive its updates. In story mode all three tiers
    /// share one type, so a single list holds all three in the order they were added.
    /// </summary>
    private Dictionary<KPIType, List<GameTaskModel>> currentTaskModelContainer;
    /// <summary>
    /// Debug-only map holding one model with target 1 per KPI type. UpdateStatisticData hands it to
    /// GameDataManager.
    /// </summary>
    private Dictionary<KPIType, GameTaskModel> taskModelDictionary;
    /// <summary>
    /// Seconds of unscaled time since the success view or the end of the tutorial began.
    /// </summary>
    private float timer;
    private bool enableSuccessView;
    private bool enableFailView;
    private bool disableTaskView;
    private bool enableTutorial;
    private bool taskEnabled;
    private float totalProgress;
    private bool ignoreTask;
    private bool enableEndlessTask;
    private static TaskViewModel instance;

    public GameTaskModel FirstTaskModel
    {
        get
        {
            return this.firstTaskModel;
        }
        set
        {
            this.SetProperty<GameTaskModel>(ref this.firstTaskModel, value, "FirstTaskModel");
        }
    }

    public GameTaskModel SecondTaskModel
    {
        get
        {
            return this.secondTaskModel;
        }
        set
        {
            this.SetProperty<GameTaskModel>(ref this.secondTaskModel, value, "SecondTaskModel");
        }
    }

    public GameTaskModel ThirdTaskModel
    {
        get
        {
            return this.thirdTaskModel;
        }
        set
        {
            this.SetProperty<GameTaskModel>(ref this.thirdTaskModel, value, "ThirdTaskModel");
        }
    }

    public bool EnableEndlessTask
    {
        get
        {
            return this.enableEndlessTask;
        }
        set
        {
            this.SetProperty<bool>(ref this.enableEndlessTask, value, "EnableEndlessTask");
        }
    }

    public float TotalProgress
    {
        get
        {
            return this.totalProgress;
        }
        set
        {
            this.SetProperty<float>(ref this.totalProgress, value, "TotalProgress");
        }
    }

    public bool TaskEnabled
    {
        get
        {
            return this.taskEnabled;
        }
        set
        {
            this.SetProperty<bool>(ref this.taskEnabled, value, "TaskEnabled");
        }
    }

    public bool DisableTaskView
    {
        get
        {
            return this.disableTaskView;
        }
        set
        {
            this.SetProperty<bool>(ref this.disableTaskView, value, "DisableTaskView");
        }
    }

    public bool EnableSuccessView
    {
        get
        {
            return this.enableSuccessView;
        }
        set
        {
            this.SetProperty<bool>(ref this.enableSuccessView, value, "EnableSuccessView");
        }
    }

    public bool EnableFailView
    {
        get
        {
            return this.enableFailView;
        }
        set
        {
            // Loads the statistic level only when SetProperty returns true and the new value is
            // true. Setting the property to false, as EnterGoalZone does, therefore never loads a
            // scene.
            if (!this.SetProperty<bool>(ref this.enableFailView, value, "EnableFailView") || !value)
                return;
            this.LoadStatisticLevel();
        }
    }

    public string TaskIconName
    {
        get
        {
            return this.firstTaskModel.TaskIconName;
        }
    }

    public static TaskViewModel Instance
    {
        get
        {
            // A destroyed instance converts to false, so the scene is searched again. OnDisable
            // clears the field so that this search happens.
            if (!(bool)((UnityEngine.Object)TaskViewModel.instance))
                TaskViewModel.instance = UnityEngine.Object.FindObjectOfType<TaskViewModel>();
            return TaskViewModel.instance;
        }
    }

    private void Awake()
    {
        TaskViewModel.instance = this;
    }

    private void OnDisable()
    {
        TaskViewModel.instance = null;
    }

    private void Start()
    {
        GameDataSet gameDataSet = GameDataSet.Instance;
        this.taskModelDictionary = new Dictionary<KPIType, GameTaskModel>();
        this.currentTaskModelContainer = new Dictionary<KPIType, List<GameTaskModel>>();
        // Debug models are fed alongside the real tasks by UpdateData, UpdateDataWithMax and
        // AddData.
        if (this.enableDebug && gameDataSet.kpiConfigDictionary != null)
        {
            foreach (KeyValuePair<KPIType, KPIConfig> kpiEntry in gameDataSet.kpiConfigDictionary)
            {
                GameTaskModel gameTaskModel = new GameTaskModel(kpiEntry.Value, 1f);
                this.taskModelDictionary.Add(kpiEntry.Key, gameTaskModel);
                gameTaskModel.dataType = kpiEntry.Key;
                this.taskModelList.Add(gameTaskModel);
            }
        }
        this.ignoreTask = GameData.Instance.tutorialMode;
        // Tutorial and endless levels hide the task view. In tutorial mode no task models are
        // built, so all three task fields stay null.
        this.DisableTaskView = this.ignoreTask || this.isEndlessLevel;
        if (!this.ignoreTask)
            this.InitStoryModeTask();
        this.TotalProgress = 0.01f;
        // Registered only after the models exist, so bindings first see the built tasks.
        BindingManager.Instance.AddSource(this, this.ViewModelBindName);
    }

    private void OnDestroy()
    {
        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager != null)
            bindingManager.RemoveSource(this);
        // Each handler is detached only when tasks were built, and only from the model it was
        // attached to.
        if (!this.ignoreTask && this.thirdTaskModel != null)
            this.thirdTaskModel.PropertyChanged -= new Action<object, string>(this.ThirdTaskModelPropertyChanged);
        if (!this.ignoreTask && this.firstTaskModel != null)
            this.firstTaskModel.PropertyChanged -= new Action<object, string>(this.LadderTaskModelPropertyChanged);
        this.currentTaskModelContainer.Clear();
        this.firstTaskModel = null;
        this.secondTaskModel = null;
        this.thirdTaskModel = null;
    }

    private void Update()
    {
        if (!this.EnableSuccessView && !this.enableTutorial)
            return;
        // Unscaled time keeps counting while Time.timeScale pauses the game. Example: with the
        // default 2 s and frames of 0.5 s, the timer reaches 2.0 after four frames, which is not
        // above the limit, so the fifth frame loads the statistic level.
        this.timer += Time.unscaledDeltaTime;
        if ((double)this.timer <= (double)this.successViewDuration)
            return;
        this.timer = 0.0f;
        this.enableTutorial = false;
        this.LoadStatisticLevel();
    }

    private void InitStoryModeTask()
    {
        Dictionary<KPIType, KPIConfig> kpiConfigs = GameDataSet.Instance.kpiConfigDictionary;
        if ((bool)((UnityEngine.Object)GameData.Instance) && GameData.Instance.UseExternalData)
        {
            GameStateManager gameStateManager = GameStateManager.Instance;
            GameDataManager inGameStatistic = GameDataManager.GetInstance();
            // Story path: the selected level supplies one KPI type and the three target values A,
            // B and C, one per star tier.
            if (gameStateManager != null && gameStateManager.SelectedLevelNode != null && inGameStatistic.statisticData.levelModel == GameLevelModeType.StoryMode)
            {
                int targetValueA = gameStateManager.SelectedLevelNode.NestLevelData.TargetValueA;
                int targetValueB = gameStateManager.SelectedLevelNode.NestLevelData.TargetValueB;
                int targetValueC = gameStateManager.SelectedLevelNode.NestLevelData.TargetValueC;
                LevelData nestLevelData = gameStateManager.SelectedLevelNode.NestLevelData;
                this.firstTaskModel = new GameTaskModel(kpiConfigs[gameStateManager.SelectedLevelNode.NestKPIConfig.Type], (float)gameStateManager.SelectedLevelNode.NestLevelData.TargetValueA);
                this.firstTaskModel.dataType = gameStateManager.SelectedLevelNode.NestKPIConfig.Type;
                this.firstTaskModel.UpdateDescIconName(nestLevelData.TaskTypeDescription, nestLevelData.TaskTypeIconName);
                this.firstTaskModel.UpdateTargetValue(targetValueA);
                this.secondTaskModel = new GameTaskModel(kpiConfigs[gameStateManager.SelectedLevelNode.NestKPIConfig.Type], (float)gameStateManager.SelectedLevelNode.NestLevelData.TargetValueB);
                this.secondTaskModel.dataType = gameStateManager.SelectedLevelNode.NestKPIConfig.Type;
                this.secondTaskModel.UpdateDescIconName(nestLevelData.TaskTypeDescription, nestLevelData.TaskTypeIconName);
                this.secondTaskModel.UpdateTargetValue(targetValueB);
                this.thirdTaskModel = new GameTaskModel(kpiConfigs[gameStateManager.SelectedLevelNode.NestKPIConfig.Type], (float)gameStateManager.SelectedLevelNode.NestLevelData.TargetValueC);
                this.thirdTaskModel.dataType = gameStateManager.SelectedLevelNode.NestKPIConfig.Type;
                this.thirdTaskModel.UpdateDescIconName(nestLevelData.TaskTypeDescription, nestLevelData.TaskTypeIconName);
                this.thirdTaskModel.UpdateTargetValue(targetValueC);
                // Fixed rewards are attached to the first tier only.
                if (gameStateManager.SelectedLevelNode.NestLevelData.FixedRewards != null)
                {
                    foreach (Reward fixedReward in gameStateManager.SelectedLevelNode.NestLevelData.FixedRewards)
                        this.firstTaskModel.RewardsList.Add(new RewardItemModel(fixedReward));
                }
                // Only the third model drives TotalProgress. All three share the KPI type and sit
                // in one list in first, second, third order, so the third is notified last within
                // each update loop.
                this.thirdTaskModel.PropertyChanged += new Action<object, string>(this.ThirdTaskModelPropertyChanged);
                this.AddModelToDictionary(this.firstTaskModel);
                this.AddModelToDictionary(this.secondTaskModel);
                this.AddModelToDictionary(this.thirdTaskModel);
            }
            else
            {
                // When neither story nor endless data applies, no models are built and the task
                // fields stay null.
                if (inGameStatistic.ladderGroupTaskModel == null || inGameStatistic.statisticData.levelModel != GameLevelModeType.EndlessMode)
                    return;
                this.EnableEndlessTask = true;
                this.DisableTaskView = true;
                this.firstTaskModel = new GameTaskModel();
                this.secondTaskModel = new GameTaskModel();
                this.firstTaskModel = GameDataManager.GetInstance().ladderGroupTaskModel;
                this.firstTaskModel.PropertyChanged += new Action<object, string>(this.LadderTaskModelPropertyChanged);
                this.AddModelToDictionary(this.firstTaskModel);
                // Endless mode puts a single shared ladder model in all three slots. The container
                // then holds one entry, and progress comes from LadderTaskModelPropertyChanged.
                this.secondTaskModel = this.thirdTaskModel = this.firstTaskModel;
            }
        }
        else
        {
            // This fallback builds tasks only when taskID has exactly four entries. It then uses
            // the first three, each with the matching taskValue entry.
            if (this.taskID.Length != 4)
                return;
            GameDataSet.Instance.Init();
            GameDataSet.Instance.Init();
            kpiConfigs = GameDataSet.Instance.kpiConfigDictionary;
            this.firstTaskModel = new GameTaskModel(kpiConfigs[this.taskID[0]], this.taskValue[0]);
            this.firstTaskModel.dataType = this.taskID[0];
            this.secondTaskModel = new GameTaskModel(kpiConfigs[this.taskID[1]], this.taskValue[1]);
            this.secondTaskModel.dataType = this.taskID[1];
            this.thirdTaskModel = new GameTaskModel(kpiConfigs[this.taskID[2]], this.taskValue[2]);
            this.thirdTaskModel.dataType = this.taskID[2];
            this.thirdTaskModel.PropertyChanged += new Action<object, string>(this.ThirdTaskModelPropertyChanged);
            this.AddModelToDictionary(this.firstTaskModel);
            this.AddModelToDictionary(this.secondTaskModel);
            this.AddModelToDictionary(this.thirdTaskModel);
        }
    }

    private void LadderTaskModelPropertyChanged(object arg1, string arg2)
    {
        if (arg2 != "CurrentDoneProgress")
            return;
        // Example: CurrentDoneProgress 30 with MaxProgress 120 gives 0.25.
        this.TotalProgress = Mathf.Clamp01(this.firstTaskModel.CurrentDoneProgress / this.firstTaskModel.MaxProgress);
    }

    /// <summary>
    /// Non-time KPIs fill three bands of about a third each. Example with targets 10, 20 and 30:
    /// progress 5 gives 5/10 × 0.33 = 0.165. Progress 15, with the first tier done, gives (15 −
    /// 10)/(20 − 10) × 0.33 + 0.33 = 0.495. Progress 25, with the second tier done, gives (25 −
    /// 20)/(30 − 20) × 0.33 + 0.67 = 0.835.
    /// </summary>
    private void ThirdTaskModelPropertyChanged(object arg1, string arg2)
    {
        // Other properties are ignored, as are updates while the first target is zero or negative.
        // This keeps the division by the first target off zero.
        if (arg2 != "CurrentDoneProgress" || (double)this.firstTaskModel.MaxProgress <= 0.0)
            return;
        // Time ticks use their own scale. Progress stays 0 until the first tier is done, and after
        // that it is computed from the differences between tier targets.
        if (this.firstTaskModel.dataType == KPIType.TimeTicks)
        {
            if (!this.firstTaskModel.IsDone)
            {
                this.TotalProgress = 0.0f;
            }
            else
            {
                if (!this.secondTaskModel.IsDone)
                {
                    // Example with first target 60, second target 40 and progress 50: (50 −
                    // 40)/(60 − 40) = 0.5, giving 0.67 − 0.165 = 0.505.
                    this.TotalProgress = 0.67f - Mathf.Clamp01((this.firstTaskModel.CurrentDoneProgress - this.secondTaskModel.MaxProgress) / (this.firstTaskModel.MaxProgress - this.secondTaskModel.MaxProgress)) * 0.33f;
                    return;
                }
                if (!this.thirdTaskModel.IsDone)
                {
                    // Example with second target 40, third target 20 and progress 30: (30 −
                    // 20)/(40 − 20) × 0.33 = 0.165, giving 0.835.
                    this.TotalProgress = 1f - Mathf.Clamp01((this.firstTaskModel.CurrentDoneProgress - this.thirdTaskModel.MaxProgress) / (this.secondTaskModel.MaxProgress - this.thirdTaskModel.MaxProgress) * 0.33f);
                    return;
                }
                if (!this.thirdTaskModel.IsDone)
                    return;
                this.TotalProgress = 1f;
            }
        }
        else if (!this.firstTaskModel.IsDone)
            this.TotalProgress = Mathf.Clamp01(this.firstTaskModel.CurrentDoneProgress / this.firstTaskModel.MaxProgress) * 0.33f;
        else if (!this.secondTaskModel.IsDone)
            this.TotalProgress = (float)((double)Mathf.Clamp01((this.secondTaskModel.CurrentDoneProgress - this.firstTaskModel.MaxProgress) / (this.secondTaskModel.MaxProgress - this.firstTaskModel.MaxProgress)) * 0.33000001311302185 + 0.33000001311302185);
        else
            this.TotalProgress = Mathf.Clamp01((this.thirdTaskModel.CurrentDoneProgress - this.secondTaskModel.MaxProgress) / (this.thirdTaskModel.MaxProgress - this.secondTaskModel.MaxProgress) * 0.33f + 0.67f);
    }

    public bool CheckContainsTask(KPIType type)
    {
        // True when any current task listens for the type. In endless mode only the ladder model's
        // type is present.
        return this.currentTaskModelContainer.ContainsKey(type);
    }

    public void UpdateData(float data, KPIType dataType)
    {
        GameTaskModel gameTaskModel;
        // The debug model is notified first, then every task model registered for the type, in
        // list order. A type with no registered tasks is ignored.
        if (this.enableDebug && this.taskModelDictionary.TryGetValue(dataType, out gameTaskModel))
            gameTaskModel.DataUpdateNotify(data, false);
        List<GameTaskModel> gameTaskModelList;
        if (!this.currentTaskModelContainer.TryGetValue(dataType, out gameTaskModelList))
            return;
        for (int index = 0; index < gameTaskModelList.Count; ++index)
            gameTaskModelList[index].DataUpdateNotify(data, false);
    }

    /// <summary>
    /// Same routing as UpdateData, except that true is passed to DataUpdateNotify.
    /// </summary>
    public void UpdateDataWithMax(float data, KPIType dataType)
    {
        GameTaskModel gameTaskModel;
        if (this.enableDebug && this.taskModelDictionary.TryGetValue(dataType, out gameTaskModel))
            gameTaskModel.DataUpdateNotify(data, true);
        List<GameTaskModel> gameTaskModelList;
        if (!this.currentTaskModelContainer.TryGetValue(dataType, out gameTaskModelList))
            return;
        for (int index = 0; index < gameTaskModelList.Count; ++index)
            gameTaskModelList[index].DataUpdateNotify(data, true);
    }

    public void AddData(float data, KPIType dataType)
    {
        GameTaskModel gameTaskModel;
        if (this.enableDebug && this.taskModelDictionary.TryGetValue(dataType, out gameTaskModel))
            gameTaskModel.DataAddNotify(data);
        // A kill always adds exactly one to the power-up creator's kill condition, whatever data
        // holds and even when no task tracks kills.
        if (dataType == KPIType.KillEnemy)
            PowerUpItemCreator.Instance.AddConditionNumber(1, PowerUpItemCreator.ConditionType.KillEnemy, false);
        List<GameTaskModel> gameTaskModelList;
        if (!this.currentTaskModelContainer.TryGetValue(dataType, out gameTaskModelList))
            return;
        for (int index = 0; index < gameTaskModelList.Count; ++index)
            gameTaskModelList[index].DataAddNotify(data);
    }

    public void EnterGoalZone()
    {
        // Statistics are gathered before the success and fail flags change.
        InGameStatistic.InGameStatitic();
        GameDataManager inGameStatistic = GameDataManager.GetInstance();
        if ((bool)((UnityEngine.Object)inGameStatistic) && inGameStatistic.statisticData.levelModel == GameLevelModeType.StoryMode)
            inGameStatistic.statisticData.isSuccess = this.firstTaskModel.IsDone;
        if (!GameData.Instance.tutorialMode)
        {
            this.EnableSuccessView = true;
            // TaskEnabled is raised only when the third tier carries rewards.
            if (this.thirdTaskModel != null && this.thirdTaskModel.RewardsList != null && this.thirdTaskModel.RewardsList.Count > 0)
                this.TaskEnabled = true;
        }
        else
        {
            this.EnableSuccessView = false;
            // Tutorial levels skip the success view. The enableTutorial flag alone lets Update
            // count down to LoadStatisticLevel.
            this.enableTutorial = true;
        }
        this.EnableFailView = false;
    }

    public void UpdateStatisticData()
    {
        GameDataManager inGameStatistic = GameDataManager.GetInstance();
        if ((bool)((UnityEngine.Object)inGameStatistic) && inGameStatistic.statisticData.levelModel == GameLevelModeType.StoryMode)
        {
            // Stars equal the number of finished tiers, from 0 to 3. For example, first and second
            // done gives 2.
            int starCount = 0;
            if (this.firstTaskModel.IsDone)
                ++starCount;
            if (this.secondTaskModel.IsDone)
                ++starCount;
            if (this.thirdTaskModel.IsDone)
                ++starCount;
            inGameStatistic.statisticData.starLevel = starCount;
            inGameStatistic.statisticData.progress = this.totalProgress;
        }
        // The first task's progress is stored truncated to an int, so 17.8 becomes 17.
        if (this.firstTaskModel != null)
            inGameStatistic.statisticData.taskValueCount = (int)this.firstTaskModel.CurrentDoneProgress;
        inGameStatistic.taskModelDataDic = this.taskModelDictionary;
    }

    public void ResetTaskModelDifficulty(float scale)
    {
        // In endless mode all three slots hold the same model, so its target is multiplied three
        // times: scale 2 turns 100 into 800. Story tiers are each scaled once, so targets 10, 20
        // and 30 with scale 1.5 become 15, 30 and 45.
        this.firstTaskModel.MaxProgress *= scale;
        this.secondTaskModel.MaxProgress *= scale;
        this.thirdTaskModel.MaxProgress *= scale;
    }

    public void AddModelToDictionary(GameTaskModel model)
    {
        if (model == null)
            throw new ArgumentNullException();
        // A model whose type already exists is appended, so same-type tiers keep the order they
        // were added in, and the update loops follow that order.
        if (this.currentTaskModelContainer.ContainsKey(model.dataType))
            this.currentTaskModelContainer[model.dataType].Add(model);
        else
            this.currentTaskModelContainer.Add(model.dataType, new List<GameTaskModel>()
      {
        model
      });
    }

    public void LoadStatisticLevel()
    {
        // The state returns to NormalState first, even when no GameDataManager exists. After that
        // the scene follows the level mode, and any other mode loads nothing.
        LevelStateMachine.GetInstance().ChangeState("NormalState");
        GameDataManager inGameStatistic = GameDataManager.GetInstance();
        if ((UnityEngine.Object)inGameStatistic == (UnityEngine.Object)null)
            return;
        if (inGameStatistic.statisticData.levelModel == GameLevelModeType.EndlessMode)
            SceneLoaderManager.LoadScene("EndlessStatistic");
        else if (inGameStatistic.statisticData.levelModel == GameLevelModeType.StoryMode)
            SceneLoaderManager.LoadScene("Statistic");
        else if (inGameStatistic.statisticData.levelModel == GameLevelModeType.TutorialModel)
            SceneLoaderManager.LoadScene("MainMenu");
    }

    private static void OutputTypeField()
    {
        StringBuilder stringBuilder = new StringBuilder();
        int index = 0;
        // The index counts names in declaration order, so it matches the underlying value only
        // when the members use consecutive values from zero.
        foreach (string name in Enum.GetNames(typeof(KPIType)))
        {
            stringBuilder.AppendLine(string.Format("{0}={1},", (object)name, (object)index));
            ++index;
        }
        Console.Write(stringBuilder.ToString());
    }
}
