using Soomla.Store;
using UnityEngine;

/// <summary>
/// The coin shop: a panel with a button per coin pack of GameStoreAssets and a close button.
/// It can open over a paused race, so it uses no game time.
/// </summary>
public class BuyCoins : MonoBehaviour
{
	private static BuyCoins instance;

	/// <summary>
	/// Raised when the shop is closed; SaveMe waits for it to try paying again.
	/// </summary>
	public System.Action OnShopClosed = delegate {};

	public GameObject panel;
	public SpriteText coinsText;

	public static BuyCoins Instance
	{
		get
		{
			if (instance == null)
				instance = GameObject.Find("BuyCoins").GetComponent<BuyCoins>();
			return instance;
		}
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Awake()
	{
		panel.SetActive(false);
	}

	void Update()
	{
		if (panel.activeSelf)
			coinsText.Text = StoreInventory.GetItemBalance(GameStoreAssets.COINS_ID).ToString();
	}

	public void Show()
	{
		panel.SetActive(true);
	}

	/// <summary>
	/// A pack is paid through the market; the coins arrive when the payment goes through.
	/// </summary>
	private void BuyPack(int pack)
	{
		StoreInventory.BuyItem(GameStoreAssets.COIN_PACK_IDS[pack]);
	}

	private void BuySmallPack()
	{
		BuyPack(0);
	}

	private void BuyMediumPack()
	{
		BuyPack(1);
	}

	private void BuyBigPack()
	{
		BuyPack(2);
	}

	private void Close()
	{
		panel.SetActive(false);
		OnShopClosed();
	}
}
