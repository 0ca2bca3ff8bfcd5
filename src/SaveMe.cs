/*
 * Runs a countdown popup that offers to save the player for 200 coins. Show freezes game time and
 * starts a six-second countdown. Update measures it in real time because the frozen timeScale
 * stops deltaTime; it shows 5 down to 0, and when the time runs out it restores time and invokes
 * OnWasted. Paying goes through DoSave. When coins are short it opens the coin shop and tries once
 * more when the shop closes. A paid save shrinks the popup, then restores time, resumes the game
 * and invokes OnSaved.
 */
using System;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// Was the player just wasted, should we save her?
/// </summary>
public class SaveMe : MonoBehaviour {
	private static SaveMe instance;
	public System.Action OnSaved = delegate {};
	public System.Action OnWasted = delegate {};
	public SpriteText counterText;
	public bool isShowed;
	private float timeToGameOver;
	private float lastTime;
	private bool shopOpened;
	public UIButton saveMeButton;
	private float timeScale;

	public static SaveMe Instance  {
		get {
			if (instance == null)
				instance = GameObject.Find("SaveMe").GetComponent<SaveMe>();
			return instance;
		}
	}
	
	public void OnDestroy()  {
		instance = null;
	}


	void Start() {
		var saveMe = SaveMe.Instance;
		this.gameObject.SetActive(false);
		Vector3 position = this.gameObject.transform.localPosition;
		this.gameObject.transform.localPosition = new Vector3(0, 0, position.z);
	}

	public void Show () {
		if (isShowed) {
			return;
		}
		RaceGUI.Instance.UpdateHpNow();
		
		isShowed = true;
		timeToGameOver = 6.0f;
		// Kept so both outcomes restore the earlier speed rather than 1.
		timeScale = Time.timeScale;
		Time.timeScale = 0.0f;
		this.gameObject.SetActive(true);
		lastTime = Time.realtimeSinceStartup;
		saveMeButton.controlIsEnabled = true;
		transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		LeanTween.scale(gameObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true);
	}

	private static int SAVE_ME_PRICE = 200;
	void OnSaveMe () {
		if (!DoSave() ) {
			BuyCoins.Instance.OnShopClosed += OnShopClosed;
			BuyCoins.Instance.Show();
			shopOpened = true;
		}
	}
	void OnShopClosed () {
		BuyCoins.Instance.OnShopClosed -= OnShopClosed;
		DoSave();
		shopOpened = false;
	}

	private bool DoSave() {
		if (StoreInventory.GetItemBalance("currency_coins") >= SAVE_ME_PRICE) {
			StoreInventory.TakeItem("currency_coins", SAVE_ME_PRICE);
			saveMeButton.controlIsEnabled = false;
			LeanTween.scale(gameObject, Vector3.zero, 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(HideAndSaveMe).setUseEstimatedTime(true);
			return true;
		}
		return false;
	}

	void HideAndSaveMe () {
		this.gameObject.SetActive(false);
		isShowed = false;
		Game.Instance.OnSaveMe();
		OnWasted = null;
		Time.timeScale = timeScale;
		OnSaved();
	}

	void Update () {
		// The timer stands still while the shop is open or a payment is under way; lastTime keeps
		// moving so the paused span is never subtracted later.
		if (!isShowed ||  shopOpened || !saveMeButton.controlIsEnabled) {
			lastTime = Time.realtimeSinceStartup;
			return;
		}
		var now = Time.realtimeSinceStartup;
		var delta = now - lastTime;
		lastTime = now;
		timeToGameOver -= delta;
		// Truncation shows 5 for the first second: 5.7 left displays 5, and 0.4 displays 0.
		var sec = (int) timeToGameOver;
		sec = Mathf.Clamp(sec, 0, 5);
		counterText.Text = sec.ToString();
		if (timeToGameOver < 0) {
			this.gameObject.SetActive(false);
			isShowed = false;
			Time.timeScale = timeScale;
			OnWasted();
		}
		
	}
}
