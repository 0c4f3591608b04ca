// GameElementController: brings the track's elements in as the player nears them. Chunks hand over their
// element points and managed particles with distances along the whole run; each is spawned once it is less
// than visibleDistance ahead of the player's run distance: an enemy point through EnemySpawner (on the lane
// spline nearest to it), another point from its prefab, a particle under its node. A particle goes back when
// its chunk is put away. It also holds the pool the level's elements return to and the dog-food drop settings.
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;

public class GameElementController : MonoBehaviour
{
    public ObjectPool pool;
    public float visibleDistance = 100f;

    [Header("Dog Food Drop")]
    public GameObject dogFood;
    public int dogFoodMin = 1;
    public int dogFoodMax = 3;
    public float dropDogFoodP = 0.1f;

    private List<GameElementPoint> pendingPoints = new List<GameElementPoint>();
    private List<Chunk.ChunkManagedParticle> pendingParticles = new List<Chunk.ChunkManagedParticle>();
    private Dictionary<Chunk.ChunkManagedParticle, GameObject> playingParticles = new Dictionary<Chunk.ChunkManagedParticle, GameObject>();
    private Queue<Animator> pendingAnimators = new Queue<Animator>();

    private static GameElementController instance;

    public static GameElementController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameElementController)) as GameElementController;
                if (!instance)
                    Debug.Log("Can not find GameElementController instance");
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

    void Update()
    {
        // New enemy animators are switched on one a frame, so a wave of spawns does not start them
        // all in the same frame.
        if (pendingAnimators.Count > 0)
        {
            var animator = pendingAnimators.Dequeue();
            if (animator)
                animator.enabled = true;
        }

        var player = PlayerController.Instance;
        if (!player)
            return;
        float horizon = player.calculatedDistance + visibleDistance;
        while (pendingPoints.Count > 0 && pendingPoints[0].distanceToStart < horizon)
        {
            var point = pendingPoints[0];
            pendingPoints.RemoveAt(0);
            Spawn(point);
        }
        while (pendingParticles.Count > 0 && pendingParticles[0].Distance2Player() < visibleDistance)
        {
            var particle = pendingParticles[0];
            pendingParticles.RemoveAt(0);
            var fx = PlayParticle(particle.particlePrefab, particle.parentNode);
            particle.SetupTransform(fx.transform);
            playingParticles[particle] = fx;
        }
        foreach (var particle in new List<Chunk.ChunkManagedParticle>(playingParticles.Keys))
        {
            if (particle.owner && particle.owner.gameObject.activeInHierarchy)
                continue;
            StopParticle(playingParticles[particle]);
            playingParticles.Remove(particle);
        }
    }

    public void AddGameElementPoint(List<GameElementPoint> points)
    {
        pendingPoints.AddRange(points);
        pendingPoints.Sort((x, y) => x.distanceToStart.CompareTo(y.distanceToStart));
    }

    public void AddParticleElementPoint(List<Chunk.ChunkManagedParticle> particles, Chunk owner)
    {
        foreach (var particle in particles)
        {
            particle.owner = owner;
        }
        pendingParticles.AddRange(particles);
        pendingParticles.Sort((x, y) => x.distanceToStart.CompareTo(y.distanceToStart));
    }

    /// <summary>
    /// A pooled instance, shown (its callers place it, some never show it); a prefab seen for the first
    /// time gets a pool that grows as needed.
    /// </summary>
    public GameObject GetFreeObject(GameObject prefab)
    {
        if (!pool.CheckPrefabInPool(prefab))
            pool.RegisterPrefab(prefab, 1, true, 0);
        var instance = pool.GetFreeObject(prefab);
        if (instance)
            instance.SetActive(true);
        return instance;
    }

    /// <summary>
    /// A pooled effect playing at the parent's origin, until StopParticle gives it back.
    /// </summary>
    public GameObject PlayParticle(GameObject prefab, Transform parent)
    {
        var fx = GetFreeObject(prefab);
        fx.transform.SetParent(parent, false);
        fx.transform.localPosition = Vector3.zero;
        fx.transform.localRotation = Quaternion.identity;
        ParticleSystemPlayHelper.PlayFx(fx);
        return fx;
    }

    public void StopParticle(GameObject fx)
    {
        ParticleSystemPlayHelper.PlayFx(fx, false);
        pool.SetFreeObject(fx);
    }

    public void RegisterEnemyAnimator(Animator animator)
    {
        pendingAnimators.Enqueue(animator);
    }

    /// <summary>
    /// Called on entering a chunk of another style: what the last style loaded is let go.
    /// </summary>
    public void DeleteUnusedResource()
    {
        Resources.UnloadUnusedAssets();
    }

    void Spawn(GameElementPoint point)
    {
        var splines = new List<CurvySpline>();
        CurvySplineHelper.GetAllLaneSplineInChunk(point.owner, splines);
        var spline = CurvySplineHelper.FindClosestSpline(point.transform.position, splines);
        foreach (var setter in point.GetComponentsInChildren<ISplineSetter>(true))
        {
            setter.Spline = spline;
        }

        GameObject instance = null;
        var enemyPoint = point.GetComponent<EnemySpawnPoint>();
        if (enemyPoint)
        {
            // Endless levels make enemies tougher with the run's enemy growth level.
            float hpScale = GameData.Instance ? 1 + GameData.Instance.EnemyGrowth : 1;
            instance = EnemySpawner.Instance.SpawnEnemy(enemyPoint, point, hpScale, enemyPoint.enemyScore);
        }
        else if (point.prefab)
        {
            instance = GetFreeObject(point.prefab);
            instance.transform.SetParent(point.owner.dynamicGroup, false);
            instance.transform.position = point.transform.position;
            instance.transform.rotation = point.transform.rotation;
            instance.SetActive(true);
            foreach (var item in instance.GetComponentsInChildren<IRecyclableInstance>(true))
            {
                item.ActiveInstance();
            }
        }
        // What moves along its lane follows the lane it is spawned on.
        if (instance)
            foreach (var item in instance.GetComponentsInChildren<ISplineMoveItem>(true))
                item.Spline = spline;
        point.elementInstance = instance ? instance.GetComponent<IDynamicGroupElement>() : null;
    }
}
