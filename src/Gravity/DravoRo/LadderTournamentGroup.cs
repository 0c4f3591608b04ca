/*
 * Orders ladder groups from Bronze5 (0) to Ace (30), five per tier, with the group number falling
 * as the value rises.
 */
namespace Gravity.DravoRo
{
    public enum LadderTournamentGroup
    {
        /// <summary>
        /// A tiered group's value is its tier index times five, plus five minus its number. For
        /// example, Gold2 is 2 * 5 + 3 = 13, and Master1 is 5 * 5 + 4 = 29.
        /// </summary>
        Bronze5, Bronze4, Bronze3, Bronze2, Bronze1,
        Silver5, Silver4, Silver3, Silver2, Silver1,
        Gold5, Gold4, Gold3, Gold2, Gold1,
        Platinum5, Platinum4, Platinum3, Platinum2, Platinum1,
        Diamond5, Diamond4, Diamond3, Diamond2, Diamond1,
        Master5, Master4, Master3, Master2, Master1,
        Ace,
    }
}
