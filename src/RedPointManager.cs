/*
 * Keeps counts of pending items that drive red-dot badges on UI icons. Serialized itemArray
 * entries map each base category to the observer nodes it feeds, and observerArray entries map
 * each observer to further observers that it passes changes on to. AddItem and RemoveItem record
 * distinct objects per category and push a +1 or -1 delta to that category's observers. Each
 * observer adds the delta to its count, sets its bound bool property to count > 0, and passes the
 * same delta to its next nodes. Awake must build the lookup dictionaries before any delta is
 * applied.
 */
using UnityEngine;
using System.Collections.Generic;
using Gravity.DataBinding;
using Gravity.DravoRo;

public class RedPointManager : BindableMonoBehaviour
{
    private const string BindName = "RedPointManager";
    /// <summary>
    /// 任务图标
    /// </summary>
    private bool missionIcon;
    /// <summary>
    /// 功勋图标
    /// </summary>
    private bool achievementIcon;
    /// <summary>
    /// vip图标
    /// </summary>
    private bool vipIcon;
    /// <summary>
    /// 每日奖励图标
    /// </summary>
    private bool dailyMissionIcon;

    /// <summary>
    /// 魂宠
    /// </summary>
    private bool petIcon;
    private bool petNormalBtn;
    private bool petAdvanceBtn;

    /// <summary>
    /// 能量转换
    /// </summary>
    private bool evolutionIcon;
    /// <summary>
    /// 角色
    /// </summary>
    private bool roleIcon;
    /// <summary>
    /// 符文
    /// </summary>
    private bool runeIcon;
    /// <summary>
    /// 武器
    /// </summary>
    private bool weaponIcon;

    /// <summary>
    /// 剧情关卡界面
    /// </summary>
    private bool storyLevelTreasureA;
    private bool storyLevelTreasureB;
    private bool storyLevelTreasureC;
    private bool storyLevelTabA;
    private bool storyLevelTabB;
    private bool storyLevelTabC;
    private bool storyLevelIcon;

    /// <summary>
    /// 时空宝箱界面
    /// </summary>
    private bool timeGachaboxIcon;
    /// <summary>
    /// 虚空界面
    /// </summary>
    private bool endlessIcon;
    /// <summary>
    /// 虚空排行界面
    /// </summary>
    private bool endlessRankIcon;

    /// <summary>
    /// 邮箱
    /// </summary>
    private bool mailIcon;

    /// <summary>
    /// Configured in the Inspector; one per base category, holding the distinct objects currently
    /// counted for it.
    /// </summary>
    [System.Serializable]
    public class RedNodeItem
    {
        public BaseNodeType category;
        public ObserverType[] observerNodes;

        /// <summary>
        /// Membership is tested with Contains, so an object counts once per category however often
        /// it is added.
        /// </summary>
        internal List<object> ownItemList = new List<object>();

        /// <summary>
        /// Sends the same delta to every listed observer; with no observers the change stays local
        /// to this category.
        /// </summary>
        public void NotifyObserverNode(int delta)
        {
            if (observerNodes == null) { return; }
            if (observerNodes.Length < 1) { return; }

            foreach (var observer in observerNodes)
            {
                RedPointManager.Instance.RefreshObserverNodes(observer, delta);
            }
        }
    }

    /// <summary>
    /// One node in the observer tree; count is the running total of deltas that have reached it.
    /// </summary>
    [System.Serializable]
    public class RedNodeObserverItem
    {
        public ObserverType observer;
        public ObserverType[] nextNodeItems;

        internal int count;

        /// <summary>
        /// Deltas cascade down the tree: if category X lists observer A and A lists B, adding one
        /// item to X raises both A and B by one.
        /// </summary>
        public void NotifyNextNode(int delta)
        {
            if (nextNodeItems == null) { return; }
            if (nextNodeItems.Length < 1) { return; }

            foreach (var nextObserver in nextNodeItems)
            {
                RedPointManager.Instance.RefreshObserverNodes(nextObserver, delta);
            }
        }
    }

    #region Property

    public RedNodeItem[] itemArray;
    public RedNodeObserverItem[] observerArray;

    private Dictionary<BaseNodeType, RedNodeItem> redNodeDic;
    private Dictionary<ObserverType, RedNodeObserverItem> observerDic;

