/*
 * Gives item view models a common shape and a way to look up how many of an item the player holds.
 * The virtual ItemType, ItemID, IconName and Name return defaults and ignore writes unless a
 * subclass overrides them. ItemCount switches on the model's type and ID and reads the matching
 * store: player gold or diamonds for currency, and BagManager for power-ups, fragments and
 * accessories. GetItemCount runs the same lookup for an explicit type and ID without needing an
 * instance.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;

public class BaseItemModel : BindableObject
{

    /// <summary>
    /// Defaults to ItemType.None, and the setter discards its value. A model that does not override
    /// this reaches the default branch of ItemCount and counts 0.
    /// </summary>
    public virtual ItemType ItemType
    {
        set
        {
        }
        get
        {
            return ItemType.None;
        }
    }

    public virtual string ItemID
    {
        set
        {

        }
        get
        {
            return string.Empty;
        }
    }
    public virtual string IconName
    {
        set
        {

        }
        get
        {
            return string.Empty;
        }
    }
    public virtual string Name
    {
        set
        {

        }
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 取得物品的数量
    /// </summary>
    /// <returns></returns>
    public int ItemCount()
    {
        GameStateManager gameSate = GameStateManager.Instance;
        BagManager bagManager = BagManager.Instance;
        int currentCount = 0;
        // Dispatches on this model's own type and ID. Any type whose case has no body, such as
        // Heart, Weapon or Package, leaves the count at 0.
        switch (this.ItemType)
        {
            case ItemType.Currency:
                // Currency counts come from the player's balances. The currency data decides
                // whether Gold or Diamond is read, and a missing entry or any other currency type
                // yields 0.
                CurrencyItemData currencyItemData = GameDataSet.Instance.GetCurrencyItemData(this.ItemID);
                if (currencyItemData != null)
                {
                    CurrencyType currencyType = currencyItemData.CurrencyType;
                    PlayerCharacter pc = PlayerCharacter.Instance;
                    switch (currencyType)
                    {
                        case Gravity.DravoRo.CurrencyType.Gold:
                            currentCount = (int)pc.Gold;
                            break;
                        case Gravity.DravoRo.CurrencyType.Diamond:
                            currentCount = (int)pc.Diamond;
                            break;
                        default:
                            currentCount = 0;
                            break;
                    }
                }
                break;
            case ItemType.Heart:
                break;
            case ItemType.Character:
                break;
            case ItemType.PowerUpItem:
                GameShopPowerUpItemModel powerUpItem;
                // Power-ups are looked up by ID in the bag's dictionary; an ID the bag lacks
                // yields 0 rather than an error.
                if (bagManager.PowerUpItemDic.TryGetValue(this.ItemID, out powerUpItem))
                {
                    currentCount = powerUpItem.Count;
                }
                break;
            case ItemType.PickUpItem:
                currentCount = 0;
                break;
            case ItemType.Weapon:
                break;
            case ItemType.Pet:
                break;
            case ItemType.Fragment:
                // Fragment and accessory counts are delegated to BagManager by item ID.
                currentCount = bagManager.GetFragmentItemCount(this.ItemID);
                break;
            case ItemType.Accessory:
                currentCount = bagManager.GetAccessoryItemCount(this.ItemID);
                break;
            case ItemType.Gachabox:
                break;
            case ItemType.Package:
                break;
            case ItemType.FeatureUnlock:
                break;
            case ItemType.SpecialItem:
                break;
            default:
                break;
        }
        return currentCount;
    }

    /// <summary>
    /// 取得物品数量
    /// </summary>
    /// <param name="itemType"></param>
    /// <param name="itemID"></param>
    /// <returns></returns>
    public static int GetItemCount(ItemType itemType, string itemID)
    {
        // Same lookup as ItemCount, but with the type and ID passed in, so it works for items that
        // have no model object. The two switches have to be kept in step when a type is added.
        GameStateManager gameSate = GameStateManager.Instance;
        BagManager bagManager = BagManager.Instance;
        int currentCount = 0;
        // For example, GetItemCount(ItemType.Fragment, id) returns BagManager's fragment count for
        // id, while ItemType.Weapon returns 0 whatever the ID.
        switch (itemType)
        {
            case ItemType.Currency:
                CurrencyItemData currencyItemData = GameDataSet.Instance.GetCurrencyItemData(itemID);
                if (currencyItemData != null)
                {
                    CurrencyType currencyType = currencyItemData.CurrencyType;
                    PlayerCharacter pc = PlayerCharacter.Instance;
                    switch (currencyType)
                    {
                        case Gravity.DravoRo.CurrencyType.Gold:
                            currentCount = (int)pc.Gold;
                            break;
                        case Gravity.DravoRo.CurrencyType.Diamond:
                            currentCount = (int)pc.Diamond;
                            break;
                        default:
                            currentCount = 0;
                            break;
                    }
                }
                break;
            case ItemType.Heart:
                break;
            case ItemType.Character:
                break;
            case ItemType.PowerUpItem:
                GameShopPowerUpItemModel powerUpItem;
                if (bagManager.PowerUpItemDic.TryGetValue(itemID, out powerUpItem))
                {
                    currentCount = powerUpItem.Count;
                }
                break;
            case ItemType.PickUpItem:
                currentCount = 0;
                break;
            case ItemType.Weapon:
                break;
            case ItemType.Pet:
                break;
            case ItemType.Fragment:
                currentCount = bagManager.GetFragmentItemCount(itemID);
                break;
            case ItemType.Gachabox:
                break;
            case ItemType.Package:
                break;
            case ItemType.FeatureUnlock:
                break;
            case ItemType.SpecialItem:
                break;
            case ItemType.Accessory:
                currentCount = bagManager.GetAccessoryItemCount(itemID);
                break;
            default:
                break;
        }
        return currentCount;
    }
}
