/*
 * Pools enemy prefabs per type and spawns configured enemies. It spawns from spawn points it
 * touches through a trigger, and through public calls for placed points, FPS paths, summons and
 * raw spline positions. Awake registers each prefab with the pool, builds the type-to-config map
 * and turns weights into cumulative probabilities. Every spawn path fetches a free pooled object,
 * sets HP, score and fever energy on its IEnemy, applies the optional animation-offset, movement
 * and boss interfaces, calls Init and then activates it.
 */
using System;
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemySpawner : MonoBehaviour
{
	public enum EnemyType
	{
		NormalAttack,
		JumpAttack,
		ShootAttack,
		FlyingEnemy,
		EscapeEnemy,
		DashEnemy,
		WaterBoss,
		BigDashEnemy,
		BlueDashEnemy,
		ShootEnemy,
		FireBoss,
		FpsEnemy,
		FpsFlyingEnemy,
		NinjaShootEnemy,
	}

	[Serializable]
	public class EnemyInfo
	{
		public float hp;
		public float score;
		public float feverEnergy;
		public bool canMove;
	}

	[Serializable]
	public class EnemyConfig
	{
		public EnemyType type;
		public GameObject prefab;
		public int preloadNumber;
		public float probabilityWeight;

		/// <summary>
		/// Cumulative upper bound in the 0 to 1 range, filled in by Awake and used for weighted
		/// random picks.
		/// </summary>
		internal float normalizedProbability;

		public EnemyConfig()
		{
			preloadNumber = 10;
			probabilityWeight = 1;
		}
	}

	public float globalEnemyHP;
	public float globalEnemyScore = 50;
	public float bossEnemyScore = 100;
	public BendController bendController;
	public AnimationCurve gloabalJumpCurve;
	public ObjectPool enemyPool;
	public EnemyConfig[] configs;
	public bool enableDebug;
	
	private Dictionary<EnemyType, EnemyConfig> enemyTypeDictionary;
	private static EnemySpawner instance;
	
	/// <summary>
	/// Returns the assigned spawner or searches the scene for one; logs and returns null if none
	/// exists.
	/// </summary>
	public static EnemySpawner Instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof(EnemySpawner)) as EnemySpawner;
				if (!instance)
					Debug.Log("Can not find EnemySpawner instance");
			}
			return instance;
		}
	}

	void OnDisable()
	{
		// Cleared so the next access searches again instead of holding a disabled spawner.
		instance = null;
	}
	
	void Awake()
	{
		instance = this;
		
		enemyTypeDictionary = new Dictionary<EnemyType, EnemyConfig>();
		foreach (var config in configs)
		{
			enemyPool.RegisterPrefab(config.prefab, config.preloadNumber, false, config.preloadNumber);
			// Dictionary.Add throws on a repeated type, so two configs for one type stop Awake
			// here.
			enemyTypeDictionary.Add(config.type, config);
			
			if (config.type == EnemyType.ShootAttack)
			{
				// A ShootAttack config also serves ShootEnemy, so a separate ShootEnemy config
				// would collide on Add.
				enemyTypeDictionary.Add(EnemyType.ShootEnemy, config);
			}
		}

		var totoalWeight = 0.0f;
		foreach (var config in configs)
		{
			totoalWeight += config.probabilityWeight;
		}

		// With zero total weight, random picks cannot work; the type map built above still lets
		// spawns by type proceed.
		if (totoalWeight == 0.0f)
		{
			Debug.LogError("Invalid weight", gameObject);
			return;
		}

		var lastNormalizedProbability = 0.0f;
		foreach (var config in configs)
		{
			// Running sum of weights over total. For example, weights 1, 1, 2 give bounds 0.25,
			// 0.5 and 1.0.
			config.normalizedProbability = config.probabilityWeight / totoalWeight + lastNormalizedProbability;
			lastNormalizedProbability += config.probabilityWeight / totoalWeight;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("EnemySpawnPoint"))
		{
			SpawnEnemyAsync(other.gameObject);
		}
	}

	EnemyConfig GetRandomEnemyConfig()
	{
		var probability = UnityEngine.Random.Range(0.0f, 1.0f);
		
		// Picks the first config whose bound exceeds the roll, so a roll of 0.4 with bounds 0.25,
		// 0.5, 1.0 picks the second; Array.Find returns null if none matches.
		var enemyConfig = Array.Find(configs, x => probability < x.normalizedProbability);

		return enemyConfig;
	}

	void SpawnEnemyAsync(GameObject spawnPoint)
	{
		if (enableDebug)
			Debug.Log("SpawnEnemy " + spawnPoint, spawnPoint);
		
		// Includes inactive children, unlike the public world-position SpawnEnemy.
		var entries = spawnPoint.GetComponentsInChildren<EnemySpawnPoint>(true);
		foreach (var entry in entries)
		{
			// An entry fires once until its OnEnable clears triggered.
			if (entry && entry.triggered) continue;
			
			EnemyConfig enemyConfig;
			if (!enemyTypeDictionary.TryGetValue(entry.enemyType, out enemyConfig))
			{
				Debug.LogWarning("Unknown enemy type " + entry.enemyType, spawnPoint);
				// An unknown type skips only this entry.
				continue;
			}

			// Captures the entry's world position at spawn time.
			entry.initConfig.position = entry.transform.position;
			entry.triggered = true;
			
			SpawnEnemy(enemyConfig.prefab, entry);
		}
	}
	
	bool CheckIfNeedOverridePara(EnemyType type)
	{
		var levelManager = LevelManager.Instance;
		// The override applies only in endless levels.
		if (levelManager == null) return false;
		
		var allow = true;
		return allow && levelManager.levelType == LevelType.EndlessLevel;
	}
	
	bool CheckIfNeedUseGlobalHP(EnemyType type)
	{
		var nodeInfo = GameStateManager.Instance.SelectedLevelNode;
		// The global HP scaling applies only in task or boss levels that use external data and
		// have a selected level node.
		if (nodeInfo == null) return false;
		
		var levelManager = LevelManager.Instance;
		if (levelManager == null) return false;
		
		var allow = true;
		return allow && (levelManager.levelType == LevelType.TaskLevel || 
			levelManager.levelType == LevelType.BossLevel) && GameData.Instance.UseExternalData;
	}

	void InitCounterEnemy(CounterEnemy counterEnemy, GameObject spawnPoint)
	{
		if (counterEnemy == null) return;

		var spawnPointConfig = spawnPoint.GetComponent<CounterEnemyConfig>();
		// Without a config on the point, the counter enemy keeps its prefab values.
		if (spawnPointConfig == null) return;

		counterEnemy.counterMaxCount = spawnPointConfig.counterMaxCount;
		counterEnemy.counterTimeSpan = spawnPointConfig.counterTimeSpan;
	}
	
	GameObject SpawnEnemy(GameObject prefab, EnemySpawnPoint spawnConfig, BossEnemyConfig bossConfig=null)
	{
		var instance = enemyPool.GetFreeObject(prefab);

		// Returns null when the pool has no free object.
		if (instance == null)
			return null;
		
		if (ChunkManager.Instance && ChunkManager.Instance.currentChunk)
		{
			var chunk = ChunkManager.Instance.currentChunk;
			// Parents the enemy into the current chunk while keeping its world position.
			instance.transform.SetParent(chunk.dynamicGroup, true);
		}
		
		var handler = instance.GetComponent<IEnemy>();
		var type = spawnConfig.enemyType;
		// HP rules are tried in order, and useDefaultHP forces the last branch. The endless
		// override uses the raw HP with shield scale 1. The level rule multiplies by attackFactor:
		// 1.5 with enemyHP 40 gives 60 HP and shield scale 1.5.
		if (CheckIfNeedOverridePara(type) && !spawnConfig.useDefaultHP)
		{
			handler.HP = spawnConfig.enemyHP;
			handler.Score = globalEnemyScore;
			spawnConfig.initConfig.shieldHpScale = 1.0f;
		}
		else if (CheckIfNeedUseGlobalHP(type) && !spawnConfig.useDefaultHP)
		{
			var nodeInfo = GameStateManager.Instance.SelectedLevelNode;
			handler.HP = nodeInfo.NestLevelData.attackFactor * spawnConfig.enemyHP;
			handler.Score = globalEnemyScore;
			spawnConfig.initConfig.shieldHpScale = nodeInfo.NestLevelData.attackFactor;
		}
		else
		{
			handler.HP = spawnConfig.enemyHP;
			handler.Score = globalEnemyScore;
		}
		handler.FeverEnergy = spawnConfig.feverEnergy;

		if (handler is IAnimationOffset cHandler)
		{
			cHandler.SetAnimationOffset(UnityEngine.Random.Range(0.0f, 1.0f));
		}

		if (handler is IMoveable mHandler)
		{
			mHandler.CanMove = spawnConfig.canMove;
			mHandler.SwitchLane = spawnConfig.switchLane;
		}
		
		// All values are set before Init, and the object is activated only afterwards.
		handler.Init(spawnConfig.initConfig);

		instance.SetActive(true);

		// Needs both a BossEnemyConfig and an IBossEnemy handler; boss score replaces the global
		// score.
		if (bossConfig)
		{
			if (handler is IBossEnemy bHandler)
			{
				bHandler.SetupBossEnemy(bossConfig);
				handler.Score = bossEnemyScore;
			}
		}
		
		return instance;
	}
	
	public Vector3 BendSpawnPoint(Vector3 point)
	{
		if (bendController == null)
			return point;

		// Without a bend controller the point is returned unchanged.
		return bendController.TransformPoint(point);
	}
	
	// World position mode
	public void SpawnEnemy(GameObject spawnPoint)
	{
		if (enableDebug)
			Debug.Log("SpawnEnemy " + spawnPoint, spawnPoint);
		
		// Inactive children are excluded here.
		var entries = spawnPoint.GetComponentsInChildren<EnemySpawnPoint>();
		foreach (var entry in entries)
		{
			if (entry && entry.triggered) continue;
			
			EnemyConfig enemyConfig;
			if (!enemyTypeDictionary.TryGetValue(entry.enemyType, out enemyConfig))
			{
				Debug.LogWarning("Unknown enemy type " + entry.enemyType, spawnPoint);
				// Here an unknown type returns, so later entries under the same point are not
				// spawned.
				return;
			}

			entry.initConfig.position = entry.transform.position;
			entry.triggered = true;
			// The boss config is read from the entry itself.
			var bossConfig = entry.GetComponent<BossEnemyConfig>();
			SpawnEnemy(enemyConfig.prefab, entry, bossConfig);
		}
	}
	
	public GameObject SpawnFpsEnemy(List<Vector3> positionList, EnemyType enemyType)
	{
		EnemyConfig enemyConfig;
		if (!enemyTypeDictionary.TryGetValue(enemyType, out enemyConfig))
		{
			return null;
		}

		var instance = enemyPool.GetFreeObject(enemyConfig.prefab);
		if (instance == null)
			return null;

		// The list must hold at least one position; the first is the spawn point.
		instance.transform.position = positionList[0];

		var handler = instance.GetComponent<IEnemy>();
		// FPS enemies always get 1 HP and a null InitConfig; their path is set after Init.
		handler.HP = 1.0f;
		
		handler.Init(null);

		var pathSetter = instance.GetComponent<IPathSetter>();
		if (pathSetter != null)
		{
			pathSetter.SetPathList(positionList);
		}

		instance.SetActive(true);

		return instance;
	}

	public GameObject SpawnEnemy(EnemySpawnPoint spawnConfig, GameElementPoint point, float hpScale, float score)
	{
		var referenceTransform = spawnConfig.transform;

		// The spline must have been given to the point through ISplineSetter first.
		if (spawnConfig.initConfig.curvySpline == null)
		{
			Debug.LogError("Spline not Set yet on node " + referenceTransform.name);
			return null;
		}
		
		EnemyConfig enemyConfig;
		if (!enemyTypeDictionary.TryGetValue(spawnConfig.enemyType, out enemyConfig))
		{
			return null;
		}

		spawnConfig.initConfig.position = referenceTransform.position;
		// Marked as triggered before the pool fetch, so the point is consumed even if no object is
		// free.
		spawnConfig.triggered = true;

		var instance = enemyPool.GetFreeObject(enemyConfig.prefab);
		if (instance == null)
			return null;

		var bossConfig = point.GetComponent<BossEnemyConfig>();
		// Non-boss enemies are parented to the point's owning chunk; boss enemies stay where the
		// pool placed them.
		if (point && !bossConfig)
		{
			var chunk = point.owner;
			instance.transform.SetParent(chunk.dynamicGroup, true);
		}

		var handler = instance.GetComponent<IEnemy>();
		var type = spawnConfig.enemyType;
		if (CheckIfNeedOverridePara(type) && !spawnConfig.useDefaultHP)
		{
			// In endless levels hpScale multiplies HP and shield. For example, hpScale 2 with
			// enemyHP 30 gives 60 HP and shield scale 2.
			handler.HP = hpScale * spawnConfig.enemyHP;
			handler.Score = globalEnemyScore;
			spawnConfig.initConfig.shieldHpScale = hpScale;
		}
		else if (CheckIfNeedUseGlobalHP(type) && !spawnConfig.useDefaultHP)
		{
			var nodeInfo = GameStateManager.Instance.SelectedLevelNode;
			handler.HP = nodeInfo.NestLevelData.attackFactor * spawnConfig.enemyHP;
			handler.Score = globalEnemyScore;
			spawnConfig.initConfig.shieldHpScale = nodeInfo.NestLevelData.attackFactor;
		}
		else
		{
			handler.HP = spawnConfig.enemyHP;
			handler.Score = globalEnemyScore;
		}
		handler.FeverEnergy = spawnConfig.feverEnergy;
		
		if (handler is IAnimationOffset cHandler)
		{
			cHandler.SetAnimationOffset(UnityEngine.Random.Range(0.0f, 1.0f));
		}

		if (handler is IMoveable mHandler)
		{
			mHandler.CanMove = spawnConfig.canMove;
			mHandler.SwitchLane = spawnConfig.switchLane;
		}
		
		handler.Init(spawnConfig.initConfig);

		// init counter enemy, replace counter parameter with spawn settings
		InitCounterEnemy(handler as CounterEnemy, point.gameObject);

		instance.SetActive(true);

		if (bossConfig)
		{
			if (handler is IBossEnemy bHandler)
			{
				bHandler.SetupBossEnemy(bossConfig);
				handler.Score = bossEnemyScore;
			}
		}

		return instance;
	}
	
	public void RecycleEnemy(GameObject instance)
	{
		if (enableDebug)
			Debug.Log("RecycleEnemy " + instance, instance);

		// Hands the object back to the pool for reuse.
		enemyPool.SetFreeObject(instance);
	}

	public GameObject SpawnEnemy(GameObject prefab, SummonSpawnPoint spawnConfig)
	{
		var instance = enemyPool.GetFreeObject(prefab);

		if (instance == null)
		{
			return null;
		}

		var handler = instance.GetComponent<IEnemy>();
		// Summons take HP and score straight from the summon point, with no level rules and no
		// lane-switch setting.
		handler.HP = spawnConfig.enemyHP;
		handler.Score = spawnConfig.enemyScore;
		handler.FeverEnergy = spawnConfig.feverEnergy;

		if (handler is IAnimationOffset cHandler)
		{
			cHandler.SetAnimationOffset(UnityEngine.Random.Range(0.0f, 1.0f));
		}

		if (handler is IMoveable mHandler)
		{
			mHandler.CanMove = spawnConfig.canMove;
		}
		
		var initConfig = new InitConfig {
			curvySpline = spawnConfig.spline,
			position = spawnConfig.transform.position
		};

		handler.Init(initConfig);

		instance.SetActive(true);

		return instance;
	}

	public GameObject SpawnEnemy(GameObject prefab, CurvySpline spline, Vector3 position, EnemyInfo info)
	{
		var instance = enemyPool.GetFreeObject(prefab);

		if (instance == null)
		{
			return null;
		}
		
		var handler = instance.GetComponent<IEnemy>();
		handler.HP = info.hp;
		handler.Score = info.score;
		handler.FeverEnergy = info.feverEnergy;

		if (handler is IAnimationOffset cHandler)
		{
			cHandler.SetAnimationOffset(UnityEngine.Random.Range(0.0f, 1.0f));
		}

		if (handler is IMoveable mHandler)
		{
			mHandler.CanMove = info.canMove;
		}

		// This path always moves at speed 2.
		var initConfig = new InitConfig {
			curvySpline = spline,
			position = position,
			moveSpeed = 2.0f
		};
		handler.Init(initConfig);
		

		instance.SetActive(true);
		
		return instance;
	}

	public bool CheckEnemyTypeValid(EnemyType type)
	{
		// Checks the configs list, not the map, so ShootEnemy counts as valid only if a config has
		// that exact type.
		foreach (var config in configs)
		{
			if (config.type == type) return true;
		}

		return false;
	}
}
