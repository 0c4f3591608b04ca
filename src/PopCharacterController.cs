/*
 * Builds preview models for a character screen. Each CreateModel overload takes one kind of bag
 * item (character, pet, weapon or accessory), spawns or rebuilds its model under the configured
 * anchors, then sets the render layer on the matching config's target hierarchies. Pets, weapons
 * and hat or bag accessories are loaded from Resources and keep one live instance each, which is
 * destroyed before the next is made. Characters and shoes go through CharacterBuilder with a
 * config from BagManager.
 */
using UnityEngine;
using Gravity.DravoRo;

public class PopCharacterController : MonoBehaviour
{
    public CharacterBuilder characterBuilder;
    public CharacterBuilder womanCharacterBuilder;
    public CharacterBuilder accessoryBuilder;
    public CharacterBuilder accessoryFemaleBuilder;
    public CharacterObjConfig characterModelObjs;
    public CharacterObjConfig womanCharacterModelObjs;
    public GeneralObjConfig petModelObjs;
    public WeaponObjConfig weaponModelObjs;
    public GeneralObjConfig accessoryModelObjs;

    private GameObject currentPetModel;
    private GameObject currentWeaponModel;
    private GameObject currentAccessoryModel;

    /// <summary>
    /// Layer to apply, and the roots whose active hierarchy receives it.
    /// </summary>
    [System.Serializable]
    public class CharacterObjConfig
    {
        public int layer;
        public Transform[] targetObjs;
    }

    [System.Serializable]
    public class GeneralObjConfig
    {
        public int layer;
        public Transform rootPoint;
        public Transform[] targetObjs;
    }

    /// <summary>
    /// Weapon anchors: centerPoint is the first parent of a new weapon, and rootPoint is the pivot
    /// it finally sits under.
    /// </summary>
    [System.Serializable]
    public class WeaponObjConfig
    {
        public int layer;
        public Transform rootPoint;
        public Transform centerPoint;
        public Transform[] targetObjs;
    }

