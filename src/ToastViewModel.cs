/*
 * Drives on-screen toasts: a combat-power change popup, a general text popup and a level-up
 * animation, each fired through an AnimatorTrigger. ShowFighting displays nothing itself; it
 * stores a pending action that Update runs every frame while enableFighting is true. A run that
 * shows a popup turns enableFighting off until FightingCommand executes, so power popups are shown
 * one at a time.
 */
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;


public class ToastViewModel : BindableMonoBehaviour
{
    #region PRIVATE MEMBERS
    private const string BindingName = "ToastViewModel";
    /// <summary>
    /// Last combat power shown; 0 means no baseline has been recorded yet.
    /// </summary>
    private int preAttack;
    private string attackText;
    private string attackDeltaText;
    /// <summary>
    /// Replaced on each ShowFighting call, so only the latest power value is pending.
    /// </summary>
    private System.Action fightingPending;
    private bool enableFighting;
    private bool isUpArrow;

    private bool isFightingToast;
    private string generalText;
    private ICommand fightingCommand;
    private AnimatorTrigger attackPopEvent = new AnimatorTrigger();
    private AnimatorTrigger generalPopEvent = new AnimatorTrigger();
    private AnimatorTrigger levelUpgradeEvent = new AnimatorTrigger();
    #endregion

    #region CONSTRUCT AND DESTRUCT
    public ToastViewModel() { }
    #endregion

    #region PROPERTY
    public bool IsFightingToast
    {
        get { return isFightingToast; }
        set { SetProperty(ref isFightingToast, value, "IsFightingToast"); }
    }

    /// <summary>
    /// 文字内容
    /// </summary>
    public string AttackText
    {
        get { return attackText; }
        set { SetProperty(ref attackText, value, "AttackText"); }
    }

    /// <summary>
    ///文字差量
    /// </summary>
    public string AttackDeltaText
    {
        get { return attackDeltaText; }
        set { SetProperty(ref attackDeltaText, value, "AttackDeltaText"); }
    }

    public AnimatorTrigger AttackPopEvent
    {
        get { return attackPopEvent; }
        set { SetProperty(ref attackPopEvent, value, "AttackPopEvent"); }
    }

    public bool IsUpArrow
    {
        get { return isUpArrow; }
        set { SetProperty(ref isUpArrow, value, "IsUpArrow"); }
    }

    public AnimatorTrigger GeneralPopEvent
    {
        get { return generalPopEvent; }
        set { SetProperty(ref generalPopEvent, value, "GeneralPopEvent"); }
    }

    public AnimatorTrigger LevelUpgradeEvent
    {
        get { return levelUpgradeEvent; }
        set { SetProperty(ref levelUpgradeEvent, value, "LevelUpgradeEvent"); }
    }

    public string GeneralText
    {
        get { return generalText; }
        set { SetProperty(ref generalText, value, "GeneralText"); }
    }
    public ICommand FightingCommand
    {
        get { return fightingCommand; }
        set { SetProperty(ref fightingCommand, value, "FightingCommand"); }
    }
    #endregion

    #region UNITY CALLBACK
    void Start()
    {
        enableFighting = true;
        FightingCommand = new RelayCommand(EndFightingPlay);

        BindUtility.AddSource(this, BindingName);

        //  开始获取战力
        BagManager.Instance.UpdateFighting();
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }

    void Update()
    {
        // The pending action is never cleared, so it runs every enabled frame; after a popup
        // preAttack equals its value, so later runs see a delta of 0 and return.
        if (enableFighting && fightingPending != null) { fightingPending(); }
    }
    #endregion

    #region LOGIC FUNCTION
    void EndFightingPlay()
    {
        enableFighting = true;
    }
    #endregion

    #region PUBLIC INTERFACE
    public void ShowFighting(int attack)
    {
        fightingPending = () =>
              {
                  // The first value only sets the baseline and shows nothing.
                  if (preAttack == 0)
                  {
                      preAttack = attack;
                      return;
                  }

                  // Example: baseline 100 and attack 120 give delta 20, the up arrow and 20 in the
                  // gain colour; attack 90 gives 10 in the loss colour with no up arrow.
                  int delta = attack - preAttack;
                  if (delta == 0) { return; }

                  enableFighting = false;
                  attackPopEvent.ResetTrigger();

                  int absDelta = Mathf.Abs(delta);

                  if (delta > 0)
                  {
                      AttackDeltaText = string.Format("<color=#81FF70FF>{0}</color>", absDelta);
                      IsUpArrow = true;
                  }
                  else
                  {
                      AttackDeltaText = string.Format("<color=#E8655CFF>{0}</color>", absDelta);
                      IsUpArrow = false;
                  }
                  AttackText = attack.ToString();
                  attackPopEvent.SetTrigger();
                  preAttack = attack;
              };
    }

    public void ShowGeneralText(string text)
    {
        // Null or empty text shows nothing.
        if (string.IsNullOrEmpty(text)) { return; }

        GeneralText = text;
        generalPopEvent.SetTrigger();
    }

    public void ShowLevelUpgrade()
    {
        levelUpgradeEvent.SetTrigger();
    }
    #endregion
}
