/*
 * Tracks one run's score, gold, distance, counters and on-screen hints as bindable properties that
 * Start registers with BindingManager under BindName. Awake builds a per-run data source from
 * GameDataManager unless tutorialMode is on, and Start snapshots it so Refresh can rebuild it and
 * reapply the modifiers. Each LateUpdate ages the hint timers and feeds player movement into
 * Distance. The Distance setter raises speed-up, enemy-growth and distance hints and updates
 * DistanceScore, which adds to Score.
 */
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using System.Collections.Generic;
using Gravity.UI;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

[RequireComponent(typeof(BindingManager))]
public class GameData : BindableMonoBehaviour
{
	#region PublicDefinition
	public static float MAX_COOL_DOWN_TIME = 5f;
	public static float HURT_HP_RESUME_POINT = 1f;
	/// <summary>
	/// Used as an integer modulus in the Distance setter, so it must be nonzero; a DistanceHint
	/// fires only when distance lands exactly on a multiple.
	/// </summary>
	public int hintDistanceSpan;
	public float distanceHintDuration;

	/// <summary>
	/// Declaration order is priority: the CurrentHintState setter lets a new hint replace the shown
	/// one only if it ranks higher, so reordering members changes which hints win.
	/// </summary>
	public enum HintState
	{
		None,
		SpeedHint,
		DistanceHint,
		EnemyHint,
		TreasureHint,
		GeneralHint
	}
	#endregion PublicDefinition

	#region PublicValues
	public float enterLevelAdsTime = 20f;
	[FormerlySerializedAs("m_Score")] [SerializeField]
	double score;

	public int maxPackageCount = 1;
	public int maxEnemyGrowth = 9;
	public float infoHintDuration = 3f;
	public int enemyGrowthDistance = 1000;
	/// <summary>
	/// Also an integer modulus in the Distance setter, so it must be nonzero.
	/// </summary>
	public int speedUpDistance = 5000;
	public float speedUpRatio = 0.2f;
	public int distanceUpdateSpan = 10;
	public bool tutorialMode;
	#endregion PublicValues

	#region PrivateValues

	public readonly string BindName = "GameDataViewModel";

    float enemyGrowth;

	float adsTimer;
	bool adsViewed;

	int currentPackageCount;

	float speedUpValue;

	int viewDistance;
	[FormerlySerializedAs("m_CurrentDistance")]
	[SerializeField]
	int distance;
	int distanceScore;

	float exp;

	float runTime;

	[FormerlySerializedAs("goldNumberView")] [SerializeField]
	int treasureCount;

	int dogFoodCount;
	bool enableTreasureIcon;

	float enterGameTicks;

    long diamondCount;

    [SerializeField]
	GameDataSourceModel dataSource;

	List<IDataModifier> modifierList;
	GameDataSourceModel clonedDataSource;



	/// <summary>
	/// The player's Distance at the last accepted Distance update; LateUpdate adds the movement
	/// since then, so movement keeps accumulating across frames whose updates were rejected.
	/// </summary>
	float lastPlayerPosition;
	float distanceHintTimer;
	float coinCreateTimer;

	float lastRunTimeRef;
	float infoHintTimer;

	bool enableGameHint;

	HintState currentHintState;

	static GameData instance;

	#endregion PrivateValues

	#region Properties

	[BindProperty("CurrentHintState")]
	public HintState CurrentHintState
	{
		get { return currentHintState; }
		// Level checks run first and reject even None in an endless level with a boss enemy.
		// Otherwise a non-None hint is taken only if nothing is shown or it ranks higher: with
		// EnemyHint shown, DistanceHint is ignored and TreasureHint replaces it.
		set
		{
			LevelManager lm = LevelManager.Instance;
			if (lm && lm.levelType != LevelType.EndlessLevel && value == HintState.SpeedHint) return;

            if (lm && lm.levelType == LevelType.BossLevel && value == HintState.EnemyHint) return;

            if (lm && lm.levelType == LevelType.EndlessLevel && BossBattleController.Instance.enemy != null) return;

			if (currentHintState != HintState.None &&
				value <= currentHintState && value != HintState.None)
				return;

			// A real change restarts the clock that UpdateHintStateTimer compares against
			// distanceHintDuration.
			if (SetProperty(ref currentHintState, value))
				distanceHintTimer = 0f;
		}
	}

