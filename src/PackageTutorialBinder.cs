/*
 * Registers this UI element as a tutorial child node with the tutorial guide manager and hides
 * relateItems while it is registered. Start finds the data context. The first Update runs Init,
 * which finds the root canvas camera, adds a binding list to the data context and registers.
 * OnEnable registers again only after Init has run, and OnDisable unregisters and clears
 * registerSuccess so the next enable tries again. Most ITutorialItem members return fixed values
 * or ignore writes. Turning EnableTutorial on raises CurrentValue and reports the stage to the
 * manager.
 */
using System.Collections.Generic;
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public class PackageTutorialBinder : MonoBehaviour, ITutorialItem
{
    public int waitFrameCount = 2;

    public GuideStageType stage;
    public GuideStepType step;

    public Camera canvasCamera;
    public bool isConditionTutorial = false;

    public ConditionTutorialStage conditionStage;
    public TutorialItemBinder.ConditionCheck conditioncCheck;

    public bool enableHightLight = false;
    public bool onlyApplyFirstChild = false;
    public ContentPosition contentPosition;
    public PackageCategoryFlag packageType;
    public PopupCondition Condition = PopupCondition.Other;
    public GameObject[] relateItems;
    public ContentPosition ContentPosition
    {
        get { return contentPosition; }
    }

    public GuideStageType Stage
    {
        get { return stage; }
    }

    public GuideStepType Step
    {
        get { return step; }
    }

    private int currentValue;
    public int CurrentValue
    {
        get { return currentValue; }
        set
        {
            // Writing the same value again is ignored.
            if (currentValue == value)
            {
                return;
            }
            currentValue = value;
        }
    }

    private bool enableTutorial;
    public bool EnableTutorial
    {
        get { return enableTutorial; }
        set
        {
            if (enableTutorial == value)
            {
                return;
            }
            enableTutorial = value;
            // Only a change from false to true does anything. CurrentValue goes up by one and the
            // stage is reported with false. For example, setting true twice without a false in
            // between reports once.
            if (enableTutorial)
            {
                CurrentValue++;
                TutorialGuideManagerZMCYB.Instance.CompleteTutorialStageState(this, false);
            }
        }
    }

    public string Content
    {
        get { return string.Empty; }
        set
        {
        }
    }

    public int ExtraConditionValue
    {
        set { }
    }

    public KPICompleteFunction CompleteFunction
    {
        set { }
    }

    public bool IsConditionTutorial
    {
        get { return isConditionTutorial; }
    }

    public ConditionTutorialStage ConditionStage
    {
        get { return conditionStage; }
    }

    public bool DisableView
    {
        get { return true; }
    }

    public bool EnableHightLight
    {
        get { return false; }
        set { }
    }
    public bool UseTransparentMask { get; set; }

    public bool IsSameExtraCondition(int value)
    {
        return true;
    }
    /// <summary>
    /// Found in Start, before the first Update calls Init, which uses it.
    /// </summary>
    IDataContext dataContext;

    void Start()
    {
        dataContext = BindingUtility.FindDataContext(transform);
    }

    #region binding

    List<IBinding> bindingList;

    #endregion
    void OnDestroy()
    {
        if (dataContext != null)
        {
            // Removes the same list instance that Init added.
            dataContext.RemoveBinding(bindingList);
        }
    }
    private bool registerSuccess;
    void OnEnable()
    {
        // Until Init has run, registration is left to Init, so enables before then do nothing.
        if (!init)
        {
            return;
        }
        if (registerSuccess)
        {
            return;
        }
        if (TutorialGuideManagerZMCYB.Instance)
        {
            registerSuccess = TutorialGuideManagerZMCYB.Instance.RegisterTutorialChildNode(this);
        }
        // relateItems are shown when registration failed, including when there is no manager, and
        // hidden when it succeeded.
        foreach (var relateItem in relateItems)
        {
            relateItem.SetActive(!registerSuccess);
        }
    }

    void OnDisable()
    {
        if (!registerSuccess)
        {
            return;
        }
        if (TutorialGuideManagerZMCYB.Instance)
        {
            TutorialGuideManagerZMCYB.Instance.UnRegisterTutorialChildNode(this);
        }
        registerSuccess = false;
    }

    void Update()
    {
        // Init does its work once. Later calls return straight away.
        Init();
    }

    private bool init;

    void Init()
    {
        if (init)
        {
            return;
        }
        init = true;
        if (canvasCamera == null)
        {
            canvasCamera = FindCanvasCamera(this.transform);
        }
        bindingList = new List<IBinding>();

        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext", gameObject);
        }
        else
        {
            dataContext.AddBinding(bindingList);
        }
        // Skipped if OnEnable already registered successfully.
        if (!registerSuccess)
        {
            registerSuccess = TutorialGuideManagerZMCYB.Instance.RegisterTutorialChildNode(this);
        }
        // Unlike OnEnable, this only changes the items on success, which hides them.
        if (registerSuccess)
        {
            foreach (var relateItem in relateItems)
            {
                relateItem.SetActive(!registerSuccess);
            }
        }
    }

    /// <summary>
    /// Walks up from current until it reaches a Canvas that is a root canvas, then returns that
    /// canvas's worldCamera. If the walk passes the top, canvas holds whatever the topmost
    /// transform returned, so the result may be null.
    /// </summary>
    Camera FindCanvasCamera(Transform current)
    {
        Canvas canvas = null;

        while (current != null)
        {
            canvas = current.GetComponent<Canvas>();
            if ((canvas != null) && canvas.isRootCanvas)
            {
                break;
            }
            current = current.parent;
        }

        return canvas ? canvas.worldCamera : null;
    }
}
