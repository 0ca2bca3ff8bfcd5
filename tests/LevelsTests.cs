/*
 * Covers the level-choice part of the Menu scene and the save behind it: stars, scores and locks
 * on the level panels, the route from a level tap through Loading to CarSelection, what survives a
 * restart and what a fresh save holds. The last test parses level descriptions from JSON without a
 * scene. SaveProgress writes straight into the static level records and saves them, so tests call
 * it after a Menu start has filled those records. They then use Restart to see the saved data read
 * back.
 */
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Level selection, saved progress and returning to the menu, through the Menu scene.</summary>
	public class LevelsTests : SceneTest
	{
		/// <summary>
		/// Bars are named LevelBar1, LevelBar2 and so on under the first panel. Tests append the
		/// bar number and a child path.
		/// </summary>
		private const string Bar = "LevelsState/1LevelPanel/LevelBar";

		/// <summary>
		/// Precondition: levels must already hold at least stars.Length records, which a Menu start
		/// provides (eight). Level i also gets the best score 100 * (i + 1): 100, 200, 300 and so
		/// on.
		/// </summary>
		private static void SaveProgress(params int[] stars)
		{
			for (int i = 0; i < stars.Length; i++)
			{
				GameStateBase.levels[i].stars = stars[i];
				GameStateBase.levels[i].bestScore = 100 * (i + 1);
			}
			GameStateBase.SaveResults();
		}

		[Fact]
		public void LevelPanelsShowStarsScoresAndLocks()
		{
			Start("Menu");
			SaveProgress(3, 1);
			Restart("Menu");
			Do("wait 2.5", "tap PlayButton", "wait 0.5");
			// With stars 3 and 1, bar 1 shows its third star and bar 2 has no second star. Bar 2
			// also shows its score of 200.
			Assert.True(Find(Bar + "1/0/StarBar/Star3").activeSelf);
			Assert.False(Find(Bar + "2/1/StarBar/Star2").activeSelf);
			Assert.Equal("Score:\n200", Get<SpriteText>(Bar + "2/ScoreText/Text").Text);
			Assert.Equal("Level 3", Get<SpriteText>(Bar + "3/LevelText/Text").Text);
			// Level 3 follows the completed ones and is playable. Level 4 is locked and shows no
			// score.
			Assert.Equal("Play\nnow!", Get<SpriteText>(Bar + "3/ScoreText/Text").Text);
			Assert.Equal("Win more\nto play!", Get<SpriteText>(Bar + "4/LevelText/Text").Text);
			Assert.Equal("", Get<SpriteText>(Bar + "4/ScoreText/Text").Text);
			// The second panel waits one screen width (1280) to the right and has no LevelBar3.
			Assert.Equal(1280f, Find("LevelsState/2LevelPanel").transform.localPosition.x);
			Assert.Null(Find("LevelsState/2LevelPanel/LevelBar3"));
			// Next slides both panels one width to the left. On the last panel, Next hides and
			// Previous shows.
			Do("tap LevelsSlider/NextButton", "wait 0.5");
			Assert.Equal(0f, Find("LevelsState/2LevelPanel").transform.localPosition.x);
			Assert.Equal(-1280f, Find("LevelsState/1LevelPanel").transform.localPosition.x);
			Assert.False(Find("LevelsSlider/NextButton").activeSelf);
			Assert.True(Find("LevelsSlider/PreviousButton").activeSelf);
		}

		[Fact]
		public void TappingAPlayableLevelLoadsCarSelectionThroughLoading()
		{
			Start("Menu");
			// With no saved progress, level 2 cannot be played, so tapping it leaves currentLevel
			// at -1.
			Do("wait 2.5", "tap PlayButton", "tap " + Bar + "2/1");
			Assert.Equal(-1, GameStateBase.currentLevel);
			Do("tap " + Bar + "1/0");
			Assert.Equal(0, GameStateBase.currentLevel);
			// Input stays locked during the transition, and the save already holds imageId 1.
			Assert.True(UIManager.IsInputLocked);
			Assert.Contains("\"imageId\":1", PlayerPrefs.GetString(MenuState.PLAYER_PREFS_SAVE_KEY));
			// Steps single frames, at most 30, until the scene leaves Menu.
			for (int frame = 0; frame < 30 && Application.loadedLevelName == "Menu"; frame++)
				Engine.Step();
			Assert.Equal("Loading", Application.loadedLevelName);
			Assert.Equal("CarSelection", LoadingState.levelToLoad);
			Do("wait 1");
			Assert.Equal("CarSelection", Application.loadedLevelName);
		}

		[Fact]
		public void ProgressSettingsCarAndAchievementsSurviveARestart()
		{
			Start("Menu");
			Assert.Equal(0, GameStateBase.GetLevelsCompleted());
			Assert.False(GameState.wonWithCar[2]);
			// Stars 2, 3 and 1 mean three completed levels and best scores 100 + 200 + 300 = 600.
			SaveProgress(2, 3, 1);
			GameState.achievementNitro = GameStateBase.AchievementState.Gold;
			GameState.wonWithCar[2] = true;
			GameState.selectedCarId = 3;
			GameState.selectedCarColor = new Color(0f, 0.5f, 1f);
			GameStateBase.SaveResults();
			// These values are changed after the save, so the checks below prove that the restart
			// reloads the saved values and does not just keep memory.
			GameStateBase.levels[0].stars = 0;
			GameState.achievementNitro = GameStateBase.AchievementState.None;
			GameState.selectedCarId = 0;
			Restart("Menu");
			Assert.Equal(3, GameStateBase.GetLevelsCompleted());
			Assert.Equal(600, GameStateBase.GetTotalScore());
			Assert.Equal(GameStateBase.AchievementState.Gold, GameState.achievementNitro);
			Assert.True(GameState.wonWithCar[2]);
			Assert.Equal(3, GameState.selectedCarId);
			Assert.Equal(0.5f, GameState.selectedCarColor.g, 3);
		}

		[Fact]
		public void AFreshSaveHasZeroValues()
		{
			// Set before Start, so the zero checks show that starting on a fresh save overwrites
			// in-memory values.
			GameState.selectedCarId = 2;
			GameState.wonWithCar[1] = true;
			Start("Menu");
			Assert.Equal(0, GameState.selectedCarId);
			Assert.False(GameState.wonWithCar[1]);
			Assert.Equal(0.6666667f, GameState.selectedCarColor.r, 4);
			Assert.True(GameStateBase.sound);
			Assert.Equal(0, GameStateBase.GetTotalScore());
		}

		[Fact]
		public void TheMenuStartsWhereTheGameReturnsTo()
		{
			// currentLevel 4 makes the menu open on the levels panel. With -1, both panels are
			// still active at one second into the start-up.
			GameStateBase.currentLevel = 4;
			Start("Menu");
			Do("wait 0.1");
			Assert.True(Find("LevelsPanel").activeSelf);
			Assert.False(Find("MainMenuPanel").activeSelf);
			GameStateBase.currentLevel = -1;
			Start("Menu");
			Do("wait 1");
			Assert.True(Find("MainMenuPanel").activeSelf && Find("LevelsPanel").activeSelf);
		}

		[Fact]
		public void LevelSpecificLoadReadsEachModeAndKeepsDefaultsForUnknownStrings()
		{
			GameState.LevelSpecific nitro = new GameState.LevelSpecific();
			nitro.Load(JSONObject.Parse("{\"mode\":\"nitro\",\"goal\":12.5,\"setting\":\"miamiRocks\",\"spline\":\"eight\",\"direction\":\"cw\",\"time\":60,\"obstacleInterval\":2,\"reverseLaneCount\":2,\"items\":[{\"type\":\"coin\",\"interval\":3,\"maxSeries\":4},{\"type\":\"sloMo\",\"interval\":9,\"maxSeries\":1}]}"), null);
			Assert.Equal(GameState.Mode.Nitro, nitro.mode);
			Assert.Equal(12.5f, nitro.goalNitro);
			Assert.Equal(GameState.Setting.MiamiRocks, nitro.setting);
			Assert.Equal(GameState.Spline.Eight, nitro.spline);
			Assert.Equal(GameState.Direction.CW, nitro.direction);
			Assert.Equal(2, nitro.reverseLaneCount);
			// Listed items become enabled. Index 1 is not listed and stays disabled. The coin
			// entry's maxSeries of 4 lands in index 0.
			Assert.True(nitro.items[10].enabled);
			Assert.True(nitro.items[10].isHelpful);
			Assert.False(nitro.items[1].enabled);
			Assert.Equal(4, nitro.items[0].maxSeries);

			GameState.LevelSpecific gates = new GameState.LevelSpecific();
			// The strings "moon", "loop" and "up" are not known, so the defaults MiamiBeach, Cross
			// and CCW are kept. The gates goal is read from a nested object.
			gates.Load(JSONObject.Parse("{\"mode\":\"gates\",\"goal\":{\"distance\":40,\"gateCount\":5,\"gateBonusTime\":3},\"setting\":\"moon\",\"spline\":\"loop\",\"direction\":\"up\",\"items\":[{\"type\":\"coin\"}]}"), null);
			Assert.Equal(GameState.Mode.Gates, gates.mode);
			Assert.Equal(5, gates.goalGates.gateCount);
			Assert.Equal(GameState.Setting.MiamiBeach, gates.setting);
			Assert.Equal(GameState.Spline.Cross, gates.spline);
			Assert.Equal(GameState.Direction.CCW, gates.direction);

			GameState.LevelSpecific destruction = new GameState.LevelSpecific();
			// A level without a coin item still loads but prints a warning.
			destruction.Load(JSONObject.Parse("{\"mode\":\"destruction\",\"goal\":900,\"items\":[{\"type\":\"bomb\"}]}"), null);
			Assert.Equal(900, destruction.goalDestruction);
			Assert.Contains("coin item must be enabled", Printed);
		}
	}
}
