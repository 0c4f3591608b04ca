/*
 * Manages one track segment built from Curvy splines, with its lanes, element spawn points,
 * managed particles and pooled scene effects. Init links it after a previous chunk, reactivates
 * recyclable children, resets broken roads and takes effects from the GameElementController pool.
 * RecycleChunk reverses that by deactivating instances, killing dynamic children and returning the
 * effects. Update polls until the center lane's left spline reports it is initialized, then
 * measures the chunk and connects its splines once. When the player enters the trigger,
 * ChunkManager recycles the previous chunk and makes this one current, while editor context-menu
 * commands precompute distances, element lists and lane chains.
 */
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;

public class Chunk : MonoBehaviour
{
    const int LaneCount = 3;
    /// <summary>
    /// The anchor that SetPosition moves onto the requested position and rotation.
    /// </summary>
    public Transform startNode;
    public Transform endNode;

    /// <summary>
    /// Its spline becomes startSpline and gives the first part of distance, and its leftSpline's
    /// IsInitialized gates the lane connection in Update.
    /// </summary>
    public Lane centerLane;

    /// <summary>
    /// Lanes that follow the center lane in order; each is connected to the one before it, and
    /// InverseConnection can rebuild the array by following spline connections.
    /// </summary>
    public Lane[] extraLanes;

    [Header("Combo Bumper Connection")]
    public ConnectPointsPeer[] connectPointsPeer;


    [System.Serializable]
    public class ConnectPointsPeer
    {
        public CurvySplineSegment firstNode;
        public CurvySplineSegment nextNode;
    }

    public bool bossChunk;
    /// <summary>
    /// Its position is projected onto the center spline to give startTriggerDistance.
    /// </summary>
    public Transform trigger;

    //游戏内的总长
    public float distance;
    /// <summary>
    /// Sum of the center lane length and each extra lane length, e.g. 40 + 25 = 65.
    /// </summary>
    public float Distance { get { return distance; } }

    //起始触发点
    public float startTriggerDistance;

    /// <summary>
    /// Kept sorted ascending by totalDistance; AddGameElementDistance fills in distanceToStart.
    /// </summary>
    public List<GameElementPoint> elementsPoints;
    /// <summary>
    /// Sorted ascending by totalDistance in InitChunk.
    /// </summary>
    public List<ChunkManagedParticle> particleList;

    /// <summary>
    /// Awake turns off pooling and transform checking on these and activates their objects.
    /// </summary>
    public CurvySpline[] splines;

    public List<GameObject> artRenders;

    /// <summary>
    /// Set by Init, which also writes this chunk into the previous chunk's nextChunk, so used
    /// chunks form a two-way chain.
    /// </summary>
    internal Chunk lastChunk;

    private bool markedNeedConnect;

    /// <summary>
    /// False until the splines are connected; Init clears it so the connection runs again after
    /// each reuse.
    /// </summary>
    private bool isInitialized;

    //地编生成的背景，全部挂在下面，可以回收
    List<GameObject> effectList;

    /// <summary>
    /// When the player moves from a chunk with a non-empty style to one with a different style,
    /// unused resources are deleted.
    /// </summary>
    public string style;

    [Header("StoryMode")]
    public bool autoPushSpawnPoint;
    /// <summary>
    /// True between Init and RecycleChunk; while false, trigger entry is ignored and the previous
    /// chunk is not connected.
    /// </summary>
    public bool markInUse;

    /// <summary>
    /// A Resources path; if set, Start loads it and places an instance under the chunk.
    /// </summary>
    public string introAnimation;

    //回收资源 , 在Init 的时候激活
    public List<IRecyclableInstance> recyclableInstances;

    //断裂的路面
    private List<BrokenRoad> brokenRoadList;

