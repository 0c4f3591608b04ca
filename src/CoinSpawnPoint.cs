/*
 * Tells CoinSpawner which coin type to spawn, either once or at each groupNode child.
 */
using UnityEngine;

public class CoinSpawnPoint : MonoBehaviour {
    public CoinSpawner.CoinType coinType;
    public Transform groupNode;
}
