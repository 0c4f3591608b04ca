/*
 * Holds two mutually exclusive tab flags for a task screen and exposes one command per tab that
 * switches between them. Start creates the commands, registers the object as a binding source and
 * ends with the second tab active.
 */
using Gravity.DataBinding;

public class GameTaskViewModel : Gravity.DataBinding.BindableMonoBehaviour
{
    #region PRIVATE MEMBERS
    /// <summary>
    /// 每日任务和趣味委托相关ViewModel
    /// </summary>
    private const string GameTaskViewModelString = "GameDailyAndMeanLineTaskViewModel";
    private bool dailyTaskEnable;
    private bool meanLineTaskEnable;
    #endregion

    #region PROPERTY

    public bool DailyTaskEnable
    {
        get { return dailyTaskEnable; }
        set { SetProperty(ref dailyTaskEnable, value, "DailyTaskEnable"); }
    }

    public bool MeanLineTaskEnable
    {
        get { return meanLineTaskEnable; }
        set { SetProperty(ref meanLineTaskEnable, value, "MeanLineTaskEnable"); }
    }
    #region 交互指令

    /// <summary>
    /// 每日任务按钮指令
    /// </summary>
    public ICommand OpenDailyTaskCommand { get; private set; }

    /// <summary>
    ///趣味委托按钮指令
    /// </summary>
    public ICommand OpenMeanLineTaskICommand { get; private set; }
    #endregion
    #endregion

    #region UNITY FUNCTION
    void Start()
    {
        GameDataManager gameDM = GameDataManager.GetInstance();

        OpenDailyTaskCommand = new RelayCommand(OpenDailyTask);
        OpenMeanLineTaskICommand = new RelayCommand(OpenMeanLineTask);

        // The daily tab is set first and the second tab after registration, so once Start finishes
        // DailyTaskEnable is false and MeanLineTaskEnable is true.
        OpenDailyTask();
        BindingManager bindMgr = BindingManager.Instance;
        // Registration is skipped when no BindingManager exists; removal in OnDestroy is guarded
        // the same way.
        if (bindMgr != null)
        {
            bindMgr.AddSource(this, GameTaskViewModelString);
        }
        OpenMeanLineTask();
    }

    void OnDestroy()
    {
        BindingManager bindMgr = BindingManager.Instance;
        if (bindMgr != null)
        {
            bindMgr.RemoveSource(this);
        }
    }
    #endregion

    #region 界面按键

    /// <summary>
    /// 进入界面相关逻辑操作
    /// </summary>
    void EnterTaskPanel() { }

    /// <summary>
    /// 退出界面相关逻辑操作
    /// </summary>
    void ExitTaskPanel() { }

    #region 切换任务界面按钮调用 设置List及各个标签的指数

    /// <summary>
    /// Each switch writes both flags, so exactly one tab is enabled after either command runs.
    /// </summary>
    void OpenDailyTask()
    {
        DailyTaskEnable = true;
        MeanLineTaskEnable = false;
    }
    void OpenMeanLineTask()
    {
        DailyTaskEnable = false;
        MeanLineTaskEnable = true;
    }
    #endregion
    #endregion
}
