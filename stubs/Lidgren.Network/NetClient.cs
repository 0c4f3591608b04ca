// Replacement of Lidgren's NetClient. It carries no transport: the game's remote server is not
// rebuilt, so there is none to connect to. Connect leaves the client unconnected, ReadMessage has
// nothing to hand back and SendMessage answers FailedNotConnected. CreateMessage gives a working
// buffer, which the offline server also uses to push its data to the screens.
namespace Lidgren.Network
{
    public class NetClient
    {
        public NetClient(NetPeerConfiguration config)
        {
            Configuration = config;
        }

        public NetPeerConfiguration Configuration { get; private set; }

        public void Start()
        {
        }

        public void Connect(string host, int port)
        {
        }

        public NetIncomingMessage ReadMessage()
        {
            return null;
        }

        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage();
        }

        public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
        {
            return NetSendResult.FailedNotConnected;
        }

        public void Shutdown(string bye)
        {
        }
    }
}