    public bool MissionIcon
    {
        get { return missionIcon; }
        set { SetProperty(ref missionIcon, value); }
    }
    public bool AchievementIcon
    {
        get { return achievementIcon; }
        set { SetProperty(ref achievementIcon, value); }
    }
    public bool VipIcon
    {
        get { return vipIcon; }
        set { SetProperty(ref vipIcon, value); }
    }
    public bool DailyMissionIcon
    {
        get { return dailyMissionIcon; }
        set { SetProperty(ref dailyMissionIcon, value); }
    }
    public bool PetIcon
    {
        get { return petIcon; }
        set { SetProperty(ref petIcon, value); }
    }
    public bool PetNormalBtn
    {
        get { return petNormalBtn; }
        set { SetProperty(ref petNormalBtn, value); }
    }
    public bool PetAdvanceBtn
    {
        get { return petAdvanceBtn; }
        set { SetProperty(ref petAdvanceBtn, value); }
    }
    public bool EvolutionIcon
    {
        get { return evolutionIcon; }
        set { SetProperty(ref evolutionIcon, value); }
    }
    public bool RoleIcon
    {
        get { return roleIcon; }
        set { SetProperty(ref roleIcon, value); }
    }
    public bool RuneIcon
    {
        get { return runeIcon; }
        set { SetProperty(ref runeIcon, value); }
    }
    public bool WeaponIcon
    {
        get { return weaponIcon; }
        set { SetProperty(ref weaponIcon, value); }
    }
    public bool StoryLevelTreasureA
    {
        get { return storyLevelTreasureA; }
        set { SetProperty(ref storyLevelTreasureA, value); }
    }
    public bool StoryLevelTreasureB
    {
        get { return storyLevelTreasureB; }
        set { SetProperty(ref storyLevelTreasureB, value); }
    }
    public bool StoryLevelTreasureC
    {
        get { return storyLevelTreasureC; }
        set { SetProperty(ref storyLevelTreasureC, value); }
    }
    public bool StoryLevelTabA
    {
        get { return storyLevelTabA; }
        set { SetProperty(ref storyLevelTabA, value); }
    }
    public bool StoryLevelTabB
    {
        get { return storyLevelTabB; }
        set { SetProperty(ref storyLevelTabB, value); }
    }
    public bool StoryLevelTabC
    {
        get { return storyLevelTabC; }
        set { SetProperty(ref storyLevelTabC, value); }
    }
    public bool StoryLevelIcon
    {
        get { return storyLevelIcon; }
        set { SetProperty(ref storyLevelIcon, value); }
    }
    public bool TimeGachaboxIcon
    {
        get { return timeGachaboxIcon; }
        set { SetProperty(ref timeGachaboxIcon, value); }
    }
    public bool EndlessIcon
    {
        get { return endlessIcon; }
        set { SetProperty(ref endlessIcon, value); }
    }
    public bool EndlessRankIcon
    {
        get { return endlessRankIcon; }
        set { SetProperty(ref endlessRankIcon, value); }
    }
    public bool MailIcon
    {
        get { return mailIcon; }
        set { SetProperty(ref mailIcon, value); }
    }
    #endregion