    /// <summary>
    /// Builds the caches that Init, recycling and spline connection rely on, and creates a
    /// DynamicGroup child whose descendants RecycleChunk kills.
    /// </summary>
    void Awake()
    {
        startSpline = centerLane.GetComponent<CurvySpline>();
        nextSplines = new List<CurvySpline>();
        foreach (var lane in extraLanes)
        {
            nextSplines.Add(lane.GetComponent<CurvySpline>());
        }
        effectList = new List<GameObject>();

        // Parented without keeping world position, so the group sits at the chunk's origin.
        var dynamicGroupObj = new GameObject("DynamicGroup");
        dynamicGroupObj.transform.SetParent(transform, false);
        dynamicGroup = dynamicGroupObj.transform;
        // The Rigidbody is kinematic with gravity off, so physics does not move the group.
        var rigidbody = dynamicGroupObj.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;

        for (int i = 0; i < splines.Length; i++)
        {
            var spline = splines[i];
            spline.UsePooling = false;
            spline.CheckTransform = false;
            spline.gameObject.SetActive(true);
        }

        //标记 Chunk 连接
        isInitialized = false;

        // Both lists include inactive children, so objects that start disabled can still be
        // activated later.
        GetRecyclableInstance();
        GetBrokenRoadInstance();
    }

    /// <summary>
    /// Only self-placed chunks register here: at offset 0, each distanceToStart equals its
    /// totalDistance.
    /// </summary>
    void Start()
    {
        if (autoPushSpawnPoint)
        {
            AddGameElementDistance(0);
            PushSpawnPointToController();
            PrefabLightmapData[] prefabs = GetComponentsInChildren<PrefabLightmapData>();
            foreach (var plife in prefabs)
            {
                plife.InitPrefabLightmapData();
            }
        }

        if (!string.IsNullOrEmpty(introAnimation))
        {
            var animObj = Resources.Load<GameObject>(introAnimation);

            // A path that fails to load skips the intro with no error.
            if (animObj == null)
            {
                return;
            }

            var go = Instantiate(animObj);
            go.transform.SetParent(transform);
            // The local transform is reset so the intro plays at the chunk's own origin and scale.
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            // The local reference is dropped before asking Resources to unload assets that are no
            // longer referenced.
            animObj = null;
            Resources.UnloadUnusedAssets();
        }
    }

    void Update()
    {
        LagacySplineConnect();
    }

    /// <summary>
    /// Deactivates recyclables and clears the in-use and triggered flags before anything else, so
    /// the chunk ignores triggers even if it exits early because it has no dynamic group.
    /// </summary>
    public void RecycleChunk()
    {
        foreach (var recyclableItem in recyclableInstances)
        {
            recyclableItem.DeActiveInstance();
        }

        markInUse = false;
        triggered = false;

        if (dynamicGroup == null)
        {
            return;
        }

        if (GameElementController.Instance == null)
        {
            Debug.LogError("GameElementController null");
        }

        // The true argument includes inactive descendants, so disabled dynamic elements are killed
        // too.
        var recyclableDynamicElements = dynamicGroup.GetComponentsInChildren<IDynamicGroupElement>(true);
        foreach (var recyclableElement in recyclableDynamicElements)
        {
            recyclableElement.Kill();
        }

        // The list is cleared after the effects are handed back, so each Init starts with only
        // its own entries.
        foreach (var effect in effectList)
        {
            if (effect == null)
            {
                continue;
            }
            GameElementController.Instance.pool.SetFreeObject(effect);
        }
        effectList.Clear();
    }

    public void ActiveRecycleResource()
    {
        foreach (var recyclableItem in recyclableInstances)
        {
            recyclableItem.ActiveInstance();
        }
    }

    /// <summary>
    /// pLastChunk must not be null, because its nextChunk is written at once. Clearing
    /// isInitialized makes the next Update reconnect this chunk's splines to the new predecessor.
    /// </summary>
    public void Init(Chunk pLastChunk)
    {
        triggered = false;
        markedNeedConnect = true;
        lastChunk = pLastChunk;
        lastChunk.nextChunk = this;
        markInUse = true;
        isInitialized = false;
        ActiveRecycleResource();
        ResetBrokenRoad();

        PrefabLightmapData[] prefabs = GetComponentsInChildren<PrefabLightmapData>();
        foreach (var plife in prefabs)
        {
            plife.InitPrefabLightmapData();
        }

        ChunkMetaData[] metaDatas = GetComponentsInChildren<ChunkMetaData>();
        foreach (var metaData in metaDatas)
        {
            if (metaData.sceneEffect == null)
            {
                continue;
            }
            var go = GameElementController.Instance.GetFreeObject(metaData.sceneEffect);
            effectList.Add(go);
            go.SetActive(true);
            go.transform.position = metaData.transform.position;
        }
    }

