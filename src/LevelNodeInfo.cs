using Gravity.DravoRo;
using Gravity.DataBinding;

/// <summary>
/// 每个Level的NodeInfo模型数据
/// </summary>
public class LevelNodeInfo : BindableObject {
    /// <summary>
    /// 从服务器端获取的玩家关卡数据
    /// </summary>
    private LevelState nestLevelStateMsg;
    /// <summary>
    /// 从本地配置表获取的关卡数据
    /// </summary>
    private LevelData nestLevelData;
    /// <summary>
    /// 从本地配置表获取的关卡KPI数据
    /// </summary>
    private KPIConfig nestKPIConfig;
    /// <summary>
    /// 上一次挑战时的最好星级数
    /// </summary>
    private int lastBestStarNumber;
    /// <summary>
    /// 星级变化数据
    /// </summary>
    private int addBestStarNumber;
    /// <summary>
    /// 奖励道具列表
    /// </summary>
    private ObservableList<RewardItemModel> rewardList;

    /// <summary>
    /// 点击LevelNode关卡选择界面
    /// </summary>
    private ICommand clickLevelNode;
    /// <summary>
    /// 点击锁住的LevelNode关卡选择界面
    /// </summary>
    private ICommand clickLockLevelNode;
    /// <summary>
    /// 是否播放解锁特效
    /// </summary>
    private bool playUnlockFx = false;
    /// <summary>
    /// 是否播放最近挑战关卡特效
    /// </summary>
    private bool playLatestLevelFx = false;

    /// <summary>
    /// 玩家点击关卡界面的按钮类型
    /// 0-NodeInfoButton, 1-ItemButton, 2-BossButton
    /// </summary>
    private int clickNodeButton;

    private SelectState currentState;

    public LevelNodeInfo(LevelData levelData) {
        nestLevelData = levelData;
        nestLevelStateMsg = new LevelState();
        GameDataSet gameDataSet = GameDataSet.Instance;
        nestKPIConfig = gameDataSet.GetKPIConfigData(nestLevelData.TaskType);
        // The new LevelState has no server data yet, so this takes its default star value;
        // SetLevelNodeInfoStateMsg resets it.
        lastBestStarNumber = (int)nestLevelStateMsg.BestStarLevel;
    }

    /// <summary>
    /// 当前关卡选择界面节点状态
    /// </summary>
    public SelectState CurrentState {
        // The getter ignores the stored currentState and always derives the state from the lock;
        // the setter only raises a notification.
        get {
            if (IsLock) {
                return SelectState.Lock;
            }
            return SelectState.Normal;
        }
        set { SetProperty(ref currentState, value); }
    }

    /// <summary>
    /// 玩家点击关卡界面的按钮类型
    /// 0-NodeInfoButton, 1-ItemButton, 2-BossButton
    /// </summary>
    public int ClickNodeButton {
        get { return clickNodeButton; }
        set { SetProperty(ref clickNodeButton, value); }
    }

    /// <summary>
    /// 从服务器端获取的玩家关卡数据
    /// </summary>
    public LevelState NestLevelStateMsg {
        get { return nestLevelStateMsg; } 
    }

    /// <summary>
    /// 从本地配置表获取的关卡数据
    /// </summary>
    public LevelData NestLevelData {
        get { return nestLevelData; }
    }

    /// <summary>
    /// 从本地配置表获取的关卡KPI数据
    /// </summary>
    public KPIConfig NestKPIConfig {
        get { return nestKPIConfig; }
    }
    /// <summary>
    ///  获取关卡Id
    /// </summary>
    public int NodeId {
        get { return nestLevelData.LevelID; }
    }

    /// <summary>
    /// 获取关卡Id
    /// </summary>
    public int NodeNo {
        // Same value as NodeId.
        get { return nestLevelData.LevelID; }
    }

    /// <summary>
    /// 章节Id
    /// </summary>
    public int ChapterID {
        get { return nestLevelData.ChapterID; }
    }


    /// <summary>
    /// 获取集名称
    /// </summary>
    public string NodeName {
        get { return string.Format("{0}", nestLevelData.LevelID); }
    }

    public string LevelName {
        get { return string.Format("第{0}集", nestLevelData.LevelID); }
    }

    public string HintFxName {
        get { return "PointHint"; }
    }

    public string OpenFxName {
        get { return "PointOpen"; }
    }

    /// <summary>
    /// 每个关卡已挑战次数
    /// </summary>
    public int ChallengeCount {
        get { return nestLevelStateMsg.ChallengeCount; }
    }

