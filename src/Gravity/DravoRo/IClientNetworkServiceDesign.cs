/*
 * Declares the same methods, parameters and order as IClientNetworkService. The two interfaces are
 * unrelated types, so implementing one does not satisfy the other. A change to either must be
 * copied to keep them alike.
 */
using Lidgren.Network;


namespace Gravity.DravoRo
{
    public interface IClientNetworkServiceDesign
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

        void PushAccountData(NetBuffer buffer);
        void PushGameStateData(NetBuffer buffer);
        void PushMailboxData(NetBuffer buffer);
        void PushSocialData(NetBuffer buffer);

        void PushSystemEvent(SystemEventMessage msg);

        void ReplyReadMail(MailResult result, int mailID);

        void ReplyClaimMailReward(MailResult result, RewardReplyMessage reply);

        void ReplyStartLadderTournament(LadderTournamentResult result, string token);

        void ReplyEndLadderTournament(LadderTournamentResult result);

        void ReplyGetLadderRank(long rank);

        void ReplyGetLadderLeaderboard(RankResult result, LeaderboardReplyMessage reply);

        void ReplyGetNoticeboard(NoticeboardMessage msg);

        void ReplyRedeemGift(GiftResult result, RewardReplyMessage reply);

        void ResetDailyMission();

        void ReplySendServiceMail(ServiceMailResult result);

    }
}
