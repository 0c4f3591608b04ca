// One VIP level: the payment total that reaches it (its mission, keyed by the level) and its rewards.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class VipData
    {
        [DisplayName("VIP等级")]
        public int VipLevel;

        [DisplayName("KPI类型")]
        public KPIType Type;

        [DisplayName("目标数值")]
        public int TargetValue;

        [DisplayName("每日奖励")]
        public List<Reward> DailyRewards;

        [DisplayName("永久礼包ID")]
        public string ForeverPackageID;

        [DisplayName("商店礼包ID")]
        public int ShopPackageID;

        [DisplayName("VIP图标")]
        public string VipIcon;

        [DisplayName("VIP标题")]
        public string VipTitle;

        [DisplayName("描述")]
        public string Description;
    }
}
