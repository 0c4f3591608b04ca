/*
 * Wraps one star-count reward tier of a level chapter for display. The constructor turns the
 * tier's rewards into reward item models and creates a claim command whose can-execute check is
 * CanGetAward; SetLevelChapterState must then supply the chapter's progress, which CanGetAward and
 * IsGetedAward read. When that state reports a change, the model re-raises the matching notice and
 * updates the chapter's red-point marker.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

public class StarTreasureItemModel : BindableObject
{
    #region CONSTRUCT AND DESTRUCT
    public StarTreasureItemModel(LevelChapterStarItemData data)
    {
        // The can-execute check reads CanGetAward, which needs nestState, so it only works after
        // SetLevelChapterState has been called.
        ClaimRewardCommand = new RelayCommand(ClaimRewardAction, () => { return CanGetAward; });
        rewardItemList = new ObservableList<RewardItemModel>();
        nestStarItemData = data;
        RewardItemModel rewardModel = null;
        foreach (Reward item in nestStarItemData.Rewards)
        {
            rewardModel = new RewardItemModel();
            // Every reward of the tier is added with the last argument false.
            rewardModel.SetRewardItemInfo(item.ItemType, item.ItemID, item.Amount, false);
            rewardItemList.Add(rewardModel);
        }
    }
    #endregion

    #region PRIVATE MEMBERS
    private LevelChapterStarItemData nestStarItemData;
    private LevelChapterState nestState;
    private ObservableList<RewardItemModel> rewardItemList;
    #endregion

    #region PROPERTY
    public LevelChapterStarItemData NestStarItemData { get { return nestStarItemData; } }
    public int TargetStarNumber { get { return nestStarItemData.TargetStarNumber; } }
    /// <summary>
    /// Reachable once the chapter's star total meets the target, e.g. a target of 9 with 9 or more
    /// stars.
    /// </summary>
    public bool CanGetAward { get { return nestStarItemData.TargetStarNumber <= nestState.LevelChapterStarNumber; } }
    /// <summary>
    /// ClaimState is a bit set; the tier counts as claimed when its ClaimLevel bit is present, e.g.
    /// ClaimLevel 4 and ClaimState 5 give 4, so claimed.
    /// </summary>
    public bool IsGetedAward { get { return (nestState.ClaimState & nestStarItemData.ClaimLevel) != 0; } }

    public ObservableList<RewardItemModel> RewardItemList
    {
        get { return rewardItemList; }
        set { SetProperty(ref rewardItemList, value, "RewardItemList"); }
    }

    public ICommand ClaimRewardCommand { get; private set; }
    #endregion

    #region PUBLIC INTERFACE
    public void SetLevelChapterState(LevelChapterState state)
    {
        nestState = state;
        // Subscribing lets later progress changes on this state reach the model.
        nestState.PropertyChanged += nestState_PropertyChanged;
    }
    #endregion


    #region PRIVATE
    private void nestState_PropertyChanged(object obj, string propertyName)
    {
        // Only the two state properties that feed CanGetAward and IsGetedAward are forwarded;
        // other names are ignored.
        if (propertyName == "ClaimState")
        {
            //  领取情况发生变化
            NotifyPropertyChanged("IsGetedAward");
            UpdateRedPoint();
        }
        else if (propertyName == "LevelChapterStarNumber")
        {
            //  解锁进度发生变化
            NotifyPropertyChanged("CanGetAward");
            UpdateRedPoint();
        }
    }

    void ClaimRewardAction()
    {
        PlayConfirmAudio();
        if (ClientService.Instance != null)
        {
            // The outcome is handled by StarTreasureViewModel's claim reply handler, not here.
            ClientService.Instance.ServerService.ClaimLevelChapterStarTreasure(nestStarItemData.MissionID);
        }
    }
    #endregion

    #region AUDIO
    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
    #endregion

    #region RED POINT
    /// <summary>
    /// Chapters 1 to 3 each map to their own red-point node; other chapter IDs do nothing. A
    /// claimable, unclaimed tier adds this model to its node and a claimed tier removes it; a tier
    /// not yet reachable leaves the node as it is.
    /// </summary>
    public void UpdateRedPoint()
    {

        switch (nestStarItemData.ChapterID)
        {
            case 1:
                if (CanGetAward && !IsGetedAward)
                {
                    RedPointUtility.AddItem(BaseNodeType.StoryLevelTreasureA, this);
                }
                else if (IsGetedAward)
                {
                    RedPointUtility.RemoveItem(BaseNodeType.StoryLevelTreasureA, this);
                }
                break;
            case 2:
                if (CanGetAward && !IsGetedAward)
                {
                    RedPointUtility.AddItem(BaseNodeType.StoryLevelTreasureB, this);
                }
                else if (IsGetedAward)
                {
                    RedPointUtility.RemoveItem(BaseNodeType.StoryLevelTreasureB, this);
                }
                break;
            case 3:
                if (CanGetAward && !IsGetedAward)
                {
                    RedPointUtility.AddItem(BaseNodeType.StoryLevelTreasureC, this);
                }
                else if (IsGetedAward)
                {
                    RedPointUtility.RemoveItem(BaseNodeType.StoryLevelTreasureC, this);
                }
                break;
            default:
                break;
        }

    }
    #endregion

}