	[BindProperty("EnemyGrowth")]
	public float EnemyGrowth
	{
		get { return enemyGrowth; }
	}

	public bool UseExternalData
	{
		get
		{
			try
			{
				return !this.tutorialMode;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	[BindProperty("DiamondCount")]
	public long DiamondCount
	{
		get { return diamondCount; }
		set { SetProperty(ref diamondCount, value); }
	}

	[BindProperty("DogFoodCount")]
	public int DogFoodCount
	{
		get { return dogFoodCount; }
		set
		{
			if (SetProperty(ref dogFoodCount, value))
				DogFoodScale.SetTrigger();
		}
	}

	[BindProperty("EnableTreasureIcon")]
	public bool EnableTreasureIcon
	{
		get { return enableTreasureIcon; }
		set { SetProperty(ref enableTreasureIcon, value); }
	}

	[BindProperty("TreasureCount")]
	public int TreasureCount
	{
		get { return treasureCount; }
		set { SetProperty(ref treasureCount, value); }
	}

	[BindProperty("GoldViewScale")]
	public AnimatorTrigger GoldViewScale
	{
		get { return goldViewScale; }
		set { SetProperty(ref goldViewScale, value); }
	}
	AnimatorTrigger goldViewScale = new AnimatorTrigger();

	[BindProperty("DogFoodScale")]
	public AnimatorTrigger DogFoodScale
	{
		get { return dogFoodScale; }
		set { SetProperty(ref dogFoodScale, value); }
	}
	AnimatorTrigger dogFoodScale = new AnimatorTrigger();
	[BindProperty("RunTime")]
	public float RunTime
	{
		get { return runTime; }
		set
		{
			if (runTime == value)
				return;
			runTime = value;
		}
	}

	[BindProperty("Score")]
	public double Score
	{
		get { return score; }
		set
		{
			// There is no equality check, so every assignment refreshes the text and the task KPI;
			// Convert.ToInt64 rounds to nearest, so 12345.6 shows as "12,346".
			score = value;
			GameGUIInstance gui = GameGUIInstance.Instance;
			if (gui && gui.scoreText)
				gui.scoreText.text = Convert.ToInt64(score).ToString("#,0");
            if (TaskViewModel.Instance)
            {
                TaskViewModel.Instance.UpdateData(Convert.ToSingle(score), KPIType.Score);
            }
		}
	}

    [SerializeField]
    double goldNumber;
	[BindProperty("GoldNumber")]
	public double GoldNumber
	{
		get { return goldNumber; }
		set
		{
			if (goldNumber == value)
				return;
			goldNumber = value;
			GameGUIInstance gui = GameGUIInstance.Instance;
			if (gui && gui.coinText)
				gui.coinText.text = Convert.ToInt64(goldNumber).ToString("#,0");
			GoldViewScale.SetTrigger();
            if (TaskViewModel.Instance)
            {
                TaskViewModel.Instance.UpdateData(Convert.ToSingle(goldNumber), KPIType.Coin);
            }
		}
	}

	[BindProperty("ViewDistance")]
	public int ViewDistance
	{
		get { return viewDistance; }
		set { SetProperty(ref viewDistance, value); }
	}

	[BindProperty("Exp")]
	public float Exp
	{
		get { return exp; }
		set
		{
			if (exp != value)
				exp = value;
		}
	}

	[BindProperty("Distance")]
	public int Distance
	{
		get { return distance; }
		// Only endless levels without a boss enemy count distance, and a value must be at least
		// distanceUpdateSpan past the stored one: with span 10, 995 after 990 is dropped, 1000 is
		// taken.
		set
		{
			//集装箱的测量距离不准确
			if (BossBattleController.Instance.enemy != null && LevelManager.Instance.levelType == LevelType.EndlessLevel)
				return;


			if (LevelManager.Instance.levelType != LevelType.EndlessLevel)
				return;

			if(value - distance < distanceUpdateSpan)
				return;


			distance = value;



			// Distance moves in steps of at least distanceUpdateSpan, so a step such as 4995 to
			// 5006 skips the exact multiple and gives no speed-up.
			if (distance%speedUpDistance == 0)
			{
				CurrentHintState = HintState.SpeedHint;
				distanceHintTimer = 0f;

				PlayerController.Instance.SpeedUpByDistance(speedUpRatio);
			}

            // Whole multiples of enemyGrowthDistance capped at maxEnemyGrowth: 3500 over 1000
            // gives 3, and 12000 gives 9 with the default cap.
            int level = Mathf.Clamp(distance/enemyGrowthDistance, 0, maxEnemyGrowth);
			if (level != enemyGrowth)
			{
				CurrentHintState = HintState.EnemyHint;
				enemyGrowth = level;
			}


			// Hints are set in this order and the setter keeps the highest: at 5000 a speed-up
			// that also raises the enemy level ends as EnemyHint, so this DistanceHint is ignored,
			// though ViewDistance still updates.
			if (distance%hintDistanceSpan == 0)
			{
				CurrentHintState = HintState.DistanceHint;
				ViewDistance = distance;
			}

            if (TaskViewModel.Instance)
            {
                TaskViewModel.Instance.UpdateData(distance, KPIType.Distance);
            }
			// Resetting the reference makes the next LateUpdate delta start from this accepted
			// update.
			lastPlayerPosition = PlayerController.Instance ? PlayerController.Instance.Distance : 0;
			DistanceScore = Mathf.RoundToInt(distance *dataSource.DistanceScoreScale);
        }
	}

	[BindProperty("DistanceScore")]
	public int DistanceScore
	{
		get { return distanceScore; }
		set
		{
			// Score grows by the scaled difference, not the raw one: going from 100 to 120 with
			// multipliers summing to 1.5 adds 30.
			if (distanceScore == value)
				return;
			Score += CalculateFloatScore(value - distanceScore);
			distanceScore = value;
		}
	}

	[BindProperty("EnableGameHint")]
	public bool EnableGameHint
	{
		get { return enableGameHint; }
		set { SetProperty(ref enableGameHint, value); }
	}

	[BindProperty("DataSource")]
	public GameDataSourceModel DataSource
	{
		get { return dataSource; }
		set { SetProperty(ref dataSource, value); }
	}

	public static GameData Instance
	{
		// Found lazily with FindObjectOfType when unset; Awake assigns it and OnDisable clears it,
		// so access after OnDisable searches the scene again.
		get
		{
			if (!instance)
				instance = Object.FindObjectOfType<GameData>();
			return instance;
		}
	}
	#endregion Properties


	#region UnityStandardAPI

	void Awake()
	{
        if (UseExternalData)
        {
            DataSource = new GameDataSourceModel();
            DataSource.inGamePlay = true;
			DataSource.CopyClone(GameDataManager.GetInstance().dataSource);
			// On the first endless play not yet recorded by the tutorial manager, this grants one
			// treasure and records the stage so later runs skip it.
			if(LevelManager.Instance.levelType == LevelType.EndlessLevel && !TutorialGuideManagerZMCYB.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.FirstPlayEndless))
			{
				TreasureCount++;
                EnableTreasureIcon = true;
				TutorialGuideManagerZMCYB.Instance.SaveConditonTutorialState(ConditionTutorialStage.FirstPlayEndless);
			}
        }

        

		instance = this;

        Time.timeScale = 1.0f;
    }

    internal event System.Action OnDataInitialized;

    void Start()
    {
        BindingManager bm = BindingManager.Instance;
        bm.AddSource(this, BindName);

        lastPlayerPosition = PlayerController.Instance ? (int)PlayerController.Instance.Distance : 0;
        modifierList = new List<IDataModifier>();

        // This snapshot is the baseline every Refresh restores, so AddModifier and RemoveModifier
        // need Start to have run first; modifierList is also created just above.
        SaveData();

        lastRunTimeRef = Time.time;

        if (OnDataInitialized != null)
            OnDataInitialized();

        if (ChunkManager.Instance && ChunkManager.Instance.levelType == LevelType.EndlessLevel)
        {
            speedUpValue = PlayerController.Instance.moveConfig.moveSpeed * speedUpRatio;
        }

        adsTimer = enterLevelAdsTime;
        ClientService.Instance.ReplyViewAdEvent += Instance_ReplyViewAdEvent;
	}

	void Instance_ReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage message)
    {
        
    }

	void OnDestroy()
    {
        ClientService.Instance.ReplyViewAdEvent -= Instance_ReplyViewAdEvent;
		BindingManager bm = BindingManager.Instance;
		if (bm != null)
		{
			bm.RemoveSource(this);
		}
		modifierList = null;
	}

	void OnDisable()
	{
		instance = null;
	}

	void LateUpdate()
	{
		UpdateInfoHintTimer();
		UpdateHintStateTimer();

		enterGameTicks += Time.unscaledDeltaTime;

		// The cast truncates, and lastPlayerPosition jumps to the exact player distance on
		// acceptance, so moving 10.7 adds 10.
		Distance += PlayerController.Instance ? (int)(PlayerController.Instance.Distance - lastPlayerPosition) : 0;
		//最小单位1分钟
		if (Time.time - lastRunTimeRef > 60)
		{
			lastRunTimeRef = Time.time;
			RunTime++;
		}
	}
	#endregion UnityStandardAPI

	public bool CheckPackageValid()
	{
		return currentPackageCount < maxPackageCount;
	}

	public void CollectPackage()
	{
		currentPackageCount++;
	}

	/// <summary>
	/// Accumulates Time.deltaTime per call; once past createCoinTime it adds creatCoinNumber
	/// unscaled and resets to zero, dropping the overshoot.
	/// </summary>
	public void UpdateCoinCreateAction()
	{
		if (dataSource.creatCoinNumber == 0)
			return;
		coinCreateTimer += Time.deltaTime;
		if (coinCreateTimer > dataSource.createCoinTime)
		{
			coinCreateTimer = 0;
			GoldNumber += dataSource.creatCoinNumber;
		}
	}

	/// <summary>
	/// The stored scales are base plus extra, matching the multipliers the Calculate helpers use.
	/// </summary>
	public void UpdateStatisticData()
	{
		var gdm = GameDataManager.GetInstance();
		var tvm = TaskViewModel.Instance;
        if (gdm)
		{
			gdm.statisticData.diamondCount = DiamondCount;
            gdm.statisticData.dogFoodCount = DogFoodCount;
			gdm.statisticData.score = Convert.ToInt64(Score);
			gdm.statisticData.coinCount = Convert.ToInt64(GoldNumber);
            if (tvm)
            {
                tvm.UpdateData(gdm.statisticData.score, KPIType.Score);
                tvm.UpdateData(gdm.statisticData.coinCount, KPIType.Coin);
            }
            gdm.statisticData.exprienceCount = Mathf.RoundToInt(Exp);
            gdm.statisticData.treasureBoxCount = treasureCount;
			gdm.statisticData.coinScale = dataSource.CoinScale + dataSource.StatisticExtraCoinScale;
			gdm.statisticData.scoreScale = dataSource.ScoreScale + dataSource.StatisticExtraScoreScale;
		}
	}

	/// <summary>
	/// A duplicate is not added twice, but Refresh runs either way and rebuilds dataSource.
	/// </summary>
	public void AddModifier(IDataModifier modifier)
	{
		if (!modifierList.Contains(modifier))
			modifierList.Add(modifier);
		Refresh();
	}

	public void RemoveModifier(IDataModifier modifier)
	{
		if (modifierList.Contains(modifier))
			modifierList.Remove(modifier);
		Refresh();
	}

	/// <summary>
	/// Restores the Start snapshot, then applies modifiers in insertion order, so anything written
	/// to dataSource since Start is overwritten and order can matter.
	/// </summary>
	public void Refresh()
	{
		LoadData();
		foreach (IDataModifier modifier in modifierList)
		{
			modifier.Modify(dataSource);
		}
	}

	/// <summary>
	/// Every Calculate helper multiplies by base plus extra scale and reads the static instance,
	/// which must be set: 10 with 1.2 and 0.3 gives 15.
	/// </summary>
	public static float CalculateFloatScore(float score)
	{
		return score * (instance.dataSource.GetFloatParameter(ModifyDataType.ScoreScale)
						+ instance.dataSource.GetFloatParameter(ModifyDataType.StatisticExtraScoreScale));
	}

	/// <summary>
	/// The integer forms use Mathf.RoundToInt, which sends halves to even: 7 times 1.5 is 10.5 and
	/// gives 10.
	/// </summary>
	public static int CalculateIntegerScore(float score)
	{
		return Mathf.RoundToInt(score * (instance.dataSource.GetFloatParameter(ModifyDataType.ScoreScale)
		                                 + instance.dataSource.GetFloatParameter(ModifyDataType.StatisticExtraScoreScale)));
	}

	public static float CalculateFloatScore(int score)
	{
		return score * (instance.dataSource.GetFloatParameter(ModifyDataType.ScoreScale)
		                + instance.dataSource.GetFloatParameter(ModifyDataType.StatisticExtraScoreScale));
	}

	public static int CalculateIntegerScore(int score)
	{
		return Mathf.RoundToInt(score * (instance.dataSource.GetFloatParameter(ModifyDataType.ScoreScale)
		                                 + instance.dataSource.
										 GetFloatParameter(ModifyDataType.StatisticExtraScoreScale)));
	}

	/// <summary>
	/// Same as the score helpers but with CoinScale and StatisticExtraCoinScale.
	/// </summary>
	public static float CalculateFloatGold(float gold)
	{
		return gold * (instance.dataSource.GetFloatParameter(ModifyDataType.CoinScale)
		               + instance.dataSource.GetFloatParameter(ModifyDataType.StatisticExtraCoinScale));
	}

	public static int CalculateIntegerGold(float gold)
	{
		return Mathf.RoundToInt(gold * (instance.dataSource.GetFloatParameter(ModifyDataType.CoinScale)
		                                + instance.dataSource.GetFloatParameter(ModifyDataType.StatisticExtraCoinScale)));
	}

	public static float CalculateFloatGold(int gold)
	{
		return gold * (instance.dataSource.GetFloatParameter(ModifyDataType.CoinScale)
		               + instance.dataSource.GetFloatParameter(ModifyDataType.StatisticExtraCoinScale));
	}

	public static int CalculateIntegerGold(int gold)
	{
		return Mathf.RoundToInt(gold * (instance.dataSource.GetFloatParameter(ModifyDataType.CoinScale)
		                                + instance.dataSource.GetFloatParameter(ModifyDataType.StatisticExtraCoinScale)));
	}

	#region PrivateMethods

	void LoadData()
	{
		dataSource.inGamePlay = true;
		dataSource.CopyClone(clonedDataSource);
	}

	void SaveData()
	{
		clonedDataSource = dataSource.Clone();
	}

	void UpdateAds()
	{
		if (adsViewed)
			return;
		adsTimer -= Time.deltaTime;
		if (adsTimer < 0)
		{
			adsViewed = true;
		}
	}
		
	/// <summary>
	/// Hides the hint after infoHintDuration; if EnableGameHint is cleared elsewhere, the partial
	/// timer carries into the next hint.
	/// </summary>
	void UpdateInfoHintTimer()
	{
		if (!EnableGameHint)
			return;

		infoHintTimer += Time.deltaTime;

		if (infoHintTimer > infoHintDuration)
		{
			infoHintTimer = 0f;
			EnableGameHint = false;
		}
	}

	/// <summary>
	/// After distanceHintDuration, speed-up and enemy hints in endless levels go to the tutorial
	/// manager and the state clears; if the setter refuses None because a boss enemy is present,
	/// this block repeats on later frames.
	/// </summary>
	void UpdateHintStateTimer()
	{
		if (CurrentHintState == HintState.None)
			return;

		distanceHintTimer += Time.deltaTime;

		if (distanceHintTimer > distanceHintDuration)
		{
			if (CurrentHintState == HintState.SpeedHint)
			{
				if (LevelManager.Instance && LevelManager.Instance.levelType == LevelType.EndlessLevel)
					TutorialManager.Instance.SetEndlessTutorial(TutorialManager.TutorialTrigger.SpeedUpHint);

			}
			else if (CurrentHintState == HintState.EnemyHint)
			{
				if (LevelManager.Instance && LevelManager.Instance.levelType == LevelType.EndlessLevel)
					TutorialManager.Instance.
						SetEndlessTutorial(TutorialManager.TutorialTrigger.EnemyGrowthHint);

			}
			CurrentHintState = HintState.None;
		}
	}
	#endregion PrivateMethods
}
