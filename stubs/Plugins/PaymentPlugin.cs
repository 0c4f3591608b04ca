// Stand-in for the Java payment plug-in that UCServiceProvider calls (its class name is
// UCServiceProvider.JavaClassName). The payment service is not here, so every DoSinglePay is answered as
// failed, unpaid, through the provider's own NotifyCallback -> OnPay message. Only a test's own call to
// AnswerNextPaymentAsPaid makes the next one answer paid. The analytics calls the provider also sends
// reach nothing.
using System.Runtime.CompilerServices;
using Gravity;
using Gravity.Platform;
using Gravity.Platform.Android;
using UnityEngine;

namespace Plugins
{
    public class PaymentPlugin
    {
        private static bool answerNextPaid;

        /// <summary>For tests only: the next payment is answered as paid.</summary>
        public static void AnswerNextPaymentAsPaid()
        {
            answerNextPaid = true;
        }

        public PaymentPlugin GetInstance()
        {
            return this;
        }

        public void DoSinglePay(float money, string name, string productID, string time)
        {
            var info = new PaymentInfo
            {
                result = answerNextPaid ? PaymentInfo.Result.Success : PaymentInfo.Result.Failed,
                productID = productID,
                productName = name,
            };
            answerNextPaid = false;
            var message = new JavaMessage { method = "OnPay", args = info.ToJson() };
            UCServiceProvider.Instance.SendMessage("NotifyCallback", message.ToJson(), SendMessageOptions.RequireReceiver);
        }

        [ModuleInitializer]
        internal static void Register()
        {
            AndroidJavaClass.Register(UCServiceProvider.JavaClassName, new PaymentPlugin());
        }
    }
}
