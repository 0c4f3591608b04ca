/*
 * Groups KPIs into ten categories numbered from Game (0) to Player (9).
 */
namespace Gravity.DravoRo
{
    public enum KPICategory
    {
        Game,
        Level,
        Character,
        Pet,
        Weapon,
        Equipment,
        Fragment,
        Gachabox,
        Shop,
        Player,
    }
}
