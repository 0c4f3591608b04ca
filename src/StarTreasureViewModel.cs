/*
 * Backs the star treasure message box: ShowStarTreasureBox loads tier models and a description and
 * opens the box, and ExitAction closes it. While the component lives it listens for claim replies
 * from the server and, on success, looks up the claimed tier's rewards to show the reward screen
 * and refresh the chapter red points.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using System.Collections.Generic;

public class StarTreasureViewModel : BindableMonoBehaviour
{
    #region PRIVATE MEMBERS
    private const string BindingName = "StarTreasureViewModel";

    private string description;
    private ObservableList<StarTreasureItemModel> starTreasureItemList;
    #endregion

    #region Construct and Destruct

    public StarTreasureViewModel() { }

    #endregion

    #region PROPERTY
    public string Description
    {
        get { return description; }
        set { SetProperty(ref description, value, "Description"); }
    }

    public ObservableList<StarTreasureItemModel> StarTreasureItemList
    {
        get { return starTreasureItemList; }
        set { SetProperty(ref starTreasureItemList, value, "StarTreasureItemList"); }
    }

    #endregion

    #region COMMAND
    public ICommand ExitCommand { get; private set; }
    #endregion

    #region UNITY CALLBACK
    private void Start()
    {
        // The list object is created once here and refilled in place by ShowStarTreasureBox.
        starTreasureItemList = new ObservableList<StarTreasureItemModel>();
        ExitCommand = new RelayCommand(ExitAction);

        BindingManager bindMgr = BindingManager.Instance;
        if (bindMgr != null)
        {
            bindMgr.AddSource(this, BindingName);
        }

        // The reply handler stays attached for the component's whole lifetime, not only while the
        // box is open.
        if (ClientService.Instance != null)
        {
            ClientService.Instance.ReplyClaimLevelChapterStarTreasureEvent += OnReplyClaimLevelChapterStarTreasureEvent;
        }


    }

    void OnDestroy()
    {
        BindingManager bindMgr = BindingManager.Instance;
        if (bindMgr != null)
        {
            bindMgr.RemoveSource(this);
        }

        if (ClientService.Instance != null)
        {
            ClientService.Instance.ReplyClaimLevelChapterStarTreasureEvent -= OnReplyClaimLevelChapterStarTreasureEvent;
        }
    }

    #endregion

    private void ExitAction()
    {
        PlayExitAudio();
        MessageBoxManager.Instance.Close("StarDropsMessageBox", true);
    }

    public void ShowStarTreasureBox(string description, List<StarTreasureItemModel> itemList)
    {
        // An empty list opens nothing and leaves the previous contents and description unchanged.
        if (itemList.Count < 1)
        {
            return;
        }

        // Contents are replaced, not appended to.
        starTreasureItemList.Clear();
        starTreasureItemList.AddRange(itemList);
        Description = description;
        MessageBoxManager.Instance.Open("StarDropsMessageBox",
            new MessageBoxManager.MessageBoxArgs());
    }

    #region EVENT CALLBACK
    private void OnReplyClaimLevelChapterStarTreasureEvent(MissionResult result, int treasureID)
    {
        if (result != MissionResult.Success)
        {
            return;
        }

        // Without InstanceManager there is no reward screen to show, so the reply is dropped.
        if (InstanceManager.Instance == null)
        {
            return;
        }

        //  显示通用奖励界面
        GameDataSet gds = GameDataSet.Instance;
        LevelChapterStarItemData levelChapterData = null;
        // treasureID is the key into the tier data table; an unknown ID shows nothing.
        if (!gds.levelChapterStarItemDataDictionary.TryGetValue(treasureID, out levelChapterData))
        {
            return;
        }

        InstanceManager.Instance.collectReward.CollectRewardItems(levelChapterData.Rewards, null);

        // Red points are refreshed after the reward screen is requested.
        InstanceManager.Instance.levelNode.CheckChapterRedPoint();
    }
    #endregion

    #region AUDIO

    void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
    #endregion

}
