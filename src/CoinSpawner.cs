/*
 * Spawns pooled coins when the spawner's trigger meets objects tagged CoinSpawnPoint. Awake
 * registers each config's prefab with the pool and maps the config's type to it. SpawnCoin looks
 * up the point's type, then places one coin or one per groupNode child. Each coin gets its own
 * rotation phase, so grouped coins spin out of step. Coins come back through RecycleCoin, which
 * Coin reaches through the lazily found static Instance.
 */
using UnityEngine;

using System.Collections.Generic;
using System;


public class CoinSpawner : MonoBehaviour
{

    public enum CoinType
    {
        CoinIron,
        CoinSilver,
        CoinGold,
        CoinBig
    }

    [Serializable]
    public class CoinConfig
    {
        public CoinType type;
        public GameObject prefab;
        public int preloadNumber;

        public CoinConfig()
        {
            // Used when a config is built through this constructor with no preload count of its
            // own.
            preloadNumber = 10;
        }
    }

    public ObjectPool coinPool;

    private Dictionary<CoinType, CoinConfig> coinTypeDictionary;

    public CoinConfig[] configs;

    public bool enableDebug;

    private static CoinSpawner instance;
    public static CoinSpawner Instance
    {
        get
        {
            if (!instance)
            {
                // The search runs again on every access until a spawner is found. OnDisable clears
                // the cached one, so the next access searches again.
                instance = FindObjectOfType(typeof(CoinSpawner)) as CoinSpawner;

                if (!instance)
                {
                    Debug.Log("Can not find CoinSpawner instance");
                }
            }

            return instance;
        }
    }

    public float rotationAngle = 30;


    void Awake()
    {
        this.coinTypeDictionary = new Dictionary<CoinType, CoinConfig>();
        foreach (CoinConfig config in configs)
        {
            this.coinPool.RegisterPrefab(config.prefab, config.preloadNumber, true, config.preloadNumber);
            // Dictionary.Add throws on a repeated key, so each CoinType may appear in configs only
            // once.
            this.coinTypeDictionary.Add(config.type, config);
        }
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CoinSpawnPoint"))
        {
            CoinSpawnPoint spawn = other.GetComponent<CoinSpawnPoint>();
            if (spawn != null)
            {
                SpawnCoin(spawn);
            }
        }
    }

    void SpawnCoin(CoinSpawnPoint spawnPoint)
    {

        if (enableDebug)
        {
            Debug.Log("SpawnCoin " + spawnPoint, spawnPoint);
        }

        CoinConfig config;
        if (!this.coinTypeDictionary.TryGetValue(spawnPoint.coinType, out config))
        {
            Debug.LogWarning("Unknown coin type " + spawnPoint.coinType, spawnPoint);
            return;
        }

        if (spawnPoint.groupNode == null)
        {
            // A single coin gets angle 0, so its loop starts at the beginning.
            SpawnCoin(config.prefab, spawnPoint.transform.position, 0f);
        }
        else
        {
            // The phase grows by rotationAngle per child. With 30, the children get 30, 60, 90 and
            // so on, so the first child never starts at 0.
            float angle = 0f;
            foreach(Transform child in spawnPoint.groupNode)
            {
                angle += rotationAngle;
                SpawnCoin(config.prefab, child.position, angle);
            }
        }
    }

    void SpawnCoin(GameObject prefab, Vector3 position, float angle)
    {
        GameObject coin = this.coinPool.GetFreeObject(prefab);
        // When the pool returns null, this coin is skipped and nothing is logged.
        if (coin == null)
        {
            return;
        }

        coin.transform.position = position;
        coin.SetActive(true);

        Coin coinComponent = coin.GetComponent<Coin>();
        // Turns the angle into normalized animation time; for example, 390 % 360 = 30 and 30 / 360
        // ≈ 0.083. This must be set before Init, which reads it.
        coinComponent.loopOffset = (angle % 360) / 360;
        coinComponent.Init();

    }

    public void RecycleCoin(GameObject instance)
    {
        if (enableDebug)
        {
            Debug.Log("RecycleCoin " + instance, instance);
        }
        this.coinPool.SetFreeObject(instance);
    }
}
