// Replacement of Lidgren's NetPeerConfiguration: the application identifier a peer is made with.
namespace Lidgren.Network
{
    public sealed class NetPeerConfiguration
    {
        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier;
        }

        public string AppIdentifier { get; private set; }
    }
}
