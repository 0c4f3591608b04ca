// The popups that may show on one condition, each with its draw weight.
using System.Collections.Generic;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class PopupData
    {
        [DisplayName("弹出条件")]
        public PopupCondition Condition;

        [DisplayName("弹窗配置")]
        public List<Config> Configs;

        public class Config
        {
            /// <summary>
            /// "None" is the chance that no popup shows.
            /// </summary>
            [DisplayName("弹窗名")]
            public string Name;

            [DisplayName("权重")]
            public int Weight;

            /// <summary>
            /// Running sum of Weight up to this entry, written by PopupDataConfig; not read from
            /// the table.
            /// </summary>
            internal int TotalWeight;
        }
    }
}
