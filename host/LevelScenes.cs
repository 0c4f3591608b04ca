// The level scenes of the build settings, which are not in the repository: the scene a level's data names
// (every LevelData.SceneName, and "ForestScene" that the endless run loads) with the objects the level's
// code finds, and the results scenes "Statistic" and "EndlessStatistic" with their view models. The track's
// level design is absent too: in its place the level holds the plainest track that lets a run go, a
// straight chunk of three lane splines with a coin on the right lane, ending in a goal zone.
using System;
using System.Linq;
using System.Reflection;
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;

static partial class LevelScenes
{
    // The placeholder track: lanes LaneWidth apart along +z, TrackLength long, the coin CoinDistance in on
    // the right lane.
    private const float LaneWidth = 2f, CoinDistance = 20f;

    /// <summary>
    /// The tests' hooks, left alone by the program: the track's length, and what a test adds to the chunk
    /// (points on its lanes) before the chunk measures its points. A test that sets them resets them.
    /// </summary>
    public static float TrackLength = 60f;
    public static Action<GameObject, CurvySpline[]> ExtraPoints;

    public static bool TryBuild(string sceneName)
    {
        if (sceneName == "Statistic")
            Statistic();
        else if (sceneName == "EndlessStatistic")
            EndlessStatistic();
        else if (sceneName == "ForestScene" || GameDataSet.Instance.levelDataDictionary.Values.Any(x => x.SceneName == sceneName))
            Level();
        else
            return false;
        return true;
    }

    #region level

    /// <summary>
    /// The level's managers, input, HUD view models, track, player and camera. The input comes before the
    /// player, so a swipe read in the input's Update reaches the player's Update of the same frame.
    /// </summary>
    private static void Level()
    {
        // The endless run and the story levels share the scene; the kind of level is the one started.
        var node = GameStateManager.Instance.SelectedLevelNode;
        var levelType = GameDataManager.GetInstance().statisticData.levelModel == GameLevelModeType.EndlessMode ? LevelType.EndlessLevel
            : node != null && node.IsBossLevel ? LevelType.BossLevel : LevelType.TaskLevel;
        Root<LevelStateMachine>();
        Root<LevelManager>(m => m.levelType = levelType);
        Root<TimeController>();
        Sounds();
        Root<TouchInput>(touch =>
        {
            touch.gameObject.AddComponent<GameInput>(input =>
            {
                input.touchInput = touch;
                input.inputConfigs = new[]
                {
                    Swipe(GameInput.VirtualButton.Left, GameInput.SwipeInput.SwipeLeft),
                    Swipe(GameInput.VirtualButton.Right, GameInput.SwipeInput.SwipeRight),
                    Swipe(GameInput.VirtualButton.Up, GameInput.SwipeInput.SwipeUp),
                    Swipe(GameInput.VirtualButton.Down, GameInput.SwipeInput.SwipeDown),
                    Swipe(GameInput.VirtualButton.SingleTap, GameInput.SwipeInput.SingleTap),
                    Swipe(GameInput.VirtualButton.Bomb, GameInput.SwipeInput.DoubleTap),
                };
                Set(input, "enableInput", true);
            });
        });
        Root<GameData>(m =>
        {
            m.hintDistanceSpan = 500;
            m.distanceHintDuration = 2f;
        });
        // The HUD's fever meter, which kills and effect pickups fill.
        Root<FeverTimeViewModel>(m =>
        {
            m.conditionValue = 100f;
            m.viewDataScale = 1f;
        });
        Root<PowerUpItemCreator>(WeaponSkills);
        Root<InGamePowerUpShop>();
        // Its counters of every KPI (kept under its enableDebug switch) are what the results scene reads
        // and sends to the server: the level's task, the coins and the score.
        Root<TaskViewModel>(m => m.enableDebug = true);
        var resume = Root<GameResumeViewModel>();
        var payment = Root<QuickPaymentViewModel>();
        Root<GamePropManager>(m =>
        {
            m.gameResumeViewModel = resume;
            m.quickPaymentViewModel = payment;
            // The revive choice waits 5 s (in the paid levels).
            m.counterDuration = 5f;
        });
        // The bundle a revive short of diamonds offers (in game, it hands its purchase straight back), the
        // questionnaire's board, whose reward cards add to the run's totals, and the dialogs they open.
        var pop = Root<PopManager>(m =>
        {
            m.popItemObject = m.gameObject;
            Scenes.Bundle<BigDiamondBundleViewModel>(m, PackageCategoryFlag.BigDiamondBundle).inGame = true;
        });
        Root<PutQuestionViewModel>();
        Root<MessageBoxManager>(m =>
        {
            foreach (var bundle in pop.GetComponents<BaseBundleViewModel>())
                Child(m.gameObject, bundle.messageboxName, Vector3.zero).SetActive(false);
            Child(m.gameObject, "QuestionMessagebox", Vector3.zero).SetActive(false);
        });
        var effects = Root<ItemEffectManager>();
        // The tutorials: the hints they show, and their manager, which shows an endless run's hints
        // (speed up, enemy growth) once each.
        Root<InputGuiderHint>();
        Root<TutorialManager>(m =>
        {
            m.itemPrefabConfig = new GameElementSplineMove.TutorialItemConfig[0];
            // A move the tutorial waits for slows the run to a stop.
            m.curve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
        });
        Root<BossBattleController>();
        Root<ScoreAddController>();
        Root<GameElementController>(m =>
        {
            m.pool = m.gameObject.AddComponent<ObjectPool>();
            m.dogFood = Combat.Prefab("Item/DogFood", go => { });
        });
        Root<ChunkManager>(m => m.levelType = levelType);
        AddCombat();
        var chunk = Track(levelType == LevelType.BossLevel);
        AddPlayerCombat(Player(chunk.centerLane.GetComponent<CurvySpline>(), effects));
        AddPlayerObstacles(PlayerController.Instance);
        CameraRig();
        // The chunk wakes with the player, camera and HUD already there, as in a scene whose player
        // is preloaded.
        chunk.gameObject.SetActive(true);
    }

