/*
 * Runs the Menu scene in-process against a loopback statistics server on a port picked per test,
 * and checks what Razor posts and what stays queued in PlayerPrefs. Each test builds the scene
 * with StartMenu, pumps requests and frames with Settle, and reads the results from the printed
 * server log (Received) and the stored queue (Queue). Calling ServerUp before StartMenu lets the
 * posts arrive; without it they stay queued. A second class drives the race HUD tester scene with
 * key commands and checks the HUD's bars, texts and positions.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Boomlagoon.JSON;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Statistics (Razor) and analytics on the Menu scene. The statistics server stand-in runs in-process on a free port
	/// of the test's own, which Razor's Env.txt names, so other runs on the fixed port do not meet it.
	/// </summary>
	public class StatisticsTests : SceneTest
	{
		private readonly int port;
		private GameServer server;

		/// <summary>
		/// Binding to port 0 lets the OS choose a free loopback port; the listener is stopped right
		/// away so the test server can bind that port later.
		/// </summary>
		public StatisticsTests()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
		}

		/// <summary>
		/// The server exists only in tests that called ServerUp; base.Dispose then resets the
		/// engine, restores the console and deletes the data folder.
		/// </summary>
		public override void Dispose()
		{
			if (server != null)
				server.Dispose();
			base.Dispose();
		}

		private void ServerUp()
		{
			// The seed file is read from the test's build output folder.
			server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "seed.json"));
			server.Start();
		}

		/// <summary>Loads the Menu as the player does, with Razor's Env.txt (and Game.txt when given) the test's own.</summary>
		private void StartMenu(string game = null)
		{
			// The API URL carries this test's port, so Razor posts only to this test's server.
			TextAsset env = Asset("Env", "{ \"cobubApiUrl\": \"http://127.0.0.1:" + port + "/razor/index.php\" }");
			TextAsset gameText = game == null ? null : Asset("Game", game);
			// Both resets come before the loader is set, so a second StartMenu in one test begins
			// with a fresh engine; the queued entries in PlayerPrefs remain, as the first test
			// relies on.
			Engine.Reset();
			Fill.Reset();
			// The loader builds the scene, then puts the test's assets on the built Razor before
			// Engine.Step runs its first frame.
			Engine.SceneLoader = name =>
			{
				Scenes.Build(name);
				Razor razor = (Razor)UnityEngine.Object.FindObjectOfType(typeof(Razor));
				razor.jsonEnv = env;
				if (gameText != null)
					razor.jsonGame = gameText;
			};
			Scenes.RegisterResources();
			Engine.LoadScene("Menu", false);
			Engine.Step();
		}

		/// <summary>A text asset from a file in the test's folder (Resources.Load takes an absolute path as it is).</summary>
		private TextAsset Asset(string name, string text)
		{
			// The file is written with a .txt extension, but Resources.Load is given the path
			// without it.
			string file = Path.Combine(dataPath, "assets", name);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file + ".txt", text);
			return (TextAsset)Resources.Load(file, typeof(TextAsset));
		}

		/// <summary>Lets the posts finish: real time for each request, then a frame for Razor to read the reply and send the next.</summary>
		private static void Settle()
		{
			// Each of the 40 rounds waits up to 5000 ms for pending requests and then steps one
			// frame. A reply can therefore start the next queued post, up to 40 in a row.
			for (int i = 0; i < 40; i++)
			{
				WWW.WaitAll(5000);
				Engine.Step();
			}
		}

		private static void Quit()
		{
			// Quitting makes Razor post its session activity; the wait lets that request finish
			// before the test reads output.
			Engine.SendApplicationQuit();
			WWW.WaitAll(5000);
		}

		/// <summary>
		/// A missing key reads as "[]", which gives an empty queue.
		/// </summary>
		private static JSONArray Queue => JSONArray.Parse(PlayerPrefs.GetString(GameState.GetPlayerPrefsPrefix() + "CRData", "[]"));

		private static string[] Received(string text, string url)
		{
			// The server prints "statistics /ums/<url> <body>"; group 1 is the body.
			return Regex.Matches(text, "statistics /ums/" + url + " (.*)").Select(m => m.Groups[1].Value.Trim()).ToArray();
		}

		[Fact]
		public void StartPostsClientDataAndSendsAgainWhatAnEarlierRunLeftQueued()
		{
			StartMenu();
			Settle();
			Quit();
			// With no server up, both posts stay queued in the order they were made.
			Assert.Equal(new[] { "/ums/postClientData", "/ums/postActivityLog" }, Queue.Select(e => e.Obj.GetString("url")));

			ServerUp();
			StartMenu();
			Settle();
			string got = Take();
			// One client-data post is the entry left from the first run and one is this run's own;
			// the test reads the second of the two.
			Assert.Equal(2, Received(got, "postClientData").Length);
			Assert.Single(Received(got, "postActivityLog"));
			JSONObject client = JSONObject.Parse(Received(got, "postClientData")[1]);
			Assert.Equal("laneracer-android", client.GetString("appkey"));
			Assert.Equal("1280x720", client.GetString("resolution"));
			Assert.Equal(0, Queue.Length);

			// The race scene's own copy destroys itself in Awake: it posts nothing.
			Application.LoadLevel("Gameplay");
			Settle();
			Assert.DoesNotContain("post data", Take());
		}

		[Fact]
		public void PauseAndQuitPostTheSessionsActivityWithItsDuration()
		{
			ServerUp();
			StartMenu();
			Settle();
			Take();
			Do("pause");
			Settle();
			JSONObject activity = JSONObject.Parse(Assert.Single(Received(Take(), "postActivityLog")));
			Assert.Equal(32, activity.GetString("session_id").Length);
			// A duration made from whole seconds is a multiple of 1000 ms, for example 2 s gives
			// 2000.
			Assert.Equal(0, activity.GetNumber("duration") % 1000);
			Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", activity.GetString("start_millis"));

			Do("resume");
			Quit();
			Assert.Single(Received(Take(), "postActivityLog"));
		}

		[Fact]
		public void AnAdClickPostsItsEventAndAnalyticsLogsScreensAndUrls()
		{
			ServerUp();
			StartMenu();
			Settle();
			Assert.Contains("GoogleAnalytics.LogScreen: Main Menu", Take());
			Do("tap ClientLogo");
			Settle();
			string got = Take();
			Assert.Contains("GoogleAnalytics.LogOpenURL: market://search?q=pub:publisher.example", got);
			Assert.Equal("ad_click", JSONObject.Parse(Assert.Single(Received(got, "postEvent"))).GetString("event_identifier"));
			Assert.Equal(0, Queue.Length);
		}

		[Fact]
		public void AResumeWithin30SecondsKeepsTheSessionId()
		{
			StartMenu();
			// The resume comes within 30 seconds of the pause, so both pauses print the same id.
			Do("pause", "resume", "pause");
			string first = Assert.Single(SessionIds(Take()));

			// Pretend the last pause was 31 s ago; ids are made from the time to the second, so let one pass.
			PlayerPrefs.SetInt(GameState.GetPlayerPrefsPrefix() + "session_milis", UDID.GetSeconds() - 31);
			// The sleep makes sure the new id comes from a different second than the first.
			Thread.Sleep(1000);
			Do("resume", "pause");
			Assert.NotEqual(first, Assert.Single(SessionIds(Take())));
		}

		private static string[] SessionIds(string text)
		{
			// The same id printed more than once counts once.
			return Regex.Matches(text, "\"session_id\":\"(\\w+)\"").Select(m => m.Groups[1].Value).Distinct().ToArray();
		}

		[Fact]
		public void WithoutAnAppKeyNothingIsPosted()
		{
			ServerUp();
			// This Game.txt has no app key.
			StartMenu("{ \"watermark\": true }");
			Do("pause", "resume", "tap ClientLogo");
			Settle();
			Quit();
			Assert.DoesNotContain("post data", Printed);
			Assert.DoesNotContain("statistics /ums/", Printed);
			Assert.Equal(0, Queue.Length);
		}

		[Fact]
		public void TheQueueKeepsTheTenNewestWhileTheServerIsDown()
		{
			StartMenu();
			// The start post takes uid 1 and the 11 taps take uids 2 to 12. Of these 12 entries,
			// only the newest ten are kept, uids 3 to 12.
			for (int i = 0; i < 11; i++)
				Do("tap ClientLogo");
			Settle();
			Assert.Equal(Enumerable.Range(3, 10), Queue.Select(e => (int)e.Obj.GetNumber("uid")));
		}

		[Fact]
		public void AConfirmedPostRemovesOnlyItsOwnEntry()
		{
			StartMenu();
			Settle();
			// The server starts after the start-up post has already failed. Only the tap's event
			// is sent and confirmed, so the client-data entry with uid 1 stays.
			ServerUp();
			Do("tap ClientLogo");
			Settle();
			JSONObject left = Assert.Single(Queue).Obj;
			Assert.Equal(1, (int)left.GetNumber("uid"));
			Assert.Equal("/ums/postClientData", left.GetString("url"));
		}
	}

	/// <summary>The race HUD tester scene: RaceGUITester drives the race's RaceGUI from the keyboard.</summary>
	public class RaceGUITesterTests : SceneTest
	{
		[Fact]
		public void KeysDriveTheHudAndPauseReopensTheTutorial()
		{
			Start("RaceGUITester");
			Assert.Equal("Crash your way to 300 points within 60 seconds!", Get<SpriteText>("TutorialDestruction/DestructionText").Text);
			Do("tap TutorialNextButton", "tap TutorialNextButton", "tap TutorialStartButton");
			Assert.False(Find("Tutorial").activeSelf);
			// The combo text's x before any combo is the baseline for the slide checks below.
			float comboHiddenX = Find("ComboText").transform.localPosition.x;

			Do("key F1", "key F1", "key F3", "key F5", "key F5", "key F7", "key Q", "key C", "key T", "wait 3");
			Assert.Equal(0.8f, Get<UIProgressBar>("HpBar").Value, 3);
			Assert.Equal(0.9f, Get<UIProgressBar>("TimeBar").Value, 3);
			Assert.Equal(0.2f, Get<UIProgressBar>("ObjectiveBar").Value, 3);
			Assert.Equal("50", Get<SpriteText>("ScoreText").Text);
			Assert.InRange(float.Parse(Get<SpriteText>("Powerups/PowerupInvulnerability/Time").Text, System.Globalization.CultureInfo.InvariantCulture), 1.5f, 2.5f);
			Assert.InRange(Find("Powerups/PowerupInvulnerability").transform.localPosition.y, -1f, 1f);
			// The combo text has slid 100 units left of its hidden position.
			Assert.Equal(comboHiddenX - 100f, Find("ComboText").transform.localPosition.x, 1);
			Assert.Equal("10", Get<SpriteText>("ComboText").Text);
			Assert.True(Find("EndOfTimeText").activeSelf);

			Do("key V", "wait 3");
			// After key V and three seconds, the combo text is back at its hidden x and the
			// powerup has moved off below.
			Assert.Equal(comboHiddenX, Find("ComboText").transform.localPosition.x, 1);
			Assert.True(Find("Powerups/PowerupInvulnerability").transform.localPosition.y < -400f);
			Assert.False(Find("EndOfTimeText").activeSelf);
			Do("key T", "wait 1");
			// One second after key T, the end-of-time text is back at normal scale.
			Assert.Equal(Vector3.one, Find("EndOfTimeText").transform.localScale);

			// Pressing pause prints a line and shows the tutorial again.
			Do("tap PauseButton");
			Assert.Contains("pause pressed!", Printed);
			Assert.True(Find("Tutorial").activeSelf);
		}
	}
}
