/*
 * Every interval seconds of scaled time, spawns the prefab at this object's position and parents
 * it under parentNode, keeping its world position.
 */
using UnityEngine;

public class TimeSpawner : MonoBehaviour
{

  public GameObject prefab;
  public Transform parentNode;
  public float interval = 1f;
  public float startTime = 0.0f;

  float timer;

  // Use this for initialization
  void Start()
  {
    // startTime pre-fills the timer. For example, startTime 0.7 with interval 1 gives the first
    // spawn after 0.3 s.
    this.timer = this.startTime;
  }

  // Update is called once per frame
  void Update()
  {
    timer += Time.deltaTime;

    if (timer >= interval)
    {
      // Keeps the remainder so overshoot carries into the next interval. At most one object spawns
      // per frame, even if several intervals have passed.
      timer %= interval;
      SpawnObject();
    }
  }

  void SpawnObject()
  {
    GameObject clone = GameObject.Instantiate(prefab,
                                              transform.position,
                                              Quaternion.identity);
    clone.transform.SetParent(parentNode, true);
  }
}
