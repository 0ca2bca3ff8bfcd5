using UnityEngine;

namespace Player
{
	/// <summary>
	/// The CarSelection scene: the four cars on their platform in front of the main camera, and on the GUI camera
	/// (pixel units, centred on the origin) the colour buttons with their padlocks, the big padlock (buys the car),
	/// play/back/previous/next, the fuel, armor and coin bonus sliders with their max markers, upgrade buttons and
	/// texts, the confirm popup, the backgrounds, and the coin shop (an object named BuyCoins).
	/// GUI controls carry a box collider of their size on the GUI layer, so a touch on them does not turn the car.
	/// </summary>
	public static class CarSelectionScene
	{
		public static CarSelectionState state;

		public static void Build()
		{
			Kit.Add<UIManager>("UIManager");
			Transform stage = Kit.Obj("Stage", null, 0f, 0f, 1000f).transform;
			Camera main = Kit.Camera("Main Camera", false, "MainCamera", stage);
			main.transform.localPosition = new Vector3(0f, 2.5f, -7f);
			main.transform.LookAt(stage.position);
			main.cullingMask = ~(1 << LayerMask.NameToLayer("GUI"));
			main.gameObject.AddComponent<AudioListener>();

			state = Kit.Add<CarSelectionState>("CarSelectionState");
			CarSelectionState s = state;
			s.platform = Kit.Quad("Platform", stage);
			s.carObject1 = Kit.Quad("Car1", stage);
			s.carObject2 = Kit.Quad("Car2", stage);
			s.carObject3 = Kit.Quad("Car3", stage);
			s.carObject4 = Kit.Quad("Car4", stage);

			Transform gui = Kit.Obj("GUI").transform;
			gui.gameObject.layer = LayerMask.NameToLayer("GUI");
			s.guiCamera = Kit.Camera("GUICamera", true, "Untagged", gui);
			s.guiCamera.transform.localPosition = new Vector3(0f, 0f, -100f);
			s.guiCamera.cullingMask = 1 << LayerMask.NameToLayer("GUI");
			s.guiCamera.depth = 1f;
			s.guiCamera.clearFlags = CameraClearFlags.Depth;
			s.bgWide = Kit.Quad("BgWide", gui);
			s.bgNarrow = Kit.Quad("BgNarrow", gui);
			s.bgWide.transform.localPosition = s.bgNarrow.transform.localPosition = new Vector3(0f, 0f, 50f);

			s.previousButton = Button("PreviousButton", gui, 0f, 0f, 120f, 120f, "SelectPreviousCar").gameObject;
			s.nextButton = Button("NextButton", gui, 0f, 0f, 120f, 120f, "SelectNextCar").gameObject;
			s.playButton = Button("PlayButton", gui, 0f, -290f, 200f, 100f, "StartGame");
			s.backButton = Button("BackButton", gui, 0f, -290f, 200f, 100f, "GoBack");
			Button("ShopButton", gui, -540f, 300f, 120f, 80f, "OpenShop");
			s.bigPadlock = Button("BigPadlock", gui, 0f, -40f, 200f, 200f, "BuyCar");
			s.lockedCarText = Kit.Text("LockedCarText", s.bigPadlock.transform);
			s.lockedCarText.transform.localPosition = new Vector3(0f, -130f, 0f);

			Colors(s, gui);
			Stats(s, gui);
			Popup(s, gui);
			Shop(gui, -40f);
		}

		/// <summary>A GUI button of that size whose tap calls method on the scene's CarSelectionState.</summary>
		private static UIButton Button(string name, Transform parent, float x, float y, float w, float h, string method = "", MonoBehaviour script = null)
		{
			UIButton b = Kit.Button(name, parent, script ?? state, method);
			Sized(b, x, y, w, h);
			return b;
		}

		private static void Sized(AutoSpriteControlBase control, float x, float y, float w, float h)
		{
			control.transform.localPosition = new Vector3(x, y, 0f);
			control.SetSize(w, h);
			control.gameObject.AddComponent<BoxCollider>().size = new Vector3(w, h, 1f);
		}

		/// <summary>Six colour buttons along the bottom, each under its padlock.</summary>
		private static void Colors(CarSelectionState s, Transform gui)
		{
			s.CAR_COLOR_1 = new Color(0.6666667f, 0f, 0f);
			s.CAR_COLOR_2 = new Color(0f, 0.3f, 0.8f);
			s.CAR_COLOR_3 = new Color(0.1f, 0.6f, 0.1f);
			s.CAR_COLOR_4 = new Color(1f, 0.8f, 0f);
			s.CAR_COLOR_5 = new Color(1f, 1f, 1f);
			s.CAR_COLOR_6 = new Color(0.15f, 0.15f, 0.15f);
			UIButton[] buttons = new UIButton[6];
			UIButton[] padlocks = new UIButton[6];
			for (int i = 0; i < 6; i++)
			{
				buttons[i] = Button("ColorButton" + (i + 1), gui, -250f + 100f * i, -290f, 80f, 80f, "SelectColor" + (i + 1));
				padlocks[i] = Button("ColorPadlock" + (i + 1), buttons[i].transform, 0f, 0f, 80f, 80f);
				padlocks[i].transform.localPosition = new Vector3(0f, 0f, -1f);
			}
			s.colorButton1 = buttons[0];
			s.colorButton2 = buttons[1];
			s.colorButton3 = buttons[2];
			s.colorButton4 = buttons[3];
			s.colorButton5 = buttons[4];
			s.colorButton6 = buttons[5];
			s.colorPadlock1 = padlocks[0];
			s.colorPadlock2 = padlocks[1];
			s.colorPadlock3 = padlocks[2];
			s.colorPadlock4 = padlocks[3];
			s.colorPadlock5 = padlocks[4];
			s.colorPadlock6 = padlocks[5];
		}

