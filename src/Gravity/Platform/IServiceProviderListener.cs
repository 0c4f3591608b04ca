/*
 * Callbacks a purchase service raises on initialization, purchase success or failure, restored
 * products and game exit.
 */
namespace Gravity.Platform
{
	public interface IServiceProviderListener
	{
		void OnInitialized();

		void OnPurchaseFailed(Product product, string error);

		void OnPurchaseSucceeded(Product product);

		void OnRestoreProductItem(Product product);

		void OnGameExit(bool quit);

		void OnShowGameExit();
	}
}
