// TutorialGuideManagerZMCYB: the menus' new-player guide. It keeps the player's guide progress (the forced
// stages done, and the condition stages saved as bits) with the server, gates the features that a condition
// stage unlocks, and lets the registered guide nodes guide one step at a time, under its mask.
using System.Collections.Generic;
using Gravity.DravoRo;
using UnityEngine;

public class TutorialGuideManagerZMCYB : MonoBehaviour
{
    /// <summary>
    /// The overlay that dims the screen around the node being guided.
    /// </summary>
    public GameObject mask;

    /// <summary>
    /// Set when the player skipped the guide: no forced stage guides any more and every feature is open.
    /// </summary>
    public bool disableForceTutorial;

    /// <summary>
    /// Set while a feature unlock is being shown, so the locked-feature hints keep quiet.
    /// </summary>
    public bool UnlockingSystem;

    private static TutorialGuideManagerZMCYB instance;

    // 强制引导: the last stage done; 条件引导: a bit per stage saved.
    private int tutorialState;
    private uint triggerState;
    // The step the forced guide has reached in the current stage; the steps are listed in guide order.
    private GuideStepType currentStep;
    private readonly List<ITutorialItem> childNodes = new List<ITutorialItem>();

    public static TutorialGuideManagerZMCYB Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The guide keeps the player's progress from scene to scene, so a second one loaded later goes away.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (instance != this)
        {
            return;
        }
        var clientService = ClientService.Instance;
        clientService.ReplyGetTutorialStateEvent += OnReplyGetTutorialStateEvent;
        clientService.ReplyGetTriggerTutorialStateEvent += OnReplyGetTriggerTutorialStateEvent;
        // A stage set by other code (the cartoon's tutorial skip) is the guide's too.
        clientService.ReplySetTutorialStateEvent += OnReplyGetTutorialStateEvent;
        clientService.ReplySetTriggerTutorialStateEvent += OnReplySetTriggerTutorialStateEvent;
        clientService.ServerService.GetTutorialState();
        clientService.ServerService.GetTriggerTutorialState();
    }

    void OnDestroy()
    {
        if (instance != this)
        {
            return;
        }
        ClientService.Instance.ReplyGetTutorialStateEvent -= OnReplyGetTutorialStateEvent;
        ClientService.Instance.ReplyGetTriggerTutorialStateEvent -= OnReplyGetTriggerTutorialStateEvent;
        ClientService.Instance.ReplySetTutorialStateEvent -= OnReplyGetTutorialStateEvent;
        ClientService.Instance.ReplySetTriggerTutorialStateEvent -= OnReplySetTriggerTutorialStateEvent;
    }

    public bool IsTutorialViewEnabled
    {
        get { return mask.activeSelf; }
    }

    #region Forced stages

    public bool CheckSatgeStateComplete(GuideStageType stage)
    {
        return tutorialState >= (int)stage;
    }

    /// <summary>
    /// True while the forced guide still has a stage to go: MaxCount follows the last stage.
    /// </summary>
    public bool CheckTutorialEnabled()
    {
        return !disableForceTutorial && tutorialState < (int)GuideStageType.MaxCount - 1;
    }

    /// <summary>
    /// Leaving a level for the level map: the guide points at the level node again.
    /// </summary>
    public void ResetToLevelPanel()
    {
        currentStep = GuideStepType.LevelNode;
    }

    /// <summary>
    /// Leaving a level for its start box: the guide points at the box again.
    /// </summary>
    public void ResetToLevelNodePanel()
    {
        currentStep = GuideStepType.LevelNodePanel;
    }

    #endregion

    #region Condition stages

    public bool CheckConditionStageStateComplete(ConditionTutorialStage stage)
    {
        return (triggerState & (uint)stage) != 0;
    }

    /// <summary>
    /// A feature is open once the stage that unlocks it is saved, or when the guide was skipped.
    /// </summary>
    public bool CheckIsUnlocked(ConditionTutorialStage stage)
    {
        return disableForceTutorial || CheckConditionStageStateComplete(stage);
    }

    public void SaveConditonTutorialState(ConditionTutorialStage stage)
    {
        triggerState |= (uint)stage;
        ClientService.Instance.ServerService.SetTriggerTutorialState(triggerState);
    }

    #endregion

    #region Guide nodes

    /// <summary>
    /// A node guides when its step is due: a condition node until its stage is saved, a forced node
    /// while its stage is the current one and the guide has not passed its step. Returns whether it guides.
    /// </summary>
    public bool RegisterTutorialChildNode(ITutorialItem item)
    {
        bool due = item.IsConditionTutorial
            ? !CheckConditionStageStateComplete(item.ConditionStage)
            : CheckTutorialEnabled() && (int)item.Stage == tutorialState + 1 && item.Step >= currentStep;
        if (!due)
        {
            return false;
        }
        childNodes.Add(item);
        if (!item.DisableView)
        {
            mask.SetActive(true);
        }
        item.EnableTutorial = true;
        return true;
    }

    public void UnRegisterTutorialChildNode(ITutorialItem item)
    {
        if (childNodes.Remove(item))
        {
            item.EnableTutorial = false;
            mask.SetActive(false);
        }
    }

    /// <summary>
    /// A node's step is done; with stageComplete its whole stage is, and is saved with the server.
    /// </summary>
    public void CompleteTutorialStageState(ITutorialItem item, bool stageComplete)
    {
        UnRegisterTutorialChildNode(item);
        if (item.IsConditionTutorial)
        {
            if (stageComplete)
            {
                SaveConditonTutorialState(item.ConditionStage);
            }
            return;
        }
        currentStep = item.Step + 1;
        if (stageComplete)
        {
            tutorialState = (int)item.Stage;
            ClientService.Instance.ServerService.SetTutorialState(tutorialState);
        }
    }

    #endregion

    private void OnReplyGetTutorialStateEvent(TutorialResult result, int state)
    {
        tutorialState = state;
    }

    private void OnReplyGetTriggerTutorialStateEvent(uint state)
    {
        triggerState = state;
    }

    private void OnReplySetTriggerTutorialStateEvent(TutorialResult result, uint state)
    {
        triggerState = state;
    }
}
