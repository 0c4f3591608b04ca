// ObjectPool: reuses instances of registered prefabs. A free instance waits inactive under the pool; taking
// one hands it out still inactive for the caller to place and show.
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    class Entry
    {
        public GameObject prefab;
        public int capacity;
        public bool canGrow;
        public int count;
        public Stack<GameObject> free = new Stack<GameObject>();
    }

    private Dictionary<GameObject, Entry> entries = new Dictionary<GameObject, Entry>();
    private Dictionary<GameObject, Entry> instances = new Dictionary<GameObject, Entry>();

    /// <summary>
    /// capacity instances at most unless canGrow; preload of them are made at once.
    /// </summary>
    public void RegisterPrefab(GameObject prefab, int capacity, bool canGrow, int preload)
    {
        var entry = new Entry { prefab = prefab, capacity = capacity, canGrow = canGrow };
        entries.Add(prefab, entry);
        for (int i = 0; i < preload; i++)
        {
            SetFreeObject(Create(entry));
        }
    }

    public bool CheckPrefabInPool(GameObject prefab)
    {
        return entries.ContainsKey(prefab);
    }

    /// <summary>
    /// Null when all capacity instances are out and the pool may not grow.
    /// </summary>
    public GameObject GetFreeObject(GameObject prefab)
    {
        var entry = entries[prefab];
        while (entry.free.Count > 0)
        {
            var instance = entry.free.Pop();
            // An instance destroyed with the object it was left under is dropped.
            if (instance)
                return instance;
            entry.count--;
        }
        if (entry.count >= entry.capacity && !entry.canGrow)
            return null;
        return Create(entry);
    }

    /// <summary>
    /// An object the pool did not make (one placed in a chunk) is only hidden; one freed twice is kept
    /// once.
    /// </summary>
    public void SetFreeObject(GameObject instance)
    {
        instance.SetActive(false);
        Entry entry;
        if (!instances.TryGetValue(instance, out entry) || entry.free.Contains(instance))
            return;
        instance.transform.SetParent(transform, false);
        entry.free.Push(instance);
    }

    GameObject Create(Entry entry)
    {
        var instance = Instantiate(entry.prefab);
        instance.SetActive(false);
        instance.transform.SetParent(transform, false);
        entry.count++;
        instances.Add(instance, entry);
        return instance;
    }
}
