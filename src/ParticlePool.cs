// ParticlePool: one-shot effects, each placed, played and taken back fxLifeTime seconds later. CreateFx
// leaves the effect in the current chunk's DynamicGroup, so it travels with the track, CreateFx(parent, ...)
// under the given object and CreateFxWithoutDynamicGroup in the world; these reuse pooled copies of the
// prefab. CreateFxDynamic and SkillPreviewCreateFx make a copy of their own, destroyed when done, as their
// callers change its layers.
using System.Collections;
using UnityEngine;

public class ParticlePool : MonoBehaviour
{
    [SerializeField]
    private float fxLifeTime = 2f;

    private ObjectPool pool;

    private static ParticlePool instance;

    public static ParticlePool Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ParticlePool)) as ParticlePool;
                if (!instance)
                    Debug.Log("Can not find ParticlePool instance");
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        pool = gameObject.AddComponent<ObjectPool>();
    }

    void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// Null without a prefab.
    /// </summary>
    public GameObject CreateFx(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Play(Take(prefab), DynamicGroup(), position, rotation, true);
    }

    public void CreateFx(Transform parent, GameObject prefab)
    {
        Play(Take(prefab), parent, parent.position, parent.rotation, true);
    }

    public GameObject CreateFxWithoutDynamicGroup(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Play(Take(prefab), null, position, rotation, true);
    }

    public GameObject CreateFxDynamic(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Play(prefab ? Instantiate(prefab) : null, DynamicGroup(), position, rotation, false);
    }

    public void SkillPreviewCreateFx(GameObject prefab, Vector3 position, Quaternion rotation, int layer)
    {
        var fx = Play(prefab ? Instantiate(prefab) : null, null, position, rotation, false);
        if (!fx)
            return;
        foreach (var child in fx.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = layer;
        }
    }

    GameObject Take(GameObject prefab)
    {
        if (!prefab)
            return null;
        if (!pool.CheckPrefabInPool(prefab))
            pool.RegisterPrefab(prefab, 1, true, 0);
        return pool.GetFreeObject(prefab);
    }

    static Transform DynamicGroup()
    {
        var chunkManager = ChunkManager.Instance;
        return chunkManager && chunkManager.currentChunk ? chunkManager.currentChunk.dynamicGroup : null;
    }

    GameObject Play(GameObject fx, Transform parent, Vector3 position, Quaternion rotation, bool pooled)
    {
        if (!fx)
            return null;
        fx.transform.SetParent(parent, true);
        fx.transform.position = position;
        fx.transform.rotation = rotation;
        ParticleSystemPlayHelper.PlayFx(fx);
        StartCoroutine(Release(fx, pooled));
        return fx;
    }

    IEnumerator Release(GameObject fx, bool pooled)
    {
        yield return new WaitForSeconds(fxLifeTime);
        if (!fx)
            yield break;
        if (pooled)
            pool.SetFreeObject(fx);
        else
            Destroy(fx);
    }
}
