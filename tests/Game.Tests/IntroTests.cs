// The level's intro cut-scenes, as a level scene holding one plays it when the level starts, and the zones
// of a tutorial level.
using UnityEngine;
using Xunit;

public class IntroTests : CombatTest
{
    [Fact]
    public void IntroPlaysAsTheLevelStartsThenTheRunGoesOnFromWhereItLeftThePlayer()
    {
        SequenceAnimatorController intro = null;
        // The intro goes on the lane at index 1. The 10f shows up below as the z where the player
        // is left, within half a metre.
        EnterLevel((chunk, lanes) => intro = LevelScenes.AddIntro(chunk, lanes[1], 10f, 1f));
        Assert.True(Player.Hsm.In("IntroState"));
        Assert.False(GameInput.Instance.EnableInput);
        Assert.False(LevelStateMachine.GetInstance().isIntroEnd);

        // Polls one frame at a time for at most 90 frames and stops as soon as the intro ends, so
        // a stuck intro fails the next assertion instead of looping.
        for (int i = 0; i < 90 && !LevelStateMachine.GetInstance().isIntroEnd; i++) RunFrames(1);
        Assert.True(LevelStateMachine.GetInstance().isIntroEnd);
        Assert.True(GameInput.Instance.EnableInput);
        Assert.InRange(Player.transform.position.z, 9.5f, 10.5f);
        RunFrames(30);
        // Unity's bool conversion on a destroyed object gives false, so this checks that the intro
        // object is gone.
        Assert.False(intro);
        Assert.True(Player.Hsm.In("IdleState"));
        // The player waits where the intro left it until its first move.
        Swipe(new Vector2(100f, 100f), new Vector2(300f, 100f));
        RunFrames(30);
        Assert.True(Player.transform.position.z > 12f);
        AssertNoErrors();
    }

    [Fact]
    public void PortalIntroTakesThePlayerAndTheCameraFromItsPassageToTheLane()
    {
        SequenceSimulator intro = null;
        EnterLevel((chunk, lanes) => intro = LevelScenes.AddPortalIntro(chunk, lanes[1]));
        Assert.True(Player.Hsm.In("IntroState"));
        Assert.Equal(20f, Player.transform.position.x, 3);

        // The portal intro gets up to 300 frames to carry the player from x 20 to the lane at x 0.
        for (int i = 0; i < 300 && !LevelStateMachine.GetInstance().isIntroEnd; i++) RunFrames(1);
        Assert.True(LevelStateMachine.GetInstance().isIntroEnd);
        Assert.False(intro);
        Assert.True(Player.Hsm.In("IdleState"));
        Assert.Equal(0f, Player.transform.position.x, 3);
        Assert.InRange(RunnerCamera.Instance.transform.position.x, -1f, 1f);
        Assert.True(GameInput.Instance.EnableInput);
        AssertNoErrors();
    }

    [Fact]
    public void TutorialZoneSlowsTheRunUntilTheAskedMoveIsMadeThenTheRunGoesOn()
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddTutorialTrigger(chunk, lanes[1], 15f, TutorialManager.TutorialTrigger.SideLeft));
        var hint = InputGuiderHint.Instance;
        for (int i = 0; i < 90 && !hint.EnableLeftHint; i++) RunFrames(1);
        Assert.True(hint.EnableLeftHint);
        Assert.Equal("Swipe left to move", TutorialManager.Instance.HintDesc);
        RunFrames(30);
        // Thirty frames after the hint shows, a time scale of 0 is still holding the run until the
        // swipe.
        Assert.Equal(0f, Time.timeScale);

        // A swipe from x 300 to x 100 is a left move. The hint clears and the time scale is back
        // to 1 within the swipe's own two frames.
        Swipe(new Vector2(300f, 100f), new Vector2(100f, 100f));
        Assert.False(hint.EnableLeftHint);
        Assert.Equal(1f, Time.timeScale);
        RunFrames(30);
        // One lane left of the centre lane is x -2.
        Assert.Equal(-2f, Player.transform.position.x, 1);
        AssertNoErrors();
    }
}
