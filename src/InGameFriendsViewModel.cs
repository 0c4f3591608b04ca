/*
 * Tracks which leaderboard entry the player's in-game score must beat next in an endless level,
 * and drives a panel that shows it. Awake builds a state machine that starts in DisableState and
 * registers this view model with BindingManager. When external data is on and the level is
 * endless, it also subscribes to the leaderboard reply and requests entries. The reply handler
 * rebuilds friendsList with configured scores and runs an initial search. After that, NormalState
 * searches again every frame, swapping targets through MoveOutState, MoveInState and back, or
 * leaving through EscapeState into DisableState once nobody is left to beat.
 */
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine;
using Gravity.DravoRo;
using System;


public class InGameFriendsViewModel : BindableMonoBehaviour
{
    public const string BindName = "InGameFriendsViewModel";

    public const int InvalidFriendIndex = -1;

    /// <summary>
    /// Scores are assigned by position in the reply list rather than taken from the server;
    /// positions past the end extend the last value by increaseScore per step.
    /// </summary>
    public long[] friendsScoreConfigs;

    public long increaseScore;

    public float moveOutDuration = 1;
    public float moveInDuration = 1;

    private HierarchicalStateMachine hsm;

    private bool registerServer = false;

    private List<FriendItem> friendsList;

    /// <summary>
    /// Index into friendsList of the current target; InvalidFriendIndex means no target remains,
    /// and SearchNextFriend then does nothing.
    /// </summary>
    private int currenFriendIndex;

    FriendItem currentFriend;
    string name;
    string icon;

    long score;
    long rank;
    /// <summary>
    /// Game score seen at the last search, used to skip searches when the score has not changed.
    /// </summary>
    long currentScore;

    bool enableView;
    bool enableScoreView;
    private long scoreNeed;
    public bool EnableView
    {
        get { return this.enableView; }
        set
        {
            this.SetProperty(ref this.enableView, value);
        }
    }
    public bool EnableScoreView
    {
        get { return this.enableScoreView; }
        set
        {
            this.SetProperty(ref this.enableScoreView, value);
        }
    }

    /// <summary>
    /// Score reads the same field, so a change here also raises a notification for Score.
    /// </summary>
    public long ScoreNeed
    {
        get { return this.scoreNeed; }
        set
        {
            if (!this.SetProperty(ref this.scoreNeed, value))
            {
                return;
            }

            NotifyPropertyChanged("Score");
        }
    }

    public string Name
    {
        get { return this.CurrentFriend != null ? this.CurrentFriend.Name : string.Empty; }
    }

    public string Icon
    {
        get {
            // Returns the fallback name when the current friend has no icon of its own.
            if (this.CurrentFriend == null || string.IsNullOrEmpty(this.CurrentFriend.Icon))
            {
                return "Icon_juese_touxiang_1";
            }
            return this.CurrentFriend != null? this.CurrentFriend.Icon : string.Empty; 
        }
    }

    public long Score
    {
        get { return this.scoreNeed; }
    }

    /// <summary>
    /// EnableScoreView follows whether a friend is set, but only when SetProperty reports an actual
    /// change.
    /// </summary>
    public FriendItem CurrentFriend
    {
        get { return this.currentFriend; }
        set
        {
            if (!this.SetProperty(ref this.currentFriend, value))
            {
                return;
            }

            if (this.currentFriend == null)
            {
                this.EnableScoreView = false;
            }
            else
            {
                this.EnableScoreView = true;
            }
        }
    }


    AnimatorTrigger moveOutAnimation = new AnimatorTrigger();

    AnimatorTrigger moveInAnimation = new AnimatorTrigger();

    public AnimatorTrigger MoveOutAnimation
    {
        get { return this.moveOutAnimation; }
        set { this.SetProperty(ref this.moveOutAnimation, value); }
    }

    public AnimatorTrigger MoveInAnimation
    {
        get { return this.moveInAnimation; }
        set { this.SetProperty(ref this.moveInAnimation, value); }
    }

