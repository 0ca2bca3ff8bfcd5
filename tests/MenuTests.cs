/*
 * Runs the Menu scene as a player would and checks its start-up timing, button layout, saved
 * toggles, outgoing links and quitting. Printed and Take give the harness's printed log; Take also
 * empties it. Without-prize layout is tested by swapping MenuState's private static parsed game
 * JSON, through reflection, for a copy without the prize entry. The swap is undone in finally,
 * because the field is static and would otherwise leak into later tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The main menu's jobs, through the player's Menu scene.</summary>
	public class MenuTests : SceneTest
	{
		[Fact]
		public void StartStylesTheMenuAndBringsInTheMainMenuAfterTwoSeconds()
		{
			Start("Menu");
			// The title text comes from the params JSON.
			Assert.Equal(MenuState.jsonParamsRoot.GetString("title"), Get<SpriteText>("MainMenuState/Title").Text);
			Assert.True(Get<MenuState>("MenuState").backgroundMusic.isPlaying);
			Assert.Equal(8, GameStateBase.levels.Count);
			// The levels panel shows first. By 2.5 s the main menu has replaced it.
			Do("wait 1.5");
			Assert.True(Find("LevelsPanel").activeSelf);
			Do("wait 1");
			Assert.True(Find("MainMenuPanel").activeSelf);
			Assert.False(Find("LevelsPanel").activeSelf);
			// With a prize there are three bottom buttons, 128 apart and centred on 0.
			Assert.Equal(new Vector3(520f, -240f, 0f), Find("ArrowToggle").transform.localPosition);
			Assert.Equal(-128f, Find("HighscoreButton").transform.localPosition.x);
			Assert.Equal(0f, Find("PrizeButton").transform.localPosition.x);
			Assert.Equal(128f, Find("MessageButton").transform.localPosition.x);
			Assert.Contains("GoogleAnalytics.LogScreen: Main Menu", Printed);
		}

		[Fact]
		public void WithoutAPrizeTwoBottomButtonsRemain()
		{
			JSONObject root = MenuState.jsonGameRoot, withoutPrize = new JSONObject();
			foreach (KeyValuePair<string, JSONValue> pair in root)
				if (pair.Key != "prize")
					withoutPrize.Add(pair.Key, pair.Value);
			FieldInfo gameRoot = typeof(MenuState).GetField("_jsonGameRoot", BindingFlags.NonPublic | BindingFlags.Static);
			// Set before Start, so the scene reads the copy without the prize.
			gameRoot.SetValue(null, withoutPrize);
			try
			{
				Start("Menu");
				Do("wait 2.5");
				Assert.False(Find("PrizeButton").activeSelf);
				// With two buttons left, they close up to -64 and 64.
				Assert.Equal(-64f, Find("HighscoreButton").transform.localPosition.x);
				Assert.Equal(64f, Find("MessageButton").transform.localPosition.x);
			}
			finally
			{
				gameRoot.SetValue(null, root);
			}
		}

		[Fact]
		public void OneWatermarkIsKeptAcrossMenuLoads()
		{
			Start("Menu");
			Assert.Single(GameObject.FindGameObjectsWithTag("Watermark"));
			Application.LoadLevel("Menu");
			Do("wait 0.1");
			// After Menu loads again, there is still exactly one object tagged Watermark.
			Assert.Single(GameObject.FindGameObjectsWithTag("Watermark"));
		}

		[Fact]
		public void TrophyReminderPopsWhileTheCompletedCountDiffers()
		{
			// The saved trophy count of 3 differs from the 0 completed levels of a fresh game, so
			// the reminder appears. Saving 0 makes the counts equal, and it stays hidden.
			PlayerPrefs.SetInt("LAST_TROPHY_STATE", 3);
			PlayerPrefs.Save();
			Start("Menu");
			Do("wait 3.5");
			GameObject reveal = Find("RevealTrophy");
			Assert.True(reveal.activeSelf);
			Assert.True(reveal.transform.localScale.x > 0.5f);
			PlayerPrefs.SetInt("LAST_TROPHY_STATE", 0);
			Restart("Menu");
			Do("wait 3");
			Assert.False(Find("RevealTrophy").activeSelf);
		}

		[Fact]
		public void IconPanelButtonsAreEnabledOnlyWhenTheShowingMoveEnds()
		{
			Start("Menu");
			Do("wait 2.5");
			Vector3 hidden = Find("IconPanel").transform.position;
			Do("tap ArrowToggle");
			// The panel slides up 480. Its buttons stay disabled for at least 0.3 s and are
			// enabled by 0.8 s, once the move ends.
			Assert.False(Get<UIButton>("SoundToggle").controlIsEnabled);
			Do("wait 0.3");
			Assert.False(Get<UIButton>("SoundToggle").controlIsEnabled);
			Do("wait 0.5");
			Assert.True(Get<UIButton>("SoundToggle").controlIsEnabled);
			Assert.Equal(hidden.y + 480f, Find("IconPanel").transform.position.y, 2);
			// Hiding the panel again disables its buttons at once.
			Do("tap ArrowToggle");
			Assert.False(Get<UIButton>("InfoButton").controlIsEnabled);
			Assert.True(Find("MoreButton").activeSelf);
		}

		[Fact]
		public void SoundAndVibrationTogglesAreKeptAfterARestart()
		{
			Start("Menu");
			Do("wait 2.5", "tap ArrowToggle", "wait 1", "tap SoundToggle", "tap VibrationToggle");
			// Sound off drops the listener volume to 0.
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(Find("SoundStickerOff").activeSelf);
			Assert.False(Find("VibrationStickerOn").activeSelf);
			// After a restart, both toggles are read back off, and the volume is 0 from the first
			// frames.
			Restart("Menu");
			Do("wait 0.1");
			Assert.False(GameStateBase.sound);
			Assert.False(GameStateBase.vibration);
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(Find("SoundStickerOff").activeSelf);
			// Turning sound back on restores volume 1.
			Do("wait 2.5", "tap ArrowToggle", "wait 1", "tap SoundToggle");
			Assert.Equal(1f, AudioListener.volume);
		}

		[Fact]
		public void TermsOfUseAndTheClientPageOpenTheirUrls()
		{
			Start("Menu");
			Do("wait 2.5", "tap TermsOfUseButton");
			// Take empties the log, so the next Take holds only the logo tap's lines.
			Assert.Contains("OpenURL: http://mobile.publisher.example/files/terms-of-use-mobile/", Take());
			Do("tap ClientLogo");
			string printed = Take();
			Assert.Contains("GoogleAnalytics.LogOpenURL: market://search?q=pub:publisher.example", printed);
			Assert.Contains("OpenURL: market://search?q=pub:publisher.example", printed);
			Assert.Contains("adding id", printed);
		}

		[Fact]
		public void EscapeQuits()
		{
			Start("Menu");
			// Escape, after the first frame, asks the engine to quit.
			Do("wait 0.1", "key Escape");
			Assert.True(Engine.QuitRequested);
		}
	}
}
