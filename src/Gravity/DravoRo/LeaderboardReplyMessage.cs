/*
 * Wraps LeaderboardEntry rows; the list is null until assigned.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class LeaderboardReplyMessage
    {
        public List<LeaderboardEntry> entryList;
    }
}
