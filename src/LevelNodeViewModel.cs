/*
 * Drives the story-mode chapter selection screen by wrapping the game-state manager's page nodes
 * and exposing the selected page's ID, name, icon, star text and red-point flag to data binding.
 * Start loads the nodes and gives each one a select command. It registers this object and the
 * first three nodes as binding sources and hooks the "GameStoryPanel" state events. Entering the
 * panel hides the main-menu camera and models, triggers level and chapter unlock effects, and
 * reselects the newest unlocked chapter. SelectChapter moves the selection and refreshes every
 * bound property. OnDestroy undoes each registration, including the commands placed on the shared
 * page nodes.
 */
using UnityEngine;
using UnityEngine.UI;

using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.DataBinding.UI;

/// <summary>
/// 関卡节点选单页ViewModel.
/// </summary>
public class LevelNodeViewModel : BindableMonoBehaviour {
    #region ~ChapterA/B/CViewModel~
    /// <summary>
    /// BindManger的bindName.
    /// </summary>
    private const string bindName = "LevelNodeViewModel";
    /// <summary>
    /// 关卡管理器.
    /// </summary>
    private GameStateManager gsm = null;
    /// <summary>
    /// 选中页面节点.
    /// </summary>
    private PageNodeInfo selectPage = null;

    /// <summary>
    /// 章节选单的ChapterAViewModel.
    /// </summary>
    private PageNodeInfo chapterAItem = null;
    /// <summary>
    /// 章节选单的ChapterBViewModel.
    /// </summary>
    private PageNodeInfo chapterBItem = null;
    /// <summary>
    /// 章节选单的ChapterCViewModel.
    /// </summary>
    private PageNodeInfo chapterCItem = null;
    #endregion

    /// <summary>
    /// Created empty by LoadData and exposed through FriendItemList, whose setter raises change
    /// notification through SetProperty.
    /// </summary>
    private ObservableList<FriendItem> friendItemList = null;

    /// <summary>
    /// 播放音效.
    /// </summary>
    private bool canPlayAudio = false;
    /// <summary>
    /// 显示红点.
    /// </summary>
    private bool showRedPoint = false;

    #region ~Property~
    /// <summary>
    /// 當前顯示的好友清單.
    /// </summary>
    public ObservableList<FriendItem> FriendItemList {
        get { return friendItemList; }
        set { SetProperty(ref friendItemList, value); }
    }

    /// <summary>
    /// 選中頁面章節索引.
    /// </summary>
    public int SelectedChapterIndex {
        // Chapter IDs start at 1, so the index is the ID minus one, clamped at 0: ChapterID 3
        // gives 2, and ChapterID 0 gives 0. Like the other page getters, it reads selectPage, so a
        // chapter must already be selected.
        get { return Mathf.Max(selectPage.ChapterID - 1, 0); }
    }

    /// <summary>
    /// 選中頁面章節ID.
    /// </summary>
    public int SelectedChapterID {
        get { return selectPage.ChapterID; }
    }

    /// <summary>
    /// 選中頁面章節名稱.
    /// </summary>
    public string ChapterName {
        get { return selectPage.ChapterName; }
    }

    /// <summary>
    /// 選中頁面章節圖標.
    /// 純標題圖_橫的_夜景.
    /// </summary>
    public string TitleIconName {
        get { return selectPage.TitleIconName; }
    }

    /// <summary>
    /// 每個章節的 獲取星數/總星數.
    /// </summary>
    public string ChapterStarCountFormat {
        get { return selectPage.ChapterStarCountFormat; }
    }

    /// <summary>
    /// 當前戰鬥角色的Icon.
    /// </summary>
    public string RoleIconName {
        get {
            // Read from BagManager on every get; OnReplySelectCharacterEvent raises the change
            // notification that makes bindings read it again.
            BagManager bagMgr = BagManager.Instance;
            return bagMgr.CurrentCharacterItem.IconName;
        }
    }

