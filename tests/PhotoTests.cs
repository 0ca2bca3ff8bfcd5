/*
 * Opens the trophy page of the Menu scene the way a player would and checks how the cup fills with
 * completed levels, how a camera photo is taken, saved to TrophyPhoto.png and shown again after a
 * restart, and how the shared Trophy.png is composed. OpenTrophy saves the progress and a
 * logged-in nick, then restarts Menu so the page is built from saved data. For the share test, a
 * GameServer on a free loopback port answers the game's requests while serverUrl points at it; the
 * old URL is put back afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The trophy page's jobs (MakePhotoState), through the player's Menu scene.</summary>
	public class PhotoTests : SceneTest
	{
		/// <summary>Saves that many completed levels and a logged-in nick, then opens the trophy page as a player would.</summary>
		private void OpenTrophy(int completed, string nick = "Speedy")
		{
			// Stars are set and saved in a running Menu, then the scene restarts so the trophy
			// page reads the saved values rather than the live ones.
			Start("Menu");
			for (int i = 0; i < GameStateBase.levels.Count; i++)
				GameStateBase.levels[i].stars = i < completed ? 1 : 0;
			GameStateBase.SaveResults();
			Session.Login("speedy@example.com", "hash", 7, nick);
			Restart("Menu");
			// The two Next taps move the results slider on to the trophy page.
			Do("wait 2.5", "tap HighscoreButton", "tap ResultsSlider/NextButton", "tap ResultsSlider/NextButton", "wait 0.3");
		}

		private static Texture PhotoTexture => Find("Display/Photo").renderer.material.mainTexture;

		private string PhotoFile => Path.Combine(dataPath, "TrophyPhoto.png");

		private Texture2D ReadPng(string name)
		{
			// The 4x4 size is only a start: LoadImage resizes the texture to the PNG it reads.
			Texture2D t = new Texture2D(4, 4);
			t.LoadImage(File.ReadAllBytes(Path.Combine(dataPath, name)));
			return t;
		}

		[Theory]
		[InlineData(2, "25%", false, false)]
		[InlineData(3, "37%", true, false)]
		[InlineData(8, "100%", true, true)]
		public void TheCupFillsByCompletedLevels(int completed, string percent, bool nick, bool unlocked)
		{
			OpenTrophy(completed);
			// Percent is completed/8 with the fraction cut off: 3 levels give 37.5, shown as 37%.
			Assert.Equal(percent, Get<SpriteText>("ProgressText").Text);
			Transform full = Find("ImageFull").transform;
			// The full-cup image is scaled in height and its texture is scaled by the same
			// fraction, so the cup is cut off rather than squashed.
			Assert.Equal(Find("ImageEmpty").transform.localScale.y * completed / 8f, full.localScale.y, 3);
			Assert.Equal(completed / 8f, full.renderer.material.mainTextureScale.y, 3);
			// The nick is shown from 3 completed levels on, but its text is set either way.
			Assert.Equal(nick, Find("PlayerText").activeSelf);
			Assert.Equal("Speedy", Get<SpriteText>("PlayerText").Text);
			// The photo, plate and camera button appear only with all 8 levels done; until then
			// the client text shows instead.
			Assert.Equal(!unlocked, Find("ClientText").activeSelf);
			Assert.Equal(unlocked, Find("Display/Photo").activeSelf);
			Assert.Equal(unlocked, Find("Display/Plate").activeSelf);
			Do("tap OpenCameraButton");
			Assert.Equal(unlocked, Find("MakePhotoButton").activeSelf);
		}

		[Fact]
		public void APhotoIsTakenSavedAndShownAgainAfterARestart()
		{
			OpenTrophy(8);
			// Sending is disabled until a photo exists.
			Assert.False(Get<UIButton>("SendToFriendButton").controlIsEnabled);
			Do("tap OpenCameraButton");
			WebCamTexture camera = Assert.IsType<WebCamTexture>(PhotoTexture);
			Assert.Equal("Front Camera", camera.deviceName);
			Do("tap MakePhotoButton");
			Texture2D photo = Assert.IsType<Texture2D>(PhotoTexture);
			// Column 639 is the last column of a 640-wide frame, so matching there shows that the
			// whole width of the camera frame was copied.
			Assert.Equal(camera.GetPixel(639, 0).r, photo.GetPixel(639, 0).r);
			Assert.True(Get<UIButton>("SendToFriendButton").controlIsEnabled);
			Assert.Equal(640, ReadPng("TrophyPhoto.png").width);

			// After a restart the photo comes back from the saved file as a 480-high Texture2D,
			// not from the camera.
			Restart("Menu");
			Do("wait 2.5", "tap HighscoreButton", "tap ResultsSlider/NextButton", "tap ResultsSlider/NextButton", "wait 0.3");
			Texture2D again = Assert.IsType<Texture2D>(PhotoTexture);
			Assert.Equal(480, again.height);
			// Removing the blue channel before comparing to pure red checks the other channels of
			// that pixel whatever its blue value.
			Assert.Equal(new Color32(255, 0, 0, 255).ToString(), ((Color32)(again.GetPixel(639, 0) - new Color(0f, 0f, again.GetPixel(639, 0).b, 0f))).ToString());
			Do("tap CloseCameraButton", "wait 0.5");
			Assert.True(Find("MainMenuPanel").activeSelf);
			Assert.False(Find("ResultsPanel").activeSelf);
		}

		[Fact]
		public void SendToFriendSharesTheTrophyWithTheServersLinks()
		{
			// The server runs on a free port of the test's own, which the game's Env.txt is made to name.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			// Binding to port 0 lets the system choose a free port; the listener is stopped again
			// so the server can bind that same port.
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// Kept so the finally block can put the old server URL back for later tests.
			string url = MenuState.jsonEnvRoot.GetString("serverUrl");
			MenuState.jsonEnvRoot.Add("serverUrl", "http://127.0.0.1:" + port + "/");
			try
			{
				using (GameServer server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "seed.json")))
				{
					server.Start();
					OpenTrophy(8);
					Do("tap OpenCameraButton", "tap MakePhotoButton");
					// Waits for the web requests the photo started, then a short step lets their
					// results be handled.
					WWW.WaitAll(5000);
					Do("wait 0.1");
					// Drains earlier output so only the share call remains to be found.
					Take();
					Do("tap SendToFriendButton");
				}
			}
			finally
			{
				MenuState.jsonEnvRoot.Add("serverUrl", url);
			}
			string trophy = Path.Combine(dataPath, "Trophy.png");
			// Sharing goes through one Java call carrying the title, the text with the store
			// links, the chooser label and the path of the saved Trophy.png.
			Assert.Contains("AndroidJavaObject(com.unity3d.player.UnityPlayer.currentActivity).Call(sharePhoto, My Lane Racer trophy, "
				+ "I won every level of Lane Racer!\n\nAndroid: https://play.google.com/store/apps/details?id=com.example.laneracer\n"
				+ "iOS: https://itunes.apple.com/app/id000000000\n, Share via, " + trophy + ")", Printed);
			Texture2D image = ReadPng("Trophy.png");
			Assert.Equal(808, image.width);
			Assert.Equal(546, image.height);
		}

		[Fact]
		public void TheTrophyImageHoldsTheCentreCroppedPhotoWithThePlateBlendedOver()
		{
			// A 640x480 photo is cropped to 640x387 from row 46: rows outside that are red, the rest blue.
			Color red = new Color(1f, 0f, 0f), blue = new Color(0f, 0f, 1f);
			Texture2D photo = new Texture2D(640, 480);
			for (int y = 0; y < 480; y++)
				for (int x = 0; x < 640; x++)
					photo.SetPixel(x, y, y < 46 || y >= 433 ? red : blue);
			File.WriteAllBytes(PhotoFile, photo.EncodeToPNG());
			OpenTrophy(8);
			// The plate: half-transparent white on its left half, clear on its right.
			Texture2D plate = Get<MakePhotoState>("MakePhotoState").plateImage;
			for (int y = 0; y < 160; y++)
				for (int x = 0; x < 264; x++)
					plate.SetPixel(x, y, new Color(1f, 1f, 1f, x < 132 ? 0.5f : 0f));
			Do("tap SendToFriendButton");

			Texture2D image = ReadPng("Trophy.png");
			// Rows 321 to 480 span the plate's 160 rows and columns 278 to 541 its 264 columns.
			// Its left 132 columns (278 to 409) blend half white over blue into (0.5, 0.5, 1), and
			// the clear right half leaves the photo's blue.
			foreach (int y in new[] { 321, 400, 480 })
			{
				AssertColor(new Color(0.5f, 0.5f, 1f, 1f), image.GetPixel(278, y));
				AssertColor(new Color(0.5f, 0.5f, 1f, 1f), image.GetPixel(409, y));
				AssertColor(blue, image.GetPixel(410, y));
				AssertColor(blue, image.GetPixel(541, y));
			}
			// Outside the slot the blank cup art stays.
			AssertColor(new Color(0f, 0f, 0f, 0f), image.GetPixel(277, 400));
			AssertColor(new Color(0f, 0f, 0f, 0f), image.GetPixel(400, 481));
		}

		private static void AssertColor(Color expected, Color actual)
		{
			// Each channel may differ by up to 0.01, since the colours pass through an 8-bit PNG.
			Assert.True(Mathf.Abs(expected.r - actual.r) < 0.01f && Mathf.Abs(expected.g - actual.g) < 0.01f
				&& Mathf.Abs(expected.b - actual.b) < 0.01f && Mathf.Abs(expected.a - actual.a) < 0.01f, expected + " != " + actual);
		}
	}
}
