/*
 * Plain data classes for the purchase flow and the Java bridge. JavaMessage is the reply envelope
 * that NotifyCallback parses: method chooses a handler and args carries that handler's payload as
 * a string.
 */
using UnityEngine;

namespace Gravity.Platform
{
    public class Product
    {
        public int type;
        public string orderID; // 订单ID
        public string productID; // 商品ID
        public object tag;
        public string paymentInfo; // 支付信息
    }

    public class PurchaseArgs
    {
        public string productID;
        public string expireTime;
    }

    public class JavaMessage
    {
        public string method;
        public string args;
    }
}
