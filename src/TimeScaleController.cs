/*
 * Drives TimeController's shared TimeScale factor along an animation curve for a fixed duration.
 * The timer runs on unscaled time, so slowing the game does not stretch the effect. While enabled,
 * each Update samples the curve at the timer's normalized time. When the timer ends, the factor is
 * set back to 1 and ScaleEnd is raised.
 */
using UnityEngine;

public class TimeScaleController : MonoBehaviour
{
  public System.Action ScaleEnd;
  [SerializeField]
  float duration;
  public float Duration
  {
    get
    {
      return duration;
    }
    set
    {
      duration = value;
      // Timer is a struct held in a field, so this changes this component's own timer.
      timer.Duration = duration;
    }
  }
  public AnimationCurve scaleCurve;
  Timer timer;
  bool isEnabled;

  // Use this for initialization
  void Start()
  {
    timer = new Timer(duration, true);
    isEnabled = false;
  }

  // Update is called once per frame
  void Update()
  {
    if (!isEnabled)
    {
      return;
    }

    timer.Update();

    var timeController = TimeController.GetInstance();

    if (timer.IsEnd)
    {
      // Sets the factor back to 1 rather than removing it, so the entry stays in TimeController's
      // table.
      timeController.SetTimeScale("TimeScale", 1f);
      isEnabled = false;
      if (ScaleEnd != null)
      {
        ScaleEnd();
      }
    }
    else
    {
      timeController.SetTimeScale("TimeScale", scaleCurve.Evaluate(timer.NormalizedTime));
    }
  }

  /// <summary>
  /// Enabling restarts the timer from zero even if it is already running. Disabling sets the factor
  /// back to 1 at once, without raising ScaleEnd.
  /// </summary>
  public void EnableTimeScale(bool flag = true)
  {
    var timeController = TimeController.GetInstance();
    isEnabled = flag;

    if (flag)
    {
      timer.Reset();
    }
    else
    {
      timeController.SetTimeScale("TimeScale", 1f);
    }
  }

  public void EnableTimeScaleIgnoreReEnter(bool flag)
  {
    // Unlike EnableTimeScale, an enable request while already running is ignored, so the curve
    // keeps playing from where it is.
    if (isEnabled && flag)
    {
      return;
    }

    var timeController = TimeController.GetInstance();
    isEnabled = flag;

    if (flag)
    {
      timer.Reset();
    }
    else
    {
      timeController.SetTimeScale("TimeScale", 1f);
    }
  }


}
