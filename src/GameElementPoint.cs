// GameElementPoint: a place in a chunk where GameElementController brings in an element when the player
// nears it: the enemy its EnemySpawnPoint names, or else prefab. totalDistance is its distance along the
// chunk, distanceToStart along the whole run.
using UnityEngine;

public class GameElementPoint : MonoBehaviour
{
    public GameObject prefab;
    public Chunk owner;
    public float totalDistance;

    internal float distanceToStart;
    internal IDynamicGroupElement elementInstance;
}
