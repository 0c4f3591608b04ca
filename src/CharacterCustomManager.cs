/*
 * Builds and updates a character preview from the items equipped in BagManager. Each slot's
 * equipped item becomes an asset name, and these are stored in one shared CharacterConfig that is
 * handed to the active male or female CharacterBuilder. The builder either builds at once or runs
 * a coroutine, depending on asyncMode. Awake indexes the inspector configs, picks a builder from
 * the current character's gender, creates the element set and builds everything; later calls
 * change single elements in that same set. The class also places pets from "Pet/" prefabs on fixed
 * points, stages weapon-evolve displays with rotate pivots, and rotates the character and pet
 * roots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CharacterCustomManager : MonoBehaviour
{
	#region Member Variables
    
    /// <summary>
    /// One slot's settings from the inspector, plus internal fields that hold the objects created
    /// for that slot at run time.
    /// </summary>
    [System.Serializable]
    public class CustomizationConfig
    {
        public CustomizationPosition position;

        public string prefabPath;

        public bool active;

        public bool isAccessory;

        public bool attachedCharacter;

        /// <summary>
        /// The main model instance for this slot. PrepareForDelete and PrepareAttach move it
        /// between parents.
        /// </summary>
        internal GameObject currentInstance;

        /// <summary>
        /// A second weapon instance. When it is present, PrepareAttach puts it in the right hand
        /// and currentInstance in the left hand.
        /// </summary>
        internal GameObject weaponInstance;

        internal Animator animator;

        internal CharactorCustomer customer;

        internal string assetName;

        internal GameObject prefab;

        /// <summary>
        /// Copies only the five serialized settings from target. Instances, animator, customer,
        /// assetName and prefab keep their current values, so a slot can take new settings without
        /// losing the objects it has loaded.
        /// </summary>
        public void CopyIgnoreRunningMembers(CustomizationConfig target)
        {
            this.position = target.position;
            this.prefabPath = target.prefabPath;
            this.active = target.active;
            this.isAccessory = target.isAccessory;
            this.attachedCharacter = target.attachedCharacter;
        }
    }

    /// <summary>
    /// Lists the element types that stay visible when ActiveModel is called with this group; every
    /// other element is hidden.
    /// </summary>
    [System.Serializable]
    public class GroupConfig
    {
        public CustomizationGroup group;
        public List<CharacterElementType> positionConfig;
    }

    /// <summary>
    /// Awake indexes these by position. Two entries with the same position make Dictionary.Add
    /// throw.
    /// </summary>
    public CustomizationConfig[] configs;

    /// <summary>
    /// Awake indexes these by group, so group values must be unique.
    /// </summary>
    public GroupConfig[] groupConfigs;

    public bool enableDebug;

    public bool statisticMode;

    public Transform characterModelPoint;

    public Transform petModelPoint;

    public CharacterAnimatorController animatorController;

	public Transform weaponOldPoint;

	public Transform weaponNewPoint;

	public Transform weaponMaxPoint;

	public GameObject weaponOldRotatePoint;

	public GameObject weaponNewRotatePoint;

	public GameObject weaponMaxRotatePoint;

    public bool isActive = true;

    public bool isActivePet = true;

    public string modelLayer = "Player";

    public float weaponRotateSpeed = 360;

    /// <summary>
    /// When true, builds and single-element changes start as coroutines on the builder; when false
    /// they run synchronously in the same call.
    /// </summary>
    public bool asyncMode = true;

    /// <summary>
    /// Old weapon shown by ActiveWeaponEvolveModel at the old or max point.
    /// ResumeWeaponEvolveModels destroys it.
    /// </summary>
    private GameObject oldWeaponModel;

    /// <summary>
    /// New weapon created by ChangeEvolveWeaponCallback under weaponNewPoint.
    /// </summary>
    private GameObject evolveWeaponModel;

    /// <summary>
    /// Captured once per evolve session and cleared by ResumeWeaponEvolveModels.
    /// </summary>
    private Transform evolveWeaponParent;

    private GameObject leftPetModel;

    private GameObject rightPetModel;

    private GameObject selectPetModel;

    public static readonly int ClickRoleTagHash = Animator.StringToHash(string.Empty);

    /// <summary>
    /// Filled in Awake. Customer, GetAttachPoint and the weapon-evolve code index it directly and
    /// throw KeyNotFoundException if the key is missing.
    /// </summary>
    private Dictionary<CustomizationPosition, CustomizationConfig> customizationContainer;

    private Dictionary<CustomizationGroup, GroupConfig> groupConfigContainer;


    /// <summary>
    /// Returns the Body slot's customer. Throws when configs has no Body entry.
    /// </summary>
    public CharactorCustomer Customer
    {
        get { return customizationContainer[CustomizationPosition.Body].customer; }
    }
    #endregion

    #region -     -
    /// <summary>
    /// The male builder. SwitchBuilder copies this or femaleCharacterBuilder into builder and
    /// activates only that one.
    /// </summary>
    public CharacterBuilder characterBuilder;

    public CharacterBuilder femaleCharacterBuilder;

    public bool isFemale;

    /// <summary>
    /// ChangeAnimation gives these names to AutoAnimate when the weapon is double-handed;
    /// singleWeaponTrigger is used otherwise.
    /// </summary>
    [Header("Replace Trigger")]
    public string[] doubleWeaponTrigger;

    public string[] singleWeaponTrigger;

    [Header("Pet")]
    public GameObject leftPetPoint;

    public GameObject rightPetPoint;

    public GameObject selectPetPoint;

    /// <summary>
    /// Created empty in Awake.
    /// </summary>
    private List<CharacterConfig> configList;

    private CharacterBuilder builder;

    /// <summary>
    /// The single element set that the change methods edit. Each element's modelName and
    /// materialName persist between builds until RebuildCharacterModel overwrites them from the
    /// bag.
    /// </summary>
    private CharacterConfig currentCharacter;

    #endregion

    #region - Unity Overrides -

    /// <summary>
    /// Set in Awake and cleared in OnDisable.
    /// </summary>
    private static CharacterCustomManager instance;

    /// <summary>
    /// When the cached reference is null, for example before Awake or after OnDisable, searches the
    /// scene. Returns null if no instance exists.
    /// </summary>
    public static CharacterCustomManager GetInstance()
    {
        if (instance== null)
        {
            instance = FindObjectOfType(typeof(CharacterCustomManager)) as CharacterCustomManager;
        }
        return instance;
    }

    /// <summary>
    /// Order matters here. The lookups are filled first, isFemale is read so SwitchBuilder can
    /// choose a builder, and currentCharacter is created before InitAllModels reads its dictionary.
    /// </summary>
    private void Awake()
    {
        instance = this;
        customizationContainer = new Dictionary<CustomizationPosition, CustomizationConfig>();
        foreach (var item in configs)
        {
            customizationContainer.Add(item.position, item);
        }
        groupConfigContainer = new Dictionary<CustomizationGroup, GroupConfig>();

        foreach(var item in groupConfigs)
        {
            groupConfigContainer.Add(item.group, item);
        }
        // Needs BagManager to hold a current character item; a null item throws here.
        isFemale = BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.IsFemale;

        SwitchBuilder();
        configList = new List<CharacterConfig>();
        currentCharacter = CreateCharacterConfig();
        InitAllModels();
    }


    /// <summary>
    /// Enabling the object again does not run Awake again, so instance stays null until GetInstance
    /// finds this object by search.
    /// </summary>
    private void OnDisable()
    {
        instance = null;
    }

    #region - Weapon -
    /// <summary>
    /// Moves the pivot to the WeaponConfig centre in world space and reparents the weapon while
    /// keeping its world pose. It then snaps the pivot back to its parent's origin, so the weapon's
    /// centre lands at that origin and rotating the pivot spins the weapon about its centre.
    /// Example with no rotation or scale: the centre is 0.5 above the origin, so the weapon ends up
    /// offset 0.5 down inside the pivot. Throws if the weapon has no WeaponConfig.
    /// </summary>
    private void PrepareWeaponRotatePoint(Transform weapon,Transform rotatePoint)
    {
        var config = weapon.GetComponentInChildren<WeaponConfig>();

        rotatePoint.position = config.centerPoint.position;
        rotatePoint.localScale = Vector3.one;
        weapon.SetParent(rotatePoint, true);
        rotatePoint.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Callback for LoadModelPrefabAsync. A null prefab, from a failed load, leaves the current
    /// evolve model untouched. The config argument is not read.
    /// </summary>
    private void ChangeEvolveWeaponCallback(GameObject prefab, CustomizationConfig config)
    {
        if(prefab == null)
        {
            return;
        }

        var parentNode = weaponNewPoint;

        var weapon = Instantiate(prefab);

        weapon.transform.SetParent(parentNode);

        weapon.transform.localPosition = Vector3.zero;

        weapon.transform.localRotation = Quaternion.identity;

        weapon.transform.localScale = Vector3.one;

        // The previous model is destroyed only after the replacement exists, so the new point is
        // never empty during a swap.
        if (evolveWeaponModel)
        {
            Destroy(evolveWeaponModel);
        }

        evolveWeaponModel = weapon;

        var renderers = weapon.GetComponentsInChildren<Renderer>();
 
        foreach (var item in renderers)
        {
            // Only objects that carry a Renderer are moved to modelLayer; other child objects keep
            // their layer.
            item.gameObject.layer = LayerMask.NameToLayer(modelLayer);
        }

        var rotationModifier = weapon.GetComponentInChildren<IModelRotationModifier>();

        if (rotationModifier !=null)
        {
            // A rotation modifier found in the children replaces the identity rotation set above.
            weapon.transform.localRotation = rotationModifier.GetLocalRotation();
        }

        // The pivot is set up last so that it works from the weapon's final local rotation.
        PrepareWeaponRotatePoint(weapon.transform,weaponNewRotatePoint.transform);
    }

    #endregion

    #region -    -

    /// <summary>
    /// Turns a slot into the asset name of the item equipped there. An empty string means nothing
    /// should be shown. Foot falls back to the character's default shoes when no shoe accessory is
    /// equipped. For Weapon, a name is returned only when the weapon's handedness matches
    /// doubleHandFlag. Example: a double-handed weapon queried with the flag false returns "",
    /// which clears the single-hand element.
    /// </summary>
    private string GetCurrentCustomizationAssetName(CustomizationPosition position,bool doubleHandFlag =false)
    {
        var bmd = BagManager.Instance;

        // Accessories resolve to gender-specific assets through GetAssetName(isFemale).
        var isFemale = bmd.CurrentCharacterItem.NestCharacterItemData.IsFemale;

        switch (position)
        {
            case CustomizationPosition.Body:
                {
                    if (bmd.CurrentCharacterItem!=null)
                    {
                        return bmd.CurrentCharacterItem.AssetName;
                    }
                    return string.Empty;
                }
            case CustomizationPosition.Hat:
                {
                    if(bmd.HeadAccessoryItem!=null)
                    {
                        return bmd.HeadAccessoryItem.GetAssetName(isFemale);
                    }
                    return string.Empty;
                }
            case CustomizationPosition.Head:
                {
                    if(bmd.CurrentCharacterItem!=null)
                    {
                        return bmd.CurrentCharacterItem.NestCharacterItemData.HeadAssetName;
                    }
                    return string.Empty;
                }
            case CustomizationPosition.Foot:
                {
                    if(bmd.ShoesAccessoryItem !=null)
                    {
                        return bmd.ShoesAccessoryItem.GetAssetName(isFemale);
                    }
                    if(bmd.CurrentCharacterItem !=null)
                    {
                        return bmd.CurrentCharacterItem.NestCharacterItemData.ShoesAssetName;
                    }

                    return string.Empty;
                }
            case CustomizationPosition.Back:
                {
                    if(bmd.BackAccessoryItem !=null)
                    {
                        return bmd.BackAccessoryItem.GetAssetName(isFemale);
                    }
                    return string.Empty;
                }
            case CustomizationPosition.Weapon:
                {
                    if(bmd.CurrentWeaponItem == null)
                    {
                        return string.Empty;
                    }
                    if(doubleHandFlag && bmd.CurrentWeaponItem.IsDoubleHand)
                    {
                        return bmd.CurrentWeaponItem.AssetName;
                    }

                    if(!doubleHandFlag && !bmd.CurrentWeaponItem.IsDoubleHand)
                    {
                        return bmd.CurrentWeaponItem.AssetName;
                    }
                    return string.Empty;
                }
            case CustomizationPosition.PetLeft:
                {
                    if(bmd.CurrentPetItem !=null)
                    {
                        return bmd.CurrentPetItem.AssetName;
                    }
                    return string.Empty;
                }
            case CustomizationPosition.PetRight:
                {
                    if (bmd.CurrentSecondPetItem != null)
                    {
                        return bmd.CurrentSecondPetItem.AssetName;
                    }
                    return string.Empty;
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    /// <summary>
    /// Only Foot can return a non-empty default: the current character's shoes. Every other
    /// position returns "".
    /// </summary>
    private string GetAccessoryDefaultAssetName(CustomizationPosition position)
    {
        var bmd = BagManager.Instance;
        switch (position)
        {
            case CustomizationPosition.Hat:
                {
                    return string.Empty;
                }
            case CustomizationPosition.Foot:
                {
                    if(bmd.CurrentCharacterItem != null)
                    {
                        return bmd.CurrentCharacterItem.NestCharacterItemData.ShoesAssetName;
                    }
                    return string.Empty;
                }
            case CustomizationPosition.Back:
                {
                    return string.Empty;
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    /// <summary>
    /// Body and Foot resolve to characterModelPoint even when no customer exists. Every other
    /// position needs the Body slot's customer and returns null without one. Positions with no
    /// case, Hat among them, also return null.
    /// </summary>
    private Transform GetAttachPoint(CustomizationPosition position)
    {
        var customer = customizationContainer[CustomizationPosition.Body].customer;
        if (customer == null && position!= CustomizationPosition.Body && position != CustomizationPosition.Foot)
        {
            return null;
        }
        switch (position)
        {
            case CustomizationPosition.Body:
                {
                    return characterModelPoint;
                }
            case CustomizationPosition.Head:
                {
                    return customer.headAttachPoint;
                }
            case CustomizationPosition.Foot:
                {
                    return characterModelPoint;
                }
            case CustomizationPosition.Back:
                {
                    return customer.hatAttackPoint;
                }
            case CustomizationPosition.PetLeft:
                {
                    return customer.leftPetPoint;
                }
            case CustomizationPosition.PetRight:
                {
                    return customer.rightPetPoint;
                }
            case CustomizationPosition.Weapon:
                {
                    return customer.weaponPoint;
                }
            default:
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// Coroutine that resumes once Resources.LoadAsync finishes. The asset is null when the path is
    /// missing or the asset is not a GameObject, and the callback still runs with that null.
    /// currentConfig is passed through unchanged.
    /// </summary>
    private IEnumerator LoadModelPrefabAsync(string path, CustomizationConfig currentConfig, System.Action<GameObject, CustomizationConfig> callBack)
    {
        ResourceRequest request = Resources.LoadAsync(path, typeof(GameObject));

        yield return request;

        var modelPrefab = request.asset as GameObject;

        if (callBack != null)
        {
            callBack(modelPrefab, currentConfig);
        }
    }

    #endregion

    #region - public -

    /// <summary>
    /// Both builders must be assigned, because both are switched on or off here. Sub-animators are
    /// cleared and the chosen builder's Animator is given to animatorController. Triggers are then
    /// reapplied, because the builder may have changed.
    /// </summary>
    private void SwitchBuilder()
    {
        if (isFemale)
        {
            builder = femaleCharacterBuilder;
        }
        else
        {
            builder = characterBuilder;
        }
        femaleCharacterBuilder.gameObject.SetActive(isFemale);
        femaleCharacterBuilder.modelNode.gameObject.SetActive(isFemale);
        characterBuilder.gameObject.SetActive(!isFemale);
        characterBuilder.modelNode.gameObject.SetActive(!isFemale);


        animatorController.ClearSubAnimators();

        var anim = builder.GetComponent<Animator>();

        animatorController.ReplaceAnimator(null, anim);
        var bagData = BagManager.Instance;
        ChangeAnimation(bagData.CurrentWeaponItem != null && bagData.CurrentWeaponItem.IsDoubleHand);
    }


    /// <summary>
    /// Refreshes each element's modelName from the bag, then does a full Rebuild. Example: with a
    /// double-handed weapon "X", WeaponSR and WeaponSL get "X" and WeaponDR gets "". With no
    /// weapon, all three get "".
    /// </summary>
    public void RebuildCharacterModel()
    {
        foreach (var item in currentCharacter.dictionary)
        {
            switch (item.Key)
            {
                case CharacterElementType.Head:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Head);
                        break;
                    }
                case CharacterElementType.Body:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Body);
                        break;
                    }
                case CharacterElementType.Feet:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Foot);
                        break;
                    }
                case CharacterElementType.Hat:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Hat);
                        break;
                    }
                case CharacterElementType.Bag:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Back);
                        break;
                    }
                case CharacterElementType.WeaponSR:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Weapon, true);
                        break;
                    }
                case CharacterElementType.WeaponSL:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Weapon, true);
                        break;
                    }
                case CharacterElementType.WeaponDR:
                    {
                        item.Value.modelName = GetCurrentCustomizationAssetName(CustomizationPosition.Weapon);
                        break;
                    }
                default:
                    break;
            }
        }
        Rebuild();
    }

    /// <summary>
    /// Full refresh of the character and both pets. CurrentPetItem goes to the right point and
    /// CurrentSecondPetItem to the left point. A missing item destroys the model already shown at
    /// that point.
    /// </summary>
    public void InitAllModels()
    {
        var bagData = BagManager.Instance;
        RebuildCharacterModel();
// Sets the animation triggers for the current weapon's handedness; a null weapon counts as
// single-handed.
ChangeAnimation(bagData.CurrentWeaponItem != null && bagData.CurrentWeaponItem.IsDoubleHand);
        if (bagData.CurrentPetItem!=null)
        {
            ChangePetModel(CustomizationPosition.PetRight, bagData.CurrentPetItem.AssetName);
        }
        else
        {
            if(rightPetModel!=null)
            {
                Destroy(rightPetModel);
                rightPetModel = null;
            }
        }
        if (bagData.CurrentSecondPetItem!=null)
        {
            ChangePetModel(CustomizationPosition.PetLeft, bagData.CurrentSecondPetItem.AssetName);
        }
        else
        {
            if(leftPetModel!=null)
            {
                Destroy(leftPetModel);
                leftPetModel = null;
            }
        }
    }

    /// <summary>
    /// Throws if the group has no GroupConfig. Each element is shown or hidden by whether its type
    /// is in the group's list, so elements that are not listed are hidden.
    /// </summary>
    public void ActiveModel(CustomizationGroup group)
    {
        var groupConfig = groupConfigContainer[group];
        List<CharacterElementType> activePositions = new List<CharacterElementType>();
        foreach (var item in groupConfig.positionConfig)
        {
            activePositions.Add(item);
        }
        foreach (var item in currentCharacter.dictionary)
        {
            if (activePositions.Contains(item.Key))
            {
                builder.ActiveModel(item.Value, true);
            }
            else
            {
                builder.ActiveModel(item.Value, false);
            }
        }
    }

    /// <summary>
    /// Hiding the selection point also destroys the selected pet, so the next ChangeSelectedPet
    /// starts fresh. Showing the point does not create a model.
    /// </summary>
    public void ActiveSelectPetPoint(bool isActive)
    {
        selectPetPoint.SetActive(isActive);
        if (!isActive && selectPetModel != null)
        {
            Destroy(selectPetModel);
            selectPetModel = null;
        }
    }

    /// <summary>
    /// Loads "Pet/" + assetName synchronously. If the asset is missing, Instantiate throws, and the
    /// previous selection has already been destroyed by then.
    /// </summary>
    public void ChangeSelectedPet(string assetName)
    {
        GameObject petModelPrefab = Resources.Load<GameObject>("Pet/" + assetName);
        if (selectPetModel != null)
        {
            Destroy(selectPetModel);
            selectPetModel = null;
        }

        selectPetModel = Instantiate(petModelPrefab);
        // SetParent keeps the world pose, so the local pose is reset afterwards to place the pet
        // exactly on the point.
        selectPetModel.transform.SetParent(selectPetPoint.transform);
        selectPetModel.transform.localScale = Vector3.one;
        selectPetModel.transform.localRotation = Quaternion.identity;
        selectPetModel.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Only hides the pet points; the pet models stay alive and reappear when ActivePetModel shows
    /// a point again.
    /// </summary>
    public void InactivePetModel()
    {
        leftPetPoint.SetActive(false);
        rightPetPoint.SetActive(false);
    }
    
    /// <summary>
    /// Only PetLeft and PetRight have an effect; other positions are ignored.
    /// </summary>
    public void ActivePetModel(CustomizationPosition position,bool isActive)
    {
        if (position == CustomizationPosition.PetLeft)
        {
            leftPetPoint.SetActive(isActive);
        }
        else if (position == CustomizationPosition.PetRight)
        {
            rightPetPoint.SetActive(isActive);
        }
    }

    /// <summary>
    /// Same replace-then-place steps as ChangeSelectedPet, but the instance is kept in leftPetModel
    /// or rightPetModel. Other positions load the prefab but create nothing.
    /// </summary>
    public void ChangePetModel(CustomizationPosition position, string assetName)
    {
        GameObject petModelPrefab = Resources.Load<GameObject>("Pet/" + assetName);
        if (position == CustomizationPosition.PetLeft)
        {
            if (leftPetModel != null)
            {
                Destroy(leftPetModel);
                leftPetModel = null;
            }

            leftPetModel = Instantiate(petModelPrefab);
            leftPetModel.transform.SetParent(leftPetPoint.transform);
            leftPetModel.transform.localScale = Vector3.one;
                leftPetModel.transform.localRotation = Quaternion.identity;
                leftPetModel.transform.localPosition = Vector3.zero;
        }
        else if (position == CustomizationPosition.PetRight)
        {
            if (rightPetModel != null)
            {
                Destroy(rightPetModel);
                rightPetModel = null;
            }

            rightPetModel = Instantiate(petModelPrefab);
            rightPetModel.transform.SetParent(rightPetPoint.transform);
            rightPetModel.transform.localScale = Vector3.one;

                rightPetModel.transform.localRotation = Quaternion.identity;
                rightPetModel.transform.localPosition = Vector3.zero;
        }
    }
    

    /// <summary>
    /// Does nothing if the active builder has no AutoAnimate. Otherwise swaps in the trigger list
    /// and restarts it.
    /// </summary>
    public void ChangeAnimation(bool isDoubelHande)
    {
        AutoAnimate aa = builder.GetComponent<AutoAnimate>();
        if (aa == null)
        {
            return;
        }
        if (isDoubelHande)
        {
            aa.triggerNames = doubleWeaponTrigger;
        }
        else
        {
            aa.triggerNames = singleWeaponTrigger;
        }
        aa.ResetAutoAnimate();
    }

    /// <summary>
    /// Weapon maps to WeaponSR only, so this overload never touches WeaponSL or WeaponDR.
    /// </summary>
    public void ChangeModel(CustomizationPosition position,string assetName)
    {
        var elementType = ConvertCustomizationPositionToCharacterElementType(position);
        ChangeModel(elementType, assetName);
    }

    /// <summary>
    /// Shows the WeaponEvolve element group. With isMax, only the max point is shown and it holds
    /// the old asset. Otherwise the old asset sits at the old point and the new asset loads
    /// asynchronously under the new point. The old asset comes from "WeaponSR/" when double-handed
    /// and from "WeaponDR/" otherwise.
    /// </summary>
    public void ActiveWeaponEvolveModel(string oldAsset,string newAsset , bool isMax ,bool isDoubelHand)
    {
        ActiveModel(CustomizationGroup.WeaponEvolve);
        var parentNode  = null as Transform;
        if (isMax)
        {
            weaponMaxPoint.gameObject.SetActive(true);
            weaponNewPoint.gameObject.SetActive(false);
            weaponOldPoint.gameObject.SetActive(false);
            parentNode = weaponMaxPoint;
        }
        else
        {
            weaponMaxPoint.gameObject.SetActive(false);
            weaponNewPoint.gameObject.SetActive(true);
            weaponOldPoint.gameObject.SetActive(true);
            parentNode = weaponOldPoint;
        }

        var configItens = customizationContainer[CustomizationPosition.Weapon];

        if (oldWeaponModel != null)
        {
            Destroy(oldWeaponModel);
            oldWeaponModel = null;
        }

        GameObject modelPrefab = null;
        if(isDoubelHand)
        {
           modelPrefab = Resources.Load<GameObject>("WeaponSR/" + oldAsset);
        }
        else
        {
            modelPrefab = Resources.Load<GameObject>("WeaponDR/" + oldAsset);
        }
        // Throws if the old asset is missing, after any earlier old model has already been
        // destroyed.
        oldWeaponModel = Instantiate(modelPrefab);
        var model = oldWeaponModel;
        // Captured only while the field is null; ResumeWeaponEvolveModels clears it.
        if(evolveWeaponParent == null)
        {
            evolveWeaponParent = model.transform.parent;
        }

        model.transform.SetParent(parentNode);
        model.transform.localPosition = Vector3.zero;
        model.transform.localScale = Vector3.one;

        var rotationModifier = model.GetComponentInChildren<IModelRotationModifier>();

        if (rotationModifier != null)
        {
            model.transform.localRotation = rotationModifier.GetLocalRotation();
        }
        else
        {
            model.transform.localRotation  = Quaternion.identity;
        }

        if (isMax)
        {
            PrepareWeaponRotatePoint(model.transform, weaponMaxRotatePoint.transform);
        }
        else
        {
            PrepareWeaponRotatePoint(model.transform, weaponOldRotatePoint.transform);
        }

        if (!isMax)
        {
            // A double-handed new weapon uses the Weapon slot's prefabPath as prefix; a
            // single-handed one is loaded from "WeaponDR/". The new asset name is recorded on the
            // slot config either way.
            var path = configItens.prefabPath + newAsset;

            configItens.assetName = newAsset;

            if (!isDoubelHand)
            {
                path = "WeaponDR/" + newAsset;
            }

            // The new model appears only when the load completes, in ChangeEvolveWeaponCallback.
            StartCoroutine(LoadModelPrefabAsync(path, configItens,ChangeEvolveWeaponCallback));
        }
    }

    /// <summary>
    /// Hides all three evolve points and destroys both weapon models. The fields are cleared so the
    /// next ActiveWeaponEvolveModel starts with nothing to destroy.
    /// </summary>
    public void ResumeWeaponEvolveModels()
    {
        weaponMaxPoint.gameObject.SetActive(false);
        weaponNewPoint.gameObject.SetActive(false);
        weaponOldPoint.gameObject.SetActive(false);
        if (oldWeaponModel != null)
        {
            Destroy(oldWeaponModel);
        }

        if (evolveWeaponModel != null)
        {
            Destroy(evolveWeaponModel);
        }
        evolveWeaponModel = null;
        oldWeaponModel = null;
        evolveWeaponParent = null;
    }

    /// <summary>
    /// Returns "" for a position with no config, so callers cannot tell that case apart from an
    /// empty configured path.
    /// </summary>
    public string GetPrefabBasePath(CustomizationPosition position)
    {
        if (customizationContainer.ContainsKey(position))
        {
            return customizationContainer[position].prefabPath;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns null for a position with no config.
    /// </summary>
    public CharacterCustomManager.CustomizationConfig GetCustomizationConfigData(CustomizationPosition position)
    {
        if (customizationContainer.ContainsKey(position))
        {
            return customizationContainer[position];
        }
        return null;
    }

    //Helper
    public static Transform GetAttachPointWithRootNode(CustomizationPosition position, Transform rootNode, CharactorCustomer customer)
    {
        // Same mapping as GetAttachPoint, but for any root and customer. Body and Foot resolve to
        // rootNode; other slots need a customer and return null without one.
        if ( customer == null && position != CustomizationPosition.Body && position != CustomizationPosition.Foot)
        {
            return null;
        }
        switch (position)
        {
            case CustomizationPosition.Body:
                {
                    return rootNode;
                }
            case CustomizationPosition.Head:
                {
                    return customer.headAttachPoint;
                }
            case CustomizationPosition.Foot:
                {
                    return rootNode;
                }
            case CustomizationPosition.Back:
                {
                    return customer.hatAttackPoint;
                }
            case CustomizationPosition.PetLeft:
                {
                    return customer.leftPetPoint;
                }
            case CustomizationPosition.PetRight:
                {
                    return customer.rightPetPoint;
                }
            case CustomizationPosition.Weapon:
                {
                    return customer.weaponPoint;
                }
            default:
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// Zeroes the head's local pose under modelRoot, then reparents it to the attach point while
    /// keeping its world pose. The head stays at the model root's origin in world space but follows
    /// the attach point from then on.
    /// </summary>
    public static void SetHeadPosition(Transform headModel, Transform modelRoot, Transform headAttachPoint)
    {
        headModel.transform.SetParent(modelRoot);
        headModel.transform.localPosition = Vector3.zero;
        headModel.transform.localRotation = Quaternion.identity;
        headModel.transform.localScale = Vector3.one;
        headModel.transform.SetParent(headAttachPoint);
    }

    /// <summary>
    /// Runs only for the Body config. It moves every other attached slot's instances out to
    /// rootNode, so they are not destroyed along with the old body hierarchy.
    /// </summary>
    public static void PrepareForDelete(Dictionary<CustomizationPosition,CustomizationConfig> container,CustomizationConfig config, Transform rootNode)
    {
        if (config.position != CustomizationPosition.Body)
        {
            return;
        }
        foreach(var item in container)
        {
            if(item.Key == CustomizationPosition.Body)
            {
                continue;
            }

            if(item.Value.attachedCharacter && item.Value.currentInstance)
            {
                item.Value.currentInstance.transform.SetParent(rootNode);
            }
            
            if(item.Value.attachedCharacter && item.Value.weaponInstance)
            {
                item.Value.weaponInstance.transform.SetParent(rootNode);
            }
        }
    }

    /// <summary>
    /// Counterpart to PrepareForDelete, run once a new body and its customer exist. Attached
    /// instances go back onto that customer: the head through SetHeadPosition, and a two-piece
    /// weapon split across both hands. Every other instance goes to its slot's attach point with
    /// its local pose reset.
    /// </summary>
    public static void PrepareAttach(Dictionary<CustomizationPosition, CustomizationConfig> container, CustomizationConfig config, Transform rootNode)
    {
        if (config.position != CustomizationPosition.Body)
        {
            return;
        }
        foreach (var item in container)
        {
            if(item.Key == CustomizationPosition.Body)
            {
                continue;
            }

            if(item.Value.attachedCharacter && item.Value.currentInstance)
            {
                var attachPoint = GetAttachPointWithRootNode(item.Key, rootNode, config.customer);
                var currentModel = item.Value.currentInstance;
                if(item.Key == CustomizationPosition.Head)
                {
                    SetHeadPosition(currentModel.transform, config.customer.transform, attachPoint);
                }
                else
                {
                    // A slot with a weaponInstance is treated as two-handed.
                    currentModel = item.Value.weaponInstance;
                    if (item.Value.weaponInstance)
                    {
                        currentModel.transform.SetParent(config.customer.rightHandWeaponPoint);
                        currentModel.transform.localPosition = Vector3.zero;
                        currentModel.transform.localRotation = Quaternion.identity;
                        currentModel.transform.localScale = Vector3.one;

                        currentModel = item.Value.currentInstance;
                        currentModel.transform.SetParent(config.customer.leftHandWeaponPoint);
                        currentModel.transform.localPosition = Vector3.zero;
                        currentModel.transform.localRotation = Quaternion.identity;
                        currentModel.transform.localScale = Vector3.one;
                        // Both hand models have already been reset, so the shared reset below is
                        // skipped.
                        continue;
                    }
                    else
                    {
                        currentModel = item.Value.currentInstance;

                        currentModel.transform.SetParent(attachPoint);
                    }
                    currentModel.transform.localPosition = Vector3.zero;
                    currentModel.transform.localRotation = Quaternion.identity;
                    currentModel.transform.localScale = Vector3.one;
                }
            }
        }
    }

    /// <summary>
    /// Creates the second weapon for a slot and replaces config.weaponInstance. The old one is
    /// destroyed after the new one exists. Only renderer objects are moved to the given layer.
    /// </summary>
    public static void CreateAnotherWeaponModel(GameObject prefab, Transform parentNode, CustomizationConfig config,string layer)
    {
        var leftWeapon = Instantiate(prefab);
        leftWeapon.transform.SetParent(parentNode);
        leftWeapon.transform.localPosition = Vector3.zero;
        leftWeapon.transform.localRotation = Quaternion.identity;
        leftWeapon.transform.localScale = Vector3.one;
        if (config.weaponInstance)
        {
            Destroy(config.weaponInstance);
        }

        var renderers = leftWeapon.GetComponentsInChildren<Renderer>();

        foreach(var item in renderers)
        {
            item.gameObject.layer = LayerMask.NameToLayer(layer);
        }

        config.weaponInstance = leftWeapon;
    }
    #endregion

    public void ResetCurrentRoleRotation()
    {
        // The rotation is applied to the model point's parent, so the point keeps its own offset.
        // The parent must exist.
        if (characterModelPoint != null)
        {
            characterModelPoint.parent.localRotation = Quaternion.identity;
        }
    }

    public void RotateCurrentRoleModel(Vector3 axis, float angle, Space relativeTo=Space.Self)
    {
        // Adds to the current rotation by angle degrees, through Transform.Rotate.
        characterModelPoint.parent.Rotate(axis, angle, relativeTo);
    }

    /// <summary>
    /// Sets an absolute rotation from Euler angles instead of adding to the current one.
    /// </summary>
    public void RotateCurrentRoleBack(Vector3 rotation)
    {
        Quaternion q = Quaternion.Euler(rotation);
        characterModelPoint.parent.localRotation = q;
    }

    public void RestCurrentWeaponRotation()
    {
    }

    public void RotateCurrentWeapon(Vector3 axis, float angle, Space relativeTo=Space.Self)
    {
    }

    /// <summary>
    /// Unlike the character, the pet is rotated on petModelPoint itself rather than on its parent.
    /// </summary>
    public void ResetCurrentPetRotation()
    {
        if (petModelPoint != null)
        {
            petModelPoint.localRotation = Quaternion.identity;
        }
    }

    public void RotateCurrentPetModel(Vector3 axis, float angle, Space relativeTo = Space.Self)
    {
        petModelPoint.Rotate(axis, angle, relativeTo);
    }


    #endregion


    #region - Character Keep Change -

    /// <summary>
    /// Weapon maps to the right single-hand element. Positions that have no element, such as the
    /// pets, fall back to Bag.
    /// </summary>
    private CharacterElementType ConvertCustomizationPositionToCharacterElementType(CustomizationPosition position)
    {
        switch (position)
        {
            case CustomizationPosition.Body:
                return CharacterElementType.Body;
            case CustomizationPosition.Head:
                return CharacterElementType.Head;
            case CustomizationPosition.Foot:
                return CharacterElementType.Feet;
            case CustomizationPosition.Back:
                return CharacterElementType.Bag;
            case CustomizationPosition.Weapon:
                return CharacterElementType.WeaponSR;
            case CustomizationPosition.Hat:
                return CharacterElementType.Hat;
            default:
                return CharacterElementType.Bag;
        }
    }

    /// <summary>
    /// Creates one element for each of the eight element types. Later Get calls rely on these keys,
    /// and Dictionary.Add would throw on a repeated type.
    /// </summary>
    private CharacterConfig CreateCharacterConfig()
    {
        var newCharacter = new CharacterConfig();
        var body = new CharacterElement { elementType = CharacterElementType.Body};
        newCharacter.dictionary.Add(body.elementType, body);

        var feet = new CharacterElement { elementType = CharacterElementType.Feet};
        newCharacter.dictionary.Add(feet.elementType, feet);

        var face = new CharacterElement { elementType = CharacterElementType.Head };
        newCharacter.dictionary.Add(face.elementType, face);

        var bag = new CharacterElement { elementType = CharacterElementType.Bag };
        newCharacter.dictionary.Add(bag.elementType, bag);

        var hat = new CharacterElement { elementType = CharacterElementType.Hat };
        newCharacter.dictionary.Add(hat.elementType, hat);

        var weaponR = new CharacterElement { elementType = CharacterElementType.WeaponSR };
        newCharacter.dictionary.Add(weaponR.elementType, weaponR);

        var weaponL = new CharacterElement { elementType = CharacterElementType.WeaponSL };
        newCharacter.dictionary.Add(weaponL.elementType, weaponL);

        var weaponLD = new CharacterElement { elementType = CharacterElementType.WeaponDR };
        newCharacter.dictionary.Add(weaponLD.elementType, weaponLD);

        return newCharacter;
    }

    private void ClearCharacter()
    {
        builder.Clear();
    }

    private void Combine()
    {
        builder.Combine();
    }

    /// <summary>
    /// Builds an external config with the given character's gender. It does not change
    /// currentCharacter, but it does switch the active builder.
    /// </summary>
    public void Rebuild(CharacterConfig config, CharacterItemModel model)
    {
        isFemale = model.NestCharacterItemData.IsFemale;
        SwitchBuilder();
        if (asyncMode)
        {
            StartCoroutine(builder.BuildAsync(config));
        }
        else
        {
            builder.Build(config);
        }
    }

    /// <summary>
    /// Gender is read again on every rebuild, so a character change switches builders before the
    /// build.
    /// </summary>
    private void Rebuild()
    {
        isFemale = BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.IsFemale;
        SwitchBuilder();
        if (asyncMode)
        {
            StartCoroutine(builder.BuildAsync(currentCharacter));
        }
        else
        {
            builder.Build(currentCharacter);
        }
    }




    /// <summary>
    /// Edits the element inside currentCharacter, so later full rebuilds keep this name until
    /// RebuildCharacterModel reloads values from the bag.
    /// </summary>
    public void ChangeModel(CharacterElementType elementType, string name)
    {
        var elementData = currentCharacter.Get(elementType);
        elementData.modelName = name;

        if (asyncMode)
        {
            StartCoroutine(builder.ChangeModelAsync(elementData));
        }
        else
        {
            builder.ChangeModel(elementData);
        }
    }

    /// <summary>
    /// Runs synchronously whatever asyncMode is set to. The null modelName persists in
    /// currentCharacter.
    /// </summary>
    public void RemoveModel(CharacterElementType elementType)
    {
        var elementData = currentCharacter.Get(elementType);
        elementData.modelName = null;
        builder.RemoveModel(elementData);
    }

    /// <summary>
    /// Reverts one slot to what the bag holds. Example: Hat with no head accessory gives "", so the
    /// Hat element is removed. Weapon queries the single-hand name and changes WeaponSR only.
    /// </summary>
    public void ChangeToDefault(CustomizationPosition position)
    {
        var name = GetCurrentCustomizationAssetName(position);
        if (string.IsNullOrEmpty(name))
        {
            RemoveModel(ConvertCustomizationPositionToCharacterElementType(position));
        }
        else
        {
            ChangeModel(ConvertCustomizationPositionToCharacterElementType(position), name);
        }
    }

    /// <summary>
    /// Same shared-element pattern as ChangeModel, but for materialName.
    /// </summary>
    private void ChangeMaterial(CharacterElementType elementType, string name)
    {
        var elementData = currentCharacter.Get(elementType);
        elementData.materialName = name;

        if (asyncMode)
        {
            StartCoroutine(builder.ChangeMaterialAsync(elementData));
        }
        else
        {
            builder.ChangeMaterial(elementData);
        }
    }

    #endregion






    #region - Private Method -

    /// <summary>
    /// Wraps the load in an operation queued on AsyncController and returns it at once, so the
    /// caller can check it for completion.
    /// </summary>
    AsyncController.ResourceLoadOperation LoadAssetAsync<T>(string path) where T : UnityEngine.Object
    {
        var operation = new AsyncController.ResourceLoadOperation(path, typeof(T));
        AsyncController.Instance.Add(operation);
        return operation;
    }
    #endregion
}
