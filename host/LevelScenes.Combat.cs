// The combat parts of the level scenes: the managers that enemies, bosses, skills and the bow
// mode need in a level, placeholders for the prefabs they use (the repository has none), and the points
// the placeholder chunk gains: an enemy spawn point, a boss zone and a bow-mode trigger.
using System;
using System.Collections.Generic;
using System.Linq;
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class LevelScenes
{
    /// <summary>
    /// The level's combat managers and the prefabs they load: after the level's managers and before the
    /// player, whose character builder dresses the weapon that fires its bullet and whose skill manager
    /// loads its skill.
    /// </summary>
    public static void AddCombat()
    {
        Combat.SkillPrefabs();
        Combat.WeaponPrefabs();
        Root<EnemySpawner>(s =>
        {
            s.enemyPool = s.gameObject.AddComponent<ObjectPool>();
            // The enemies a level places on its track keep the class's pool size (10), as many as a
            // stretch of track holds; a level has one boss, and a bow round as many targets as its points.
            s.configs = new[]
            {
                new EnemySpawner.EnemyConfig { type = EnemySpawner.EnemyType.NormalAttack, prefab = Combat.GroundEnemy() },
                // The data do not tell which type lists the counter enemy; the placeholder level
                // lists it as the big dash enemy.
                new EnemySpawner.EnemyConfig { type = EnemySpawner.EnemyType.BigDashEnemy, prefab = Combat.CounterEnemy() },
                new EnemySpawner.EnemyConfig { type = EnemySpawner.EnemyType.WaterBoss, prefab = Combat.WaterBoss(), preloadNumber = 1 },
                // The data do not tell which type lists the samurai or the barbarian; the placeholder
                // level lists its chapter's boss as the fire boss: the samurai in chapter 2, the
                // barbarian in chapter 3.
                new EnemySpawner.EnemyConfig { type = EnemySpawner.EnemyType.FireBoss, prefab = BossChapter == 3 ? Combat.Barbarian() : Combat.Samurai(), preloadNumber = 1 },
                new EnemySpawner.EnemyConfig { type = EnemySpawner.EnemyType.FpsEnemy, prefab = Combat.FpsEnemy(), preloadNumber = 3 },
                new EnemySpawner.EnemyConfig { type = EnemySpawner.EnemyType.FpsFlyingEnemy, prefab = Combat.FpsFlyingEnemy(), preloadNumber = 2 },
            }.Concat(Enemies.Configs()).ToArray();
        });
        Root<CounterHintController>(m =>
        {
            m.renderRoot = Child(m.gameObject, "Render", Vector3.zero);
            m.hintParent = m.renderRoot.transform;
            m.perfectHint = Child(m.gameObject, "Perfect", Vector3.zero);
            m.failHint = Child(m.gameObject, "Fail", Vector3.zero);
            m.hintAnimator = m.gameObject.AddComponent<Animator>();
            // Hidden until a counter shows them.
            m.renderRoot.SetActive(false);
            m.perfectHint.SetActive(false);
            m.failHint.SetActive(false);
            m.hintPrefab = Combat.Prefab("UI/CounterHintItem", go =>
            {
                var item = go.AddComponent<CounterHintItem>();
                item.button = go.AddComponent<UnityEngine.UI.Image>();
                item.background = new Sprite[3];
                item.rotationItem = Child(go, "Arrow", Vector3.zero).transform;
            });
        });
        Object.FindObjectOfType<ItemEffectManager>().prefabs = Combat.EffectPrefabs().Concat(PowerUps.EffectPrefabs()).Append(WeaponSkillEffect()).ToArray();
        // The bow round: a few seconds of targets rushing in, the level's spawn waves, one arrow
        // every reload.
        Root<FPSModeController>(m =>
        {
            m.duration = 6f;
            m.spawnSpan = 0.5f;
            m.prepareDuration = 0.5f;
            m.exitDuration = 0.5f;
            m.statisticDuration = 1f;
            m.viewOutPoint = 0.5f;
            m.maxDetectDistance = 40f;
            m.virtualTargetDistance = 30f;
            // Taps aim at the targets' layer only.
            m.targetLayer = 1 << Combat.FpsTargetLayer;
            m.damage = new DamageArgs { attackType = GenericAttackType.PlayerSkill, damagePoint = 1f };
            m.attackTimeScale = m.gameObject.AddComponent<TimeScaleController>();
            m.arrow = Combat.Prefab("Fx/Arrow", go =>
            {
                var arrow = go.AddComponent<Arrow>();
                arrow.lifeTime = 3f;
                arrow.velocity = 40f;
                arrow.targetTags = new[] { Tag.Enemy };
                arrow.damage = new DamageArgs { attackType = GenericAttackType.PlayerSkill, damagePoint = 1f };
                arrow.modelPoint = Child(go, "Model", Vector3.zero).transform;
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<Rigidbody>().isKinematic = true;
            });
        });
        Root<ParticlePool>();
        Root<GameElementSplineMove>(m =>
        {
            m.trailCamera = Child(m.gameObject, "TrailCamera", Vector3.zero).AddComponent<Camera>();
            // A bow-round kill's trail takes the third curve.
            m.xAxisCurve = new[] { AnimationCurve.EaseInOut(0f, 0f, 1f, 0f), AnimationCurve.EaseInOut(0f, 0f, 1f, 0f), AnimationCurve.EaseInOut(0f, 0f, 1f, 0f) };
            m.trailFxPrefab = Combat.Prefab("Fx/EnergyTrail", go => go.AddComponent<SplineMoveItem>());
            m.goldModel = Combat.Prefab("Fx/GoldModel", go => { });
            m.bigCoinWreck = Combat.Prefab("Fx/BigCoinWreck", go => go.AddComponent<WreckController>());
            // A tutorial's item hint: its text, the item's place and the button that closes it.
            m.tutorialHint = Child(m.gameObject, "TutorialHint", Vector3.zero);
            m.tutorialHint.SetActive(false);
            m.tutorialDesc = Child(m.tutorialHint, "Desc", Vector3.zero).AddComponent<UnityEngine.UI.Text>();
            m.itemParentNode = Child(m.tutorialHint, "Item", Vector3.zero).transform;
            Child(m.tutorialHint, "Close", Vector3.zero).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(m.DisableTutorialItemHint);
        });
    }

    /// <summary>
    /// The player's combat parts that its prefab holds: it is the sender of its own hits, its item
    /// effects go with it, and its pets follow it. After the player is built, before its first frame.
    /// </summary>
    public static void AddPlayerCombat(PlayerController player)
    {
        var go = player.gameObject;
        player.attackController.damage.sender = go;
        // Its hit boxes hit enemies and blocks; the boost box is off until a boost turns it on.
        foreach (var box in new[] { player.rollingConfig.attackBox, player.impactConfig.attackBox, player.boostController.attackBox })
        {
            box.damage.sender = go;
            box.targetTags = new[] { Tag.Enemy, Tag.Block };
        }
        player.boostController.attackBox.gameObject.SetActive(false);
        Object.FindObjectOfType<ItemEffectManager>().transform.SetParent(player.transform, false);
        // What its sensors meet, ahead of it: the enemies it shoots at and sees, the targets it slices
        // and the attacks it counters.
        Combat.Sees(player.attackController.targetSensor, new Vector3(1f, 2f, 30f), Tag.Enemy);
        Combat.Sees(player.enemySensor, new Vector3(1f, 2f, 20f), Tag.Enemy);
        Combat.Reach(player.availableTargets, new Vector3(3 * LaneWidth, 3f, 24f)).args = new DamageArgs();
        Combat.Reach(player.counterController, new Vector3(1f, 2f, 2f)).args = new DamageArgs { attackType = GenericAttackType.PlayerQTE };
        Combat.Pets(player);
        // The bow mode: the arrows leave from the bow, the targets come in from ahead of the player.
        player.attackController.bowShootPoint = Child(go, "BowShootPoint", new Vector3(0f, 1.5f, 0.5f)).transform;
        var points = Child(go, "FpsSpawnPoints", Vector3.zero).AddComponent<FpsSpawnPointController>();
        points.normalEnemyPoints = new[] { -2.5f, 0f, 2.5f }.Select(x => Child(points.gameObject, "Normal", new Vector3(x, 0f, 25f)).transform).ToArray();
        points.flyingEnemyPoints = new[] { -2.5f, 2.5f }.Select(x => Child(points.gameObject, "Flying", new Vector3(x, 6f, 25f)).transform).ToArray();
        points.topHeightRange = new List<float> { 3f };
        points.downHeightRange = new List<float> { 0f };
        Object.FindObjectOfType<FPSModeController>().spawnPointController = points;
    }

    /// <summary>
    /// An enemy that the level brings in when the player nears it: a point distance along the chunk's
    /// spline, naming the enemy and its HP. Before the chunk measures its points (Chunk.InitChunk).
    /// </summary>
    public static EnemySpawnPoint AddEnemySpawnPoint(GameObject chunk, CurvySpline spline, float distance,
        EnemySpawner.EnemyType type = EnemySpawner.EnemyType.NormalAttack, float hp = 1f)
    {
        var point = Combat.Point(chunk, "EnemyPoint", spline, distance);
        var enemy = point.gameObject.AddComponent<EnemySpawnPoint>();
        enemy.enemyType = type;
        enemy.enemyHP = hp;
        return enemy;
    }

    /// <summary>The chapter of the level started, whose boss its boss level brings in.</summary>
    static int BossChapter => GameStateManager.Instance.SelectedLevelNode?.ChapterID ?? 1;

    /// <summary>
    /// A boss fight: the arena the chunk's lanes lead on to (the boss spawns on the spline after the
    /// centre one), and across the lanes distance along the centre spline the boss zone that brings
    /// the boss in on the arena, a boss of hp with its battle settings: an attack it has.
    /// </summary>
    public static GeneralTrigger AddBossZone(GameObject chunk, CurvySpline[] lanes, float distance,
        EnemySpawner.EnemyType boss = EnemySpawner.EnemyType.WaterBoss, float hp = 100f,
        BossAttackPattern attack = BossAttackPattern.FallingSpear)
    {
        var arena = Combat.Lanes(chunk.transform.parent, "BossArena", lanes[1].transform.TransformPoint(lanes[1].LastVisibleControlPoint.transform.localPosition), 200f);
        var indexes = new[] { CurvySplineHelper.ConnectChunkIndex.Left, CurvySplineHelper.ConnectChunkIndex.Center, CurvySplineHelper.ConnectChunkIndex.Right };
        foreach (var index in indexes)
            CurvySplineHelper.ConnectLane(lanes[1].GetComponent<Lane>(), arena[1].GetComponent<Lane>(), index);

        var trigger = Combat.AcrossLanes(chunk, "BossZone", lanes[1], distance, GeneralTrigger.TriggerType.BossZone);
        var point = Child(trigger.gameObject, "BossPoint", Vector3.zero);
        point.transform.position = arena[1].transform.TransformPoint(arena[1].InterpolateByDistance(20f));
        trigger.spawnPoint = point.AddComponent<EnemySpawnPoint>();
        trigger.spawnPoint.enemyType = boss;
        trigger.spawnPoint.enemyHP = hp;
        var config = point.AddComponent<BossEnemyConfig>();
        config.attackPatterns = new[] { new BossEnemyConfig.AttackConfig { attackPattern = attack } };
        BossAttacks.Arm(config.attackPatterns[0], boss);
        return trigger;
    }

    /// <summary>
    /// A trigger across the lanes distance along spline that turns the run into a bow round.
    /// </summary>
    public static GeneralTrigger AddFpsTrigger(GameObject chunk, CurvySpline spline, float distance)
    {
        return Combat.AcrossLanes(chunk, "FpsTrigger", spline, distance, GeneralTrigger.TriggerType.FPSMode);
    }

    /// <summary>The helpers of this part, apart from the level's own.</summary>
    private static class Combat
    {
        /// <summary>A trigger of type across the lanes, distance along spline.</summary>
        public static GeneralTrigger AcrossLanes(GameObject chunk, string name, CurvySpline spline, float distance, GeneralTrigger.TriggerType type)
        {
            var go = Child(chunk, name, Vector3.zero);
            go.transform.position = spline.transform.TransformPoint(spline.InterpolateByDistance(distance)) + Vector3.up;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(8f, 2f, 1f);
            var trigger = go.AddComponent<GeneralTrigger>();
            trigger.triggerType = type;
            trigger.spline = spline;
            return trigger;
        }

        /// <summary>
        /// The item effects the level's code adds by name (ItemEffectManager keys them by prefab
        /// name), each with the effect object and collider it shows and detects with.
        /// </summary>
        public static GameObject[] EffectPrefabs()
        {
            return new[]
            {
                Prefab("Effect/DoubleCoinEffect", go =>
                {
                    var effect = go.AddComponent<DoubleCoinEffect>();
                    effect.effectDuration = 10f;
                    effect.fx = Fx(go, "Fx");
                    effect.detectCollider = Detector(go);
                }),
                Prefab("Effect/DoubleScoreEffect", go =>
                {
                    var effect = go.AddComponent<DoubleScoreEffect>();
                    effect.effectDuration = 10f;
                    effect.fx = Fx(go, "Fx");
                    effect.detectCollider = Detector(go);
                }),
            };
        }

        /// <summary>
        /// The pets in the level: a follower that runs behind the player (its body, its follow and
        /// its skill timer) carrying the nodes the character builders put the pets on, and the pets'
        /// models, each with the effect its skill plays.
        /// </summary>
        public static void Pets(PlayerController player)
        {
            foreach (var pet in GameDataSet.Instance.petItemDataDictionary.Values)
                Prefab("Pet/" + pet.AssetName, go => Fx(go, "SkillFx"));
            var customization = player.customization;
            customization.configs = new[]
            {
                new CharacterCustomManager.CustomizationConfig { position = CustomizationPosition.PetLeft, prefabPath = "Pet/" },
                new CharacterCustomManager.CustomizationConfig { position = CustomizationPosition.PetRight, prefabPath = "Pet/" },
            };
            var root = new GameObject("Pets");
            root.transform.position = player.transform.position;
            var follower = Child(root, "PetFollower", new Vector3(-1.2f, 0f, -1f));
            follower.SetActive(false);
            var body = follower.AddComponent<CharacterController>();
            body.center = new Vector3(0f, 0.5f, 0f);
            body.height = 1f;
            var move = follower.AddComponent<PetMoveController>();
            move.characterController = body;
            move.maxDistance = 3f;
            follower.AddComponent<PetSkillCountTimer>();
            customization.petPoint = follower.transform;
            foreach (var builder in new[] { customization.characterBuilder, customization.femaleCharacterBuilder })
                foreach (var node in builder.nodeConfigs)
                    if (node.name == "PetLeft" || node.name == "PetRight")
                        node.node = Child(follower, node.name, node.name == "PetLeft" ? Vector3.zero : new Vector3(2.4f, 0f, 0f)).transform;
            follower.SetActive(true);
        }

        /// <summary>The player's trigger box holding sensor, reaching size ahead of the player.</summary>
        public static T Reach<T>(T sensor, Vector3 size) where T : Component
        {
            var box = sensor.GetComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0f, 0f, size.z / 2f - 1f);
            return sensor;
        }

        /// <summary>The player's sensor, reaching size ahead of it, telling of the tagged objects it meets.</summary>
        public static void Sees(SensorController sensor, Vector3 size, params string[] tags)
        {
            Reach(sensor, size).targetTags = tags;
            sensor.gameObject.AddComponent<SensorEnterHandler>();
            sensor.gameObject.AddComponent<SensorExitHandler>();
        }

        public static ParticleSystem Fx(GameObject parent, string name)
        {
            var fx = Child(parent, name, Vector3.zero);
            fx.SetActive(false);
            return fx.AddComponent<ParticleSystem>();
        }

        /// <summary>
        /// A collider around the effect, reaching a little ahead, that meets the pickups before the
        /// player does; off until the effect starts; the effect's body makes it the effect's own.
        /// </summary>
        static GameObject Detector(GameObject effect)
        {
            effect.AddComponent<Rigidbody>().isKinematic = true;
            var detector = Child(effect, "Detector", new Vector3(0f, 1f, 1f));
            detector.transform.localScale = Vector3.one * 4f;
            detector.tag = Tag.CollectableDetect;
            detector.AddComponent<SphereCollider>().isTrigger = true;
            detector.SetActive(false);
            return detector;
        }

        /// <summary>
        /// The character skills the data names (Resources "Skill/" + SkillType): the skill with the
        /// attack box it switches on.
        /// </summary>
        public static void SkillPrefabs()
        {
            Prefab("Skill/TornadoSkill", go =>
            {
                var skill = go.AddComponent<TornadoSkill>();
                skill.attackBox = Box(go, "AttackBox", new Vector3(0f, 1f, 2f), new Vector3(6f, 2f, 4f), GenericAttackType.PlayerSkill);
            });
        }

        /// <summary>
        /// The player's weapons that the character builder dresses (Resources slot/asset): each fires the
        /// player's auto attack, a bullet that flies at the enemy ahead and hits it.
        /// </summary>
        public static void WeaponPrefabs()
        {
            var bullet = Prefab("Fx/WeaponBullet", go =>
            {
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<Rigidbody>().isKinematic = true;
                var b = go.AddComponent<Bullet>();
                b.targetTags = new[] { Tag.Enemy, Tag.Block };
            });
            foreach (var weapon in BagManager.Instance.WeaponItemDic.Values)
                foreach (var slot in new[] { "WeaponDR", "WeaponSL", "WeaponSR" })
                    Prefab(slot + "/" + weapon.AssetName, go =>
                    {
                        var config = go.AddComponent<WeaponConfig>();
                        config.bulletPrefab = bullet;
                        config.shootPosition = new Vector3(0f, 1f, 0.5f);
                    });
        }

        /// <summary>
        /// A ground enemy that waits on its lane: its body, model and animator, and the boxes it
        /// attacks with (off until it attacks) and that its body hits when knocked back.
        /// </summary>
        public static GameObject GroundEnemy()
        {
            return Prefab("Enemy/NormalAttack", go =>
            {
                EnemyBody(go).AddComponent<MeshRenderer>();
                var enemy = go.AddComponent<AttackEnemy>();
                enemy.attackType = AttackEnemy.AttackType.Normal;
                enemy.locomotion = go.AddComponent<LaneLocomotion>();
                enemy.attackBox = Box(go, "AttackBox", new Vector3(0f, 1f, -1f), new Vector3(1f, 2f, 1f), GenericAttackType.EnemyCollideAttack, Tag.Player);
                enemy.closeAttackBox = Box(go, "CloseAttackBox", new Vector3(0f, 1f, 0f), new Vector3(0.5f, 2f, 0.5f), GenericAttackType.EnemyCollideAttack, Tag.Player);
                enemy.deathAttackBox = Box(go, "DeathAttackBox", new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), GenericAttackType.EnemyCollideAttack, Tag.Enemy, Tag.Block);
            });
        }

        /// <summary>
        /// An enemy that waits on its lane and, once it sees the player coming, winds up its attack:
        /// the player's counter box reaching it opens the counter (one swipe in 3 s).
        /// </summary>
        public static GameObject CounterEnemy()
        {
            return Prefab("Enemy/CounterEnemy", go =>
            {
                EnemyBody(go);
                var enemy = go.AddComponent<CounterEnemy>();
                enemy.locomotion = go.AddComponent<LaneLocomotion>();
                enemy.sensor = Sensor(go, "FindSensor", new Vector3(0f, 1f, -6f), new Vector3(1f, 2f, 10f), Tag.Player);
                enemy.attackBox = Box(go, "AttackBox", new Vector3(0f, 1f, -1f), new Vector3(1f, 2f, 1f), GenericAttackType.EnemyCounter, Tag.Player);
                enemy.deathConfig.deadFx = Child(go, "DeadFx", Vector3.zero).AddComponent<ParticleSystem>();
                enemy.counterMaxCount = 1;
                enemy.counterTimeSpan = 3f;
            });
        }

        /// <summary>
        /// The water boss: its body on its lane, the root its model drops in with, the points the
        /// camera holds on, its effects and time scales, and the sensor that starts the battle once
        /// the player comes near, and its attacks (BossAttacks).
        /// </summary>
        public static GameObject WaterBoss()
        {
            return Prefab("Enemy/WaterBoss", go =>
            {
                var boss = go.AddComponent<BossEnemy>();
                boss.locomotion = BossBody(go, out boss.bossRoot, out boss.modelRoot, out boss.cameraFollowPoint,
                    out boss.cameraPoints, out boss.hurtFx, out boss.attackTimeScale, out boss.moveSensor);
                boss.deadFx = Fx(go, "DeadFx");
                boss.tauntFx = Fx(go, "TauntFx");
                boss.deadTimeScale = boss.attackTimeScale;
                boss.cameraHoldTime = 1f;
                boss.tauntDuration = 1f;
                boss.battleDitance = 15f;
                BossAttacks.Water(boss);
                boss.preDeadDuration = 1f;
                boss.deadDuration = 1f;
            });
        }

        /// <summary>
        /// The samurai, chapter 2's boss, built as the water boss is; it drops in with its model, and its
        /// last hit wears it down for a second before it dies, its weapon and model fading out.
        /// </summary>
        public static GameObject Samurai()
        {
            return Prefab("Enemy/Samurai", go =>
            {
                var boss = go.AddComponent<BossSamurai>();
                boss.locomotion = BossBody(go, out boss.bossRoot, out boss.modelRoot, out boss.cameraFollowPoint,
                    out boss.cameraPoints, out boss.hurtFx, out boss.deadTimeScale, out boss.moveSensor);
                boss.startTimeScale = boss.deadTimeScale;
                boss.deadConfig.renderer = boss.modelRoot.AddComponent<SkinnedMeshRenderer>();
                boss.deadConfig.weapon = Child(boss.modelRoot, "Weapon", Vector3.zero);
                boss.cameraHoldTime = 1f;
                boss.tauntDuration = 1f;
                boss.moveInDuration = 0.5f;
                boss.battleDitance = 15f;
                BossAttacks.Samurai(boss);
                boss.hurtDuration = 1f;
                boss.deadConfig.deadDuration = 1f;
            });
        }

        /// <summary>
        /// The barbarian, chapter 3's boss, built as the water boss is; it rolls in from ahead, and its
        /// last hit sends it off for a second before it dies, its model fading out.
        /// </summary>
        public static GameObject Barbarian()
        {
            return Prefab("Enemy/Barbarian", go =>
            {
                var boss = go.AddComponent<BossBarbarian>();
                boss.locomotion = BossBody(go, out boss.bossRoot, out boss.modelRoot, out boss.cameraFollowPoint,
                    out boss.cameraPoints, out boss.hurtFx, out boss.deadTimeScale, out boss.moveSensor);
                boss.startTimeScale = boss.deadTimeScale;
                boss.deadConfig.renderer = boss.modelRoot.AddComponent<SkinnedMeshRenderer>();
                boss.cameraHoldTime = 1f;
                boss.tauntDuration = 1f;
                boss.moveInDuration = 0.5f;
                BossAttacks.Barbarian(boss);
                boss.hurtDuration = 1f;
                boss.deadConfig.deadDuration = 1f;
            });
        }

        /// <summary>
        /// A boss's body on its lane (its locomotion returned), the root its model drops in with, the
        /// points the camera holds on, the effect its hits play, its time scale and the sensor that
        /// starts the battle once the player comes near.
        /// </summary>
        static LaneLocomotion BossBody(GameObject go, out GameObject bossRoot, out GameObject modelRoot, out Transform cameraFollowPoint,
            out Transform[] cameraPoints, out ParticleSystem hurtFx, out TimeScaleController timeScale, out SensorController moveSensor)
        {
            go.tag = Tag.Enemy;
            var body = go.AddComponent<CharacterController>();
            body.center = new Vector3(0f, 1.5f, 0f);
            body.height = 3f;
            go.AddComponent<Rigidbody>().isKinematic = true;
            bossRoot = Child(go, "BossRoot", Vector3.zero);
            modelRoot = Child(bossRoot, "Model", Vector3.zero);
            modelRoot.AddComponent<Animator>();
            modelRoot.AddComponent<AnimatorStateController>();
            cameraFollowPoint = Child(go, "CameraFollowPoint", new Vector3(0f, 2f, 0f)).transform;
            cameraPoints = new[] { Child(go, "CameraPoint", new Vector3(0f, 3f, -8f)).transform };
            hurtFx = Fx(go, "HurtFx");
            timeScale = go.AddComponent<TimeScaleController>();
            moveSensor = Sensor(go, "MoveSensor", new Vector3(0f, 1f, -10f), new Vector3(8f, 2f, 8f), Tag.Player);
            return go.AddComponent<LaneLocomotion>();
        }

        /// <summary>
        /// A bow-round target that rushes at the player and jumps at it once near: its body, the
        /// collider the arrows aim at, its aim hint and the sensor that sees the player.
        /// </summary>
        public static GameObject FpsEnemy()
        {
            return Prefab("Enemy/FpsEnemy", go =>
            {
                var enemy = go.AddComponent<FpsEnemy>();
                FpsTarget(go, enemy.raycaster = Child(go, "Raycaster", new Vector3(0f, 1f, 0f)));
                enemy.aimHint = Child(go, "AimHint", new Vector3(0f, 2.5f, 0f));
                enemy.aimParticle = Fx(go, "AimFx");
                enemy.targetSensor = Sensor(go, "TargetSensor", new Vector3(0f, 1f, -3f), new Vector3(1f, 2f, 2f), Tag.Player);
                enemy.rushSpeed = -6f;
                enemy.gravitySpeed = -10f;
                enemy.jumpAttackConfig.duration = 0.6f;
                enemy.jumpAttackConfig.jumpHeight = 1f;
                enemy.jumpAttackConfig.jumpCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 0f);
                enemy.jumpAttackConfig.damagePoint = 0.3f;
                enemy.jumpAttackConfig.moveSpeed = -6f;
                enemy.deadConfig.duration = 0.5f;
                enemy.escapeConfig.duration = 1f;
                enemy.escapeConfig.escapeSpeed = 10f;
            });
        }

        /// <summary>A bow-round target that flies in from above and then at the player.</summary>
        public static GameObject FpsFlyingEnemy()
        {
            return Prefab("Enemy/FpsFlyingEnemy", go =>
            {
                var enemy = go.AddComponent<FPSFlyingEnemy>();
                FpsTarget(go, enemy.raycaster = Child(go, "Raycaster", new Vector3(0f, 1f, 0f)));
                enemy.hintItem = Child(go, "AimHint", new Vector3(0f, 2.5f, 0f));
                enemy.aimParticle = Fx(go, "AimFx");
                enemy.feetSensor = Sensor(go, "FeetSensor", Vector3.zero, new Vector3(1f, 0.2f, 1f), Tag.Ground);
                enemy.flyInConfig.duration = 1f;
                enemy.flyInConfig.curve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                enemy.flyToPlayerSpeed = 8f;
                enemy.deadConfig.duration = 0.5f;
                enemy.deadConfig.gravitySpeed = -10f;
                enemy.escapeConfig.duration = 1f;
                enemy.escapeConfig.escapeSpeed = 10f;
            });
        }

        /// <summary>
        /// An enemy's body on its lane and its animated model (returned); its colliders hit as one body,
        /// apart from the chunk's moving group it is put under.
        /// </summary>
        internal static GameObject EnemyBody(GameObject go)
        {
            go.tag = Tag.Enemy;
            go.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
            go.AddComponent<Rigidbody>().isKinematic = true;
            var model = Child(go, "Model", Vector3.zero);
            model.AddComponent<Animator>();
            model.AddComponent<AnimatorStateController>();
            return model;
        }

        /// <summary>The layer of the colliders that answer the bow round's aim.</summary>
        public const int FpsTargetLayer = 8;

        /// <summary>The body and model of a bow-round target, and the collider that answers the aim.</summary>
        static void FpsTarget(GameObject go, GameObject raycaster)
        {
            EnemyBody(go);
            raycaster.layer = FpsTargetLayer;
            var box = raycaster.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1.5f, 2f, 1.5f);
            raycaster.AddComponent<FpsRaycaster>().owner = go;
        }

        /// <summary>
        /// Three lanes 2 apart from start along the +z the track runs, on solid ground.
        /// </summary>
        public static CurvySpline[] Lanes(Transform parent, string name, Vector3 start, float length)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = start;
            var splines = new CurvySpline[3];
            for (int i = 0; i < 3; i++)
            {
                splines[i] = Child(go, "Lane" + i, new Vector3((i - 1) * 2f, 0f, 0f)).AddComponent<CurvySpline>();
                Child(splines[i].gameObject, "CP0", Vector3.zero).AddComponent<CurvySplineSegment>();
                Child(splines[i].gameObject, "CP1", new Vector3(0f, 0f, length)).AddComponent<CurvySplineSegment>();
            }
            for (int i = 0; i < 3; i++)
            {
                var lane = splines[i].gameObject.AddComponent<Lane>();
                lane.leftSpline = i > 0 ? splines[i - 1] : null;
                lane.rightSpline = i < 2 ? splines[i + 1] : null;
            }
            var ground = Child(go, "Ground", new Vector3(0f, -0.5f, length / 2)).AddComponent<BoxCollider>();
            ground.size = new Vector3(8f, 1f, length);
            ground.gameObject.tag = Tag.Ground;
            return splines;
        }

        /// <summary>A trigger box telling its owner what tagged object enters it.</summary>
        public static SensorController Sensor(GameObject parent, string name, Vector3 position, Vector3 size, params string[] tags)
        {
            var go = Child(parent, name, position);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var sensor = go.AddComponent<SensorController>();
            sensor.targetTags = tags;
            go.AddComponent<SensorEnterHandler>();
            go.AddComponent<SensorExitHandler>();
            return sensor;
        }

        /// <summary>A point of the chunk distance along spline, where the level brings in an element.</summary>
        public static GameElementPoint Point(GameObject chunk, string name, CurvySpline spline, float distance)
        {
            var go = Child(chunk, name, Vector3.zero);
            go.transform.position = spline.transform.TransformPoint(spline.InterpolateByDistance(distance));
            var point = go.AddComponent<GameElementPoint>();
            point.totalDistance = distance;
            return point;
        }

        /// <summary>A trigger box that hits the tagged objects, with the kinematic body it wakes.</summary>
        public static AttackBox Box(GameObject parent, string name, Vector3 position, Vector3 size, GenericAttackType type, params string[] tags)
        {
            var go = Child(parent, name, position);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            go.AddComponent<Rigidbody>().isKinematic = true;
            var attack = go.AddComponent<AttackBox>();
            attack.targetTags = tags.Length > 0 ? tags : new[] { Tag.Enemy, Tag.Block };
            attack.damage = new DamageArgs { attackType = type, damagePoint = 1f };
            return attack;
        }

        /// <summary>
        /// A blank prefab that Resources.Load answers at path: built inactive, so that its scripts wake
        /// only in its copies.
        /// </summary>
        public static GameObject Prefab(string path, Action<GameObject> setup)
        {
            var go = Inactive(path.Substring(path.LastIndexOf('/') + 1));
            setup(go);
            EngineHost.AddResource(path, go);
            return go;
        }
    }
}