		/// <summary>Fuel, armor and coin bonus rows at the top right: slider with its max marker, upgrade button and text.</summary>
		private static void Stats(CarSelectionState s, Transform gui)
		{
			s.fuelSlider = Slider("FuelSlider", gui, 300f);
			s.armorSlider = Slider("ArmorSlider", gui, 230f);
			s.coinBonusSlider = Slider("CoinBonusSlider", gui, 160f);
			s.maxFuelButton = Button("MaxFuelMarker", s.fuelSlider.transform, 0f, 0f, 10f, 40f);
			s.maxArmorButton = Button("MaxArmorMarker", s.armorSlider.transform, 0f, 0f, 10f, 40f);
			s.maxCoinBonusButton = Button("MaxCoinBonusMarker", s.coinBonusSlider.transform, 0f, 0f, 10f, 40f);
			s.fuelButton = Button("FuelButton", gui, 540f, 300f, 60f, 60f, "BuyFuel");
			s.armorButton = Button("ArmorButton", gui, 540f, 230f, 60f, 60f, "BuyArmor");
			s.coinBonusButton = Button("CoinBonusButton", gui, 540f, 160f, 60f, 60f, "BuyCoinBonus");
			s.fuelUpgradeText = Kit.Text("FuelUpgradeText", gui);
			s.armorUpgradeText = Kit.Text("ArmorUpgradeText", gui);
			s.coinBonusUpgradeText = Kit.Text("CoinBonusUpgradeText", gui);
			s.fuelUpgradeText.transform.localPosition = new Vector3(540f, 300f, 0f);
			s.armorUpgradeText.transform.localPosition = new Vector3(540f, 230f, 0f);
			s.coinBonusUpgradeText.transform.localPosition = new Vector3(540f, 160f, 0f);
		}

		private static UISlider Slider(string name, Transform gui, float y)
		{
			UISlider slider = Kit.Control<UISlider>(name, gui);
			Sized(slider, 300f, y, 300f, 20f);
			return slider;
		}

		/// <summary>The confirm popup with its text, OK (OnConfirmed) and cancel (OnDeclined) buttons.</summary>
		private static void Popup(CarSelectionState s, Transform gui)
		{
			s.confirmPopup = Kit.Quad("ConfirmPopup", gui);
			s.confirmPopup.transform.localPosition = new Vector3(0f, 0f, -20f);
			s.confirmPopupText = Kit.Text("ConfirmPopupText", s.confirmPopup.transform);
			s.confirmPopupText.transform.localPosition = new Vector3(0f, 60f, 0f);
			Button("OkButton", s.confirmPopup.transform, -100f, -80f, 160f, 70f, "OnConfirmed");
			Button("CancelButton", s.confirmPopup.transform, 100f, -80f, 160f, 70f, "OnDeclined");
		}

		/// <summary>
		/// The coin shop at depth z before the GUI camera: a panel (hidden by BuyCoins.Awake) with the balance, a button
		/// per coin pack and a close button, which play the click sound.
		/// </summary>
		public static BuyCoins Shop(Transform gui, float z, AudioSource click = null)
		{
			BuyCoins shop = Kit.Add<BuyCoins>("BuyCoins", gui);
			shop.transform.localPosition = new Vector3(0f, 0f, z);
			shop.panel = Kit.Quad("BuyCoinsPanel", shop.transform);
			shop.coinsText = Kit.Text("CoinsText", shop.panel.transform);
			shop.coinsText.transform.localPosition = new Vector3(0f, 250f, 0f);
			Button("SmallPackButton", shop.panel.transform, -300f, 0f, 240f, 240f, "BuySmallPack", shop).soundOnClick = click;
			Button("MediumPackButton", shop.panel.transform, 0f, 0f, 240f, 240f, "BuyMediumPack", shop).soundOnClick = click;
			Button("BigPackButton", shop.panel.transform, 300f, 0f, 240f, 240f, "BuyBigPack", shop).soundOnClick = click;
			Button("CloseButton", shop.panel.transform, 540f, 300f, 80f, 80f, "Close", shop).soundOnClick = click;
			return shop;
		}
	}
}
