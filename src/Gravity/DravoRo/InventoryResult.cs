/*
 * Lists the outcome codes of inventory replies by position. Success is 0, so a default or unset
 * InventoryResult reads as success, and the failures run from InvalidInstanceID (1) to
 * PurchaseCanceled (18).
 */
namespace Gravity.DravoRo
{
    [Gravity.ExcelSerializer.IgnoreEnumValidation]
    public enum InventoryResult
    {
        Success,
        InvalidInstanceID,
        InvalidItemType,
        InvalidItemID,
        InvalidAmount,
        InvalidPayment,
        InvalidWeaponID,
        InvalidFragmentID,
        NotEnoughGold,
        NotEnoughRuble,
        NotEnoughFragment,
        NeedStarUpgrade,
        AlreadyBought,
        ReachItemMaxCount,
        ReachMaxLevel,
        ReachMaxStarLevel,
        NeedOnline,
        PurchaseFailed,
        PurchaseCanceled,
    }
}
