/*
 * While active, scales task difficulty by one minus decreaseScale, so 0.5 halves it, and restores
 * a factor of 1 on removal.
 */
using UnityEngine;

public class DecreaseMinionDifficultyEffect : BaseEffect
{
    const string effectName = "DecreaseMinionDifficultyEffect";
    public float decreaseScale = 0.5f;
    public override string EffectName
    {
        get
        {
            return effectName;
        }
    }

    public override void OnAddEffect()
    {
        base.OnAddEffect();
        TaskViewModel.Instance.ResetTaskModelDifficulty(1f - decreaseScale);
    }

    public override void OnRemoveEffect()
    {
        base.OnRemoveEffect();
        TaskViewModel.Instance.ResetTaskModelDifficulty(1f);
    }

    /// <summary>
    /// The new reduction is applied to tasks at once, not at the next add.
    /// </summary>
    public override void ModifyValue(float newValue)
    {
        decreaseScale = newValue;
        TaskViewModel.Instance.ResetTaskModelDifficulty(1f - decreaseScale);
    }
}