    private static PopCharacterController instance;
    /// <summary>
    /// Falls back to a scene search while the field is unset, for example before Awake has run or
    /// after OnDestroy cleared it.
    /// </summary>
    public static PopCharacterController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PopCharacterController>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        // Clearing the field lets Instance search the scene again instead of returning a destroyed
        // object.
        instance = null;
    }

    public void CreateModel(CharacterItemModel itemModel)
    {
        // Blanking both weapon slot model names builds the character without the weapons in its
        // default config.
        CharacterConfig config = BagManager.Instance.CreateDefaultConfig(itemModel);
        if (config.dictionary.ContainsKey(CharacterElementType.WeaponSL))
        {
            config.dictionary[CharacterElementType.WeaponSL].modelName = string.Empty;
        }
        if (config.dictionary.ContainsKey(CharacterElementType.WeaponSR))
        {
            config.dictionary[CharacterElementType.WeaponSR].modelName = string.Empty;
        }
        // Characters of type MC_YQH use the woman builder and its layer config; every other type
        // uses the default pair.
        if (itemModel.CharacterType != CharacterEnum.MC_YQH)
        {
            characterBuilder.Build(config);
            CharacterFollowLayer(characterModelObjs);
        }
        else
        {
            womanCharacterBuilder.Build(config);
            CharacterFollowLayer(womanCharacterModelObjs);

        }
    }

    public void CreateModel(PetItemModel itemModel)
    {
        // The prefab must exist under Pet/ with the item's asset name, because the load result
        // goes straight to Instantiate. The previous pet is destroyed first, so only one is kept.
        GameObject temp = Resources.Load<GameObject>("Pet/" + itemModel.AssetName);
        if (currentPetModel != null)
        {
            GameObject.Destroy(currentPetModel);
            currentPetModel = null;
        }
        currentPetModel = GameObject.Instantiate<GameObject>(temp);
        currentPetModel.transform.SetParent(petModelObjs.rootPoint);
        // Resetting local scale, rotation and position makes the pet sit exactly on rootPoint,
        // whatever the prefab's own transform was.
        currentPetModel.transform.localScale = Vector3.one;
        currentPetModel.transform.localRotation = Quaternion.identity;
        currentPetModel.transform.localPosition = Vector3.zero;
        PetFollowLayer();
    }

    public void CreateModel(WeaponItemModel itemModel)
    {
        GameObject temp;
        // Double-hand items load from WeaponSR/, all others from WeaponDR/.
        if (itemModel.IsDoubleHand)
        {
            temp = Resources.Load<GameObject>("WeaponSR/" + itemModel.AssetName);
        }
        else
        {
            temp = Resources.Load<GameObject>("WeaponDR/" + itemModel.AssetName);
        }
        if (currentWeaponModel != null)
        {
            GameObject.Destroy(currentWeaponModel);
            currentWeaponModel = null;
        }
        currentWeaponModel = GameObject.Instantiate<GameObject>(temp);
        // Parenting under centerPoint and resetting scale and position places the weapon at the
        // center anchor before its rotation is chosen.
        currentWeaponModel.transform.SetParent(weaponModelObjs.centerPoint);
        currentWeaponModel.transform.localScale = Vector3.one;
        currentWeaponModel.transform.localPosition = Vector3.zero;
        // A rotation modifier anywhere in the prefab supplies the local rotation; without one the
        // weapon takes the anchor's orientation.
        IModelRotationModifier rotationModifier = currentWeaponModel.GetComponentInChildren<IModelRotationModifier>();
        if (rotationModifier != null)
        {
            currentWeaponModel.transform.localRotation = rotationModifier.GetLocalRotation();
        }
        else
        {
            currentWeaponModel.transform.localRotation = Quaternion.identity;
        }
        // The prefab must contain a WeaponConfig with a centerPoint. rootPoint is moved onto that
        // point and set to unit scale, and the weapon is reparented under it while keeping its
        // world pose. rootPoint then returns to local zero and carries the weapon with it, so the
        // weapon's own center point ends up where rootPoint sits at local zero.
        WeaponConfig config = currentWeaponModel.GetComponentInChildren<WeaponConfig>();
        weaponModelObjs.rootPoint.position = config.centerPoint.position;
        weaponModelObjs.rootPoint.localScale = Vector3.one;
        currentWeaponModel.transform.SetParent(weaponModelObjs.rootPoint, true);
        weaponModelObjs.rootPoint.localPosition = Vector3.zero;
        WeaponFollowLayer();
    }

    public void CreateModel(AccessoryItemModel itemModel)
    {
        // None returns before the layer pass and leaves any current accessory as it is.
        if (itemModel.AccessoryType == AccessoryType.None)
        {
            return;
        }
        if (itemModel.AccessoryType == AccessoryType.Shoes)
        {
            // Shoes are rebuilt from the current character's default config with every element's
            // model name emptied except Feet, so only the shoe mesh is produced. The asset variant
            // follows IsFemale, while the choice of builder follows CharacterType. This branch
            // does not touch currentAccessoryModel, so a hat or bag already shown stays.
            CharacterItemModel currentCharacterItemModel = BagManager.Instance.CurrentCharacterItem;
            CharacterConfig tempConfig = BagManager.Instance.CreateDefaultConfig(currentCharacterItemModel);
            foreach (var item in tempConfig.dictionary)
            {
                item.Value.modelName = string.Empty;
            }
            bool isFemale = currentCharacterItemModel.NestCharacterItemData.IsFemale;
            tempConfig.dictionary[CharacterElementType.Feet].modelName = itemModel.GetAssetName(isFemale);
            if (currentCharacterItemModel.CharacterType != CharacterEnum.MC_YQH)
            {
                accessoryBuilder.Build(tempConfig);
            }
            else
            {
                accessoryFemaleBuilder.Build(tempConfig);
            }

        }
        else
        {
            GameObject temp = null;
            // Head and Back load from ShowHat/ and ShowBag/. Any other type, or a missing prefab,
            // returns before the current accessory is replaced or layers are set.
            switch (itemModel.AccessoryType)
            {
                case AccessoryType.Head:
                    temp = Resources.Load<GameObject>("ShowHat/" + itemModel.AssetName);
                    break;
                case AccessoryType.Back:
                    temp = Resources.Load<GameObject>("ShowBag/" + itemModel.AssetName);
                    break;
                default:
                    break;
            }
            if (temp == null)
            {
                return;
            }
            if (currentAccessoryModel != null)
            {
                GameObject.Destroy(currentAccessoryModel);
                currentAccessoryModel = null;
            }
            currentAccessoryModel = GameObject.Instantiate<GameObject>(temp);
            currentAccessoryModel.transform.SetParent(accessoryModelObjs.rootPoint);
            currentAccessoryModel.transform.localScale = Vector3.one;
            currentAccessoryModel.transform.localPosition = Vector3.zero;

        }
        AccessoryFollowLayer();
    }

    /// <summary>
    /// Sets the config's layer on every transform under each target, the target included.
    /// GetComponentsInChildren skips inactive objects here, so parts hidden at this moment keep
    /// their old layer. PetFollowLayer, WeaponFollowLayer and AccessoryFollowLayer repeat this for
    /// their own configs.
    /// </summary>
    private void CharacterFollowLayer(CharacterObjConfig modelObjs)
    {
        if (modelObjs == null)
        {
            return;
        }
        if (modelObjs.targetObjs.Length > 0)
        {
            for (int i = 0; i < modelObjs.targetObjs.Length; i++)
            {
                Transform currentTarget = modelObjs.targetObjs[i];
                Transform[] rendererTransArray = currentTarget.GetComponentsInChildren<Transform>();
                foreach (Transform item in rendererTransArray)
                {
                    item.gameObject.layer = modelObjs.layer;
                }
            }
        }
    }

    private void PetFollowLayer()
    {
        if (petModelObjs == null)
        {
            return;
        }
        if (petModelObjs.targetObjs.Length > 0)
        {
            for (int i = 0; i < petModelObjs.targetObjs.Length; i++)
            {
                Transform currentTarget = petModelObjs.targetObjs[i];
                Transform[] rendererTransArray = currentTarget.GetComponentsInChildren<Transform>();
                foreach (Transform item in rendererTransArray)
                {
                    item.gameObject.layer = petModelObjs.layer;
                }
            }
        }
    }

    private void WeaponFollowLayer()
    {
        if (weaponModelObjs == null)
        {
            return;
        }
        if (weaponModelObjs.targetObjs.Length > 0)
        {
            for (int i = 0; i < weaponModelObjs.targetObjs.Length; i++)
            {
                Transform currentTarget = weaponModelObjs.targetObjs[i];
                Transform[] rendererTransArray = currentTarget.GetComponentsInChildren<Transform>();
                foreach (Transform item in rendererTransArray)
                {
                    item.gameObject.layer = weaponModelObjs.layer;
                }
            }
        }
    }

    private void AccessoryFollowLayer()
    {
        if (accessoryModelObjs == null)
        {
            return;
        }
        if (accessoryModelObjs.targetObjs.Length > 0)
        {
            for (int i = 0; i < accessoryModelObjs.targetObjs.Length; i++)
            {
                Transform currentTarget = accessoryModelObjs.targetObjs[i];
                Transform[] rendererTransArray = currentTarget.GetComponentsInChildren<Transform>();
                foreach (Transform item in rendererTransArray)
                {
                    item.gameObject.layer = accessoryModelObjs.layer;
                }
            }
        }
    }


}
