// CollectableItemSpawner: puts a pickup into the level where something was turned into coins (a converted
// enemy or score item, a fury hit), from GameElementController's pool, dropping it with its ItemDropping.
using UnityEngine;

public class CollectableItemSpawner : MonoBehaviour
{
    private static CollectableItemSpawner instance;

    public static CollectableItemSpawner Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(CollectableItemSpawner)) as CollectableItemSpawner;
                if (!instance)
                    Debug.Log("Can not find CollectableItemSpawner instance");
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// With closePlayer the dropped item then moves towards the player.
    /// </summary>
    public void SpawnCoin(GameObject prefab, Vector3 position, bool closePlayer)
    {
        var item = GameElementController.Instance.GetFreeObject(prefab);
        item.transform.SetParent(null);
        item.transform.position = position;
        item.SetActive(true);
        foreach (var collectable in item.GetComponentsInChildren<CollectableItem>(true))
        {
            collectable.recycleByGameElementController = true;
            collectable.Init();
        }
        var dropping = item.GetComponent<ItemDropping>();
        if (dropping)
        {
            dropping.enableClosePlayer = closePlayer;
            dropping.Init();
        }
    }
}
