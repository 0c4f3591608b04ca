/*
 * Awards score once per second while the player is between a slope's enter and exit sensors. A
 * static CurrentController lets at most one slope score at a time, and entering a new slope forces
 * the previous one to exit. A protect timer stops scoring after protectDuration seconds even if
 * the exit sensor never fires. Entering or exiting also switches the "SlopeScoreController"
 * character skill on or off.
 */
using UnityEngine;
using Gravity.DravoRo;

public class SlopeScoreController : MonoBehaviour
{
    public SensorController enterSensor;
    public SensorController exitSensor;
    private bool enterSlope;
    /// <summary>
    /// Shared by every instance; points to the slope that is scoring, or null.
    /// </summary>
    private static SlopeScoreController CurrentController;
    private Timer timer;
    private Timer protectTimer;
    public float protectDuration = 20;

    void Start()
    {
        enterSensor.TriggerEnter += OnEnterSlope;
        exitSensor.TriggerEnter += OnExitSlope;
        timer = new Timer(1);
        protectTimer = new Timer(protectDuration);  // exit slop after xx seconds anyway, for protect
    }

    void Update()
    {
        if (!enterSlope)
            return;

        timer.Update();
        protectTimer.Update();

        // The one-second check below still runs in the frame the protect timer ends, so that frame
        // can still award score.
        if (protectTimer.IsEnd)
        {
            enterSlope = false;
            CurrentController = null;
        }

        if (timer.IsEnd)
        {
            timer.Reset();
            // The per-tick score is read from the data source; the full value is added, and the
            // popup shows it rounded, e.g. 2.6 adds 2.6 and shows 3.
            var score = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SlopeScore);
            GameData.Instance.Score += score;
            ScoreAddController.Instance.AddScoreItem(Mathf.RoundToInt(score));
        }
    }

    public void OnEnterSlope(Collider other)
    {
        // The previous slope's exit runs with a null collider; it passes that slope's own check
        // because it is still CurrentController.
        if (CurrentController)
        {
            CurrentController.OnExitSlope(null);
        }

        enterSlope = true;
        timer.Reset();
        protectTimer.Reset();
        CurrentController = this;

        var characterSkill = PlayerController.Instance.skillManager.CharacterSkill;
        characterSkill.SetEnableSkill("SlopeScoreController", true);
    }

    public void OnExitSlope(Collider other)
    {
        // An exit from a slope that is not the current one is ignored, so leaving an earlier slope
        // does not stop scoring on the new one.
        if (CurrentController && CurrentController != this)
            return;

        enterSlope = false;
        CurrentController = null;

        var characterSkill = PlayerController.Instance.skillManager.CharacterSkill;
        characterSkill.SetEnableSkill("SlopeScoreController", false);
    }
}