    private static GameInput.InputConfig Swipe(GameInput.VirtualButton button, GameInput.SwipeInput swipe)
    {
        return new GameInput.InputConfig { input = button, swipeInput = swipe };
    }

    /// <summary>
    /// A story chunk placed in the scene: three lane splines on solid ground, a coin point on the right
    /// lane and a goal-zone trigger across the lanes at the end; a boss level ends with its boss instead,
    /// whom a boss zone brings in. Its distances are baked as the editor's Init Chunk does.
    /// </summary>
    private static Chunk Track(bool bossLevel)
    {
        var go = Inactive("Chunk");
        var lanes = new CurvySpline[3];
        for (int i = 0; i < 3; i++)
        {
            var spline = Child(go, "Lane" + i, new Vector3((i - 1) * LaneWidth, 0f, 0f)).AddComponent<CurvySpline>();
            Child(spline.gameObject, "CP0", Vector3.zero).AddComponent<CurvySplineSegment>();
            Child(spline.gameObject, "CP1", new Vector3(0f, 0f, TrackLength)).AddComponent<CurvySplineSegment>();
            lanes[i] = spline;
        }
        for (int i = 0; i < 3; i++)
        {
            var lane = lanes[i].gameObject.AddComponent<Lane>();
            lane.leftSpline = i > 0 ? lanes[i - 1] : null;
            lane.rightSpline = i < 2 ? lanes[i + 1] : null;
        }
        var ground = Child(go, "Ground", new Vector3(0f, -0.5f, TrackLength / 2)).AddComponent<BoxCollider>();
        ground.size = new Vector3(3 * LaneWidth + 2f, 1f, TrackLength + 20f);
        ground.gameObject.tag = Tag.Ground;

        AddCoinPoint(go, lanes[2], CoinDistance);

        var goal = Child(go, "GoalZone", new Vector3(0f, 1f, TrackLength - 5f));
        var goalBox = goal.AddComponent<BoxCollider>();
        goalBox.isTrigger = true;
        goalBox.size = new Vector3(3 * LaneWidth + 2f, 2f, 1f);
        goal.AddComponent<GeneralTrigger>(t =>
        {
            t.triggerType = GeneralTrigger.TriggerType.GoalZone;
            t.spline = lanes[1];
        });

        // The chunk's own trigger tells ChunkManager when the player enters it.
        var enter = go.AddComponent<BoxCollider>();
        enter.isTrigger = true;
        enter.center = new Vector3(0f, 1f, 1f);
        enter.size = new Vector3(3 * LaneWidth, 2f, 1f);
        var chunk = go.AddComponent<Chunk>();
        chunk.startNode = Child(go, "StartNode", Vector3.zero).transform;
        chunk.endNode = Child(go, "EndNode", new Vector3(0f, 0f, TrackLength)).transform;
        chunk.trigger = chunk.startNode;
        chunk.centerLane = lanes[1].GetComponent<Lane>();
        chunk.splines = lanes;
        chunk.autoPushSpawnPoint = true;
        chunk.markInUse = true;
        // An enemy on the left lane, out of the way of the run to the goal.
        AddEnemySpawnPoint(go, lanes[0], 150f);
        if (bossLevel)
        {
            goal.SetActive(false);
            // Chapter 1's boss is the water boss, the later ones the fire boss (AddCombat).
            AddBossZone(go, lanes, TrackLength - 20f, BossChapter == 1 ? EnemySpawner.EnemyType.WaterBoss : EnemySpawner.EnemyType.FireBoss,
                attack: BossChapter == 3 ? BossAttackPattern.HackAttack : BossAttackPattern.FallingSpear);
        }
        ExtraPoints?.Invoke(go, lanes);
        chunk.InitChunk();
        return chunk;
    }

