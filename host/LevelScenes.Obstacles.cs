// The obstacles of the level scenes: the player's parts that meet them, which its prefab holds (the
// front sensor an obstacle blocks, the hit boxes its slide and boost strike with), and the points the
// placeholder chunk gains: an obstacle, a breakable or bomb crate, obstacles knocked away alone or as a group,
// and obstacles or eggs that hop lanes, placeholders of the prefabs the level's design brings in through
// GameElementController; and standing in the chunk a breakable wall, a level obstacle with its damage zone
// and a broken road.
using System.Linq;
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
    /// A crate distance along the lane, worth score: a breakable one, whose box hits the player running
    /// into it and which breaks into its debris effect; or a bomb crate on its lane, which the player's
    /// shots aim at, and whose blast strikes what is within 3 m.
    /// </summary>
    public static GameElementPoint AddCrate(GameObject chunk, CurvySpline lane, float distance, Crate.CrateType type = Crate.CrateType.BreakableCrate)
    {
        var point = Combat.Point(chunk, "CratePoint", lane, distance);
        point.prefab = Inactive("Crate");
        var crate = CrateBody<Crate>(point.prefab);
        crate.crateType = type;
        if (type == Crate.CrateType.BombCrate)
        {
            crate.laneLocomotion = point.prefab.AddComponent<LaneLocomotion>();
            crate.bombTargetMask = ~0;
            crate.damageRadius = 3f;
        }
        return point;
    }

    /// <summary>A crate's body worth score: the box that hits the player, the debris effect.</summary>
    private static T CrateBody<T>(GameObject go) where T : Crate
    {
        go.tag = Tag.Enemy;
        go.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        go.AddComponent<Rigidbody>().isKinematic = true;
        var crate = go.AddComponent<T>();
        crate.score = 10f;
        crate.attackBox = Combat.Box(go, "AttackBox", new Vector3(0f, 0.5f, 0f), Vector3.one, GenericAttackType.GPENormalAttack, Tag.Player);
        crate.brokenFx = Inactive("CrateDebris");
        crate.brokenFx.AddComponent<ParticleSystem>();
        return crate;
    }

    /// <summary>
    /// An obstacle distance along the lane, worth score, that a boost, a bomb or a special attack
    /// knocks away: it flies off along an arc for a second and goes. As a group, two such pieces
    /// that are knocked away together, the group's body meeting the blow.
    /// </summary>
    public static GameElementPoint AddKnockOut(GameObject chunk, CurvySpline lane, float distance, bool group = false)
    {
        var point = Combat.Point(chunk, "KnockOutPoint", lane, distance);
        point.prefab = Inactive(group ? "KnockOutGroup" : "KnockOut");
        Block(point.prefab);
        point.prefab.AddComponent<Obstacle>();
        if (!group)
            KnockOut(point.prefab);
        else
            point.prefab.AddComponent<GroupKnockOutController>().elements = new[] { -0.4f, 0.4f }
                .Select(x => KnockOut(Child(point.prefab, "Piece", new Vector3(x, 0f, 0f)))).ToArray();
        return point;
    }

    private static KnockOutController KnockOut(GameObject go)
    {
        var knockOut = go.AddComponent<KnockOutController>();
        knockOut.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        knockOut.scale = 2f;
        knockOut.floatingTime = 1f;
        knockOut.maxDirection = new Vector3(1f, 0f, 1f);
        return knockOut;
    }

    /// <summary>
    /// An obstacle distance along the lane that hops over to the lane on the side given once the
    /// player comes within 5 m on that lane: a breakable block, or a breakable egg (a crate) whose box
    /// hits the player.
    /// </summary>
    public static GameElementPoint AddMoveObstacle(GameObject chunk, CurvySpline lane, float distance, EenemySwitchDirection switchLane, bool egg = false)
    {
        var point = Combat.Point(chunk, "MoveObstaclePoint", lane, distance);
        var go = point.prefab = Inactive(egg ? "MoveEgg" : "MoveObstacle");
        var locomotion = go.AddComponent<LaneLocomotion>();
        locomotion.switchDuration = 0.3f;
        go.AddComponent<Animator>();
        var sensor = Combat.Sensor(go, "SwitchLaneSensor", new Vector3(switchLane == EenemySwitchDirection.Left ? -LaneWidth : LaneWidth, 1f, -4f),
            new Vector3(1f, 2f, 2f), Tag.Player);
        var curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        if (egg)
        {
            var moveEgg = CrateBody<MoveEgg>(go);
            moveEgg.crateType = Crate.CrateType.BreakableCrate;
            moveEgg.laneLocomotion = locomotion;
            moveEgg.switchLaneSensor = sensor;
            moveEgg.switchLane = switchLane;
            moveEgg.jumpCurve = curve;
            moveEgg.heightScale = 1f;
        }
        else
        {
            Block(go);
            var obstacle = go.AddComponent<MoveObstacle>();
            obstacle.score = 10f;
            obstacle.laneLocomotion = locomotion;
            obstacle.switchLaneSensor = sensor;
            obstacle.switchLane = switchLane;
            obstacle.jumpCurve = curve;
            obstacle.heightScale = 1f;
        }
        return point;
    }

    /// <summary>
    /// A broken stretch of the chunk, distance along the lane and length long across the lanes: the road
    /// over it shows while a boosting player crosses it, from its entry to its exit.
    /// </summary>
    public static BrokenRoad AddBrokenRoad(GameObject chunk, CurvySpline lane, float distance, float length)
    {
        var go = Child(chunk, "BrokenRoad", Vector3.zero);
        go.transform.position = lane.transform.TransformPoint(lane.InterpolateByDistance(distance));
        var road = go.AddComponent<BrokenRoad>();
        road.road = Child(go, "Road", new Vector3(0f, -0.5f, length / 2f));
        road.road.tag = Tag.Ground;
        road.road.AddComponent<BoxCollider>().size = new Vector3(3 * LaneWidth, 1f, length);
        road.enterTrigger = Combat.Sensor(go, "Enter", Vector3.up, new Vector3(3 * LaneWidth, 2f, 1f), Tag.Player);
        road.exitTrigger = Combat.Sensor(go, "Exit", new Vector3(0f, 1f, length), new Vector3(3 * LaneWidth, 2f, 1f), Tag.Player);
        return road;
    }

    /// <summary>
    /// An obstacle of the chunk distance along the lane whose damage zone hurts the player running into
    /// it and smashes it; a blow of the player's (its slide or boost) smashes it too.
    /// </summary>
    public static LevelObstacle AddLevelObstacle(GameObject chunk, CurvySpline lane, float distance)
    {
        var go = Child(chunk, "LevelObstacle", Vector3.zero);
        go.transform.position = lane.transform.TransformPoint(lane.InterpolateByDistance(distance));
        Block(go);
        var zone = Child(go, "DamageZone", Vector3.zero);
        var box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 0.5f, 0f);
        box.size = new Vector3(1.5f, 1f, 0.5f);
        zone.AddComponent<Rigidbody>().isKinematic = true;
        zone.AddComponent<DamageZone>(z =>
        {
            z.targetTags = new[] { Tag.Player };
            z.damage = new DamageArgs { attackType = GenericAttackType.GPENormalAttack, damagePoint = 1f };
        });
        return go.AddComponent<LevelObstacle>();
    }
}
