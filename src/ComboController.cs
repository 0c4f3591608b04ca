// ComboController: counts the player's hits in a row, on enemies and on what its skills damage; a gap of
// more than comboInterval, or InterrupteCombo (death), starts the count again. Each hit gives the run's
// combo extra score, and the best count goes to the combo task.
using Gravity.DravoRo;
using UnityEngine;

public class ComboController : MonoBehaviour
{
    [SerializeField]
    private float comboInterval = 2f;

    private int combo;
    private float lastHitTime;

    public void DamagedTarget(GameObject target)
    {
        AddCombo();
    }

    /// <summary>
    /// A skill hit on a collider with nothing to damage comes as null and does not count.
    /// </summary>
    public void DamagedGameElements(IDamageable element)
    {
        if (element != null)
            AddCombo();
    }

    public void InterrupteCombo()
    {
        combo = 0;
        UpdateView();
    }

    void AddCombo()
    {
        if (Time.time - lastHitTime > comboInterval)
            combo = 0;
        combo++;
        lastHitTime = Time.time;
        UpdateView();
        if (TaskViewModel.Instance)
            TaskViewModel.Instance.UpdateDataWithMax(combo, KPIType.ComboNumber);
        var data = GameData.Instance;
        if (data)
            data.Score += GameData.CalculateFloatScore(data.DataSource.GetFloatParameter(ModifyDataType.ComboExtraScore));
    }

    void UpdateView()
    {
        if (GameManager.Instance)
            GameManager.Instance.UpdateComboText(combo);
    }
}
