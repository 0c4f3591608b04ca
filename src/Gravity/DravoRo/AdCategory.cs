/*
 * Ad reward categories numbered 0 to 8; None is 0, so an unset value means no category.
 */
namespace Gravity.DravoRo
{

    public enum AdCategory
    {
        None = 0,
        FreeHeart = 1,
        FreeGold = 2,
        FreeRevive = 3,
        FreeAdvancedGachabox = 4,
        ClearLevelFailed = 5,
        CutdownEndlessBoxCountdown = 6,
        NewPlayer = 7,
        BackGame = 8,
    }
}
