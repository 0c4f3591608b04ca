/*
 * Purchase service: set up with a listener and products, then buy or restore.
 */
namespace Gravity.Platform
{
	public interface IServiceProvider
	{
		bool IsReady { get; }

		void Setup(IServiceProviderListener listener, ProductDataCollection products);

		void RestorePurchase();

		void Purchase(Product product);
	}
}