    /// <summary>
    /// Set by the following chunk's Init.
    /// </summary>
    internal Chunk nextChunk;
    internal string prefabName;
    /// <summary>
    /// Created in Awake; its descendants are the dynamic elements killed on recycle.
    /// </summary>
    internal Transform dynamicGroup;

    /// <summary>
    /// Shifts per-chunk distances by the distance at which this chunk was placed: an element at
    /// totalDistance 12 in a chunk placed at 300 gets distanceToStart 312.
    /// </summary>
    public void AddGameElementDistance(float generateDistance)
    {
        //将相对Chunk的距离转换为相对动态Chunk的距离
        foreach (var elements in elementsPoints)
        {
            elements.distanceToStart = elements.totalDistance + generateDistance;
        }

        foreach (var elements in particleList)
        {
            elements.distanceToStart = elements.totalDistance + generateDistance;
        }
    }

    /// <summary>
    /// Does nothing when there is no GameElementController instance.
    /// </summary>
    public void PushSpawnPointToController()
    {
        if (GameElementController.Instance)
        {
            GameElementController.Instance.AddGameElementPoint(elementsPoints);
            GameElementController.Instance.AddParticleElementPoint(particleList, this);
        }
    }

    /// <summary>
    /// Works out startNode's rotation relative to the chunk root, then rotates the chunk so
    /// startNode faces the given rotation. It then shifts the chunk by the root-to-startNode
    /// offset, measured after the rotation, so startNode lands exactly on the given position.
    /// </summary>
    public void SetPosition(Vector3 position, Quaternion rotation)
    {
        Quaternion l2wRotation = Quaternion.Inverse(transform.rotation) * startNode.rotation;

        transform.rotation = rotation * Quaternion.Inverse(l2wRotation);
        Vector3 rePosition = transform.position - startNode.position;
        transform.position = position + rePosition;
    }

    #region  控制相对相邻Chunk位置
    internal CurvySpline startSpline;
    internal List<CurvySpline> nextSplines;
    /// <summary>
    /// Lets the player trigger act once per use; Init and RecycleChunk reset it.
    /// </summary>
    bool triggered;

    void OnTriggerEnter(Collider other)
    {
        if (!markInUse)
        {
            return;
        }

        if (other.tag == "Player" && !triggered)
        {
            if (ChunkManager.Instance != null)
            {
                // The previous chunk is recycled before currentChunk is read, and that value is
                // kept before being replaced by this chunk.
                ChunkManager.Instance.RecycleLastChunk(this);
                Chunk lastChunk = ChunkManager.Instance.currentChunk;

                ChunkManager.Instance.currentChunk = this;
                // Cleanup runs only on a real style change: the previous chunk must exist and have
                // a non-empty style that differs from this one.
                if (lastChunk
                    && !string.IsNullOrEmpty(lastChunk.style)
                    && lastChunk.style != this.style
                    && GameElementController.Instance)
                {
                    GameElementController.Instance.DeleteUnusedResource();
                }
            }

            // Set even when ChunkManager is missing, so the trigger still fires only once.
            triggered = true;
        }
    }
    #endregion
    #region 回收资源管控

