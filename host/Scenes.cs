// The scenes of the build settings, which are not in the repository: for each scene name, the root
// objects that scene holds (the game's components on them), created when the game loads the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine;

public static class Scenes
{
    /// <summary>The scene the player loads at launch.</summary>
    public const string First = "Start";

    private static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>
    {
        { First, () =>
            {
                new GameObject("LocalServerController").AddComponent<LocalServerController>();
                // The guide is kept from the start on: the start and the cartoon read and save the player's stages with it.
                Root<TutorialGuideManagerZMCYB>(m => m.mask = Child(m, "Mask"));
            }
        },
        { "SceneLoader", () =>
            {
                var loader = new GameObject("SceneLoader");
                loader.AddComponent<BindingManager>();
                loader.AddComponent<SceneLoader>();
            }
        },
        { "MainMenu", MainMenu },
        { "StartCartoon", StartCartoon },
    };

    public static void Build(string name)
    {
        if (Table.TryGetValue(name, out var build)) build();
        else if (LevelScenes.TryBuild(name)) { }
        else Debug.LogWarning("Scene '" + name + "' is not in the host's scene table; it loads empty.");
    }

    /// <summary>
    /// The main menu: its managers, the 3D previews, the view models the code reaches through them, the
    /// panels of the screen manager's states and the dialogs it opens by name. The screen manager comes
    /// after the view models, so theirs are the first starts and the start state it enters finds their
    /// state events.
    /// </summary>
    private static void MainMenu()
    {
        // The binding register is kept from the first load on.
        if (BindingManager.Instance == null)
            UnityEngine.Object.DontDestroyOnLoad(Root<BindingManager>().gameObject);
        Root<MainMenuCameraGroupManager>();
        Root<MainMenuEffectManager>();
        // The dressing room's effects, one for each accessory part, played as an accessory is put on.
        Root<EffectManager>(m => m.effectItems = Array.ConvertAll(
            new[] { EffectManager.Body, EffectManager.Head, EffectManager.Bag, EffectManager.Shoes }, name =>
            {
                var fx = Child(m, name);
                return new EffectManager.EffectItem { name = name, fx = fx, fxParticle = fx.AddComponent<ParticleSystem>() };
            }));
        Root<GameAudioManager>(m => m.loopBgm = m.gameObject.AddComponent<AudioSource>());
        // The timed chests' models, each a model group that the chest's opening switches on.
        Root<GameMainMenuModelManager>(m => m.mainMenuModels =
            new[] { "NormalTimeGachabox", "MiddleTimeGachabox", "AdvanceTimeGachabox" }
            .Select(name => new GameMainMenuModelManager.ModelItem { name = name, root = Chest(m, name) }).ToList());
        Root<CameraEffectManager>(m => m.cameraPivot = Child(m, "CameraPivot", true).transform);
        Previews();
        // The badges: each category that items are added under feeds its node, and a node the ones above it.
        Root<RedPointManager>(m =>
        {
            var feeds = new Dictionary<BaseNodeType, ObserverType>
            {
                { BaseNodeType.DailyMissionItem, ObserverType.MissionIcon },
                { BaseNodeType.ActivityScoreItem, ObserverType.MissionIcon },
                { BaseNodeType.AchievementMissionItem, ObserverType.AchievementIcon },
                { BaseNodeType.AchievementScoreItem, ObserverType.AchievementIcon },
                { BaseNodeType.VIPDailyReward, ObserverType.VIPIcon },
                { BaseNodeType.DailyRewardItem, ObserverType.DailyRewardIcon },
                { BaseNodeType.TimeGachaboxItem, ObserverType.TimeGachaboxIcon },
                { BaseNodeType.LadderMission, ObserverType.EndlessRankIcon },
                { BaseNodeType.StoryLevelTreasureA, ObserverType.StoryLevelTreasureA },
                { BaseNodeType.StoryLevelTreasureB, ObserverType.StoryLevelTreasureB },
                { BaseNodeType.StoryLevelTreasureC, ObserverType.StoryLevelTreasureC },
                { BaseNodeType.EvolutionItem, ObserverType.EvolutionIcon },
                { BaseNodeType.RuneItem, ObserverType.RuneIcon },
                { BaseNodeType.MailItem, ObserverType.MailIcon },
            };
            var next = new Dictionary<ObserverType, ObserverType>
            {
                { ObserverType.StoryLevelTreasureA, ObserverType.StoryLevelTabA },
                { ObserverType.StoryLevelTreasureB, ObserverType.StoryLevelTabB },
                { ObserverType.StoryLevelTreasureC, ObserverType.StoryLevelTabC },
                { ObserverType.StoryLevelTabA, ObserverType.StoryLevelIcon },
                { ObserverType.StoryLevelTabB, ObserverType.StoryLevelIcon },
                { ObserverType.StoryLevelTabC, ObserverType.StoryLevelIcon },
                { ObserverType.EndlessRankIcon, ObserverType.EndlessIcon },
            };
            m.itemArray = feeds.Select(x => new RedPointManager.RedNodeItem
                { category = x.Key, observerNodes = new[] { x.Value } }).ToArray();
            m.observerArray = feeds.Values.Concat(next.Values).Distinct().Select(x => new RedPointManager.RedNodeObserverItem
                { observer = x, nextNodeItems = next.ContainsKey(x) ? new[] { next[x] } : new ObserverType[0] }).ToArray();
        });
        Root<PlayerViewModel>(); Root<FightingViewModel>(); Root<AdvertisementViewModel>(); Root<WeaponEvolveViewModel>();
        Root<RunesViewModel>(); Root<ChoosePetViewModel>(); Root<LuckDrawViewModel>(); Root<CustomizationViewModel>();
        Root<ImprintViewModel>(); Root<GrothUpViewModel>(); Root<SkillUnlockViewModel>(); Root<LevelBeginViewModel>();
        Root<UnlockLevelViewModel>(); Root<EndlessModelViewModel>(); Root<LadderGroupUpViewModel>();
        Root<TimerDropsViewModel>(); Root<MissionViewModel>(); Root<AchivementViewModel>(); Root<SignInViewModel>();
        Root<MailBoxViewModel>(); Root<NoticeboardViewModel>(); Root<FriendViewModel>(); Root<InviteViewModel>();
        Root<PlayerDetailInfoViewModel>(); Root<PlayerChangeAvaterViewModel>(); Root<PutQuestionViewModel>(); Root<VIPViewModel>();
        Root<QuickPaymentViewModel>(); Root<TextPopUpViewModel>();
        Root<TimeGachaboxViewModel>(m =>
        {
            var models = GameMainMenuModelManager.GetInstance();
            m.normalController = models.GetItemModel("NormalTimeGachabox").GetComponent<TimeGachaboxController>();
            m.middleController = models.GetItemModel("MiddleTimeGachabox").GetComponent<TimeGachaboxController>();
            m.advancecontroller = models.GetItemModel("AdvanceTimeGachabox").GetComponent<TimeGachaboxController>();
        });
        Root<InstanceManager>(m =>
        {
            m.shopViewModel = Root<ShopViewModel>();
            m.mainMenu = Root<MainMenuViewModel>();
            m.roleViewModel = Root<RoleViewModel>();
            m.weaponViewModel = Root<WeaponViewModel>();
            m.levelNode = Root<LevelNodeViewModel>();
            m.starTreasureViewModel = Root<StarTreasureViewModel>();
            m.collectFragment = Root<CollectFragmentViewModel>();
            m.collectReward = Root<CollectRewardViewModel>();
            m.ruleViewModel = Root<RuleViewModel>();
            m.generalReward = Root<GeneralRewardPopViewModel>();
            m.itemInfoViewModel = Root<ItemInfoViewModel>();
            m.toast = Root<ToastViewModel>();
            m.ladderViewModel = Root<LadderViewModel>();
            m.relay = Root<CharacterRelayViewModel>();
            m.sortPet = Root<SortPetViewModel>();
            m.petSlotA = Root<PetBuilder>(b => b.rootNode = b.transform);
            m.petSlotB = Root<PetBuilder>(b => b.rootNode = b.transform);
            m.eventSystem = Child(m, "EventSystem", true);
        });
        // The pop-up bundles sit on the pop manager's object, one for each package category the menu pops.
        Root<PopManager>(m =>
        {
            m.popItemObject = m.gameObject;
            Bundle<SmallDiamondBundleViewModel>(m, PackageCategoryFlag.LitteDiamondBundle);
            Bundle<BigDiamondBundleViewModel>(m, PackageCategoryFlag.BigDiamondBundle);
            Bundle<HugeDiamondBundleViewModel>(m, PackageCategoryFlag.HugeDiamondBundle);
            Bundle<CoinBundleViewModel>(m, PackageCategoryFlag.CoinLuckyBundle);
            Bundle<SXBBundleViewModel>(m, PackageCategoryFlag.SIBCharacterBundle);
            Bundle<PetBundleViewModel>(m, PackageCategoryFlag.SPetBundle);
            Bundle<VIPBundleViewModel>(m, PackageCategoryFlag.VIPBundle);
        });
        Root<AutoDisplayPackage>(m =>
        {
            m.iconImage = Child(m, "Icon", true).AddComponent<UnityEngine.UI.Image>();
            m.packageItemConfig = new[] { PackageCategoryFlag.SIBCharacterBundle, PackageCategoryFlag.SPetBundle }
                .Select(flag => new AutoDisplayPackage.ItemUnit { packageItem = flag, duration = 3 }).ToArray();
        });
        Root<MessageBoxManager>(m =>
        {
            foreach (var box in new[] { "GameExitMessagebox", "GeneralTextMessagebox", "MaskMessageBox", "NetworkMessageBox",
                "OfflineMessagebox", "SignInPanel", "VIPPanel", "MailBoxMessageBox", "MailInfoMessageBox", "FeedbackMessageBox",
                "StoryModeBeginMessageBox", "StarDropsMessageBox", "CollectRewardMessageBox", "CollectFragmentMessageBox",
                "CollectionMessageBox", "ItemInfoMessageBox", "RuleMessageBox", "RelayMessageBox", "SortPetMessageBox",
                "PetGachaboxMessageBox", "TimeGachaBoxMessageBox", "SellItemMessageBox", "WeaponRunesMessageBox",
                "PlayerInfoMessageBox", "QuestionMessagebox", "CurrencyMessageBox", "LadderToEndlessMessageBox",
                "LadderUpMessageBox", "RankMessageBox", UI.MessageBox.MessageBoxName.SkillPreviewMessageBox })
                Child(m, box);
            foreach (var bundle in PopManager.Instance.popItemObject.GetComponents<BaseBundleViewModel>())
                Child(m, bundle.messageboxName);
            Child(m, "SettingMessageBox").AddComponent<GameSettingViewModel>();
        });
        Root<ScreenManagerEx>(m =>
        {
            m.startState = "MainMenuPanel";
            foreach (var panel in new[] { "MainMenuPanel", "RoleMenuPanel", "WeaponMenuPanel", "WeaponEvolvePanel", "PetPanel",
                "LuckDrawPanel", "AvatarPanel", "ImprintPanel", "MissionPanel", "AchievementPanel", "GameStoryPanel",
                "TimerDropsPanel", "EndlessPanel", "RankPanel", "ShopPanel", "VIPPanel" })
                Child(m, panel);
        });
        Root<ScreenManagerInitState>();
    }

