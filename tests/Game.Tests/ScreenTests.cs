/*
 * Drives the screen managers on bare GameObjects: ScreenManagerEx's stack of named states with
 * enter and exit events, MessageBoxManager's boxes, answers and priority queue, and a DataContext
 * binding the player's data to a plain object. Views are inactive children named after their state
 * or box. Each test reads their activeSelf to see what a manager opened or closed.
 */
using System.Collections.Generic;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine;
using Xunit;

public class ScreenTests : EngineTest
{
    /// <summary>
    /// Views start inactive so only the manager can show them.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(false);
        return child;
    }

    /// <summary>
    /// Plain target whose properties the bindings write into.
    /// </summary>
    private class Header
    {
        public long Gold { get; set; }
        public string Hearts { get; set; }
    }

    [Fact]
    public void AStartEndsOnTheMainMenuPanelShowingThePlayersGoldAndHearts()
    {
        StartGame();
        Assert.Equal("MainMenuPanel", ScreenManagerEx.Instance.GetPeekStateName());

        // A header view bound to the player's data that the main menu registers.
        var header = new Header();
        // The context reads the source registered as PlayerInfo and copies its Gold and
        // StaminaString values into the header's Gold and Hearts.
        var context = new GameObject("Header").AddComponent<DataContext>();
        context.sourceName = "PlayerInfo";
        context.AddBinding(new Binding("Gold", header, "Gold"));
        context.AddBinding(new Binding("StaminaString", header, "Hearts"));
        // Claiming the daily reward gives the new player 100 gold, and two frames let the pushed
        // change reach the bound header. Hearts read as current over maximum, 30 of 30.
        ClientService.Instance.ServerService.ClaimDailyReward();
        RunFrames(2);

        Assert.Equal(100, header.Gold);
        Assert.Equal("30/30", header.Hearts);
    }

    [Fact]
    public void PushAndPopRunTheEnterAndExitEventsOfTheTopState()
    {
        var root = new GameObject("ScreenManagerEx");
        var rolePanel = Child(root, "RoleMenuPanel");
        var manager = root.AddComponent<ScreenManagerEx>();
        manager.startState = "MainMenuPanel";
        var log = new List<string>();
        manager.RegisterStateEvent("MainMenuPanel", () => log.Add("enter main"), () => log.Add("exit main"));
        manager.RegisterStateEvent("RoleMenuPanel", () => log.Add("enter role"), () => log.Add("exit role"));
        // The first frame enters the start state, logging "enter main"; MainMenuPanel needs no
        // view of its own here.
        RunFrames(1);

        manager.PushState("RoleMenuPanel");
        Assert.True(rolePanel.activeSelf);
        // Push exits the old top before entering the new one, and pop does the reverse, which the
        // log's order shows.
        manager.PopState();

        Assert.False(rolePanel.activeSelf);
        Assert.Equal("MainMenuPanel", manager.GetPeekStateName());
        Assert.Equal(new[] { "enter main", "exit main", "enter role", "exit role", "enter main" }, log);
    }

    [Fact]
    public void AYesAnswerClosesTheBoxAndReachesItsCallback()
    {
        var root = new GameObject("MessageBoxManager");
        var view = Child(root, "GameExitMessagebox");
        var manager = root.AddComponent<MessageBoxManager>();
        var answers = new List<MessageBoxResult>();
        manager.Open("GameExitMessagebox", new MessageBoxManager.MessageBoxArgs { titleText = "Quit", resultCallback = answers.Add });
        var box = manager.GetMessageBoxItem("GameExitMessagebox");
        Assert.True(view.activeSelf);
        Assert.Equal("Quit", box.TitleText);

        box.YesCommand.Execute();
        // The Yes answer already closed the box, so this No never reaches the callback.
        box.NoCommand.Execute();

        Assert.False(view.activeSelf);
        Assert.Equal(new[] { MessageBoxResult.Yes }, answers);
    }

    [Fact]
    public void PendingBoxesOpenOneByOneByPriority()
    {
        var root = new GameObject("MessageBoxManager");
        Child(root, "SignInPanel");
        var ladderUp = Child(root, "LadderUpMessageBox");
        var vip = Child(root, "VIPPanel");
        var manager = root.AddComponent<MessageBoxManager>();
        manager.Open("SignInPanel", new MessageBoxManager.MessageBoxArgs());
        manager.PendingOpen("LadderUpMessageBox", new MessageBoxManager.MessageBoxArgs());
        // VIPPanel is queued later with priority 1, yet opens before LadderUpMessageBox left at
        // the default. Each pending box waits until the open one closes.
        manager.PendingOpen("VIPPanel", new MessageBoxManager.MessageBoxArgs(), 1);
        Assert.False(vip.activeSelf);

        manager.Close("SignInPanel", true);
        Assert.True(vip.activeSelf);
        Assert.False(ladderUp.activeSelf);

        manager.Close("VIPPanel", true);
        Assert.True(ladderUp.activeSelf);
    }
}