    /// <summary>
    /// A point of the chunk distance along the lane where the level brings in a gold coin: a trigger that
    /// the player collects and the double-coin effect doubles.
    /// </summary>
    public static GameElementPoint AddCoinPoint(GameObject chunk, CurvySpline lane, float distance)
    {
        var point = Combat.Point(chunk, "CoinPoint", lane, distance);
        point.transform.position += Vector3.up * 0.5f;
        point.prefab = Inactive("Coin");
        point.prefab.tag = Tag.Collectable;
        point.prefab.AddComponent<SphereCollider>().isTrigger = true;
        point.prefab.AddComponent<Rigidbody>().isKinematic = true;
        var item = point.prefab.AddComponent<CoinItem>();
        item.gpeType = CollectableGPEType.CoinGold;
        item.effectByDoubleEffect = true;
        return point;
    }

    /// <summary>
    /// The player on the start of the given lane: its controller with the movement, combat, skill and
    /// customization components it drives, its sensors and hit boxes, and the character builders its
    /// model is built in from the bag's outfit.
    /// </summary>
    private static PlayerController Player(CurvySpline spline, ItemEffectManager effects)
    {
        var go = Inactive("Player");
        go.tag = "Player";
        var body = go.AddComponent<CharacterController>();
        body.center = new Vector3(0f, 1f, 0f);
        var player = go.AddComponent<PlayerController>();
        player.enableMove = true;
        player.locomotion = go.AddComponent<LaneLocomotion>();
        player.moveConfig.spline = spline;
        player.moveConfig.moveSpeed = 10f;
        player.moveConfig.boostMoveSpeed = 20f;
        player.moveConfig.forwardAcceleration = 10f;
        player.moveConfig.gravitySpeed = -10f;
        player.moveConfig.switchDuration = 0.3f;
        player.moveConfig.switchInputDetectTime = 0.2f;
        player.moveConfig.inputTTL = 0.3f;
        player.moveConfig.emotionConfig = new[] { new RandomAnimationConfig { animationTriggerName = "Happy" } };
        // A jump: 2 m up and down again in 0.6 s; a slide: 0.6 s on a half-height body.
        player.jumpConfig.curve = new AnimationCurve(new Keyframe(0f, 0f, 4f, 4f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 0f, -4f, -4f));
        player.jumpConfig.height = 2f;
        player.jumpConfig.jumpTime = 0.6f;
        player.jumpConfig.upPercentage = 0.5f;
        player.rollingConfig.duration = 0.6f;
        player.rollingConfig.colliderHeight = 1f;
        player.rollingConfig.colliderCenter = new Vector3(0f, 0.5f, 0f);
        player.speedRange = new Vector2(6f, 12f);
        player.deadDuration = 1f;
        player.hurtTimeScaleController = go.AddComponent<TimeScaleController>();
        player.goalZoneScaleController = go.AddComponent<TimeScaleController>();
        player.throwScaleController = go.AddComponent<TimeScaleController>();
        player.comboController = go.AddComponent<ComboController>();
        player.perfectAttackController = go.AddComponent<PerfectAttackController>();
        player.boostController = go.AddComponent<BoostController>();
        player.boostController.attackBox = HitBox(go, "BoostAttackBox");
        player.rollingConfig.attackBox = HitBox(go, "RollAttackBox");
        player.impactConfig.attackBox = HitBox(go, "ImpactAttackBox");
        player.availableTargets = Sensor<AvailableTargets>(go, "AvailableTargets");
        player.counterController = Sensor<CounterController>(go, "CounterController");
        player.blockSensor = Sensor<SensorController>(go, "BlockSensor");
        player.footSensor = Sensor<SensorController>(go, "FootSensor");
        player.enemySensor = Sensor<SensorController>(go, "EnemySensor");
        player.footObstacleSensor = Sensor<SensorController>(go, "FootObstacleSensor");
        player.skillManager = go.AddComponent<SkillManager>();
        player.attackController = go.AddComponent<AttackController>(a =>
        {
            a.owner = player;
            a.targetSensor = Sensor<SensorController>(go, "TargetSensor");
            a.attackFrequency = 1f;
            // The equipped weapon's attack speed (1 to 2 in the weapon data) gives the whole scale.
            a.attackSpeedScale = 0f;
            a.attackSpeedRange = new Vector2(1f, 2f);
            a.attackAnimationSpeedRange = new Vector2(1f, 2f);
            a.points = new[] { Vector3.zero, Vector3.up };
            a.radius = 0.5f;
            a.maxDetectDistance = 30f;
            a.velocity = 30f;
            a.damage = new DamageArgs { attackType = GenericAttackType.PlayerSkill };
            a.shootPoints = new[] { Child(go, "ShootLeft", new Vector3(0f, 1f, 0.5f)).transform, Child(go, "ShootRight", new Vector3(0f, 1f, 0.5f)).transform };
        });
        player.attributeConfig = go.AddComponent<PlayerConfig>(c =>
        {
            c.attackBoxs = new[] { player.rollingConfig.attackBox, player.impactConfig.attackBox, player.boostController.attackBox };
            c.sliceAttackBox = player.availableTargets;
            c.counterAttackBox = player.counterController;
        });
        var shadow = Child(go, "Shadow", Vector3.zero).AddComponent<SpriteShadow>();
        shadow.shadow = Child(shadow.gameObject, "Sprite", Vector3.zero).AddComponent<SpriteRenderer>();
        // The item effects' magnet that brings pickups to the player.
        effects.moveToPlayerEffect = Child(go, "MoveToPlayerEffect", Vector3.zero).AddComponent<MagnetEffect>();
        effects.moveToPlayerEffect.ignoreUpdateTimer = true;
        player.customization = Customization(go);
        foreach (var owner in BagManager.Instance.SkillOwnerList.Where(x => x != null && x.ActiveSkill != null))
            SkillPlaceholder(owner.ActiveSkill.ActiveSkillEffectName.ToString());
        go.transform.position = spline.transform.TransformPoint(spline.Interpolate(0f));
        go.SetActive(true);
        return player;
    }

