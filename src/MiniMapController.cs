/*
 * Drives a minimap bar showing how far the player is, along z, from the next hint point, and
 * exposes it to UI through data binding under BindName. AddHintPoint queues points.
 * InitHintPointsDistance measures them and sorts them nearest first. Update then takes the list
 * head through TryGetPoint and writes the remaining distance each frame. When the player reaches a
 * point, Update drops it and animates Ratio back to zero for the next one. The DistanceRemain
 * setter derives Ratio and raises NearGoalZone, which UpdateTickTimer clears after hintDuration.
 */
using System.Collections.Generic;
using Gravity.DataBinding;

using UnityEngine;
using FluffyUnderware.Curvy;
using Gravity.Extension;

public class HintPoint
{
    public float distanceDiff;
    public bool init = false;
    public float Distance { get; set; }
    public string Icon { get; set; }
    public CurvySpline Spline { get; set; }
    public Vector3 Position { get; set; }

    /// <summary>
    /// Records the signed z gap from the player at call time, so a point behind the player gets a
    /// negative Distance; setting init is what lets TryGetPoint hand the point out.
    /// </summary>
    public void InitDistance()
    {
        init = true;
        CurvySpline splineObj = PlayerController.Instance.locomotion.CurrentSpline;
        Vector3 playerPos = PlayerController.Instance.transform.position;
        Distance = (Position.z - playerPos.z);
    }
}

public class MiniMapController : BindableMonoBehaviour
{
    public float moveToStartDuration = 1;
    public bool isEndlessLevel;
    public float slerpTime = 0.0f;
    public float hintDuration;
    public float hintPoint;

    public readonly string BindName = "MiniMapViewModel";


    private List<HintPoint> hintPoints;
    private float ratio;
    private string currentIcon;
    private string nextIcon;
    private int distanceRemain;
    private Timer tickTimer;

    private HintPoint currentHintPoint;
    private HintPoint nextHintPoint;
    private float totalDistance;
    private bool moveToStart;
    private Timer moveToStartTimer;
    private bool enableHintView;
    private Timer slerpTimer;

    private bool enableSlerp = false;
    private bool nearGoalZone = false;
    private bool nearGoalZoneLocked = false;

    private static bool executeOnce;

    public bool EnableHintView
    {
        get { return enableHintView; }
        set { SetProperty(ref enableHintView, value); }
    }

    public bool NearGoalZone
    {
        get { return nearGoalZone; }
        set { SetProperty(ref nearGoalZone, value); }
    }

    public string CurrentIcon
    {
        get { return currentIcon; }
        set { SetProperty(ref currentIcon, value); }
    }

    public string NextIcon
    {
        get { return nextIcon; }
        set { SetProperty(ref nextIcon, value); }
    }

    public int DistanceRemain
    {
        get { return distanceRemain; }
        set
        {
            // A rise in distance is refused and switches on stepwise counting down instead. The
            // exception is a current value of about zero, which lets a fresh hint point's first
            // distance replace the 0 written by TryGetPoint.
            if (distanceRemain < value && !MathUtility.Approximately(distanceRemain, 0f, 0.001f))
            {
                enableSlerp = true;
                return;
            }

            if (SetProperty(ref distanceRemain, value) == false)
            {
                return;
            }
                
            enableSlerp = false;
            // Integer over float gives a float fraction: with totalDistance 200 and distanceRemain
            // 50, Ratio is 1 - 0.25 = 0.75; a zero total shows the bar as full.
            Ratio = (totalDistance == 0f) ? 1: Mathf.Clamp01(1 - (distanceRemain / totalDistance));
            // nearGoalZoneLocked is only ever set here, so the near-goal signal fires at most once
            // per controller.
            if (distanceRemain < hintPoint && !nearGoalZoneLocked)
            {
                NearGoalZone = true;
                nearGoalZoneLocked = true;
            }
        }
    }

    public float Ratio
    {
        get { return ratio; }
        set { SetProperty(ref ratio, value); }
    }

    private static MiniMapController instance = null;

    /// <summary>
    /// Searches the scene once when no instance is set; executeOnce stops repeated searches when
    /// none exists, and OnDisable clears both so the next access searches again.
    /// </summary>
    public static MiniMapController Instance
    {
        get
        {
            if (!instance)
            {
                if (!executeOnce)
                {
                    instance = FindObjectOfType(typeof(MiniMapController)) as MiniMapController;
                    executeOnce = true;
                }
            }


            return instance;
        }
    }