    /// <summary>
    /// 顯示紅點.
    /// </summary>
    public bool ShowRedPoint {
        get { return showRedPoint; }
        set { SetProperty(ref showRedPoint, value); }
    }
    #endregion

    #region ~Command~
    /// <summary>
    /// 開啟 PopStartGame.
    /// </summary>
    public ICommand PopStartGameCommand { get; private set; }
    /// <summary>
    /// 離開 LevelNodePanel.
    /// </summary>
    public ICommand BackCommand { get; private set; }
    /// <summary>
    /// 開啟 掉落寶箱詳情.
    /// </summary>
    public ICommand OpenDropsCommand { get; private set; }
    #endregion

    #region ~Function~
    /// <summary>
    /// LoadData must run first because it assigns chapterAItem, chapterBItem and chapterCItem,
    /// which the AddSource calls bind. canPlayAudio is set only after the first SelectChapter, so
    /// opening the screen selects a chapter without playing the confirm sound.
    /// </summary>
    private void Start() {
        LoadData();
        // 註冊LevelNodeScreen的Command.
        RegisterCommand();
        // 註冊 集射
        BindUtility.AddSource(this, bindName);
        // Each of the first three page nodes is bound under its own fixed name, so each chapter
        // tab binds straight to its node.
        BindUtility.AddSource(chapterAItem, "ChapterA");
        BindUtility.AddSource(chapterBItem, "ChapterB");
        BindUtility.AddSource(chapterCItem, "ChapterC");
        // 註冊狀態事件.
        ScreenStates.RegisterStateEvent("GameStoryPanel", EnterPanel, ExitPanel);

        // selectPage already holds the newest unlocked node here, so the SelectChapter call below
        // finds the same node and only marks it selected.
        selectPage = GameStateManager.Instance.NewUnlockPageNode;
        // 選中最新解鎖章節.
        PageNodeInfo pageNode = this.gsm.NewUnlockPageNode;
        SelectChapter(pageNode);

        // 註冊回覆選擇角色事件.
        canPlayAudio = true;
        // Removed again in OnDestroy; the handler refreshes the role icon after a character
        // change.
        ClientService.Instance.ReplySelectCharacterEvent += OnReplySelectCharacterEvent;
    }

    /// <summary>
    /// The page nodes belong to GameStateManager and outlive this view model, so their
    /// SelectCommand closures, which capture this instance, are cleared here.
    /// </summary>
    private void OnDestroy() {
        BindUtility.RemoveSource(chapterAItem);
        BindUtility.RemoveSource(chapterBItem);
        BindUtility.RemoveSource(chapterCItem);

        gsm = GameStateManager.Instance;

        foreach (var pageNode in gsm.PageNodeList) {
            pageNode.SelectCommand = null;
        }

        BindUtility.RemoveSource(this);
        ScreenStates.UnregisterStateEvent("GameStoryPanel", EnterPanel, ExitPanel);

        chapterAItem = null;
        chapterBItem = null;
        chapterCItem = null;
        ClientService.Instance.ReplySelectCharacterEvent -= OnReplySelectCharacterEvent;
    }

    /// <summary>
    /// 加载页面所需数据.
    /// </summary>
    private void LoadData() {
        friendItemList = new ObservableList<FriendItem>();

        // 章节函卡命令注册.
        gsm = GameStateManager.Instance;

        // For each node, the red point is refreshed, IsSelect is cleared, and a command is bound
        // that routes a tab click into SelectChapter. The closure captures pageItem, so each
        // command selects its own node.
        foreach (var pageNode in gsm.PageNodeList) {
            pageNode.UpdateChapterRedPoint();
            PageNodeInfo pageItem = pageNode;
            pageNode.IsSelect = false;
            pageNode.SelectCommand = new RelayCommand(() => {
                SelectChapter(pageItem);
            });
        }

        // Requires PageNodeList to hold at least three nodes; the index order decides which node
        // is chapter A, B or C.
        chapterAItem = gsm.PageNodeList[0];
        chapterBItem = gsm.PageNodeList[1];
        chapterCItem = gsm.PageNodeList[2];
    }

