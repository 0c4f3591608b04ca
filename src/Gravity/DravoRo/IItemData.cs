/*
 * Identifies an item by its ItemType, whose None is 0, and by its string ItemID.
 */
namespace Gravity.DravoRo
{
    public interface IItemData
    {
        ItemType ItemType { get; }
        string ItemID { get; }
    }
}