    /// <summary>
    /// The new player's opening cartoon (the code names no scene for it): the story's placeholder panels, which the
    /// splash controller pushes one after the other as screen states, then its info panel with the start menu and
    /// character; the cartoon's skips. The screen manager comes first, since the first panel is pushed as the
    /// controller wakes.
    /// </summary>
    private static void StartCartoon()
    {
        var panels = new[] { "StoryPanel1", "StoryPanel2", "StoryPanel3" };
        Root<BindingManager>();
        Root<ScreenManagerEx>(m => { foreach (var panel in panels.Append("InfoPanel")) Child(m, panel); });
        Root<SplashSceneController>(m =>
        {
            m.startUp = Child(m, "StartUp");
            m.character = Child(m, "Character");
            m.actions = panels.Select(panel => new SplashSceneController.Action { duration = 1f, stringValue = panel }).ToArray();
        });
        Root<StartCartoonViewModel>();
    }

    /// <summary>
    /// The menu's 3D previews: the dressing-room character with its two builders, pet and weapon points,
    /// and the new-item preview; their model prefabs, which the repository lacks, are blank stand-ins.
    /// </summary>
    internal static void Previews()
    {
        var bag = BagManager.Instance;
        foreach (var c in bag.CharacterItemList)
        {
            Blank("Head/" + c.NestCharacterItemData.HeadAssetName);
            Blank("Feet/" + c.NestCharacterItemData.ShoesAssetName);
        }
        foreach (var a in bag.AccessoryItemDic.Values)
            Blank(new[] { "Body/", "Hat/", "Bag/", "Feet/" }[(int)a.AccessoryType] + a.AssetName);
        // The weapon's bullet is an asset the weapon refers to; placed as one, it stays out of the scene.
        // In the attack preview it hits the preview enemies.
        var bullet = Blank("Bullet", go =>
        {
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<Bullet>().targetTags = new[] { Tag.Enemy };
        });
        foreach (var w in bag.WeaponItemList)
            foreach (var folder in w.IsDoubleHand ? new[] { "WeaponSR/", "WeaponSL/" } : new[] { "WeaponDR/" })
                Blank(folder + w.AssetName, go =>
                {
                    var config = go.AddComponent<WeaponConfig>();
                    config.centerPoint = go.transform;
                    config.bulletPrefab = bullet;
                    config.weaponType = w.IsDoubleHand ? WeaponConfig.WeaponType.DoubleHand : WeaponConfig.WeaponType.SingleHand;
                });
        foreach (var p in bag.PetItemList)
            Blank("Pet/" + p.AssetName);

        var all = new List<CharacterElementType>((CharacterElementType[])Enum.GetValues(typeof(CharacterElementType)));
        Root<CharacterCustomManager>(m =>
        {
            m.configs = new[]
            {
                new CharacterCustomManager.CustomizationConfig { position = CustomizationPosition.Body },
                new CharacterCustomManager.CustomizationConfig { position = CustomizationPosition.Weapon, prefabPath = "WeaponSR/" },
            };
            m.groupConfigs = Array.ConvertAll((CustomizationGroup[])Enum.GetValues(typeof(CustomizationGroup)),
                group => new CharacterCustomManager.GroupConfig { group = group, positionConfig = all });
            m.characterBuilder = Builder();
            m.femaleCharacterBuilder = Builder();
            m.animatorController = m.gameObject.AddComponent<CharacterAnimatorController>();
            m.characterModelPoint = Child(Child(m, "Character", true).transform, "ModelPoint", true).transform;
            m.petModelPoint = Child(m, "PetModelPoint", true).transform;
            m.leftPetPoint = Child(m, "LeftPetPoint", true);
            m.rightPetPoint = Child(m, "RightPetPoint", true);
            m.selectPetPoint = Child(m, "SelectPetPoint");
            m.weaponOldPoint = Child(m, "WeaponOldPoint").transform;
            m.weaponNewPoint = Child(m, "WeaponNewPoint").transform;
            m.weaponMaxPoint = Child(m, "WeaponMaxPoint").transform;
            m.weaponOldRotatePoint = Child(m, "WeaponOldRotatePoint", true);
            m.weaponNewRotatePoint = Child(m, "WeaponNewRotatePoint", true);
            m.weaponMaxRotatePoint = Child(m, "WeaponMaxRotatePoint", true);
        });
        // The skill and attack previews of the growth screens, one preview for each character's skill:
        // the character shoots from its sides at a row of three enemies ahead, which a skill kills
        // half a second into it; the enemies' hits play their effect through the particle pool.
        var skills = bag.CharacterItemList.Select(c => c.ActiveSkill.ActiveSkillEffectName.ToString()).Distinct().ToArray();
        foreach (var skill in skills)
            Blank("SkillPreview/" + skill);
        Root<SkillPreviewController>(m =>
        {
            m.characterBuilder = Builder();
            m.femaleBuilder = Builder();
            m.animatorController = Child(m, "Character").AddComponent<CharacterAnimatorController>();
            m.previewCamera = Child(m, "PreviewCamera");
            m.modelPoint = Child(m, "ModelPoint", true).transform;
            m.skillPoint = Child(m, "SkillPoint", true).transform;
            m.freeNode = Child(m, "FreeNode", true).transform;
            m.target = Child(m, "Target", true).transform;
            m.shootPoints = new[] { Child(m, "ShootLeft", true).transform, Child(m, "ShootRight", true).transform };
            m.shootPoints[0].localPosition = new Vector3(-0.5f, 1f, 0f);
            m.shootPoints[1].localPosition = new Vector3(0.5f, 1f, 0f);
            m.previewConfigs = Array.ConvertAll(skills, skill => new SkillPreviewController.SkillPreviewConfig
                { skillName = skill, prepareDuration = 0.5f, damagePoint = 0.5f, skillDuration = 2f });
            m.enemyPoint = m.previewEnemys = new[] { Enemy(m, 0), Enemy(m, 1), Enemy(m, 2) };
            m.maxHP = 3;
            m.bulletInitVelocity = 20;
        });
        Root<ParticlePool>();
        Root<PopCharacterController>(m =>
        {
            m.characterBuilder = Builder();
            m.womanCharacterBuilder = Builder();
            m.accessoryBuilder = Builder();
            m.accessoryFemaleBuilder = Builder();
            m.petModelObjs.rootPoint = Child(m, "Pet", true).transform;
            m.weaponModelObjs.rootPoint = Child(m, "Weapon", true).transform;
            m.weaponModelObjs.centerPoint = Child(m.weaponModelObjs.rootPoint, "Center", true).transform;
            m.accessoryModelObjs.rootPoint = Child(m, "Accessory", true).transform;
        });
    }

