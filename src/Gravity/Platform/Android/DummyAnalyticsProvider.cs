/*
 * Implements the provider interface with an empty body for every analytics method. Any mission,
 * item, currency or event call passed here returns without effect, and the only state it keeps is
 * the debug flag.
 */
namespace Gravity.Platform.Android
{
    public class DummyAnalyticsProvider : IAnalyticsProvider
    {
        /// <summary>
        /// This field is stored and returned by EnableDebug, but nothing else reads it.
        /// </summary>
        private bool enableDebug;

        public bool EnableDebug
        {
            get
            {
                return this.enableDebug;
            }
            set
            {
                this.enableDebug = value;
            }
        }

        public void MissionStart(string missionID)
        {

        }

        public void MissionCompleted(string missionID)
        {

        }

        public void MissionFailed(string missionID, string reason)
        {

        }

        public void ConsumeItem(string itemName, int consumeCount, string reason, int remainingCount)
        {

        }

        public void PurchaseItem(string itemName, int count, double priceInVirtualCurrency)
        {

        }

        public void CurrencyRecord(string currencyName, double changeAmount, double totalAmount, bool isAdd)
        {

        }
        public void SendEvent(object e)
        {

        }
    }
}