    private static AttackBox HitBox(GameObject player, string name)
    {
        var box = Child(player, name, new Vector3(0f, 1f, 0.5f));
        box.AddComponent<Rigidbody>().isKinematic = true;
        box.AddComponent<BoxCollider>().isTrigger = true;
        return box.AddComponent<AttackBox>();
    }

    /// <summary>A trigger box ahead of the player carrying T.</summary>
    private static T Sensor<T>(GameObject player, string name) where T : Component
    {
        var sensor = Child(player, name, new Vector3(0f, 1f, 1f));
        sensor.AddComponent<Rigidbody>().isKinematic = true;
        sensor.AddComponent<BoxCollider>().isTrigger = true;
        return sensor.AddComponent<T>();
    }

    /// <summary>
    /// The model node: a male and a female character builder, each with its animator root and the nodes
    /// parts attach to, the characters' attach points, and the bow, arrow and boost effect it adds.
    /// </summary>
    private static CustomizationController Customization(GameObject player)
    {
        var model = Child(player, "Model", Vector3.zero);
        var customization = model.AddComponent<CustomizationController>();
        customization.animatorController = model.AddComponent<CharacterAnimatorController>();
        customization.characterBuilder = Builder(model, "MaleBuilder");
        customization.femaleCharacterBuilder = Builder(model, "FemaleBuilder");
        customization.customer = model.AddComponent<CharactorCustomer>();
        customization.femaleCustomer = customization.customer;
        customization.dizzyFx = Child(model, "DizzyFx", Vector3.zero).AddComponent<FollowPlayer>();
        customization.bowPrefab = Inactive("Bow");
        customization.arrowPrefab = Inactive("Arrow");
        customization.boostFxPrefab = Inactive("BoostFx");
        foreach (var element in BagManager.Instance.CreateCurrentConfig().dictionary.Values)
            ModelPlaceholder(element);
        return customization;
    }

