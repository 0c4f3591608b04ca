// Replacement of Lidgren's NetSendResult: what SendMessage answers. With no server to reach, the
// replacement only ever answers FailedNotConnected.
namespace Lidgren.Network
{
    public enum NetSendResult
    {
        FailedNotConnected = 0,
    }
}
