// Stands in for the Soomla.Store plug-in: the events raised after a market purchase, with the
// bought item's id.
using System;

namespace Soomla.Store
{
	public static class StoreEvents
	{
		public static Action<string> OnMarketPurchase = delegate { };
		public static Action<string> OnMarketPurchaseCancelled = delegate { };
	}
}
