/*
 * JSON payload of a payment reply, read by UCServiceProvider.OnPay. Only result and msg are used
 * there, with 0 meaning success and 1 failure.
 */
using UnityEngine;

namespace Gravity.Platform.Android
{
    public class PaymentInfo
    {
        public enum Result
        {
            Success = 0,
            Failed = 1,
        }

        public Result result;
        public string msg;
        public string productID;
        public string productName;
        public string extension;
        public int price;
        public int paySdkType;
    }
}
