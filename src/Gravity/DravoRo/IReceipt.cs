/*
 * Exposes a purchase receipt's product ID, vendor, currency code, numeric price and formatted
 * price text.
 */
namespace Gravity.DravoRo
{
    public interface IReceipt
    {
        string CurrencyCode { get; }
        string FormattedPrice { get; }
        double Price { get; }
        string ProductID { get; }
        string Vendor { get; }
    }
}
