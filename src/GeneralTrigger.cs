/*
 * Runs a level event chosen by triggerType when a collider tagged Player enters. At Start, a
 * GoalZone trigger adds a hint point on the minimap. When fired, the trigger can spawn an enemy on
 * the next spline, enter FPS mode, record a goal KPI and play the victory effect, start an
 * animator trigger or state, or change the ambient setting. After that step, OnTriggered plays
 * audioName if an audio manager exists and the name is set. The triggered flag stops
 * OnTriggerEnter from firing again until ActiveInstance clears it on reuse.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class GeneralTrigger : MonoBehaviour, IRecyclableInstance, ITriggeredGameElement
{
    public enum TriggerType
    {
        GoalZone,
        BossZone,
        AnimationTrigger,
        ChangeSkyBox,
        Animation,
        FPSMode
    }

    public static bool enableDebug = false;
    public CurvySpline spline;
    public TriggerType triggerType = TriggerType.GoalZone;
    public string skyBoxName = null;
    public Animator animator = null;
    public EnemySpawnPoint spawnPoint = null;
    public ParticleSystem victoryFx;

    [Header("Fx For Stone")]
    public ParticleSystem animationFx;
    public ParticleSystem triggeredFx;
    public GameObject trigger;
    public string audioName = null;
    public string animationName = null;
    /// <summary>
    /// Set by OnTriggered and cleared only in ActiveInstance. OnTriggerEnter checks it, so the
    /// trigger fires from a collision once per activation.
    /// </summary>
    private bool triggered;
    public GameObject Trigger
    {
        get { return trigger; }
    }

    void Start()
    {
        if (triggerType == TriggerType.GoalZone && MiniMapController.Instance)
        {
            MiniMapController.Instance.AddHintPoint(new HintPoint
            {
                Spline = spline,
                Icon = null,
                Position = transform.position
            });
        }

        if (animationFx)
        {
            // The stone effect starts hidden. PlayFx activates its object again before playing it.
            animationFx.gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") || triggered)
        {
            return;
        }

        OnTriggered();
    }

    private void PlayFx()
    {
        if (animationFx)
        {
            animationFx.gameObject.SetActive(true);
            animationFx.Play();
        }
    }

    #region 对象池回调

    public void ActiveInstance()
    {
        triggered = false;
        // Only AnimationTrigger instances have their animator rewound on reuse. Other types only
        // get the flag cleared.
        if (triggerType != TriggerType.AnimationTrigger)return;
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
        // Drops any pending StartAnimation trigger and puts layer 0 back in the Null state, so a
        // reused object plays its animation from the start on the next trigger.
        if (animator && animator.isInitialized)
        {
            animator.logWarnings = false;
            animator.ResetTrigger("StartAnimation");
            animator.Play("Null", 0);
        }
    }

    public void DeActiveInstance()
    {
        
    }

    #endregion

    #region MyRegion

    public void OnTriggered()
    {
        triggered = true;
        switch (triggerType)
        {
            case TriggerType.BossZone:
                // The spawn point's spline must be set before SpawnEnemy runs. It is the spline
                // after the center spline of the player's current lane.
                var currLane = PlayerController.Instance.locomotion.CurrentLane;
                var centerSpline = CurvySplineHelper.GetCenterSpline(currLane);
                spawnPoint.initConfig.curvySpline = CurvySplineHelper.GetNextSpline(centerSpline);
                EnemySpawner.Instance.SpawnEnemy(gameObject);
                break;

            case TriggerType.FPSMode:
                FPSModeController.Instance.EnterFPSMode();
                break;

            case TriggerType.GoalZone:
                TaskViewModel.Instance.AddData(1, Gravity.DravoRo.KPIType.GoalZone);
                PlayerController.Instance.DoVictory(victoryFx);
                break;

            case TriggerType.AnimationTrigger:
                // The animator is found lazily if the inspector left it empty.
                if (animator == null)
                {
                    animator = GetComponentInChildren<Animator>();
                }
                animator.SetTrigger("StartAnimation");
                ParticleSystemPlayHelper.PlayFx(triggeredFx, true);
                break;
            case TriggerType.Animation:
                if (animator == null)
                {
                    animator = GetComponentInChildren<Animator>();
                }
                // Plays animationName on layer 0 from normalized time 0, so it restarts even if it
                // is already playing.
                animator.Play(animationName, 0, 0);
                ParticleSystemPlayHelper.PlayFx(triggeredFx, true);
                break;
            case TriggerType.ChangeSkyBox:
                var ambientManager = AmbientManager.Instance;
                // Skipped when there is no AmbientManager or when skyBoxName is null or empty.
                if (ambientManager && !string.IsNullOrEmpty(skyBoxName))
                {
                    ambientManager.ChangeAmbientSetting(skyBoxName);
                }
                break;
            default:
                break;
        }

        // Audio plays after every trigger type, including the default case.
        if (GameAudioManager.GetInstance() && !string.IsNullOrEmpty(audioName))
        {
            GameAudioManager.GetInstance().PlayMultipleAudio(audioName, this);
        }
    }

    #endregion

    #region ITriggeredGameElement 接口

    public GameObject GameObject
    {
        get { return null; }
    }

    #endregion
}
