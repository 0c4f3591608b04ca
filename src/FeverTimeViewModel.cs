/*
 * Tracks a fever gauge and publishes its progress and count to the data binding system under the
 * source name "FeverTimeViewModel". Setting CurrentValue raises ConditionSatisfied when the value
 * reaches conditionValue, then updates FeverTimeProgress through SetProperty, which is what bound
 * views read.
 */
using System;
using Gravity.DataBinding;
using UnityEngine;

public class FeverTimeViewModel : BindableMonoBehaviour
{
    readonly string BindName = "FeverTimeViewModel";

    public float conditionValue;
    public float viewDataScale;
    float feverTimeProgress;
    int feverTimeCount;

    float currentValue;

    event Action ConditionSatisfied;

    public float FeverTimeProgress
    {
        get { return feverTimeProgress; }
        set
        {
            SetProperty(ref feverTimeProgress, value);
        }
    }

    public int FeverTimeCount
    {
        get{ return feverTimeCount; }
        set
        {
            SetProperty(ref feverTimeCount, value);
        }
    }

    public float CurrentValue
    {
        get { return currentValue; }
        set
        {
            // Setting the same value again is ignored, so ConditionSatisfied does not fire twice
            // for a repeated value.
            if (currentValue == value)
                return;

            currentValue = value;

            if (currentValue >= conditionValue && ConditionSatisfied != null)
                ConditionSatisfied();

            // With currentValue 3, conditionValue 10 and viewDataScale 2, progress is 0.6. With a
            // scale of 5 the raw 1.5 is clamped to 1.
            FeverTimeProgress = Mathf.Clamp01(currentValue / conditionValue * viewDataScale);
        }
    }

    static FeverTimeViewModel instance = null;
    static bool executeOnce;

    public static FeverTimeViewModel Instance
    {
        get
        {
            // executeOnce limits FindObjectOfType to a single search until OnDisable resets it.
            // Awake also sets the instance directly.
            if (!instance && !executeOnce)
            {
                instance = FindObjectOfType<FeverTimeViewModel>();
                executeOnce = true;
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
        executeOnce = false;
    }

    void Start()
    {
        var bindingManager = Gravity.DataBinding.BindingManager.Instance;
        bindingManager.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        var bindingManager = BindingManager.Instance;
        bindingManager.RemoveSource(this);
    }

    [ContextMenu("AddValue")]
    public void AddValue()
    {
        CurrentValue += 1f;

        Debug.LogFormat("{0:#,0}", 10000);
    }
}
