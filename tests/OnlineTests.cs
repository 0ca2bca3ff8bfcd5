/*
 * Runs the menu's online features against a local GameServer: leaderboard, registration, score
 * sending, messages and prize. It also tests the communication tester screen. Each test gets its
 * own server on a port found by binding a listener to port 0 and releasing it, seeded from
 * seed.json. The game is pointed at the server by replacing MenuState's parsed Env root through
 * reflection. Post and AddRacers build server-side data over HTTP, while the scene is driven with
 * Do. Dispose stops the server once and clears the injected roots so they are read from file
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The online jobs against the server stand-in, in-process on a free port named by the game's Env root; then the rules.</summary>
	public class OnlineTests : SceneTest
	{
		/// <summary>
		/// Static, so one client serves every test instance.
		/// </summary>
		private static readonly HttpClient http = new HttpClient();
		private readonly int port;
		private readonly GameServer server;
		/// <summary>
		/// Records whether the server still needs disposing, because ServerDown may run inside a
		/// test and again in Dispose.
		/// </summary>
		private bool serverUp = true;

		public OnlineTests()
		{
			// Port 0 lets the OS choose a free port. The listener is stopped so the server can
			// bind that port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "seed.json"));
			server.Start();
			SetRoot("_jsonEnvRoot", JSONObject.Parse("{ \"serverUrl\": \"http://127.0.0.1:" + port + "/\" }"));
			// The register tab fills its mail field from this variable, as the registration test
			// checks.
			Environment.SetEnvironmentVariable("USER_EMAIL", "me@phone.example");
		}

		public override void Dispose()
		{
			ServerDown();
			SetRoot("_jsonEnvRoot", null);
			SetRoot("_jsonGameRoot", null);
			Environment.SetEnvironmentVariable("USER_EMAIL", null);
			base.Dispose();
		}

		private void ServerDown()
		{
			if (serverUp)
				server.Dispose();
			serverUp = false;
		}

		/// <summary>Sets MenuState's parsed Env.txt or Game.txt; null reads the file again.</summary>
		private static void SetRoot(string field, JSONObject root)
		{
			typeof(MenuState).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, root);
		}

		private JSONObject Post(string path, string form)
		{
			StringContent content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
			// Blocks on Result and parses every reply as JSON.
			return JSONObject.Parse(http.PostAsync("http://127.0.0.1:" + port + "/" + path, content).Result.Content.ReadAsStringAsync().Result);
		}

		/// <summary>Registers racer01..racerN with 2900, 2800... points at level 0.</summary>
		private void AddRacers(int count)
		{
			// Racer i gets 3000 - 100 * i points, so racer01 has 2900 and racer25 has 500. All are
			// above the player's 152. Passwords are secret1, secret2 and so on, sent as their MD5.
			for (int i = 1; i <= count; i++)
			{
				string nick = "racer" + i.ToString("00");
				int id = (int)Post("register", "nick=" + nick + "&mail=" + nick + "@example.com&password=secret" + i).GetNumber("userId");
				Post("sendScore", "gameId=laneracer&level=0&points=" + (3000 - 100 * i) + "&userId=" + id + "&passwordHash=" + MD5Wrapper.Md5Sum("secret" + i));
			}
		}

		/// <summary>The Menu on its main menu, with this total score saved as after a game.</summary>
		private void StartMenu(int points)
		{
			Start("Menu");
			// With 0 points nothing is saved. Otherwise the score goes into level 0 and a restart
			// reads it back. The three-second wait lets the menu's start-up finish.
			if (points > 0)
			{
				GameStateBase.levels[0].bestScore = points;
				GameStateBase.SaveResults();
				Restart("Menu");
			}
			Do("wait 3");
		}

		private void RegisterAs(string nick, string wait)
		{
			// The mail field is prefilled, so only the nick and password are typed.
			Do("type NickText " + nick, "type PasswordText secret7", "tap ConfirmButton", "wait " + wait);
		}

		private static bool Active(string name) => Find(name) != null && Find(name).activeInHierarchy;

		private static string Text(string name) => Get<SpriteText>(name).Text;

		/// <summary>
		/// A row without LeaderboardBar, such as the gap row, gives null.
		/// </summary>
		private static LeaderboardBar Bar(int index) => Find("LeaderboardList").transform.GetChild(index).GetComponent<LeaderboardBar>();

		/// <summary>
		/// Joins the text that the immediate-mode GUI drew this frame.
		/// </summary>
		private static string Screen() => string.Join("\n", GUI.FrameText);

		[Fact]
		public void Leaderboard_LoadsTwoSecondsThenTopTwentyDotsAndThePlayerScrolledTo()
		{
			// 25 racers rank above speedy, putting speedy 26th. The list shows the top 20, a gap
			// row and the player: 22 rows.
			AddRacers(25);
			int id = (int)Post("register", "nick=speedy&mail=me@phone.example&password=secret7").GetNumber("userId");
			Post("sendScore", "gameId=laneracer&level=0&points=152&userId=" + id + "&passwordHash=" + MD5Wrapper.Md5Sum("secret7"));
			Session.Login("me@phone.example", MD5Wrapper.Md5Sum("secret7"), id, "speedy");
			StartMenu(152);
			// The board is still loading at 1.9 s and is shown by 2.1 s.
			Do("tap HighscoreButton", "wait 1.9");
			Assert.True(Active("Loading"));
			Assert.False(Active("LeaderboardList"));
			Do("wait 0.2");
			Assert.False(Active("Loading"));
			UIScrollList list = Get<UIScrollList>("LeaderboardList");
			Assert.True(list.gameObject.activeInHierarchy);
			Assert.Equal(22, list.Count);
			Assert.Equal("1. racer01", Bar(0).playerText.Text);
			Assert.Equal(MenuState.GetColor(MenuState.jsonParamsRoot.GetObject("menu").GetObject("panesColor")), Bar(0).label.color);
			Assert.Equal("20. racer20", Bar(19).playerText.Text);
			Assert.Null(Bar(20));
			Assert.Equal("26. speedy", Bar(21).playerText.Text);
			Assert.Equal(new Color(1f, 0.9f, 0f, 1f), Bar(21).label.color);
			// The list is scrolled to its end, where the player's row is.
			Assert.Equal(1f, list.ScrollPosition);
			Assert.Equal("Your score:\n152 points", Text("YourScoreText"));
			// The board reloads about a minute after it first showed: not yet 59.5 s later, but by
			// 60.5 s.
			Do("wait 59.5");
			Assert.False(Active("Loading"));
			Do("wait 1");
			Assert.True(Active("Loading"));
		}

		[Fact]
		public void ServerDown_ConnectionErrorAndOfflineTabs()
		{
			// The server is stopped before the scene starts, so the board shows the connection
			// error.
			ServerDown();
			StartMenu(152);
			Do("tap HighscoreButton", "wait 2.1");
			Assert.True(Active("ConnectionError"));
			Assert.False(Active("LeaderboardList"));
			Do("tap RegisterButton", "wait 0.1");
			Assert.True(Active("OfflineTab"));
			Do("tap OKButton", "wait 0.1");
			Assert.False(Active("Popups"));
			Do("tap SendScoreButton", "wait 0.1");
			Assert.True(Active("OfflineTab"));
		}

		[Fact]
		public void Register_ShowsEachServerErrorThenLogsInForGood()
		{
			AddRacers(1);
			StartMenu(0);
			Do("tap HighscoreButton", "wait 2.1", "tap RegisterButton", "wait 0.1");
			Assert.Equal("me@phone.example", Get<UITextField>("MailText").Text);
			Do("tap CancelButton", "wait 0.1");
			Assert.False(Active("Popups"));
			Do("tap RegisterButton", "wait 0.1");
			JSONObject texts = MenuState.jsonParamsRoot.GetObject("menu").GetObject("popup").GetObject("tabs").GetObject("registeringFailed").GetObject("texts");
			// Each case ends with the error text keyed by its fourth entry. OK returns to the
			// register tab for the next attempt.
			foreach (string[] c in new[]
			{
				new[] { "ab", "me@phone.example", "secret7", "badNickLength" },
				new[] { "me!", "me@phone.example", "secret7", "badNickLetters" },
				new[] { "racer01", "me@phone.example", "secret7", "nickOrMailNotUnique" },
				new[] { "speedy", "me@phone.example", "abc", "badPassword" },
				new[] { "speedy", "nomail", "secret7", "badMail" },
			})
			{
				Do("type NickText " + c[0], "type MailText " + c[1], "type PasswordText " + c[2], "tap ConfirmButton", "wait 1.1");
				Assert.Equal(texts.GetString(c[3]), Text("RegisteringFailedTab/ErrorText"));
				Do("tap OKButton", "wait 0.1");
				Assert.True(Active("RegisterTab"));
			}
			Do("type MailText me@phone.example");
			// A unique nick, a valid mail and secret7 pass, and the popups close two seconds
			// later.
			RegisterAs("speedy", "1.1");
			Assert.True(Active("RegisteringSuccessTab"));
			Assert.True(Session.IsLoggedIn());
			Do("wait 2");
			Assert.False(Active("Popups"));
			// The restart shows that the login was saved.
			Restart("Menu");
			Assert.Equal("speedy", Session.GetNick());
			Assert.Equal("me@phone.example", Session.GetLogin());
		}

		[Fact]
		public void SendScore_ZeroPointsThenRegistersSendsAndRefreshesOrFails()
		{
			StartMenu(0);
			Do("tap HighscoreButton", "wait 2.1", "tap SendScoreButton", "wait 0.1");
			// With zero points, Send Score shows its own tab instead of asking to register.
			Assert.True(Active("ZeroPointsTab"));
			Do("tap OKButton", "wait 0.1");
			Assert.False(Active("Popups"));
			StartMenu(152);
			Do("tap HighscoreButton", "wait 2.1", "tap SendScoreButton", "wait 0.1");
			Assert.True(Active("RegisterTab"));
			// Registering from Send Score goes straight on to sending the score, then refreshes
			// the board with speedy first.
			RegisterAs("speedy", "3.1");
			Assert.True(Active("SendingScoreTab"));
			Do("wait 1.1");
			Assert.True(Active("SendingScoreSuccessTab"));
			Assert.True(Active("Loading"));
			Do("wait 2.1");
			Assert.False(Active("Popups"));
			Assert.Equal("1. speedy", Bar(0).playerText.Text);
			Assert.Equal("152 points", Bar(0).scoreText.Text);
			// A login the server does not know makes the next send fail.
			Session.Login("ghost@example.com", "unknown", 99, "ghost");
			Do("tap SendScoreButton", "wait 1.1");
			Assert.True(Active("SendingScoreFailedTab"));
		}

		[Fact]
		public void Messages_FetchedWithThePopupNewestFirstAndTheCounterBumped()
		{
			StartMenu(0);
			Do("tap MessageButton", "wait 0.1");
			Assert.True(Active("GettingMessagesTab"));
			Do("wait 1");
			Assert.False(Active("Popups"));
			UIScrollList list = Get<UIScrollList>("MessagesList");
			// The seed holds three messages, listed newest first and all unread, so the counter
			// starts at 3.
			Assert.Equal(3, list.Count);
			MessageBar newest = list.transform.GetChild(0).GetComponent<MessageBar>();
			Assert.Equal("2014-07-01 09:15", newest.msgDateText.Text);
			Assert.Equal("2014-06-02 10:00", list.transform.GetChild(2).GetComponent<MessageBar>().msgDateText.Text);
			Assert.True(newest.msgClosedSprite.gameObject.activeSelf);
			Assert.Equal("3", Text("CounterText"));
			// Opening a message lowers the counter, and after a restart it is still shown as
			// opened.
			Do("tap MsgWhiteSticker");
			Assert.True(newest.msgOpenedSprite.gameObject.activeSelf);
			Assert.Equal("2", Text("CounterText"));
			Do("tap BackButton", "wait 0.1");
			Assert.True(Find("MessagesCounter").transform.localScale.x > 1.05f);
			Restart("Menu");
			Do("wait 3", "tap MessageButton", "wait 1.1");
			Assert.True(Find("MessagesList").transform.GetChild(0).GetComponent<MessageBar>().msgOpenedSprite.gameObject.activeSelf);
		}

		[Fact]
		public void Prize_ClaimRegistersFirstThenShowsTheCodeAndUsage()
		{
			StartMenu(0);
			Do("tap PrizeButton", "wait 0.5");
			Assert.Equal("Lane Racer cap", Text("PrizeName"));
			Assert.Equal("0/3", Text("PrizeUsage"));
			// Claiming needs a registered user, so Claim opens the register tab first.
			Do("tap ClaimButton", "wait 0.1");
			Assert.True(Active("RegisterTab"));
			RegisterAs("speedy", "3.1");
			Assert.True(Active("GettingPrizeTab"));
			Do("wait 1.1");
			Assert.True(Active("ShowPrizeTab"));
			// The code comes from the seed, and usage goes from 0/3 to 1/3.
			Assert.Equal("CAP-1001", Text("CodeText"));
			Assert.Equal(MenuState.jsonGameRoot.GetObject("prize").GetString("description"), Text("ShowPrizeTab/DescriptionText"));
			Assert.Equal("1/3", Text("PrizeUsage"));
		}

		[Fact]
		public void NoPrize_ButtonAndPanelGone()
		{
			JSONObject game = new JSONObject();
			// Game.txt is read again from the build output without its prize entry, then injected.
			// Dispose clears it.
			foreach (KeyValuePair<string, JSONValue> pair in JSONObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Game.txt"))))
				if (pair.Key != "prize")
					game.Add(pair.Key, pair.Value);
			SetRoot("_jsonGameRoot", game);
			StartMenu(0);
			Assert.False(Active("MainMenuState/PrizeButton"));
			Assert.Null(Find("PrizePage"));
			// Without a prize page, two Next taps reach the photo page, and there is no further
			// Next.
			Do("tap HighscoreButton", "tap NextButton", "tap NextButton");
			Assert.True(Active("MakePhotoPage"));
			Assert.False(Active("ResultsSlider/NextButton"));
		}

		[Fact]
		public void CommunicationTester_EachRequestShowsStatusAndResponse()
		{
			Start("CommunicationTester");
			Do("type Username tester", "type Email tester@example.com", "type Password secret99", "click Register", "wait 0.2");
			// "click" presses a tester button named by its caption. Each request shows its status
			// and response in the frame's text.
			Assert.Contains("Zalogowany jako:\ntester@example.com\n[Logout]\nstatus:DONE\nresponse:OK", Screen());
			Do("click Logout", "wait 0.1");
			Assert.Contains("[Login]", Screen());
			Do("type Email tester@example.com", "type Password secret99", "click Login", "wait 0.2");
			Assert.Contains("[Logout]", Screen());
			Do("type Level 0", "type Points 2150", "click Send Score", "wait 0.2", "click Get Highscore", "wait 0.2");
			Do("click Get Messages", "click Get Price Usage", "wait 0.2", "click Get Price", "wait 0.2");
			string screen = Screen();
			Assert.Contains("[Send Score]\nstatus:DONE\nresponse:OK", screen);
			Assert.Contains("**1)pts: 2150, login: tester**", screen);
			Assert.Contains("[2014-07-01 09:15] The prize is on", screen);
			Assert.Contains("response:OK == 0/3", screen);
			Assert.Contains("response:OK\nname:Lane Racer cap\nurlhttp://prize.example/redeem\ncodeCAP-1001", screen);
		}
	}
}
