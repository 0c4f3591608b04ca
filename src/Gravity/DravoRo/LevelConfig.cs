// One step of the price for resetting a level's daily challenges; the n-th reset of a day reads row n.
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class LevelConfig
    {
        [DisplayName("重置挑战次数价格")]
        public int ResetChallengeCountPrice;
    }
}
