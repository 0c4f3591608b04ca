/*
 * Starts the game through Program's entry points and checks the scenes, guide progress, save data
 * and purchases that result, stepping the engine with RunFrames. A second launch is
 * EngineHost.Quit, then ResetEngine, then a fresh start, so anything seen after it must have come
 * through what the first run kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gravity.DravoRo;
using Plugins;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void HostRunsTheGivenFramesAndExits()
    {
        // The argument "10" goes in as text and Main returns 0; afterwards the active scene is
        // still the cartoon that a start opens on.
        Assert.Equal(0, Program.Main(new[] { "10" }));
        Assert.Equal("StartCartoon", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NewPlayersFirstStartShowsTheCartoonWhoseSkipReachesTheMainMenuAndASecondStartGoesStraightThere()
    {
        // Standard error is swapped for a StringWriter so the last assertion can require that both
        // starts wrote nothing to it; the old writer is put back first, so a failing assertion
        // leaves the console as it was.
        var console = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        Program.Start();
        RunFrames(10);
        Assert.Equal("StartCartoon", SceneManager.GetActiveScene().name);
        var splash = UnityEngine.Object.FindObjectOfType<SplashSceneController>();
        // Continue waits for the story's last panel.
        splash.ContinueCommand.Execute();
        Assert.Equal("StoryPanel1", ScreenManagerEx.Instance.GetPeekStateName());
        // Ninety frames with no input carry the story from its first panel to its third, where
        // Continue then moves on to InfoPanel.
        RunFrames(90);
        Assert.Equal("StoryPanel3", ScreenManagerEx.Instance.GetPeekStateName());
        splash.ContinueCommand.Execute();
        Assert.Equal("InfoPanel", ScreenManagerEx.Instance.GetPeekStateName());
        Assert.True(splash.startUp.activeSelf && splash.character.activeSelf);

        UnityEngine.Object.FindObjectOfType<StartCartoonViewModel>().SkipCommand.Execute();
        RunFrames(10);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // The second start reaches MainMenu within ten frames without the cartoon, so the skip was
        // kept across the restart.
        EngineHost.Quit();
        ResetEngine();
        Program.Start();
        RunFrames(10);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Console.SetError(console);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void TwentyTapsOfTheCartoonsTutorialSkipLeaveEveryGuideStageDoneAndEveryFeatureUnlockedAfterARestart()
    {
        Program.Start();
        RunFrames(10);
        var cartoon = UnityEngine.Object.FindObjectOfType<StartCartoonViewModel>();
        // Each execution counts one tap; after the twentieth, CanExecute is false.
        for (int i = 0; i < 20; i++) cartoon.SkipTutorialCommand.Execute();
        Assert.False(cartoon.SkipTutorialCommand.CanExecute());
        RunFrames(1);
        // The guide counts them done in this session too, so that none is saved again over the skip
        // (the first endless run saves its stage when the guide does not count it done).
        Assert.True(TutorialGuideManagerZMCYB.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.FirstPlayEndless));
        // After the restart the guide reports tutorials off, every GuideStageType complete and
        // every ConditionTutorialStage but None unlocked.
        EngineHost.Quit();
        ResetEngine();
        StartGame();
        var guide = TutorialGuideManagerZMCYB.Instance;
        Assert.False(guide.CheckTutorialEnabled());
        foreach (GuideStageType stage in Enum.GetValues(typeof(GuideStageType))) Assert.True(guide.CheckSatgeStateComplete(stage));
        foreach (ConditionTutorialStage stage in Enum.GetValues(typeof(ConditionTutorialStage))) Assert.True(stage == ConditionTutorialStage.None || guide.CheckIsUnlocked(stage));
    }

    [Fact]
    public void StartReachesTheMainMenuWithThePlayersDataAndASecondStartLoadsTheSave()
    {
        StartGame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        var player = PlayerCharacter.Instance;
        Assert.Equal(0, player.Gold);
        Assert.Equal(0, player.Diamond);
        Assert.Equal(30, player.Stamina);
        Assert.Equal("MC_ZGL", BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.ItemID);

        // The reward is applied on the next frame, taking gold from 0 to 100; the same 100 after
        // the restart shows it was saved.
        ClientService.Instance.ServerService.ClaimDailyReward();
        RunFrames(1);
        Assert.Equal(100, player.Gold);

        EngineHost.Quit();
        ResetEngine();
        StartGame();
        Assert.Equal(100, PlayerCharacter.Instance.Gold);
    }

    [Fact]
    public void RealMoneyItemIsRefusedUnpaidAndGrantedOnlyWhenPaid()
    {
        StartGame();
        var replies = new List<InventoryResult>();
        // Only each reply's result is kept, so the list shows both how many replies came and what
        // they said.
        ClientService.Instance.ReplyBuyShopItemEvent += (result, id, error) => replies.Add(result);

        ClientService.Instance.ServerService.BuyShopItem(5);
        RunFrames(1);
        Assert.Equal(new[] { InventoryResult.PurchaseFailed }, replies);
        Assert.Equal(0, PlayerCharacter.Instance.Diamond);

        // With this answer set, the same item 5 is granted and diamonds rise above 0.
        PaymentPlugin.AnswerNextPaymentAsPaid();
        ClientService.Instance.ServerService.BuyShopItem(5);
        RunFrames(1);
        Assert.True(PlayerCharacter.Instance.Diamond > 0);
    }
}
