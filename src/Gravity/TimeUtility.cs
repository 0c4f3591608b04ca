// TimeUtility: the game's clock (the client's local clock) and calendar-day comparison.
using System;

namespace Gravity
{
    public static class TimeUtility
    {
        public static DateTime Now()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// True when both times fall on the same calendar date, whatever the time of day.
        /// </summary>
        public static bool IsSameDay(DateTime a, DateTime b)
        {
            return a.Date == b.Date;
        }
    }
}
