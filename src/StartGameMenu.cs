/*
 * Start-screen controller. It fills a MissionInfo with fixed text and scores and registers that
 * object and itself with BindingManager under MissionInfo and StartGameMenu. It also hooks enter
 * and exit callbacks for the StartGameMenu screen state. Entering the state instantiates the
 * prefab at characterIndex under characterNode, and exiting destroys that instance. BackCommand
 * changes to MainMenu and PlayCommand calls StartRace.
 */
using Gravity.DataBinding;
using UnityEngine;

/// <summary>
/// 开始提示界面
/// </summary>
public class StartGameMenu : MonoBehaviour
{
    /// <summary>
    /// 任务信息实例
    /// </summary>
    public MissionInfo missionInfo;
    public GameObject[] characterPrefabs;
    public Transform characterNode;

    private GameObject currentCharacter;
    /// <summary>
    /// Never changed here, so EnterMenu always uses the first prefab, and characterPrefabs needs at
    /// least one entry.
    /// </summary>
    private int characterIndex;

    public ICommand PlayCommand
    {
        get;
        private set;
    }

    public ICommand BackCommand
    {
        get;
        private set;
    }

    //------------------------------------函数-------------------------------------

    void Start()
    {
        // LoadData runs before registration so the binding manager receives the filled
        // MissionInfo; it replaces any missionInfo assigned in the inspector.
        LoadData();

        PlayCommand = new RelayCommand(StartRace);
        BackCommand = new RelayCommand(Back);

        var mgr = BindingManager.Instance;
        mgr.AddSource(missionInfo, "MissionInfo");
        mgr.AddSource(this, "StartGameMenu");

        var stateMgr = ScreenManagerEx.Instance;
        stateMgr.RegisterStateEvent("StartGameMenu", EnterMenu, ExitMenu);
    }

    

    /// <summary>
    /// Each removal or unregistration is skipped when its manager's Instance returns null.
    /// </summary>
    void OnDestroy()
    {
        var bindingMgr = BindingManager.Instance;
        if(bindingMgr!=null)
        {
            bindingMgr.RemoveSource(missionInfo);
            bindingMgr.RemoveSource(this);
        }

        var stateMgr = ScreenManagerEx.Instance;
        if (stateMgr != null)
        {
            stateMgr.UnregisterStateEvent("StartGameMenu", EnterMenu, ExitMenu);
        }
    }

    void LoadData()
    {
        missionInfo = new MissionInfo();

        missionInfo.Mission = "LEVEL 20 Minion Beach";
        missionInfo.Description = "Collect 200 Bananas without\n the Fluffy Unicorn";
        missionInfo.GoalIcon = "angry-birds";
        missionInfo.ScoreA = 200;
        missionInfo.ScoreB = 400;
        missionInfo.ScoreC = 600;
    }

    /// <summary>
    /// Each enter creates a new instance and each exit destroys only the latest one, so enters and
    /// exits must alternate; two enters in a row leave the first instance alive.
    /// </summary>
    void EnterMenu()
    {
        currentCharacter = Instantiate(characterPrefabs[characterIndex]);
        currentCharacter.transform.SetParent(characterNode, false);
        currentCharacter.transform.localPosition = Vector3.zero;
    }

    void ExitMenu()
    {
        Destroy(currentCharacter);
    }

    void Back()
    {
        ScreenManagerEx.Instance.ChangeState("MainMenu");
    }

    void StartRace()
    {
    }
}
