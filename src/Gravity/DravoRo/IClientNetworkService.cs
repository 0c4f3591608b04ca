/*
 * Callbacks for replies and pushes covering accounts, mail, ladder tournaments, noticeboard, gifts
 * and service mail. Reply methods take a typed result plus any returned data, such as the token
 * from ReplyStartLadderTournament or the rank as a long. The Push*Data methods instead hand over a
 * raw Lidgren NetBuffer for the implementer to read. Each method shares its name with a
 * ClientNetworkServiceMsgType member.
 */
using Lidgren.Network;


namespace Gravity.DravoRo
{
    public interface IClientNetworkService
    {
        void ReplyCreateAccount(AccountResult result, string userID);
        void ReplyLogin(LoginResult result);
        void ReplyLogout(LoginResult result);

        void ReplyGetServerVersion(int versionCode);

        void ReplySetUsername(AccountResult result);
        void ReplySetUserIcon(AccountResult result);

        void ReplySetPlayerLevel(GameStateResult result);

        void ReplySetDeviceToken(AccountResult result);      
        void ReplySetPlatformInfo(AccountResult result);

        /// <summary>
        /// These pass raw buffers; the implementer reads the pushed account, game-state, mailbox
        /// and social data from them itself.
        /// </summary>
        void PushAccountData(NetBuffer buffer);
        void PushGameStateData(NetBuffer buffer);
        void PushMailboxData(NetBuffer buffer);
        void PushSocialData(NetBuffer buffer);

        void PushSystemEvent(SystemEventMessage msg);

        void ReplyReadMail(MailResult result, int mailID);

        void ReplyClaimMailReward(MailResult result, RewardReplyMessage reply);

        /// <summary>
        /// A token string comes back with the result.
        /// </summary>
        void ReplyStartLadderTournament(LadderTournamentResult result, string token);

        void ReplyEndLadderTournament(LadderTournamentResult result);

        void ReplyGetLadderRank(long rank);

        void ReplyGetLadderLeaderboard(RankResult result, LeaderboardReplyMessage reply);

        void ReplyGetNoticeboard(NoticeboardMessage msg);

        void ReplyRedeemGift(GiftResult result, RewardReplyMessage reply);

        /// <summary>
        /// Takes no arguments, so only the event itself is signalled.
        /// </summary>
        void ResetDailyMission();

        void ReplySendServiceMail(ServiceMailResult result);

    }
}
