// Weighted draw over the popup configs of one PopupData.
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class PopupDataConfig
    {
        private List<PopupData.Config> configList;
        private int totalWeight;

        /// <summary>
        /// Writes each config's running weight total, as QuestionGachabox does; weights 70, 30 give
        /// totals 70, 100.
        /// </summary>
        public PopupDataConfig(List<PopupData.Config> list)
        {
            configList = list;

            totalWeight = 0;
            foreach (var config in configList)
            {
                totalWeight += config.Weight;
                config.TotalWeight = totalWeight;
            }
        }

        public int TotalWeight
        {
            get { return totalWeight; }
        }

        /// <summary>
        /// frequency is expected in [0, TotalWeight); the first config whose running total exceeds
        /// it wins, and null comes back past the total.
        /// </summary>
        public PopupData.Config DrawItem(int frequency)
        {
            foreach (var config in configList)
            {
                if (frequency < config.TotalWeight)
                {
                    return config;
                }
            }

            return null;
        }
    }
}
