/*
 * Store product rows. IAPData ties an ID to an item reference. ProductData carries a product's
 * name, item reference, type, per-store product IDs and prices.
 */
using System;
using ExcelSerializer;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public class IAPData
    {
        public string ID;

        public ItemReferenceData Item;
    }

    public class ProductDataRef
    {
        public ProductCategory Type;
        public int ItemID;
    }

    public class ProductData
    {
        public string productID;

        [DisplayName("商品名称")]
        public string name;

        [DisplayName("物品引用")]
        public ProductDataRef itemRef;

        public ProductType productType;

        public string iosProductID;

        [DisplayName("价格")]
        public decimal CommonPrice;

        [DisplayName("默认显示价格")]
        public decimal defaultPrice;

        [DisplayName("PayCode")]
        public string payCode;

        public string AnyProductID;
        public string BaiDuProductID;
        public string XiaoMiProductID;

        /// <summary>
        /// The internal price returns AnyPrice. CommonPrice and defaultPrice are not read by it.
        /// </summary>
        internal decimal price => AnyPrice;
        public decimal AnyPrice;
    }
}