    void Awake()
    {
        this.hsm = new HierarchicalStateMachine(false, this.gameObject);
        var states = new List<IState>();
        states.Add(new DisableState(this, this.hsm));
        states.Add(new NormalState(this, this.hsm));
        states.Add(new MoveOutState(this, this.hsm));
        states.Add(new MoveInState(this, this.hsm));
        states.Add(new EscapeState(this, this.hsm));

        this.hsm.Init(states, "DisableState");

        var bindingManager = BindingManager.Instance;

        if (bindingManager != null)
            bindingManager.AddSource(this, BindName);

        //添加服务器回调
        if (GameData.Instance.UseExternalData == false)
            return;

        if(LevelManager.Instance.levelType!= LevelType.EndlessLevel)
        {
            return;
        }

        this.registerServer = true;
        ClientNetworkService.Instance.ReplyGetLadderLeaderboardEvent += Instance_ReplyGetLeaderboardEvent;

        var gameState = GameStateManager.Instance;
        var selectLevelNode = gameState.SelectedLevelNode;
        ClientNetworkService.Instance.ServerService.GetLadderLeaderboard(PlayerCharacter.Instance.PlayerLadderGroup,0,30);
    }

    

    void OnDestroy()
    {
        var bindingManager = BindingManager.Instance;

        if (bindingManager != null)
            bindingManager.RemoveSource(this);

        // Only unsubscribe when Awake actually subscribed.
        if (!this.registerServer)
            return;

        ClientNetworkService.Instance.ReplyGetLadderLeaderboardEvent -= Instance_ReplyGetLeaderboardEvent;
    }

    void Update()
    {
        this.hsm.Update();
    }

    /// <summary>
    /// The scan starts at the current index, so the target only moves forward through the list.
    /// Example: friend scores 100, 200, 250, index 0, score 150: entry 0 fails (100 is not above
    /// 150), entry 1 matches, and ScoreNeed becomes 50.
    /// </summary>
    void SearchNextFriend(bool init)
    {
        if (this.currenFriendIndex == InvalidFriendIndex)
            return;

        // Outside the initial call, an unchanged score means the target cannot change.
        if (this.currentScore == Convert.ToInt64(GameData.Instance.Score) && init == false)
            return;

        currentScore = Convert.ToInt64(GameData.Instance.Score);
        int currentFriendIndex = this.currenFriendIndex;
        // The index is cleared before the scan, so if no entry matches it stays invalid and later
        // searches stop.
        this.currenFriendIndex = InvalidFriendIndex;

        for (int i = currentFriendIndex; i < this.friendsList.Count; i++)
        {
            FriendItem friendItem = this.friendsList[i];

            if (friendItem.Score > this.currentScore)
            {
                this.currenFriendIndex = i;
                break;
            }
        }

        if (this.currenFriendIndex == InvalidFriendIndex)
        {
            // Nobody is left to beat: the panel slides out, and clearing CurrentFriend hides the
            // score view.
            this.hsm.ChangeState("EscapeState", true);
            this.CurrentFriend = null;
        }
        else
        {
            var oldCurrentFriend = this.CurrentFriend;
            this.CurrentFriend = this.friendsList[this.currenFriendIndex];

            if (oldCurrentFriend != this.CurrentFriend)
            {

                // In normal play, MoveOutState's exit fills in ScoreNeed for the new friend while
                // the panel is hidden. On the initial search the value is set at once and the
                // state goes straight to NormalState.
                if (!init)
                {
                    this.hsm.ChangeState("MoveOutState", true);
                }
                else {
                    this.ScoreNeed = this.CurrentFriend.Score - this.currentScore;
                    this.NotifyAllPropertiesChanged();
                    this.hsm.ChangeState("NormalState", true);
                }
                
            }
            else if (this.CurrentFriend != null)
            {

               // Same target, new score: only the remaining gap is refreshed.
               this.ScoreNeed = this.CurrentFriend.Score - this.currentScore;
            }
        }
    }

    private void Instance_ReplyGetLeaderboardEvent(RankResult result, LeaderboardReplyMessage msg)
    {
        // Failed replies leave the existing list and state untouched.
        if (result != RankResult.Success)
        { 
            return;
        }

        var playerCharacter = PlayerCharacter.Instance;
        FriendItem currentFriend = null;

        if (this.friendsList == null)
        {
            this.friendsList = new List<FriendItem>();
        }
        else
        {
            this.friendsList.Clear();
        }

        int index = 0;

        foreach (var entry in msg.entryList)
        {
            

            // The player's own entry is skipped, so index counts only other entries.
            if (playerCharacter.PlayerMsg.UserID == entry.userID)
                continue;

            currentFriend = new FriendItem()
            {
                   Name = entry.userName,
                    Icon = entry.icon,
                    Score = entry.score
            };

            // An entry whose name equals its ID gets a guest prefix on its display name.
            if (entry.userName == entry.userID)
            {
                currentFriend.Name = "游客" + currentFriend.Name;
            }

           
            // Example: with three configured scores [a, b, c] and increaseScore 10, index 3 gets c
            // + 10 and index 4 gets c + 20.
            if (index >= this.friendsScoreConfigs.Length)
            {
                var increaseIndex = index - this.friendsScoreConfigs.Length+1;

                currentFriend.Score = friendsScoreConfigs[friendsScoreConfigs.Length - 1] + this.increaseScore * increaseIndex;
            }
            else
            {
                //使用配置的积分
                currentFriend.Score = this.friendsScoreConfigs[index];
            }
            index++;
            this.friendsList.Add(currentFriend);
        }

        // Start the search from the beginning of the freshly built list.
        this.currenFriendIndex = 0;

        // With an empty list the state is left unchanged and no search runs.
        if (this.friendsList.Count == 0)
        {
            this.currenFriendIndex = InvalidFriendIndex;
            return;
        }

        this.SearchNextFriend(true);
    }

