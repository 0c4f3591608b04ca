// Replacement of Lidgren's NetDeliveryMethod: the one method the game sends with.
namespace Lidgren.Network
{
    public enum NetDeliveryMethod : byte
    {
        ReliableOrdered = 67,
    }
}
