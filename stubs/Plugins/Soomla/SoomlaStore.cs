// Stands in for the Soomla.Store plug-in: start-up, which hands the game's store assets to the
// inventory so BuyItem knows prices and packs.
namespace Soomla.Store
{
	public static class SoomlaStore
	{
		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreInventory.items.Clear();
			foreach (VirtualCurrency currency in storeAssets.GetCurrencies())
				StoreInventory.items[currency.ItemId] = currency;
			foreach (VirtualGood good in storeAssets.GetGoods())
				StoreInventory.items[good.ItemId] = good;
			foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks())
				StoreInventory.items[pack.ItemId] = pack;
		}
	}
}
