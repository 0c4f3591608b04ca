/*
 * Describes one item by its type, ID and amount, as public fields.
 */
namespace Gravity.DravoRo
{
    public class EntryReplyMessage
    {
        public ItemType ItemType;
        public string ItemID;
        public int Amount;
    }
}
