/*
 * Shop items keyed by int, so each key maps to at most one ShopItemData.
 */
using System.Collections.Generic;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class ShopItemContainer
    {
        public Dictionary<int, ShopItemData> ShopItems;
    }
}
