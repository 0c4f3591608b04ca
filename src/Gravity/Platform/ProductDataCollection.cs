/*
 * A product table keyed by productID, filled through AddProductData and queried by the service
 * providers. Lookups log a warning and return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gravity.Platform
{
    public class ProductDataCollection
    {
        private Dictionary<string, DravoRo.ProductData> products;

        public ProductDataCollection()
        {
            products = new Dictionary<string, DravoRo.ProductData>();
        }

        public Dictionary<string, DravoRo.ProductData> Products
        {
            get { return products; }
        }

        public void AddProductData(DravoRo.ProductData data)
        {
            // Dictionary.Add throws on a duplicate productID and on a null one, so each product
            // can be added only once.
            products.Add(data.productID, data);
        }

        public DravoRo.ProductData GetProductDataByProductID(string productID)
        {
            return GetProductData(productID);
        }

        public DravoRo.ProductData GetProductData(string productID)
        {
            DravoRo.ProductData data;

            // TryGetValue leaves data at its default, null, when the ID is absent. A null
            // productID throws instead.
            if (!products.TryGetValue(productID, out data))
            {
                Debug.LogWarningFormat("Invalid product ID {0}", productID);
            }

            return data;
        }

        public DravoRo.ProductData GetProductDataWithIosProductID(string iosProductID)
        {
            // Does a linear scan over all products and returns the first match in dictionary
            // enumeration order, or null.
            var data = products.Values.FirstOrDefault(x => x.iosProductID == iosProductID);

            if (data == null)
            {
                Debug.LogWarningFormat("Invalid product ID {0}", iosProductID);
            }

            return data;
        }
    }
}
