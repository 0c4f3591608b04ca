// How one KPI counts: how a posted value changes progress and when a target is reached.
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class KPIConfig
    {
        [DisplayName("KPI类型")]
        public KPIType Type;

        /// <summary>
        /// The KPI a level's end value of this type is posted to as well.
        /// </summary>
        [DisplayName("关联KPI类型")]
        public KPIType RelatedType;

        [DisplayName("分类")]
        public KPICategory Category;

        [DisplayName("数值操作")]
        public KPIValueOperation Operation;

        [DisplayName("完成条件")]
        public KPICompleteFunction Function;
    }
}
