/*
 * Backs a rule message box through data binding. Callers set its texts with one of the
 * PopRuleMessageBox overloads, which then open "RuleMessageBox", and ExitCommnad closes the box
 * again.
 */
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public class RuleViewModel : BindableMonoBehaviour
{
    private const string BindingName = "RuleViewModel";

    private bool isDoubleDesc;
    private string ruleDescription;
    private string rewardDescription;

     /// <summary>
     /// True when a reward text is shown beside the rule text. The one-text overload sets it to
     /// false and the two-text overload sets it to true.
     /// </summary>
     public bool IsDoubleDesc
    {
        get { return isDoubleDesc; }
        set { SetProperty(ref isDoubleDesc, value, "IsDoubleDesc"); }
    }

    public string RewardDescription
    {
        get { return rewardDescription; }
        set { SetProperty(ref rewardDescription, value, "RewardDescription"); }
    }

    public string RuleDescription
    {
        get { return ruleDescription; }
        set { SetProperty(ref ruleDescription, value, "RuleDescription"); }
    }

    public ICommand ExitCommnad { get; private set; }

    private void Start()
    {
        // The command is created before the object is added as a binding source, so views bound by
        // name find it already set.
        ExitCommnad = new RelayCommand(ExitAction);
        BindUtility.AddSource(this, BindingName);
    }

    private void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    private void ExitAction()
    {
        // The exit sound plays first, then the box is closed by the same name that the
        // PopRuleMessageBox overloads open.
        PlayExitAudio();
        MessageBoxManager.Instance.Close("RuleMessageBox", true);
    }

    public void PopRuleMessageBox(string text)
    {
        RuleDescription = text;
        // Clears any reward text left from an earlier two-text call, so a reused box shows only
        // the rule.
        RewardDescription = string.Empty;
        IsDoubleDesc = false;
        MessageBoxManager.Instance.Open("RuleMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    public void PopRuleMessageBox(string ruleText, string rewardText)
    {
        RuleDescription = ruleText;
        RewardDescription = rewardText;
        IsDoubleDesc = true;
        MessageBoxManager.Instance.Open("RuleMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
}
