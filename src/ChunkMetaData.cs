// ChunkMetaData: a place in a chunk where a pooled scene effect is shown while the chunk is in use.
using UnityEngine;

public class ChunkMetaData : MonoBehaviour
{
    public GameObject sceneEffect;
}
