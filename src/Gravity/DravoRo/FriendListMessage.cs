/*
 * Wraps a list of Friend entries; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class FriendListMessage
    {
        public List<Friend> list;
    }
}
