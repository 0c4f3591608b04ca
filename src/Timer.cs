/*
 * Value-type stopwatch that adds up elapsed time against a duration. Time is either passed in or
 * taken from Unity's scaled or unscaled frame delta. Because it is a struct, a copy advances on
 * its own, so it has to be updated through the variable that holds it.
 */
using UnityEngine;

public struct Timer
{
  float elapsed;
  float duration;
  bool ignoreTimeScale;

  public Timer(float duration, bool ignoreScale = false)
  {
    elapsed = 0f;
    this.duration = duration;
    ignoreTimeScale = ignoreScale;
  }

  public float Elapsed
  {
    get
    {
      return elapsed;
    }
  }

  public float Duration
  {
    get
    {
      return duration;
    }
    set
    {
      duration = value;
    }
  }

  public float RemainTime
  {
    get
    {
      // Goes negative once elapsed passes duration.
      return this.duration - elapsed;
    }
  }

  public float NormalizedTime
  {
    get
    {
      // Example: 1.5 s elapsed of a 2 s duration gives 0.75; past the end it stays at 1.
      return Mathf.Clamp01(this.elapsed / this.duration);
    }
  }

  public bool IsEnd
  {
    get
    {
      return this.elapsed >= this.duration;
    }
  }

  public void Update(float deltaTime)
  {
    this.elapsed += deltaTime;
  }

  public void Update()
  {
    // With ignoreTimeScale set, pausing or slowing Time.timeScale does not slow this timer.
    this.elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
  }

  public void Reset()
  {
    this.elapsed = 0.0f;
  }

  public void IncreaseTimer(float time)
  {
    this.elapsed += time;
  }

  public bool Exceed(float time)
  {
    return this.elapsed >= time;
  }

  public bool NormalizedExceed(float time)
  {
    // Strict comparison, unlike Exceed and IsEnd, which use greater-or-equal.
    return this.NormalizedTime > time;
  }

}
