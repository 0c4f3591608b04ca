/*
 * Carries a bought item's type, ID and payment amount as public fields.
 */
namespace Gravity.DravoRo
{
    public class BuyItemReplyMessage
    {
        public ItemType itemType;
        public string itemID;
        public int payment;
    }
}
