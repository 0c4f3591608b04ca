/*
 * A collectable coin. When collected, it adds gold, which is doubled when isDoubleScale is set.
 * Silver coins also add extra score. It then records a collect-coin task tick, may pop a score tip
 * and plays a sound. Finally it either sets off a coin burst around the player and removes itself,
 * or takes the spline move.
 */
using UnityEngine;
using Gravity;
using Gravity.DravoRo;

public class CoinItem : CollectableItem {
    [Header("Coin Value")]
    public int value=1;

    public GameObject wreckPrefab;
    public Vector3 offset;
    public bool enableCoinPop;

    public bool effectByDoubleEffect = false;

    protected override void CollectionAction()
    {
        // coinValue keeps the plain value when GameData is missing, so the pop still has a number.
        // For example, value 3 with isDoubleScale becomes 6 and pops as FloorToInt(6) = 6.
        float coinValue = this.value;
        if (GameData.Instance)
        {
            coinValue = isDoubleScale ? 2 * this.value : this.value;
            GameData.Instance.GoldNumber += GameData.CalculateFloatGold(coinValue);
            if (gpeType == CollectableGPEType.CoinSilver)
            {
                GameData.Instance.Score += Mathf.RoundToInt(GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.CollectSilverExtraScore));
            }
        }

        UpdateDataToTask();

        PopScoreAddTip(Mathf.FloorToInt(coinValue));

        GameAudioManager audioManager = GameAudioManager.GetInstance();
        if (audioManager)
        {
            audioManager.PlayMultipleAudio(AudioName.CollectCoin, this);
        }

        // The burst path needs both a wreckPrefab and a spline mover instance; if either is
        // missing the coin takes DoSplineMove instead.
        if (wreckPrefab && GameElementSplineMove.Instance)
        {
            GameElementSplineMove.Instance.ApplyCoinExplode(
                offset,
                PlayerController.Instance.transform);

            Kill();
        }
        else
        {
            DoSplineMove();
        }
    }

    void PopScoreAddTip(int coinValue)
    {
        if (ScoreAddController.Instance == null)
        {
            return;
        }

        if (this.enableCoinPop)
        {
            ScoreAddController.Instance.AddCoinItem(coinValue);
        }
    }

    public override void CollectedByEnemy(NavagationEnemy enemy)
    {
        // Enemies get the plain value; isDoubleScale plays no part here.
        enemy.CollectItem(true, value, this.gpeType);
    }

    protected override bool IsCollectPop
    {
        get
        {
            return true;
        }
    }

    protected override Vector3 TargetPosition
    {
        get
        {
            // Uses the base class target when no GUI instance exists.
            return GameGUIInstance.Instance != null? GameGUIInstance.Instance.goldTarget.position: base.TargetPosition;
        }
    }

    void UpdateDataToTask()
    {
        TaskViewModel taskViewModel = TaskViewModel.Instance;
        if (!taskViewModel)
        {
            return;
        }
        taskViewModel.AddData(1f, KPIType.CollectCoin);
    }
}
