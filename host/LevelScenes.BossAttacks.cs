// The bosses' attacks: what each boss's attack patterns use, on its placeholder (Combat.WaterBoss,
// Samurai, Barbarian) and on the boss zone's attack config: the bullets, spears, waves, summons and hit
// boxes they throw, the points they leave from and the hints they show, as blank placeholders with the
// parts their code reaches. A boss attacks once its cool down has passed, which the placeholder fight
// outlasts.
using System.Linq;
using UnityEngine;

public static partial class LevelScenes
{
    /// <summary>
    /// The seconds a boss waits before each attack: 2, so that the boss attacks during the placeholder
    /// fight; a test may shorten it, and resets it.
    /// </summary>
    public static float BossAttackCoolDown = 2f;

    /// <summary>The helpers of the bosses' attacks, apart from the level's own.</summary>
    private static class BossAttacks
    {
        /// <summary>
        /// The boss zone's attack, of three waves (three spears a wave) a fifth of a second apart, with the
        /// bullet the attack fires (the samurai's falling spear, the others' boss bullet) and what it
        /// summons (the samurai a ground enemy, the water boss a spear stuck in the lane).
        /// </summary>
        public static void Arm(BossEnemyConfig.AttackConfig attack, EnemySpawner.EnemyType boss)
        {
            bool samurai = boss == EnemySpawner.EnemyType.FireBoss && BossChapter != 3;
            attack.attackWaveMin = attack.attackCountMin = 3;
            attack.attackWaveMax = attack.attackCountMax = 4;
            attack.bossWaveWaitTime = 0.2f;
            attack.bulletPrefab = samurai ? FallingSpear() : Bullet();
            attack.summonPrefab = new[] { samurai ? Resources.Load<GameObject>("Enemy/NormalAttack") : StuckSpear() };
            attack.enemyInfo = new EnemySpawner.EnemyInfo { hp = 1f };
        }

        /// <summary>
        /// The water boss: it shoots down a lane at the player's height, summons 5 to 10 m before itself,
        /// and sweeps its water cannon (a box reaching 20 m back) from one side to the other.
        /// </summary>
        public static void Water(BossEnemy boss)
        {
            var go = boss.gameObject;
            boss.attackCoolDownTime = BossAttackCoolDown;
            boss.damage = Hit();
            boss.jumpAttackConfig.verticalShootPoint = Child(go, "ShootPoint", new Vector3(0f, 1f, 0f)).transform;
            boss.summonAttackConfig.doSummonDuration = 0.5f;
            boss.summonAttackConfig.summonDistanceRange = new Vector2(-10f, -5f);
            var cannon = boss.cannonAttackConfig;
            cannon.prepareDuration = cannon.attackDuration = cannon.endDuration = 0.5f;
            cannon.leftRotation = Quaternion.Euler(0f, -10f, 0f);
            cannon.rightRotation = Quaternion.Euler(0f, 10f, 0f);
            cannon.attackBox = Reach(go, "CannonBox", 20f);
        }

        /// <summary>
        /// The samurai: its falling spears drop 4 m before it after a second's lock, shown by their hints;
        /// its summons come 5 to 10 m before it; it throws its spear from its hand 10 m before the player,
        /// on the lane it locks the player's on halfway through a second's aim.
        /// </summary>
        public static void Samurai(BossSamurai boss)
        {
            var go = boss.gameObject;
            boss.attackCoolDownTime = BossAttackCoolDown;
            var falling = boss.fallingSpearConfig;
            falling.attackLockTime = falling.attackDuration = 1f;
            falling.hintDisableTime = 0.5f;
            falling.bulletDelayTime = 0.1f;
            falling.targetOffset = new Vector3(0f, 6f, -4f);
            falling.attackHint = Hint();
            boss.summonAttackConfig.doSummonDuration = 0.5f;
            boss.summonAttackConfig.summonDistanceRange = new Vector2(-10f, -5f);
            var spear = boss.throwSpearConfig;
            spear.prepareDuration = spear.attackDuration = 1f;
            spear.lockTimePoint = spear.shootTimePoint = 0.5f;
            spear.shootPoint = Child(go, "ThrowPoint", new Vector3(0.5f, 2f, 0f)).transform;
            spear.attackHint = Hint();
            spear.hintFollowSpeed = 10f;
            spear.targetOffset = new Vector3(0f, 0f, 10f);
            spear.throwAngle = 30f;
            spear.gravitySpeed = -20f;
            spear.attackFx = Combat.Fx(go, "ThrowFx");
            spear.spearBullet = Combat.Prefab("Fx/BossSpear", s =>
            {
                Body(s);
                var bullet = s.AddComponent<BossSpear>();
                bullet.lifeTime = 3f;
                bullet.damage = Hit();
                bullet.modelPoint = Child(s, "Model", Vector3.zero).transform;
                bullet.hitFx = Combat.Fx(s, "HitFx").gameObject;
                bullet.fxProjectPoint = bullet.modelPoint;
            });
        }

