/// <summary>
/// Lists eight character slots: head, body, feet, hat, bag, three Weapon-prefixed slots.
/// </summary>
public enum CharacterElementType
{
    Head,

    Body,

    Feet,

    Hat,

    Bag,

    WeaponSR,

    WeaponSL,

    WeaponDR,
}
