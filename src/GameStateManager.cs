// GameStateManager: the player's progress as the menus show it, the state-side twin of BagManager (bound as
// "GameStateManager"). From the game tables and the server's state push it builds and keeps current the level
// nodes and chapter pages, the daily, activity and achievement missions, the chapter star treasures, the VIP
// tiers and the ads; from the online mailbox and friend list, the mail and friend rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Gravity.DataBinding;
using Gravity.DravoRo;
using Lidgren.Network;

public class GameStateManager : BindableObject
{
    private const string BindingName = "GameStateManager";

    private StateMessage stateMsg;
    private LevelNodeInfo selectedLevelNode;
    private MailItemModel selectedMailItem;
    private BeginGamePopItem popItemState;

    #region Properties

    /// <summary>
    /// 服务器推送的状态数据
    /// </summary>
    public StateMessage StateMsg { get { return stateMsg; } }

    /// <summary>
    /// 玩家选中(将要挑战)的关卡
    /// </summary>
    public LevelNodeInfo SelectedLevelNode
    {
        get { return selectedLevelNode; }
        set { SetProperty(ref selectedLevelNode, value); }
    }

    public ObservableList<LevelNodeInfo> LevelNodeList { get; private set; }
    public Dictionary<int, LevelNodeInfo> LevelNodeDic { get; private set; }
    public List<PageNodeInfo> PageNodeList { get; private set; }
    public Dictionary<int, PageNodeInfo> PageNodeDic { get; private set; }

    /// <summary>
    /// 最新解锁的章节; the page of the newest unlocked chapter sets itself when the unlock arrives.
    /// </summary>
    public PageNodeInfo NewUnlockPageNode { get; set; }

    /// <summary>
    /// 最新解锁的关卡, or null once every level is cleared.
    /// </summary>
    public LevelNodeInfo CurrentUnlockedLevelNode
    {
        get
        {
            LevelNodeInfo node;
            LevelNodeDic.TryGetValue(stateMsg.UnlockedLevels, out node);
            return node;
        }
    }

    /// <summary>
    /// The level and chapter whose unlock effect the level map played last.
    /// </summary>
    public int CurrentUnlockLevelID { get; set; }
    public int CurrentUnlockChapterID { get; set; }

    public ObservableList<DailyMissionsItemModel> DailyMissionsItemModelList { get; private set; }
    public Dictionary<int, ActivityMissionItemModel> ActivityMissionItemModelDic { get; private set; }
    public Dictionary<int, AchievementMissionItemModel> AchievementMissionItemDic { get; private set; }
    public Dictionary<int, AchievementActivityMissionItemModel> AchievementActivityMissionItemDic { get; private set; }
    public Dictionary<int, StarTreasureItemModel> StarTreasureItemDic { get; private set; }

    /// <summary>
    /// VIP 等级列表, in level order.
    /// </summary>
    public ObservableList<VipItemModel> VipItemModelList { get; private set; }
    public Dictionary<int, VipItemModel> VipItemModelDic { get; private set; }
    public Dictionary<string, AdvertisementItemModel> AdItemModelDic { get; private set; }

    public ObservableList<MailItemModel> SystemMailItemList { get; private set; }
    public ObservableList<MailItemModel> UserMailItemList { get; private set; }
    public Dictionary<int, MailItemModel> MailItemDic { get; private set; }

    /// <summary>
    /// 当前阅读的邮件
    /// </summary>
    public MailItemModel SelectedMailItem
    {
        get { return selectedMailItem; }
        set { SetProperty(ref selectedMailItem, value); }
    }

    public ObservableList<FriendItemModel> FriendItemList { get; private set; }
    public ObservableList<FriendNotificationItemModel> NotificationItemList { get; private set; }

    public bool IsPopVIPBundle { get; set; }
    public bool IsGetNoticeboard { get; set; }
    public int ClearLevelFailedCount { get; set; }

    #endregion

    #region Singleton

    private GameStateManager()
    {
    }

    public static GameStateManager Instance { get { return Nested.instance; } }

    private class Nested
    {
        static Nested()
        {
        }

        internal static readonly GameStateManager instance = new GameStateManager();
    }

    #endregion

    #region Public

