/*
 * Names the level chapters in order: BeastMountain (0), DragonPool (1) and DragonValley (2). Only
 * the first carries an EnumDescription attribute.
 */
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public enum LevelChapter
    {
        [EnumDescription("")]
        BeastMountain,
        DragonPool,
        DragonValley,
    }
}
