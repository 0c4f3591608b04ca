/*
 * Three plain data classes: a free-box countdown state, one box result with an optional exchange
 * item, and a sequence of such results. The sequence's reward list is created empty by its
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class FreeGachaboxCountdownMessage
    {
        public GachaboxType FreeType;
        public bool HasCountdown;
        public TimeSpan Countdown;
    }

    public class GachaboxReplyMessage
    {
        public GachaboxType Type;
        public ItemType ItemType;
        public string ItemID;
        public int Amount;
        public bool IsNewItem;
        public bool IsFree;
        public ItemType ExchangeItemType;
        public string ExchangeItemID;
        public int ExchangeAmount;

        /// <summary>
        /// Builds a new ItemReferenceData from the main item's type and ID; the exchange fields
        /// play no part.
        /// </summary>
        public ItemReferenceData GetItemRef()
        {
            return new ItemReferenceData(this.ItemType, ItemID);
        }
    }

    public class SequenceGachaBoxReplyMessage
    {
        public GachaboxType Type;
        public List<GachaboxReplyMessage> RewardList;

        public SequenceGachaBoxReplyMessage()
        {
            RewardList = new List<GachaboxReplyMessage>();
        }
    }
}
