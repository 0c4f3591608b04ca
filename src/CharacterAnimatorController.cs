/*
 * Drives a list of Animators as one. Every parameter, trigger, play and cross-fade call and every
 * manual Update is forwarded to each animator in subAnimators, in list order. ReplaceAnimator
 * swaps an entry in place or appends, so an Animator added twice receives every call twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterAnimatorController : MonoBehaviour {

    public List<Animator> subAnimators;

    public void ReplaceAnimator(Animator oldAnimator, Animator newAnimator)
    {
        if (newAnimator == null && oldAnimator == null)
            return;
        // A new animator without a controller is ignored, as is any call with a null new animator.
        if(newAnimator == null || newAnimator.runtimeAnimatorController == null)
            return;
        // If oldAnimator is in the list, the new one takes its index and all animators have their
        // middle layers reset. Otherwise, including when oldAnimator is null, the new one is
        // appended without a reset.
        if (oldAnimator != null && subAnimators.Contains(oldAnimator))
        {
            var index = subAnimators.IndexOf(oldAnimator);
            subAnimators[index] = newAnimator;
            ResetAnimator();
            oldAnimator = null;
        }
        else
        {
            subAnimators.Add(newAnimator);
        }
    }

    public void ClearSubAnimators()
    {
        this.subAnimators.Clear();
    }

    public void ResetAnimator()
    {
        foreach (var animator in subAnimators)
        {
            var count = animator.layerCount;
            // Layers 1 through layerCount - 2 are sent to the "Null" state, while layer 0 and the
            // last layer keep playing. With 4 layers, layers 1 and 2 are reset; with 3 or fewer,
            // only layer 1 or none.
            for (int i = 1; i < count-1; i++)
            {
                animator.Play("Null", i);
            }
        }
    }

    public void LogWarning(bool enabled)
    {
        foreach (var animator in subAnimators)
        {
            animator.logWarnings = enabled;
        }
    }

    public void SetTrigger(string name)
    {
        foreach (var animator in subAnimators)
        {
            animator.SetTrigger(name);
        }
    }

    public void ResetTrigger(string name)
    {
        foreach (var animator in subAnimators)
        {
            animator.ResetTrigger(name);
        }
    }

    public void SetFloat(string name, float value)
    {
        foreach (var animator in subAnimators)
        {
            animator.SetFloat(name, value);
        }
    }

    public void SetBool(string name, bool value)
    {
        foreach (var animator in subAnimators)
        {
            animator.SetBool(name, value);
        }
    }

    public void Play(string name, int layer)
    {
        foreach (var animator in subAnimators)
        {
            animator.Play(name, layer);
        }
    }
    public void Play(string name, int layer, float time)
    {
        foreach (var animator in subAnimators)
        {
            animator.Play(name, layer, time);
        }
    }

    public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
    {
        foreach (var animator in subAnimators)
        {
            animator.CrossFade(stateName, transitionDuration, layer, normalizedTime);
        }
    }

    public void UpdateAnimator(float deltaTime)
    {
        for (var i = 0; i < subAnimators.Count; i++)
        {
            var animator = subAnimators[i];
            // Animator.Update steps each animator manually by deltaTime.
            animator.Update(deltaTime);
        }
    }

}
