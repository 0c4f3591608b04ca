/*
 * Turns messages from the remote game server into C# events. The private constructor fills a
 * NetworkMessageHandlers table with one handler per ClientNetworkServiceMsgType id, and incoming
 * messages are routed through that table to the matching private handler. Reply handlers read a
 * result code, sometimes followed by a string, number or object, and raise the matching event. The
 * handlers for account, game state, mailbox and social data pass the raw message to their
 * subscribers without decoding it. Every handler reads its payload before checking for
 * subscribers, and raises nothing when none are attached.
 */
namespace Gravity.DravoRo
{
    using System;

    using Lidgren.Network;

    /// <summary>
    /// Event hub for the replies and pushes of the remote game server, as ClientService is for the
    /// game's own: each ClientNetworkServiceMsgType id maps to one private handler, which reads the
    /// payload in wire order and raises the event of the IClientNetworkService member of that name.
    /// </summary>
    public class ClientNetworkService
    {
        /// <summary>
        /// Filled once by the constructor; LocalServer adds it to NetworkCore's table.
        /// </summary>
        internal NetworkMessageHandlers handlers;

        #region Event
        /// <summary>
        /// Each event carries the values its handler decoded, in wire order; with no subscribers
        /// the values are still read, then discarded.
        /// </summary>
        public event Action<AccountResult, string> ReplyCreateAccountEvent;
        public event Action<LoginResult> ReplyLoginEvent;
        public event Action<LoginResult> ReplyLogoutEvent;
        public event Action<int> ReplyGetServerVersionEvent;
        public event Action<AccountResult> ReplySetUsernameEvent;
        public event Action<AccountResult> ReplySetUserIconEvent;
        public event Action<GameStateResult> ReplySetPlayerLevelEvent;
        public event Action<AccountResult> ReplySetDeviceTokenEvent;
        public event Action<AccountResult> ReplySetPlatformInfoEvent;
        /// <summary>
        /// These four events hand over the incoming message itself, typed as its NetBuffer base.
        /// All subscribers share it and its read position, so each read one subscriber makes moves
        /// the position for the next.
        /// </summary>
        public event Action<NetBuffer> PushAccountDataEvent;
        public event Action<NetBuffer> PushGameStateDataEvent;
        public event Action<NetBuffer> PushMailboxDataEvent;
        public event Action<NetBuffer> PushSocialDataEvent;
        /// <summary>
        /// PushSystemEvent is the only push whose payload is decoded in this class.
        /// </summary>
        public event Action<SystemEventMessage> PushSystemEventEvent;
        public event Action<MailResult, int> ReplyReadMailEvent;
        public event Action<MailResult, RewardReplyMessage> ReplyClaimMailRewardEvent;
        public event Action<LadderTournamentResult, string> ReplyStartLadderTournamentEvent;
        public event Action<LadderTournamentResult> ReplyEndLadderTournamentEvent;
        public event Action<long> ReplyGetLadderRankEvent;
        public event Action<RankResult, LeaderboardReplyMessage> ReplyGetLadderLeaderboardEvent;
        public event Action<NoticeboardMessage> ReplyGetNoticeboardEvent;
        public event Action<GiftResult, RewardReplyMessage> ReplyRedeemGiftEvent;
        /// <summary>
        /// Raised with no arguments, because the reset message carries nothing this class reads.
        /// </summary>
        public event Action ResetDailyMissionEvent;
        public event Action<ServiceMailResult> ReplySendServiceMailEvent;
        #endregion

        /// <summary>
        /// The proxy that sends requests to the remote server; set by LocalServer.
        /// </summary>
        public IServerNetworkService ServerService { get; set; }

        /// <summary>
        /// Reading Instance is what builds the singleton and its handler table; nothing is
        /// registered until then.
        /// </summary>
        public static ClientNetworkService Instance
        {
            get { return Nested.instance; }
        }

        private ClientNetworkService()
        {
            // handlers must exist before RegisterHandlers runs, since every registration writes
            // into it.
            this.handlers = new NetworkMessageHandlers();
            this.RegisterHandlers();
        }

        private class Nested
        {
            /// <summary>
            /// The explicit static constructor keeps the type from being marked beforefieldinit, so
            /// instance is created on the first read of Instance rather than at an earlier moment
            /// the runtime chooses.
            /// </summary>
            static Nested() { }
            internal static readonly ClientNetworkService instance = new ClientNetworkService();
        }

        private void RegisterHandler(ClientNetworkServiceMsgType msgType, NetworkMessageDelegate handler)
        {
            // The table is keyed by ushort, so the enum value is narrowed to 16 bits; the id the
            // server sends for a message type has to equal this number.
            handlers.RegisterHandler((ushort)msgType, handler);
        }

