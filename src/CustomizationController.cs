/*
 * Builds the player's in-game character and its gear, and switches it between the current and the
 * secondary (relay) character. LoadModel is the entry point. It fills customizationContainer from
 * the configs and takes the character config from BagManager when external data is on, or from the
 * name fields when it is off. It then picks the male or female builder, builds and combines the
 * model, and hands the root Animator to animatorController and PlayerController. After that it
 * attaches boost effects, pets, weapon attack data and the bow and arrow. ChangeRelayCharacter and
 * ChangeBack repeat the rebuild from the secondary or current bag item, sharing currentBuilder,
 * bulletLevel, doubleWeapon and isFemale.
 */
using DevTools;
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomizationController : BindableMonoBehaviour {
    /// <summary>
    /// Key under which Start registers this component with the BindingManager.
    /// </summary>
    private static readonly string BindName = "CustomizationController";

    /// <summary>
    /// Set in the inspector and copied by LoadModel into customizationContainer, keyed by each
    /// config's position, so two entries with the same position make Dictionary.Add throw.
    /// </summary>
    public CharacterCustomManager.CustomizationConfig[] configs;

    /// <summary>
    /// Derived from the weapon star level clamped to 1..3, so star 0 gives Normal and star 5 gives
    /// Max. InitWeaponData and ChangeCharacter read it to set target lock and multiple bullets.
    /// </summary>
    public enum BulletLevel {
        Normal = 1,
        Medium = 2,
        Max = 3,
    }

    /// <summary>
    /// CreateLocalConfig reads these names when external data is off. An empty backpack, hat or
    /// weapon name leaves that element out.
    /// </summary>
    public string weaponName, petName,
                  currentName, backpackName, headName, shoesName, hatName,
                  relayCharacter, relayCharacterHead;
    /// <summary>
    /// SwitchBuilder activates one of these two builders and deactivates the other, so only one
    /// model is visible.
    /// </summary>
    public CharacterBuilder characterBuilder;
    public CharacterBuilder femaleCharacterBuilder;

    /// <summary>
    /// Customer picks one of these by isFemale, while AttachBoostFx uses both of them.
    /// </summary>
    public CharactorCustomer customer;
    public CharactorCustomer femaleCustomer;

    /// <summary>
    /// CreateBowAndArrow instantiates each of these once and reuses the instance on later rebuilds.
    /// </summary>
    public GameObject bowPrefab, arrowPrefab;
    /// <summary>
    /// SwitchBuilder points this at the current builder's HeadNode.
    /// </summary>
    public FollowPlayer dizzyFx;

    /// <summary>
    /// Selects the builder and Customer. LoadModel (external path), ChangeRelayCharacter and
    /// ChangeBack overwrite it from bag data.
    /// </summary>
    public bool isFemale;
    public CharacterAnimatorController animatorController;

    public Transform petPoint;
    public GameObject boostFxPrefab;

    public bool enableDebug;
    public Rect windowRect;
    public bool enableDebugWindow;

    /// <summary>
    /// When true, LoadModel takes the bag path even if GameData is absent or its own flag is off.
    /// </summary>
    public bool useExternalData;

    public bool needPet = true;
    /// <summary>
    /// True builds WeaponSL and WeaponSR elements; false builds a single WeaponDR element.
    /// </summary>
    public bool doubleWeapon;
    /// <summary>
    /// Copied from the WeaponConfig most recently applied by ChangeWeapon or InitWeaponData.
    /// </summary>
    internal WeaponConfig.WeaponType weaponType;

    /// <summary>
    /// Maps each equipped pet's skill to the first ParticleSystem found under its attach node. It
    /// is created in LoadModel.
    /// </summary>
    internal Dictionary<PetSkillModel, ParticleSystem> petSkillFxContainer;

    [Serializable]
    public class RoleChangeConfig {
        public CharacterName characterName;
        public string skillIconName;
        public string avatarIconName;
        public Color skillColor;
        public string skillBackgroundName;
    }

    public enum CharacterName {
        None = 0,
        MC_Green = 1,
        MC_Red = 2,
        MC_Lek = 3,
        MC_Brother = 4,
        MC_White = 5,
        MC_Tom = 6,
    }


    /// <summary>
    /// Registration here and removal in OnDestroy keep the binding manager from holding this
    /// component after it is destroyed.
    /// </summary>
    private void Start() {
        var bindingManager = BindingManager.Instance;
        bindingManager.AddSource(this, BindName);
    }

    private void OnDestroy() {
        var bindingManager = BindingManager.Instance;
        bindingManager.RemoveSource(this);
    }

    #region Methods
    #region Variables
    /// <summary>
    /// AttachBoostFx creates this lazily, and PlayBoostFx iterates it, so PlayBoostFx needs
    /// LoadModel to have run.
    /// </summary>
    List<GameObject> boostFxs;
    /// <summary>
    /// Only the DoubleHand case of ChangeWeapon sets these two; PlayAttackFx returns silently while
    /// they are null.
    /// </summary>
    WeaponConfig leftWeaponConfig;
    WeaponConfig rightWeaponConfig;
    CharacterConfig localCharacterConfig;

    #endregion


    #region Methods
    #region Helper

    /// <summary>
    /// ChangeRelayCharacter sets this and ChangeBack clears it. ChangeBack does nothing while it is
    /// false, so Resume restores only after a relay swap.
    /// </summary>
    private bool markDataChanged;

    public CharactorCustomer Customer { get { return isFemale ? femaleCustomer : customer; } }
    /// <summary>
    /// Body instance stored in customizationContainer, or null when no body instance exists.
    /// </summary>
    public GameObject CurrentCharacter { get { return GetModel(CustomizationPosition.Body); } }

    #endregion

    private GameObject bowInstance, arrowInstance;

    /// <summary>
    /// Assigned by SwitchBuilder and used by every build, node lookup and weapon toggle, so those
    /// need SwitchBuilder first.
    /// </summary>
    CharacterBuilder currentBuilder;

    BulletLevel bulletLevel;

    /// <summary>
    /// Created only in LoadModel, so GetConfigData, GetModel and the pet lookups need LoadModel to
    /// have run.
    /// </summary>
    Dictionary<CustomizationPosition, CharacterCustomManager.CustomizationConfig> customizationContainer;

    /// <summary>
    /// A missing position gets a new empty config added and returned. It never returns null, and
    /// later calls get the same object back.
    /// </summary>
    CharacterCustomManager.CustomizationConfig GetConfigData(CustomizationPosition position) {
        if (customizationContainer.ContainsKey(position)) {
            return customizationContainer[position];
        }
        var result = new CharacterCustomManager.CustomizationConfig();
        customizationContainer.Add(position, result);
        return result;
    }

    /// <summary>
    /// An empty name is a no-op. Otherwise the previous instance at this position is destroyed, the
    /// new pet is parented to attachPoint with zero offset, unit scale and identity rotation, and
    /// the prefab and name are stored so GetPrefab can reuse the prefab.
    /// </summary>
    private void ChangePet(string petName, Transform attachPoint, CustomizationPosition position) {
        if (string.IsNullOrEmpty(petName)) {
            return;
        }
        var prefab = GetPrefab(petName, position);
        var customizationConfig = GetConfigData(position);
        if (customizationConfig.currentInstance != null) {
            Destroy(customizationConfig.currentInstance);
            customizationConfig.currentInstance = null;
        }
        customizationConfig.prefab = prefab;
        customizationConfig.assetName = petName;
        GameObject petInstance = (GameObject)Instantiate(prefab);
        petInstance.transform.SetParent(attachPoint);

        petInstance.transform.localPosition = Vector3.zero;
        petInstance.transform.localScale = Vector3.one;
        petInstance.transform.localRotation = Quaternion.identity;

        var eventHandler = petInstance.GetComponent<ModelEventHandler>();
        if (eventHandler) {
            eventHandler.enabled = false;
        }

        customizationConfig.currentInstance = petInstance;

        AutoAnimate autoAnimate = petInstance.GetComponent<AutoAnimate>();
        if (autoAnimate) {
            autoAnimate.inGamePet = true;
        }
    }

    /// <summary>
    /// An empty name is a no-op. Both previous hand instances are destroyed, and bullet, target
    /// lock and shoot position go to the attack controller. DoubleHand then creates one instance
    /// per hand, left in currentInstance and right in weaponInstance, keeping their WeaponConfigs
    /// for PlayAttackFx. SingleHand creates one at weaponPoint. Any other type creates nothing but
    /// still updates weaponType.
    /// </summary>
    private void ChangeWeapon(string weaponName) {
        if (string.IsNullOrEmpty(weaponName)) {
            return;
        }
        var weaponPrefab = GetPrefab(weaponName, CustomizationPosition.Weapon);
        var config = GetConfigData(CustomizationPosition.Weapon);
        if (config.currentInstance) {
            Destroy(config.currentInstance);
        }
        if (config.weaponInstance) {
            Destroy(config.weaponInstance);
        }
        var weaponConfig = weaponPrefab.GetComponent<WeaponConfig>();

        config.prefab = weaponPrefab;
        config.assetName = weaponName;

        var attackController = PlayerController.Instance.attackController;
        attackController.bulletPrefab = weaponConfig.bulletPrefab;
        attackController.targetLockPrefab = weaponConfig.targetLockPrefab;
        attackController.SetShootPosition(weaponConfig.shootPosition);

        switch (weaponConfig.weaponType) {
            case WeaponConfig.WeaponType.DoubleHand:
                var weaponInstance = InitWeapon(Customer.leftHandWeaponPoint, weaponPrefab);
                leftWeaponConfig = weaponInstance.GetComponent<WeaponConfig>();
                config.currentInstance = weaponInstance;
                weaponInstance = InitWeapon(Customer.rightHandWeaponPoint, weaponPrefab);
                rightWeaponConfig = weaponInstance.GetComponent<WeaponConfig>();
                config.weaponInstance = weaponInstance;
                break;
            case WeaponConfig.WeaponType.SingleHand:
                config.currentInstance = InitWeapon(Customer.weaponPoint, weaponPrefab);
                break;
            default:
                break;
        }
        weaponType = weaponConfig.weaponType;
    }

    /// <summary>
    /// Zero local offset, unit scale and identity rotation make the weapon sit exactly on the hand
    /// point, whatever the prefab's saved transform.
    /// </summary>
    GameObject InitWeapon(Transform parent, GameObject weaponPrefab) {
        var weaponInstance = (GameObject)Instantiate(weaponPrefab);
        weaponInstance.transform.SetParent(parent);
        weaponInstance.transform.localPosition = Vector3.zero;
        weaponInstance.transform.localScale = Vector3.one;
        weaponInstance.transform.localRotation = Quaternion.identity;
        return weaponInstance;
    }

    /// <summary>
    /// The bow is reparented to the current builder's WeaponSL node and the arrow to WeaponSR, so
    /// after a rebuild they follow the new model. Both start hidden until SwitchToBow or
    /// SetEnableArrow shows them.
    /// </summary>
    private void CreateBowAndArrow() {
        Transform weaponAttachPoint = currentBuilder.GetNode("WeaponSL");

        if (bowInstance == null) {
            bowInstance = Instantiate(bowPrefab) as GameObject;
        }

        bowInstance.transform.SetParent(weaponAttachPoint);
        bowInstance.transform.localPosition = Vector3.zero;
        bowInstance.transform.localScale = Vector3.one;
        bowInstance.transform.localRotation = Quaternion.identity;

        weaponAttachPoint = currentBuilder.GetNode("WeaponSR");

        if (arrowInstance == null) {
            arrowInstance = Instantiate(arrowPrefab) as GameObject;
        }

        arrowInstance.transform.SetParent(weaponAttachPoint);
        arrowInstance.transform.localPosition = Vector3.zero;
        arrowInstance.transform.localScale = Vector3.one;
        arrowInstance.transform.localRotation = Quaternion.identity;

        bowInstance.SetActive(false);
        arrowInstance.SetActive(false);
    }
    /// <summary>
    /// Replaces the body. The old Animator is captured before the config is overwritten so
    /// animatorController can swap it for the new one. The old body goes to
    /// CharacterCustomManager.PrepareForDelete before it is destroyed, and the new config goes to
    /// PrepareAttach at the end.
    /// </summary>
    private void ChangeCharacter(string characterName) {
        if (string.IsNullOrEmpty(characterName)) {
            return;
        }
        var prefab = GetPrefab(characterName, CustomizationPosition.Body);
        var customizationConfig = GetConfigData(CustomizationPosition.Body);

        Animator lastAnimator = customizationConfig.animator;

        customizationConfig.prefab = prefab;
        customizationConfig.assetName = characterName;
        GameObject characterInstance = (GameObject)Instantiate(prefab);
        characterInstance.transform.SetParent(transform);
        characterInstance.transform.localPosition = Vector3.zero;
        characterInstance.transform.localScale = Vector3.one;
        characterInstance.transform.localRotation = Quaternion.identity;

        Animator animator = characterInstance.GetComponent<Animator>();
        CustomizationAnimatorSetter animatorSetter = characterInstance.GetComponent<CustomizationAnimatorSetter>();

        // The body prefab must carry both an Animator and a CustomizationAnimatorSetter; this
        // switches it to the in-game controller.
        animator.runtimeAnimatorController = animatorSetter.inGameAnimator;

        animatorController.ReplaceAnimator(lastAnimator, animator);

        customizationConfig.animator = animator;

        if (customizationConfig.currentInstance != null) {
            CharacterCustomManager.PrepareForDelete(customizationContainer, customizationConfig, transform);
            Destroy(customizationConfig.currentInstance);
            customizationConfig.currentInstance = null;
        }
        customizationConfig.currentInstance = characterInstance;
        customizationConfig.customer = characterInstance.GetComponent<CharactorCustomer>();

        // Normal clears target lock and multiple bullets. Medium uses Customer.missile as the lock
        // prefab. Max turns multiple bullets on and leaves the lock as it was.
        switch (bulletLevel) {
            case BulletLevel.Normal:
                PlayerController.Instance.attackController.targetLockPrefab = null;
                PlayerController.Instance.attackController.enableMultipleBullet = false;
                break;
            case BulletLevel.Medium:
                PlayerController.Instance.attackController.targetLockPrefab = Customer.missile;
                break;
            case BulletLevel.Max:
                PlayerController.Instance.attackController.enableMultipleBullet = true;
                break;
        }

        // Animation events on the new body are redirected to the player object when it has an
        // EventRedirector.
        var eventRedirector = characterInstance.GetComponent<EventRedirector>();
        if (eventRedirector) {
            eventRedirector.target = PlayerController.Instance.transform;
        }

        if (PlayerController.Instance) {
            PlayerController.Instance.UpdatePlayerAnimator(characterInstance);
        }
        if (SkillHintController.Instance) {
            SkillHintController.Instance.LoadSkillResource(characterName);
        }

        CharacterCustomManager.PrepareAttach(customizationContainer, customizationConfig, transform);
    }

    /// <summary>
    /// Destroys the previous effects, skipping any already destroyed, then adds one hidden effect
    /// at every attach point of both customers, female first. The list therefore covers both models
    /// whichever one is active.
    /// </summary>
    void AttachBoostFx() {
        if (boostFxs == null) {
            boostFxs = new List<GameObject>();
        } else {
            foreach (var f in boostFxs) {
                if (f == null) {
                    continue;
                }
                Destroy(f);
            }
            boostFxs.Clear();
        }

        foreach (var pt in femaleCustomer.boostFxAttachPoints) {
            var fx = (GameObject)Instantiate(boostFxPrefab);
            fx.transform.SetParent(pt);
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.localScale = Vector3.one;
            fx.SetActive(false);
            boostFxs.Add(fx);
        }

        foreach (var pt in customer.boostFxAttachPoints) {
            var fx = (GameObject)Instantiate(boostFxPrefab);
            fx.transform.SetParent(pt);
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.localScale = Vector3.one;
            fx.SetActive(false);
            boostFxs.Add(fx);
        }
    }

    /// <summary>
    /// Same replace pattern as the body, but placement goes through
    /// CharacterCustomManager.SetHeadPosition with Customer's headAttachPoint instead of plain
    /// parenting.
    /// </summary>
    private void ChangeHead(string headName) {
        if (string.IsNullOrEmpty(headName)) {
            return;
        }
        var prefab = GetPrefab(headName, CustomizationPosition.Head);
        var customizationConfig = GetConfigData(CustomizationPosition.Head);

        Animator lastAnimator = customizationConfig.animator;

        customizationConfig.prefab = prefab;
        customizationConfig.assetName = headName;
        GameObject headInstance = (GameObject)Instantiate(prefab);
        var headAttachPoint = Customer.headAttachPoint;
        CharacterCustomManager.SetHeadPosition(headInstance.transform, transform, Customer.headAttachPoint);
        Animator animator = headInstance.GetComponent<Animator>();
        CustomizationAnimatorSetter animatorSetter = headInstance.GetComponent<CustomizationAnimatorSetter>();
        animator.runtimeAnimatorController = animatorSetter.inGameAnimator;

        animatorController.ReplaceAnimator(lastAnimator, animator);

        customizationConfig.animator = animator;

        if (customizationConfig.currentInstance != null) {
            Destroy(customizationConfig.currentInstance);
            customizationConfig.currentInstance = null;
        }
        customizationConfig.currentInstance = headInstance;
    }

    /// <summary>
    /// Unlike the other change methods, this returns quietly when the prefab cannot be loaded. It
    /// only swaps the animator controller when a CustomizationAnimatorSetter is present.
    /// </summary>
    private void ChangeAccessory(string assetName, CustomizationPosition position) {
        if (string.IsNullOrEmpty(assetName)) {
            return;
        }
        var prefab = GetPrefab(assetName, position);
        if (prefab == null) {
            return;
        }
        var customizationConfig = GetConfigData(position);

        Animator lastAnimator = customizationConfig.animator;

        customizationConfig.prefab = prefab;
        GameObject instance = (GameObject)Instantiate(prefab);

        var attachPoint = CharacterCustomManager.GetAttachPointWithRootNode(position, transform, Customer);

        instance.transform.SetParent(attachPoint);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        instance.transform.localRotation = Quaternion.identity;
        Animator animator = instance.GetComponent<Animator>();
        CustomizationAnimatorSetter animatorSetter = instance.GetComponent<CustomizationAnimatorSetter>();
        if (animatorSetter) {
            animator.runtimeAnimatorController = animatorSetter.inGameAnimator;
        }

        animatorController.ReplaceAnimator(lastAnimator, animator);

        customizationConfig.animator = animator;

        if (customizationConfig.currentInstance != null) {
            Destroy(customizationConfig.currentInstance);
            customizationConfig.currentInstance = null;
        }
        customizationConfig.currentInstance = instance;
    }

    /// <summary>
    /// Reads the WeaponConfig from the built weapon element (WeaponSR when double, WeaponDR when
    /// single), so Build must have produced that element. For example, star level 2 gives Medium:
    /// the weapon's target lock stays and multiple bullets stay off. Level 3 or more turns multiple
    /// bullets on and clears the lock, and level 1 or less only clears the lock.
    /// </summary>
    void InitWeaponData() {
        CharacterBuilder.ElementInstance instance = null;
        if (doubleWeapon) {
            instance = currentBuilder.GetInstance(CharacterElementType.WeaponSR);

        } else {
            instance = currentBuilder.GetInstance(CharacterElementType.WeaponDR);
        }
        var weaponConfig = instance.model.GetComponent<WeaponConfig>();
        var attackController = PlayerController.Instance.attackController;
        attackController.bulletPrefab = weaponConfig.bulletPrefab;
        attackController.targetLockPrefab = weaponConfig.targetLockPrefab;
        attackController.SetShootPosition(weaponConfig.shootPosition);
        weaponType = weaponConfig.weaponType;

        attackController.enableMultipleBullet = false;
        if (bulletLevel == BulletLevel.Max) {
            attackController.enableMultipleBullet = true;
            attackController.targetLockPrefab = null;
        } else if (bulletLevel == BulletLevel.Normal) {
            attackController.targetLockPrefab = null;
        }
    }

    /// <summary>
    /// With external data, the attack point becomes the selected weapon's Attack plus EvolveAttack,
    /// for example 40 + 15 = 55. The dictionary lookup runs before the flag check, so the selected
    /// weapon must be in WeaponItemDic either way.
    /// </summary>
    void ReloadAttackPoint(bool isRelayCharacter) {
        var manager = BagManager.Instance;
        var item = isRelayCharacter ? manager.SecondaryCharacterItem : manager.CurrentCharacterItem;
        var weaponMsg = manager.WeaponItemDic[item.NestCharacterItemMsg.SelectedWeapon];
        if (GameData.Instance.UseExternalData) {
            var source = GameData.Instance.DataSource;
            source.AttackPoint = weaponMsg.Attack + weaponMsg.EvolveAttack;
        }
    }

    private void SwitchBuilder() {
        if (isFemale) {
            currentBuilder = femaleCharacterBuilder;
        } else {
            currentBuilder = characterBuilder;
        }
        femaleCharacterBuilder.gameObject.SetActive(isFemale);
        characterBuilder.gameObject.SetActive(!isFemale);

        // If the builder has no HeadNode, dizzyFx keeps its previous target.
        var head = currentBuilder.GetNode("HeadNode");
        if (head) {
            dizzyFx.target = head;
        }

        // Builds from this builder now use in-game animators.
        currentBuilder.builderAnimatorType = CharacterBuilder.BuilderAnimatorType.InGame;
    }

    /// <summary>
    /// Body, Feet and Head are always added, even with empty names. Bag, Hat and the weapon are
    /// added only when named; the weapon goes in as WeaponSL and WeaponSR when double, else as
    /// WeaponDR. Each element type is added once, so Dictionary.Add never collides.
    /// </summary>
    CharacterConfig CreateLocalConfig() {
        CharacterConfig config = new CharacterConfig();
        CharacterElement element;

        element = new CharacterElement() { elementType = CharacterElementType.Body, modelName = currentName };
        config.dictionary.Add(element.elementType, element);

        element = new CharacterElement() { elementType = CharacterElementType.Feet, modelName = shoesName };
        config.dictionary.Add(element.elementType, element);

        element = new CharacterElement() { elementType = CharacterElementType.Head, modelName = headName };
        config.dictionary.Add(element.elementType, element);

        if (!string.IsNullOrEmpty(backpackName)) {
            element = new CharacterElement() { elementType = CharacterElementType.Bag, modelName = backpackName };
            config.dictionary.Add(element.elementType, element);

        }

        if (!string.IsNullOrEmpty(hatName)) {
            element = new CharacterElement() { elementType = CharacterElementType.Hat, modelName = hatName };
            config.dictionary.Add(element.elementType, element);

        }

        if (!string.IsNullOrEmpty(weaponName)) {
            if (doubleWeapon) {
                element = new CharacterElement() { elementType = CharacterElementType.WeaponSL, modelName = weaponName };
                config.dictionary.Add(element.elementType, element);

                element = new CharacterElement() { elementType = CharacterElementType.WeaponSR, modelName = weaponName };
                config.dictionary.Add(element.elementType, element);
            } else {

                element = new CharacterElement() { elementType = CharacterElementType.WeaponDR, modelName = weaponName };
                config.dictionary.Add(element.elementType, element);
            }

        }
        return config;
    }

    /// <summary>
    /// Needs CreateBowAndArrow to have run first, since the arrow instance is created there.
    /// </summary>
    public void SetEnableArrow(bool flag) {
        arrowInstance.SetActive(flag);
    }

    /// <summary>
    /// True shows the bow and arrow and hides the built weapon models for the current hand mode;
    /// false does the reverse. Missing weapon instances are skipped.
    /// </summary>
    public void SwitchToBow(bool flag) {
        bowInstance.SetActive(flag);
        arrowInstance.SetActive(flag);

        if (doubleWeapon) {
            var instance = currentBuilder.GetInstance(CharacterElementType.WeaponSL);
            if (instance != null && instance.model) {
                instance.model.SetActive(!flag);
            }

            instance = currentBuilder.GetInstance(CharacterElementType.WeaponSR);
            if (instance != null && instance.model) {
                instance.model.SetActive(!flag);
            }
        } else {

            var instance = currentBuilder.GetInstance(CharacterElementType.WeaponDR);
            if (instance != null && instance.model) {
                instance.model.SetActive(!flag);
            }
        }
    }

    /// <summary>
    /// Each pet slot without an instance is skipped.
    /// </summary>
    public void SetEnablePet(bool flag) {
        GameObject go = GetModel(CustomizationPosition.PetLeft);
        if (go) {
            go.SetActive(flag);
        }

        go = GetModel(CustomizationPosition.PetRight);
        if (go) {
            go.SetActive(flag);
        }
    }

    /// <summary>
    /// Sets the world-space forward of each pet: true faces +Z, false faces -Z.
    /// </summary>
    public void InversePetForward(bool flag) {
        GameObject go = GetModel(CustomizationPosition.PetLeft);
        if (go) {
            go.transform.forward = flag ? Vector3.forward : -Vector3.forward;
        }

        go = GetModel(CustomizationPosition.PetRight);
        if (go) {
            go.transform.forward = flag ? Vector3.forward : -Vector3.forward;
        }
    }

    /// <summary>
    /// Returns the parent of the skill's particle system, or null when that skill has no entry.
    /// </summary>
    public Transform GetPetTransform(PetSkillModel petSkillData) {
        if (petSkillFxContainer.ContainsKey(petSkillData)) {
            return petSkillFxContainer[petSkillData].transform.parent;
        }
        return null;
    }

    /// <summary>
    /// Runs only with external data. It rebuilds the model from the secondary bag item, then
    /// reloads its skills and HP and its weapon data. Build and Combine must finish before
    /// rootNode's Animator is read, and CreateBowAndArrow runs last because it needs the new
    /// builder's weapon nodes.
    /// </summary>
    [ContextMenu("Relay")]
    public void ChangeRelayCharacter() {
        if (!GameData.Instance.UseExternalData) {
            return;
        }
        isFemale = BagManager.Instance.SecondaryCharacterItem.NestCharacterItemData.IsFemale;
        string weaponName = BagManager.Instance.SecondaryCharacterItem.NestCharacterItemMsg.SelectedWeapon;
        var weaponData = GameDataSet.Instance.GetWeaponItemData(weaponName);
        WeaponItemModel weaponItemModel = BagManager.Instance.WeaponItemDic[weaponName];
        var starLevel = weaponItemModel.StarLevel;
        // Clamping keeps the cast inside the defined levels, for example star 5 becomes Max (3).
        bulletLevel = (BulletLevel)Mathf.Clamp(starLevel, 1, 3);
        doubleWeapon = weaponData.IsDoubleHand;
        SwitchBuilder();
        currentBuilder.Build(BagManager.Instance.CreateSecondaryConfig());
        currentBuilder.Combine();

        Animator animator = currentBuilder.rootNode.GetComponent<Animator>();
        // Sub-animators from the previous build are cleared, and null is passed as the old
        // animator because the whole model was rebuilt.
        animatorController.ClearSubAnimators();
        animatorController.ReplaceAnimator(null, animator);
        PlayerController.Instance.UpdatePlayerAnimator(currentBuilder.rootNode.gameObject);

        markDataChanged = true;

        PlayerController.Instance.skillManager.ReloadCharacterSkill(BagManager.Instance.SecondaryCharacterItem);
        PlayerController.Instance.attributeConfig.ResetWithHP(BagManager.Instance.SecondaryCharacterItem.HP, true);

        InitWeaponData();
        ReloadAttackPoint(true);
        CreateBowAndArrow();
    }

    /// <summary>
    /// Mirror of ChangeRelayCharacter using the current bag item. It has no external-data check of
    /// its own because only ChangeRelayCharacter, after that check, sets markDataChanged.
    /// </summary>
    [ContextMenu("Resume")]
    public void ChangeBack() {
        if (!markDataChanged) {
            return;
        }
        markDataChanged = false;

        isFemale = BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.IsFemale;
        string weaponName = BagManager.Instance.CurrentCharacterItem.NestCharacterItemMsg.SelectedWeapon;
        var weaponData = GameDataSet.Instance.GetWeaponItemData(weaponName);
        WeaponItemModel weaponItemModel = BagManager.Instance.WeaponItemDic[weaponName];
        var starLevel = weaponItemModel.StarLevel;
        bulletLevel = (BulletLevel)Mathf.Clamp(starLevel, 1, 3);
        doubleWeapon = weaponData.IsDoubleHand;
        SwitchBuilder();
        currentBuilder.Build(BagManager.Instance.CreateCurrentConfig());
        currentBuilder.Combine();

        Animator animator = currentBuilder.rootNode.GetComponent<Animator>();
        animatorController.ClearSubAnimators();
        animatorController.ReplaceAnimator(null, animator);
        PlayerController.Instance.UpdatePlayerAnimator(currentBuilder.rootNode.gameObject);

        PlayerController.Instance.skillManager.ReloadCharacterSkill(BagManager.Instance.CurrentCharacterItem);
        PlayerController.Instance.attributeConfig.ResetWithHP(BagManager.Instance.CurrentCharacterItem.HP, true);

        InitWeaponData();
        ReloadAttackPoint(false);

        CreateBowAndArrow();
    }

    /// <summary>
    /// Returns null when the position is absent or its instance is missing or destroyed, via
    /// Unity's object truth test.
    /// </summary>
    public Transform GetModelTransform(CustomizationPosition position) {
        if (customizationContainer.ContainsKey(position)) {
            GameObject instance = customizationContainer[position].currentInstance;
            return instance ? instance.transform : null;
        }
        return null;
    }

    /// <summary>
    /// Returns the stored instance as is. Callers test it with Unity's bool conversion, which is
    /// false for destroyed objects.
    /// </summary>
    public GameObject GetModel(CustomizationPosition position) {
        if (customizationContainer.ContainsKey(position)) {
            GameObject instance = customizationContainer[position].currentInstance;
            return instance;
        }
        return null;
    }

    #region Loading

    /// <summary>
    /// Entry point that must run before most other members, since it creates both dictionaries.
    /// When pets are present, each one is attached to the PetLeft or PetRight node and its skill is
    /// mapped to the first ParticleSystem under that node, inactive ones included. If both pets
    /// share one skill model, Add throws.
    /// </summary>
    public void LoadModel() {
        petSkillFxContainer = new Dictionary<PetSkillModel, ParticleSystem>();
        customizationContainer = new Dictionary<CustomizationPosition, CharacterCustomManager.CustomizationConfig>();
        foreach (var config in configs) {
            customizationContainer.Add(config.position, config);
        }

        CharacterConfig currentConfig = null;

        // && binds tighter than ||, so the test reads (GameData exists and uses external data) or
        // useExternalData.
        if (GameData.Instance && GameData.Instance.UseExternalData || useExternalData) {
            var starLevel = BagManager.Instance.CurrentWeaponItem.StarLevel;
            bulletLevel = (BulletLevel)Mathf.Clamp(starLevel, 1, 3);

            currentConfig = BagManager.Instance.CreateCurrentConfig();
            isFemale = BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.IsFemale;

            string weaponName = BagManager.Instance.CurrentCharacterItem.NestCharacterItemMsg.SelectedWeapon;

            var weaponData = GameDataSet.Instance.GetWeaponItemData(weaponName);
            doubleWeapon = weaponData.IsDoubleHand;

        } else {
            currentConfig = CreateLocalConfig();
        }
        SwitchBuilder();
        currentBuilder.Build(currentConfig);
        currentBuilder.Combine();

        Animator animator = currentBuilder.rootNode.GetComponent<Animator>();
        // This is the first build, so there is no previous animator to replace.
        animatorController.ReplaceAnimator(null, animator);
        PlayerController.Instance.UpdatePlayerAnimator(currentBuilder.rootNode.gameObject);

        AttachBoostFx();

        var petItem = BagManager.Instance.CurrentPetItem;
        if (petItem != null) {
            var petAttachPoint = currentBuilder.GetNode("PetLeft");
            ChangePet(petItem.AssetName, petAttachPoint, CustomizationPosition.PetLeft);
            petSkillFxContainer.Add(petItem.PetSkillModel, petAttachPoint.GetComponentInChildren<ParticleSystem>(true));
        }

        petItem = BagManager.Instance.CurrentSecondPetItem;
        if (petItem != null) {
            var petAttachPoint = currentBuilder.GetNode("PetRight");
            ChangePet(petItem.AssetName, petAttachPoint, CustomizationPosition.PetRight);
            petSkillFxContainer.Add(petItem.PetSkillModel, petAttachPoint.GetComponentInChildren<ParticleSystem>(true));
        }

        InitWeaponData();

        CreateBowAndArrow();
    }
    #endregion
    #region Public

    /// <summary>
    /// Starts or stops every boost effect created by AttachBoostFx.
    /// </summary>
    public void PlayBoostFx(bool flag) {
        foreach (var fx in boostFxs) {
            ParticleSystemPlayHelper.PlayFx(fx, flag);
        }
    }

    /// <summary>
    /// Reuses the stored prefab only when name matches the stored assetName. Otherwise it loads
    /// prefabPath plus name from Resources, for example "Pets/" with "Cat" loads "Pets/Cat", and
    /// returns null when nothing is found. It never updates the stored prefab itself; the callers
    /// do that.
    /// </summary>
    public GameObject GetPrefab(string name, CustomizationPosition position) {
        CharacterCustomManager.CustomizationConfig config = GetConfigData(position);
        if (config != null && config.prefab && name == config.assetName) {
            return config.prefab;
        }

        var target = Resources.Load<GameObject>(string.Format("{0}{1}", config.prefabPath, name));
        return target;
    }

    public void EnableWeaponModel(bool flag) {
    }

    /// <summary>
    /// A skill without an entry is ignored.
    /// </summary>
    public void PlayPetEffect(PetSkillModel owner) {
        if (petSkillFxContainer.ContainsKey(owner)) {
            ParticleSystemPlayHelper.PlayFx(petSkillFxContainer[owner], true);
        }

    }

    /// <summary>
    /// Plays the effect of every equipped pet whose skill is a revive skill.
    /// </summary>
    public void PlayPetReviveEffect() {
        foreach (var item in petSkillFxContainer) {
            if (item.Key.IsReviveSkill) {
                ParticleSystemPlayHelper.PlayFx(item.Value, true);
            }
        }
    }

    /// <summary>
    /// Uses the right-hand weapon unless left is true, and does nothing when that side has no
    /// WeaponConfig.
    /// </summary>
    public void PlayAttackFx(bool left) {
        WeaponConfig weaponConfig = rightWeaponConfig;
        if (left) {
            weaponConfig = leftWeaponConfig;
        }
        if (weaponConfig == null) {
            return;
        }
        ParticleSystemPlayHelper.PlayFx(weaponConfig.shootFx, true);
    }
    #endregion


    /// <summary>
    /// When the active customer has an AttackFxOverrider, its slice and air attack effects replace
    /// the player's.
    /// </summary>
    void AttachAttackFx() {
        var attackFxOverrider = Customer.GetComponent<AttackFxOverrider>();
        if (attackFxOverrider) {
            PlayerController.Instance.sliceFx = attackFxOverrider.attackFx;
            PlayerController.Instance.airAttackFx = attackFxOverrider.airAttackFx;
        }
    }
    #endregion
    #endregion Methods
}
