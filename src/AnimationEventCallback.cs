/*
 * Relays animation events to assignable callbacks: animation events call the three private methods
 * by name, each method invokes its matching Action only if one is assigned, and OnDestroy drops
 * all three references.
 */
using UnityEngine;
using System;

public class AnimationEventCallback : MonoBehaviour
{
    public Action startEvent;
    public Action processEvent;
    public Action endEvent;

    private void AnimationStartEvent()
    {
        if(startEvent != null)
        {
            startEvent.Invoke();
        }
    }

    private void AnimationProcessEvent()
    {
        if (processEvent != null)
        {
            processEvent.Invoke();
        }
    }

    private void AnimationEndEvent()
    {
        if (endEvent != null)
        {
            endEvent.Invoke();
        }
    }

    private void OnDestroy()
    {
        startEvent = null;
        processEvent = null;
        endEvent = null;
    }
}
