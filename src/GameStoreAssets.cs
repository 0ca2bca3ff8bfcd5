using Soomla.Store;

/// <summary>
/// What the store sells: coins, earned in races or bought in packs, pay for the cars and for
/// their fuel, armor and coin bonus upgrades.
/// </summary>
public class GameStoreAssets : IStoreAssets
{
	public const string COINS_ID = "currency_coins";

	/// <summary>
	/// Price in coins of each car; car 0 is free and has no store item.
	/// </summary>
	public static readonly int[] CAR_PRICE = { 0, 300, 600, 1000 };

	/// <summary>
	/// Price in coins of one level of fuel, armor or coin bonus.
	/// </summary>
	public const int UPGRADE_PRICE = 50;

	/// <summary>
	/// The coin packs, bought with money; BuyCoins has a button for each.
	/// </summary>
	public static readonly string[] COIN_PACK_IDS = { "coins_500", "coins_1500", "coins_5000" };
	private static readonly int[] COIN_PACK_AMOUNTS = { 500, 1500, 5000 };
	private static readonly double[] COIN_PACK_PRICES = { 0.99, 1.99, 4.99 };

	private static readonly string[] UPGRADES = { "fuel", "armor", "coin_bonus" };

	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[] { new VirtualCurrency("Coins", "Coins to spend on cars and upgrades", COINS_ID) };
	}

	/// <summary>
	/// Cars 1 to 3 are bought once; every upgrade purchase adds one level (balance) of it.
	/// </summary>
	public VirtualGood[] GetGoods()
	{
		VirtualGood[] goods = new VirtualGood[CAR_PRICE.Length - 1 + CAR_PRICE.Length * UPGRADES.Length];
		int n = 0;
		for( int car = 1; car < CAR_PRICE.Length; ++car )
		{
			goods[n++] = new LifetimeVG("Car " + car, "Unlocks car " + car, "car" + car, new PurchaseWithVirtualItem(COINS_ID, CAR_PRICE[car]));
		}
		for( int car = 0; car < CAR_PRICE.Length; ++car )
		{
			foreach( string upgrade in UPGRADES )
			{
				string id = "car" + car + "_" + upgrade;
				goods[n++] = new SingleUseVG(id, "One level of " + upgrade + " for car " + car, id, new PurchaseWithVirtualItem(COINS_ID, UPGRADE_PRICE));
			}
		}
		return goods;
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		VirtualCurrencyPack[] packs = new VirtualCurrencyPack[COIN_PACK_IDS.Length];
		for( int i = 0; i < packs.Length; ++i )
		{
			packs[i] = new VirtualCurrencyPack(COIN_PACK_AMOUNTS[i] + " coins", COIN_PACK_AMOUNTS[i] + " coins", COIN_PACK_IDS[i], COIN_PACK_AMOUNTS[i], COINS_ID, new PurchaseWithMarket(COIN_PACK_IDS[i], COIN_PACK_PRICES[i]));
		}
		return packs;
	}
}
