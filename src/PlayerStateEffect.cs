/*
 * Runs one timed player state chosen by effectType, such as boost, giant or invincible.
 * OnAddEffect adds the configured extra duration and notifies PlayerController. It also starts the
 * rotate, rotate-around and FOV camera effects, and for Boost it spawns a hidden MagnetEffect with
 * the same duration. For Gaint, FadeStateProperty moves through FadeIn, Hold, FadeOut and Exit:
 * UpdateGaintScale grows and shrinks the player, while the setter swaps move speed and input.
 * OnRemoveEffect undoes the scale, input, magnet and camera changes, except for Perfect and
 * DeadBoost, which stop after the notifications.
 */
using Gravity.DravoRo;
using UnityEngine;

public class PlayerStateEffect : BaseEffect, IEffectCombinable
{
    public StateEffectType effectType;

    /// <summary>
    /// Seconds each scale fade takes; this is also the time left at which the fade-out starts.
    /// </summary>
    public float gaintScaleFadeTime;
    /// <summary>
    /// Extra scale on top of 1: the player's size is 1 + the fadeCurve value × gaintScale.
    /// </summary>
    public float gaintScale;
    /// <summary>
    /// Player move speed during fade-in only; Hold restores the saved speed.
    /// </summary>
    public float gaintMoveSpeed;
    public AnimationCurve fadeCurve;

    public ParticleSystem fx;

    public CameraRotateAroundEffect.RotateAroundArgs args;
    public CameraRotateEffect.RotateCameraArgs rotateArgs;
    public CameraFovEffect.FovEffectArgs fovArgs;

    private FadeState fadeState = FadeState.None;
    /// <summary>
    /// Side effects run only when the value changes, so setting the same state every frame does
    /// nothing.
    /// </summary>
    internal FadeState FadeStateProperty
    {
        get { return fadeState; }
        set
        {
            if (fadeState == value)
                return;

            PlayerController controller = PlayerController.Instance;

            fadeState = value;
            switch (fadeState)
            {
                case FadeState.None:
                    break;
                case FadeState.FadeIn:
                    // Saves the current speed before replacing it, for Hold to restore; input is
                    // off while the player grows.
                    originalPlayerSpeed = controller.MoveSpeed;
                    controller.MoveSpeed = gaintMoveSpeed;
                    GameInput.Instance.EnableInput = false;
                    break;
                case FadeState.FadeOut:
                    GameInput.Instance.EnableInput = false;
                    // Shrinking starts the camera's way back at the same moment.
                    ApplyEndcameraEffect();
                    break;
                case FadeState.Hold:
                    // Growth is done, so control and normal speed come back for the rest of the
                    // effect.
                    GameInput.Instance.EnableInput = true;
                    controller.MoveSpeed = originalPlayerSpeed;
                    break;
                case FadeState.Exit:
                    break;
                default:
                    break;
            }
        }
    }

    public enum FadeState
    {
        None,
        FadeIn,
        Hold,
        FadeOut,
        Exit
    }

    float originalPlayerSpeed;
    float fadeTimer;

    public override bool WillCancelOnSpecailState
    {
        // Perfect and DeadBoost return false, which makes OnRemoveEffect stop before resetting
        // scale, input, magnet and camera.
        get { return effectType != StateEffectType.Perfect && effectType != StateEffectType.DeadBoost; }
    }
    public override ModifyDataType ExtraDurationType
    {
        get
        {
            if (effectType == StateEffectType.Perfect)
            {
                return ModifyDataType.PerfectExtraDuration;
            }
            else
            if (effectType == StateEffectType.Boost)
            {
                return ModifyDataType.BoostExtraDuration;
            }
            return base.ExtraDurationType;
        }
    }

    private const string effectName = "PlayerStateEffect";
    public override string EffectName
    {
        // The enum name plus a suffix, e.g. Boost gives "BoostPlayerStateEffect", so each type has
        // its own effect name.
        get { return effectType.ToString() + PlayerStateEffect.effectName; }
    }

    private BaseEffect magnetEffect;
    bool cameraEffectEnabled = false;
    private bool combined;
    private float timerBeforeCombined;

    public override void ResetData()
    {
        combined = false;
        timerBeforeCombined = 0;
        EffectDuration = effectDuration;
    }

