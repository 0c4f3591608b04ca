/*
 * Mirrors the player's inventory into bindable models for characters, weapons, pets, fragments,
 * accessories, power-ups, pick-ups and packages, and tracks which of them are equipped.
 * CreateInstance must run first: it allocates every collection, builds one model per GameDataSet
 * row, then subscribes to its InventoryMessage collections and to ClientService events. A server
 * push is deserialized into that message, whose Add notifications attach item messages to catalog
 * models and fill the owned lists. The UpdateEquiped methods swap the selected models in and out
 * of GameDataManager as modifiers, and the pick-up previews, character configs and fighting total
 * are derived from those equipped slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine.Events;
using Lidgren.Network;

/// <summary>
/// Singleton reached through Instance; the private constructor does nothing, so every collection
/// below stays null until CreateInstance runs. It is registered with BindUtility as a binding
/// source and with GameDataManager as a modifier, and ClearInstance undoes both registrations and
/// every event subscription.
/// </summary>
public class BagManager : BindableObject, IDataModifier
{
    // Properties define
    public const string GameBagManagerString = "GameBagManager";
    // Private define
    private List<GameShopPowerUpItemModel>  consumePropList;//背包里的已购买的道具列表

    /// <summary>
    /// Filled once by InitShopPackageData with one model per shop entry of the Package category, in
    /// the order the shop table enumerates.
    /// </summary>
    private ObservableList<GamePackageItemModel> packageItemList; //礼包数据
    /// <summary>
    /// Keyed by each package model's ItemCategory; Dictionary.Add throws if two package shop
    /// entries report the same category, so at most one package per category can exist.
    /// </summary>
    public Dictionary<PackageCategoryFlag, GamePackageItemModel> packageItemDic; //所有类型礼包数据

    /// <summary>
    /// Replaced by a fresh message in CreateInstance; server pushes deserialize into this same
    /// object, so the collection handlers wired to it keep working across pushes.
    /// </summary>
    private InventoryMessage inventoryMsg = null;//InventoryMessage

    /// <summary>
    /// The equipped character; UpdateEquipedCharacterItem keeps its IsEquiped flag, its
    /// GameDataManager modifier entry and its place in skillOwnerList in step with this field.
    /// </summary>
    private CharacterItemModel currentCharacterItem = null;
    /// <summary>
    /// The relay character; UpdateRelayCharacterItem sets IsRelay on it but never registers it as a
    /// modifier.
    /// </summary>
    private CharacterItemModel secondaryCharacterItem = null;
    /// <summary>
    /// Pet slots are filled by UpdatePetSlot through ref, so both fields follow the same equip and
    /// unequip rules.
    /// </summary>
    private PetItemModel currentPetItem = null;
    private PetItemModel currentSecondPetItem = null;
    /// <summary>
    /// Replaced whenever the current character changes, because UpdateEquipedWeaponItem reads the
    /// selection from that character's message.
    /// </summary>
    private WeaponItemModel currentWeaponItem = null;
    /// <summary>
    /// The four accessory slots follow the current character's SelectedFashion, SelectedHead,
    /// SelectedBag and SelectedShoes; a null slot means nothing is selected for it.
    /// </summary>
    private AccessoryItemModel fashionAccessoryItem = null;
    private AccessoryItemModel headAccessoryItem = null;
    private AccessoryItemModel backAccessoryItem = null;
    private AccessoryItemModel shoesAccessoryItem = null;
    public AccessoryType currentAccessoryType;

    /// <summary>
    /// Catalog of every character row, keyed by the table key; the inventory handler looks models
    /// up here by ItemID, so a row is only matched when its key equals that ID.
    /// </summary>
    private Dictionary<String, CharacterItemModel> characterItemDic; //角色模型Dic数据
    private ObservableList<CharacterItemModel> characterItemList; //角色模型List数据
    /// <summary>
    /// Grows as inventory Add notifications arrive; it holds the same model instances as
    /// characterItemDic, so flags set through one are visible through the other.
    /// </summary>
    private ObservableList<CharacterItemModel> ownedCharacterItemList; //我拥有的角色模型List数据

    private Dictionary<String, WeaponItemModel> weaponItemDic; //武器模型Dic数据
    private ObservableList<WeaponItemModel> weaponItemList; //武器模型List数据
    /// <summary>
    /// Same model instances as weaponItemDic, added when the inventory reports a weapon that the
    /// catalog knows.
    /// </summary>
    private ObservableList<WeaponItemModel> ownWeaponItemList; //我拥有的武器模型List数据

    private ObservableList<PetItemModel> petItemList; //宠物模型List数据
    private ObservableList<PetItemModel> ownedPetItemList; //我拥有的宠物模型List数据
    /// <summary>
    /// Catalog of every pet; UpdatePetSlot resolves selected pet IDs here with TryGetValue, so an
    /// unknown ID does not throw.
    /// </summary>
    private Dictionary<string, PetItemModel> petItemDic; //宠物模型Dic数据

    /// <summary>
    /// Holds a model for every fragment row, owned or not; fragmentItemList and bagItemCollectList
    /// only receive the ones the inventory reports.
    /// </summary>
    private Dictionary<string, FragmentItemModel> fragmentItemDic; //碎片模型Dic数据
    private ObservableList<FragmentItemModel> fragmentItemList; //碎片模型List数据

    /// <summary>
    /// One IntUnityEvent per fragment ID, created on demand by AddFragmentEventInvoke and fired
    /// with the current count whenever that fragment is added to or removed from the inventory.
    /// </summary>
    private Dictionary<string, IntUnityEvent> fragmentEventDic; //碎片改变事件

    /// <summary>
    /// There is no full accessory list; all accessories live in accessoryItemDic and only owned
    /// ones are listed here.
    /// </summary>
    private ObservableList<AccessoryItemModel> ownedAccessoryItemList; //拥有的装备模型List数据
    private Dictionary<string, AccessoryItemModel> accessoryItemDic; //装备模型Dic数据

    private ObservableList<GameShopPowerUpItemModel> powerUpItemList; //道具配置表List数据
    /// <summary>
    /// Keyed by the power-up item ID, not by the shop ID, so inventory entries, which carry item
    /// IDs, can find their model.
    /// </summary>
    private Dictionary<String, GameShopPowerUpItemModel> powerUpItemDic;//道具配置表Dic数据

    /// <summary>
    /// Receives power-up models whose inventory count is above zero; its change handler copies
    /// every add and remove into bagItemCollectList.
    /// </summary>
    private ObservableList<GameShopPowerUpItemModel> powerUpAlreadHaveItemList;//道具ItemList数据

    private ObservableList<GamePickUpItemModel> shopPickUpItemList; //永久性道具
    /// <summary>
    /// Keyed by pick-up table key; accessory bonuses and character abilities look up their pick-up
    /// here by ID, and the indexer throws for an ID that has no row.
    /// </summary>
    private Dictionary<String, GamePickUpItemModel> shopPickUpItemDic; //永久性道具Dic数据;

    /// <summary>
    /// Combined bag view: fragments are added by the fragment handler and power-ups by the
    /// powerUpAlreadHaveItemList handler.
    /// </summary>
    private ObservableList<IBagItemCollect> bagItemCollectList;//背包中碎片和道具的集合

    //激活技能的拥有者
    private List<IActiveSkillOwner> skillOwnerList;

    /// <summary>
    /// Recomputed from scratch by UpdateFighting; nothing else in this class writes it.
    /// </summary>
    private int totalFighting = 0;

    // Constructors
    private BagManager()
    {
    }

    /// <summary>
    /// Previews the pick-up values if the selected accessory replaced the current one: each bonus
    /// of the selected item is added on top of the equipped totals, and each bonus of the current
    /// item is subtracted from its own pick-up. Example: CurrentValue 10, selected +5, current +3 gives
    /// NextValue 12.
    /// </summary>
    public void RefreshPickUpExtraValue(AccessoryItemModel currentItemModel, AccessoryItemModel selectedItemModel)
    {
        // A null selection returns before the reset, so the pick-up values keep whatever the last
        // call left in them.
        if (selectedItemModel == null) return;

        // Rebuilding the baseline first keeps previews from stacking: each call starts from the
        // equipped totals rather than from the previous preview.
        this.ResetPickUpCurrentExtraValue();
        // An equipped selection shows just the baseline, where NextValue carries no swap preview.
        if (selectedItemModel.IsEquiped) return;

        List<ExtraInfo> infoList = selectedItemModel.NestAccessoryData.ExtraList;
        GamePickUpItemModel pickUpItemModel = null;
        ExtraInfo info;
        for (int i = 0; i < infoList.Count; i++)
        {
            info = infoList[i];
            // Throws KeyNotFoundException if a bonus names an ItemID with no pick-up row.
            pickUpItemModel = shopPickUpItemDic[info.ItemID];
            // NextValue is assigned, not added to, so if two bonuses of the selected item target
            // the same pick-up, only the last one shows in the preview.
            pickUpItemModel.NextValue = pickUpItemModel.CurrentValue + info.ExtraValue;
            pickUpItemModel.UpdateCurrentValue();
        }

        if (currentItemModel != null)
        {
            // Each bonus of the current item is taken off the pick-up it belongs to.
            foreach (ExtraInfo currentInfo in currentItemModel.NestAccessoryData.ExtraList)
            {
                // Subtracts from the NextValue already set above, so a pick-up touched by both
                // items gets both effects. Example: baseline 10 that includes the current item's
                // +3, and the selected item does not touch it, gives NextValue 10 - 3 = 7.
                pickUpItemModel = shopPickUpItemDic[currentInfo.ItemID];
                pickUpItemModel.NextValue -= currentInfo.ExtraValue;
                pickUpItemModel.UpdateCurrentValue();
            }
        }
    }

    /// <summary>
    /// Previews swapping the current character for the selected one on the single pick-up named by
    /// the character's ability ID. The currentCharacterItem field must be set, because its duration
    /// is subtracted below.
    /// </summary>
    public void RefreshPickUpExtraValue(CharacterItemModel selectedItemModel)
    {
        if (selectedItemModel == null) return;

        this.ResetPickUpCurrentExtraValue();
        if (selectedItemModel.IsEquiped) return;

        String abilityID = selectedItemModel.NestCharacterItemUpgradeData.AbilityID;
        GamePickUpItemModel pickUpItemModel = shopPickUpItemDic[abilityID];
        // Example: CurrentValue 15 that includes the current character's 5, with a selected
        // character of duration 8, gives NextValue 15 - 5 + 8 = 18.
        pickUpItemModel.NextValue = pickUpItemModel.CurrentValue - currentCharacterItem.PowerUpDuration + selectedItemModel.PowerUpDuration;
        pickUpItemModel.UpdateCurrentValue();
    }

    /// <summary>
    /// Yields the same values as ResetPickUpCurrentExtraValue: the equipped accessory bonuses and
    /// the current character's duration in CurrentValue, and the character's next-level duration in
    /// NextValue.
    /// </summary>
    public void UpdatePickUpCurrentExtraValue()
    {
        // Zeroing every pick-up first makes the method repeatable; the sums below only add.
        foreach (GamePickUpItemModel itemModel in shopPickUpItemList)
        {
            itemModel.CurrentValue = 0;
            itemModel.NextValue = 0;
        }

        // The order of the four slots does not matter because each bonus is added to CurrentValue;
        // empty slots are skipped inside the helper.
        UpdatePickUpWithAccessoryItem(headAccessoryItem);
        UpdatePickUpWithAccessoryItem(fashionAccessoryItem);
        UpdatePickUpWithAccessoryItem(backAccessoryItem);
        UpdatePickUpWithAccessoryItem(shoesAccessoryItem);

        if (currentCharacterItem != null)
        {
            String abilityID = currentCharacterItem.NestCharacterItemUpgradeData.AbilityID;
            GamePickUpItemModel pickUpItemModel = shopPickUpItemDic[abilityID];
            pickUpItemModel.CurrentValue += currentCharacterItem.PowerUpDuration;
            // NextValue swaps this character's current duration for its next one. Example:
            // accessories give 4, PowerUpDuration 5 and NextPowerUpDuration 7, so CurrentValue 9
            // and NextValue 9 - 5 + 7 = 11.
            pickUpItemModel.NextValue = pickUpItemModel.CurrentValue - currentCharacterItem.PowerUpDuration + currentCharacterItem.NextPowerUpDuration;
        }

        // UpdateCurrentValue runs once per model, after every sum is in, so each model is updated
        // from its final values.
        foreach (GamePickUpItemModel itemModel in shopPickUpItemList)
        {
            itemModel.UpdateCurrentValue();
        }
    }

    /// <summary>
    /// The baseline that both RefreshPickUpExtraValue overloads start from; shopPickUpItemList must
    /// be non-null, so it throws after ClearInstance until CreateInstance runs again.
    /// </summary>
    public void ResetPickUpCurrentExtraValue()
    {
        foreach (GamePickUpItemModel itemModel in shopPickUpItemList)
        {
            itemModel.CurrentValue = 0;
            itemModel.NextValue = 0;
        }

        UpdatePickUpWithAccessoryItem(headAccessoryItem);
        UpdatePickUpWithAccessoryItem(fashionAccessoryItem);
        UpdatePickUpWithAccessoryItem(backAccessoryItem);
        UpdatePickUpWithAccessoryItem(shoesAccessoryItem);

        if (currentCharacterItem != null)
        {
            String abilityID = currentCharacterItem.NestCharacterItemUpgradeData.AbilityID;
            GamePickUpItemModel pickUpItemModel = shopPickUpItemDic[abilityID];
            pickUpItemModel.CurrentValue += currentCharacterItem.PowerUpDuration;
            pickUpItemModel.NextValue = pickUpItemModel.CurrentValue + currentCharacterItem.NextPowerUpDuration - currentCharacterItem.PowerUpDuration;
        }

        foreach (GamePickUpItemModel itemModel in shopPickUpItemList)
        {
            itemModel.UpdateCurrentValue();
        }
    }

    /// <summary>
    /// Adds one accessory's bonuses to the pick-up totals and sets NextValue equal to CurrentValue,
    /// so a pick-up shows no pending change until a preview alters NextValue.
    /// </summary>
    private void UpdatePickUpWithAccessoryItem(AccessoryItemModel accessoryItemModel)
    {
        if (accessoryItemModel == null)
        {
            return;
        }

        List<ExtraInfo> infoList = accessoryItemModel.NestAccessoryData.ExtraList;
        GamePickUpItemModel pickUpItemModel = null;
        foreach (ExtraInfo extroInfo in infoList)
        {
            // Throws KeyNotFoundException when a bonus refers to a pick-up ID that has no row.
            pickUpItemModel = shopPickUpItemDic[extroInfo.ItemID];
            pickUpItemModel.CurrentValue += extroInfo.ExtraValue;
            pickUpItemModel.NextValue = pickUpItemModel.CurrentValue;
        }
    }


    // Properties define
    public event Action<long> FightingChanged;

    /// <summary>
    /// Setting null is allowed: the next get creates a fresh empty list.
    /// </summary>
    public List<GameShopPowerUpItemModel> ConsumePropList
    {
        set
        {
            this.consumePropList = value;
        }
        get
        {
            if (this.consumePropList == null)
            {
                this.consumePropList = new List<GameShopPowerUpItemModel>();
            }
            return this.consumePropList;
        }
    }

    public ObservableList<GamePackageItemModel> PackageItemList
    {
        get
        {
            return this.packageItemList;
        }
    }

    /// <summary>
    /// 当前第二宠物
    /// </summary>
    public PetItemModel CurrentSecondPetItem
    {
        get
        {
            return this.currentSecondPetItem;
        }
    }

    /// <summary>
    /// 时装
    /// </summary>
    public AccessoryItemModel FashionAccessoryItem
    {
        get
        {
            // Derived from the current character's SelectedFashion rather than the
            // fashionAccessoryItem field, so it can already show a new selection before
            // UpdateEquipedAccessoryItem runs. Requires a current character, and throws for an ID
            // that is not in AccessoryItemDic.
            string fashion = this.CurrentCharacterItem.NestCharacterItemMsg.SelectedFashion;

            if (string.IsNullOrEmpty(fashion))
            {
                return null;
            }

            return this.AccessoryItemDic[fashion];
        }
    }

    public AccessoryItemModel HeadAccessoryItem
    {
        get
        {
            return this.headAccessoryItem;
        }
    }

    public AccessoryItemModel BackAccessoryItem
    {
        get
        {
            return this.backAccessoryItem;
        }
    }

    public AccessoryItemModel ShoesAccessoryItem
    {
        get
        {
            return this.shoesAccessoryItem;
        }
    }

    public AccessoryType CurrentAccessoryType
    {
        set
        {
            this.currentAccessoryType = value;
        }
        get
        {
            return this.currentAccessoryType;
        }
    }

    /// <summary>
    /// 玩家背包
    /// </summary>
    public InventoryMessage InventoryMsg
    {
        // Always the object created in CreateInstance; callers that keep it see later pushes
        // without fetching it again.
        get
        {
            return this.inventoryMsg;
        }
    }

    /// <summary>
    /// 当前角色之一
    /// </summary>
    public CharacterItemModel CurrentCharacterItem
    {
        // Assigning here swaps only the reference; IsEquiped, the GameDataManager modifier and
        // skillOwnerList are left as they were, which UpdateEquipedCharacterItem keeps in step.
        set
        {
            this.currentCharacterItem = value;
        }

        get
        {
            return this.currentCharacterItem;
        }
    }

    /// <summary>
    /// 当前角色之二
    /// </summary>
    public CharacterItemModel SecondaryCharacterItem
    {
        // Like the current character's setter, this does not touch IsRelay;
        // UpdateRelayCharacterItem manages that flag.
        set
        {
            this.secondaryCharacterItem = value;
        }
        get
        {
            return this.secondaryCharacterItem;
        }
    }

    /// <summary>
    /// 当前宠物
    /// </summary>
    public PetItemModel CurrentPetItem
    {
        get
        {
            return this.currentPetItem;
        }
    }

    /// <summary>
    /// 当前武器
    /// </summary>
    public WeaponItemModel CurrentWeaponItem
    {
        get
        {
            return this.currentWeaponItem;
        }
    }

    /// <summary>
    /// 角色Model列表数据
    /// </summary>
    public ObservableList<CharacterItemModel> CharacterItemList
    {
        get
        {
            return this.characterItemList;
        }
    }

    /// <summary>
    /// 玩家拥有的角色Model列表数据
    /// </summary>
    public ObservableList<CharacterItemModel> OwnedCharacterItemList
    {
        get
        {
            return this.ownedCharacterItemList;
        }
    }

    /// <summary>
    /// 角色模型数据字典
    /// </summary>
    public Dictionary<string, CharacterItemModel> CharacterItemDic
    {
        get
        {
            return this.characterItemDic;
        }
    }

    /// <summary>
    /// 武器item数据列表
    /// </summary>
    public ObservableList<WeaponItemModel> WeaponItemList
    {
        get
        {
            return this.weaponItemList;
        }
    }

    /// <summary>
    /// 武器Dic数据
    /// </summary>
    public Dictionary<string, WeaponItemModel> WeaponItemDic
    {
        get
        {
            return this.weaponItemDic;
        }
    }

    /// <summary>
    /// 拥有的武器模型List数据
    /// </summary>
    public ObservableList<WeaponItemModel> OwnWeaponItemList
    {
        get
        {
            return this.ownWeaponItemList;
        }
    }

    /// <summary>
    /// 所有宠物列表
    /// </summary>
    public ObservableList<PetItemModel> PetItemList
    {
        get
        {
            return this.petItemList;
        }
    }

    /// <summary>
    /// 拥有的宠物列表
    /// </summary>
    public ObservableList<PetItemModel> OwnedPetItemList
    {
        get
        {
            return this.ownedPetItemList;
        }
    }

    /// <summary>
    /// 道具模型数据表
    /// </summary>
    public ObservableList<GameShopPowerUpItemModel> PowerUpItemList
    {
        get
        {
            return this.powerUpItemList;
        }
    }

    /// <summary>
    /// 道具模型字典
    /// </summary>
    public Dictionary<string, GameShopPowerUpItemModel> PowerUpItemDic
    {
        get
        {
            return this.powerUpItemDic;
        }
    }

    /// <summary>
    /// 派发当前所有道具模型
    /// </summary>
    public ObservableList<GameShopPowerUpItemModel> PowerUpAlreadHaveItemList
    {
        get
        {
            return this.powerUpAlreadHaveItemList;
        }
    }

    /// <summary>
    /// 商店物品列表
    /// </summary>
    public ObservableList<GamePickUpItemModel> ShopPickUpItemList
    {
        get { return this.shopPickUpItemList; }
    }

    /// <summary>
    /// 商店物品字典
    /// </summary>
    public Dictionary<String, GamePickUpItemModel> ShopPickUpItemDic
    {
        get
        {
            return this.shopPickUpItemDic;
        }
    }

    /// <summary>
    /// 碎片数据表
    /// </summary>
    public ObservableList<FragmentItemModel> FragmentItemList
    {
        get
        {
            return this.fragmentItemList;
        }
    }

    /// <summary>
    /// 拥有的装备Model列表数据
    /// </summary>
    public ObservableList<AccessoryItemModel> OwnedAccessoryItemList
    {
        get
        {
            return this.ownedAccessoryItemList;
        }
    }

    /// <summary>
    /// 装备模型数据字典
    /// </summary>
    public Dictionary<string, AccessoryItemModel> AccessoryItemDic
    {
        get
        {
            return this.accessoryItemDic;
        }
    }

    /// <summary>
    /// 背包图鉴中的碎片和道具的集合
    /// </summary>
    public ObservableList<IBagItemCollect> BagItemCollectList
    {
        get
        {
            return this.bagItemCollectList;
        }
    }

    public List<IActiveSkillOwner> SkillOwnerList
    {
        get
        {
            return this.skillOwnerList;
        }
    }

    /// <summary>
    /// Changes only when UpdateFighting runs, which also raises the TotalFighting property change
    /// and FightingChanged.
    /// </summary>
    public long TotalFighting
    {
        get { return totalFighting; }
    }

    /// <summary>
    /// 单例
    /// </summary>
    public static BagManager Instance
    {
        // Nested's explicit static constructor defers creation of the singleton until the first
        // access of this property; the instance is empty until CreateInstance is called.
        get
        {
            return Nested.instance;
        }
    }

    // Methods define
    public void CreateInstance()
    {
        // The modifier is registered only if GameDataManager already exists at this point;
        // ClearInstance removes it again.
        if (GameDataManager.GetInstance() != null)
        {
            GameDataManager.GetInstance().AddModifier(this);
        }

        inventoryMsg = new InventoryMessage();
        this.characterItemDic = new Dictionary<string, CharacterItemModel>();
        this.characterItemList = new ObservableList<CharacterItemModel>();
        this.ownedCharacterItemList = new ObservableList<CharacterItemModel>();

        this.weaponItemList = new ObservableList<WeaponItemModel>();
        this.weaponItemDic = new Dictionary<string, WeaponItemModel>();
        this.ownWeaponItemList = new ObservableList<WeaponItemModel>();

        this.petItemList = new ObservableList<PetItemModel>();
        this.petItemDic = new Dictionary<string, PetItemModel>();
        this.ownedPetItemList = new ObservableList<PetItemModel>();

        this.fragmentItemDic = new Dictionary<string, FragmentItemModel>();
        this.fragmentItemList = new ObservableList<FragmentItemModel>();

        this.fragmentEventDic = new Dictionary<string, IntUnityEvent>();

        this.ownedAccessoryItemList = new ObservableList<AccessoryItemModel>();
        this.accessoryItemDic = new Dictionary<string, AccessoryItemModel>();

        this.powerUpItemList = new ObservableList<GameShopPowerUpItemModel>();
        this.powerUpItemDic = new Dictionary<string, GameShopPowerUpItemModel>();

        // Subscribed before any data arrives so that every power-up added later is also copied
        // into bagItemCollectList.
        this.powerUpAlreadHaveItemList = new ObservableList<GameShopPowerUpItemModel>();
        this.powerUpAlreadHaveItemList.CollectionChanged += PowerUpAlreadHaveItemList_CollectionChanged;

        this.shopPickUpItemList = new ObservableList<GamePickUpItemModel>();
        this.shopPickUpItemDic = new Dictionary<string, GamePickUpItemModel>();

        this.packageItemList = new ObservableList<GamePackageItemModel>();
        this.packageItemDic = new Dictionary<PackageCategoryFlag, GamePackageItemModel>();

        this.bagItemCollectList = new ObservableList<IBagItemCollect>();
        this.bagItemCollectList.CollectionChanged += BagItemCollectList_CollectionChanged;

        this.skillOwnerList = new List<IActiveSkillOwner>();

        // Catalog models are built before the inventory handlers are subscribed, so every Add
        // notification can find its model by item ID.
        this.SetCharacterItemListData();
        this.SetWeaponItemListData();
        this.SetPetItemModelListData();
        this.SetFragmentModelDicData();
        this.SetAccessoryModelDicData();
        this.InitShopPickUpItemListData();
        this.InitPowerUpItemListData();
        this.InitShopPackageData();

        // Subscriptions come after the catalogs are filled; ClearInstance removes the same seven
        // handlers.
        this.inventoryMsg.CharacterItems.CollectionChanged += this.OnCharacterItemsCollectionChanged;
        this.inventoryMsg.WeaponItems.CollectionChanged += this.WeaponItems_CollectionChanged;
        this.inventoryMsg.PetItems.CollectionChanged += this.PetItems_CollectionChanged;
        this.inventoryMsg.FragmentItems.CollectionChanged += this.FragmentItems_CollectionChanged;
        this.inventoryMsg.PickUpItems.CollectionChanged += this.PickUpItems_CollectionChanged;
        this.inventoryMsg.PowerUpItems.CollectionChanged += this.PowerUpItems_CollectionChanged;
        this.inventoryMsg.AccessoryItems.CollectionChanged += this.AccesoryItems_CollectionChanged;

        // Server events are wired only if ClientService exists now; without it, pushes and shop
        // replies never reach this object.
        if (ClientService.Instance != null)
        {
            var clientService = ClientService.Instance;
            clientService.PushInventoryDataEvent += clientService_PushInventoryInfoEvent;
            clientService.ReplyBuyShopItemEvent += OnReplyBuyShopItemEvent;
            clientService.ReplyUpgradePickUpItemEvent += this.Instance_ReplyUpgradePickUpItemEvent;
        }

        // Registered last, once every collection the bindings read is allocated.
        BindUtility.AddSource(this, GameBagManagerString);
    }

    /// <summary>
    /// Tears down subscriptions and registrations, empties the equip slots, and nulls
    /// skillOwnerList, shopPickUpItemList and characterItemList. Methods that iterate those lists
    /// throw until CreateInstance runs again.
    /// </summary>
    public void ClearInstance()
    {
        this.skillOwnerList = null;
        // What was equipped belongs to the models being cleared; the next build equips from the pushes.
        currentCharacterItem = secondaryCharacterItem = null;
        currentPetItem = currentSecondPetItem = null;
        currentWeaponItem = null;
        fashionAccessoryItem = headAccessoryItem = backAccessoryItem = shoesAccessoryItem = null;

        if (GameDataManager.GetInstance())
        {
            GameDataManager.GetInstance().RemoveModifier(this);
        }

        // The null checks let ClearInstance run even if CreateInstance never did.
        if (this.powerUpAlreadHaveItemList != null)
        {
            this.powerUpAlreadHaveItemList.CollectionChanged -= PowerUpAlreadHaveItemList_CollectionChanged;
        }

        if (this.bagItemCollectList != null)
        {
            this.bagItemCollectList.CollectionChanged -= BagItemCollectList_CollectionChanged;
        }

        if (inventoryMsg != null)
        {
            inventoryMsg.CharacterItems.CollectionChanged -= this.OnCharacterItemsCollectionChanged;
            inventoryMsg.WeaponItems.CollectionChanged -= this.WeaponItems_CollectionChanged;
            inventoryMsg.PetItems.CollectionChanged -= this.PetItems_CollectionChanged;
            inventoryMsg.FragmentItems.CollectionChanged -= this.FragmentItems_CollectionChanged;
            inventoryMsg.PickUpItems.CollectionChanged -= this.PickUpItems_CollectionChanged;
            inventoryMsg.PowerUpItems.CollectionChanged -= this.PowerUpItems_CollectionChanged;
            inventoryMsg.AccessoryItems.CollectionChanged -= this.AccesoryItems_CollectionChanged;
        }

        if (ClientService.Instance != null)
        {
            var clientService = ClientService.Instance;
            // Each removal mirrors an addition in CreateInstance; removing a handler that was
            // never added is harmless for C# events.
            clientService.PushInventoryDataEvent -= clientService_PushInventoryInfoEvent;
            clientService.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
            clientService.ReplyUpgradePickUpItemEvent -= this.Instance_ReplyUpgradePickUpItemEvent;
        }

        this.shopPickUpItemList = null; //永久性道具

        this.characterItemList = null; //角色模型List数据
        BindUtility.RemoveSource(this);
    }

    /// <summary>
    /// 创建默认配置
    /// </summary>
    public CharacterConfig CreateDefaultConfig(CharacterItemModel character)
    {
        // Builds the look from the character's own data and default weapon, ignoring the player's
        // selected accessories and weapon. Bag and hat get no model name.
        CharacterConfig config = new CharacterConfig();

        //英雄身体
        CharacterElement elementBody = new CharacterElement()
        {
            elementType = CharacterElementType.Body,
            modelName = character.AssetName,
        };

        // Each element is keyed by its type, and every type is added exactly once.
        config.dictionary.Add(elementBody.elementType, elementBody);

        //英雄头部
        CharacterElement elementHead = new CharacterElement()
        {
            elementType = CharacterElementType.Head,
            modelName = character.NestCharacterItemData.HeadAssetName,
        };
        config.dictionary.Add(elementHead.elementType, elementHead);

        //英雄鞋子
        CharacterElement elementFeet = new CharacterElement()
        {
            elementType = CharacterElementType.Feet,
            modelName = character.NestCharacterItemData.ShoesAssetName,
        };
        config.dictionary.Add(elementFeet.elementType, elementFeet);

        //背饰
        CharacterElement elementBag = new CharacterElement()
        {
            elementType = CharacterElementType.Bag,
        };
        config.dictionary.Add(elementBag.elementType, elementBag);

        //头冠
        CharacterElement elementHat = new CharacterElement()
        {
            elementType = CharacterElementType.Hat,
        };
        config.dictionary.Add(elementHat.elementType, elementHat);

        //加载武器
        WeaponItemModel weaponItemModel = weaponItemDic[character.NestCharacterItemData.DefaultWeaponID];

        CharacterElement elementWeaponSR = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponSR,
        };
        config.dictionary.Add(elementWeaponSR.elementType, elementWeaponSR);

        CharacterElement elementWeaponSL = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponSL,
        };
        config.dictionary.Add(elementWeaponSL.elementType, elementWeaponSL);

        CharacterElement elementWeaponDR = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponDR,
        };
        config.dictionary.Add(elementWeaponDR.elementType, elementWeaponDR);

        // A double-hand weapon puts the same asset in both SL and SR and leaves DR empty; any
        // other weapon goes only into DR.
        if (weaponItemModel.NestWeaponItemData.IsDoubleHand)
        {
            elementWeaponSL.modelName = weaponItemModel.AssetName;
            elementWeaponSR.modelName = weaponItemModel.AssetName;
        }
        else
        {
            elementWeaponDR.modelName = weaponItemModel.AssetName;
        }
        return config;
    }

    /// <summary>
    /// 创建当前配置
    /// </summary>
    public CharacterConfig CreateCurrentConfig()
    {
        // Builds the look from the equipped fields, so UpdateEquipedCharacterItem must have run:
        // currentCharacterItem and currentWeaponItem are dereferenced without checks.
        CharacterConfig config = new CharacterConfig();

        // Selects the female or male asset variant for each accessory through GetAssetName.
        bool isFemale = currentCharacterItem.NestCharacterItemData.IsFemale;

        //英雄身体
        CharacterElement elementBody = new CharacterElement()
        {
            elementType = CharacterElementType.Body,
            modelName = currentCharacterItem.AssetName,
        };

        config.dictionary.Add(elementBody.elementType, elementBody);

        //英雄鞋子
        CharacterElement elementFeet = new CharacterElement()
        {
            elementType = CharacterElementType.Feet,
        };

        //装备优先级最高
        if (shoesAccessoryItem != null)
        {
            // An equipped shoes accessory wins over the character's own shoes asset.
            elementFeet.modelName = shoesAccessoryItem.GetAssetName(isFemale);
        }
        //其次时装
        else if (currentCharacterItem != null)
        {
            elementFeet.modelName = currentCharacterItem.NestCharacterItemData.ShoesAssetName;
        }

        config.dictionary.Add(elementFeet.elementType, elementFeet);

        //英雄头部
        CharacterElement elementHead = new CharacterElement()
        {
            elementType = CharacterElementType.Head,
            modelName = currentCharacterItem.NestCharacterItemData.HeadAssetName,
        };
        config.dictionary.Add(elementHead.elementType, elementHead);

        //背饰
        CharacterElement elementBag = new CharacterElement()
        {
            elementType = CharacterElementType.Bag,
        };
        //装备
        if (backAccessoryItem != null)
        {
            // With no back accessory equipped, the bag element has no model name.
            elementBag.modelName = backAccessoryItem.GetAssetName(isFemale);
        }
        config.dictionary.Add(elementBag.elementType, elementBag);

        //头冠
        CharacterElement elementHat = new CharacterElement()
        {
            elementType = CharacterElementType.Hat,
        };

        if (headAccessoryItem != null)
        {
            elementHat.modelName = HeadAccessoryItem.GetAssetName(isFemale);
        }

        config.dictionary.Add(elementHat.elementType, elementHat);

        //加载武器
        CharacterElement elementWeaponSR = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponSR,
        };
        config.dictionary.Add(elementWeaponSR.elementType, elementWeaponSR);

        CharacterElement elementWeaponSL = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponSL,
        };
        config.dictionary.Add(elementWeaponSL.elementType, elementWeaponSL);

        CharacterElement elementWeaponDR = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponDR,
        };
        config.dictionary.Add(elementWeaponDR.elementType, elementWeaponDR);

        // Same weapon slot rule as the default config: double-hand fills SL and SR, anything else
        // fills DR.
        if (currentWeaponItem.NestWeaponItemData.IsDoubleHand)
        {
            elementWeaponSL.modelName = currentWeaponItem.AssetName;
            elementWeaponSR.modelName = currentWeaponItem.AssetName;
        }
        else
        {
            elementWeaponDR.modelName = currentWeaponItem.AssetName;
        }

        return config;
    }

    /// <summary>
    /// 创建第二角色配置
    /// </summary>
    public CharacterConfig CreateSecondaryConfig()
    {
        // With no relay character, the secondary look is the current one.
        if (secondaryCharacterItem == null)
        {
            return CreateCurrentConfig();
        }

        // Reads the relay character's own selections from its message, because the equipped fields
        // describe only the current character.
        CharacterConfig config = new CharacterConfig();

        bool isFemale = secondaryCharacterItem.NestCharacterItemData.IsFemale;

        //英雄身体
        CharacterElement elementBody = new CharacterElement()
        {
            elementType = CharacterElementType.Body,
            modelName = secondaryCharacterItem.AssetName,
        };

        config.dictionary.Add(elementBody.elementType, elementBody);

        //英雄头部
        CharacterElement elementHead = new CharacterElement()
        {
            elementType = CharacterElementType.Head,
            modelName = secondaryCharacterItem.NestCharacterItemData.HeadAssetName,
        };
        config.dictionary.Add(elementHead.elementType, elementHead);

        //英雄鞋子
        CharacterElement elementFeet = new CharacterElement()
        {
            elementType = CharacterElementType.Feet,
        };
        config.dictionary.Add(elementFeet.elementType, elementFeet);

        string shoes = this.secondaryCharacterItem.NestCharacterItemMsg.SelectedShoes;
        if (!string.IsNullOrEmpty(shoes))
        {
            // The selected shoes ID must be in accessoryItemDic, otherwise the indexer throws;
            // with no selection the character's own shoes asset is used.
            AccessoryItemModel shoesModel = accessoryItemDic[shoes];
            elementFeet.modelName = shoesModel.GetAssetName(isFemale);
        }
        else
        {
            elementFeet.modelName = secondaryCharacterItem.NestCharacterItemData.ShoesAssetName;
        }

        //背饰
        CharacterElement elementBag = new CharacterElement()
        {
            elementType = CharacterElementType.Bag,
        };

        config.dictionary.Add(elementBag.elementType, elementBag);

        string bag = this.secondaryCharacterItem.NestCharacterItemMsg.SelectedBag;
        if (!string.IsNullOrEmpty(bag))
        {
            // With no bag selected, the bag element stays without a model name, unlike shoes,
            // which fall back to the character's asset.
            AccessoryItemModel bagModel = accessoryItemDic[bag];
            elementBag.modelName = bagModel.GetAssetName(isFemale);
        }

        //头冠
        CharacterElement elementHat = new CharacterElement()
        {
            elementType = CharacterElementType.Hat,
        };

        config.dictionary.Add(elementHat.elementType, elementHat);

        string hat = this.secondaryCharacterItem.NestCharacterItemMsg.SelectedHead;
        if (!string.IsNullOrEmpty(hat))
        {
            AccessoryItemModel hatModel = accessoryItemDic[hat];
            elementHat.modelName = hatModel.GetAssetName(isFemale);
        }

        //加载武器
        string weapon = this.secondaryCharacterItem.NestCharacterItemMsg.SelectedWeapon;
        // The relay character's SelectedWeapon must be a key in weaponItemDic; otherwise the
        // indexer throws before any weapon element is built.
        WeaponItemModel weaponModel = weaponItemDic[weapon];
        CharacterElement elementWeaponSR = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponSR,
        };
        config.dictionary.Add(elementWeaponSR.elementType, elementWeaponSR);

        CharacterElement elementWeaponSL = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponSL,
        };
        config.dictionary.Add(elementWeaponSL.elementType, elementWeaponSL);

        CharacterElement elementWeaponDR = new CharacterElement()
        {
            elementType = CharacterElementType.WeaponDR,
        };
        config.dictionary.Add(elementWeaponDR.elementType, elementWeaponDR);

        if (weaponModel.NestWeaponItemData.IsDoubleHand)
        {
            elementWeaponSL.modelName = weaponModel.AssetName;
            elementWeaponSR.modelName = weaponModel.AssetName;
        }
        else
        {
            elementWeaponDR.modelName = weaponModel.AssetName;
        }

        return config;
    }

    /// <summary>
    /// Deserializes the push into the long-lived inventoryMsg; any items it adds to or removes from
    /// its collections reach the handlers below.
    /// </summary>
    private void clientService_PushInventoryInfoEvent(NetBuffer buffer)
    {
        this.inventoryMsg.Deserialize(buffer);
    }

    /// <summary>
    /// Each new entry arrives as a KeyValuePair&lt;string, CharacterItem&gt;; the model is found by
    /// the item's ItemID, not by the pair's key, and entries with no catalog model are skipped.
    /// </summary>
    private void OnCharacterItemsCollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        // Only Add is handled, so ownedCharacterItemList only grows while this instance lives.
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            CharacterItemModel tempItem = null;
            foreach (object temp in args.NewItems)
            {
                var keyvaluepair = (KeyValuePair<string, CharacterItem>)temp;
                if (characterItemDic.TryGetValue(keyvaluepair.Value.ItemID, out tempItem))
                {
                    tempItem.SetCharacterItemModelMsg(keyvaluepair.Value);
                    ownedCharacterItemList.Add(tempItem);
                }
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Replace)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Move)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Reset)
        {
        }
    }

    /// <summary>
    /// Moves the relay flag from the previous relay character to the one named in
    /// PlayerMsg.SecondSelectedCharacter; an empty ID leaves no relay character.
    /// </summary>
    public void UpdateRelayCharacterItem()
    {
        string secondCharacter = PlayerCharacter.Instance.PlayerMsg.SecondSelectedCharacter;
        if (this.secondaryCharacterItem != null)
        {
            this.secondaryCharacterItem.IsRelay = false;
        }
        if (!string.IsNullOrEmpty(secondCharacter))
        {
            // Throws KeyNotFoundException for an unknown ID, after the old character has already
            // lost IsRelay.
            this.secondaryCharacterItem = characterItemDic[secondCharacter];
            this.secondaryCharacterItem.IsRelay = true;
        }
        else
        {
            this.secondaryCharacterItem = null;
        }
    }

    /// <summary>
    /// 在这里更新当前的英雄
    /// </summary>
    public void UpdateEquipedCharacterItem()
    {
        // Order matters: the old character leaves the modifiers and skill owners, the new one is
        // looked up and registered, then the weapon and the four accessories are re-resolved,
        // because they read the new character's selections. The manual-refresh calls defer
        // recalculation until Refresh.
        GameDataManager gameDataManager = GameDataManager.GetInstance();
        string selectedCharacterID = PlayerCharacter.Instance.PlayerMsg.SelectedCharacter;
        if (currentCharacterItem != null)
        {
            gameDataManager.RemoveModifierManualRefresh(currentCharacterItem);
            skillOwnerList.Remove(currentCharacterItem);
        }

        if (currentCharacterItem != null)
        {
            currentCharacterItem.IsEquiped = false;
            currentCharacterItem = null;
        }
        // Throws KeyNotFoundException for an unknown selected ID, by which point the previous
        // character is already unequipped and the field is null.
        currentCharacterItem = characterItemDic[selectedCharacterID];
        currentCharacterItem.IsEquiped = true;

        if (currentCharacterItem != null)
        {
            gameDataManager.AddModifierManualRefresh(currentCharacterItem);
            skillOwnerList.Add(currentCharacterItem);
        }

        // The weapon update does not refresh GameDataManager itself; the accessory updates and the
        // final Refresh below do.
        this.UpdateEquipedWeaponItem();

        this.UpdateEquipedAccessoryItem(AccessoryType.Fashion);
        this.UpdateEquipedAccessoryItem(AccessoryType.Back);
        this.UpdateEquipedAccessoryItem(AccessoryType.Head);
        this.UpdateEquipedAccessoryItem(AccessoryType.Shoes);

        gameDataManager.Refresh();
    }

    /// <summary>
    /// 在这里更新当前饰品
    /// </summary>
    public void UpdateEquipedAccessoryItem(AccessoryType type)
    {
        // For one slot: the old item loses IsEquiped and its modifier, then the current
        // character's selected ID for that slot, if any, is looked up in AccessoryItemDic and
        // equipped. A current character is required.
        GameDataManager gameDataManager = GameDataManager.GetInstance();
        CharacterItem character = currentCharacterItem.NestCharacterItemMsg;
        switch (type)
        {
            case AccessoryType.Fashion:
                if (fashionAccessoryItem != null)
                {
                    fashionAccessoryItem.IsEquiped = false;
                    gameDataManager.RemoveModifierManualRefresh(fashionAccessoryItem);
                }

                if (string.IsNullOrEmpty(character.SelectedFashion))
                {
                    fashionAccessoryItem = null;
                }
                else
                {
                    // Throws KeyNotFoundException for an ID with no accessory row.
                    fashionAccessoryItem = AccessoryItemDic[character.SelectedFashion];
                    fashionAccessoryItem.IsEquiped = true;
                    gameDataManager.AddModifierManualRefresh(fashionAccessoryItem);
                }
                break;
            case AccessoryType.Head:
                if (headAccessoryItem != null)
                {
                    headAccessoryItem.IsEquiped = false;
                    gameDataManager.RemoveModifierManualRefresh(headAccessoryItem);
                }

                if (string.IsNullOrEmpty(character.SelectedHead))
                {
                    headAccessoryItem = null;
                }
                else
                {
                    headAccessoryItem = AccessoryItemDic[character.SelectedHead];
                    headAccessoryItem.IsEquiped = true;
                    gameDataManager.AddModifierManualRefresh(headAccessoryItem);
                }
                break;
            // The Back slot reads SelectedBag; the other slots read the selection that matches
            // their name.
            case AccessoryType.Back:
                if (backAccessoryItem != null)
                {
                    backAccessoryItem.IsEquiped = false;
                    gameDataManager.RemoveModifierManualRefresh(backAccessoryItem);
                }

                if (string.IsNullOrEmpty(character.SelectedBag))
                {
                    backAccessoryItem = null;
                }
                else
                {
                    backAccessoryItem = AccessoryItemDic[character.SelectedBag];
                    backAccessoryItem.IsEquiped = true;
                    gameDataManager.AddModifierManualRefresh(backAccessoryItem);
                }
                break;
            case AccessoryType.Shoes:
                if (shoesAccessoryItem != null)
                {
                    shoesAccessoryItem.IsEquiped = false;
                    gameDataManager.RemoveModifierManualRefresh(shoesAccessoryItem);
                }

                if (string.IsNullOrEmpty(character.SelectedShoes))
                {
                    shoesAccessoryItem = null;
                }
                else
                {
                    shoesAccessoryItem = AccessoryItemDic[character.SelectedShoes];
                    shoesAccessoryItem.IsEquiped = true;
                    gameDataManager.AddModifierManualRefresh(shoesAccessoryItem);
                }
                break;
              
            // Other accessory types change no slot but still trigger the Refresh below.
            default:
                break;
        }
        // Refreshes even when only one slot changed, so UpdateEquipedCharacterItem causes several
        // refreshes in a row.
        gameDataManager.Refresh();
    }

    /// <summary>
    /// Same pattern as the character handler: match by ItemID, attach the message, add to
    /// ownWeaponItemList; unknown IDs are skipped.
    /// </summary>
    private void WeaponItems_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            WeaponItemModel tempItem = null;
            foreach (object temp in args.NewItems)
            {
                var keyvaluepair = (KeyValuePair<string, WeaponItem>)temp;
                if (weaponItemDic.TryGetValue(keyvaluepair.Value.ItemID, out tempItem))
                {
                    tempItem.SetWeaponItemMsg(keyvaluepair.Value);
                    ownWeaponItemList.Add(tempItem);
                }
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Replace)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Move)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Reset)
        {
        }
    }

    /// <summary>
    /// Re-equips the weapon selected by the current character; it registers the modifier without
    /// refreshing, so callers must call GameDataManager.Refresh afterwards.
    /// </summary>
    public void UpdateEquipedWeaponItem()
    {
        GameDataManager gameDataManager = GameDataManager.GetInstance();
        string weaponID = currentCharacterItem.NestCharacterItemMsg.SelectedWeapon;
        if (currentWeaponItem != null)
        {
            gameDataManager.RemoveModifierManualRefresh(currentWeaponItem);
        }

        if (currentWeaponItem != null)
        {
            currentWeaponItem.IsEquiped = false;
            currentWeaponItem = null;
        }
        // Throws KeyNotFoundException if SelectedWeapon is not a weapon row; the previous weapon
        // has already been unequipped by then.
        currentWeaponItem = weaponItemDic[weaponID];
        currentWeaponItem.IsEquiped = true;

        if (currentWeaponItem != null)
        {
            gameDataManager.AddModifierManualRefresh(currentWeaponItem);
        }
    }

    /// <summary>
    /// Same pattern as the weapon handler, filling ownedPetItemList.
    /// </summary>
    private void PetItems_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            PetItemModel tempItem = null;
            foreach (object temp in args.NewItems)
            {
                var keyvaluepair = (KeyValuePair<string, PetItem>)temp;
                if (petItemDic.TryGetValue(keyvaluepair.Value.ItemID, out tempItem))
                {
                    tempItem.SetPetItemModelMsg(keyvaluepair.Value);
                    ownedPetItemList.Add(tempItem);
                }
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Replace)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Move)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Reset)
        {
        }
    }

    /// <summary>
    /// Updates both pet slots from PlayerMsg with the same helper, passing the fields by ref, then
    /// refreshes GameDataManager once.
    /// </summary>
    public void UpdateEquipedPetItem()
    {
        GameDataManager gameDataManager = GameDataManager.GetInstance();

        String id = PlayerCharacter.Instance.PlayerMsg.SelectedPet;
        String secondId = PlayerCharacter.Instance.PlayerMsg.SecondSelectedPet;
        
        UpdatePetSlot(ref this.currentPetItem, id);
        UpdatePetSlot(ref this.currentSecondPetItem, secondId);

        gameDataManager.Refresh();
    }

    /// <summary>
    /// Moves one slot to a new pet. Example: the slot holds pet A and the ID names pet B, so A
    /// loses IsEquiped and its modifier and B gains both; an ID naming A again returns early.
    /// </summary>
    private void UpdatePetSlot(ref PetItemModel slotPetItem, string newPetId)
    {
        GameDataManager gameDataManager = GameDataManager.GetInstance();

        PetItemModel newPetItem = null;

        if (string.IsNullOrEmpty(newPetId))
        {
            if (slotPetItem != null){
                slotPetItem.IsEquiped = false;
                gameDataManager.RemoveModifierManualRefresh(slotPetItem);
            }
            
            slotPetItem = null;
            return;
        }
        // An unknown ID only logs and clears the slot, as an empty ID does.
        if (!petItemDic.TryGetValue(newPetId, out newPetItem))
        {
            Debug.LogWarningFormat("invalid pet id: {0}", newPetId);
        }

        // A reference comparison: an unchanged pet, or an unknown ID while the slot is already
        // empty, returns without touching the modifiers.
        if (slotPetItem == newPetItem) return; //如果数据未发生变化则不作处理，避免无效的性能消耗

        if (slotPetItem != null)
        {
            gameDataManager.RemoveModifierManualRefresh(slotPetItem);
            slotPetItem.IsEquiped = false;
        }
        slotPetItem = newPetItem;
        // Reached with null only when the ID was unknown; the slot is then left empty.
        if (slotPetItem == null) return;

        //添加新的宠物数据
        gameDataManager.AddModifierManualRefresh(slotPetItem);
        slotPetItem.IsEquiped = true;
    }

    /// <summary>
    /// Keeps fragmentItemList and bagItemCollectList in step with the inventory's fragments on Add
    /// and Remove, and fires that fragment's count event for each entry.
    /// </summary>
    private void FragmentItems_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            FragmentItemModel tempItem = null;
            foreach (object temp in args.NewItems)
            {
                var keyvaluepair = (KeyValuePair<string, FragmentItem>)temp;
                if (fragmentItemDic.TryGetValue(keyvaluepair.Value.ItemID, out tempItem))
                {
                    tempItem.SetFragmentItemMsg(keyvaluepair.Value);
                    this.fragmentItemList.Add(tempItem);

                    this.bagItemCollectList.Add(tempItem);
                }
                // Fires for every added entry, even one with no catalog model, in which case
                // GetFragmentItemCount reports 0.
                this.FragmentEventInvoke(keyvaluepair.Value.ItemID);
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
            FragmentItemModel tempItem = null;
            foreach (object temp in args.OldItems)
            {
                var keyvaluepair = (KeyValuePair<string, FragmentItem>)temp;

                if (fragmentItemDic.TryGetValue(keyvaluepair.Value.ItemID, out tempItem))
                {
                    if (this.fragmentItemList.Contains(tempItem)){
                        this.fragmentItemList.Remove(tempItem);
                    }
                    if(this.bagItemCollectList.Contains(tempItem))
                    {
                        this.bagItemCollectList.Remove(tempItem);
                    }

                    // The message is reset before the event below, so listeners receive the count
                    // read after the removal.
                    tempItem.ResetFragmentItemMsg();
                }
                this.FragmentEventInvoke(keyvaluepair.Value.ItemID);
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Replace)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Move)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Reset)
        {
        }
    }

    /// <summary>
    /// Does nothing when no listener was ever registered for the ID; otherwise passes the count
    /// from GetFragmentItemCount.
    /// </summary>
    public void FragmentEventInvoke(string fragmentID)
    {
        if (this.fragmentEventDic.ContainsKey(fragmentID))
        {
            var fragmentCount = this.GetFragmentItemCount(fragmentID);
            this.fragmentEventDic[fragmentID].Invoke(fragmentCount);
        }
    }

    /// <summary>
    /// Drops every listener and the entry itself; a later AddFragmentEventInvoke creates a fresh
    /// event.
    /// </summary>
    public void RemoveFragmentEventInvoke(string fragmentID)
    {
        if (this.fragmentEventDic.ContainsKey(fragmentID))
        {
            this.fragmentEventDic[fragmentID].RemoveAllListeners();
            this.fragmentEventDic.Remove(fragmentID);
        }
    }

    /// <summary>
    /// Removes one callback but keeps the entry, even when no listeners remain.
    /// </summary>
    public void RemoveFragmentEventInvoke(string fragmentID, UnityAction<int> callback)
    {
        if (this.fragmentEventDic.ContainsKey(fragmentID))
        {
            this.fragmentEventDic[fragmentID].RemoveListener(callback);
        }
    }

    /// <summary>
    /// Creates the event on first use, so callers can subscribe before the fragment appears in the
    /// inventory.
    /// </summary>
    public void AddFragmentEventInvoke(string fragmentID, UnityAction<int> callback)
    {
        if (!this.fragmentEventDic.ContainsKey(fragmentID))
        {
            this.fragmentEventDic.Add(fragmentID, new IntUnityEvent());
        }
        this.fragmentEventDic[fragmentID].AddListener(callback);
    }

    /// <summary>
    /// Matches accessories by ItemID and adds owned ones to ownedAccessoryItemList; unknown IDs are
    /// skipped.
    /// </summary>
    private void AccesoryItems_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            AccessoryItemModel tempItem = null;
            foreach (object temp in args.NewItems)
            {
                var keyValuePair = (KeyValuePair<string, AccessoryItem>)temp;
                if (accessoryItemDic.TryGetValue(keyValuePair.Value.ItemID, out tempItem))
                {
                    tempItem.SetAccessoryItemMsg(keyValuePair.Value);
                    ownedAccessoryItemList.Add(tempItem);
                }
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Replace)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Move)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Reset)
        {
        }
    }

    /// <summary>
    /// Pick-up models are listed for every table row from the start, so this only attaches the
    /// inventory message to the model.
    /// </summary>
    private void PickUpItems_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            GamePickUpItemModel tempItem = null;
            foreach (object temp in args.NewItems)
            {
                var keyValuePair = (KeyValuePair<string, PickUpItem>)temp;
                if (shopPickUpItemDic.TryGetValue(keyValuePair.Value.ItemID, out tempItem))
                {
                    tempItem.SetPickUpItemMessage(keyValuePair.Value);
                }
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Replace)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Move)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Reset)
        {
        }
    }

    /// <summary>
    /// Every matched power-up gets its message, but only entries with a count above zero are listed
    /// as already owned.
    /// </summary>
    private void PowerUpItems_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            GameShopPowerUpItemModel tempItem = null;
            foreach (object temp in args.NewItems)
            {
                var keyValuePair = (KeyValuePair<string, PowerUpItem>)temp;
                if (powerUpItemDic.TryGetValue(keyValuePair.Value.ItemID, out tempItem))
                {
                    tempItem.SetPowerUpItemMessage(keyValuePair.Value);

                    if (keyValuePair.Value.Count > 0)
                    {
                        // This Add also feeds bagItemCollectList, through
                        // PowerUpAlreadHaveItemList_CollectionChanged.
                        powerUpAlreadHaveItemList.Add(tempItem);
                    }
                }
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Replace)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Move)
        {
        }
        else if (args.Action == NotifyCollectionChangedAction.Reset)
        {
        }
    }

    private void BagItemCollectList_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
        }
    }

    /// <summary>
    /// Relays adds and removes into bagItemCollectList; each item is cast to IBagItemCollect, so
    /// the list's models must implement it.
    /// </summary>
    private void PowerUpAlreadHaveItemList_CollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (object temp in args.NewItems)
            {
                IBagItemCollect tempItem = (IBagItemCollect)temp;
                bagItemCollectList.Add(tempItem);
            }
        }
        else if (args.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (object temp in args.OldItems)
            {
                IBagItemCollect tempItem = (IBagItemCollect)temp;
                if (this.bagItemCollectList.Contains(tempItem))
                {
                    this.bagItemCollectList.Remove(tempItem);
                }
            }
        }
    }

    /// <summary>
    /// Stops the mask that BuyShopItem started, whatever the result; on success it records
    /// analytics for the purchase.
    /// </summary>
    private void OnReplyBuyShopItemEvent(InventoryResult result, int id, string error)
    {
        if (InstanceManager.Instance != null && InstanceManager.Instance.mainMenu != null)
            InstanceManager.Instance.mainMenu.StopMaskTask();

        if (result == InventoryResult.Success)
        {
            var dataSet = GameDataSet.Instance;
            long goldBeforeBuy = PlayerCharacter.Instance.Gold;
            long diamondBeforeBuy = PlayerCharacter.Instance.Diamond;
            ShopItemData itemData = dataSet.GetShopItemData(id);

            if (itemData.Category == ShopCategory.PowerUp)
            {
                PowerUpItemData powerData = dataSet.GetPowerUpItemData(itemData.ItemRef.ItemID);
                // A power-up or package with no data row returns here, so no price is recorded for
                // it.
                if (powerData == null) return;
            }
            else if (itemData.Category == ShopCategory.Package)
            {
                PackageItemData purchaseData = dataSet.GetPackageItemData(itemData.ItemRef.ItemID);
                if (purchaseData == null) return;

                foreach (var rewardData in purchaseData.Data)
                {
                    if (rewardData.ItemType == ItemType.PowerUpItem)
                    {
                        PowerUpItemData powerData = dataSet.GetPowerUpItemData(rewardData.ItemID);
                    }
                    else if (rewardData.ItemType == ItemType.Currency)
                    {
                        CurrencyItemData currencyData = dataSet.GetCurrencyItemData(rewardData.ItemID);
                        if (currencyData.CurrencyType == CurrencyType.Diamond)
                        {
                            // The reward amount is the currency unit amount times the reward
                            // count. Example: 100 diamonds per unit times 3 units records 300 as a
                            // gain.
                            AnalyticsManager.Instance.SetCurrencyReward("BuyShopItem", currencyData.Amount * rewardData.Amount, "BuyShopItemSuccess", diamondBeforeBuy);
                            AnalyticsManager.Instance.CurrencyRecord("Diamond", currencyData.Amount * rewardData.Amount, diamondBeforeBuy, true);
                        }
                        if (currencyData.CurrencyType == CurrencyType.Gold)
                        {
                            AnalyticsManager.Instance.CurrencyRecord("Gold", currencyData.Amount * rewardData.Amount, goldBeforeBuy, true);
                        }
                    }
                }

            }
            // The purchase price is recorded with false, the opposite flag from the reward
            // records, and uses the currency balance read when the reply arrived.
            if (itemData.Currency == CurrencyType.Diamond)
            {
                AnalyticsManager.Instance.SetCurrencyReward("BuyShopItem", (double)itemData.Price, "BuyShopItemSuccess", diamondBeforeBuy);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", (double)itemData.Price, diamondBeforeBuy, false);
            }
            if (itemData.Currency == CurrencyType.Gold)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", (double)itemData.Price, goldBeforeBuy, false);
            }
        }
    }

    /// <summary>
    /// Only a successful upgrade has an effect here: it plays the upgrade sound; every other result
    /// does nothing.
    /// </summary>
    private void Instance_ReplyUpgradePickUpItemEvent(InventoryResult result)
    {
        switch (result)
        {
            case InventoryResult.Success:
                PlayUpgradeAudio();
                break;
            case InventoryResult.InvalidInstanceID:
                break;
            case InventoryResult.InvalidItemType:
                break;
            case InventoryResult.NotEnoughGold:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends the upgrade request for the pick-up's inventory item ID; the outcome arrives through
    /// Instance_ReplyUpgradePickUpItemEvent.
    /// </summary>
    private void UpgradePickUpItem(GamePickUpItemModel itemInfo)
    {
        if (itemInfo == null) return;

        if (ClientService.Instance != null)
        {
            ClientService.Instance.ServerService.UpgradePickUpItem(itemInfo.NestPickUpItemMessage.ItemID);
        }
    }

    public void BuyShopItem(GameShopItemModel shopItemModel)
    {
        if (shopItemModel == null)
        {
            return;
        }

        // Delegates by the model's ShopItemID.
        this.BuyShopItem(shopItemModel.ShopItemID);
    }

    public void BuyShopItem(int id)
    {
        // The pay sound plays before validation, so it is heard even for an unknown shop ID.
        PlayPayAudio();
        ShopItemData targetData = GameDataSet.Instance.GetShopItemData(id);
        if (targetData == null)
        {
            return;
        }

        // ClientService.Instance must exist here; the mask started next is stopped by
        // OnReplyBuyShopItemEvent.
        ClientService.Instance.ServerService.BuyShopItem(id);
        if (InstanceManager.Instance != null && InstanceManager.Instance.mainMenu != null)
            InstanceManager.Instance.mainMenu.StartMask();

        if (targetData.Category != ShopCategory.PowerUp) return;

        PowerUpItemData powerUpItemData = GameDataSet.Instance.GetPowerUpItemData(targetData.ItemRef.ItemID);
        if (powerUpItemData == null)
        {
            return;
        }
    }

    public void UsePowerUpItem(GameShopPowerUpItemModel powerUpItem, int amount)
    {
        // Rejects a null model and amounts below 1 before any request is sent.
        if (powerUpItem == null || amount < 1) return;
        ClientService.Instance.ServerService.UsePowerUpItem(powerUpItem.ItemID, amount);
    }

    public void UsePowerUpItem(GamePickUpItemModel pickUpItem, int amount)
    {
        if (pickUpItem == null || amount < 1) return;
        // Uses the pick-up's inventory message for the item ID, so the pick-up must already have
        // received one from an inventory push.
        ClientService.Instance.ServerService.UsePowerUpItem(pickUpItem.NestPickUpItemMessage.ItemID, amount);
    }

    /// <summary>
    /// Builds one pick-up model per pick-up table row, in both the list and the dictionary, and
    /// gives each model its commands.
    /// </summary>
    private void InitShopPickUpItemListData()
    {
        var dataSet = GameDataSet.Instance;
        GamePickUpItemModel model = null;
        foreach (KeyValuePair<string, PickUpItemData> temp in dataSet.pickUpItemDataDictionary)
        {
            model = new GamePickUpItemModel(temp.Value);
            shopPickUpItemList.Add(model);
            shopPickUpItemDic.Add(temp.Key, model);

            // The lambdas must capture this per-iteration local: model is declared outside the
            // loop, so capturing it would make every command act on the last row.
            var currentItem = model;

            // For pick-ups the buy command sends an upgrade request rather than a purchase.
            model.BuyCommand = new RelayCommand(() => { UpgradePickUpItem(currentItem); },null);

            // Flips the model's detail flag each time it is executed.
            model.ClickEnableDetail = new RelayCommand(() => { currentItem.EnableDetail = !(currentItem.EnableDetail); },null);
        }
    }

    //道具初始化盘数据
    private void InitPowerUpItemListData()
    {
        // Scans the shop table and builds a power-up model for each PowerUp entry of the normal
        // shop that has a power-up data row, keyed by item ID and carrying the shop ID.
        var dataSet = GameDataSet.Instance;
        var targetDictionary = dataSet.shopItemDataDictionary;

        GameShopPowerUpItemModel model = null;
        PowerUpItemData data = null;
        foreach (KeyValuePair<int, ShopItemData> temp in targetDictionary)
        {
            if (temp.Value.Category != ShopCategory.PowerUp)
            {
                continue;
            }

            // Only normal-shop power-ups get a model; other shop types for the same item are
            // skipped, so each item ID is added once here as long as one normal-shop entry exists for it.
            if (temp.Value.Type != ShopType.NormalShop)
                continue;

            // Shop entries with no power-up data row get no model.
            if (!dataSet.powerUpItemDataDictionary.TryGetValue(temp.Value.ItemRef.ItemID, out data))
            {
                continue;
            }
            model = new GameShopPowerUpItemModel(temp.Key, temp.Value, data);
            powerUpItemList.Add(model);
            powerUpItemDic.Add(temp.Value.ItemRef.ItemID, model);

            var currentItem = model;

            // The model is bought through its shop ID, so the command goes through
            // BuyShopItem(int) and its mask and sound.
            model.BuyCommand = new RelayCommand(() => { BuyShopItem((GameShopItemModel)currentItem); },null);

            model.ClickEnableDetail = new RelayCommand(() => { currentItem.EnableDetail = !(currentItem.EnableDetail); },null);
        }
    }

    //礼包初始化盘数据
    private void InitShopPackageData()
    {
        // Builds one package model per Package shop entry, then attaches buy commands in a second
        // pass over the finished list.
        var dataSet = GameDataSet.Instance;
        var targetDictionary = dataSet.shopItemDataDictionary;

        PackageItemData packageData = null;
        GamePackageItemModel model = null;
        foreach (KeyValuePair<int, ShopItemData> temp in targetDictionary)
        {
            if (temp.Value.Category != ShopCategory.Package)
            {
                continue;
            }
            // The package data is passed on even if the lookup returns nothing.
            packageData = dataSet.GetPackageItemData(temp.Value.ItemRef.ItemID);
            model = new GamePackageItemModel(temp.Key, temp.Value, packageData);
            packageItemList.Add(model);

            packageItemDic.Add(model.ItemCategory, model);
        }


        foreach (var temp in packageItemList)
        {
            var currentItem = temp;
            // currentItem is copied per iteration so that each command buys its own package.
            temp.BuyCommand = new RelayCommand(() => { BuyShopItem(currentItem); },null);
        }
    }

    //角色相关数据初始化
    private void SetCharacterItemListData()
    {
        // One model per character row, stored in both the list and the dictionary under the row
        // key; inventory matching later uses ItemID against these keys.
        var dictionary = GameDataSet.Instance.characterItemDataDictionary;

        CharacterItemModel temp = null;
        foreach (KeyValuePair<string, CharacterItemData> info in dictionary)
        {
            temp = new CharacterItemModel(info.Value);
            this.characterItemList.Add(temp);
            this.characterItemDic.Add(info.Key, temp);
        }
    }

    //武器相关数据初始化
    private void SetWeaponItemListData()
    {
        // Same construction as characters, for weapons.
        var dictionary = GameDataSet.Instance.WeaponItemDataDictionary;

        WeaponItemModel temp = null;
        foreach (KeyValuePair<string, WeaponItemData> info in dictionary)
        {
            temp = new WeaponItemModel(info.Value);
            this.weaponItemList.Add(temp);
            this.weaponItemDic.Add(info.Key, temp);
        }
    }

    //宠物相关数据初始化
    private void SetPetItemModelListData()
    {
        // Same construction as characters, for pets.
        var dictionary = GameDataSet.Instance.petItemDataDictionary;

        PetItemModel temp = null;
        foreach (KeyValuePair<string, PetItemData> info in dictionary)
        {
            temp = new PetItemModel(info.Value);
            this.petItemList.Add(temp);
            this.petItemDic.Add(info.Key, temp);
        }
    }

    //碎片相关数据初始化
    private void SetFragmentModelDicData()
    {
        // Fragments go only into the dictionary; the list is filled from the inventory.
        var dictionary = GameDataSet.Instance.fragmentItemDataDictionary;
        FragmentItemModel temp = null;
        foreach (KeyValuePair<string, FragmentItemData> info in dictionary)
        {
            temp = new FragmentItemModel(info.Value);
            this.fragmentItemDic.Add(info.Key, temp);
        }
    }

    /// <summary>
    /// 装备相关数据初始化
    /// </summary>
    private void SetAccessoryModelDicData()
    {
        // Accessories go only into the dictionary; owned ones are listed when the inventory
        // reports them.
        var dictionary = GameDataSet.Instance.accessoryDictionary;
        foreach (var info in dictionary)
        {
            var model = new AccessoryItemModel(info.Value);
            this.accessoryItemDic.Add(info.Key, model);
        }
    }

    /// <summary>
    /// Returns 0 for an ID with no fragment row; otherwise the model's FragmentCount.
    /// </summary>
    public int GetFragmentItemCount(string itemID)
    {
        if (!this.fragmentItemDic.ContainsKey(itemID))
        {
            return 0;
        }
        return this.fragmentItemDic[itemID].FragmentCount;
    }

    /// <summary>
    /// Returns 0 for an ID with no accessory row; otherwise the model's CurrentCount.
    /// </summary>
    public int GetAccessoryItemCount(string itemID)
    {
        if (!this.accessoryItemDic.ContainsKey(itemID))
        {
            return 0;
        }
        return this.accessoryItemDic[itemID].CurrentCount;
    }

    /// <summary>
    /// Returns null for an ID with no fragment row.
    /// </summary>
    public FragmentItem GetFragmentMessage(string itemID)
    {
        if (!this.fragmentItemDic.ContainsKey(itemID))
        {
            return null;
        }
        return this.fragmentItemDic[itemID].NestFragmentMsg;
    }

    /// <summary>
    /// Sums the combat power of the current character, the weapon (base plus evolve), both pets and
    /// the four accessory slots. Example: 1000 + (300 + 50) + 200 + 120 = 1670 with one pet and one
    /// accessory. A current character is required.
    /// </summary>
    public void UpdateFighting()
    {
        this.totalFighting = currentCharacterItem.FightingCapacity;

        if (currentWeaponItem != null)
        {
            this.totalFighting += (currentWeaponItem.FightingCapacity + currentWeaponItem.EvolveFightingCapacity);
        }

        if (currentPetItem != null)
        {
            this.totalFighting += currentPetItem.FightingCapacity;
        }

        if (currentSecondPetItem != null)
        {
            this.totalFighting += currentSecondPetItem.FightingCapacity;
        }

        if (fashionAccessoryItem != null)
        {
            this.totalFighting += fashionAccessoryItem.FightingCapacity;
        }

        if (headAccessoryItem != null)
        {
            this.totalFighting += headAccessoryItem.FightingCapacity;
        }

        if (backAccessoryItem != null)
        {
            this.totalFighting += backAccessoryItem.FightingCapacity;
        }

        if (shoesAccessoryItem != null)
        {
            this.totalFighting += shoesAccessoryItem.FightingCapacity;
        }

        // The toast is shown only while InstanceManager exists; the property change and the event
        // below fire either way.
        if (InstanceManager.Instance)
        {
            InstanceManager.Instance.toast.ShowFighting(totalFighting);
        }

        // Bindings are notified before the FightingChanged event handlers run.
        this.NotifyPropertyChanged("TotalFighting");

        if (this.FightingChanged != null)
            this.FightingChanged((long)totalFighting);
    }

    // Interface methods
#region IDataModifier
    public void Modify(GameDataSourceModel sourceModel)
    {
    }
#endregion

    /// <summary>
    /// 支付道具声音
    /// </summary>
    private void PlayPayAudio()
    {
        // Both audio helpers do nothing when GameAudioManager has no instance.
        if (GameAudioManager.GetInstance()){
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayUpgradeAudio()
    {
        if (GameAudioManager.GetInstance()){
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Upgrade);
        }
    }

    // Nested classes define
#region Nested classes define
    private class Nested
    {
        // Methods define
        static Nested()
        {
        }

        // Constructors
        public Nested()
        {
        }

        // Properties define
        internal static readonly BagManager instance = new BagManager();
    }
#endregion
}
