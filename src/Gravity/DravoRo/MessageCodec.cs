using System.Security.Cryptography;
using System.Text;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    /// <summary>
    /// The encoding step of every outgoing message: once the payload is complete, each byte is
    /// XORed in place with a key drawn from the client's application identifier.
    /// </summary>
    public class MessageCodec
    {
        private readonly byte[] key;

        public MessageCodec(NetClient client)
        {
            this.key = SHA256.HashData(Encoding.UTF8.GetBytes(client.Configuration.AppIdentifier));
        }

        public void EncodeMessage(NetOutgoingMessage msg)
        {
            byte[] data = msg.Data;
            for (int i = 0; i < msg.LengthBytes; i++)
            {
                data[i] ^= key[i % key.Length];
            }
        }
    }
}
