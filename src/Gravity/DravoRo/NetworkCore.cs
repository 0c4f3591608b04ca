using System.Reflection;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Owns the game's one network client and the table of message handlers. The client is
    /// started when the core is first used; GetMessage hands each received message to the handler
    /// registered for its leading ushort id.
    /// </summary>
    public class NetworkCore
    {
        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static NetworkCore Instance
        {
            get { return Nested.instance; }
        }

        private class Nested
        {
            static Nested() { }
            internal static readonly NetworkCore instance = new NetworkCore();
        }

        private NetworkCore()
        {
            this.Handlers = new NetworkMessageHandlers();
            this.Client = new NetClient(new NetPeerConfiguration("DravoRo"));
            this.Client.Start();
        }

        public NetClient Client { get; private set; }

        public NetworkMessageHandlers Handlers { get; private set; }

        /// <summary>
        /// Drains every message received since the last call.
        /// </summary>
        public void GetMessage()
        {
            NetIncomingMessage msg;
            while ((msg = this.Client.ReadMessage()) != null)
            {
                ushort msgType = msg.ReadUInt16();
                NetworkMessageDelegate handler = this.Handlers.GetHandler(msgType);
                if (handler == null)
                {
                    logger.Warn("No handler for message {0}", msgType);
                    continue;
                }
                handler(msg);
            }
        }

        public void Shutdown()
        {
            this.Client.Shutdown("Shutdown");
        }
    }
}