    /// <summary>
    /// Builds the rows the tables define, then listens to the state message, so each row takes its
    /// server state as the push brings it. Missions of the day and VIP tiers are rows only once pushed.
    /// </summary>
    public void CreateInstance()
    {
        var dataSet = GameDataSet.Instance;
        stateMsg = new StateMessage();
        NewUnlockPageNode = null;

        LevelNodeList = new ObservableList<LevelNodeInfo>();
        LevelNodeDic = new Dictionary<int, LevelNodeInfo>();
        foreach (LevelData data in dataSet.levelDataDictionary.Values)
        {
            var node = new LevelNodeInfo(data);
            node.RewardList = RewardList(data.FixedRewards);
            LevelNodeList.Add(node);
            LevelNodeDic.Add(data.LevelID, node);
        }

        StarTreasureItemDic = dataSet.levelChapterStarItemDataDictionary.Values.ToDictionary(x => x.MissionID, x => new StarTreasureItemModel(x));

        PageNodeList = new List<PageNodeInfo>();
        PageNodeDic = new Dictionary<int, PageNodeInfo>();
        foreach (LevelChapterData data in dataSet.levelChapterDataDictionary.Values)
        {
            var page = new PageNodeInfo(data);
            page.UpdateStarTreasureItemList();
            PageNodeList.Add(page);
            PageNodeDic.Add(data.ChapterID, page);
        }

        // 任务的领取命令
        ActivityMissionItemModelDic = dataSet.activityMissionDataDictionary.Values.ToDictionary(x => x.MissionID, x => new ActivityMissionItemModel(x)
        {
            ClickGetRewardCommand = new RelayCommand(() => ClientService.Instance.ServerService.ClaimActivityMission(x.MissionID))
        });
        AchievementActivityMissionItemDic = dataSet.achievementActivityMissionDataDictionary.Values.ToDictionary(x => x.MissionID, x => new AchievementActivityMissionItemModel(x)
        {
            ClickGetRewardCommand = new RelayCommand(() => ClientService.Instance.ServerService.ClaimAchievementActivityMission(x.MissionID))
        });
        AchievementMissionItemDic = new Dictionary<int, AchievementMissionItemModel>();
        foreach (AchievementMissionData data in dataSet.achievementMissionDataDictionary.Values)
        {
            var item = new AchievementMissionItemModel(data);
            int missionID = data.MissionID;
            item.GetAwardCommand = new RelayCommand(() => ClientService.Instance.ServerService.ClaimArrestMission(missionID));
            item.GoToTaskMenu = item.NestWayItem.GotoCommand;
            AchievementMissionItemDic.Add(missionID, item);
        }

        AdItemModelDic = dataSet.advertisementItemDictionary.Keys.ToDictionary(x => x, x => new AdvertisementItemModel(x));
        DailyMissionsItemModelList = new ObservableList<DailyMissionsItemModel>();
        VipItemModelList = new ObservableList<VipItemModel>();
        VipItemModelDic = new Dictionary<int, VipItemModel>();

        SystemMailItemList = new ObservableList<MailItemModel>();
        UserMailItemList = new ObservableList<MailItemModel>();
        MailItemDic = new Dictionary<int, MailItemModel>();
        FriendItemList = new ObservableList<FriendItemModel>();
        NotificationItemList = new ObservableList<FriendNotificationItemModel>();

        stateMsg.LevelChapterStates.CollectionChanged += OnEntries<int, LevelChapterState>(SetChapterState);
        stateMsg.LevelStates.CollectionChanged += OnEntries<int, LevelState>((id, msg) => LevelNodeDic[id].SetLevelNodeInfoStateMsg(msg));
        stateMsg.DailyMissions.CollectionChanged += OnEntries<int, MissionMessage>(AddDailyMission, RemoveDailyMission);
        stateMsg.ActivityMissions.CollectionChanged += OnEntries<int, MissionMessage>((id, msg) => ActivityMissionItemModelDic[id].SetMissionMessage(msg));
        stateMsg.AchievementActivityMissions.CollectionChanged += OnEntries<int, MissionMessage>((id, msg) => AchievementActivityMissionItemDic[id].SetMissionMessage(msg));
        stateMsg.AchievementMissions.CollectionChanged += OnEntries<int, LevelMissionMessage>(SetAchievementMission);
        stateMsg.VipMissions.CollectionChanged += OnEntries<int, MissionMessage>(AddVipTier);
        stateMsg.AdItemStates.CollectionChanged += OnEntries<string, AdvertisementItemState>((id, msg) => AdItemModelDic[id].SetItemState(msg));

        ClientService.Instance.PushStateDataEvent += OnPushStateDataEvent;
        LocalServerService.Instance.MessageCreated += OnMessageCreated;

        BindUtility.AddSource(this, BindingName);
    }

    public void CleanInstance()
    {
        ClientService.Instance.PushStateDataEvent -= OnPushStateDataEvent;
        LocalServerService.Instance.MessageCreated -= OnMessageCreated;
        BindUtility.RemoveSource(this);
    }

    /// <summary>
    /// A level's best stars changed: the chapters' star treasures check again whether one can be claimed.
    /// </summary>
    public void UpdateUnlockLevelsStarCount()
    {
        foreach (PageNodeInfo page in PageNodeList)
        {
            page.UpdateChapterRedPoint();
        }
    }

    /// <summary>
    /// 开局弹窗: records that a pop-up was shown in this run of the game.
    /// </summary>
    public void AddPopItemState(BeginGamePopItem item)
    {
        popItemState |= item;
    }

    public bool CheckHasPoped(BeginGamePopItem item)
    {
        return (popItemState & item) != 0;
    }

    #endregion

    #region Server state

