// The power-up parts of the level scenes: placeholders of the item effects that the power-ups
// a player takes into a level add by name: the boost (a player state, with the magnet it brings) and the
// shield that takes one hit; and the pickups on a lane that give such an effect.
using FluffyUnderware.Curvy;
using UnityEngine;

public static partial class LevelScenes
{
    /// <summary>
    /// A point of the chunk distance along the lane where the level brings in a pickup that gives the
    /// item effect of type.
    /// </summary>
    public static GameElementPoint AddEffectItem(GameObject chunk, CurvySpline lane, float distance, EffectType type)
    {
        var point = Combat.Point(chunk, "EffectItemPoint", lane, distance);
        point.transform.position += Vector3.up * 0.5f;
        point.prefab = Inactive(type + "Item");
        point.prefab.tag = Tag.Collectable;
        point.prefab.AddComponent<SphereCollider>().isTrigger = true;
        point.prefab.AddComponent<Rigidbody>().isKinematic = true;
        point.prefab.AddComponent<CollectableEffectItem>().itemType = type;
        return point;
    }

    private static class PowerUps
    {
        /// <summary>
        /// The effects ItemEffectManager keys by prefab name: the boost state, its magnet's trigger that
        /// pulls pickups to the player, and the shield's glow.
        /// </summary>
        public static GameObject[] EffectPrefabs()
        {
            return new[]
            {
                PlayerState("BoostPlayerStateEffect", StateEffectType.Boost),
                Combat.Prefab("Effect/MagnetEffect", go =>
                {
                    var effect = go.AddComponent<MagnetEffect>();
                    effect.acceleration = 10f;
                    effect.effectFx = Combat.Fx(go, "Fx");
                    go.AddComponent<SphereCollider>().isTrigger = true;
                    go.AddComponent<Rigidbody>().isKinematic = true;
                }),
                Combat.Prefab("Effect/ShieldEffect", go =>
                {
                    var effect = go.AddComponent<ShieldEffect>();
                    effect.effectDuration = 10f;
                    effect.delayBrokenTime = 0.5f;
                    effect.invicinbleTime = 1f;
                    effect.glowFx = Child(go, "Glow", Vector3.zero);
                    effect.brokenFx = Combat.Fx(go, "BrokenFx");
                }),
            };
        }

        /// <summary>A player state of type for 5 s, named name, whose camera moves the level lacks.</summary>
        public static GameObject PlayerState(string name, StateEffectType type)
        {
            return Combat.Prefab("Effect/" + name, go =>
            {
                var effect = go.AddComponent<PlayerStateEffect>();
                effect.effectType = type;
                effect.effectDuration = 5f;
                effect.args = new CameraRotateAroundEffect.RotateAroundArgs { disabled = true };
                effect.rotateArgs = new CameraRotateEffect.RotateCameraArgs { disabled = true };
                effect.fovArgs = new CameraFovEffect.FovEffectArgs { disabled = true };
            });
        }
    }
}
