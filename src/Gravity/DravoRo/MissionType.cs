/*
 * Classifies missions with explicit values 0x00 to 0x04, which match their positions. Activity is
 * 4 here but 83 in KPIType, so the two enums do not convert by casting.
 */
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public enum MissionType
    {
        [EnumDescription("剧情关卡任务")]
        Storyline = 0x00,
        [EnumDescription("关卡限定任务")]
        Level = 0x01,
        [EnumDescription("每日任务")]
        Daily = 0x02,
        [EnumDescription("成就任务")]
        Star = 0x03,
        [EnumDescription("活动任务")]
        Activity = 0x04
    }
}
