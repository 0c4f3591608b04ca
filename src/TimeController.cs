/*
 * Singleton that combines named time-scale factors into Time.timeScale. Each SetTimeScale or
 * RemoveTimeScale call stores or drops one factor and then recomputes the product of all of them.
 * Separate callers can therefore slow or speed the game without overwriting each other's factors.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeController : MonoBehaviour
{

  private static TimeController instance;
  public bool enableDebug;

  /// <summary>
  /// One factor per caller-chosen name; a repeated name replaces the earlier factor.
  /// </summary>
  Dictionary<string, float> timeScaleDictionary = new Dictionary<string, float>();
  float timeScale;

  public static TimeController GetInstance()
  {
    // Searches the scene when Awake has not run yet or OnDisable has cleared the reference. It can
    // still return null.
    if (!instance)
    {
      instance = FindObjectOfType(typeof(TimeController)) as TimeController;
      if (!instance)
      {
        Debug.Log("Can not find TimeController instance");
      }
    }
    return instance;
  }

  void Awake()
  {
    instance = this;
  }

  void OnDisable()
  {
    // After this, the next GetInstance searches the scene again.
    instance = null;
  }

  public void SetTimeScale(string name, float scaleFactor)
  {
    if (!timeScaleDictionary.ContainsKey(name))
    {
      timeScaleDictionary.Add(name, scaleFactor);
    }
    else
    {
      timeScaleDictionary[name] = scaleFactor;
    }

    UpdateTimeScale();
  }

  public void RemoveTimeScale(string name)
  {
    if (!timeScaleDictionary.ContainsKey(name))
    {
      // Removing an unknown name only logs a warning and leaves the scale unchanged.
      Debug.LogWarning("Unknown time scale name: " + name, gameObject);
      return;
    }
    timeScaleDictionary.Remove(name);

    UpdateTimeScale();
  }

  void UpdateTimeScale()
  {
    // Example: factors 0.5 and 0.2 give 0.1. With no factors left, the scale goes back to 1.
    timeScale = 1f;

    foreach (var item in timeScaleDictionary)
    {
      timeScale *= item.Value;
    }

    Time.timeScale = timeScale;

    if (enableDebug)
    {
      Debug.Log("TimeScale changed: " + timeScale, gameObject);
    }
  }
}
