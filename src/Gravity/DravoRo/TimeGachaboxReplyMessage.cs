/*
 * Two reward carriers, one tagged with a TimeGachaboxType and one with an AdCategory. Each creates
 * its EntryList empty, so callers can Add to it without a null check.
 */
using System;
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class TimeGachaboxReplyMessage
    {
        public TimeGachaboxType Type;
        public List<Reward> EntryList;

        public TimeGachaboxReplyMessage()
        {
            EntryList = new List<Reward>();
        }
    }

    public class ViewAdReplyMessage
    {
        public AdCategory Category;
        public List<Reward> EntryList;

        public ViewAdReplyMessage()
        {
            EntryList = new List<Reward>();
        }
    }
}
