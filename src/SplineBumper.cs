/*
 * Bumper that, when the player enters its trigger, plays a sound and effect and hands its
 * SplineMoveData to the PlayerController to move the player along a spline. A move the controller
 * accepts counts one bumper use for the task system. After firing, the bumper stays disarmed for
 * delayEnableTrigger seconds, counted in Update. It also works as a pooled instance through
 * ActiveInstance and DeActiveInstance. It can bake the local transforms and height metadata of its
 * child spline segments into an array and write them back later.
 */
using UnityEngine;
using Gravity.DravoRo;
using FluffyUnderware.Curvy;

public class SplineBumper : MonoBehaviour, IRecyclableInstance
{
    /// <summary>
    /// Spline move settings handed to the player controller; tf, direction, position and originalTF
    /// are internal fields set by code, not in the inspector.
    /// </summary>
    [System.Serializable]
    public class SplineMoveData
    {
        public CurvySpline splineData;
        public bool enalbleRoll;
        [HeaderAttribute("Need connection")]
        public bool disableSwitchLane;
        public float distance2Start;
        [Rotation]
        public Quaternion playerRotation;

        internal float tf;

        internal int direction;

        // Bake spline data
        internal Vector3 position;

        /// <summary>
        /// Captured from tf in Start; ResetSplineTF restores tf to it.
        /// </summary>
        internal float originalTF;

        public void ResetSplineTF()
        {
            tf = originalTF;
        }
    }

    /// <summary>
    /// When set and the player is already in a spline move or jump state, only the bump reaction
    /// plays; in any other state the spline move below still runs.
    /// </summary>
    [Header("Only play animation ignore spline set")]
    public bool disableSpline;
    public SplineMoveData splineMoveData;
    public bool forceBump;
    public ParticleSystem fx;
    private float timer;
    private bool initialized;
    private float originalTF;
    private Timer enableTriggerTimer;
    public float delayEnableTrigger = 1.0f;

    void Start()
    {
        initialized = true;
        splineMoveData.originalTF = splineMoveData.tf;
        enableTriggerTimer = new Timer(delayEnableTrigger);
    }

    private bool triggered;

    void OnTriggerEnter(Collider other)
    {
        // triggered blocks repeat hits until Update re-arms the bumper after the delay.
        if (triggered || !other.CompareTag("Player"))
            return;

        var audioManager = GameAudioManager.GetInstance();
        if (audioManager)
        {
            audioManager.PlaySingleAudio(AudioName.Bumper);
        }

        ParticleSystemPlayHelper.PlayFx(fx, true);
        triggered = true;
        var controller = PlayerController.Instance;
        if (disableSpline)
        {
            if (controller.TargetState == "SplineMoveState" || controller.TargetState == "SplineJumpState")
            {
                controller.CollideBumper(splineMoveData.playerRotation, splineMoveData.enalbleRoll);
                return;
            }
        }

        // The bumper's current world position is written into the move data right before it is
        // handed over.
        splineMoveData.position = transform.position;

        var result = true;
        // With disableSwitchLane the bump reaction is applied first and the move starts without
        // lane switching and without forceBump; otherwise DoSplineMove receives forceBump.
        if (splineMoveData.disableSwitchLane)
        {
            controller.CollideBumper(splineMoveData.playerRotation, splineMoveData.enalbleRoll);
            result = PlayerController.Instance.DoSplineMoveDisableSwitchLane(splineMoveData, false);
        }
        else
        {
            result = PlayerController.Instance.DoSplineMove(splineMoveData, forceBump);
        }

        // The task counter is increased only when the controller accepts the move.
        if (!result) return;

        UpdateDataToTask();
    }

    private void UpdateDataToTask()
    {
        var taskViewModel = TaskViewModel.Instance;
        if (!taskViewModel) return;
        taskViewModel.AddData(1, KPIType.BumperTimes);
    }

    void Update()
    {
        if (triggered)
        {
            // With delayEnableTrigger 1.0 the bumper ignores the player for about one second after
            // a hit, then rearms.
            enableTriggerTimer.Update();
            if (enableTriggerTimer.IsEnd)
            {
                enableTriggerTimer.Reset();
                triggered = false;
            }
        }
    }

    public void ActiveInstance()
    {
        this.gameObject.SetActive(true);
        // Pool activation zeroes tf and re-arms the trigger so a reused bumper starts fresh.
        splineMoveData.tf = 0;
        triggered = false;
    }

    public void DeActiveInstance()
    {
        this.gameObject.SetActive(false);
        initialized = false;
    }

    /// <summary>
    /// Segments are taken in GetComponentsInChildren order, including inactive ones, and each must
    /// carry a HeightMetaData component.
    /// </summary>
    public SplineBakeData[] BakeSplineData()
    {
        var clips = GetComponentsInChildren<CurvySplineSegment>(true);
        SplineBakeData[] result = new SplineBakeData[clips.Length];
        for (int i = 0; i < result.Length; i++)
        {
            var clip = clips[i];
            result[i] = new SplineBakeData();
            result[i].localPosition = clip.transform.localPosition;
            result[i].localRotation = clip.transform.localRotation;
            result[i].metaData = clip.GetComponent<HeightMetaData>().FloatValue;
        }

        return result;
    }

    public void ApplyBakedSplineData(SplineBakeData[] data)
    {
        var clips = GetComponentsInChildren<CurvySplineSegment>(true);
        // Entries are matched to segments by index, so the data must come from the same hierarchy
        // order; on a count mismatch nothing is changed.
        if (clips.Length != data.Length)
        {
            return;
        }

        for (int i = 0; i < data.Length; i++)
        {
            var cache = data[i];
            clips[i].transform.localPosition = cache.localPosition;
            clips[i].transform.localRotation = cache.localRotation;
            var meta = clips[i].GetComponent<HeightMetaData>();
            meta.FloatValue = cache.metaData;
        }
    }

    [System.Serializable]
    public struct SplineBakeData
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
        public float metaData;
    }

    public GameObject GameObject
    {
        get { return this.gameObject; }
    }
}
