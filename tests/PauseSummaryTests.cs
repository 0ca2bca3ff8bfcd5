/*
 * Scripted races in the Gameplay scene check the pause panel, the save-me offer, the summary panel
 * and what a finished race writes to PlayerPrefs. xUnit builds a new instance for each test, so
 * the constructor resets the static level list, selected car and billing flag, and Dispose clears
 * the car coin bonus that two tests set. Race must run before anything that reads game, because it
 * fills that field from Game.Instance. Tests then force private Game fields through the reflection
 * helpers (Field, Set, Call), step time with "wait" commands, and assert on scene objects, store
 * balance and the saved JSON.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>In a race: the pause, save-me and summary panels, saving a finished race, and the rules they rest on.</summary>
	public class PauseSummaryTests : SceneTest
	{
		/// <summary>
		/// Store item id of the coin currency; Balance and Wallet both read and write through it.
		/// </summary>
		private const string Coins = GameStoreAssets.COINS_ID;
		/// <summary>
		/// Null until Race runs; every helper that touches Game reads it from here.
		/// </summary>
		private Game game;

		/// <summary>
		/// These statics outlive a test, so each instance starts from an empty level list, the
		/// first car and billing switched off.
		/// </summary>
		public PauseSummaryTests()
		{
			GameStateBase.levels.Clear();
			GameState.selectedCarId = 0;
			StoreBilling.Pays = false;
		}

		public override void Dispose()
		{
			// COIN_BONUS is static, so a bonus left by one test would change the coins given by
			// the next one.
			CarSelectionState.COIN_BONUS = 0;
			base.Dispose();
		}

		/// <summary>The level raced from its start with fixed traffic: tutorial closed and countdown over.</summary>
		private void Race(int level, bool drive = true)
		{
			// Set before Start so the scene builds this level.
			GameStateBase.currentLevel = level;
			Start("Gameplay");
			// Seeded after the scene has started, so the random draws from here on, including
			// traffic, repeat from run to run.
			UnityEngine.Random.seed = 5;
			game = Game.Instance;
			// With drive false the tutorial stays open and the countdown never runs, so the test
			// calls Game's private methods directly.
			if (!drive)
				return;
			// The tutorial can have several pages; tapping Next until the button hides reaches the
			// start button.
			while (Find("TutorialNextButton").activeInHierarchy)
				Do("tap TutorialNextButton");
			// The wait of 4.1 seconds covers the countdown, which shows one digit per second from
			// 3 down to 0.
			Do("tap TutorialStartButton", "wait 4.1");
			Assert.True(game.IsCameraStartAnimFinished());
			// Drains the output collected during start-up.
			Take();
		}

		/// <summary>Runs the race on until the summary panel starts to show.</summary>
		private void Summary()
		{
			// Polls in 0.1 s steps for at most 300 steps (30 s of game time) while the panel is
			// hidden. The assert fails if the panel never appears, and also if it has already
			// reached SHOWED.
			for (int i = 0; i < 300 && SummaryPanel.Instance.GetState() == SummaryPanel.State.HIDDEN; i++)
				Do("wait 0.1");
			Assert.Equal(SummaryPanel.State.SHOWING, SummaryPanel.Instance.GetState());
		}

		/// <summary>
		/// Looks the field up on the runtime type, public or not; a wrong name makes GetField
		/// return null, and the GetValue call then throws.
		/// </summary>
		private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

		private static void Set(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

		/// <summary>
		/// Only non-public methods that take no arguments are found, and they are invoked with a
		/// null argument list.
		/// </summary>
		private static void Call(object o, string name) => o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

		/// <summary>
		/// World-space x, unlike the localPosition checks used elsewhere.
		/// </summary>
		private static float X(string name) => Find(name).transform.position.x;

		private static float Bar(string name) => Get<UIProgressBar>(name).Value;

		private static int Balance => StoreInventory.GetItemBalance(Coins);

		/// <summary>Sets the coin balance, whatever the race collected.</summary>
		private static void Wallet(int coins)
		{
			// Takes the whole current balance, then gives the target. Example: a balance of 17 and
			// Wallet(0) takes 17 and gives 0, leaving exactly 0.
			StoreInventory.TakeItem(Coins, Balance);
			StoreInventory.GiveItem(Coins, coins);
		}

		private static string Save => PlayerPrefs.GetString(MenuState.PLAYER_PREFS_SAVE_KEY);

		/// <summary>Ends the race with these counts: won or not, coins taken and missed, points.</summary>
		private void Finish(bool goal, int collected, int missed, float points = 0f)
		{
			// Writes the race counters directly instead of driving for them; GameOver or
			// ShowSummaryPanel then reads these values.
			Set(game, "levelGoalAchieved", goal);
			Set(game, "collectedCoinCounter", collected);
			Set(game, "missedCoinCounter", missed);
			Set(game, "points", points);
		}

		[Fact]
		public void PauseSlidesInFreezesTheRaceSwitchesSettingsAndPlayResumesWithTheVelocities()
		{
			Race(-1);
			List<ObstacleController> obstacles = Field<List<ObstacleController>>(game, "obstacles");
			// Waits until traffic has spawned at least one obstacle to work with.
			while (obstacles.Count == 0)
				Do("wait 0.5");
			Rigidbody thrown = obstacles[0].rigidbody;
			// Throws the first obstacle upward and forward, giving pause a velocity it must stop
			// and later restore.
			thrown.useGravity = true;
			thrown.velocity = new Vector3(0f, 5f, 20f);
			float time = Bar("TimeBar");
			// The 1.2 s wait lets the panel slide in: the play button ends at x -415, where the
			// help test finds it at -865 once the panel is gone.
			Do("tap PauseButton", "wait 1.2");
			Assert.True(PauseGame.IsPaused());
			Assert.Equal("Level 1", Get<SpriteText>("LevelText").Text);
			Assert.Equal(-415f, X("PauseStuff/PlayButton"), 1);
			Assert.Equal(225f, X("ClientStuff"), 1);
			Assert.True(Get<MeshRenderer>("PauseGame/Grey").enabled);
			Assert.Equal(0.6f, Get<MeshRenderer>("PauseGame/Grey").material.color.a, 2);
			Assert.Equal(new Vector3(-235f, -190f, 0f), Find("SoundsButton").transform.localPosition);
			Assert.Equal(new Vector3(-315f, -190f, 0f), Find("VibrationButton").transform.localPosition);
			Assert.Equal(new Vector3(-275f, 20f, 0f), Find("HelpButton").transform.localPosition);
			Assert.True(thrown.isKinematic);
			Assert.Equal(Vector3.zero, thrown.velocity);
			Assert.False(game.detailedSmoke.enabled);
			// For 3 s of pause, neither the time bar nor the obstacle count may change, which
			// shows that the timer and the spawner are frozen.
			int spawned = Field<List<ObstacleController>>(game, "obstacles").Count;
			Do("wait 3");
			Assert.Equal(time, Bar("TimeBar"), 2);
			Assert.Equal(spawned, Field<List<ObstacleController>>(game, "obstacles").Count);

			// Each toggle is written to the save at once, so the JSON already holds both false
			// values before the pause panel closes.
			Do("tap SoundsButton", "tap VibrationButton");
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(Find("SoundsOff").activeSelf && !Find("SoundsOn").activeSelf);
			Assert.True(Find("VibrationOff").activeSelf && !PauseGame.vibration);
			Assert.Contains("\"sound\":false,\"vibration\":false", Save);
			Do("tap SoundsButton");
			Assert.Equal(1f, AudioListener.volume);
			Assert.Contains("\"sound\":true", Save);

			// After Play the panel is still paused at 0.5 s and has resumed by 1.1 s. The frozen
			// obstacle gets back its z velocity of 20 and the smoke turns on again.
			Do("tap PlayButton", "wait 0.5");
			Assert.True(PauseGame.IsPaused());
			Do("wait 0.6");
			Assert.False(PauseGame.IsPaused());
			Assert.False(Find("PauseStuff").activeSelf);
			Assert.False(thrown.isKinematic);
			Assert.Equal(20f, thrown.velocity.z, 3);
			Assert.True(game.detailedSmoke.enabled);
			Do("wait 1");
			Assert.True(Bar("TimeBar") < time);
		}

		[Theory]
		[InlineData("RestartButton", "Gameplay", 2)]
		[InlineData("GoToMenuButton", "CarSelection", 2)]
		public void PauseRestartAndGoToMenuLockInputAndLeaveThroughGame(string button, string scene, int level)
		{
			Race(2);
			// The button is tapped only after the panel has slid in; input locks at once, and 0.3
			// s later the Loading scene is up with its target and with the level unchanged.
			Do("tap PauseButton", "wait 1.2", "tap PauseStuff/" + button);
			Assert.True(UIManager.IsInputLocked);
			Do("wait 0.3");
			Assert.Equal("Loading", Application.loadedLevelName);
			Assert.Equal(scene, LoadingState.levelToLoad);
			Assert.Equal(level, GameStateBase.currentLevel);
		}

		[Fact]
		public void PauseHelpShowsTheTutorialAgainAndTheLogoOpensItsUrl()
		{
			Race(2);
			Do("tap PauseButton", "wait 1.2", "tap ClientLogo");
			// The logo tap shows up only as a printed OpenURL line, which Take returns.
			Assert.Contains("OpenURL: market://search?q=pub:publisher.example", Take());
			// Help closes the pause and reopens the tutorial, and the play button slides back to x
			// -865.
			Do("tap HelpButton", "wait 1.2");
			Assert.False(PauseGame.IsPaused());
			Assert.True(game.raceGui.ShowingTutorial());
			Assert.True(Find("TutorialGates").activeInHierarchy);
			Assert.Equal(-865f, X("PauseStuff/PlayButton"), 1);
		}

		[Fact]
		public void SaveMeOnTimeoutCountsDownInRealTimeAndWithoutCoinsOpensTheShopThenPaysWhenItCloses()
		{
			Race(0);
			Wallet(0);
			// A timer of 0.05 runs out during the next 0.1 s wait, which triggers the save-me
			// offer.
			Set(game, "levelTimer", 0.05f);
			Do("wait 0.1");
			Assert.True(Find("SaveMe").activeSelf);
			// With timeScale at 0 the counter must run on real time: it goes from 5 to 1 over 4 s
			// of waits.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("5", Get<SpriteText>("CounterText").Text);
			List<float> pulse = new List<float>();
			// Samples the pulsing scale 40 times over 4 s; it must rise above 1.06 and fall back
			// below 1.01.
			for (int i = 0; i < 40; i++)
			{
				Do("wait 0.1");
				pulse.Add(Find("ClientStuff").transform.localScale.x);
			}
			Assert.Equal("1", Get<SpriteText>("CounterText").Text);
			Assert.True(pulse.Max() > 1.06f && pulse.Min() < 1.01f);
			// The timer stops at 0 rather than going negative.
			Assert.Equal(0f, Field<float>(game, "levelTimer"));

			// With an empty wallet the button opens the shop. The counter stays at 1 through 3 s
			// there, so the countdown waits while the shop is open.
			Do("tap SaveMeButton");
			Assert.True(Find("BuyCoinsPanel").activeSelf);
			Do("wait 3");
			Assert.Equal("1", Get<SpriteText>("CounterText").Text);
			// Coins are given while the shop is open. Closing it takes the price, 250 - 200 = 50,
			// hides save-me, restores time and refills the timer above 59.
			StoreInventory.GiveItem(Coins, 250);
			Do("tap CloseButton", "wait 0.5");
			Assert.Equal(50, Balance);
			Assert.False(Find("SaveMe").activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Field<float>(game, "levelTimer") > 59f);
			Assert.False(game.IsGameOver());
		}

		[Theory]
		[InlineData(200, true)]
		[InlineData(199, false)]
		public void SaveMeAtZeroHpTakes200CoinsAndRefillsHpOrElseOpensTheShop(int coins, bool saved)
		{
			// Row 200 pays exactly the price and ends with 0 coins and full HP. Row 199 is one
			// coin short, so the shop opens, the balance stays at 199 and HP stays at 0, and
			// save-me is still up 6 s later because the countdown waits for the shop.
			Race(0);
			Wallet(coins);
			game.carState.AddDamage(1000f);
			Do("wait 0.5", "tap SaveMeButton", "wait 0.5");
			Assert.Equal(saved ? coins - 200 : coins, Balance);
			Assert.Equal(!saved, Find("SaveMe").activeSelf);
			Assert.Equal(!saved, Find("BuyCoinsPanel").activeSelf);
			Assert.Equal(saved ? CarState.FULL_HP : 0f, game.carState.GetHp());
			Do("wait 6");
			Assert.Equal(!saved, Find("SaveMe").activeSelf);
			Assert.False(game.IsGameOver());
		}

		[Fact]
		public void WhenTheCounterRunsOutTheCarIsWreckedAndTheLoseSummaryShows()
		{
			Race(0);
			Wallet(0);
			// With no coins and no tap, the counter runs out after about 6 s, wrecks the car and
			// ends the race.
			game.carState.AddDamage(1000f);
			Do("wait 6.2");
			Assert.False(Find("SaveMe").activeSelf);
			Assert.True(game.IsGameOver());
			Assert.Equal(30f, game.detailedSmoke.minEmission);
			// The summary begins to show, then takes up to 1.5 s more to reach SHOWED.
			Summary();
			Do("wait 1.5");
			Assert.Equal(SummaryPanel.State.SHOWED, SummaryPanel.Instance.GetState());
			Assert.Contains("GoogleAnalytics.LogEvent: Lose Level1 0", Printed);
			Assert.True(Find("LoseMan").activeSelf);
			Assert.NotEqual(Quaternion.identity, Find("LoseMan/Head").transform.localRotation);
			// The lose text is either of two messages, so the test accepts both.
			Assert.Contains(Get<SpriteText>("LoseText").Text, new[] { "Wasted!\nTry again.", "Not this time.\nHave another go!" });
			Assert.True(Find("LoseText").renderer.enabled && !Find("WinText").renderer.enabled);
			// On a loss the Next container is moved far off screen and the menu container takes
			// its place; the balance stays 0, so a lost race gives no coins.
			Assert.Equal(new Vector3(1000f, -1000f, 0f), Find("NextContainer").transform.localPosition);
			Assert.Equal(new Vector3(-125f, -250f, 0f), Find("GoToMenuContainer").transform.localPosition);
			Assert.Equal(0f, Find("Star1").transform.localScale.x);
			Assert.Equal(0, Balance);
		}

		[Fact]
		public void ATouchReachesTheSteeringAreaUnderItAndTheLostRacesNextButtonIsOutOfReach()
		{
			Race(0);
			// A touch at x 100 moves one lane left and a touch at x 1180 moves back, so each half
			// of the screen steers toward its side.
			int lane = game.track.GetLaneNumber(game.carController.GetCrossAlpha());
			Do("touch 100 200", "release 100 200", "wait 0.5");
			Assert.Equal(lane - 1, game.track.GetLaneNumber(game.carController.GetCrossAlpha()));
			Do("touch 1180 200", "release 1180 200", "wait 0.5");
			Assert.Equal(lane, game.track.GetLaneNumber(game.carController.GetCrossAlpha()));
			Wallet(0);
			game.carState.AddDamage(1000f);
			Do("wait 6.2");
			Summary();
			Do("wait 1.5");
			// Because NextButton sits far off screen after a loss, the harness refuses the tap
			// with an ArgumentException, and the level and scene stay as they were.
			Assert.Contains("off screen", Assert.Throws<System.ArgumentException>(() => Do("tap NextButton")).Message);
			Do("wait 1");
			Assert.Equal(0, GameStateBase.currentLevel);
			Assert.Equal("Gameplay", Application.loadedLevelName);
		}

		[Fact]
		public void WinSummaryGivesStarsBonusesAnimatedTextsAndNextSavesAndGoesToTheNextLevel()
		{
			Race(1);
			// A 20% car bonus on 9 collected coins is 1.8, rounded up to 2; level 1 adds a win
			// bonus of 30, so the balance rises by 32.
			CarSelectionState.COIN_BONUS = 20;
			int before = Balance;
			// Stars come out at 3: the goal was reached, 9 of 10 coins is at least 70%, and the
			// car took no damage.
			Finish(true, 9, 1, 100f);
			game.GameOver();
			Summary();
			Assert.Equal(3, Field<int>(game, "stars"));
			Assert.Equal(before + 30 + 2, Balance);
			Do("wait 4");
			int points = (int)Field<float>(game, "points");
			// A win adds 10 points per remaining second (12.5 s gives 125 in the stars theory);
			// with most of the time left, that plus the 100 already set tops 600.
			Assert.True(points > 100 + 500);
			Assert.Equal("Coins: 9 + 2 (20% bonus)\nPoints: " + points, Get<SpriteText>("SummaryText").Text);
			Assert.Equal("Perfect race!\nAll three stars!", Get<SpriteText>("WinText").Text);
			Assert.Equal(Vector3.one, Find("Star3").transform.localScale);
			// Star sparkles are spawned as clones and destroyed within 3 s; Unity's == null is
			// true for destroyed objects.
			GameObject[] sparkles = Engine.AllObjects.Where(o => o.name == "StarParticles(Clone)").ToArray();
			Assert.NotEmpty(sparkles);
			Do("wait 3");
			Assert.All(sparkles, o => Assert.True(o == null));
			Assert.False(Find("LoseMan").activeSelf);
			Assert.True(Find("GoToMenuContainer/GoToMenuButton").activeSelf);

			// Next stores the stars and best score in levels[1] and in the save, marks car 0 as
			// having won, and loads CarSelection for level 2.
			Do("tap NextButton");
			Assert.Equal(3, GameStateBase.levels[1].stars);
			Assert.Equal(points, GameStateBase.levels[1].bestScore);
			Assert.True(GameState.wonWithCar[0]);
			Assert.Contains("{\"stars\":3,\"bestScore\":" + points + "}", Save);
			Do("wait 0.3");
			Assert.Equal("Loading", Application.loadedLevelName);
			Assert.Equal("CarSelection", LoadingState.levelToLoad);
			Assert.Equal(2, GameStateBase.currentLevel);
		}

		[Theory]
		[InlineData("RestartContainer/RestartButton", "Gameplay", 3)]
		[InlineData("GoToMenuContainer/GoToMenuButton", "CarSelection", 3)]
		[InlineData("NextContainer/NextButton", "Menu", -2)]
		public void SummaryButtonsSaveAndRouteAndTheLastLevelFillsTheRankAndUnlocksTheTrophy(string button, string scene, int level)
		{
			// A level of -2 in the data row marks the last-level case: it races index 7, the
			// eighth of the eight levels the rank bar counts.
			bool last = level == -2;
			int played = last ? 7 : 3;
			Race(played);
			// One star on every level up to the raced one.
			for (int i = 0; i <= played; i++)
				GameStateBase.levels[i].stars = 1;
			// Winning with no coins collected or missed earns 2 stars, as the 0,0 row of the stars
			// theory shows, and levels[played] is then checked to hold 2.
			Finish(true, 0, 0);
			game.GameOver();
			Summary();
			Do("wait 2.5");
			// The rank bar starts at played/8 and 2 s later stands at (played+1)/8. For the last
			// level that is 7/8 to 8/8, which unlocks the trophy, and the menu button is hidden
			// there.
			Assert.Equal(played / 8f, Bar("RankProgressBar"), 3);
			Assert.Equal(!last, Find("GoToMenuContainer/GoToMenuButton").activeSelf);
			Assert.True(Find("TrophyLocked").activeSelf);
			Do("wait 2");
			Assert.Equal((played + 1) / 8f, Bar("RankProgressBar"), 3);
			Assert.Equal(last, Find("TrophyUnlocked").activeSelf);
			// Every route saves before loading. Next from the last level goes to Menu with level
			// -2, and the Results panel is open once Menu loads.
			Do("tap " + button, "wait 0.3");
			Assert.Equal(2, GameStateBase.levels[played].stars);
			Assert.Contains("\"bestScore\":", Save);
			Assert.Equal("Loading", Application.loadedLevelName);
			Assert.Equal(scene, LoadingState.levelToLoad);
			Assert.Equal(level, GameStateBase.currentLevel);
			Do("wait 2");
			Assert.Equal(scene, Application.loadedLevelName);
			Assert.Equal(last, Find("ResultsPanel")?.activeInHierarchy == true);
		}

		[Theory]
		[InlineData(true, 7, 3, false, 3)]
		[InlineData(true, 6, 4, false, 2)]
		[InlineData(true, 7, 3, true, 2)]
		[InlineData(true, 0, 0, false, 2)]
		[InlineData(false, 10, 0, false, 0)]
		public void StarsAreTheGoalSeventyPercentOfCoinsAndNoDamageAndAWinAddsTheTimeBonus(bool goal, int collected, int missed, bool damaged, int stars)
		{
			// With drive false, one 0.1 s wait is enough before ShowSummaryPanel is called
			// directly.
			Race(0, drive: false);
			Do("wait 0.1");
			Finish(goal, collected, missed);
			// A timer of 12.5 gives 125 points on a win and 0 on a loss. Rows: 7/10 coins gives 3
			// stars, 6/10 gives 2, damage gives 2, no coins at all gives 2, and a loss gives 0
			// even with every coin.
			Set(game, "levelTimer", 12.5f);
			if (damaged)
				game.carState.AddDamage(10f);
			Call(game, "ShowSummaryPanel");
			Assert.Equal(stars, Field<int>(game, "stars"));
			Assert.Equal(goal ? 125f : 0f, Field<float>(game, "points"));
			Assert.Equal(goal, GameState.wonWithCar[0]);
		}

		[Theory]
		[InlineData(-1, 1, 7, 0, 20)]
		[InlineData(1, 2, 7, 20, 30 + 2)]
		[InlineData(4, 3, 10, 15, 50 + 2)]
		[InlineData(6, 0, 45, 10, 5)]
		public void ASummaryGivesTheWinBonusByLevelAndTheCarCoinBonusRoundedUp(int level, int stars, int coins, int bonus, int given)
		{
			Race(level, drive: false);
			CarSelectionState.COIN_BONUS = bonus;
			// Init is called directly, so the balance holds only what it gives. Rows: level -1
			// gives 20; level 1 gives 30 + ceil(1.4) = 32; level 4 gives 50 + ceil(1.5) = 52; with
			// 0 stars, level 6 gives only ceil(4.5) = 5.
			SummaryPanel.Instance.Init(coins, 0, stars);
			Assert.Equal(given, Balance);
		}

		[Theory]
		[InlineData(2, 0, 3, 0, true, true, "Gold,Gold,Gold,Gold,None")]
		[InlineData(0, 0, 3, 1, false, false, "None,None,None,None,None")]
		[InlineData(0, 0, 0, 0, true, false, "None,None,Gold,None,None")]
		public void FinishingARaceRecordsItsAchievements(int level, int missedGates, int collected, int missed, bool noCollisions, bool nitro, string states)
		{
			Race(level, drive: false);
			Do("wait 0.1");
			Finish(true, collected, missed);
			// The counts and flags are set before the private calculation runs, and the states are
			// compared as one comma-joined string in the order GetAchievementStates returns.
			Set(game, "missedGateCounter", missedGates);
			game.achievementNoCollisions = noCollisions;
			game.achievementNitro = nitro;
			Set(game.carController, "nitroActive", nitro);
			Call(game, "CalculateAchievementsAndPowerups");
			Assert.Equal(states, string.Join(",", GameState.GetAchievementStates()));
			// With all four cars marked as winners, a second calculation sets the all-cars
			// achievement to Gold and writes it to the save.
			GameState.wonWithCar = new[] { true, true, true, true };
			Call(game, "CalculateAchievementsAndPowerups");
			Assert.Equal(GameStateBase.AchievementState.Gold, GameState.achievementAllCars);
			Assert.Contains("\"state\":3", Save);
		}
	}
}
