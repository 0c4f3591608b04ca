// The obstacles of the level scenes (issue 12): the player's parts that meet them, which its prefab holds (the
// front sensor an obstacle blocks, the hit boxes its slide and boost strike with), and the points the
// placeholder chunk gains: an obstacle and a breakable crate, placeholders of the prefabs the level's design
// brings in through GameElementController, and a breakable wall standing in the chunk.
using FluffyUnderware.Curvy;
using UnityEngine;

public static partial class LevelScenes
{
    /// <summary>
    /// The player's front sensor meets what blocks it (tag Block) a metre ahead, its box on the player's
    /// origin, as the slide halves it to pass under what is high; its slide and boost hit boxes strike
    /// enemies and blocks, off until a slide or a boost turns them on. After the player is built, before
    /// its first frame.
    /// </summary>
    public static void AddPlayerObstacles(PlayerController player)
    {
        var block = player.blockSensor;
        block.transform.localPosition = Vector3.zero;
        block.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0.5f);
        block.targetTags = new[] { Tag.Block };
        block.gameObject.AddComponent<SensorEnterHandler>();
        player.rollingConfig.attackBox.targetTags = player.boostController.attackBox.targetTags = new[] { Tag.Enemy, Tag.Block };
        player.rollingConfig.attackBox.damage.attackType = GenericAttackType.PlayerSlide;
        player.boostController.attackBox.damage.attackType = GenericAttackType.PlayerBoost;
        player.boostController.attackBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// An obstacle distance along the lane that the player runs into: a low one (a metre high) that
    /// a jump clears, or a high one (from 1 m to 2.5 m) that a slide passes under.
    /// </summary>
    public static GameElementPoint AddObstacle(GameObject chunk, CurvySpline lane, float distance, bool high = false)
    {
        var point = Combat.Point(chunk, "ObstaclePoint", lane, distance);
        point.prefab = Inactive("Obstacle");
        Block(point.prefab, high);
        point.prefab.AddComponent<Obstacle>().canJumpOver = !high;
        return point;
    }

    /// <summary>
    /// What blocks a lane: a box a metre high on the ground, or a high one from 1 m to 2.5 m. Its own
    /// body makes the collider its own, apart from the chunk's moving group it is put under.
    /// </summary>
    private static void Block(GameObject go, bool high = false)
    {
        go.tag = Tag.Block;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, high ? 1.75f : 0.5f, 0f);
        box.size = new Vector3(1.5f, high ? 1.5f : 1f, 0.5f);
        go.AddComponent<Rigidbody>().isKinematic = true;
    }

    /// <summary>
    /// A breakable wall of the chunk distance along the lane, worth score, that keeps the player from
    /// switching to the locked side while on the lane (its first segment's lock) until it breaks.
    /// </summary>
    public static BreakableEnement AddBreakable(GameObject chunk, CurvySpline lane, float distance, LaneSegment.SegmentType locks)
    {
        var go = Child(chunk, "Breakable", Vector3.zero);
        go.transform.position = lane.transform.TransformPoint(lane.InterpolateByDistance(distance));
        Block(go);
        var segment = lane.GetComponentInChildren<CurvySplineSegment>(true).gameObject.AddComponent<LaneSegment>();
        segment.type = locks;
        go.AddComponent<GameElementExtension>().laneSwitchItems.Add(new GameElementExtension.LaneSwitchItem { overrideSegment = segment, overrideType = locks });
        var wall = go.AddComponent<BreakableEnement>();
        wall.score = 10f;
        return wall;
    }

    /// <summary>
    /// A breakable crate distance along the lane, worth score: the box that hits the player running
    /// into it, and the debris effect it breaks into.
    /// </summary>
    public static GameElementPoint AddCrate(GameObject chunk, CurvySpline lane, float distance)
    {
        var point = Combat.Point(chunk, "CratePoint", lane, distance);
        point.prefab = Inactive("Crate");
        point.prefab.tag = Tag.Enemy;
        point.prefab.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        point.prefab.AddComponent<Rigidbody>().isKinematic = true;
        var crate = point.prefab.AddComponent<Crate>();
        crate.crateType = Crate.CrateType.BreakableCrate;
        crate.score = 10f;
        crate.attackBox = Combat.Box(point.prefab, "AttackBox", new Vector3(0f, 0.5f, 0f), Vector3.one, GenericAttackType.GPENormalAttack, Tag.Player);
        crate.brokenFx = Inactive("CrateDebris");
        crate.brokenFx.AddComponent<ParticleSystem>();
        return point;
    }
}
