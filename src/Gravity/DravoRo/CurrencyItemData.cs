/*
 * A currency grant row: the currency type and amount, an optional extra item named by ItemID, and
 * display text. ItemType and ItemID are exposed as properties for the IItemData interface.
 */
using UnityEngine;
using Gravity.ExcelSerializer;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class CurrencyItemData : IItemData
    {
        [DisplayName("货币类型")]
        public CurrencyType CurrencyType;

        [DisplayName("货币数量")]
        public int Amount;

        [DisplayName("额外赠送(填ItemID)")]
        public string Extra;

        [DisplayName("图标名")]
        public string IconName;

        [DisplayName("物品名")]
        public string Name;

        [DisplayName("描述")]
        public string Description;
        
        public ItemType ItemType { get; set; }
        public string ItemID { get; set; }
    }
}
