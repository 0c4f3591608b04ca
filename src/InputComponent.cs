/*
 * Turns UI pointer clicks into events and detects double clicks. Every click fires both click
 * events. The timer is reset to doubleClickSpanTime on each click and counts down in unscaled
 * time, so a click that lands while it is still positive also fires DoubleClickHandler.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputComponent : MonoBehaviour, IPointerClickHandler
{
    public event Action PointerClickHandler;

    public event Action DoubleClickHandler;

    public event Action<PointerEventData> OnPointerEvent;

    public float doubleClickSpanTime = 0.5f;

    private float timer;
    void Start()
    {
        this.timer = 0;
    }

    void Update()
    {
        this.timer -= Time.unscaledDeltaTime;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(this.PointerClickHandler!=null)
        {
            this.PointerClickHandler();
        }

        if(this.OnPointerEvent!=null)
        {
            this.OnPointerEvent(eventData);
        }

        // Example: with span 0.5, clicks at 0 and 0.3 seconds leave 0.2 on the timer, so the
        // second click counts as a double click.
        if(this.timer>0)
        {
            if(this.DoubleClickHandler!=null)
            {
                this.DoubleClickHandler();
            }
        }

        this.timer = this.doubleClickSpanTime;
    }
}
