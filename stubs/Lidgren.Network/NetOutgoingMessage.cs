// Replacement of Lidgren's NetOutgoingMessage: a buffer made by NetClient.CreateMessage to be sent.
namespace Lidgren.Network
{
    public sealed class NetOutgoingMessage : NetBuffer
    {
        internal NetOutgoingMessage()
        {
        }
    }
}
