// Obstacles and breakables in a level, met through the player's input: an obstacle the level's
// GameElementController brings in hurts the player run into, not jumped over or slid under; a crate slid into
// breaks for its score, one run into hurts and breaks; a wall of the chunk run into hurts, breaks for its score
// and lifts the lane lock it held; a bomb crate shot blows up, knocking away the obstacles beside it; an
// obstacle or egg hops into the player's lane as it nears; the boost of an endless run knocks away and smashes
// what is in its way and shows the broken road's road.
using System.Linq;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine;
using Xunit;

public class ObstacleTests : CombatTest
{
    /// <summary>Runs until the target is the given distance ahead of the player.</summary>
    void RunUntilAhead(Component target, float distance)
    {
        for (int i = 0; i < 200 && target.transform.position.z - Player.transform.position.z > distance; i++) RunFrames(1);
    }

    // A low obstacle run into or jumped over (swipe up), a high one slid under (swipe down).
    [Theory]
    [InlineData(false, 0, true)]
    [InlineData(false, 1, false)]
    [InlineData(true, -1, false)]
    public void ObstacleRunIntoHurtsThePlayerButNotJumpedOverOrSlidUnder(bool high, int swipe, bool hurt)
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddObstacle(chunk, lanes[1], 20f, high));
        var obstacle = Object.FindObjectOfType<Obstacle>();
        var hp = Player.attributeConfig.HP;
        RunUntilAhead(obstacle, 3f);
        if (swipe != 0)
            Swipe(new Vector2(300, 300), new Vector2(300, 300 + 200 * swipe));
        RunFrames(60);
        Assert.True(Player.Hsm.In("IdleState"));
        Assert.Equal(hurt ? hp - 1 : hp, Player.attributeConfig.HP);
        // What the player runs into goes.
        Assert.Equal(!hurt, obstacle.gameObject.activeSelf);
        AssertNoErrors();
    }

    // The slide's box breaks the crate before the crate's box meets the player, which hurts the one who
    // runs into it and smashes the crate without score.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CrateSlidIntoBreaksForItsScoreAndRunIntoHurtsAndBreaks(bool slide)
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddCrate(chunk, lanes[1], 20f));
        var crate = Object.FindObjectOfType<Crate>();
        // The chunk's moving group the crate is put under, where its debris plays.
        var group = crate.transform.parent;
        var hp = Player.attributeConfig.HP;
        RunUntilAhead(crate, 3f);
        if (slide)
            Swipe(new Vector2(300, 300), new Vector2(300, 100));
        RunFrames(30);
        var data = GameData.Instance;
        Assert.True(crate.IsDead);
        Assert.False(crate.gameObject.activeSelf);
        Assert.Contains(group.GetComponentsInChildren<ParticleSystem>(), fx => fx.name.StartsWith("CrateDebris"));
        Assert.Equal(slide ? hp : hp - 1, Player.attributeConfig.HP);
        Assert.Equal(GameData.CalculateFloatScore(data.DistanceScore) + (slide ? GameData.CalculateFloatScore(crate.score) : 0f), data.Score, 3);
        AssertNoErrors();
    }

    [Fact]
    public void BreakableRunIntoHurtsAndBreaksForItsScoreLiftingItsLaneLock()
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddBreakable(chunk, lanes[1], 20f, LaneSegment.SegmentType.OverrideRight));
        var wall = Object.FindObjectOfType<BreakableEnement>();
        var hp = Player.attributeConfig.HP;
        // Locked: a swipe right keeps the lane.
        Swipe(new Vector2(100, 300), new Vector2(400, 300));
        RunFrames(30);
        Assert.Equal(0f, Player.transform.position.x, 1);

        RunUntilAhead(wall, -1f);
        var data = GameData.Instance;
        Assert.Equal(hp - 1, Player.attributeConfig.HP);
        Assert.False(wall.gameObject.activeSelf);
        Assert.Equal(GameData.CalculateFloatScore(data.DistanceScore) + GameData.CalculateFloatScore(wall.score), data.Score, 3);
        Swipe(new Vector2(100, 300), new Vector2(400, 300));
        RunFrames(30);
        Assert.Equal(2f, Player.transform.position.x, 1);
        AssertNoErrors();
    }

    // The player's shots set off the bomb crate ahead; its blast knocks away the obstacle and the group
    // beside it, each for its score, which fly off and go.
    [Fact]
    public void BombCrateShotBlowsUpKnockingAwayTheObstaclesBesideIt()
    {
        EnterLevel((chunk, lanes) =>
        {
            LevelScenes.AddCrate(chunk, lanes[1], 35f, Crate.CrateType.BombCrate);
            LevelScenes.AddKnockOut(chunk, lanes[0], 35f);
            LevelScenes.AddKnockOut(chunk, lanes[2], 35f, group: true);
        });
        var crate = Object.FindObjectOfType<Crate>();
        var knockOut = Object.FindObjectOfType<KnockOutController>();
        var group = Object.FindObjectOfType<GroupKnockOutController>();
        var hp = Player.attributeConfig.HP;
        for (int i = 0; i < 120 && crate.gameObject.activeSelf; i++) RunFrames(1);
        Assert.False(crate.gameObject.activeSelf);
        // Half a second on: flying off high above the track, their bodies off.
        RunFrames(15);
        Assert.All(group.elements.Append(knockOut), piece => Assert.True(piece.transform.position.y > 1f));
        Assert.True(knockOut.transform.position.x < -3f);
        Assert.False(knockOut.GetComponent<Collider>().enabled || group.GetComponent<Collider>().enabled);
        var data = GameData.Instance;
        Assert.Equal(GameData.CalculateFloatScore(data.DistanceScore) + GameData.CalculateFloatScore(crate.score)
            + GameData.CalculateFloatScore(knockOut.score) + GameData.CalculateFloatScore(group.score), data.Score, 3);
        RunFrames(16);
        Assert.False(knockOut.gameObject.activeSelf);
        Assert.False(group.gameObject.activeSelf);
        Assert.Equal(hp, Player.attributeConfig.HP);
        AssertNoErrors();
    }

    // An obstacle or an egg on the left lane hops over to the player's as the player nears, and hurts it
    // running into it, breaking.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MoveObstacleHopsIntoThePlayersLaneAsItNears(bool egg)
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddMoveObstacle(chunk, lanes[0], 25f, EenemySwitchDirection.Right, egg));
        var obstacle = egg ? (Component)Object.FindObjectOfType<MoveEgg>() : Object.FindObjectOfType<MoveObstacle>();
        var hp = Player.attributeConfig.HP;
        RunUntilAhead(obstacle, 8f);
        Assert.Equal(-2f, obstacle.transform.position.x, 1);
        RunUntilAhead(obstacle, 2f);
        Assert.Equal(0f, obstacle.transform.position.x, 1);
        RunFrames(20);
        Assert.Equal(hp - 1, Player.attributeConfig.HP);
        Assert.False(obstacle.gameObject.activeSelf);
        AssertNoErrors();
    }

    // The boost taken into an endless run: its box knocks away the obstacle in its way and smashes the
    // level's obstacle, whose damage zone does not hurt the boosting player; the broken road's road shows
    // while the player crosses it, and goes once it is crossed.
    [Fact]
    public void BoostKnocksAwayAndSmashesWhatIsInItsWayAndShowsTheBrokenRoadsRoad()
    {
        StartGame();
        LocalServerService.Instance.AddGold(200);
        InstanceManager.Instance.mainMenu.EndlessCommand.Execute();
        RunFrames(3);
        var endless = (EndlessModelViewModel)BindingManager.Instance.GetSource("EndlessModelViewModel");
        BagManager.Instance.PowerUpItemDic["PowerUp_0"].UsePowerUpCommand.Execute();
        RunFrames(3);
        LevelScenes.ExtraPoints = (chunk, lanes) =>
        {
            LevelScenes.AddKnockOut(chunk, lanes[1], 20f);
            LevelScenes.AddLevelObstacle(chunk, lanes[1], 25f);
            LevelScenes.AddBrokenRoad(chunk, lanes[1], 30f, 10f);
        };
        endless.StartEndlessCommand.Execute();
        RunFrames(3);
        endless.FlyCommand.Execute();
        for (int i = 0; i < 300 && !Player; i++) RunFrames(1);
        RunFrames(3);
        var knockOut = Object.FindObjectOfType<KnockOutController>();
        var obstacle = Object.FindObjectOfType<LevelObstacle>();
        var road = Object.FindObjectOfType<BrokenRoad>().road;
        var hp = Player.attributeConfig.HP;
        for (int i = 0; i < 90 && Player.transform.position.z < 32f; i++) RunFrames(1);
        Assert.True(Player.IsBoostMoving);
        Assert.False(knockOut.GetComponent<Collider>().enabled);
        Assert.True(knockOut.transform.position.y > 1f);
        Assert.True(obstacle == null);
        Assert.True(road.activeSelf);
        for (int i = 0; i < 30 && Player.transform.position.z < 42f; i++) RunFrames(1);
        Assert.False(road.activeSelf);
        Assert.Equal(hp, Player.attributeConfig.HP);
        AssertNoErrors();
        // The player closes the game, which stops the server's heart refill the run started.
        EngineHost.Quit();
    }
}
