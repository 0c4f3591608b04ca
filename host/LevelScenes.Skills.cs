// The skill and boost parts of the level scenes: the points the placeholder chunk gains for
// them, a speed pad (BoostGround) that speeds the player up while it runs over it; the weapon skill that
// kills charge and a single tap takes, with the item effect it adds.
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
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

    /// <summary>
    /// The weapon skill of the HUD's PowerUpItemCreator: it loads when the game data give its charge
    /// count (KillEnemyInvincibleCount, the character's passive ability), kills charge it, and a
    /// single tap then makes the player invincible for its duration.
    /// </summary>
    private static void WeaponSkills(PowerUpItemCreator creator)
    {
        creator.weaponSkillConfigs = new[]
        {
            new PowerUpItemCreator.WeaponConfigData
            {
                creatorType = PowerUpItemCreator.CreateTargetType.InvincibleItem,
                conditionType = PowerUpItemCreator.ConditionType.KillEnemy,
                dataType = ModifyDataType.KillEnemyInvincibleCount,
                duration = 5f,
                iconName = "Icon_Invincible",
            },
        };
    }

    /// <summary>The invincible player state the weapon skill adds (ItemEffectManager keys it by name).</summary>
    private static GameObject WeaponSkillEffect()
    {
        return PowerUps.PlayerState("InvinciblePlayerStateEffect", StateEffectType.Invincible);
    }
}
