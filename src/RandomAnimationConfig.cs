// RandomAnimationConfig: one animation trigger of a weighted random choice (idle and emotion animations).
using System;
using UnityEngine;

[Serializable]
public class RandomAnimationConfig
{
    public string animationTriggerName;
    [SerializeField]
    private float probabilityWeight = 1;

    internal float normalizedProbability;

    /// <summary>
    /// Stores cumulative probabilities: weights 1, 1 and 2 give 0.25, 0.5 and 1.
    /// </summary>
    public static void SetupRandomConfig(RandomAnimationConfig[] configs)
    {
        float totalWeight = 0;
        foreach (var config in configs)
        {
            totalWeight += config.probabilityWeight;
        }

        float lastNormalizedProbability = 0;
        foreach (var config in configs)
        {
            lastNormalizedProbability += config.probabilityWeight / totalWeight;
            config.normalizedProbability = lastNormalizedProbability;
        }
    }

    /// <summary>
    /// The first config whose bound exceeds a uniform roll; needs SetupRandomConfig first.
    /// </summary>
    public static RandomAnimationConfig GetRandomAnimationConfig(RandomAnimationConfig[] configs)
    {
        var probability = UnityEngine.Random.Range(0f, 1f);
        return Array.Find(configs, x => probability < x.normalizedProbability) ?? configs[configs.Length - 1];
    }
}
