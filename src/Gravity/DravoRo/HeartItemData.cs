/*
 * Plain upgrade rows. A general upgrade has a max level, columns of currency types and costs, and
 * a list of item ID strings. An upgrade item row has a modifier type, display text with a format
 * description, and a column of float values.
 */
using Gravity.ExcelSerializer;
using System.Collections.Generic;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class GeneralUpgrade
    {
        public string ItemID;

        [DisplayName("最大等级")]
        public int MaxLevel;

        [DisplayName("升级消耗类型")]
        public DataColumn<CurrencyType> CurrencyColumn;

        [DisplayName("升级花费")]
        public IntDataColumn CostColumn;

        public List<string> UpgradeItems;
    }

    public class GeneralUpgradeItemData
    {
        public string ItemID;
        public ModifyDataType ItemModifyDataType;

        [DisplayName("Icon名字")]
        public string IconName;

        [DisplayName("名字")]
        public string Name;

        [DisplayName("格式化描述")]
        public string FormatDescription;

        [DisplayName("成长值")]
        public FloatDataColumn ValueColumn;
    }
}
