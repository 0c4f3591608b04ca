/*
 * Declares account, profile, mailbox, social, ladder tournament, noticeboard, gift and
 * service-mail requests, each returning void. CreateAccount here takes only a device ID, unlike
 * IServerService.CreateAccount, and IServerNetworkServiceDesign repeats these members one for one.
 */
namespace Gravity.DravoRo
{
    public interface IServerNetworkService
    {
        void CreateAccount(string deviceID);
        void Login(string username, string password);
        void Logout();

        void GetServerVersion();

        void SetUsername(string username);
        void SetUserIcon(string icon);

        void SetPlayerLevel(int level);

        void SetDeviceToken(string deviceToken);
        void SetPlatformInfo(PlatformInfo info);

        void GetAccountData();
        void GetGameStateData();
        void GetMailboxData();

        void GetSocialData();

        void ReadMail(int mailID);
        void ClaimMailReward(int mailID);

        /// <summary>
        /// StartLadderTournament takes no argument, while the end call carries a
        /// LadderTournamentEndMessage; LadderTournamentResult lists Success, Failed, InvalidToken
        /// and NoScore.
        /// </summary>
        void StartLadderTournament();
        void EndLadderTournament(LadderTournamentEndMessage message);
        void GetLadderRank();
        /// <summary>
        /// The range is two long bounds within one LadderTournamentGroup, whose values run from
        /// Bronze5 (0) to Ace (30).
        /// </summary>
        void GetLadderLeaderboard(LadderTournamentGroup group, long start, long end);

        void GetNoticeboard();

        void RedeemGift(string code);
        void SendServiceMail(ServiceMailMessage mail);
    }
}