    private void Awake()
    {
        BindingManager manager = BindingManager.Instance;

        manager.AddSource(this, BindName);

        // The timers are built from inspector durations here, so those fields must hold their
        // values before Awake runs.
        moveToStartTimer = new Timer(moveToStartDuration, false);

        if (isEndlessLevel)
        {
            EnableHintView = false;
        }
        else
        {
            EnableHintView = true;
        }

        slerpTimer = new Timer(slerpTime, false);

        tickTimer = new Timer(hintDuration, false);

        instance = this;
    }

    void OnDestroy()
    {
        var manager = Gravity.DataBinding.BindingManager.Instance;

        if (manager != null)
        {
            manager.RemoveSource(this);
        }
    }

    void Update()
    {
        UpdateTickTimer();

        UpdateLerpDistance();

        if (EnableHintView == false)
        {
            return;
        }

        if (moveToStart)
        {
            moveToStartTimer.Update();

            var t = moveToStartTimer.NormalizedTime;
            // Cubic ease: at t = 0.5 Ratio is 1 - 0.125 = 0.875, so the bar slides back slowly at
            // first and reaches 0 at the end of moveToStartDuration.
            Ratio = 1 - (t*t*t);
            if (moveToStartTimer.IsEnd)
            {
                moveToStart = false;
                moveToStartTimer.Reset();
            }

            return;
        }

        if (currentHintPoint == null)
        {
            if ((currentHintPoint = TryGetPoint()) == null)
            {
                return;
            }
        }

        PlayerController player = PlayerController.Instance;
        DistanceRemain = Mathf.RoundToInt( currentHintPoint.Position.z - PlayerController.Instance.transform.position.z);
        // Once the player reaches or passes the point it is dropped, and the bar is animated back
        // only if another point follows.
        if (DistanceRemain <= 0)
        {
            DistanceRemain = 0;
            hintPoints.Remove(currentHintPoint);
            currentHintPoint = TryGetPoint();
            if (currentHintPoint != null)
            {
                moveToStart = true;
            }
            else
            {
                moveToStart = false;
            }
        }
    }

    void UpdateTickTimer()
    {
        if (!NearGoalZone)
        {
            return;
        }

        tickTimer.Update();
        if (tickTimer.IsEnd)
        {
            tickTimer.Reset();

            NearGoalZone = false;
        }
    }

    void UpdateLerpDistance()
    {
        if (!enableSlerp || isEndlessLevel)
        {
            return;
        }

        slerpTimer.Update();

        if (slerpTimer.IsEnd)
        {
            // Writing the field directly skips the setter, so Ratio is not recomputed and the rise
            // guard is not hit; enableSlerp stays on until the setter accepts a value.
            --distanceRemain;   //다이렉트 protertyChanged를 날림.
            NotifyPropertyChanged("DistanceRemain");

            slerpTimer.Reset();
        }
    }

	void OnDisable()
	{
		MiniMapController.instance = null;
        executeOnce = false;
	}

    public void AddHintPoint(HintPoint point)
    {
        if (point == null)
        {
            return;
        }

        if (hintPoints == null)
        {
            hintPoints = new List<HintPoint>();
        }

        hintPoints.Add(point);
    }

    public void InitHintPointsDistance()
    {
        if (isEndlessLevel || hintPoints == null)
        {
            return;
        }

        foreach (var item in hintPoints)
        {
            item.InitDistance();
        }

        // Ascending by Distance, so index 0 is the nearest point, which TryGetPoint relies on.
        hintPoints.Sort(delegate(HintPoint left, HintPoint right)
            {
                if (left.Distance > right.Distance)
                    return 1;

                if (left.Distance == right.Distance)
                    return 0;

                return -1;
            });
    }

    /// <summary>
    /// Returns the list head without removing it, or null when the list is empty or the head is
    /// unmeasured; on success it resets totalDistance and DistanceRemain for the new leg. NextIcon
    /// keeps its old value when only one point is left.
    /// </summary>
    public HintPoint TryGetPoint()
    {
        if (hintPoints == null || hintPoints.Count < 1)
        {
            return null;
        }

        HintPoint item = hintPoints[0];

        if(!item.init)
        {
            return null;
        }

        PlayerController player = PlayerController.Instance;
        totalDistance = item.Distance;
        DistanceRemain = 0;
        CurrentIcon = item.Icon;

        if (hintPoints.Count >= 2)
        {
            nextHintPoint = hintPoints[1];
            NextIcon = nextHintPoint.Icon;
        }

        return item;
    }
}
