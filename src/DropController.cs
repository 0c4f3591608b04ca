/*
 * Spawns pooled pickup items at this object's position. Start turns randomDrops weights into
 * cumulative thresholds. RandomDrop picks one entry with a uniform roll, then spawns it only if a
 * second roll passes its probability. drops are always spawned; Drop also spawns the controller's
 * dog food with its chance. Each spawned item has ItemDropping initialised, and its collectables
 * are handed to GameElementController for recycling.
 */
using System;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.Serialization;

public class DropController : MonoBehaviour
{
	[System.Serializable]
	public class RandomDropData
	{
		public GameObject dropItem;

		[HideInInspector]
		public float normalizedWeight;

		[Range(0f, 1f)]
		public float probability = 1f;

		[Range(0f, 1f)]
		public float weight = 1f;

		public int number;

		public int numberRandom;
	}

	[System.Serializable]
	public class DropData
	{
		public GameObject dropItem;
		public int number;
		public int numberRandom;
	}

	public bool enableDebug;

	[Header("For Editor")]
	public DropData[] drops;
	public RandomDropData[] randomDrops;
	public bool enableClosePlayer;
	private void Start()
	{
		// 预先设置权重，初始化全局变量
		if (randomDrops.Length > 0)
		{
			// Example: weights 1 and 3 sum to 4, giving thresholds 0.25 and 1.0. A zero sum logs
			// an error and leaves the thresholds unset.
			float sum = 0;
			foreach (var item in randomDrops)
			{
				sum += item.weight;
			}

			if (sum == 0)
			{
				Debug.LogError("Invalid weight", gameObject);
				return;
			}

			float currNWeight = 0;
			foreach (var item in randomDrops)
			{
				item.normalizedWeight = item.weight / sum + currNWeight;
				currNWeight += item.weight / sum;
			}
		}
	}

	//Base Function

	public void Drop()
	{
		RandomDrop();
		AlwaysDrop();
		DropDogFood();
	}

	public void DropWithoutDogFood()
	{
		RandomDrop();
		AlwaysDrop();
	}

	public void DropSKill()
	{
		AlwaysDrop();
	}


	void Spawn(GameObject prefab, int number)
	{
		GameElementController instance = GameElementController.Instance;
		// A prefab that is not yet in the pool is registered on first use.
		if (!instance.pool.CheckPrefabInPool(prefab))
		{//GameplayElement里面，回收池的东西都没有注册
			instance.pool.RegisterPrefab(prefab, 20, false, 20);
		}

		for (int i = 0; i < number; i++)
		{
			// N次
			GameObject gamingItem = instance.pool.GetFreeObject(prefab);
			// A null result from the pool skips only that one item.
			if (gamingItem == null)
				continue;

			ItemDropping dropping = gamingItem.GetComponent<ItemDropping>();

			Vector3 dropPosition = transform.position;

			gamingItem.transform.position = dropPosition;



			gamingItem.SetActive(true);
			dropping.enableClosePlayer = enableClosePlayer;
			dropping.Init();

			IRecyclableInstance[] r = gamingItem.GetComponentsInChildren<IRecyclableInstance>(true);
			foreach (var item in r)
			{
				if (item is CollectableItem)
				{
					CollectableItem collectable = item as CollectableItem;
					SplineMoveItem m = collectable.GetComponent<SplineMoveItem>();
					if (m)
					{
						m.enabled = false;
					}

					//该物体来源于GameplayElement，转由其来回收 
					collectable.recycleByGameElementController = true;

					// loopOffset lands in 0 to 1, e.g. a roll of 90 gives 0.25.
					float randomValue = UnityEngine.Random.Range(0f, 360f);
					collectable.loopOffset = randomValue % 360 / 360f;
					collectable.Init();
				}

				item.ActiveInstance();

			}		
		}
	}

	void AlwaysDrop()
	{
		foreach (var item in drops)
		{
			// The integer Random.Range excludes its maximum, e.g. number 3 with numberRandom 1
			// gives 2 or 3. A total of zero or less spawns nothing.
			int total = item.number + UnityEngine.Random.Range(-item.numberRandom, item.numberRandom);
			Spawn(item.dropItem, total);
		}
	}

	void RandomDrop()
	{
		if (randomDrops.Length == 0)
			return;

		float randomValue = UnityEngine.Random.Range(0f, 1f);
		int targetIndex = 0;

		// The first threshold at or above the roll wins; the index stays 0 if none matches.
		for (int i = 0; i < randomDrops.Length; ++i)
		{
			if (randomValue <= randomDrops[i].normalizedWeight)
			{
				targetIndex = i;
				break;
			}
		}

		if (enableDebug)
		{
			Debug.Log("Choose drop: " + randomDrops[targetIndex].dropItem.name, gameObject);
		}

		//调用随机Drop的逻辑
		RandomDropData randomDropData = randomDrops[targetIndex];
		DropRandomItem(randomDropData);
	}

	

	void DropRandomItem(RandomDropData dropData)
	{
		float v = UnityEngine.Random.Range(0f, 1f);
		// A probability of 1 always passes, and 0 passes only on a roll of exactly 0.
		if (v <= dropData.probability)
		{
			int total = dropData.number + UnityEngine.Random.Range(-dropData.numberRandom, dropData.numberRandom);
			Spawn(dropData.dropItem, total);
		}
	}

	void DropDogFood()
	{
		float v = UnityEngine.Random.Range(0f, 1f);

		GameElementController gameElementController = GameElementController.Instance;
		// The roll must be at or below dropDogFoodP, e.g. 0.3 gives about a 30% chance.
		if (v > gameElementController.dropDogFoodP)
			return;

		// The integer range excludes dogFoodMax unless it equals dogFoodMin.
		int total = UnityEngine.Random.Range(gameElementController.dogFoodMin, gameElementController.dogFoodMax);

		Spawn(gameElementController.dogFood, total);
	}
}