        /// <summary>
        /// The barbarian: its blades fly from before it at the player's height, its spikes run back down
        /// the lanes, and it rolls in to hack within 2 m of the player (in reach of the player's
        /// counter: three taps in a second), its hack a box before it.
        /// </summary>
        public static void Barbarian(BossBarbarian boss)
        {
            var go = boss.gameObject;
            boss.attackCoolDownTime = BossAttackCoolDown;
            boss.counterMaxCount = 3;
            boss.counterTimeSpan = 1f;
            var blade = boss.bladeAttackConfig;
            blade.shootPoint = Child(go, "BladePoint", new Vector3(0f, 1f, -1f)).transform;
            blade.prepareDuration = blade.leftAttackDuration = blade.rightAttackDuration = 0.3f;
            var spike = boss.spikeAttackConfig;
            spike.shootPoint = blade.shootPoint;
            spike.prepareDuration = spike.attackDuration = 0.5f;
            spike.bulletPrefab = Combat.Prefab("Fx/BossWaveBullet", w =>
            {
                var wave = w.AddComponent<BossWaveBullet>();
                wave.maxLifeTime = 3f;
                wave.attackBox = Combat.Box(w, "AttackBox", new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), GenericAttackType.BossBullet, Tag.Player);
                wave.bulletItems = new[] { 0, 1 }.Select(i => new BossWaveBullet.BulletModelItem
                {
                    model = Child(w, "Item" + i, Vector3.zero).transform,
                    fx = Combat.Fx(w, "ItemFx" + i),
                }).ToArray();
                foreach (var item in wave.bulletItems)
                    item.animator = item.model.gameObject.AddComponent<Animator>();
            });
            var hack = boss.hackAttackConfig;
            hack.forwardSpeed = -5f;
            hack.battleDistance = 2f;
            hack.prepareDuration = hack.attackDuration = 1f;
            hack.lockTimePoint = hack.shootTimePoint = 0.5f;
            hack.attackHint = Hint();
            hack.attackBox = Reach(go, "HackBox", 3f);
            hack.attackFx = Combat.Fx(go, "HackFx").gameObject.AddComponent<FxPositionController>();
        }

        /// <summary>A boss's hit: one point, as a boss bullet.</summary>
        static DamageArgs Hit()
        {
            return new DamageArgs { attackType = GenericAttackType.BossBullet, damagePoint = 1f };
        }

        /// <summary>A box hitting the player, reaching length back from the boss across a lane; off until the attack.</summary>
        static AttackBox Reach(GameObject boss, string name, float length)
        {
            var box = Combat.Box(boss, name, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, length), GenericAttackType.BossBullet, Tag.Player);
            box.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -length / 2f);
            box.gameObject.SetActive(false);
            return box;
        }

        /// <summary>An object's trigger body of its own.</summary>
        static void Body(GameObject go)
        {
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>The mark on the ground where an attack lands, with the animator its lock plays on.</summary>
        static GameObject Hint()
        {
            return Combat.Prefab("Fx/BossAttackHint", go => go.AddComponent<Animator>());
        }

        /// <summary>
        /// The boss bullet: it flies down its lane towards the player at 10 m/s for 3 s, hurting what it
        /// meets.
        /// </summary>
        static GameObject Bullet()
        {
            return Combat.Prefab("Fx/BossBullet", go =>
            {
                Body(go);
                var bullet = go.AddComponent<BulletEx>();
                bullet.locomotion = go.AddComponent<LaneLocomotion>();
                bullet.startSpeed = bullet.moveSpeed = -10f;
                bullet.lifeTime = 3f;
                bullet.damage = Hit();
            });
        }

        /// <summary>The samurai's falling spear: dropped, it falls to the ground and stays, hurting the player it meets.</summary>
        static GameObject FallingSpear()
        {
            return Combat.Prefab("Fx/FallingSpear", go =>
            {
                Body(go);
                var spear = go.AddComponent<global::FallingSpear>();
                spear.gravitySpeed = -20f;
                spear.damage = Hit();
                spear.targetTags = new[] { Tag.Player, Tag.Ground };
                spear.hitFx = Combat.Fx(go, "HitFx");
                spear.fxProjectPoint = spear.hitFx.transform;
            });
        }

        /// <summary>A spear the water boss leaves stuck in a lane: a block the player runs into.</summary>
        static GameObject StuckSpear()
        {
            return Combat.Prefab("Element/StuckSpear", go =>
            {
                Block(go);
                go.AddComponent<Obstacle>().canJumpOver = true;
            });
        }
    }
}
