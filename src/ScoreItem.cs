// ScoreItem: a score pickup; collecting it adds its value to the run's score (twice while a doubling
// effect marked it) and flies it to the score counter.
using UnityEngine;

public class ScoreItem : CollectableItem
{
    [SerializeField]
    private int value = 1;

    protected override void CollectionAction()
    {
        int score = isDoubleScale ? 2 * value : value;
        if (GameData.Instance)
        {
            GameData.Instance.Score += GameData.CalculateFloatScore(score);
        }
        if (ScoreAddController.Instance)
        {
            ScoreAddController.Instance.AddScoreItem(score);
        }
        var audioManager = GameAudioManager.GetInstance();
        if (audioManager)
        {
            audioManager.PlayMultipleAudio(AudioName.Acquire, this);
        }
        DoSplineMove();
    }
}
