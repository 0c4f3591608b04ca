/*
 * Plays or stops a particle effect from a bound boolean event. Start binds the data at sourcePath
 * to the TriggerEvent property through the nearest data context, and OnDestroy removes that
 * binding. Whenever TriggerEvent is assigned, the SetTrigger listener moves from the old event to
 * the new one.
 */
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.Events;

public class EnableParticleBinder : MonoBehaviour
{
    public bool initEnable;
    public string sourcePath;
    public ParticleSystem fx;

    private UnityEvent<bool> triggerEvent;
    private IBinding binding;
    private IDataContext dataContext;

    /// <summary>
    /// Write-only target of the binding; the previous event is unhooked first so SetTrigger is
    /// never left listening to two events.
    /// </summary>
    public UnityEvent<bool> TriggerEvent
    {
        set
        {
            if (triggerEvent != null)
            {
                triggerEvent.RemoveListener(SetTrigger);
            }

            if (value != null)
            {
                value.AddListener(SetTrigger);
            }

            triggerEvent = value;
        }
    }

    void Start()
    {
        if (fx == null)
        {
            fx = GetComponent<ParticleSystem>();
        }

        binding = new Binding(sourcePath, this, "TriggerEvent");
        dataContext = BindingUtility.FindDataContext(transform);
        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext");
        }
        else
        {
            dataContext.AddBinding(binding);
        }

        // Applies initEnable at start, even when no data context was found.
        SetTrigger(initEnable);
    }

    void OnDestroy()
    {
        if (dataContext != null)
        {
            dataContext.RemoveBinding(binding);
        }
    }

    void SetTrigger(bool value)
    {
        ParticleSystemPlayHelper.PlayFx(fx, value);
    }
}
