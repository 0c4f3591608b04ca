/*
 * Restarts a named Animator state from its first frame on the chosen layer, either when the object
 * is enabled or when ResetAnimation is called. On enable it does this at once or, if enableDelay
 * is set, after delayTime seconds through a coroutine. If no Animator is assigned, it falls back
 * to the one on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 动画播放使用
/// </summary>
public class AnimationPlayHelper : MonoBehaviour
{
    public string animationStateName;       // animation name
    public int layerIndex;
    public Animator animator;
    [Header("Delay")]
    public bool enableDelay;
    public float delayTime = 0.3f;

    private void OnEnable()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (enableDelay)
        {
            StartCoroutine(DelayExe());
        }
        else
        {
            animator.Play(animationStateName, layerIndex, 0f);
            // Update(0) evaluates the restarted state in this same frame, so the first pose shows
            // without waiting a frame.
            animator.Update(0);
        }
    }

    public void ResetAnimation()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.Play(animationStateName, layerIndex, 0f);
        animator.Update(0);
    }

    private IEnumerator DelayExe()
    {
        yield return new WaitForSeconds(delayTime);
        animator.Play(animationStateName, layerIndex, 0f);
        animator.Update(0);
    }
}
