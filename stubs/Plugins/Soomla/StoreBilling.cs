// A plain stand-in of the app store's billing service (Google Play in-app billing) that
// Soomla.Store asks when an item has a market price. No money moves here: it answers "not paid"
// (the player cancelled) unless a test sets StoreBilling.Pays = true.
using UnityEngine;

namespace Soomla.Store
{
	public static class StoreBilling
	{
		public static bool Pays = false;

		/// <summary>
		/// True when the purchase of productId at price was paid.
		/// </summary>
		internal static bool Purchase(string productId, double price)
		{
			Debug.Log("StoreBilling.Purchase: " + productId + " " + price.ToString(System.Globalization.CultureInfo.InvariantCulture) + (Pays ? " paid" : " cancelled"));
			return Pays;
		}
	}
}
