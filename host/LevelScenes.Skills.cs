// The skill and boost parts of the level scenes (issue 12): the points the placeholder chunk gains for
// them, a speed pad (BoostGround) that speeds the player up while it runs over it.
using FluffyUnderware.Curvy;
using UnityEngine;

public static partial class LevelScenes
{
    /// <summary>
    /// A speed pad the level brings in distance along lane, length long on that lane: running over it
    /// speeds the player up to maxSpeed, with its boost box on. Before the chunk measures its points.
    /// </summary>
    public static GameElementPoint AddBoostGround(GameObject chunk, CurvySpline lane, float distance, float length, float maxSpeed)
    {
        var point = Combat.Point(chunk, "BoostGroundPoint", lane, distance);
        point.prefab = Inactive("BoostGround");
        var box = point.prefab.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 1f, length / 2f);
        box.size = new Vector3(LaneWidth, 2f, length);
        point.prefab.AddComponent<BoostGround>().maxSpeed = maxSpeed;
        return point;
    }
}