    /// <summary>
    /// Hides the whole panel on entry; this is the initial state and also where EscapeState ends.
    /// </summary>
    class DisableState : State<InGameFriendsViewModel>
    {
        public DisableState(InGameFriendsViewModel owner, HierarchicalStateMachine hsm )
            : base(owner,hsm)
        {
            
        }

        public override void OnEnter()
        {
            this.owner.EnableView = false;
        }
    }

    /// <summary>
    /// Shows the panel and re-checks the target every frame.
    /// </summary>
    class NormalState : State<InGameFriendsViewModel>
    {
        public NormalState(InGameFriendsViewModel owner, HierarchicalStateMachine hsm)
         : base(owner, hsm)
        {

        }

        public override void OnEnter()
        {
            this.owner.EnableView = true;
        }

        public override void Update()
        {
            this.owner.SearchNextFriend(false);
        }
    }

    /// <summary>
    /// The timer length is read from moveOutDuration when the state is built in Awake. On entry the
    /// animation fires and ScoreNeed is zeroed. On exit the gap for the new friend is computed and
    /// all properties are re-notified, so name and icon change before MoveInState plays.
    /// </summary>
    class MoveOutState : State<InGameFriendsViewModel>
    {
        public MoveOutState(InGameFriendsViewModel owner, HierarchicalStateMachine hsm)
         : base(owner, hsm)
        {
            this.timer = new Timer(this.owner.moveOutDuration,false);
        }

        Timer timer;

        public override void OnEnter()
        {
            this.timer.Reset();
            this.owner.MoveOutAnimation.SetTrigger();
            this.owner.ScoreNeed = 0;
        }
        public override void Update()
        {
            this.timer.Update();
            if (this.timer.IsEnd)
            {
                this.hsm.ChangeState("MoveInState",true);
            }
        }

        public override void OnExit()
        {
            if (this.owner.CurrentFriend != null)
            {
                this.owner.ScoreNeed = this.owner.CurrentFriend.Score - this.owner.currentScore;
            } 

            this.owner.NotifyAllPropertiesChanged();
        }
    }

    /// <summary>
    /// Plays the move-in animation for moveInDuration seconds, then returns to NormalState.
    /// </summary>
    class MoveInState : State<InGameFriendsViewModel>
    {
        public MoveInState(InGameFriendsViewModel owner, HierarchicalStateMachine hsm)
         : base(owner, hsm)
        {
            this.timer = new Timer(this.owner.moveInDuration, false);
        }

        Timer timer;

        public override void OnEnter()
        {
            this.timer.Reset();
            this.owner.MoveInAnimation.SetTrigger();
        }
        public override void Update()
        {
            this.timer.Update();
            if (this.timer.IsEnd)
            {
                this.hsm.ChangeState("NormalState", true);
            }
        }
    }




    /// <summary>
    /// Plays the move-out animation for moveOutDuration seconds, then switches to DisableState,
    /// which hides the panel.
    /// </summary>
    class EscapeState : State<InGameFriendsViewModel>
    { 

        public EscapeState(InGameFriendsViewModel owner, HierarchicalStateMachine hsm)
         : base(owner, hsm)
        {
            this.timer = new Timer(this.owner.moveOutDuration, false);
        }

        Timer timer;

        public override void OnEnter()
        {
            this.timer.Reset();
            this.owner.MoveOutAnimation.SetTrigger();
        }
        public override void Update()
        {
            this.timer.Update();
            if (this.timer.IsEnd)
            {
                this.hsm.ChangeState("DisableState", true);
            }
        }
    }

}
