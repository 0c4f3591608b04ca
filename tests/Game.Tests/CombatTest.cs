// The level the combat tests run in. The level scene of the build is the run issue's placeholder
// ("ForestScene", host/LevelScenes.cs); until it is merged here, this helper stands in for it: the level's
// managers, a straight chunk of three lane splines on solid ground, and the player as the scene holds it.
// The game is started to its main menu and story level 1 is chosen as the menu does, then its scene loads
// through the game's own SceneLoaderManager; the combat parts come from host/LevelScenes.Combat.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;
using Xunit;

public abstract class CombatTest : EngineTest, IDisposable
{
    protected const float LaneWidth = 2f;

    /// <summary>The chunk's length, long enough for the test's run.</summary>
    protected float TrackLength = 500f;

    private readonly StringWriter errors = new StringWriter();
    private readonly TextWriter console = Console.Error;

    protected Chunk Chunk { get; private set; }
    protected CurvySpline[] Lanes { get; private set; }
    protected PlayerController Player { get { return PlayerController.Instance; } }

    protected CombatTest()
    {
        Console.SetError(errors);
    }

    /// <summary>
    /// Starts the game, enters story level 1 with the level scene built by this helper (before the player
    /// is added, addToLevel puts what the test needs into the chunk), runs until the run has begun.
    /// </summary>
    protected void EnterLevel(Action addToLevel = null)
    {
        if (!UnityEngine.Object.FindObjectOfType<GameDataManager>())
        {
            Program.Start();
            RunFrames(10);
        }
        // What the main menu logs is not the level's.
        errors.GetStringBuilder().Clear();
        EngineHost.SceneBuilder = name =>
        {
            if (name == "ForestScene") BuildLevel(addToLevel);
            else Scenes.Build(name);
        };
        GameDataManager.GetInstance().statisticData.levelModel = GameLevelModeType.StoryMode;
        GameStateManager.Instance.SelectedLevelNode = GameStateManager.Instance.LevelNodeDic[1];
        SceneLoaderManager.LoadScene("ForestScene");
        for (int i = 0; i < 30 && !Player; i++) RunFrames(1);
        RunFrames(3);
    }

    /// <summary>
    /// The player's own pet, as the shop and the pet screen get it: diamonds bought (paid), the pet
    /// bought with them, then selected.
    /// </summary>
    protected static void EquipPet(string petID)
    {
        var server = ClientService.Instance.ServerService;
        for (int i = 0; i < 2; i++)
        {
            Plugins.PaymentPlugin.AnswerNextPaymentAsPaid();
            server.BuyShopItem(5);
            RunFrames(1);
        }
        server.BuyItem(ItemType.Pet, petID, 0);
        RunFrames(1);
        server.SelectPet(petID, false);
        RunFrames(1);
        Assert.Equal(petID, BagManager.Instance.CurrentPetItem.NestPetItemData.ItemID);
    }

    /// <summary>A coin in the chunk distance along the lane: a pickup the player and the effects meet.</summary>
    protected void AddCoin(CurvySpline lane, float distance)
    {
        var point = Child(Chunk.gameObject, "CoinPoint", Vector3.zero);
        point.transform.position = lane.transform.TransformPoint(lane.InterpolateByDistance(distance)) + Vector3.up * 0.5f;
        var element = point.AddComponent<GameElementPoint>();
        element.totalDistance = distance;
        element.prefab = Placeholder("Item/Coin", coin =>
        {
            coin.tag = Tag.Collectable;
            coin.AddComponent<SphereCollider>().isTrigger = true;
            coin.AddComponent<Rigidbody>().isKinematic = true;
            var item = coin.AddComponent<CoinItem>();
            item.gpeType = CollectableGPEType.CoinGold;
            item.effectByDoubleEffect = true;
            Set(item, "recycleByGameElementController", true);
        });
    }

