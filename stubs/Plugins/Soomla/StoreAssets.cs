// Stands in for the Soomla.Store plug-in: the store's asset types (currencies, goods, currency
// packs and how each is paid for) and the interface a game's asset list implements.
namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}

	/// <summary>
	/// The public constructors take an item's name and description as Soomla's do; nothing reads
	/// them, so only the id is kept.
	/// </summary>
	public abstract class VirtualItem
	{
		public string ItemId;

		protected VirtualItem(string itemId)
		{
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(itemId)
		{
		}
	}

	public abstract class PurchaseType
	{
	}

	/// <summary>
	/// Paid with amount of another item, usually a currency.
	/// </summary>
	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string TargetItemId;
		public int Amount;

		public PurchaseWithVirtualItem(string targetItemId, int amount)
		{
			TargetItemId = targetItemId;
			Amount = amount;
		}
	}

	/// <summary>
	/// Paid with money through the app store (see StoreBilling).
	/// </summary>
	public class PurchaseWithMarket : PurchaseType
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string itemId, PurchaseType purchaseType) : base(itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string itemId, PurchaseType purchaseType) : base(itemId, purchaseType)
		{
		}
	}

	/// <summary>
	/// Bought once and kept: its balance is at most 1.
	/// </summary>
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(itemId, purchaseType)
		{
		}
	}

	/// <summary>
	/// Each purchase adds 1 to its balance.
	/// </summary>
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(itemId, purchaseType)
		{
		}
	}

	/// <summary>
	/// A purchase gives currencyAmount of the currency currencyItemId.
	/// </summary>
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType) : base(itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public class InsufficientFundsException : System.Exception
	{
		public InsufficientFundsException(string itemId) : base("Insufficient funds to buy " + itemId)
		{
		}
	}
}
