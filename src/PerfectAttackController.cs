// PerfectAttackController: judges the player's hits. A hit within perfectDuration of SetPerfectAttack (a
// slide at an enemy winding up) is perfect, and every hit while mustPerfect (boost). Perfect kills in a row
// make the perfect combo, which a hit that is not perfect or InterruptePerfectCombo (death) ends; each gives
// its task counts and the run's extra score and coins, and charges a weapon that fills on perfect combos.
using Gravity.DravoRo;
using UnityEngine;

public class PerfectAttackController : MonoBehaviour
{
    public bool mustPerfect;

    [SerializeField]
    private float perfectDuration = 0.5f;

    private float perfectEndTime = float.MinValue;
    private int perfectCombo;

    public void SetPerfectAttack()
    {
        perfectEndTime = Time.time + perfectDuration;
    }

    public bool PerfectAttackCheck()
    {
        return mustPerfect || Time.time < perfectEndTime;
    }

    public void ApplyPerfectAttack(bool perfect, bool killed)
    {
        if (!perfect)
        {
            InterruptePerfectCombo();
            return;
        }
        if (!killed)
            return;

        perfectCombo++;
        UpdateView();
        var task = TaskViewModel.Instance;
        if (task)
        {
            task.AddData(1, KPIType.PerfectKillEnemy);
            if (perfectCombo > 1)
                task.AddData(1, KPIType.PerfectComboKillEnemy);
        }
        var data = GameData.Instance;
        if (data)
        {
            data.Score += GameData.CalculateFloatScore(data.DataSource.GetFloatParameter(ModifyDataType.PerfectKillExtraScore));
            data.GoldNumber += data.DataSource.GetFloatParameter(ModifyDataType.PerfectAttackExtraCoin);
        }
        if (PowerUpItemCreator.Instance)
            PowerUpItemCreator.Instance.AddConditionNumber(1, PowerUpItemCreator.ConditionType.PerfectCombo);
    }

    public void InterruptePerfectCombo()
    {
        perfectCombo = 0;
        UpdateView();
    }

    void UpdateView()
    {
        if (GameManager.Instance)
            GameManager.Instance.UpdatePerfectComboText(perfectCombo);
    }
}
