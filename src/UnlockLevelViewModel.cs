/*
 * Prepares the pay-to-unlock prompt for a locked level chapter. Both UnlockLevelNode overloads,
 * one taking a chapter page and one a level inside it, run CheckChapterNeedUnlock, and only when
 * it passes store the chapter and its unlock payment and refresh every bound property. PayIcon,
 * PayCount and NeedStarCount are computed from that stored data, so a successful UnlockLevelNode
 * call must come first. UnlockCommand sends the unlock request for the stored chapter, and the
 * server reply is handled in OnReplyUnlockLevelChapterEvent.
 */
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;

public class UnlockLevelViewModel : BindableMonoBehaviour
{
    #region PRIVATE MEMBERS
    private const string BindName = "UnlockLevelViewModel";

    private Gravity.DravoRo.Payment paymentData;
    private PageNodeInfo chapterData;
    #endregion

    #region PROPERTY
    public string PayIcon
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(paymentData.Currency);
        }
    }

    /// <summary>
    /// Price is charged per missing star: a price of 10 with 5 stars missing gives 50.
    /// </summary>
    public int PayCount
    {
        get
        {
            return paymentData.Price * NeedStarCount;
        }
    }


    /// <summary>
    /// Stars still missing: an unlock requirement of 30 with 25 stars held gives 5.
    /// CheckChapterNeedUnlock passes only when the requirement exceeds the stars held, so this is
    /// positive right after a successful check.
    /// </summary>
    public int NeedStarCount
    {
        get
        {
            GameStateManager gsm = GameStateManager.Instance;
            int currentStar = gsm.StateMsg.LevelStarAmount;
            LevelChapterData data = chapterData.NestLevelChapterData;
            return data.UnlockStarNumber - currentStar;
        }
    }
    #endregion

    #region COMMAND
    public ICommand UnlockCommand { get; private set; }
    public ICommand CloseCommand { get; private set; }
    #endregion

    #region UNITY CALLBACK
    void Start()
    {
        UnlockCommand = new RelayCommand(UnlockLevelChapter);
        CloseCommand = new RelayCommand(ExitMessagebox);

        BindingManager bindMgr = BindingManager.Instance;
        if (bindMgr != null)
        {
            bindMgr.AddSource(this, BindName);
        }

        if (ClientService.Instance != null)
        {
            ClientService.Instance.ReplyUnlockLevelChapterEvent += OnReplyUnlockLevelChapterEvent;
        }

    }

    void OnDestroy()
    {
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ReplyUnlockLevelChapterEvent -= OnReplyUnlockLevelChapterEvent;
        }

        BindingManager bindMgr = BindingManager.Instance;
        if (bindMgr != null)
        {
            bindMgr.RemoveSource(this);
        }
    }
    #endregion

    #region PUBLIC FUNCTION
    /// <summary>
    /// True only when the chapter is still locked, lies beyond the chapters already unlocked and
    /// needs more stars than the player holds, and the level before the chapter's first level is
    /// unlocked, with a star earned on it when it is the newest unlocked level.
    /// </summary>
    public bool CheckChapterNeedUnlock(PageNodeInfo nodePage)
    {
        if (nodePage == null)
        {
            return false;
        }

        //  检查解锁情况
        if (nodePage.IsLevelChapterUnlock)
        {
            return false;
        }

        GameStateManager gameState = GameStateManager.Instance;
        StateMessage stateMsg = gameState.StateMsg;

        //  当前关卡有效范围
        if (stateMsg.UnlockedLevelChapters >= nodePage.ChapterID)
        {
            //  前面的解锁
            return false;
        }

        //  如果关卡是星星开始解锁的，并且星星不溢出，返回
        if (nodePage.NestLevelChapterData.UnlockStarNumber <= gameState.StateMsg.LevelStarAmount)
            return false;

        // Example: level IDs 12, 13 and 14 give 11 as the preceding level; a chapter starting at
        // level 1 gives Max(0, 1) = 1.
        int previousLevel = Mathf.Min(nodePage.NestLevelChapterData.levelIDs.ToArray());//前关解锁情况取关卡数据的最小值
        previousLevel = Mathf.Max(previousLevel - 1, 1);

        //  如果前一个关卡还没有解锁
        if (stateMsg.UnlockedLevels < previousLevel)
        {
            return false;
        }

        // When the preceding level is exactly the newest unlocked one, it must have a recorded
        // state whose best star rating is not None.
        if (stateMsg.UnlockedLevels == previousLevel)
        {
            LevelState lastLevelState = null;
            if (!stateMsg.LevelStates.TryGetValue(previousLevel, out lastLevelState)) { return false; }
            if (lastLevelState.BestStarLevel == LevelStarNumber.None) { return false; }
        }

        return true;
    }

    public void UnlockLevelNode(PageNodeInfo nodePage)
    {
        bool isSuccess = CheckChapterNeedUnlock(nodePage);
        if (isSuccess == false)
        {
            return;
        }

        chapterData = nodePage;
        paymentData = chapterData.NestLevelChapterData.UnlockPayment;
        // Refreshes PayIcon, PayCount and NeedStarCount, which are computed on read.
        NotifyAllPropertiesChanged();
    }

    /// <summary>
    /// Same as the page overload but starts from a level: unlocked levels and chapters missing from
    /// PageNodeDic return false, and the result tells the caller whether the prompt data was set.
    /// </summary>
    public bool UnlockLevelNode(LevelNodeInfo levelNode)
    {
        if (levelNode == null)
        {
            return false;
        }

        if (levelNode.IsLock == false)
        {
            return false;
        }

        System.Collections.Generic.Dictionary<int, PageNodeInfo> pgDic = GameStateManager.Instance.PageNodeDic;
        StateMessage stateMsg = GameStateManager.Instance.StateMsg;

        //  检查解锁情况
        int chapterID = levelNode.NestLevelData.ChapterID;
        PageNodeInfo chapterNode = null;

        if (!pgDic.TryGetValue(chapterID, out chapterNode))
        {
            return false;
        }

        bool isSuccess = CheckChapterNeedUnlock(chapterNode);
        if (isSuccess == false)
        {
            return false;
        }

        chapterData = chapterNode;
        paymentData = chapterData.NestLevelChapterData.UnlockPayment;
        NotifyAllPropertiesChanged();
        return true;
    }
    #endregion

    #region LOGIC INTERFACE
    void UnlockLevelChapter()
    {
        // Uses chapterData, which only a successful UnlockLevelNode call sets.
        ClientService.Instance.ServerService.UnlockLevelChapter(chapterData.ChapterID);
    }
    void ExitMessagebox()
    {
    }
    #endregion

    #region EVENT CALLBACK
    void OnReplyUnlockLevelChapterEvent(LevelResult result, int chapterID)
    {
        if (result == LevelResult.Success)
        {
            ExitMessagebox();
        }
    }
    #endregion

}