    private void OnPushStateDataEvent(NetBuffer buffer)
    {
        stateMsg.Deserialize(buffer);
        // The unlocked chapter comes before the chapter states in a push, so on the first one no page
        // listens yet to name itself the newest.
        if (NewUnlockPageNode == null)
        {
            PageNodeInfo page;
            PageNodeDic.TryGetValue(stateMsg.UnlockedLevelChapters, out page);
            NewUnlockPageNode = page;
        }
    }

    private void SetChapterState(int chapterID, LevelChapterState msg)
    {
        PageNodeDic[chapterID].SetLevelChapterStateMsg(msg);
        foreach (StarTreasureItemModel treasure in StarTreasureItemDic.Values)
        {
            if (treasure.NestStarItemData.ChapterID == chapterID)
            {
                treasure.SetLevelChapterState(msg);
            }
        }
    }

    private void AddDailyMission(int key, MissionMessage msg)
    {
        var item = new DailyMissionsItemModel(msg);
        item.GetAwardCommand = new RelayCommand(() => ClientService.Instance.ServerService.ClaimDailyMission(msg.MissionID));
        item.GoToTaskMenu = item.NestWayItem.GotoCommand;
        DailyMissionsItemModelList.Add(item);
        DailyMissionsItemModelList.Sort();
    }

    /// <summary>
    /// The day's missions are replaced when the day changes.
    /// </summary>
    private void RemoveDailyMission(int key, MissionMessage msg)
    {
        var item = DailyMissionsItemModelList.First(x => x.NestMissionMsg == msg);
        DailyMissionsItemModelList.Remove(item);
        RedPointUtility.RemoveItem(BaseNodeType.DailyMissionItem, item);
    }

    private void SetAchievementMission(int missionID, LevelMissionMessage msg)
    {
        var item = AchievementMissionItemDic[missionID];
        item.SetAchievementMissionItemModelMsg(msg);
        item.UpdateAwardData();
    }

    /// <summary>
    /// A tier's mission carries its VIP level.
    /// </summary>
    private void AddVipTier(int vipLevel, MissionMessage msg)
    {
        var item = new VipItemModel(GameDataSet.Instance.GetVipData(vipLevel));
        item.SetVIPItemModelMsg(msg);
        VipItemModelDic[vipLevel] = item;
        VipItemModelList.Add(item);
        VipItemModelList.Sort();
    }

    #endregion

    #region Mail and friends

    /// <summary>
    /// Online, the server's mailbox and friend list are created at the login and filled by its pushes;
    /// offline there are none.
    /// </summary>
    private void OnMessageCreated()
    {
        var server = LocalServerService.Instance;
        server.MailboxMessage.Inbox.CollectionChanged += OnEntries<int, MailMessage>(AddMail, RemoveMail);
        server.SocialMessage.Friends.CollectionChanged += OnEntries<int, Friend>(
            (id, friend) => FriendItemList.Add(new FriendItemModel(friend)),
            (id, friend) => FriendItemList.Remove(FriendItemList.First(x => x.UserID == friend.UserID)));
        server.SocialMessage.FriendNotifications.CollectionChanged += OnEntries<int, FriendNotification>(
            (id, notification) => NotificationItemList.Add(new FriendNotificationItemModel(notification)),
            (id, notification) => NotificationItemList.Remove(NotificationItemList.First(x => x.NestNotification == notification)));
    }

    private void AddMail(int mailID, MailMessage msg)
    {
        var item = new MailItemModel(msg, mailID);
        // 阅读邮件
        item.ReadMailCommand = new RelayCommand(() =>
        {
            SelectedMailItem = item;
            item.ReadMail();
        });
        MailItemDic.Add(mailID, item);
        var list = msg.Type == MailType.User ? UserMailItemList : SystemMailItemList;
        list.Add(item);
        list.Sort();
    }

    private void RemoveMail(int mailID, MailMessage msg)
    {
        var item = MailItemDic[mailID];
        MailItemDic.Remove(mailID);
        SystemMailItemList.Remove(item);
        UserMailItemList.Remove(item);
        item.RemoveMailItem();
    }

    #endregion

    /// <summary>
    /// A handler of a dictionary's changes: added runs for each entry it gains, removed for each it loses.
    /// </summary>
    private static Action<object, NotifyCollectionChangedEventArgs> OnEntries<K, V>(Action<K, V> added, Action<K, V> removed = null)
    {
        return (sender, args) =>
        {
            if (args.OldItems != null && removed != null)
            {
                foreach (KeyValuePair<K, V> entry in args.OldItems)
                {
                    removed(entry.Key, entry.Value);
                }
            }
            if (args.NewItems != null)
            {
                foreach (KeyValuePair<K, V> entry in args.NewItems)
                {
                    added(entry.Key, entry.Value);
                }
            }
        };
    }

    private static ObservableList<RewardItemModel> RewardList(List<Reward> rewards)
    {
        var list = new ObservableList<RewardItemModel>();
        foreach (Reward reward in rewards)
        {
            var item = new RewardItemModel();
            item.SetRewardItemInfo(reward.ItemType, reward.ItemID, reward.Amount);
            list.Add(item);
        }
        return list;
    }
}
