/*
 * Names how an item was obtained. RMB starts at 1 and Exchange follows at 2, so 0, the default,
 * matches no member.
 */
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public enum ItemGetType
    {
        //充值
        [EnumDescription("充值")]
        RMB = 1,
        //兑换
        [EnumDescription("兑换")]
        Exchange
    }
}
