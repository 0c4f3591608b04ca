/*
 * Holds a list of integer mission IDs; the list is null until assigned.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class DailyMissionMessage
    {
        public List<int> missionList;
    }

}
