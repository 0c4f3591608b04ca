// Replacement of Lidgren's NetIncomingMessage: a buffer received from the remote peer.
namespace Lidgren.Network
{
    public sealed class NetIncomingMessage : NetBuffer
    {
        internal NetIncomingMessage()
        {
        }
    }
}
