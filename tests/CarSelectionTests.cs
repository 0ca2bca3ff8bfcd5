/*
 * Drives the CarSelection scene with scripted taps, drags and waits, and checks what it shows,
 * what it charges in coins and what it saves. The constructor and Dispose reset the static game
 * state that these tests change: level records, the selected car and colour, billing, car stats
 * and coin bonus. Each test must call StartWith before any Do. StartWith fills eight level
 * records, starts the scene and only then gives the coins. Balances are read back from
 * StoreInventory, and scene objects are found by name.
 */
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The CarSelection scene (browse, colours, buying cars and upgrades, the coin shop, play and back).</summary>
	public class CarSelectionTests : SceneTest
	{
		private const string Coins = GameStoreAssets.COINS_ID;

		/// <summary>
		/// xUnit builds a new instance for every test, so this reset runs before each one. Clearing
		/// levels lets StartWith add exactly eight records.
		/// </summary>
		public CarSelectionTests()
		{
			GameStateBase.levels.Clear();
			GameState.selectedCarId = 0;
			// The same default colour that the fresh-save test in LevelsTests expects, so colour
			// checks start from a known paint.
			GameState.selectedCarColor = new Color(0.6666667f, 0f, 0f);
			// Billing is static and cancels purchases unless Pays is true. Only the coin-shop test
			// turns it on, and Dispose turns it off again.
			StoreBilling.Pays = false;
		}

		/// <summary>The scene with coins and that many completed levels out of eight.</summary>
		private void StartWith(int coins, int completedLevels = 0)
		{
			// The first argument is 1 for the first completedLevels records and 0 for the rest.
			// StartWith(0, 2) gives 1,1,0,0,0,0,0,0. The play test later counts completed levels
			// as those with stars above 0.
			for (int i = 0; i < 8; i++)
				GameStateBase.levels.Add(new GameStateBase.Level(i < completedLevels ? 1 : 0, 0, i + 1));
			Start("CarSelection");
			// Coins are given only after the scene has started.
			StoreInventory.GiveItem(Coins, coins);
		}

		/// <summary>
		/// A play tap writes FULL_HP, FUEL and COIN_BONUS. These are statics, so they are put back
		/// here, or later tests would start with the last car's stats.
		/// </summary>
		public override void Dispose()
		{
			StoreBilling.Pays = false;
			CarState.FULL_HP = 100f;
			Game.FUEL = 100f;
			CarSelectionState.COIN_BONUS = 0;
			base.Dispose();
		}

		private static int Balance(string id) => StoreInventory.GetItemBalance(id);

		/// <summary>
		/// Quaternion.Angle is never negative and tops out at 180, so comparing two readings
		/// measures a turn only while it stays small.
		/// </summary>
		private static float Yaw() => Quaternion.Angle(Quaternion.identity, Find("Car1").transform.localRotation);

		private static Color Paint(string car) => Find(car).renderer.sharedMaterial.color;

		[Fact]
		public void BrowsingShowsLockedCarsWithPriceAndTheCarTurnsIdleAndByDragOffTheGui()
		{
			StartWith(0);
			// From Car1, Next shows Car2, the first locked car. It is priced 300 and shows no play
			// or fuel controls.
			Do("tap NextButton");
			Assert.True(Find("Car2").activeSelf);
			Assert.False(Find("Car1").activeSelf);
			Assert.Equal("300", Get<SpriteText>("LockedCarText").Text);
			Assert.True(Find("BigPadlock").activeSelf);
			Assert.False(Find("PlayButton").activeSelf);
			Assert.False(Find("FuelButton").activeSelf);
			// Two Previous taps from Car2 pass Car1 and reach Car4, so browsing wraps around the
			// ends of the list.
			Do("tap PreviousButton", "tap PreviousButton");
			Assert.True(Find("Car4").activeSelf);
			// Next from Car4 wraps back to Car1, which is owned: Play shows and the price text is
			// empty.
			Do("tap NextButton");
			Assert.True(Find("PlayButton").activeSelf);
			Assert.Equal("", Get<SpriteText>("LockedCarText").Text);

			float start = Yaw();
			Do("wait 1");
			// The idle turn is expected at about 10 degrees over one second.
			Assert.InRange(start - Yaw(), 9.5f, 10.5f);
			Do("touch 640 400");
			float before = Yaw();
			// A 240-pixel drag from x 640 to 400 over the scene turns the car by between 13 and 14
			// degrees.
			Do("touch 400 400", "release 400 400");
			Assert.InRange(before - Yaw(), 13f, 14f);
			Do("touch 1140 70");
			before = Yaw();
			// The same 240-pixel drag, started near the top right where GUI buttons sit, is not
			// taken as a turn. Only up to 0.8 degrees of change is allowed.
			Do("touch 900 70", "release 900 70");
			Assert.InRange(before - Yaw(), 0.5f, 0.8f);
		}

		[Fact]
		public void ColourKOpensAfterKMinusOneLevelsAndPaintsOnlyAnOwnedCar()
		{
			// Two completed levels open colours up to 3 and keep colour 4 locked, which is the K-1
			// rule in the test name.
			StartWith(0, 2);
			CarSelectionState state = Get<CarSelectionState>("CarSelectionState");
			Assert.False(Find("ColorPadlock3").activeSelf);
			Assert.True(Find("ColorPadlock4").activeSelf);
			Do("tap ColorButton3");
			Assert.Equal(state.CAR_COLOR_3, Paint("Car1"));
			// Tapping the padlock of a locked colour leaves the paint as it was.
			Do("tap ColorPadlock4");
			Assert.Equal(state.CAR_COLOR_3, Paint("Car1"));
			// Car2 is not owned, so a colour tap does not paint it. Going back shows that Car1
			// kept colour 3.
			Do("tap NextButton", "tap ColorButton2");
			Assert.NotEqual(state.CAR_COLOR_2, Paint("Car2"));
			Do("tap PreviousButton");
			Assert.Equal(state.CAR_COLOR_3, Paint("Car1"));
		}

		[Fact]
		public void BuyingACarAsksFirstTakesTheCoinsAndTooFewCoinsOpenTheShop()
		{
			// Start with 400 coins. Cancel leaves the balance and the lock as they were. OK
			// charges 300, leaving 100, and grants the car1 item.
			StartWith(400);
			Do("tap NextButton", "tap BigPadlock");
			Assert.Equal("Buy car for 300 coins?", Get<SpriteText>("ConfirmPopupText").Text);
			Do("tap CancelButton");
			Assert.False(Find("ConfirmPopup").activeSelf);
			Assert.Equal(400, Balance(Coins));
			Assert.True(Find("BigPadlock").activeSelf);
			Do("tap BigPadlock", "tap OkButton");
			Assert.Equal(100, Balance(Coins));
			Assert.Equal(1, Balance("car1"));
			Assert.True(Find("PlayButton").activeSelf);
			// The next locked car costs more than the 100 left, so its padlock opens the coin
			// panel instead of the confirm popup.
			Do("tap NextButton", "tap BigPadlock");
			Assert.False(Find("ConfirmPopup").activeSelf);
			Assert.True(Find("BuyCoinsPanel").activeSelf);
			Assert.Equal("100", Get<SpriteText>("CoinsText").Text);
		}

		[Fact]
		public void UpgradesAddALevelPerConfirmedPurchaseEvenWhenPressedTwiceUpToTheCapAndStartingBalancesComeOnce()
		{
			StartWith(200);
			// The slider reads level / 20. The starting fuel level 2 shows 0.1, the capped 5 shows
			// 0.25, and coin bonus 1 shows 0.05.
			Assert.Equal(0.1f, Get<UISlider>("FuelSlider").Value, 3);
			// Two taps before one OK still add a single level: 2 becomes 3.
			Do("tap FuelButton", "tap FuelButton", "tap OkButton");
			Assert.Equal(3, Balance("car0_fuel"));
			for (int i = 0; i < 2; i++)
				Do("tap FuelButton", "tap OkButton");
			// The cancelled armour purchase adds nothing. The four confirmed purchases (three
			// fuel, one coin bonus) use up all 200 coins.
			Do("tap ArmorButton", "tap CancelButton", "tap CoinBonusButton", "tap OkButton");
			Assert.Equal(5, Balance("car0_fuel"));
			Assert.Equal(3, Balance("car0_armor"));
			Assert.Equal(1, Balance("car0_coin_bonus"));
			Assert.Equal(0, Balance(Coins));
			Assert.Equal(0.25f, Get<UISlider>("FuelSlider").Value, 3);
			Assert.Equal(0.05f, Get<UISlider>("CoinBonusSlider").Value, 3);
			Assert.Equal(-75f, Find("MaxFuelMarker").transform.localPosition.x, 3);
			Assert.Equal("MAX LEVEL", Get<SpriteText>("FuelUpgradeText").Text);
			Assert.False(Find("FuelButton").activeSelf);
			// Armour is not capped, but with no coins left the tap opens the coin panel.
			Do("tap ArmorButton");
			Assert.True(Find("BuyCoinsPanel").activeSelf);
			// After a restart, car0 still has 5 fuel and 1 coin bonus, so the starting balances
			// are not handed out a second time.
			Restart("CarSelection");
			Assert.Equal(5, Balance("car0_fuel"));
			Assert.Equal(1, Balance("car0_coin_bonus"));
			Assert.Equal(5, Balance("car1_fuel"));
		}

		[Fact]
		public void TheCoinShopShowsThePacksGivesCoinsOnlyWhenTheBillingPaysAndRaisesOnShopClosed()
		{
			StartWith(70);
			bool closed = false;
			BuyCoins.Instance.OnShopClosed += () => closed = true;
			Do("tap ShopButton");
			Assert.Equal("70", Get<SpriteText>("CoinsText").Text);
			Assert.True(Find("SmallPackButton").activeInHierarchy && Find("BigPackButton").activeInHierarchy);
			// Take returns the printed log so far and empties it, so the next Contains sees only
			// this tap's lines.
			Take();
			Do("tap MediumPackButton");
			Assert.Contains("StoreBilling.Purchase: coins_1500 1.99 cancelled", Take());
			Assert.Equal(70, Balance(Coins));
			StoreBilling.Pays = true;
			Do("tap MediumPackButton");
			// With Pays on, the medium pack adds 1500 coins: 70 becomes 1570.
			Assert.Equal("1570", Get<SpriteText>("CoinsText").Text);
			Do("tap CloseButton");
			Assert.True(closed);
			Assert.False(Find("BuyCoinsPanel").activeSelf);
		}

		[Fact]
		public void PlaySavesTheCarAndSetsItsStatsThenLoadsLoadingForGameplay()
		{
			StartWith(0, 3);
			// Three completed levels open colour 4. Giving car1 directly makes Car2 owned and
			// playable.
			StoreInventory.GiveItem("car1", 1);
			Do("tap NextButton", "tap ColorButton4", "tap PlayButton");
			Assert.Equal(1, GameState.selectedCarId);
			Assert.Contains("\"selectedCarId\":1", PlayerPrefs.GetString(MenuState.PLAYER_PREFS_SAVE_KEY));
			Assert.Equal(Get<CarSelectionState>("CarSelectionState").CAR_COLOR_4, GameState.selectedCarColor);
			// Expected 68.75, worked out in floats as 50 + 75 * 5 / 20 = 50 + 18.75. The fuel has
			// the same value, and the coin bonus is 20.
			Assert.Equal(50f + 75f * 5 / 20, CarState.FULL_HP);
			Assert.Equal(50f + 75f * 5 / 20, Game.FUEL);
			Assert.Equal(20, CarSelectionState.COIN_BONUS);
			// The scene is still CarSelection after 0.3 s, and by 0.6 s it has moved to Loading,
			// which queues Gameplay.
			Do("wait 0.3");
			Assert.Equal("CarSelection", Application.loadedLevelName);
			Do("wait 0.3");
			Assert.Equal("Loading", Application.loadedLevelName);
			Assert.Equal("Gameplay", LoadingState.levelToLoad);
			// Restarting reads the save back. Three completed levels and Car2's colour 4 persist.
			Restart("CarSelection");
			Assert.Equal(3, GameStateBase.levels.Count(l => l.stars > 0));
			Assert.Equal(Get<CarSelectionState>("CarSelectionState").CAR_COLOR_4, Find("Car2").renderer.sharedMaterial.color);
		}

		[Fact]
		public void BackSavesAndGoesToTheMenuThroughLoading()
		{
			StartWith(0);
			// Back from Car2 saves selectedCarId 1 and reaches Loading within 0.6 s, aimed at
			// Menu. Menu is loaded 0.5 s later.
			Do("tap NextButton", "tap BackButton", "wait 0.6");
			Assert.Equal("Loading", Application.loadedLevelName);
			Assert.Equal("Menu", LoadingState.levelToLoad);
			Assert.Contains("\"selectedCarId\":1", PlayerPrefs.GetString(MenuState.PLAYER_PREFS_SAVE_KEY));
			Do("wait 0.5");
			Assert.Equal("Menu", Application.loadedLevelName);
		}
	}
}
