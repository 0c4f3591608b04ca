// The level's other enemy kinds: placeholders for the prefabs of the spawner's enemy types whose
// class the code makes clear, beside the ground, counter, boss and bow-round enemies of AddCombat, and the
// bullets they shoot. AttackEnemy's attack types give the jump, shoot, escape and dash enemies (its
// InitTaskType tells the dash enemy from the other dashing kinds: the blue one), FlyingEnemy the flying one.
// The shoot config is the ShootEnemy one too (EnemySpawner.Awake); no type names the ninja shooter or the
// navigation enemy.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class LevelScenes
{
    /// <summary>The helpers of the enemy kinds, apart from the level's own.</summary>
    private static class Enemies
    {
        /// <summary>The spawner's configs of these enemies, with the class's pool size.</summary>
        public static IEnumerable<EnemySpawner.EnemyConfig> Configs()
        {
            var bullets = Inactive("EnemyBullets");
            var prefabs = new Dictionary<EnemySpawner.EnemyType, GameObject>
            {
                // Once the player is 6 m off it jumps at it, its attack box live for half a second.
                [EnemySpawner.EnemyType.JumpAttack] = Attacker(EnemySpawner.EnemyType.JumpAttack, AttackEnemy.AttackType.Jump, enemy =>
                {
                    Sight(enemy, 6f);
                    enemy.normalAttackConfig.attackDelayTime = 0.3f;
                    enemy.normalAttackConfig.attackEndTime = 0.8f;
                }),
                // Once the player is 15 m off it shoots a bullet down its lane at it.
                [EnemySpawner.EnemyType.ShootAttack] = Attacker(EnemySpawner.EnemyType.ShootAttack, AttackEnemy.AttackType.Shoot, enemy =>
                {
                    Sight(enemy, 15f);
                    enemy.shootConfig.shootPoint = Child(enemy.gameObject, "ShootPoint", new Vector3(0f, 1f, -1f)).transform;
                    enemy.shootConfig.bulletPrefab = Bullet(bullets);
                }),
                // It runs off ahead at the speed its spawn point gives, until its dash ends; a hit then
                // knocks it out.
                [EnemySpawner.EnemyType.EscapeEnemy] = Attacker(EnemySpawner.EnemyType.EscapeEnemy, AttackEnemy.AttackType.Escape, enemy =>
                {
                    enemy.boostAttackConfig.duration = 10f;
                    enemy.knockOutController = enemy.gameObject.AddComponent<KnockOutController>();
                    enemy.knockOutController.curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 0f);
                    enemy.knockOutController.floatingTime = 1f;
                }),
                [EnemySpawner.EnemyType.DashEnemy] = Attacker(EnemySpawner.EnemyType.DashEnemy, AttackEnemy.AttackType.Boost, Dash),
                [EnemySpawner.EnemyType.BlueDashEnemy] = Attacker(EnemySpawner.EnemyType.BlueDashEnemy, AttackEnemy.AttackType.Boost, Dash),
                [EnemySpawner.EnemyType.FlyingEnemy] = Flying(bullets),
            };
            foreach (var pair in prefabs)
                yield return new EnemySpawner.EnemyConfig { type = pair.Key, prefab = pair.Value };
        }

        /// <summary>
        /// An enemy of an AttackEnemy attack type, built as the ground enemy is (Combat.GroundEnemy): its
        /// body, model, lane locomotion and the boxes it attacks with; setup adds what its attack needs.
        /// </summary>
        static GameObject Attacker(EnemySpawner.EnemyType type, AttackEnemy.AttackType attackType, Action<AttackEnemy> setup)
        {
            return Combat.Prefab("Enemy/" + type, go =>
            {
                Combat.EnemyBody(go).AddComponent<MeshRenderer>();
                var enemy = go.AddComponent<AttackEnemy>();
                enemy.enemyType = type;
                enemy.attackType = attackType;
                enemy.locomotion = go.AddComponent<LaneLocomotion>();
                enemy.attackBox = Combat.Box(go, "AttackBox", new Vector3(0f, 1f, -1f), new Vector3(1f, 2f, 1f), GenericAttackType.EnemyCollideAttack, Tag.Player);
                enemy.closeAttackBox = Combat.Box(go, "CloseAttackBox", new Vector3(0f, 1f, 0f), new Vector3(0.5f, 2f, 0.5f), GenericAttackType.EnemyCollideAttack, Tag.Player);
                enemy.deathAttackBox = Combat.Box(go, "DeathAttackBox", new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), GenericAttackType.EnemyCollideAttack, Tag.Enemy, Tag.Block);
                setup(enemy);
            });
        }

        /// <summary>The sensor that sees the player coming down the enemy's lane, 1 m to distance ahead.</summary>
        static void Sight(AttackEnemy enemy, float distance)
        {
            enemy.attackSensor = Combat.Sensor(enemy.gameObject, "AttackSensor", new Vector3(0f, 1f, -(distance + 1f) / 2f), new Vector3(1f, 2f, distance - 1f), Tag.Player);
        }

        /// <summary>A dashing enemy: from its spawn it rushes down its lane for 5 s, its attack box live.</summary>
        static void Dash(AttackEnemy enemy)
        {
            enemy.boostAttackConfig.scale = -8f;
            enemy.boostAttackConfig.duration = 5f;
        }

        /// <summary>
        /// The shoot enemy's bullet (BulletEx): it flies down the lane towards the player at 10 m/s for
        /// 3 s, hurting what it meets. Active under the inactive holder, so that its copies wake.
        /// </summary>
        static GameObject Bullet(GameObject holder)
        {
            var go = Child(holder, "EnemyBullet", Vector3.zero);
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var bullet = go.AddComponent<BulletEx>();
            bullet.locomotion = go.AddComponent<LaneLocomotion>();
            bullet.startSpeed = bullet.moveSpeed = -10f;
            bullet.lifeTime = 3f;
            bullet.damage = new DamageArgs { attackType = GenericAttackType.EnemyCollideAttack, damagePoint = 1f };
            return go;
        }

        /// <summary>
        /// The flying enemy: its body, model and lane locomotion, the box it hits with, the sensors that
        /// see the player on its lane (it lobs its bomb) and on the lanes ahead (it steps to the side its
        /// spawn point names), the feet that meet the ground it falls to when killed, and its bomb.
        /// </summary>
        static GameObject Flying(GameObject bullets)
        {
            return Combat.Prefab("Enemy/FlyingEnemy", go =>
            {
                Combat.EnemyBody(go).AddComponent<MeshRenderer>();
                var enemy = go.AddComponent<FlyingEnemy>();
                enemy.locomotion = go.AddComponent<LaneLocomotion>();
                enemy.attackBox = Combat.Box(go, "AttackBox", new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), GenericAttackType.EnemyCollideAttack, Tag.Player);
                enemy.attackSensor = Combat.Sensor(go, "AttackSensor", new Vector3(0f, 1f, -6f), new Vector3(1f, 2f, 10f), Tag.Player);
                enemy.switchLaneSensor = Combat.Sensor(go, "SwitchLaneSensor", new Vector3(0f, 1f, -15f), new Vector3(3 * LaneWidth, 2f, 10f), Tag.Player);
                enemy.feetSensor = Combat.Sensor(go, "FeetSensor", Vector3.zero, new Vector3(1f, 0.2f, 1f), Tag.Ground);
                enemy.shootPoint = Child(go, "ShootPoint", new Vector3(0f, 1f, -0.5f)).transform;
                enemy.deathConfig.duration = 0.5f;
                enemy.deathConfig.gravitySpeed = -10f;

                // A bomb (TargetLockBullet) lobbed to land where the player will be.
                var bomb = Child(bullets, "FlyingEnemyBomb", Vector3.zero);
                bomb.AddComponent<SphereCollider>().isTrigger = true;
                bomb.AddComponent<Rigidbody>().isKinematic = true;
                var lob = bomb.AddComponent<TargetLockBullet>();
                lob.initVerticalVelocity = 5f;
                lob.targetTags = new[] { Tag.Player };
                lob.damageArgs = new DamageArgs { attackType = GenericAttackType.EnemyBombAttack, damagePoint = 1f };
                lob.hintItem = Child(bomb, "Hint", Vector3.zero);
                lob.hintItemCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 1f);
                lob.scaleDuration = 0.5f;
                enemy.bulletPrefab = bomb;
            });
        }
    }
}