    /// <summary>
    /// Finds the scene object on first access when Awake has not yet assigned it; returns null if
    /// none exists.
    /// </summary>
    public static RedPointManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<RedPointManager>();
            }
            return instance;
        }
    }

    private static RedPointManager instance;

    void Awake()
    {
        // Awake overwrites any instance found earlier by the Instance getter.
        instance = this;

        redNodeDic = new Dictionary<BaseNodeType, RedNodeItem>();
        foreach (var item in itemArray)
        {
            // Dictionary.Add throws on a repeated key, so each category and each observer must
            // appear once in its array.
            redNodeDic.Add(item.category, item);
        }

        observerDic = new Dictionary<ObserverType, RedNodeObserverItem>();
        foreach (var item in observerArray)
        {
            observerDic.Add(item.observer, item);
        }
    }

    void Start()
    {
        BindUtility.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        redNodeDic.Clear();
        observerDic.Clear();

        redNodeDic = null;
        observerDic = null;

        BindUtility.RemoveSource(this);
        instance = null;
    }

    public void AddItem(BaseNodeType category, object item)
    {
        // A call that arrives before Awake, for example through Instance finding the object early,
        // builds the dictionaries here first.
        if (redNodeDic == null)
        {
            Awake();
        }

        RedNodeItem nodeItem = null;
        // Categories missing from itemArray are ignored.
        if (!redNodeDic.TryGetValue(category, out nodeItem))
        {
            return;
        }

        // Duplicate adds return early, so the delta sent below is always +1.
        if (nodeItem.ownItemList.Contains(item))
        {
            return;
        }

        int oldCount = nodeItem.ownItemList.Count;

        nodeItem.ownItemList.Add(item);

        // The count difference is 1 after an add; in RemoveItem the same subtraction gives -1.
        int newCout = nodeItem.ownItemList.Count - oldCount;

        nodeItem.NotifyObserverNode(newCout);
    }

    public void RemoveItem(BaseNodeType category, object item)
    {
        // Unlike AddItem this does not call Awake, since without dictionaries there is nothing
        // recorded to remove.
        if (redNodeDic == null)
        {
            return;
        }

        RedNodeItem nodeItem = null;
        if (!redNodeDic.TryGetValue(category, out nodeItem))
        {
            return;
        }

        // Removing an object that was never added leaves all counts unchanged.
        if (!nodeItem.ownItemList.Contains(item))
        {
            return;
        }

        int oldCount = nodeItem.ownItemList.Count;

        nodeItem.ownItemList.Remove(item);

        int newCout = nodeItem.ownItemList.Count - oldCount;

        nodeItem.NotifyObserverNode(newCout);
    }

    private void RefreshObserverNodes(ObserverType observer, int delta)
    {
        RedNodeObserverItem item = null;

        if (!observerDic.TryGetValue(observer, out item))
        {
            return;
        }

        // Counts rise and fall with matching adds and removes, so a badge turns off only when
        // every item under it has been removed.
        item.count += delta;

        UpdateObserverPropertyChange(observer, item.count);

        item.NotifyNextNode(delta);
    }

    /// <summary>
    /// Updates a single observer without passing the delta on to its next nodes.
    /// </summary>
    private void RefreshObserverNodeItem(ObserverType observer, int delta)
    {
        RedNodeObserverItem item = null;

        if (!observerDic.TryGetValue(observer, out item))
        {
            return;
        }

        item.count += delta;

        UpdateObserverPropertyChange(observer, item.count);
    }

    /// <summary>
    /// Maps an observer to its bound badge flag; None, PetNormalBtn and PetAdvanceBtn have no case
    /// here, so nothing in this switch sets them.
    /// </summary>
    private void UpdateObserverPropertyChange(ObserverType observer, int count)
    {
        switch (observer)
        {
            case ObserverType.None:
                break;
            case ObserverType.MissionIcon:
                MissionIcon = count > 0;
                break;
            case ObserverType.AchievementIcon:
                AchievementIcon = count > 0;
                break;
            case ObserverType.VIPIcon:
                VipIcon = count > 0;
                break;
            case ObserverType.DailyRewardIcon:
                DailyMissionIcon = count > 0;
                break;
            case ObserverType.PetIcon:
                PetIcon = count > 0;
                break;
            case ObserverType.StoryLevelTreasureA:
                StoryLevelTreasureA = count > 0;
                break;
            case ObserverType.StoryLevelTreasureB:
                StoryLevelTreasureB = count > 0;
                break;
            case ObserverType.StoryLevelTreasureC:
                StoryLevelTreasureC = count > 0;
                break;
            case ObserverType.StoryLevelTabA:
                StoryLevelTabA = count > 0;
                break;
            case ObserverType.StoryLevelTabB:
                StoryLevelTabB = count > 0;
                break;
            case ObserverType.StoryLevelTabC:
                StoryLevelTabC = count > 0;
                break;
            case ObserverType.StoryLevelIcon:
                StoryLevelIcon = count > 0;
                break;
            case ObserverType.TimeGachaboxIcon:
                TimeGachaboxIcon = count > 0;
                break;
            case ObserverType.EndlessIcon:
                EndlessIcon = count > 0;
                break;
            case ObserverType.EndlessRankIcon:
                EndlessRankIcon = count > 0;
                break;
            case ObserverType.EvolutionIcon:
                EvolutionIcon = count > 0;
                break;
            case ObserverType.RuneIcon:
                RuneIcon = count > 0;
                break;
            case ObserverType.RoleIcon:
                RoleIcon = count > 0;
                break;
            case ObserverType.WeaponIcon:
                WeaponIcon = count > 0;
                break;
            case ObserverType.MailIcon:
                MailIcon = count > 0;
                break;
            default:
                break;
        }
    }
}
