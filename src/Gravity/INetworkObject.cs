namespace Gravity
{
    /// <summary>
    /// Marks the item messages an inventory hands out by item id (Inventory.GetItem).
    /// </summary>
    public interface INetworkObject
    {
    }
}
