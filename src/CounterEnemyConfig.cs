/*
 * Holds a counter max count and a time span as inspector-set values.
 */
using UnityEngine;

public class CounterEnemyConfig : MonoBehaviour
{

    public int counterMaxCount;
    public float counterTimeSpan;
}
