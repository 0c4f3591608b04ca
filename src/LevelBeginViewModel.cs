/*
 * Drives the story level start dialog: it shows the selected level's name, scores, star task and
 * rewards, and asks the server to start that level. LoadData takes the selected node from
 * GameStateManager and gives every level node click commands that make it the current node and
 * open StoryModeBeginMessageBox. Starting sends StartStoryLevel, and a successful reply fires
 * FlyEvent and blocks further starts. FlyCommand then loads the level scene after delayTime
 * seconds and clears that block. SetCurrentNodeInfo keeps selectNode and
 * GameStateManager.SelectedLevelNode in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gravity.DataBinding;
using Gravity.DravoRo;
/// <summary>
/// 关卡开始界面
/// </summary>
public class LevelBeginViewModel : BindableMonoBehaviour
{
    private const string bindName = "LevelBeginViewModel";

    [SerializeField]
    private bool isDebug;

    private bool canStartLevel;
    private LevelNodeInfo selectNode;
    /// <summary>
    /// A counter used only as a pulse: EnterLevel increments it and then sets it back to 0.
    /// </summary>
    private int levelBeginButton;
    private ObservableList<RewardItemModel> rewardList;

    public float delayTime = 1.0f;

    private AnimatorTrigger flyEvent = new AnimatorTrigger();

    #region UI属性

    public int LevelBeginButton
    {
        get { return levelBeginButton; }
        set { SetProperty(ref levelBeginButton, value); }
    }

    public AnimatorTrigger FlyEvent
    {
        get { return flyEvent; }
        set { SetProperty(ref flyEvent, value); }
    }

    public bool CanStartLevel
    {
        get { return canStartLevel; }
        set { SetProperty(ref canStartLevel, value); }
    }

    public string LevelName
    {
        get { return selectNode.LevelName; }
    }

    public long BestScore
    {
        get { return selectNode.BestLevelScore; }
    }

    public string TaskIconName {
        get { return selectNode.NestLevelData.TaskTypeIconName; }
    }

    public string TaskDescription
    {
        get
        {
            // The number of stars already earned picks the target: 0 stars uses TargetValueA, 1
            // uses B, 2 uses C, and any other value returns the all-done message.
            if (CurrentStar == 0)
            {
                return string.Format(selectNode.NestLevelData.TaskTypeDescription, TargetValueA);
            }

            if (CurrentStar == 1)
            {
                return string.Format(selectNode.NestLevelData.TaskTypeDescription, TargetValueB);
            }

            if (CurrentStar == 2)
            {
                return string.Format(selectNode.NestLevelData.TaskTypeDescription, TargetValueC);
            }

            return "恭喜你!已完成所有挑战!";
        }
    }

    public int StoryUseHeart
    {
        get { return selectNode.NestLevelData.HeartCount; }
    }

    public int RecommandCapacity
    {
        get { return selectNode.NestLevelData.adviceAttack; }
    }

    public int TargetValueA
    {
        get { return selectNode.NestLevelData.TargetValueA; }
    }

    public int TargetValueB
    {
        get { return selectNode.NestLevelData.TargetValueB; }
    }

    public int TargetValueC
    {
        get { return selectNode.NestLevelData.TargetValueC; }
    }

    public long HistroyMaxScore
    {
        get { return selectNode.BestLevelScore; }
    }

    public int CurrentStar
    {
        // TaskDescription and TagetProgress treat this value as the number of stars earned.
        get { return selectNode.NestLevelStateMsg.BestStarLevel.GetHashCode(); }
    }

    public float TotalAttack
    {
        get
        {
            WeaponItemModel weapon = BagManager.Instance.CurrentWeaponItem;
            // An owned weapon uses its current attack plus evolve attack, and an unowned one uses
            // max attack plus max evolve attack; for example, 120 and 30 give 150.
            return weapon.IsOwnItem ? weapon.Attack + weapon.EvolveAttack : weapon.MaxAttack + weapon.MaxEvolveAttack;
        }
    }

    public float TagetProgress
    {
        get
        {
            // Gives the fraction of three stars, so 2 stars give about 0.667 and 3 give 1; values
            // outside 0 to 3 are clamped into 0 to 1.
            float target = Mathf.Clamp01(this.CurrentStar * 1.0f / 3.0f);
            return target;
        }
    } 

    public ObservableList<RewardItemModel> RewardList
    {
        get { return rewardList; }
        set { SetProperty(ref rewardList, value); }
    }

    #endregion

    #region 命令部分 

    public ICommand BackCommand { get; private set; }

    public ICommand StartStoryLevelCommand { get; private set; }

    public ICommand FlyCommand { get; private set; }

    public ICommand RelayCommand { get; private set; }

    #endregion

    #region 主要函数 


    void Start()
    {
        // CanStartLevel starts out true so that the first StartStoryLevel call goes through.
        CanStartLevel = true;
        LoadData();
        RegisterCommand();
        BindUtility.AddSource(this, bindName);
        // OnDestroy detaches this same handler.
        ClientService.Instance.ReplyStartStoryLevelEvent += OnReplyStartStoryLevelEvent;
    }

    void OnDestroy()
    {
        ClientService.Instance.ReplyStartStoryLevelEvent -= OnReplyStartStoryLevelEvent;
        BindUtility.RemoveSource(this);
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void LoadData()
    {
        rewardList = new ObservableList<RewardItemModel>();

        var gsm = GameStateManager.Instance;
        this.selectNode = gsm.SelectedLevelNode;

        foreach (var levelNode in gsm.LevelNodeList)
        {
            // Copies the loop node so that each lambda is bound to its own node.
            LevelNodeInfo node = levelNode;
            levelNode.ClickLevelNode = new RelayCommand(() => OnClickLevelNode(node));
            levelNode.ClickLockLevelNode = new RelayCommand(() => OnClickLockLevelNode(node));
        }

        // Applies the node already selected in GameStateManager; a null selection leaves
        // rewardList empty and selectNode null.
        SetCurrentNodeInfo(selectNode);
    }

    /// <summary>
    /// 命令绑定
    /// </summary>
    private void RegisterCommand()
    {
        BackCommand = new RelayCommand(BackPanel);
        // The lambda reads selectNode when the command runs, not when it is created, so it starts
        // whichever node is current at the press.
        StartStoryLevelCommand = new RelayCommand(() => EnterLevel(this.selectNode));
        FlyCommand = new RelayCommand(LoadGameScene);
        RelayCommand = new RelayCommand(OpenRelayAction);
    }

    /// <summary>
    /// 退出界面
    /// </summary>
    private void BackPanel()
    {
        PlayExitAudio();
        MessageBoxManager.Instance.Close("StoryModeBeginMessageBox", true);
    }

    /// <summary>
    ///  进入选中的关卡
    /// </summary> 
    /// <param name="currentNode"></param>
    private void EnterLevel(LevelNodeInfo currentNode)
    {
        PlayConfirmAudio();
        // Incrementing and then resetting the value lets bound listeners see a change, and the
        // counter is back at 0 for the next press.
        LevelBeginButton++;
        LevelBeginButton = 0;
        StartStoryLevel(currentNode);
    }

    private void OnClickLockLevelNode(LevelNodeInfo currentNode)
    {
        // Only locked nodes show the lock hint; unlocked nodes are handled by OnClickLevelNode.
        if (!currentNode.IsLock)
        {
            return;
        }
        ToastViewModel toast = InstanceManager.Instance.toast;
        string hintContent = GameDataSet.GetHintText("LockLevelNode_Desc");
        if (toast != null)
        {
            toast.ShowGeneralText(hintContent);
        }
    }

    private void OnClickLevelNode(LevelNodeInfo currentNode)
    {
        if (currentNode.IsLock)
        {
            Debug.LogError("Attempt to begin a locked level!");
            return;
        }
        if (GameDataManager.GetInstance())
        {
            GameDataManager.GetInstance().statisticData.levelModel = GameLevelModeType.StoryMode;
        }
        // Applies the same pulse as LevelBeginButton, here to the clicked node's own counter.
        currentNode.ClickNodeButton++;
        currentNode.ClickNodeButton = 0;
        SetCurrentNodeInfo(currentNode);
        EnterMessageBox("StoryModeBeginMessageBox");
    }

    private void EnterMessageBox(string messageBoxName)
    {
        PlayConfirmAudio();
        MessageBoxManager.Instance.Open(messageBoxName, new MessageBoxManager.MessageBoxArgs());
    }

    private void SetCurrentNodeInfo(LevelNodeInfo node)
    {
        if (node == null)
        {
            return;
        }

        this.selectNode = node;
        // Raises a change for every property at once, since most of them read through selectNode.
        this.NotifyAllPropertiesChanged();

        // Refills the list in place so that bindings keep the same instance.
        rewardList.Clear();
        rewardList.AddRange(node.RewardList);

        //通知玩家下次要进入的关卡select状态
        GameStateManager.Instance.SelectedLevelNode = node;
    }

    /// <summary>
    /// 开始挑战故事关卡
    /// </summary>
    private void StartStoryLevel(LevelNodeInfo currentNode)
    {
        if (ClientService.Instance == null)
        {
            return;
        }

        // Blocks another request while a successful start is waiting for DelayLoadScene to reset
        // the flag.
        if (!this.CanStartLevel)
        {
            return;
        }

        ClientService.Instance.ServerService.StartStoryLevel(currentNode.NestLevelData.LevelID);
    }

    /// <summary>
    /// 开始挑战关卡的回复
    /// </summary>
    /// <param name="result"></param>
    private void OnReplyStartStoryLevelEvent(LevelResult result)
    {
        if (result == LevelResult.Success)
        {
            // Success fires the fly trigger and disables starting, and DelayLoadScene sets
            // CanStartLevel back to true just before loading. Failure shows a message box for the
            // result instead.
            flyEvent.SetTrigger();
            CanStartLevel = false;
        }
        else
        {
            ScreenStates.PopLevelResultMessagebox(result);
        }
    }

    /// <summary>
    /// 打开角色接力界面
    /// </summary>
    private void OpenRelayAction()
    {
        InstanceManager.Instance.relay.OpenCharacterRelay();
    }

    /// <summary>
    ///  加载游戏关卡
    /// </summary>
    private void LoadGameScene()
    {
        string sceneName = selectNode.NestLevelData.SceneName;
        // Without a scene name nothing is loaded, and CanStartLevel keeps its current value.
        if (sceneName == null)
        {
            return;
        }
        StartCoroutine(DelayLoadScene(sceneName));
    }

    private IEnumerator DelayLoadScene(string sceneName)
    {
        // Waits delayTime seconds, 1 by default, before allowing starts again and loading the
        // scene.
        yield return new WaitForSeconds(this.delayTime);
        this.CanStartLevel = true;
        SceneLoaderManager.LoadScene(sceneName);
    }

    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

    #endregion
}