    /// <summary>
    /// A timed chest's placeholder model, off until its model group is switched on. Its animator's
    /// controller: a tap (Click) opens the closed chest (Start) or the open one again (Click), each
    /// running out into Idle; its reward pops up on Show and hides on Reset. Each enable closes it.
    /// </summary>
    private static GameObject Chest(Component models, string name)
    {
        var chest = Child(models, name).AddComponent<TimeGachaboxController>();
        chest.itemAnimator = Animated(chest.gameObject, "Closed",
            ("Closed", "Click", "Start"), ("Start", "", "Idle"), ("Idle", "Click", "Click"), ("Click", "", "Idle"));
        chest.stateController = chest.gameObject.AddComponent<AnimatorStateController>();
        var reward = Child(chest, "Reward", true);
        chest.rewardAnimator = Animated(reward, "Hidden", ("Hidden", "Show", "Pop"), ("Pop", "Reset", "Hidden"));
        chest.rewardStateController = reward.AddComponent<AnimatorStateController>();
        return chest.gameObject;
    }

    /// <summary>
    /// An animator whose controller has these transitions (the trigger "" leaves a state played through),
    /// entering its first state on each enable.
    /// </summary>
    private static Animator Animated(GameObject go, string entry, params (string from, string trigger, string to)[] transitions)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController();
        foreach (var t in transitions)
            animator.runtimeAnimatorController.transitions[(t.from, t.trigger)] = t.to;
        var enter = go.AddComponent<AnimationPlayHelper>();
        enter.animator = animator;
        enter.animationStateName = entry;
        return animator;
    }

    /// <summary>A character builder whose parts load under its own object.</summary>
    private static CharacterBuilder Builder()
    {
        return Root<CharacterBuilder>(b =>
        {
            b.rootNode = b.transform;
            b.modelNode = Child(b, "Model", true).transform;
            b.combinedNode = Child(b, "Combined", true).transform;
            foreach (var node in new[] { "HatNode", "BagNode", "WeaponSR", "WeaponSL", "WeaponDR" })
                b.nodeConfigs.Add(new CharacterBuilder.NodeConfig { name = node, node = Child(b, node, true).transform });
        });
    }

    /// <summary>
    /// A target of the attack preview, in a row 2.5 apart and 8 ahead, with its health bar and the
    /// body its hit sensor belongs to; once dead, it lies a second before it goes.
    /// </summary>
    private static PreviewEnemy Enemy(Component preview, int index)
    {
        var enemy = Child(preview, "Enemy" + index, true).AddComponent<PreviewEnemy>();
        enemy.enemyInfo = Child(enemy, "EnemyInfo").AddComponent<EnemyInfoItem>();
        enemy.enemyInfo.fillImage = enemy.enemyInfo.gameObject.AddComponent<SlicedMesh>();
        enemy.animator = enemy.gameObject.AddComponent<Animator>();
        enemy.enemyDieDuration = 1f;
        enemy.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        enemy.sensor = Child(enemy, "Sensor", true);
        enemy.sensor.tag = Tag.Enemy;
        var body = enemy.sensor.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        body.size = new Vector3(2f, 2f, 1f);
        // Placed last: a child keeps its world place when parented, so the parts sit on the enemy.
        enemy.transform.localPosition = new Vector3((index - 1) * 2.5f, 0f, 8f);
        return enemy;
    }

    /// <summary>A blank prefab that Resources.Load answers at that path.</summary>
    private static GameObject Blank(string path, Action<GameObject> setup = null)
    {
        var prefab = new GameObject(path.Substring(path.IndexOf('/') + 1));
        prefab.SetActive(false);
        setup?.Invoke(prefab);
        EngineHost.AddResource(path, prefab);
        return prefab;
    }

    internal static T Bundle<T>(PopManager manager, PackageCategoryFlag category) where T : BaseBundleViewModel
    {
        var bundle = manager.gameObject.AddComponent<T>();
        bundle.packageCategory = category;
        bundle.messageboxName = typeof(T).Name.Replace("ViewModel", "MessageBox");
        return bundle;
    }

    /// <summary>
    /// A root object holding T, set up before its Awake runs, as the scene file would have it.
    /// </summary>
    private static T Root<T>(Action<T> setup = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>A child object; inactive unless said, as a dialog is until it opens.</summary>
    private static GameObject Child(Component parent, string name, bool active = false)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }
}
