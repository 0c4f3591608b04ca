// ChunkManager: streams the track of an endless level. From the scene's start chunk on it keeps chunksAhead
// chunks placed beyond the player's: each a pooled copy of a random prefab (a boss chunk every
// bossChunkInterval chunks, bossLevel counting them), set at the end node of the one before, linked to it
// and given its distance along the run, its element points then handed to GameElementController. When the
// player enters a chunk, the chunks before the one just left are put away and new ones placed. With no
// start chunk (story levels, whose chunks sit in the scene) it only keeps the current chunk.
using System.Collections.Generic;
using UnityEngine;

public class ChunkManager : MonoBehaviour
{
    public LevelType levelType;
    public bool tutorialBossLevel;
    public Transform portalEnterNode;

    [SerializeField]
    private Chunk startChunk;
    [SerializeField]
    private Chunk[] chunkPrefabs;
    [SerializeField]
    private int chunksAhead = 3;
    // 0: no boss chunks.
    [SerializeField]
    private int bossChunkInterval;

    internal Chunk currentChunk;
    internal int bossLevel;

    private List<Chunk> placedChunks = new List<Chunk>();
    private Dictionary<Chunk, float> startDistances = new Dictionary<Chunk, float>();
    private Dictionary<string, Stack<Chunk>> freeChunks = new Dictionary<string, Stack<Chunk>>();
    private float nextDistance;
    private int placedCount;

    private static ChunkManager instance;

    public static ChunkManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ChunkManager)) as ChunkManager;
                if (!instance)
                    Debug.Log("Can not find ChunkManager instance");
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

    void Start()
    {
        if (!startChunk)
            return;
        currentChunk = startChunk;
        placedChunks.Add(startChunk);
        startDistances[startChunk] = 0;
        nextDistance = startChunk.Distance;
        if (!startChunk.autoPushSpawnPoint)
        {
            startChunk.AddGameElementDistance(0);
            startChunk.PushSpawnPointToController();
        }
        while (placedChunks.Count <= chunksAhead)
        {
            PlaceChunk();
        }
    }

    public void RecycleLastChunk(Chunk entered)
    {
        int index = placedChunks.IndexOf(entered);
        if (index < 0)
            return;
        for (; index > 1; index--)
        {
            Recycle(placedChunks[0]);
            placedChunks.RemoveAt(0);
        }
        while (placedChunks.Count - 1 - index < chunksAhead)
        {
            PlaceChunk();
        }
    }

    /// <summary>
    /// After a revive has moved the player, its run distance is measured again from the start of the
    /// current chunk along the centre splines.
    /// </summary>
    public void ResetPlayerDistance()
    {
        float start;
        if (!currentChunk || !startDistances.TryGetValue(currentChunk, out start))
            return;
        var player = PlayerController.Instance;
        var position = player.transform.position;
        var startSpline = currentChunk.startSpline;
        var spline = CurvySplineHelper.GetCenterSpline(player.locomotion.CurrentLane);
        float startOffset = 0;
        float distance = spline == startSpline
            ? CurvySplineHelper.GetDistanceByPosition(position, spline)
            : CurvySplineHelper.CalculateLevelLength(ref startOffset, startSpline, spline, currentChunk.startNode.position, position);
        player.calculatedDistance = start + distance - startOffset;
    }

    void PlaceChunk()
    {
        placedCount++;
        bool boss = bossChunkInterval > 0 && placedCount % bossChunkInterval == 0;
        var candidates = System.Array.FindAll(chunkPrefabs, x => x.bossChunk == boss);
        var chunk = TakeChunk(candidates[Random.Range(0, candidates.Length)]);
        var last = placedChunks[placedChunks.Count - 1];

        chunk.gameObject.SetActive(true);
        chunk.SetPosition(last.endNode.position, last.endNode.rotation);
        chunk.Init(last);
        chunk.AddGameElementDistance(nextDistance);
        chunk.PushSpawnPointToController();
        startDistances[chunk] = nextDistance;
        nextDistance += chunk.Distance;
        placedChunks.Add(chunk);
        if (chunk.bossChunk)
            bossLevel++;
    }

    Chunk TakeChunk(Chunk prefab)
    {
        Stack<Chunk> free;
        if (freeChunks.TryGetValue(prefab.name, out free) && free.Count > 0)
            return free.Pop();
        var chunk = Instantiate(prefab);
        chunk.prefabName = prefab.name;
        // Lengths, trigger distance and element points are measured on the copy.
        chunk.InitChunk();
        return chunk;
    }

    void Recycle(Chunk chunk)
    {
        CurvySplineHelper.DisconnectChunk(chunk);
        chunk.RecycleChunk();
        chunk.gameObject.SetActive(false);
        startDistances.Remove(chunk);
        if (string.IsNullOrEmpty(chunk.prefabName))
            return;
        Stack<Chunk> free;
        if (!freeChunks.TryGetValue(chunk.prefabName, out free))
            freeChunks[chunk.prefabName] = free = new Stack<Chunk>();
        free.Push(chunk);
    }
}