    private static CharacterBuilder Builder(GameObject model, string name)
    {
        var builder = Child(model, name, Vector3.zero).AddComponent<CharacterBuilder>();
        var root = Child(builder.gameObject, "Root", Vector3.zero);
        root.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        root.AddComponent<AnimatorStateController>();
        builder.rootNode = root.transform;
        builder.modelNode = Child(root, "Model", Vector3.zero).transform;
        builder.combinedNode = Child(root, "Combined", Vector3.zero).transform;
        foreach (var node in new[] { "HeadNode", "HatNode", "BagNode", "WeaponSR", "WeaponSL", "WeaponDR", "PetLeft", "PetRight" })
            builder.nodeConfigs.Add(new CharacterBuilder.NodeConfig { name = node, node = Child(root, node, Vector3.zero).transform });
        return builder;
    }

    /// <summary>
    /// The art of an outfit part is not in the repository: a blank model at the path the character
    /// builder loads it from, a weapon carrying its weapon config.
    /// </summary>
    private static void ModelPlaceholder(CharacterElement element)
    {
        if (string.IsNullOrEmpty(element.modelName))
            return;
        string path = element.elementType + "/" + element.modelName;
        if (Resources.Load<GameObject>(path))
            return;
        var prefab = Inactive(element.modelName);
        if (element.elementType.ToString().StartsWith("Weapon"))
            prefab.AddComponent<WeaponConfig>();
        EngineHost.AddResource(path, prefab);
    }

    /// <summary>
    /// The prefab of an active skill is not in the repository: a blank one at the path the skill manager
    /// loads it from, carrying the skill's class of that name with hit boxes for its attack boxes.
    /// </summary>
    private static void SkillPlaceholder(string name)
    {
        var type = typeof(BaseSkill).Assembly.GetType(name);
        if (type == null || Resources.Load<GameObject>("Skill/" + name))
            return;
        var prefab = Inactive(name);
        var skill = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(prefab, null);
        foreach (var field in type.GetFields().Where(f => f.FieldType == typeof(AttackBox)))
            field.SetValue(skill, HitBox(prefab, field.Name));
        EngineHost.AddResource("Skill/" + name, prefab);
    }

