/*
 * Holds the bindable display state of one effect's HUD icon: icon name and position, duration and
 * countdown. Writing CurrentTimer derives IsTimeEnd, DownCount and DownCountRatio, and each change
 * of DownCount in turn sets the countdown color and may fire the hint animation. Copy mirrors
 * another model's values and remembers it as sourceModel.
 */
using System;
using UnityEngine;
using Gravity.DataBinding;
using Gravity.DravoRo;

public class ItemEffectModel : BindableObject
{
    public static readonly Color normalColor = Color.white;
    public static readonly Color hintColor = Color.white;

    /// <summary>
    /// A displayed DownCount at or below this switches to the hint color and fires the hint.
    /// </summary>
    public static readonly int hintCount = 4;

    /// <summary>
    /// Raised with the new RectTransform only when IconPosition changes.
    /// </summary>
    public event Action<RectTransform> IconPositionInit;

    /// <summary>
    /// Set by Copy to the model whose values were copied.
    /// </summary>
    internal ItemEffectModel sourceModel;
    private AnimatorTrigger hintAnimation = new AnimatorTrigger();

    public AnimatorTrigger HintAnimation
    {
        get { return hintAnimation; }
        set { SetProperty(ref hintAnimation, value); }
    }

    private Color downCountColor;
    public Color DownCountColor
    {
        get { return downCountColor; }
        set { SetProperty(ref downCountColor, value); }
    }

    private RectTransform iconPosition;
    public RectTransform IconPosition
    {
        get { return iconPosition; }
        set
        {
            if (!SetProperty(ref iconPosition, value))
            {
                return;
            }

            if (IconPositionInit != null)
            {
                IconPositionInit(iconPosition);
            }
        }
    }

    private bool disableIconView;
    public bool DisableIconView
    {
        get { return disableIconView; }
        set { SetProperty(ref disableIconView, value); }
    }

    private string iconName;
    public string IconName
    {
        get { return iconName; }
        set { SetProperty(ref iconName, value); }
    }

    private float effectDuration;
    public float EffectDuration
    {
        get { return effectDuration; }
        set
        {
            if (SetProperty(ref effectDuration, value))
            {
                // Any nonzero duration shows the countdown; zero marks an effect without a timer.
                DisplayCount = (effectDuration != 0);
            }
        }
    }

    private bool isTimeEnd;
    public bool IsTimeEnd
    {
        get { return isTimeEnd; }
        set { SetProperty(ref isTimeEnd, value); }
    }

    private float currentTimer;
    public float CurrentTimer
    {
        get { return currentTimer; }
        set
        {
            if (!SetProperty(ref currentTimer, value))
            {
                return;
            }

            // Ends only once the timer drops below zero, and never for a zero duration. For
            // example, duration 10 and timer -0.1 give IsTimeEnd true, DownCount 0 and ratio 0,
            // while timer 3.2 gives DownCount 4 and ratio 0.32.
            IsTimeEnd = (currentTimer < 0 && (EffectDuration != 0));

            var displayTimer = Mathf.Clamp(currentTimer, 0, EffectDuration);

            DownCount = Mathf.CeilToInt(displayTimer);

            // With zero duration the ratio keeps its last value, avoiding a division by zero.
            if (EffectDuration != 0)
            {
                float tempTimer = Mathf.Clamp01(currentTimer / EffectDuration);
                DownCountRatio = Mathf.Clamp01(tempTimer);
            }
        }
    }

    private float downCountRatio;
    public float DownCountRatio
    {
        get { return downCountRatio; }
        private set { SetProperty(ref downCountRatio, value); }
    }

    private int downCount;
    public int DownCount
    {
        get { return downCount; }
        private set
        {
            if (!SetProperty(ref downCount, value))
            {
                return;
            }

            // Fires the hint trigger on every change at or below hintCount, e.g. 4, 3, 2, 1 and 0
            // each fire once.
            if (downCount <= hintCount)
            {
                DownCountColor = hintColor;
                this.HintAnimation.SetTrigger();
            }
            else
            {
                DownCountColor = normalColor;
            }
        }
    }

    private bool displayCount;
    public bool DisplayCount
    {
        get { return displayCount; }
        set { SetProperty(ref displayCount, value); }
    }

    /// <summary>
    /// EffectDuration is copied before CurrentTimer so the timer setter derives IsTimeEnd and
    /// DownCount with the copied duration; DownCountRatio and DownCount are then copied directly,
    /// and setting IconPosition may raise IconPositionInit.
    /// </summary>
    public void Copy(ItemEffectModel target)
    {
        this.sourceModel = target;

        this.HintAnimation = target.HintAnimation;
        this.DownCountColor = target.DownCountColor;
        this.IconPosition = target.IconPosition;
        this.DisableIconView = target.DisableIconView;
        this.IconName = target.IconName;
        this.EffectDuration = target.EffectDuration;
        this.IsTimeEnd = target.IsTimeEnd;
        this.CurrentTimer = target.CurrentTimer;
        this.DownCountRatio = target.DownCountRatio;
        this.DownCount = target.DownCount;
        this.DisplayCount = target.DisplayCount;
    }
}
