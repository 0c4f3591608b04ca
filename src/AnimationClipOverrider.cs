/*
 * Swaps an Animator's controller for the AnimatorOverrideController configured for a given
 * CharacterBuilder.BuilderAnimatorType, using the first matching entry in configs. For the
 * main-menu type it also restarts the "IdleStart" state on layer 0 from time 0.
 */
using System;
using UnityEngine;

/// <summary>
/// 动画替换器
/// </summary>
public class AnimationClipOverrider : MonoBehaviour
{
    [Serializable]
    public class AnimatorConfig
    {
        public CharacterBuilder.BuilderAnimatorType type;
        public AnimatorOverrideController animator;
    }

    /// <summary>
    /// 动画替换队列
    /// </summary>
    public AnimatorConfig[] configs;

    /// <summary>
    /// 动画替换,根据类型;
    /// </summary>
    public void ReplaceAnimationClip(Animator controller,CharacterBuilder.BuilderAnimatorType type)
    {
        if (controller == null)
            return;
        // Only the first entry whose type matches is applied, because the break after the switch
        // ends the search. With no match, the Animator keeps its current controller.
        foreach (var config in configs)
        {
            if (config.type == type)
            {
                controller.runtimeAnimatorController = config.animator;
                switch (type)
                {
                    case CharacterBuilder.BuilderAnimatorType.MainMenu:
                        controller.Play("IdleStart", 0, 0);
                        break;
                    case CharacterBuilder.BuilderAnimatorType.SkillPreview:
                        break;
                    case CharacterBuilder.BuilderAnimatorType.InGame:
                        break;
                }
                break;
            }
        }
    }
}