    /// <summary>A swipe on the screen: a finger down at from, then up at to.</summary>
    protected static void Swipe(Vector2 from, Vector2 to)
    {
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, position = from });
        RunFrames(1);
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Ended, position = to });
        RunFrames(1);
        EngineHost.SetTouches();
    }

    /// <summary>No exception or error was logged: a job that logs one is broken.</summary>
    protected void AssertNoErrors()
    {
        var text = errors.ToString();
        Assert.True(text.Length == 0, text);
    }

    public new void Dispose()
    {
        Console.SetError(console);
        base.Dispose();
    }

    #region the level scene

    private void BuildLevel(Action addToLevel)
    {
        Root<LevelStateMachine>();
        Root<LevelManager>(m => m.levelType = LevelType.TaskLevel);
        Root<TimeController>();
        Root<GameAudioManager>(m => m.loopBgm = m.gameObject.AddComponent<AudioSource>());
        Root<TouchInput>(touch =>
        {
            touch.swipeInfo = new TouchInput.InputInfo();
            Add<GameInput>(touch.gameObject, i =>
            {
                i.touchInput = touch;
                i.inputConfigs = new[]
                {
                    Swipe(GameInput.VirtualButton.Left, GameInput.SwipeInput.SwipeLeft),
                    Swipe(GameInput.VirtualButton.Right, GameInput.SwipeInput.SwipeRight),
                    Swipe(GameInput.VirtualButton.Up, GameInput.SwipeInput.SwipeUp),
                    Swipe(GameInput.VirtualButton.Down, GameInput.SwipeInput.SwipeDown),
                    Swipe(GameInput.VirtualButton.SingleTap, GameInput.SwipeInput.SingleTap),
                    Swipe(GameInput.VirtualButton.Bomb, GameInput.SwipeInput.DoubleTap),
                };
                i.EnableInput = true;
            });
        });
        Root<GameData>();
        Root<TaskViewModel>();
        var resume = Root<GameResumeViewModel>();
        var payment = Root<QuickPaymentViewModel>();
        Root<GamePropManager>(m =>
        {
            m.gameResumeViewModel = resume;
            m.quickPaymentViewModel = payment;
            m.counterDuration = 5f;
        });
        Root<ItemEffectManager>();
        Root<BossBattleController>();
        Root<ScoreAddController>();
        Root<GameElementController>(m => m.pool = m.gameObject.AddComponent<ObjectPool>());
        Root<ChunkManager>(m => m.levelType = LevelType.TaskLevel);
        Track();
        addToLevel?.Invoke();
        Chunk.InitChunk();
        Chunk.gameObject.SetActive(true);
        LevelScenes.AddCombat();
        BuildPlayer(Lanes[1]);
        LevelScenes.AddPlayerCombat(PlayerController.Instance);
        CameraAndHud();
    }

    private static GameInput.InputConfig Swipe(GameInput.VirtualButton button, GameInput.SwipeInput swipe)
    {
        return new GameInput.InputConfig { input = button, swipeInput = swipe };
    }

    /// <summary>A story chunk in the scene: three lane splines along +z on solid ground, left inactive.</summary>
    private void Track()
    {
        var go = Inactive("Chunk");
        Lanes = new CurvySpline[3];
        for (int i = 0; i < 3; i++)
        {
            var spline = Child(go, "Lane" + i, new Vector3((i - 1) * LaneWidth, 0f, 0f)).AddComponent<CurvySpline>();
            Child(spline.gameObject, "CP0", Vector3.zero).AddComponent<CurvySplineSegment>();
            Child(spline.gameObject, "CP1", new Vector3(0f, 0f, TrackLength)).AddComponent<CurvySplineSegment>();
            Lanes[i] = spline;
        }
        for (int i = 0; i < 3; i++)
        {
            var lane = Lanes[i].gameObject.AddComponent<Lane>();
            lane.leftSpline = i > 0 ? Lanes[i - 1] : null;
            lane.rightSpline = i < 2 ? Lanes[i + 1] : null;
        }
        var ground = Child(go, "Ground", new Vector3(0f, -0.5f, TrackLength / 2)).AddComponent<BoxCollider>();
        ground.size = new Vector3(3 * LaneWidth + 2f, 1f, TrackLength + 20f);
        ground.gameObject.tag = Tag.Ground;
        Chunk = go.AddComponent<Chunk>();
        Chunk.startNode = Child(go, "StartNode", Vector3.zero).transform;
        Chunk.endNode = Child(go, "EndNode", new Vector3(0f, 0f, TrackLength)).transform;
        Chunk.centerLane = Lanes[1].GetComponent<Lane>();
        Chunk.extraLanes = new Lane[0];
        Chunk.splines = Lanes;
        Chunk.trigger = Chunk.startNode;
        Chunk.autoPushSpawnPoint = true;
        Chunk.markInUse = true;
    }

    /// <summary>
    /// The runner camera following the player with its effects, the main camera under its pivot, and
    /// the HUD's fly-to targets.
    /// </summary>
    private static void CameraAndHud()
    {
        var rig = Inactive("RunnerCamera");
        var pivot = Child(rig, "Pivot", Vector3.zero);
        var cameraObject = Child(pivot, "MainCamera", new Vector3(0f, 4f, -6f));
        cameraObject.tag = Tag.MainCamera;
        var runner = rig.AddComponent<RunnerCamera>();
        runner.autoTargetPlayer = true;
        runner.autoSnap = true;
        var effects = rig.AddComponent<CameraEffectManager>();
        effects.cameraPivot = pivot.transform;
        var camera = effects.mainCamera = cameraObject.AddComponent<Camera>();
        rig.SetActive(true);
        Root<GameGUIInstance>(gui =>
        {
            gui.uiCamera = camera;
            gui.pauseButton = Child(gui.gameObject, "PauseButton", Vector3.zero);
            gui.scoreTarget = gui.goldTarget = gui.hpTarget = gui.energyTarget = gui.treasureTarget = gui.taskTarget = gui.fpsTarget = gui.effectRoot = gui.transform;
        });
    }

    #endregion

    #region the player

    /// <summary>
    /// The player as the level scene holds it: its controller and the parts it drives, its sensors and
    /// attack boxes, the character builders its customization dresses from the bag, and the model
    /// placeholders Resources answers for the bag's character (its weapon, skill and pets come with the
    /// combat parts).
    /// </summary>
    private static void BuildPlayer(CurvySpline spline)
    {
        var bag = BagManager.Instance;
        var character = bag.CurrentCharacterItem;
        Placeholder("Body/" + character.AssetName, m => Add<Animator>(m, null));
        Placeholder("Feet/" + character.NestCharacterItemData.ShoesAssetName);
        Placeholder("Head/" + character.NestCharacterItemData.HeadAssetName);

        var go = Inactive("Player");
        go.tag = Tag.Player;
        go.transform.position = spline.transform.position;
        var body = go.AddComponent<CharacterController>();
        body.center = new Vector3(0f, 1f, 0f);
        var player = go.AddComponent<PlayerController>();
        player.enableMove = true;
        player.locomotion = go.AddComponent<LaneLocomotion>();
        player.moveConfig = new PlayerController.MoveConfig
        {
            spline = spline, moveSpeed = 10f, forwardAcceleration = 20f, gravitySpeed = -10f, impactSpeed = -20f, switchDuration = 0.3f, inputTTL = 0.3f,
            emotionConfig = new[] { new RandomAnimationConfig { animationTriggerName = "Happy" } },
        };
        player.speedRange = new Vector2(5f, 30f);
        player.comboController = go.AddComponent<ComboController>();
        player.perfectAttackController = go.AddComponent<PerfectAttackController>();
        player.hurtTimeScaleController = go.AddComponent<TimeScaleController>();
        player.goalZoneScaleController = player.hurtTimeScaleController;
        player.throwScaleController = player.hurtTimeScaleController;

        player.blockSensor = Sensor(go, "BlockSensor", new Vector3(0f, 1f, 0.8f), new Vector3(0.8f, 1.6f, 0.4f), Tag.Block, Tag.Enemy);
        player.footSensor = Sensor(go, "FootSensor", new Vector3(0f, 0f, 0f), new Vector3(0.5f, 0.2f, 0.5f), Tag.Ground);
        player.enemySensor = Sensor(go, "EnemySensor", new Vector3(0f, 1f, 10f), new Vector3(1f, 2f, 20f), Tag.Enemy);
        player.footObstacleSensor = Sensor(go, "FootObstacleSensor", new Vector3(0f, 0f, 0f), new Vector3(1f, 0.5f, 1f), Tag.Block);
        player.rollingConfig = new PlayerController.RollingConfig
        {
            duration = 0.6f, colliderHeight = 1f, colliderCenter = new Vector3(0f, 0.5f, 0f),
            attackBox = AttackBox(go, "SlideAttackBox", new Vector3(0f, 0.5f, 1f), new Vector3(1f, 1f, 1.5f), GenericAttackType.PlayerSlide),
        };
        player.impactConfig = new PlayerController.ImpactConfig
        {
            attackBox = AttackBox(go, "ImpactAttackBox", new Vector3(0f, 0f, 0f), new Vector3(3f, 1f, 3f), GenericAttackType.PlayerAirAttack),
        };
        player.boostController = go.AddComponent<BoostController>();
        player.boostController.attackBox = AttackBox(go, "BoostAttackBox", new Vector3(0f, 1f, 1f), new Vector3(1.5f, 2f, 1.5f), GenericAttackType.PlayerBoost);

        var targets = Child(go, "Targets", new Vector3(0f, 1f, 12f));
        Trigger(targets, new Vector3(3 * LaneWidth, 3f, 24f));
        player.availableTargets = targets.AddComponent<AvailableTargets>();
        player.availableTargets.args = new DamageArgs();
        var counter = Child(go, "CounterBox", new Vector3(0f, 1f, 2f));
        Trigger(counter, new Vector3(1f, 2f, 2f));
        counter.AddComponent<Rigidbody>().isKinematic = true;
        player.counterController = counter.AddComponent<CounterController>();
        player.counterController.args = new DamageArgs { attackType = GenericAttackType.PlayerQTE };

        var attack = Child(go, "AttackController", Vector3.zero).AddComponent<AttackController>();
        attack.owner = player;
        attack.targetSensor = Sensor(attack.gameObject, "TargetSensor", new Vector3(0f, 1f, 15f), new Vector3(1f, 2f, 30f), Tag.Enemy);
        attack.shootPoints = new[] { Child(attack.gameObject, "Shoot0", new Vector3(0f, 1f, 0.5f)).transform, Child(attack.gameObject, "Shoot1", new Vector3(0f, 1f, 0.5f)).transform };
        attack.attackFrequency = 0.5f;
        attack.velocity = 30f;
        attack.attackSpeedScale = 1f;
        attack.damage = new DamageArgs { attackType = GenericAttackType.PlayerSkill };
        attack.points = new[] { Vector3.zero, Vector3.up };
        attack.radius = 0.3f;
        attack.maxDetectDistance = 30f;
        player.attackController = attack;

        var config = go.AddComponent<PlayerConfig>();
        config.attackBoxs = new[] { player.rollingConfig.attackBox, player.impactConfig.attackBox, player.boostController.attackBox };
        config.sliceAttackBox = player.availableTargets;
        config.counterAttackBox = player.counterController;
        player.attributeConfig = config;

        var skills = Child(go, "Skills", Vector3.zero).AddComponent<SkillManager>();
        skills.owner = player;
        player.skillManager = skills;

        var shadow = Child(go, "Shadow", Vector3.zero).AddComponent<SpriteShadow>();
        shadow.shadow = Child(shadow.gameObject, "Sprite", Vector3.zero).AddComponent<SpriteRenderer>();

        // The item effects' magnet that brings pickups to the player.
        var effects = UnityEngine.Object.FindObjectOfType<ItemEffectManager>();
        effects.moveToPlayerEffect = Child(go, "MoveToPlayerEffect", Vector3.zero).AddComponent<MagnetEffect>();
        effects.moveToPlayerEffect.ignoreUpdateTimer = true;
        player.customization = Customization(go);
        go.SetActive(true);
    }

    private static CustomizationController Customization(GameObject player)
    {
        var model = Child(player, "Model", Vector3.zero);
        var customization = model.AddComponent<CustomizationController>();
        customization.animatorController = model.AddComponent<CharacterAnimatorController>();
        customization.characterBuilder = Builder(model, "Male");
        customization.femaleCharacterBuilder = Builder(model, "Female");
        customization.customer = Child(model, "Customer", Vector3.zero).AddComponent<CharactorCustomer>();
        customization.femaleCustomer = Child(model, "FemaleCustomer", Vector3.zero).AddComponent<CharactorCustomer>();
        customization.dizzyFx = Child(model, "DizzyFx", Vector3.zero).AddComponent<FollowPlayer>();
        customization.bowPrefab = Placeholder("Model/Bow");
        customization.arrowPrefab = Placeholder("Model/Arrow");
        customization.boostFxPrefab = Placeholder("Fx/Boost");
        return customization;
    }

    /// <summary>A character builder: the skeleton's root with its animator, and the attach nodes.</summary>
    private static CharacterBuilder Builder(GameObject parent, string name)
    {
        var root = Child(parent, name, Vector3.zero);
        var builder = root.AddComponent<CharacterBuilder>();
        var skeleton = Child(root, "Root", Vector3.zero);
        Add<Animator>(skeleton, a => a.runtimeAnimatorController = new RuntimeAnimatorController());
        skeleton.AddComponent<AnimatorStateController>();
        builder.rootNode = skeleton.transform;
        builder.modelNode = Child(skeleton, "Model", Vector3.zero).transform;
        builder.combinedNode = Child(skeleton, "Combined", Vector3.zero).transform;
        builder.nodeConfigs = new List<CharacterBuilder.NodeConfig>();
        foreach (var node in new[] { "WeaponDR", "WeaponSL", "WeaponSR", "PetLeft", "PetRight", "HeadNode", "HatNode", "BagNode" })
            builder.nodeConfigs.Add(new CharacterBuilder.NodeConfig { name = node, node = Child(skeleton, node, Vector3.zero).transform });
        return builder;
    }

    #endregion

    #region objects

    protected static T Root<T>(Action<T> setup = null) where T : Component
    {
        var go = Inactive(typeof(T).Name);
        var component = Add(go, setup);
        go.SetActive(true);
        return component;
    }

    protected static T Add<T>(GameObject go, Action<T> setup) where T : Component
    {
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        return component;
    }

    protected static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    protected static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    private static BoxCollider Trigger(GameObject go, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return box;
    }

    private static SensorController Sensor(GameObject parent, string name, Vector3 position, Vector3 size, params string[] tags)
    {
        var go = Child(parent, name, position);
        Trigger(go, size);
        go.AddComponent<Rigidbody>().isKinematic = true;
        var sensor = go.AddComponent<SensorController>();
        sensor.targetTags = tags;
        go.AddComponent<SensorEnterHandler>();
        go.AddComponent<SensorExitHandler>();
        return sensor;
    }

    private static AttackBox AttackBox(GameObject parent, string name, Vector3 position, Vector3 size, GenericAttackType type)
    {
        var go = Child(parent, name, position);
        Trigger(go, size);
        go.AddComponent<Rigidbody>().isKinematic = true;
        var box = go.AddComponent<AttackBox>();
        box.targetTags = new[] { Tag.Enemy, Tag.Block };
        box.damage = new DamageArgs { attackType = type, damagePoint = 1f };
        return box;
    }

    /// <summary>A blank prefab that Resources.Load answers at path, built inactive so that only its copies wake.</summary>
    protected static GameObject Placeholder(string path, Action<GameObject> setup = null)
    {
        var go = Inactive(path.Substring(path.LastIndexOf('/') + 1));
        setup?.Invoke(go);
        EngineHost.AddResource(path, go);
        return go;
    }

    protected static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    #endregion
}
