/*
 * Messages write and read themselves through a Lidgren NetBuffer, and the delegate handles
 * incoming messages.
 */
using Lidgren.Network;

namespace Gravity
{
    public interface IMessage
    {
        void Deserialize(NetBuffer buffer);
        void Serialize(NetBuffer buffer);
    }

    public delegate void NetworkMessageDelegate(NetIncomingMessage netMsg);
}