    /// <summary>
    /// Calls DisableRoad on each cached broken road and skips entries that have become null.
    /// </summary>
    private void ResetBrokenRoad()
    {
        if (brokenRoadList == null)
        {
            return;
        }

        foreach (BrokenRoad item in brokenRoadList)
        {
            if (item == null)
            {
                continue;
            }
            item.DisableRoad();
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch, including inactive children.
    /// </summary>
    private void GetBrokenRoadInstance()
    {
        if (brokenRoadList == null)
        {
            brokenRoadList = new List<BrokenRoad>();
        }
        else
        {
            brokenRoadList.Clear();
        }

        brokenRoadList.AddRange(GetComponentsInChildren<BrokenRoad>(true));
    }

    /// <summary>
    /// Appends to the existing list instead of rebuilding it.
    /// </summary>
    private void GetRecyclableInstance()
    {
        if (recyclableInstances == null)
        {
            recyclableInstances = new List<IRecyclableInstance>();
        }
        recyclableInstances.AddRange(GetComponentsInChildren<IRecyclableInstance>(true));
    }
    #endregion

    #region 初始化Chunk
    [ContextMenu("Init Chunk")]
    public void InitChunk()
    {
        //导出新地编面板用来设置StartTrigger位置使用
        CurvySpline centerSpline = centerLane.GetComponent<CurvySpline>();
        Vector3 localTriggerPosition = centerSpline.transform.InverseTransformPoint(trigger.transform.position);
        float tNearestTriggerTF = centerSpline.GetNearestPointTF(localTriggerPosition);
        startTriggerDistance = centerSpline.TFToDistance(tNearestTriggerTF);

        CalculateDistance();
        GetElementsPoints();
        particleList.Sort(new ParticleComparer());
    }

    /// <summary>
    /// Orders particles ascending by totalDistance; equal distances compare as 0.
    /// </summary>
    public class ParticleComparer : IComparer<ChunkManagedParticle>
    {
        public int Compare(ChunkManagedParticle x, ChunkManagedParticle y)
        {
            if (x.totalDistance < y.totalDistance)
            {
                return -1;
            }
            else if (x.totalDistance > y.totalDistance)
            {
                return 1;
            }

            return 0;
        }
    }

    [System.Serializable]
    public class ChunkManagedParticle
    {
        public CurvySpline spline;
        public Transform parentNode;
        public GameObject particlePrefab;

        public Vector3 localPosition;
        public Vector3 localScale;

        [Rotation]
        public Quaternion localRotation;

        /// <summary>
        /// Distance along the chunk's splines, written by FindNearnestSpline.
        /// </summary>
        public float totalDistance;
        public float distanceToStart;

        internal Chunk owner;

        /// <summary>
        /// Positive while the particle is still ahead of the player: 312 - 300 = 12. Requires a
        /// PlayerController instance.
        /// </summary>
        public float Distance2Player()
        {
            var controller = PlayerController.Instance;
            return distanceToStart - controller.calculatedDistance;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two entries are equal when they share a prefab and a parent node, whatever their
        /// position or distances.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ChunkManagedParticle o
                && o.particlePrefab == particlePrefab
                && o.parentNode == parentNode;
        }

        /// <summary>
        /// Places the target at localPosition in parentNode's space and combines the parent's
        /// rotation with the stored rotation.
        /// </summary>
        public void SetupTransform(Transform targetTransform)
        {
            targetTransform.position = parentNode.TransformPoint(localPosition);
            targetTransform.localScale = localScale;
            targetTransform.localRotation = parentNode.rotation * localRotation;
        }

        /// <summary>
        /// Uses the particle's world position to choose the nearest spline among the start and
        /// following splines, which also writes totalDistance; it logs the parent's name when no
        /// spline is found.
        /// </summary>
        public void FindNearnestSpline(CurvySpline startSpline, IEnumerable<CurvySpline> nextSplines)
        {
            if (parentNode == null)
            {
                return;
            }

            int chunkIndex;

            Vector3 wPosition = parentNode.TransformPoint(localPosition);
            spline = CurvySplineHelper.GetNeanestSpline(wPosition, startSpline, nextSplines, out chunkIndex, out totalDistance);

            if (spline == null)
            {
                Debug.Log(parentNode.name, parentNode);
                return;
            }

            Vector3 splineLocalPosition = spline.transform.InverseTransformPoint(wPosition);
            float tNearestTriggerTF = spline.GetNearestPointTF(splineLocalPosition);
            float startTriggerDistance = spline.TFToDistance(tNearestTriggerTF);
        }
    }

    [ContextMenu("InverseConnection")]
    void InverseConnection()
    {
        if (centerLane == null)
        {
            return;
        }

        List<Lane> extraLaneList = new List<Lane>();

        CurvySpline currentSpline = centerLane.GetComponent<CurvySpline>();

        while (true)
        {
            CurvyConnection connection = currentSpline.LastVisibleControlPoint.Connection;
            if (connection == null)
            {
                break;
            }

            CurvySplineSegment segment = CurvySplineHelper.GetConnectedCP(connection, currentSpline.LastVisibleControlPoint, 1);
            Lane nextLane = segment.Spline.GetComponent<Lane>();
            currentSpline = segment.Spline;

            if (nextLane == null)
            {
                break;
            }
            else
            {
                extraLaneList.Add(nextLane);
            }
        }

        extraLanes = extraLaneList.ToArray();
    }

    [ContextMenu("GetElementsPoints")]
    void GetElementsPoints()
    {
        GameElementPoint[] gameElementPoints = GetComponentsInChildren<GameElementPoint>(true);

        elementsPoints = new List<GameElementPoint>();

        foreach(var point in gameElementPoints)
        {
            point.owner = this;
        }

        elementsPoints.AddRange(gameElementPoints);

        elementsPoints.Sort(delegate (GameElementPoint x, GameElementPoint y)
        {
            if (x.totalDistance < y.totalDistance)
            {
                return -1;
            }
            else if (x.totalDistance > y.totalDistance)
            {
                return 1;
            }

            return 0;
        });
    }

    [ContextMenu("CalculateDistance")]
    private void CalculateDistance()
    {
        //计算距离
        distance = centerLane.GetComponent<CurvySpline>().Length;

        foreach (var lane in extraLanes)
        {
            CurvySpline extraLaneSpline = lane.GetComponent<CurvySpline>();
            distance += extraLaneSpline.Length;
        }

        //计算起始触发点
        CurvySpline centerSpline = centerLane.GetComponent<CurvySpline>();
        Vector3 localTriggerPosition = centerSpline.transform.InverseTransformPoint(trigger.transform.position);
        float tNearestTriggerTF = centerSpline.GetNearestPointTF(localTriggerPosition);
        startTriggerDistance = centerSpline.TFToDistance(tNearestTriggerTF);
    }
    #endregion

    public enum ScheduleTaskType
    {
        None,
        EnableSpline,
        ConnectSpline,
        ConnectChunk,
        EnableRecycleItem,
        EnableRenders,
    }

    [ContextMenu("DisableRecycleItem")]
    public void DisableRecycleItem()
    {
        GetRecyclableInstance();
        foreach (var item in recyclableInstances)
        {
            if (item.GameObject)
            {
                item.GameObject.SetActive(false);
            }
        }

        artRenders.Clear();

        foreach (Transform child in transform)
        {
            if (child.name != "art")
            {
                continue;
            }

            foreach (Transform art in child)
            {
                artRenders.Add(art.gameObject);
                art.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs at most once after each Init and does nothing for self-placed chunks. Each extra lane
    /// is joined to the lane before it on the left, center and right splines, and the previous
    /// chunk is joined only while in use.
    /// </summary>
    void LagacySplineConnect()
    {
        if (autoPushSpawnPoint)
        {
            return;
        }
        if (centerLane.leftSpline.IsInitialized && !isInitialized)
        {
            CalculateDistance();

            if (markInUse)
            {
                if (extraLanes.Length > 0)
                {
                    var prevLane = centerLane;
                    foreach (var lane in extraLanes)
                    {
                        CurvySplineHelper.ConnectLane(prevLane, lane, CurvySplineHelper.ConnectChunkIndex.Left);
                        CurvySplineHelper.ConnectLane(prevLane, lane, CurvySplineHelper.ConnectChunkIndex.Center);
                        CurvySplineHelper.ConnectLane(prevLane, lane, CurvySplineHelper.ConnectChunkIndex.Right);
                        prevLane = lane;
                    }
                }

                // Relies on lastChunk having been set by Init.
                CurvySplineHelper.ConnectChunk(lastChunk, this, CurvySplineHelper.ConnectChunkIndex.Left);
                CurvySplineHelper.ConnectChunk(lastChunk, this, CurvySplineHelper.ConnectChunkIndex.Center);
                CurvySplineHelper.ConnectChunk(lastChunk, this, CurvySplineHelper.ConnectChunkIndex.Right);
            }

            foreach (var peer in connectPointsPeer)
            {
                CurvySplineHelper.ConnectControlPointsPeer(peer.firstNode, peer.nextNode);
            }

            isInitialized = true;
        }
    }
}
