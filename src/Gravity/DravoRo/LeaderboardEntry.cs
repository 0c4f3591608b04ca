/*
 * Holds one leaderboard row; rank and score are 64-bit longs.
 */
namespace Gravity.DravoRo
{
    public class LeaderboardEntry
    {
        public string userID;
        public string userName;
        public string icon;
        public long rank;
        public long score;
    }
}