    /// <summary>
    /// 当前关卡的推荐战力
    /// </summary>
    public int RecommendTip {
        get { return nestLevelData.adviceAttack; }
    }

    /// <summary>
    /// 奖励
    /// </summary>
    public ObservableList<RewardItemModel> RewardList {
        get { return rewardList; }
        set { SetProperty(ref rewardList, value); }
    }

    /// <summary>
    /// 是否锁住
    /// </summary>
    public bool IsLock {
        // Locked when the level ID is greater than the server's unlocked count, so IDs are treated
        // as 1-based and sequential.
        get { return GameStateManager.Instance.StateMsg.UnlockedLevels < NodeId; }
    }

    /// <summary>
    /// 获取关卡星数
    /// </summary>
    public int NodeStarNumber {
        get { return (int)nestLevelStateMsg.BestStarLevel; }
    }

    /// <summary>
    /// 获取上一次挑战关卡星数
    /// </summary>
    public int LastStarNumber {
        get { return (int)nestLevelStateMsg.LastStarLevel; }
    }

    /// <summary>
    /// 是否是完美通关
    /// </summary>
    public bool IsPerfect {
        get { return nestLevelStateMsg.BestStarLevel == LevelStarNumber.Three; }
    }
    /// <summary>
    /// 点击LevelNode关卡选择界面
    /// </summary>
    public ICommand ClickLevelNode {
        get { return clickLevelNode; }
        set { SetProperty(ref clickLevelNode, value); }
    }

    /// <summary>
    /// 点击锁住的LevelNode关卡选择界面
    /// </summary>
    public ICommand ClickLockLevelNode {
        get { return clickLockLevelNode; }
        set { SetProperty(ref clickLockLevelNode, value); }
    }

    /// <summary>
    /// 是否是Boss关卡
    /// </summary>
    public bool IsBossLevel {
        get { return nestLevelData.levelCategory == LevelCategory.Boss; }
    }

    /// <summary>
    /// 是否播放解锁特效
    /// </summary>
    public bool PlayUnlockFx {
        get { return playUnlockFx; }
        set { SetProperty(ref playUnlockFx, value); }
    }
    /// <summary>
    /// 是否播放最近挑战关卡特效
    /// </summary>
    public bool PlayLatestLevelFx {
        get { return playLatestLevelFx; }
        set { SetProperty(ref playLatestLevelFx, value); }
    }

    /// <summary>
    /// 上一次挑战时的最好星级数
    /// </summary>
    public int LastBestStarNumber {
        get { return lastBestStarNumber; }
        // A plain field set with no notification; bindings are not told when it changes.
        set { lastBestStarNumber = value; }
    }
    /// <summary>
    /// 星级变化数据
    /// </summary>
    public int AddBestStarNumber {
        get { return addBestStarNumber; }
        set { SetProperty(ref addBestStarNumber, value); }
    }

    /// <summary>
    /// 关卡最高分
    /// </summary>
    public long BestLevelScore {
        get { return nestLevelStateMsg.BestScore; }
    }

    /// <summary>
    /// 设置关卡界面数据模型对象当前挑战的关卡的状态信息
    /// </summary>
    /// <param name="msg">关卡状态</param>
    public void SetLevelNodeInfoStateMsg(LevelState msg) {
        // A null message is ignored and the previous state is kept.
        if (msg == null) {
            return;
        }
        nestLevelStateMsg = msg;
        // The baseline star count is taken before subscribing, so later BestStarLevel changes can
        // be compared against it.
        lastBestStarNumber = (int)nestLevelStateMsg.BestStarLevel;
        // Each call adds a handler and never removes the one on the previous message.
        nestLevelStateMsg.PropertyChanged += nestLevelStateMsg_PropertyChanged;
    }

    private void nestLevelStateMsg_PropertyChanged(object obj, string propertyName) {
        switch (propertyName) {
            case "BestStarLevel":     
                // Sets the star delta as the gain over the saved baseline and asks the state manager
                // to recount stars across unlocked levels.
                AddBestStarNumber = (int)nestLevelStateMsg.BestStarLevel - lastBestStarNumber;
                NotifyPropertyChanged("NodeStarNumber");
                GameStateManager.Instance.UpdateUnlockLevelsStarCount();
                break;
            case "LastStarLevel":
                NotifyPropertyChanged("LastStarNumber");
                break;
            case "ChallengeCount":
                NotifyPropertyChanged("ChallengeCount");
                break;
        }
    }
}
