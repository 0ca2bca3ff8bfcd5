// Stands in for the Soomla.Store plug-in: item balances, kept in PlayerPrefs so they survive a
// restart, and buying: an item with a virtual price takes that price and gives the item; one
// with a market price asks StoreBilling and gives a pack's currency only when it was paid.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public static class StoreInventory
	{
		private const string KEY_PREFIX = "soomla.balance.";

		// Filled by SoomlaStore.Initialize, by item id.
		internal static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

		public static int GetItemBalance(string itemId)
		{
			return PlayerPrefs.GetInt(KEY_PREFIX + itemId, 0);
		}

		/// <summary>
		/// A lifetime good's balance stops at 1.
		/// </summary>
		public static void GiveItem(string itemId, int amount)
		{
			VirtualItem item;
			items.TryGetValue(itemId, out item);
			int balance = GetItemBalance(itemId) + amount;
			if (item is LifetimeVG && balance > 1)
				balance = 1;
			SetBalance(itemId, balance);
		}

		public static void TakeItem(string itemId, int amount)
		{
			SetBalance(itemId, GetItemBalance(itemId) - amount);
		}

		/// <summary>
		/// Throws InsufficientFundsException when a virtual price cannot be paid. A market purchase
		/// delivers only when StoreBilling says it was paid.
		/// A lifetime good already owned is not bought again.
		/// </summary>
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = (PurchasableVirtualItem)items[itemId];
			if (item is LifetimeVG && GetItemBalance(itemId) > 0)
				return;

			PurchaseWithVirtualItem virtualPrice = item.PurchaseType as PurchaseWithVirtualItem;
			if (virtualPrice != null)
			{
				if (GetItemBalance(virtualPrice.TargetItemId) < virtualPrice.Amount)
					throw new InsufficientFundsException(itemId);
				TakeItem(virtualPrice.TargetItemId, virtualPrice.Amount);
				Deliver(item);
				return;
			}

			PurchaseWithMarket marketPrice = (PurchaseWithMarket)item.PurchaseType;
			if (StoreBilling.Purchase(marketPrice.ProductId, marketPrice.Price))
				Deliver(item);
		}

		private static void Deliver(PurchasableVirtualItem item)
		{
			VirtualCurrencyPack pack = item as VirtualCurrencyPack;
			if (pack != null)
				GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
			else
				GiveItem(item.ItemId, 1);
		}

		private static void SetBalance(string itemId, int balance)
		{
			PlayerPrefs.SetInt(KEY_PREFIX + itemId, balance);
			PlayerPrefs.Save();
		}
	}
}
