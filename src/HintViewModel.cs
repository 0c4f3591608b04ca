/*
 * A bindable set of hint on/off flags, where each setter notifies bindings through SetProperty.
 * Most setters also control one shared auto-hide: enableDelayDisable takes the new flag value, so
 * the last flag changed decides whether the delay runs. The owner must call Update each frame.
 * When the timer ends, ResetState turns off every flag and raises OnHintOver.
 */
using Gravity.DataBinding;

public class HintViewModel : BindableObject
{
    bool enableCarHint;
    bool enableGaintHint;
    bool enableFlyHint;
    bool enableHuntHint;
    bool enableTapHint;
    bool enableSkillHint;
    bool enableBossBattleHint;
    Timer timer;
    bool enableDelayDisable;

    public event System.Action OnHintOver;

    /// <summary>
    /// This constructor leaves timer null, so the public constructor with a duration is the one
    /// that sets up the timer.
    /// </summary>
    private HintViewModel()
    {

    }

    public HintViewModel(float duration)
    {
        timer = new Timer(duration, true);
    }

    public bool EnableCarHint
    {
        get { return enableCarHint; }
        set
        {
            // When SetProperty returns false, the early return skips both the delay flag and the
            // timer reset.
            if (!SetProperty(ref enableCarHint, value))
                return;

            enableDelayDisable = enableCarHint;
            timer.Reset();
        }
    }

    public bool EnableGaintHint
    {
        get { return enableGaintHint; }
        set
        {
            if (!SetProperty(ref enableGaintHint, value))
                return;

            enableDelayDisable = enableGaintHint;
            timer.Reset();
        }
    }

    public bool EnableFlyHint
    {
        get { return enableFlyHint; }
        set
        {
            if (!SetProperty(ref enableFlyHint, value))
                return;

            enableDelayDisable = enableFlyHint;
            timer.Reset();
        }
    }

    public bool EnableHuntHint
    {
        get { return enableHuntHint; }
        set
        {
            if (!SetProperty(ref enableHuntHint, value))
                return;

            // The hunt hint never starts the auto-hide, and setting it either way turns the delay
            // off.
            enableDelayDisable = false;
        }
    }

    public bool EnableTapHint
    {
        get { return enableTapHint; }
        set
        {
            if (!SetProperty(ref enableTapHint, value))
                return;

            // Here the reset comes before the flag is set. The other setters reset afterwards, but
            // the order makes no difference to the result.
            timer.Reset();
            enableDelayDisable = enableTapHint;
        }
    }

    public bool EnableSkillHint
    {
        get { return enableSkillHint; }
        set
        {
            if (!SetProperty(ref enableSkillHint, value))
                return;

            // The skill and boss battle setters do not reset the timer, so time already counted
            // keeps counting toward the end.
            enableDelayDisable = enableSkillHint;
        }
    }

    public bool EnableBossBattleHint
    {
        get { return enableBossBattleHint; }
        set
        {
            if (!SetProperty(ref enableBossBattleHint, value))
                return;

            enableDelayDisable = enableBossBattleHint;
        }
    }

    AnimatorTrigger animationEvent = new AnimatorTrigger();

    public AnimatorTrigger AnimationEvent
    {
        get { return animationEvent; }
        set
        {
            SetProperty(ref animationEvent, value);
        }
    }

    AnimatorTrigger skillAnimationEvent = new AnimatorTrigger();
    public AnimatorTrigger SkillAnimationEvent
    {
        get { return skillAnimationEvent; }
        set
        {
            SetProperty(ref skillAnimationEvent, value);
        }
    }

    public void Update()
    {
        if (!enableDelayDisable)
            return;

        timer.Update();
        if (timer.IsEnd)
        {
            ResetState();
        }
    }

    /// <summary>
    /// The setters below can reset the timer themselves, and the explicit reset afterwards makes
    /// sure it starts fresh. All flags are cleared before OnHintOver is raised.
    /// </summary>
    private void ResetState()
    {
        EnableCarHint = false;
        EnableGaintHint = false;
        EnableFlyHint = false;
        EnableHuntHint = false;
        EnableTapHint = false;
        EnableSkillHint = false;
        EnableBossBattleHint = false;
        enableDelayDisable = false;

        timer.Reset();

        if (OnHintOver != null)
            OnHintOver();
    }
}
