// A story level under the host: started as the level box starts it, run on the placeholder track (lanes,
// coin, goal zone) through the game's input, ending on the results scene and the server's reply.
using System;
using System.IO;
using System.Linq;
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : EngineTest
{
    private readonly StringWriter errors = new StringWriter();

    /// <summary>
    /// From a started game, the first level as the level box starts it (LevelBeginViewModel): a click
    /// on its node selects it in story mode, StartStoryLevelCommand asks the server, and on the
    /// server's success the fly command loads the level's scene through SceneLoaderManager. What is
    /// logged as an error from then on is kept.
    /// </summary>
    private PlayerController StartStoryLevel()
    {
        StartGame();
        var node = GameStateManager.Instance.LevelNodeList.First(n => n.NestLevelData.LevelID == 1);
        GameDataManager.GetInstance().statisticData.levelModel = GameLevelModeType.StoryMode;
        GameStateManager.Instance.SelectedLevelNode = node;
        Console.SetError(errors);
        // ClientService outlives the test: its handler goes once it has answered.
        Action<LevelResult> onReply = null;
        onReply = result =>
        {
            ClientService.Instance.ReplyStartStoryLevelEvent -= onReply;
            Assert.Equal(LevelResult.Success, result);
            SceneLoaderManager.LoadScene(node.NestLevelData.SceneName);
        };
        ClientService.Instance.ReplyStartStoryLevelEvent += onReply;
        ClientService.Instance.ServerService.StartStoryLevel(node.NestLevelData.LevelID);
        RunUntil(() => SceneManager.GetActiveScene().name == "ForestScene", 20);
        RunFrames(2);
        return PlayerController.Instance;
    }

    private static void RunUntil(Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++) RunFrames(1);
        Assert.True(done());
    }

    private static void Swipe(Vector2 from, Vector2 to)
    {
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, position = from });
        RunFrames(1);
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Ended, position = to });
        RunFrames(1);
        EngineHost.SetTouches();
    }

    /// <summary>
    /// The results scene once its reply and animations are through, the run having logged no
    /// exception. The game is then quit, which ends the server's heart refill, as a fresh process has it.
    /// </summary>
    private StatisticViewModel Results()
    {
        RunUntil(() => SceneManager.GetActiveScene().name == "Statistic", 300);
        RunFrames(100);
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.DoesNotContain("Exception", errors.ToString());
        var results = UnityEngine.Object.FindObjectOfType<StatisticViewModel>();
        EngineHost.Quit();
        return results;
    }

    [Fact]
    public void StoryLevelRunsAlongTheLanesCollectsTheCoinReachesTheGoalAndShowsTheServersReply()
    {
        var player = StartStoryLevel();
        var chunk = UnityEngine.Object.FindObjectOfType<Chunk>();
        var center = chunk.centerLane.GetComponent<CurvySpline>();
        float z = player.transform.position.z;
        RunFrames(10);
        Assert.Same(center, player.locomotion.CurrentSpline);
        Assert.True(player.transform.position.z > z + 2f);
        Assert.Equal(0f, player.transform.position.x, 3);

        Swipe(new Vector2(100, 300), new Vector2(400, 300));
        RunFrames(15);
        Assert.Same(chunk.centerLane.rightSpline, player.locomotion.CurrentSpline);
        Assert.Equal(2f, player.transform.position.x, 3);
        Assert.Equal(0, GameData.Instance.GoldNumber);

        RunUntil(() => GameData.Instance.GoldNumber > 0, 100);
        double gold = GameData.Instance.GoldNumber;
        RunUntil(() => player.IsVictory, 150);

        var replies = 0;
        Action<LevelResult, LevelEndReplyMessage> onEnd = (result, message) => replies++;
        ClientService.Instance.ReplyEndStoryLevelEvent += onEnd;
        var results = Results();
        ClientService.Instance.ReplyEndStoryLevelEvent -= onEnd;
        Assert.Equal(1, replies);
        Assert.Equal(Convert.ToInt64(gold), results.Coin);
        Assert.False(results.IsSuccess);
        Assert.True(results.IsFixedRewardEmpty);
        Assert.Single(results.PickUpRewardItemList);
    }

    [Fact]
    public void DeathWithTheReviveChosenRunsOnFromWhereThePlayerFell()
    {
        var player = StartStoryLevel();
        var hazard = Hazard(player);
        RunUntil(() => GamePropManager.Instance.OverPropPanelEnable, 90);
        UnityEngine.Object.Destroy(hazard);

        GamePropManager.Instance.ReviveCommand.Execute();
        RunUntil(() => !player.IsDead, 120);
        var z = player.transform.position.z;
        RunFrames(120);
        Assert.False(player.IsDead);
        Assert.False(LevelStateMachine.GetInstance().IsPaused);
        Assert.True(player.transform.position.z > z + 5f);
        Assert.DoesNotContain("Exception", errors.ToString());
    }

    [Fact]
    public void DeathWithoutReviveEndsOnTheResults()
    {
        var player = StartStoryLevel();
        Hazard(player);

        RunUntil(() => player.IsDead, 30);
        RunUntil(() => GamePropManager.Instance.OverPropPanelEnable, 60);
        Assert.True(LevelStateMachine.GetInstance().IsPaused);

        // The first levels revive for free and wait for the player's choice: no revive.
        RunFrames(200);
        Assert.Equal("ForestScene", SceneManager.GetActiveScene().name);
        GamePropManager.Instance.StatisticCommand.Execute();

        var results = Results();
        Assert.False(results.IsSuccess);
        Assert.Equal("Defeat 0/5 enemies", results.TargetDesc);
    }

    [Fact]
    public void QuestionPointsStopTheRunForTheQuestionnaireAWrongAnswerRunsOnARightOnesCardCountsItsGold()
    {
        LevelScenes.ExtraPoints = (chunk, lanes) =>
        {
            LevelScenes.AddQuestionTrigger(chunk, lanes[1], 10f);
            LevelScenes.AddQuestionTrigger(chunk, lanes[1], 20f);
        };
        PlayerController player;
        try { player = StartStoryLevel(); } finally { LevelScenes.ExtraPoints = null; }
        var board = PutQuestionViewModel.Instance;
        var box = MessageBoxManager.Instance.transform.Find("QuestionMessagebox").gameObject;
        // Every question of the data is answered B.
        RunUntil(() => box.activeSelf, 60);
        var z = player.transform.position.z;
        board.AnswerItems.First(a => a.ItemAnswer != Answer.B).SelectedCommand.Execute();
        RunFrames(10);
        Assert.Equal(z, player.transform.position.z);
        RunUntil(() => !box.activeSelf, 60);

        RunUntil(() => box.activeSelf, 60);
        // The first board's card is not kept.
        Assert.Single(board.RewardItemList);
        board.AnswerItems.First(a => a.ItemAnswer == Answer.B).SelectedCommand.Execute();
        RunUntil(() => board.AnswerSuccess, 60);
        var claimed = PutQuestionResult.NoQuestion;
        Action<PutQuestionResult, QuestionRewardReplyMessage> onClaim = (result, message) => claimed = result;
        ClientService.Instance.ReplyClaimQuestionRewardEvent += onClaim;
        var card = board.RewardItemList[0];
        card.ClickCommand.Execute();
        RunFrames(1);
        ClientService.Instance.ReplyClaimQuestionRewardEvent -= onClaim;
        Assert.Equal(PutQuestionResult.Success, claimed);
        // The card flies to the gold, and the other cards show.
        RunUntil(() => board.SelectFinish, 60);
        card.FlyFinishCommand.Execute();
        Assert.Equal(card.Count, GameData.Instance.GoldNumber);
        board.ExitCommand.Execute();
        z = player.transform.position.z;
        RunFrames(10);
        Assert.False(box.activeSelf);
        Assert.True(player.transform.position.z > z + 2f);
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.Equal("", errors.ToString());
        EngineHost.Quit();
    }

    /// <summary>A zone 5 m ahead of the player that takes all its HP.</summary>
    private static GameObject Hazard(PlayerController player)
    {
        var hazard = new GameObject("Hazard");
        hazard.transform.position = player.transform.position + new Vector3(0f, 1f, 5f);
        hazard.AddComponent<BoxCollider>().isTrigger = true;
        var zone = hazard.AddComponent<DamageZone>();
        zone.targetTags = new[] { "Player" };
        zone.damage.damagePoint = 100f;
        return hazard;
    }

    /// <summary>An endless run, started as the endless screen starts it; what is logged as an error is kept.</summary>
    private PlayerController StartEndlessLevel()
    {
        StartGame();
        GameDataManager.GetInstance().statisticData.levelModel = GameLevelModeType.EndlessMode;
        ClientService.Instance.ServerService.StartEndlessLevel();
        RunFrames(1);
        Console.SetError(errors);
        SceneLoaderManager.LoadScene("ForestScene");
        RunUntil(() => SceneManager.GetActiveScene().name == "ForestScene", 20);
        RunFrames(2);
        return PlayerController.Instance;
    }

    [Fact]
    public void EndlessRunEndsOnItsResultsPanelAfterTheOfflineReconnectPrompt()
    {
        var player = StartEndlessLevel();
        Hazard(player);
        RunUntil(() => GamePropManager.Instance.OverPropPanelEnable, 90);
        GamePropManager.Instance.StatisticCommand.Execute();

        // Offline, the ladder's end asks to reconnect; no goes on to the results.
        RunUntil(() => SceneManager.GetActiveScene().name == "EndlessStatistic", 300);
        RunFrames(30);
        MessageBoxManager.Instance.GetMessageBoxItem("GameExitMessagebox").NoCommand.Execute();
        RunFrames(30);
        Assert.Equal("EndlessStatisticPanel", ScreenManagerEx.Instance.GetPeekStateName());
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.DoesNotContain("Exception", errors.ToString());
        EngineHost.Quit();
    }

    [Fact]
    public void EndlessReviveWithoutDiamondsOffersTheDiamondBundleWhichUnpaidEndsTheRunOnItsResults()
    {
        var player = StartEndlessLevel();
        Hazard(player);
        RunUntil(() => GamePropManager.Instance.OverPropPanelEnable, 90);
        Assert.Equal(0, GamePropManager.Instance.Diamond);

        GamePropManager.Instance.ReviveCommand.Execute();
        RunFrames(2);
        var bundle = PopManager.Instance.GetBaseBundleViewModel(PackageCategoryFlag.BigDiamondBundle);
        Assert.True(MessageBoxManager.Instance.transform.Find(bundle.messageboxName).gameObject.activeSelf);
        bundle.ClaimCommand.Execute();
        RunUntil(() => SceneManager.GetActiveScene().name == "EndlessStatistic", 300);
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.Equal("", errors.ToString());
        EngineHost.Quit();
    }

    [Fact]
    public void EndlessRunShowsItsEnemyGrowthTutorialOnceAndGoesOnWhenItIsClosed()
    {
        var player = StartEndlessLevel();
        // The enemies grow every 10 m instead of every 1000 m.
        GameData.Instance.enemyGrowthDistance = 10;
        var hint = GameElementSplineMove.Instance.tutorialHint;
        RunUntil(() => hint.activeSelf, 300);
        Assert.True(hint.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(TutorialManager.TutorialCompleted, PlayerPrefs.GetString("EnemyGrowthHint"));

        hint.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        var z = player.transform.position.z;
        RunFrames(200);
        Assert.False(hint.activeSelf);
        Assert.True(player.transform.position.z > z + 10f);
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.DoesNotContain("Exception", errors.ToString());
        EngineHost.Quit();
    }
}