    public override void OnAddEffect()
    {
        base.OnAddEffect();
        // Set before the extra duration below is added, so the FOV effect uses the duration as it
        // stands after base.OnAddEffect.
        if (!fovArgs.disabled)
            fovArgs.duration = EffectDuration;

        GameData data = GameData.Instance;
        // A zero duration skips all extras and the timer reset.
        if (data && this.EffectDuration != 0)
        {
            if (effectType == StateEffectType.Boost)
            {
                EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.BoostExtraDuration);
                // The magnet runs with no display and its fx hidden. ModifyDuration then gives it
                // the boost's full duration, extra time included.
                magnetEffect = ItemEffectManager.Instance.AddEffect("MagnetEffect", EffectDisplayType.None, false);
                if (magnetEffect != null)
                {
                    magnetEffect.effectFx.gameObject.SetActive(false);
                    (magnetEffect as IParaModifiable).ModifyDuration(EffectDuration);
                }

                if (GameAudioManager.GetInstance())
                {
                    GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Shoose);
                }
            }
            else
            if (effectType == StateEffectType.Invincible)
            {
                EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.InvincibleExtraDuration);
            }
            else
            if (effectType == StateEffectType.Perfect)
            {
                EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.PerfectExtraDuration);
            }
            else
            if (effectType == StateEffectType.Driving)
            {
                if (GameAudioManager.GetInstance())
                {
                }
            }
            else
            if (effectType == StateEffectType.Flying)
            {
                if (GameAudioManager.GetInstance())
                {
                }
            }

            // The timer restarts at the extended duration.
            CurrentTimer = EffectDuration;
        }

        if (PlayerController.Instance)
        {
            PlayerController.Instance.EffectStartNotify(this, effectType);
        }

        if (effectType == StateEffectType.Gaint)
        {
            // Starts the growth: the setter saves speed and disables input, then UpdateGaintScale
            // drives the scale.
            FadeStateProperty = FadeState.FadeIn;
        }

        ApplyBeginCameraEffect();

        if (fx)
        {
            fx.gameObject.SetActive(true);
            fx.Play();
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Flicker starts once, when the time left first drops under flickerTime.
        if (CurrentTimer < flickerTime && !flickerEnabled)
        {
            flickerEnabled = true;
            PlayerController.Instance.flickerController.StartFlicker(flickerTime);
        }

        // Gaint only: the last gaintScaleFadeTime seconds are spent shrinking. The Exit check
        // stops a finished fade-out from restarting.
        if (effectType == StateEffectType.Gaint &&
            CurrentTimer < gaintScaleFadeTime &&
            FadeStateProperty != FadeState.Exit)
        {
            FadeStateProperty = FadeState.FadeOut;
        }
        // Called every frame, but it acts only in FadeIn or FadeOut.
        UpdateGaintScale();

        // Non-giant states start the camera's return once the time left drops under the camera
        // manager's resumeTime, the length of the return blend.
        if (effectType != StateEffectType.Gaint && cameraEffectEnabled && CurrentTimer < CameraEffectManager.GetInstance().resumeTime)
        {
            ApplyEndcameraEffect();
        }
    }

    public override void OnRemoveEffect()
    {
        base.OnRemoveEffect();

        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().StopSingleAudio(AudioName.Shoose);
        }

        if (PlayerController.Instance)
        {
            PlayerController.Instance.EffectEndNotify(this, effectType);
        }

        if (fx)
        {
            fx.gameObject.SetActive(false);
        }

        // Perfect and DeadBoost end here.
        if (!WillCancelOnSpecailState)
        {
            return;
        }

        // Scale and input are reset directly, in case the effect is removed mid-fade.
        PlayerController.Instance.transform.localScale = Vector3.one;
        GameInput.Instance.EnableInput = true;
        // If removed while still growing, moving to Hold restores the saved speed and input.
        if (FadeStateProperty == FadeState.FadeIn)
        {
            FadeStateProperty = FadeState.Hold;
        }

        if (effectType == StateEffectType.Boost)
        {
            TaskViewModel taskViewModel = TaskViewModel.Instance;
            if (taskViewModel)
            {
                // Reports the boost time actually used: duration minus time left.
                taskViewModel.AddData(EffectDuration - CurrentTimer, KPIType.BoostDuration);
            }
        }


        MagnetEffect me = magnetEffect as MagnetEffect;
        // A magnet whose CombineEffect has run is left to expire by itself; otherwise it ends with
        // the boost.
        if (me != null && !me.IsCombinedEffect())
        {
            ItemEffectManager.Instance.RemoveEffect(magnetEffect);
        }

        CameraEffectManager.GetInstance().ResumeCameraImmediately();
    }

    public override void ModifyValue(float newValue)
    {
    }

    public bool CombineEffect(BaseEffect other)
    {
        combined = true;
        timerBeforeCombined = CurrentTimer;
        // Example: 4 s left plus an 8 s pickup gives 12 s, capped at 999. The FOV effect is
        // reapplied to span the new time.
        CurrentTimer = Mathf.Clamp(CurrentTimer + other.EffectDuration, 0, 999f);
        EffectDuration = CurrentTimer;
        fovArgs.duration = EffectDuration;
        CameraEffectManager.GetInstance().ReApplyEffectArgs("FovEffect", fovArgs);
        return true;
    }

    public override void ModifyDuration(float newDuration)
    {
        if (!combined)
        {
            base.ModifyDuration(newDuration);
            // The base duration less both fades, so the FOV effect including its fades matches the
            // effect: 10 s with 1 s in and 1 s out gives 8 s.
            fovArgs.duration = EffectDuration - fovArgs.fadeInDuration - fovArgs.fadeOutDuration;
            CameraEffectManager.GetInstance().ReApplyEffectArgs("FovEffect", fovArgs);
            return;
        }
        GameData data = GameData.Instance;
        if (data)
            newDuration *= data.DataSource.GetFloatParameter(ModifyDataType.EffectDurationScale);
        // When combined, the rescaled newDuration is added to the timer saved at merge time, as in
        // MagnetEffect, and FOV is reapplied to match.
        CurrentTimer = Mathf.Clamp(timerBeforeCombined + newDuration, 0, float.MaxValue);
        EffectDuration = CurrentTimer;
        fovArgs.duration = EffectDuration;
        CameraEffectManager.GetInstance().ReApplyEffectArgs("FovEffect", fovArgs);
    }
    void UpdateTask()
    {
        TaskViewModel taskVM = TaskViewModel.Instance;
        if (taskVM)
        {
            KPIType type = KPIType.None;
            switch (effectType)
            {
                case StateEffectType.None:
                    break;
                case StateEffectType.Invincible:
                    break;
                case StateEffectType.Boost:
                    break;
                case StateEffectType.Perfect:
                    break;
                case StateEffectType.Gaint:
                    break;
                case StateEffectType.Driving:
                    break;
                case StateEffectType.Flying:
                    break;
                case StateEffectType.Spring:
                    break;
                case StateEffectType.DeadBoost:
                    break;
                default:
                    break;
            }

            taskVM.AddData(1, type);
        }
    }

    void UpdateGaintScale()
    {
        float p;
        if (FadeStateProperty == FadeState.FadeIn)
        {
            // p runs from 0 to just past 1 over gaintScaleFadeTime. For example, gaintScale 2 and
            // a curve value of 1 give a scale of 3.
            fadeTimer += Time.deltaTime;
            p = fadeTimer / gaintScaleFadeTime;
            float scale = fadeCurve.Evaluate(p) * gaintScale;
            PlayerController.Instance.transform.localScale = scale * Vector3.one + Vector3.one;
            // The animation speed argument goes from 0 to -1 while the player grows.
            PlayerController.Instance.SetMoveAnimationSpeed(-p);
            {
                // When the fade is complete, the timer is reset for the fade-out and the state
                // enters Hold.
                if (fadeTimer > gaintScaleFadeTime)
                {
                    fadeTimer = 0;
                    FadeStateProperty = FadeState.Hold;
                }
                else
                {
                    return;
                }
            }
        }
        else
        if (FadeStateProperty == FadeState.FadeOut)
        {
            fadeTimer += Time.deltaTime;
            p = fadeTimer / gaintScaleFadeTime;
            // The curve is read backwards, so the player shrinks along the growth path towards 1 +
            // fadeCurve(0) × gaintScale. The animation argument goes from -1 to 0.
            float scale = fadeCurve.Evaluate(1 - p) * gaintScale;
            PlayerController.Instance.transform.localScale = scale * Vector3.one + Vector3.one;
            PlayerController.Instance.SetMoveAnimationSpeed(p - 1);
            if (fadeTimer > gaintScaleFadeTime)
            {
                fadeTimer = 0;
                // Exit keeps OnUpdate from entering FadeOut again.
                FadeStateProperty = FadeState.Exit;
            }
        }
    }

    void ApplyBeginCameraEffect()
    {
        CameraEffectManager cameraManager = CameraEffectManager.GetInstance();
        cameraManager.StartEffect("RotateAround", args);
        cameraManager.StartEffect("RotateCameraEffect", rotateArgs);
        cameraManager.StartEffect("FovEffect", fovArgs);
        cameraEffectEnabled = true;
    }

    void ApplyEndcameraEffect()
    {
        // Starting RotateAround with revert set plays the rotation back.
        args.revert = true;
        CameraEffectManager.GetInstance().StartEffect("RotateAround", args);


        // Perfect does not start the camera resume here.
        if (effectType != StateEffectType.Perfect)
        {
            CameraEffectManager.GetInstance().StartResumeCamera();
        }

        // Clearing the flag stops OnUpdate from calling this every frame.
        cameraEffectEnabled = false;
    }

    void ApplyExtraDuration()
    {
        GameData data = GameData.Instance;
        float extraDuration = 0;

        switch (effectType)
        {
            case StateEffectType.None:
                break;
            case StateEffectType.Invincible:
                break;
            case StateEffectType.Boost:
                extraDuration = data.DataSource.GetFloatParameter(ModifyDataType.BoostExtraDuration);
                break;
            case StateEffectType.Perfect:
                break;
            case StateEffectType.Gaint:
                extraDuration = data.DataSource.GetFloatParameter(ModifyDataType.GaintExtraDuration);
                break;
            case StateEffectType.Driving:
                break;
            case StateEffectType.Flying:
                break;
            case StateEffectType.Spring:
                break;
            default:
                break;
        }
        EffectDuration += extraDuration;
        if (!fovArgs.disabled)
            fovArgs.duration = EffectDuration;
        CameraEffectManager.GetInstance().ReApplyEffectArgs("FovEffect", fovArgs);
    }
}
