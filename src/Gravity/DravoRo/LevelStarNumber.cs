/*
 * Counts the stars earned on a level. None is explicitly 0 and each later value equals its star
 * count, so (int)LevelStarNumber.Three is 3.
 */
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public enum LevelStarNumber
    {
        [EnumDescription("未获得星星")]
        None = 0,
        [EnumDescription("获得一颗星")]
        One,
        [EnumDescription("获得两颗星")]
        Two,
        [EnumDescription("获得三颗星")]
        Three,
    }
}