    /// <summary>
    /// 註冊 LevelNodeScreen的Command.
    /// </summary>
    private void RegisterCommand() {
        // These auto-properties raise no change notification, so they are assigned before Start
        // registers this object as a binding source.
        BackCommand = new RelayCommand(BackPanel);
        PopStartGameCommand = new RelayCommand(EnterStartGame);
        OpenDropsCommand = new RelayCommand(OpenDrops);
    }

    /// <summary>
    /// 進入關卡面板.
    /// </summary>
    private void EnterPanel() {
        // selectPage is pointed at the newest node before the effects run, so PlayNewChapterFx
        // compares against it. canPlayAudio is restored only at the end, so selections made while
        // entering after ExitPanel stay silent.
        selectPage = GameStateManager.Instance.NewUnlockPageNode;

        // 切換相機組.
        MainMenuCameraGroupManager cameraMgr = MainMenuCameraGroupManager.GetInstance();
        cameraMgr.SetCameraGroupActive("MainMenuCharacter", false);
        // Both effect methods also record the latest seen level and chapter IDs in
        // GameStateManager, so each unlock effect is shown on only one entry.
        PlayNewLevelNodeFx();
        PlayNewChapterFx();

        // 關閉人物與場景模型.
        GameMainMenuModelManager ingameMgr = GameMainMenuModelManager.GetInstance();
        ingameMgr.ActiveModelGroup("CharacterModel", false);
        ingameMgr.ActiveModelGroup("WeaponModel", false);
        ingameMgr.ActiveModelGroup("PetModel", false);
        ingameMgr.ActiveModelGroup("MainMenuScene", false);

        // Tab Selected - none
        foreach (var pageNode in gsm.PageNodeList) {
            pageNode.IsSelect = false;
        }
        PageNodeInfo pageNode2 = this.gsm.NewUnlockPageNode;
        SelectChapter(pageNode2);
        canPlayAudio = true;
    }

    /// <summary>
    /// 離開關卡面板.
    /// </summary>
    private void ExitPanel() {
        // 重置最新獲得關卡光圈.
        if (GameStateManager.Instance.CurrentUnlockedLevelNode != null) {
            // Stops the latest-level highlight when leaving; PlayNewLevelNodeFx sets it again on
            // the next entry.
            GameStateManager.Instance.CurrentUnlockedLevelNode.PlayLatestLevelFx = false;
        }
        canPlayAudio = false;
    }

    /// <summary>
    /// 切換選角色結果.
    /// </summary>
    /// <param name="result">換角色結果.</param>
    /// <param name="slot">選角色的位置.</param>
    private void OnReplySelectCharacterEvent(SelectionResult result, SelectPetPosition slot) {
        // Only a change in the first position affects the role icon, so second-position replies
        // are ignored.
        if (slot == SelectPetPosition.SecondPosition) {
            return;
        }

        if (result == SelectionResult.Success) {
            NotifyPropertyChanged("RoleIconName");
        }
    }

    /// <summary>
    /// 開啟掉落寶箱詳情.
    /// </summary>
    private void OpenDrops() {
        // 播放確定音效.
        PlayConfirmAudio();

        if (selectPage == null) {
            // 沒有選中章節.
            return;
        }

        selectPage.OpenTreasureBoxDetail();
    }

    /// <summary>
    /// 顯示開始遊戲.
    /// </summary>
    private void EnterStartGame() {
        // Pushes the start-game message box as a new screen state; BackPanel's PopState is the
        // matching way out of this panel.
        ScreenManagerEx.Instance.PushState("StoryModeBeginMessageBox");
    }

    /// <summary>
    /// 離開關卡節點選單面板.
    /// </summary>
    private void BackPanel() {
        // 播放離開音效.
        PlayExitAudio();
        ScreenManagerEx.Instance.PopState();
    }

