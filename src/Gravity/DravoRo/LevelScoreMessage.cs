/*
 * Two data holders: a list of LevelScore records and a single level number.
 */
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class LevelScoreMessage
    {
        public List<LevelScore> list;
    }

    public class ClientUploadMessage
    {
        public int level;
    }
}
