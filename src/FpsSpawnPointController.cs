/*
 * Picks distinct random spawn points for normal and flying enemies, and random target heights
 * chosen by whether a point lies above ground height.
 */
using System.Collections.Generic;
using UnityEngine;

public class FpsSpawnPointController : MonoBehaviour
{
    public static readonly float GroundHeight = 1;
    public Transform[] normalEnemyPoints;
    public Transform[] flyingEnemyPoints;
    
    public List<float> topHeightRange;
    public List<float> downHeightRange;


    private List<Transform> runningTimePointsContainer;

    public List<Transform> RunningTimePointsContainer
    {
        get
        {
            if (runningTimePointsContainer == null)
            {
                runningTimePointsContainer = new List<Transform>();
            }

            return runningTimePointsContainer;
        }
    }

    /// <summary>
    /// Draws without replacement from a copy of the source array, so points in one call are
    /// distinct. count must not exceed the source length, and results are appended to the caller's
    /// list.
    /// </summary>
    private void GetSpawnPoints(int count, List<Transform> container, Transform[] sourceContainer)
    {
        RunningTimePointsContainer.Clear();
        RunningTimePointsContainer.AddRange(sourceContainer);

        for (int i = 0; i < count; i++)
        {
            int index = UnityEngine.Random.Range(0, RunningTimePointsContainer.Count);
            container.Add(RunningTimePointsContainer[index]);
            RunningTimePointsContainer.RemoveAt(index);
        }
    }

    public void GetNormalSpawnPoints(int count, List<Transform> container)
    {
        GetSpawnPoints(count, container, normalEnemyPoints);
    }

    public void GetFlyingSpawnPoints(int count, List<Transform> container)
    {
        GetSpawnPoints(count, container, flyingEnemyPoints);
    }

    /// <summary>
    /// A point above GroundHeight (1), say at y 3, gets a random entry from topHeightRange; a point
    /// at or below 1 gets one from downHeightRange.
    /// </summary>
    public float GetTargetHeight(Transform point)
    {
        if (point.position.y>GroundHeight)
        {
            int index = UnityEngine.Random.Range(0, topHeightRange.Count);
            return topHeightRange[index];
        }
        else
        {
            int index = UnityEngine.Random.Range(0, downHeightRange.Count);
            return downHeightRange[index];
        }
    }
}
