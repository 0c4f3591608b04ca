/*
 * Holds three animator override controllers, for in-game, main-menu and skill-preview use.
 */
using UnityEngine;

public class CustomizationAnimatorSetter : MonoBehaviour
{
    public AnimatorOverrideController inGameAnimator;
    public AnimatorOverrideController mainMenuAnimator;
    public AnimatorOverrideController skillPreviewAnimator;
}
