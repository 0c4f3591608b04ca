// Obstacles and breakables in a story level (issue 12), met through the player's input: an obstacle the level's
// GameElementController brings in hurts the player run into, not jumped over or slid under; a crate slid into
// breaks for its score, one run into hurts and breaks; a wall of the chunk run into hurts, breaks for its score
// and lifts the lane lock it held.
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
}