    /// <summary>
    /// 選擇章節.
    /// </summary>
    /// <param name="pageNode">章節頁面.</param>
    private void SelectChapter(PageNodeInfo pageNode) {
        // When the same node is passed again, its IsSelect stays true and only the notifications,
        // red point and sound repeat.
        if (selectPage != null && selectPage != pageNode) {
            selectPage.IsSelect = false;
        }

        selectPage = pageNode;
        // 重新通知全部屬性.
        NotifyAllPropertiesChanged();
        selectPage.IsSelect = true;
        CheckChapterRedPoint();

        if (!canPlayAudio) {
            // 還不能撥出音效，直接結束.
            return;
        }

        // 確認撥出音效.
        PlayConfirmAudio();
    }

    /// <summary>
    /// 顯示章節紅點.
    /// </summary>
    public void CheckChapterRedPoint() {
        // Reset first, so a selected page that is none of the three chapter nodes shows no red
        // point.
        ShowRedPoint = false;
        if (selectPage == null) {
            // 沒有選中章節.
            return;
        }

        if (selectPage == chapterAItem) {
            ShowRedPoint = RedPointManager.Instance.StoryLevelTabA;
        } else if (selectPage == chapterBItem) {
            ShowRedPoint = RedPointManager.Instance.StoryLevelTabB;
        } else if (selectPage == chapterCItem) {
            ShowRedPoint = RedPointManager.Instance.StoryLevelTabC;
        }
    }

    /// <summary>
    /// 解鎖新關卡特效.
    /// </summary>
    private void PlayNewLevelNodeFx() {
        GameStateManager gsManager = GameStateManager.Instance;
        LevelNodeInfo levelNode = gsManager.CurrentUnlockedLevelNode;
        // CurrentUnlockLevelID is the last level ID for which the effect was handled. For example,
        // a stored ID of 4 and a next level ID of 5 turn on PlayUnlockFx and store 5; the next
        // entry compares 5 with 5 and turns the effect off.
        int currentLevelID = gsManager.CurrentUnlockLevelID;

        if (levelNode == null) {
            return;
        }

        // The latest-level highlight is always turned on when a node exists, whether or not the
        // unlock effect plays.
        levelNode.PlayLatestLevelFx = true;

        if (currentLevelID < levelNode.NestLevelData.LevelID) {
            // 關卡解鎖特效.
            levelNode.PlayUnlockFx = true;
            if (GameAudioManager.GetInstance() != null) {
            }
        } else {
            levelNode.PlayUnlockFx = false;
        }

        gsManager.CurrentUnlockLevelID = levelNode.NestLevelData.LevelID;
    }

    /// <summary>
    /// 解鎖新章節特效.
    /// </summary>
    private void PlayNewChapterFx() {
        GameStateManager gsManager = GameStateManager.Instance;
        PageNodeInfo page = gsManager.NewUnlockPageNode;
        // Works like PlayNewLevelNodeFx for chapters. For example, a stored chapter 1 and a newest
        // page with chapter 2 set IsPlayUnlockFx, select that page and store 2, so the effect does
        // not replay.
        int currentChapterID = gsManager.CurrentUnlockChapterID;

        if (page == null) {
            return;
        }
        if (currentChapterID < page.NestLevelChapterData.ChapterID) {
            page.IsPlayUnlockFx = true;
            selectPage = page;
            SelectChapter(selectPage);
            NotifyAllPropertiesChanged();
        } else {
            page.IsPlayUnlockFx = false;
        }

        gsManager.CurrentUnlockChapterID = page.NestLevelChapterData.ChapterID;
    }

    /// <summary>
    /// 播放確認音效.
    /// </summary>
    private void PlayConfirmAudio() {
        // The instance is tested for existence, so no sound is played when no audio manager is
        // present.
        if (GameAudioManager.GetInstance()) {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    /// <summary>
    /// 播放離開音效.
    /// </summary>
    private void PlayExitAudio() {
        if (GameAudioManager.GetInstance()) {
            // Same existence check as PlayConfirmAudio, with the exit click sound.
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
    #endregion
}
