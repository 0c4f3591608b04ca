namespace Gravity
{
    /// <summary>
    /// Property ids of Inventory, used as its dirty-flag bit indices, in the order the inventory
    /// message writes its collections.
    /// </summary>
    public enum InventoryProperty
    {
        PowerUpItems = 0,
        PickUpItems = 1,
        CharacterItems = 2,
        WeaponItems = 3,
        PetItems = 4,
        FragmentItems = 5,
        AccessoryItems = 6,
    }
}