        private void RegisterHandlers()
        {
            // Twenty-four registrations, one per event; a message type left out of this list would
            // never reach its event.
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyCreateAccount, this.ReplyCreateAccount);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyLogin, this.ReplyLogin);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyLogout, this.ReplyLogout);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyGetServerVersion, this.ReplyGetServerVersion);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplySetUsername, this.ReplySetUsername);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplySetUserIcon, this.ReplySetUserIcon);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplySetPlayerLevel, this.ReplySetPlayerLevel);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplySetDeviceToken, this.ReplySetDeviceToken);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplySetPlatformInfo, this.ReplySetPlatformInfo);
            // The four pushes are not decoded here: the buffer goes to the subscribers, who read
            // the account, game state, mailbox and social layouts themselves.
            this.RegisterHandler(ClientNetworkServiceMsgType.PushAccountData, this.PushAccountData);
            this.RegisterHandler(ClientNetworkServiceMsgType.PushGameStateData, this.PushGameStateData);
            this.RegisterHandler(ClientNetworkServiceMsgType.PushMailboxData, this.PushMailboxData);
            this.RegisterHandler(ClientNetworkServiceMsgType.PushSocialData, this.PushSocialData);
            this.RegisterHandler(ClientNetworkServiceMsgType.PushSystemEvent, this.PushSystemEvent);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyReadMail, this.ReplyReadMail);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyClaimMailReward, this.ReplyClaimMailReward);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyStartLadderTournament, this.ReplyStartLadderTournament);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyEndLadderTournament, this.ReplyEndLadderTournament);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyGetLadderRank, this.ReplyGetLadderRank);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyGetLadderLeaderboard, this.ReplyGetLadderLeaderboard);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyGetNoticeboard, this.ReplyGetNoticeboard);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplyRedeemGift, this.ReplyRedeemGift);
            this.RegisterHandler(ClientNetworkServiceMsgType.ResetDailyMission, this.ResetDailyMission);
            this.RegisterHandler(ClientNetworkServiceMsgType.ReplySendServiceMail, this.ReplySendServiceMail);
        }

        #region NetworkHandle
        /// <summary>
        /// Handlers receive the whole incoming message but read only its payload, in the order the
        /// server wrote it.
        /// </summary>
        private void ReplyCreateAccount(NetIncomingMessage im)
        {
            // The Int32 is cast with no range check, so an unknown number becomes an unnamed
            // AccountResult value; the user id string comes after it on the wire.
            AccountResult result = (AccountResult)im.ReadInt32();
            string userID = im.ReadString();
            if (this.ReplyCreateAccountEvent != null)
                this.ReplyCreateAccountEvent(result, userID);
        }

        private void ReplyLogin(NetIncomingMessage im)
        {
            LoginResult result = (LoginResult)im.ReadInt32();
            if (this.ReplyLoginEvent != null)
                this.ReplyLoginEvent(result);
        }

        private void ReplyLogout(NetIncomingMessage im)
        {
            // Logout replies reuse the LoginResult codes.
            LoginResult result = (LoginResult)im.ReadInt32();
            if (this.ReplyLogoutEvent != null)
                this.ReplyLogoutEvent(result);
        }

        private void ReplyGetServerVersion(NetIncomingMessage im)
        {
            // A bare version number, with no result code in front of it.
            int versionCode = im.ReadInt32();
            if (this.ReplyGetServerVersionEvent != null)
                this.ReplyGetServerVersionEvent(versionCode);
        }

        private void ReplySetUsername(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();
            if (this.ReplySetUsernameEvent != null)
                this.ReplySetUsernameEvent(result);
        }

        private void ReplySetUserIcon(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();
            if (this.ReplySetUserIconEvent != null)
                this.ReplySetUserIconEvent(result);
        }

        private void ReplySetPlayerLevel(NetIncomingMessage im)
        {
            // Unlike the other setter replies, this one carries a GameStateResult rather than an
            // AccountResult.
            GameStateResult result = (GameStateResult)im.ReadInt32();
            if (this.ReplySetPlayerLevelEvent != null)
                this.ReplySetPlayerLevelEvent(result);
        }

        private void ReplySetDeviceToken(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();
            if (this.ReplySetDeviceTokenEvent != null)
                this.ReplySetDeviceTokenEvent(result);
        }

        private void ReplySetPlatformInfo(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();
            if (this.ReplySetPlatformInfoEvent != null)
                this.ReplySetPlatformInfoEvent(result);
        }

        private void PushAccountData(NetIncomingMessage im)
        {
            // The message is passed on unread, with its read position where this handler received
            // it.
            if (this.PushAccountDataEvent != null)
                this.PushAccountDataEvent(im);
        }

        private void PushGameStateData(NetIncomingMessage im)
        {
            if (this.PushGameStateDataEvent != null)
                this.PushGameStateDataEvent(im);
        }

        private void PushMailboxData(NetIncomingMessage im)
        {
            if (this.PushMailboxDataEvent != null)
                this.PushMailboxDataEvent(im);
        }

        private void PushSocialData(NetIncomingMessage im)
        {
            if (this.PushSocialDataEvent != null)
                this.PushSocialDataEvent(im);
        }

        private void PushSystemEvent(NetIncomingMessage im)
        {
            // The whole payload is one object read by its type; no result code comes before it.
            SystemEventMessage msg = (SystemEventMessage)im.ReadObject(typeof(SystemEventMessage));
            if (this.PushSystemEventEvent != null)
                this.PushSystemEventEvent(msg);
        }

        private void ReplyReadMail(NetIncomingMessage im)
        {
            // As in every reply that has a result, the code comes first as an Int32.
            MailResult result = (MailResult)im.ReadInt32();
            // The mail id follows the result, so subscribers know which mail the reply is about.
            int mailID = im.ReadInt32();
            if (this.ReplyReadMailEvent != null)
                this.ReplyReadMailEvent(result, mailID);
        }

        private void ReplyClaimMailReward(NetIncomingMessage im)
        {
            MailResult result = (MailResult)im.ReadInt32();
            // Read order matters: the Int32 result first, then the reward object; swapping the two
            // reads would misread both.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            if (this.ReplyClaimMailRewardEvent != null)
                this.ReplyClaimMailRewardEvent(result, reply);
        }

        private void ReplyStartLadderTournament(NetIncomingMessage im)
        {
            LadderTournamentResult result = (LadderTournamentResult)im.ReadInt32();
            // A token string follows the result and reaches subscribers exactly as read, whatever
            // the result.
            string token = im.ReadString();
            if (this.ReplyStartLadderTournamentEvent != null)
                this.ReplyStartLadderTournamentEvent(result, token);
        }

        private void ReplyEndLadderTournament(NetIncomingMessage im)
        {
            // The end reply carries only a result code, with no token.
            LadderTournamentResult result = (LadderTournamentResult)im.ReadInt32();
            if (this.ReplyEndLadderTournamentEvent != null)
                this.ReplyEndLadderTournamentEvent(result);
        }

        private void ReplyGetLadderRank(NetIncomingMessage im)
        {
            // The rank is a 64-bit value with no result code, so ReadInt64 has to match the size
            // the server writes.
            long rank = im.ReadInt64();
            if (this.ReplyGetLadderRankEvent != null)
                this.ReplyGetLadderRankEvent(rank);
        }

        private void ReplyGetLadderLeaderboard(NetIncomingMessage im)
        {
            RankResult result = (RankResult)im.ReadInt32();
            // Same layout as the other object replies: a RankResult Int32, then the leaderboard
            // object.
            LeaderboardReplyMessage reply = (LeaderboardReplyMessage)im.ReadObject(typeof(LeaderboardReplyMessage));
            if (this.ReplyGetLadderLeaderboardEvent != null)
                this.ReplyGetLadderLeaderboardEvent(result, reply);
        }

        private void ReplyGetNoticeboard(NetIncomingMessage im)
        {
            // Like PushSystemEvent, this is a single object with no result code.
            NoticeboardMessage msg = (NoticeboardMessage)im.ReadObject(typeof(NoticeboardMessage));
            if (this.ReplyGetNoticeboardEvent != null)
                this.ReplyGetNoticeboardEvent(msg);
        }

        private void ReplyRedeemGift(NetIncomingMessage im)
        {
            GiftResult result = (GiftResult)im.ReadInt32();
            // Uses the same RewardReplyMessage as the mail reward reply, but under a GiftResult
            // code.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            if (this.ReplyRedeemGiftEvent != null)
                this.ReplyRedeemGiftEvent(result, reply);
        }

        private void ResetDailyMission(NetIncomingMessage im)
        {
            // Nothing is read; the message type alone is the signal.
            if (this.ResetDailyMissionEvent != null)
                this.ResetDailyMissionEvent();
        }

        private void ReplySendServiceMail(NetIncomingMessage im)
        {
            // A lone ServiceMailResult Int32, like the single-code account setter replies.
            ServiceMailResult result = (ServiceMailResult)im.ReadInt32();
            if (this.ReplySendServiceMailEvent != null)
                this.ReplySendServiceMailEvent(result);
        }
        #endregion
    }
}
