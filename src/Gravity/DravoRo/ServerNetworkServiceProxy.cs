/*
 * Turns client-side service calls into Lidgren messages for the game server. Each request method
 * creates an outgoing message from the shared NetClient, writes a ushort code first and then its
 * arguments in a fixed order, and passes it to SendMessage. SendMessage runs the MessageCodec over
 * the message and only then hands it to the client, always with ReliableOrdered delivery, so
 * requests reach the connection in the order they were called. PlatformInfo, the tournament end
 * message and ServiceMailMessage go out through WriteObject rather than as separate field writes.
 */
using Gravity.DravoRo.DevTools;
using Lidgren.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gravity.DravoRo
{
    // 服务器网络服务代理
    public class ServerNetworkServiceProxy : IServerNetworkService
    {
        /// <summary>
        /// Logger for this class, named after the declaring type, which is found by reflection
        /// during static initialization.
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The connection that every message is created from and sent through; the caller supplies
        /// it.
        /// </summary>
        private NetClient client;
        private MessageCodec messageEncoder;
        
        public ServerNetworkServiceProxy(NetClient client)
        {
            this.client = client;

            // The codec gets the same client that creates and sends the messages.
            this.messageEncoder = new MessageCodec(client);
        }

        #region IServerNetworkService implementation

        public void CreateAccount(string deviceID)
        {
            var message = this.CreateMessage();
            // Every request starts with its own ushort code; the device ID string comes after it,
            // so adding fields means both sides must change their read order.
            message.Write((ushort)3795);
            message.Write(deviceID);

            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void Login(string username, string password)
        {
            var message = this.CreateMessage();
            // Username and then password are written as two strings, and the reader has to take
            // them in this same order.
            message.Write((ushort)47378);
            message.Write(username);
            message.Write(password);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void Logout()
        {
            var message = this.CreateMessage();
            // Requests with no arguments, like this one, consist of the code alone.
            message.Write((ushort)56275);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetServerVersion()
        {
            var message = this.CreateMessage();
            message.Write((ushort)8152);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetUsername(string username)
        {
            var message = this.CreateMessage();
            message.Write((ushort)24157);
            message.Write(username);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetUserIcon(string icon)
        {
            var message = this.CreateMessage();
            message.Write((ushort)36278);
            message.Write(icon);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetPlayerLevel(int level)
        {
            var message = this.CreateMessage();
            message.Write((ushort)27444);
            message.Write(level);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetDeviceToken(string deviceToken)
        {
            var message = this.CreateMessage();
            message.Write((ushort)29208);
            message.Write(deviceToken);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetPlatformInfo(PlatformInfo info)
        {
            var message = this.CreateMessage();
            message.Write((ushort)5729);
            // WriteObject writes the whole PlatformInfo after the code instead of writing its
            // fields one by one.
            message.WriteObject(info);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetAccountData()
        {
            var message = this.CreateMessage();
            message.Write((ushort)49181);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        #region GameState
        public void GetGameStateData()
        {
            var message = this.CreateMessage();
            message.Write((ushort)49799);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }
        #endregion

        public void GetMailboxData()
        {
            var message = this.CreateMessage();
            message.Write((ushort)16075);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetSocialData()
        {
            var message = this.CreateMessage();
            message.Write((ushort)50008);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        #region Mailbox

        public void ReadMail(int mailID)
        {
            var message = this.CreateMessage();
            message.Write((ushort)38304);
            // The mail ID follows the code as an Int32.
            message.Write(mailID);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void ClaimMailReward(int mailID)
        {
            var message = this.CreateMessage();
            message.Write((ushort)11975);
            message.Write(mailID);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }
        #endregion

        #region LadderTournament
        public void StartLadderTournament()
        {
            var message = this.CreateMessage();
            message.Write((ushort)13395);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void EndLadderTournament(LadderTournamentEndMessage message)
        {
            var msg = this.CreateMessage();
            msg.Write((ushort)18742);
            // The local is named msg because the parameter already uses the name message.
            msg.WriteObject(message);
            this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetLadderRank()
        {
            var message = this.CreateMessage();
            message.Write((ushort)35230);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetLadderLeaderboard(LadderTournamentGroup group, long start, long end)
        {
            var message = this.CreateMessage();
            message.Write((ushort)16623);
            // The group enum goes out as an Int32, followed by start and end as 64-bit values.
            message.Write((int)group);
            message.Write(start);
            message.Write(end);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }
        #endregion

        #region Noticeboard

        public void GetNoticeboard()
        {
            var message = this.CreateMessage();
            message.Write((ushort)3955);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        #endregion

        #region Gift

        public void RedeemGift(string code)
        {
            var message = this.CreateMessage();
            message.Write((ushort)5964);
            // The gift code is written as a single string after the code.
            message.Write(code);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }

        #endregion

        #region ClientService
        public void SendServiceMail(ServiceMailMessage mail)
        {
            var message = this.CreateMessage();
            message.Write((ushort)11426);
            message.WriteObject(mail);
            this.SendMessage(message, NetDeliveryMethod.ReliableOrdered);
        }
        #endregion
        #endregion

        #region Message
        /// <summary>
        /// Messages made here still need to pass through SendMessage so that the codec runs on
        /// them.
        /// </summary>
        public NetOutgoingMessage CreateMessage()
        {
            return this.client.CreateMessage();
        }

        public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
        {
            // Encoding must come before client.SendMessage, because Lidgren takes over the message
            // once it is sent.
            this.messageEncoder.EncodeMessage(msg);

            // The NetSendResult is returned to the caller, but the request methods above discard
            // it.
            return this.client.SendMessage(msg, method);
        } 
        #endregion
    }
}
