/*
 * Classifies items, with None at 0 as the default and Accessory at 13.
 */
namespace Gravity.DravoRo
{
    public enum ItemType
    {
        None,
        Currency,
        Heart,
        Character,
        PowerUpItem,
        PickUpItem,
        Weapon,
        Pet,
        Fragment,
        Gachabox,
        Package,
        FeatureUnlock,
        SpecialItem,
        Accessory
    }
}