    /// <summary>
    /// The level camera: the runner camera following the player, its pivot, which the camera effects
    /// move, and the main camera under it; and the HUD.
    /// </summary>
    private static void CameraRig()
    {
        var rig = Inactive("RunnerCamera");
        var pivot = Child(rig, "Pivot", Vector3.zero);
        var camera = Child(pivot, "MainCamera", new Vector3(0f, 4f, -6f));
        camera.tag = "MainCamera";
        // The camera's body, by which an intro's portal knows the camera has passed it.
        camera.AddComponent<SphereCollider>().isTrigger = true;
        var runner = rig.AddComponent<RunnerCamera>();
        runner.autoTargetPlayer = true;
        runner.autoSnap = true;
        var effects = rig.AddComponent<CameraEffectManager>();
        effects.cameraPivot = pivot.transform;
        effects.mainCamera = camera.AddComponent<UnityEngine.Camera>();
        // The field of view the effects restore when they end.
        effects.originalFov = effects.mainCamera.fieldOfView;
        rig.SetActive(true);
        // The HUD: its pause button and the targets that pickups and kills fly to, and the input its
        // buttons take.
        Root<UnityEngine.EventSystems.EventSystem>();
        Root<GameGUIInstance>(gui =>
        {
            gui.uiCamera = Child(gui.gameObject, "UICamera", Vector3.zero).AddComponent<UnityEngine.Camera>();
            gui.pauseButton = Child(gui.gameObject, "PauseButton", Vector3.zero);
            gui.startIntroEnabeTargets = new GameObject[0];
            gui.scoreTarget = gui.goldTarget = gui.hpTarget = gui.energyTarget = gui.treasureTarget = gui.taskTarget = gui.fpsTarget = gui.effectRoot = gui.transform;
            // The effect a tap of the bow round plays where the screen is touched.
            gui.screenFx = Combat.Fx(gui.gameObject, "ScreenFx");
        });
        // The HUD's toasts, such as the bow round's reload.
        Root<InstanceManager>(m => m.toast = Root<ToastViewModel>());
    }

    #endregion

    #region results

    /// <summary>
    /// A story level's results: the statistic panel, shown from the start, which the view model fills
    /// with the run and, on the server's reply, the rewards, the stars, score and coins. The screen
    /// manager comes before the view model, so its start shows the panel before the view model
    /// registers the panel's entry, which the reply then runs once.
    /// </summary>
    private static void Statistic()
    {
        Sounds();
        Root<MainMenuEffectManager>();
        Screens("StatisticPanel", "StatisticPanel");
        Root<StatisticViewModel>();
    }

    /// <summary>
    /// An endless run's results: the view model waits for the server (offline it asks to reconnect in
    /// the exit box) and then moves on to its panel, whose entry shows the run with the menu's models.
    /// </summary>
    private static void EndlessStatistic()
    {
        Sounds();
        Root<GameMainMenuModelManager>();
        Root<MessageBoxManager>(m =>
        {
            Child(m.gameObject, "GameExitMessagebox", Vector3.zero).SetActive(false);
            Child(m.gameObject, "NetworkMessageBox", Vector3.zero).SetActive(false);
        });
        Screens(null, "EndlessStatisticPanel");
        // Its panel shows the character and the gachabox models, as the menu does.
        Scenes.Previews();
        Root<EndlessStatisticViewModel>();
    }

    private static void Sounds()
    {
        Root<GameAudioManager>(m => m.loopBgm = m.gameObject.AddComponent<AudioSource>());
    }

    /// <summary>The screen manager with its panel, entered at the start when startState names it.</summary>
    private static void Screens(string startState, string panel)
    {
        Root<ScreenManagerEx>(m =>
        {
            m.startState = startState;
            Child(m.gameObject, panel, Vector3.zero).SetActive(false);
        });
    }

    #endregion

    #region helpers

    /// <summary>A root object holding T, set up before its Awake runs, as the scene file would have it.</summary>
    private static T Root<T>(Action<T> setup = null) where T : Component
    {
        var go = Inactive(typeof(T).Name);
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// An inactive root object: one of the scene set up before it wakes, or a prefab the scene refers to,
    /// which copies are made of.
    /// </summary>
    private static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>Adds T to an object and sets it up; on an inactive object before its Awake.</summary>
    private static T AddComponent<T>(this GameObject go, Action<T> setup) where T : Component
    {
        var component = go.AddComponent<T>();
        setup(component);
        return component;
    }

    /// <summary>A private serialized field, set as Unity's scene loader sets it.</summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    #endregion
}
