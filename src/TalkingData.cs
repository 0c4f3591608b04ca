/*
 * Bindable view models for a chapter map, a mail list, menu hints, minions, missions, the player
 * profile and question rewards, built on Gravity.DataBinding.BindableObject so UI bindings follow
 * property changes. PageNodeInfo combines three sources: static LevelChapterData given at
 * construction, a live LevelChapterState attached later by SetLevelChapterStateMsg, and shared
 * progress read from the GameStateManager singleton. From these it derives lock, star and reward
 * state. Its star-treasure list must be filled by UpdateStarTreasureItemList before CanGetReward
 * can report true or ChapterStarCountFormat can show a nonzero total. MailItemModel turns a
 * MailMessage's rewards into RewardItemModel entries and registers itself with RedPointUtility,
 * leaving it when the mail becomes Read or is removed. The other classes mostly hold bindable
 * values set from outside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View model for one chapter node. The parameterless constructor leaves the chapter data unset,
/// while the other constructor stores it; both create the two click commands and an empty treasure
/// list.
/// </summary>
public class PageNodeInfo : Gravity.DataBinding.BindableObject
{
    private Gravity.DravoRo.LevelChapterData nestLevelChapterData;
    /// <summary>
    /// Star-treasure entries that belong to this chapter, filled by UpdateStarTreasureItemList.
    /// CanGetReward scans them and OpenTreasureBoxDetail hands them to the treasure view.
    /// </summary>
    private List<StarTreasureItemModel> starTreasureItemList;
    /// <summary>
    /// Stays null until SetLevelChapterStateMsg runs. ChapterStarCountFormat checks for null, but
    /// OpenTreasureBox reads it directly, so it needs the message attached first.
    /// </summary>
    private Gravity.DravoRo.LevelChapterState nestMsg;
    /// <summary>
    /// Cached singleton used for unlock progress, the page node list, the level name lookup and the
    /// newly unlocked node.
    /// </summary>
    private GameStateManager gsm;
    private int count;
    /// <summary>
    /// Highest TargetStarNumber among this chapter's star treasures and the denominator shown by
    /// ChapterStarCountFormat; it stays 0 until UpdateStarTreasureItemList finds a match.
    /// </summary>
    private int maxStarCount;
    private bool isSelect;
    BoolUnityEvent unlockEvent = new BoolUnityEvent();
    private Gravity.DataBinding.ICommand selectCommand;
    private bool isLevelChapterUnlock;
    private bool isPlayUnlockFx;
    private Gravity.DravoRo.SelectState currentState;

    BoolUnityEvent canGetRewardEvent = new BoolUnityEvent();
 

    #region constructor
    public PageNodeInfo()
    {
        gsm = GameStateManager.Instance;
        ClickUnlockCommand = new Gravity.DataBinding.RelayCommand(ClickUnlock);
        starTreasureItemList = new List<StarTreasureItemModel>();
        ClickLockedCommand = new Gravity.DataBinding.RelayCommand(ClickLockedChapter);
    }

    public PageNodeInfo(Gravity.DravoRo.LevelChapterData data)
    {
        this.nestLevelChapterData = data;
        gsm = GameStateManager.Instance;
        ClickUnlockCommand = new Gravity.DataBinding.RelayCommand(ClickUnlock);
        starTreasureItemList = new List<StarTreasureItemModel>();
        ClickLockedCommand = new Gravity.DataBinding.RelayCommand(ClickLockedChapter);
    }

    #endregion


    #region Properties

    public Gravity.DravoRo.SelectState CurrentState
    {
        get
        {
            // Lock is derived from the global unlock progress on every read; an unlocked chapter
            // reads Select while IsSelect is true, otherwise Normal.
            if (!IsUnlock)
            {
                return Gravity.DravoRo.SelectState.Lock;
            }
            return isSelect ? Gravity.DravoRo.SelectState.Select : Gravity.DravoRo.SelectState.Normal;
        }
        set
        {
            SetProperty(ref currentState, value);
        }
    }

    public bool IsPlayUnlockFx
    {
        get
        {
            return isPlayUnlockFx;
        }

        set
        {
            SetProperty(ref isPlayUnlockFx, value);
        }
    }

    public Gravity.DravoRo.LevelChapterData NestLevelChapterData
    {
        get
        {
            return nestLevelChapterData;
        }
    }

    public Gravity.DravoRo.LevelChapterState NestMsg
    {
        get
        {
            return nestMsg;
        }
    }

    public int ChapterID
    {
        get
        {
            return nestLevelChapterData.ChapterID;
        }
    }

    public string ChapterName
    {
        get
        {
            return nestLevelChapterData.ChapterName;
        }

    }

    public string TitleIconName
    {
        get
        {
            return nestLevelChapterData.TitleIconName;
        }

    }

    /// <summary>
    /// Plain field with no change notification, unlike most settable properties here.
    /// </summary>
    public int Count
    {
        get
        {
            return count;
        }

        set
        {
            count = value;
        }
    }

    /// <summary>
    /// Snapshot taken by SetLevelChapterStateMsg with the same test as IsUnlock; this class does
    /// not refresh it when progress changes later.
    /// </summary>
    public bool IsLevelChapterUnlock
    {
        get
        {
            return isLevelChapterUnlock;
        }

        set
        {
            SetProperty(ref isLevelChapterUnlock, value);
        }
    }

    /// <summary>
    /// Read live on every access: chapters numbered up to UnlockedLevelChapters are open, so with 3
    /// unlocked, chapter 3 is open and chapter 4 is not.
    /// </summary>
    public bool IsUnlock
    {
        get
        {
            return gsm.StateMsg.UnlockedLevelChapters >= ChapterID;
        }
    }

    public bool IsSelect
    {
        get
        {
            return isSelect;
        }

        set
        {
            // CurrentState is derived from isSelect, so every change raises it again.
            if (SetProperty(ref isSelect, value))
            {
                NotifyPropertyChanged("CurrentState");
            }
        }
    }

    public string ChapterStarCountFormat
    {
        get
        {
            // format: starNumber/total
            if (null == nestMsg)
            {
                // Before a state message is attached, the earned count shows as 0, e.g. "0/15"
                // when maxStarCount is 15.
                return string.Format("{0}/{1}", 0, maxStarCount);
            }
            return string.Format("{0}/{1}", nestMsg.LevelChapterStarNumber, maxStarCount);
        }
    }

    public string UnlockInfo
    {
        get
        {
            // Appends a fixed suffix to the chapter's required star count.
            return string.Format("{0}星解锁", nestLevelChapterData.UnlockStarNumber);
        }
    }

    /// <summary>
    /// Only chapter IDs from 2 up to PageNodeList.Count show the player's total LevelStarAmount
    /// against the requirement. Chapter 1 and IDs beyond the list show 0 earned; e.g. with 5 nodes,
    /// chapter 6 always shows 0. The color tag is Unity UI rich text markup.
    /// </summary>
    public string StarNumberFormat
    {
        get
        {
            if (ChapterID > 1 && ChapterID <= gsm.PageNodeList.Count)
            {
                // star number
                int starNumber = gsm.StateMsg.LevelStarAmount;
                return string.Format("<color=red>{0}</color>/{1}", starNumber, nestLevelChapterData.UnlockStarNumber);
            }
            return string.Format("<color=red>{0}</color>/{1}", 0, nestLevelChapterData.UnlockStarNumber);
        }
    }

    /// <summary>
    /// True as soon as one treasure in this chapter has reached its target and has not been claimed
    /// yet; an empty list gives false.
    /// </summary>
    public bool CanGetReward
    {
        get
        {
            foreach (var starTResureItem in starTreasureItemList)
            {
                if (starTResureItem.CanGetAward && !starTResureItem.IsGetedAward)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// nestMsg_PropertyChanged invokes this with the current CanGetReward after star or claim
    /// changes. Replacing it through the setter leaves listeners of the old event behind.
    /// </summary>
    public BoolUnityEvent CanGetRewardEvent
    {
        get
        {
            return canGetRewardEvent;
        }
        set
        {
            SetProperty(ref canGetRewardEvent, value);
        }
    }

    public BoolUnityEvent UnlockEvent
    {
        get
        {
            return unlockEvent;
        }

        set
        {
            SetProperty(ref unlockEvent, value);
        }
    }

    /// <summary>
    /// True only when all three flags LevelA, LevelB and LevelC are set in ClaimState; if any one
    /// is missing, the result is false.
    /// </summary>
    public bool OpenTreasureBox
    {
        get
        {
            return (nestMsg.ClaimState & Gravity.DravoRo.ClaimLevelChapterRewardFlag.LevelA) != Gravity.DravoRo.ClaimLevelChapterRewardFlag.None &&
                (nestMsg.ClaimState & Gravity.DravoRo.ClaimLevelChapterRewardFlag.LevelB) != Gravity.DravoRo.ClaimLevelChapterRewardFlag.None &&
                (nestMsg.ClaimState & Gravity.DravoRo.ClaimLevelChapterRewardFlag.LevelC) != Gravity.DravoRo.ClaimLevelChapterRewardFlag.None;
        }
    }

    public bool IsNeedCostUnlock
    {      
        get
        {
            return false;
        }
    }
    public Gravity.DataBinding.ICommand SelectCommand
    {
        get
        {
            return selectCommand;
        }

        set
        {
            SetProperty(ref selectCommand, value);
        }
    }

    public Gravity.DataBinding.ICommand ClickUnlockCommand
    {
        get;
        private set;
    }

    public Gravity.DataBinding.ICommand ClickLockedCommand
    {
        get;
        private set;
    }
    #endregion

    #region public function
    /// <summary>
    /// Attaches the live chapter state, subscribes to change events on both it and the global state
    /// message, and records the unlock snapshot. Each call adds another handler to both events.
    /// </summary>
    public void SetLevelChapterStateMsg(Gravity.DravoRo.LevelChapterState msg)
    {
        nestMsg = msg;
        nestMsg.PropertyChanged += nestMsg_PropertyChanged;
        gsm.StateMsg.PropertyChanged += StateMsg_PropertyChanged;
        IsLevelChapterUnlock = gsm.StateMsg.UnlockedLevelChapters >= ChapterID;
    }
    #endregion

    #region private function

    /// <summary>
    /// Relays changes of the nested state as notifications on this object's derived properties. It
    /// then pushes the current CanGetReward value to CanGetRewardEvent listeners, which do not
    /// depend on property bindings.
    /// </summary>
    void nestMsg_PropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "LevelChapterStarNumber")
        {
            NotifyPropertyChanged("ChapterStarCountFormat");
            NotifyPropertyChanged("CanGetReward");
            CanGetRewardEvent.Invoke(CanGetReward);
        }
        else if (propertyName == "ClaimState")
        {
            // Set red point hint display state
            NotifyPropertyChanged("CanGetReward");
            NotifyPropertyChanged("OpenTreasureBox");
            CanGetRewardEvent.Invoke(CanGetReward);
        }
    }

    /// <summary>
    /// Marks this node as the newly unlocked one only when the unlock count equals its ID exactly.
    /// For example, going from 3 to 4 flags chapter 4 and not chapters 1 to 3.
    /// </summary>
    void StateMsg_PropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "UnlockedLevelChapters")
        {
            if (gsm.StateMsg.UnlockedLevelChapters == ChapterID)
            {
                gsm.NewUnlockPageNode = this;
            }
        }
    }

    /// <summary>
    /// Collects entries of StarTreasureItemDic whose data carries this ChapterID and keeps the
    /// largest TargetStarNumber in maxStarCount; targets 10, 20 and 30 give 30. It appends without
    /// clearing, so each call adds the matches again. The local gsm shadows the field with the same
    /// singleton.
    /// </summary>
    public void UpdateStarTreasureItemList()
    {
        var gsm = GameStateManager.Instance;
        foreach (var item in gsm.StarTreasureItemDic)
        {
            if (item.Value.NestStarItemData.ChapterID == ChapterID)
            {
                starTreasureItemList.Add(item.Value);
                if (maxStarCount < item.Value.TargetStarNumber)
                {
                    maxStarCount = (int)item.Value.TargetStarNumber;
                }
            }
        }
    }

    /// <summary>
    /// Asks each of this chapter's treasures to recompute its own red point.
    /// </summary>
    public void UpdateChapterRedPoint()
    {
        foreach (StarTreasureItemModel starItem in starTreasureItemList)
        {
            starItem.UpdateRedPoint();
        }
    }

    /// <summary>
    /// Shows the treasure box view with a label built from the names of the lowest and highest
    /// level IDs in the chapter. For example, IDs 101 to 110 give the names of levels 101 and 110
    /// joined by a hyphen. Enumerable.Min and Max throw on an empty levelIDs, and both IDs must be
    /// keys in LevelNodeDic. Nothing happens when InstanceManager.Instance tests false.
    /// </summary>
    public void OpenTreasureBoxDetail()
    {
        var im = InstanceManager.Instance;
        if (im)
        {
            var minLevelID = System.Linq.Enumerable.Min(nestLevelChapterData.levelIDs);
            var maxLevelID = System.Linq.Enumerable.Max(nestLevelChapterData.levelIDs);
            var dic = gsm.LevelNodeDic;
            // format: start~end
            var levelRangeString = string.Format("{0}-{1}", dic[minLevelID].LevelName, dic[maxLevelID].LevelName);

            im.starTreasureViewModel.ShowStarTreasureBox(levelRangeString, starTreasureItemList);
        }
    }

    /// <summary>
    /// Returns at once because IsNeedCostUnlock always reads false.
    /// </summary>
    void ClickUnlock()
    {
        if (!IsNeedCostUnlock)
        {
            return;
        }
    }

    /// <summary>
    /// Picks the toast text. With fewer stars than UnlockStarNumber, it shows the ChapterLocked
    /// hint filled with the chapter name and the required stars. With enough stars, it shows the
    /// ChapterLockedNeedDoneAllLevel hint instead.
    /// </summary>
    void ClickLockedChapter()
    {
        var levelStarAmount = GameStateManager.Instance.StateMsg.LevelStarAmount;
        if (levelStarAmount < NestLevelChapterData.UnlockStarNumber)
        {
            Gravity.DravoRo.LevelChapterData chapterData = null;
            // The name comes from the GameDataSet record for this ID, not from the chapter data
            // held by this node.
            chapterData = Gravity.DravoRo.GameDataSet.Instance.GetLevelChapterData(ChapterID);
            string content = string.Format(Gravity.DravoRo.GameDataSet.GetHintText("ChapterLocked"), chapterData.ChapterName,
                NestLevelChapterData.UnlockStarNumber);
            InstanceManager.Instance.toast.ShowGeneralText(content);
        }
        else
        {
            string content = Gravity.DravoRo.GameDataSet.GetHintText("ChapterLockedNeedDoneAllLevel");
            InstanceManager.Instance.toast.ShowGeneralText(content);
        }
    }
    #endregion
}
/// <summary>
/// Bindable pair of Vector2 offsets; each setter goes through SetProperty.
/// </summary>
public class RectTransformItem : Gravity.DataBinding.BindableObject
{
    private Vector2 offsetMax;
    private Vector2 offsetMin;

    #region constructor
    public RectTransformItem()
    {

    }

    #endregion

    #region Properties

    public Vector2 OffsetMax
    {
        get
        {
            return offsetMax;
        }

        set
        {
            SetProperty(ref offsetMax, value);
        }
    }

    public Vector2 OffsetMin
    {
        get
        {
            return offsetMin;
        }

        set
        {
            SetProperty(ref offsetMin, value);
        }
    }

    #endregion

}
/// <summary>
/// Wraps one MailMessage for the mail list. CompareTo puts newer mail first when a list is sorted.
/// </summary>
public class MailItemModel : Gravity.DataBinding.BindableObject, System.IComparable
{
    Gravity.DravoRo.MailMessage nestMailMsg;
    Gravity.DataBinding.ObservableList<RewardItemModel> rewardItemList;
    private Gravity.DataBinding.ICommand readMailCommand;

    private int instanceID;
    public MailItemModel(Gravity.DravoRo.MailMessage msg, int instanceID)
    {
        this.instanceID = instanceID;
        nestMailMsg = msg;
        rewardItemList = new Gravity.DataBinding.ObservableList<RewardItemModel>();
     
        // The command's can-execute check is CanClaimReward, so the command is disabled for mail
        // without rewards or mail already claimed.
        ClaimRewardCommand = new Gravity.DataBinding.RelayCommand(ClaimRewardAction, CanClaimReward);
        RewardItemModel rewardMsg = null;
        // Each reward entry becomes a RewardItemModel. A null Rewards leaves the list empty, which
        // also makes CanClaimReward false.
        if (null != msg.Rewards)
        {
            foreach (var item in msg.Rewards)
            {
                rewardMsg = new RewardItemModel();
                rewardMsg.SetRewardItemInfo(item.ItemType, item.ItemID, item.Amount);
                rewardItemList.Add(rewardMsg);
            }
        }
        nestMailMsg.PropertyChanged += nestMailMsg_PropertyChanged;
        NotifyPropertyChanged("CanClaim");
        // Registers this mail for red-point tracking. It is removed when the mail turns Read for
        // the User or System types, or through RemoveMailItem.
        RedPointUtility.AddItem(BaseNodeType.MailItem, this);
    }


    public string Title
    {
        get
        {
            return nestMailMsg.Title;
        }
    }

    public string Description
    {
        get
        {
            return nestMailMsg.Content;
        }
    }

    /// <summary>
    /// Relative age since SendDate, using UtcNow, in the largest whole unit: 1 day 5 hours reads in
    /// days and 3 hours 40 minutes in hours. Under a minute with nonnegative seconds it reads as
    /// just now. A negative span whose seconds component is negative falls through to the
    /// yyyy-MM-dd date.
    /// </summary>
    public string TimeString
    {
        get
        {
            TimeSpan timeSpan = DateTime.UtcNow - nestMailMsg.SendDate;
            if (timeSpan.Days > 0)
            {
                return timeSpan.Days + "天前";
            }
            else if (timeSpan.Hours > 0)
            {
                return timeSpan.Hours + "小时前";
            }
            else if (timeSpan.Minutes > 0)
            {
                return timeSpan.Minutes + "分钟前";
            }
            else if (timeSpan.Seconds >= 0)
            {
                return "刚刚";
            }
            else
            {
                return nestMailMsg.SendDate.ToString("yyyy-MM-dd");
            }
        }
    }

    public bool CanClaim
    {
        get
        {
            return CanClaimReward();
        }
    }

    public Gravity.DravoRo.MailMessage NestMailMsg
    {
        get
        {
            return nestMailMsg;
        }
    }

    /// <summary>
    /// Every mail returns the same icon name.
    /// </summary>
    public string Icon
    {
        get
        {
            return "Icon_juese_touxiang_1";
        }
    }

    public Gravity.DataBinding.ObservableList<RewardItemModel> RewardItemList
    {
        get
        {
            return rewardItemList;
        }

        set
        {
            SetProperty(ref rewardItemList, value);
        }
    }

    public Gravity.DataBinding.ICommand ClaimRewardCommand
    {
        get;
        private set;
    }

    public Gravity.DataBinding.ICommand ReadMailCommand
    {
        get
        {
            return readMailCommand;
        }

        set
        {
            SetProperty(ref readMailCommand, value);
        }
    }
    #region private function
    /// <summary>
    /// Claimable only when the mail carries at least one reward and its State is not RewardClaimed;
    /// any other State qualifies.
    /// </summary>
    bool CanClaimReward()
    {
        if (rewardItemList.Count < 1)
        {
            return false;
        }
        if (nestMailMsg.State == Gravity.DravoRo.MailState.RewardClaimed)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Plays the confirm sound, sends the claim request for this MailID, and then shows the reward
    /// collection UI with the local reward list.
    /// </summary>
    void ClaimRewardAction()
    {
        PlayConfirmAudio();
        Gravity.DravoRo.ClientService.Instance.ServerService.ClaimMailReward(nestMailMsg.MailID);
        InstanceManager.Instance.collectReward.CollectRewardItems(RewardItemList);
    }
    #endregion



    /// <summary>
    /// Reports the read to the server only in Online network mode; in any other mode nothing is
    /// sent from here.
    /// </summary>
    public void ReadMail()
    {
        if (Gravity.DravoRo.LocalServerService.Instance.Mode == Gravity.DravoRo.LocalServerService.NetworkMode.Online)
        {
            Gravity.DravoRo.ClientNetworkService.Instance.ServerService.ReadMail(nestMailMsg.MailID);
        }
    }

    public void RemoveMailItem()
    {
        RedPointUtility.RemoveItem(BaseNodeType.MailItem, this);
    }

    /// <summary>
    /// Reacts only when State becomes Read: User and System mail leave red-point tracking, and mail
    /// of other types stays registered.
    /// </summary>
    void nestMailMsg_PropertyChanged(object sender, string propertyName)
    {
        if (propertyName == "State")
        {
            if (nestMailMsg.State == Gravity.DravoRo.MailState.Read)
            {
                var gsm = GameStateManager.Instance;
                switch (nestMailMsg.Type)
                {
                    case Gravity.DravoRo.MailType.User:
                        RedPointUtility.RemoveItem(BaseNodeType.MailItem, this);
                        break;
                    case Gravity.DravoRo.MailType.System:
                        RedPointUtility.RemoveItem(BaseNodeType.MailItem, this);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    #region IComparable implementation

    /// <summary>
    /// Orders by SendDate descending: a newer mail returns -1 and sorts first, and equal dates
    /// return 0. Any object that is not a MailItemModel, including null, also returns -1, so this
    /// instance sorts before it.
    /// </summary>
    public int CompareTo(object obj)
    {
        MailItemModel anotherMailModel = obj as MailItemModel;
        if (null == anotherMailModel)
        {
            return -1;
        }
        if (this.nestMailMsg.SendDate > anotherMailModel.nestMailMsg.SendDate)
        {
            return -1;
        }
        else if (this.nestMailMsg.SendDate < anotherMailModel.nestMailMsg.SendDate)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    #endregion

    /// <summary>
    /// Plays the confirm click only when the audio manager instance tests true.
    /// </summary>
    void PlayConfirmAudio()
    {
        GameAudioManager audioManager = GameAudioManager.GetInstance();
        if (audioManager)
        {
            audioManager.PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
}
/// <summary>
/// Bindable icon name and number for a menu hint, with a public Timer built from the given
/// duration.
/// </summary>
public class MenuHint : Gravity.DataBinding.BindableObject
{
    public Timer timer;
    private string iconName;
    private int number;

    public MenuHint(float duration)
    {
        timer = new Timer(duration, false);
    }

    public string IconName
    {
        get
        {
            return iconName;
        }

        set
        {
            SetProperty(ref iconName, value);
        }
    }

    public int Number
    {
        get
        {
            return number;
        }

        set
        {
            SetProperty(ref number, value);
        }
    }
}
/// <summary>
/// Bindable state for one minion entry. Its select and equip commands are supplied from outside
/// through their setters.
/// </summary>
public class MinionItem : Gravity.DataBinding.BindableObject
{
    public enum Category
    {
        Dave,
        Carl,
        Jerry,
    }

    private Category minionCategory;
    private string name;
    private string description;
    private string iconName;
    private int starNumber;
    private bool selected;
    private bool equipped;
    private Gravity.DataBinding.ICommand selectCommand;
    private Gravity.DataBinding.ICommand equipCommand;

    #region constructor 
    public MinionItem()
    {

    }

    #endregion



    #region Properties

    public Category MinionCategory
    {
        get
        {
            return minionCategory;
        }
        set
        {
            SetProperty(ref minionCategory, value);
        }
    }

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            SetProperty(ref name, value);
        }
    }

    public string Description
    {
        get
        {
            return description;
        }

        set
        {
            SetProperty(ref description, value);
        }
    }

    public string IconName
    {
        get
        {
            return iconName;
        }

        set
        {
            SetProperty(ref iconName, value);
        }
    }

    public int StarNumber
    {
        get
        {
            return starNumber;
        }

        set
        {
            SetProperty(ref starNumber, value);
        }
    }

    public bool Selected
    {
        get
        {
            return selected;
        }

        set
        {
            SetProperty(ref selected, value);
        }
    }

    public bool Equipped
    {
        get
        {
            return equipped;
        }

        set
        {
            SetProperty(ref equipped, value);
        }
    }

    public Gravity.DataBinding.ICommand SelectCommand
    {
        get
        {
            return selectCommand;
        }

        set
        {
            SetProperty(ref selectCommand, value);
        }
    }

    public Gravity.DataBinding.ICommand EquipCommand
    {
        get
        {
            return equipCommand;
        }

        set
        {
            SetProperty(ref equipCommand, value);
        }
    }

    #endregion


}
/// <summary>
/// Holds a minion list that starts null; the constructor does not create it.
/// </summary>
public class MinionData
{
    public List<MinionItem> minionList = null;

    #region constructor 
    public MinionData()
    {

    }

    #endregion




};
/// <summary>
/// Bindable mission text, goal icon and three scores, ScoreA to ScoreC, each set through
/// SetProperty.
/// </summary>
public class MissionInfo : Gravity.DataBinding.BindableObject
{
    private string goalIcon;
    private string mission;
    private string description;
    private int scoreA;
    private int scoreB;
    private int scoreC;

    #region constructor
    public MissionInfo()
    {

    }

    #endregion

    #region Properties

    public string Mission
    {
        get
        {
            return mission;
        }

        set
        {
            SetProperty(ref mission, value);
        }
    }

    public string GoalIcon
    {
        get
        {
            return goalIcon;
        }

        set
        {
            SetProperty(ref goalIcon, value);
        }
    }

    public string Description
    {
        get
        {
            return description;
        }

        set
        {
            SetProperty(ref description, value);
        }
    }

    public int ScoreA
    {
        get
        {
            return scoreA;
        }

        set
        {
            SetProperty(ref scoreA, value);
        }
    }

    public int ScoreB
    {
        get
        {
            return scoreB;
        }

        set
        {
            SetProperty(ref scoreB, value);
        }
    }

    public int ScoreC
    {
        get
        {
            return scoreC;
        }

        set
        {
            SetProperty(ref scoreC, value);
        }
    }

    #endregion
}
/// <summary>
/// Bindable player profile and currency values, all filled in from outside.
/// </summary>
public class PlayerInfo : Gravity.DataBinding.BindableObject
{
    private string name;
    // level
    private int level;
    // title for description
    private string title;
    private int experience;
    private int stamina;
    private int coin;
    private int diamond;
    private string headIcon;

    #region constructor 
    public PlayerInfo()
    {

    }

    #endregion

    #region Properties

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            SetProperty(ref name, value);
        }
    }

    public int Level
    {
        get
        {
            return level;
        }

        set
        {
            SetProperty(ref level, value);
        }
    }

    public string Title
    {
        get
        {
            return title;
        }

        set
        {
            SetProperty(ref title, value);
        }
    }

    public int Experience
    {
        get
        {
            return experience;
        }

        set
        {
            SetProperty(ref experience, value);
        }
    }

    public int Stamina
    {
        get
        {
            return stamina;
        }

        set
        {
            SetProperty(ref stamina, value);
        }
    }

    public int Coin
    {
        get
        {
            return coin;
        }

        set
        {
            SetProperty(ref coin, value);
        }
    }

    public int Diamond
    {
        get
        {
            return diamond;
        }

        set
        {
            SetProperty(ref diamond, value);
        }
    }

    public string HeadIcon
    {
        get
        {
            return headIcon;
        }

        set
        {
            SetProperty(ref headIcon, value);
        }
    }

    #endregion
}
/// <summary>
/// RewardItemModel built from a Reward that adds a position index plus a bindable mask flag,
/// selection state and click command.
/// </summary>
public class QuestionRewardModel : RewardItemModel
{
    int index;
    bool isHiddeMask;
    RewardState rewardItemState;
    Gravity.DataBinding.ICommand clickCommand;
    /// <summary>
    /// The index is fixed here and exposed read-only through Index; the reward data goes to the
    /// base constructor.
    /// </summary>
    public QuestionRewardModel(int index, Gravity.DravoRo.Reward itemData) : base(itemData)
    {
        this.index = index;

    }
    public RewardState RewardItemState
    {
        get
        {
            return rewardItemState;
        }
        set
        {
            SetProperty(ref rewardItemState, value);
        }
    }
    public enum RewardState
    {
        Normal,
        FreeSelected,
    }

    public int Index
    {
        get
        {
            return index;
        }
    }

    public bool IsHiddeMask
    {
        get
        {
            return isHiddeMask;
        }

        set
        {
            SetProperty(ref isHiddeMask, value);
        }
    }

    public Gravity.DataBinding.ICommand ClickCommand
    {
        get
        {
            return clickCommand;
        }

        set
        {
            SetProperty(ref clickCommand, value);
        }
    }
}
