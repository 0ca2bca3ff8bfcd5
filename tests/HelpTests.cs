/*
 * Checks the menu's help and about pages and the HTML engine that lays out their text. The scene
 * tests open the info pages from Menu, then read the positions, colours and widths of the
 * SpriteText runs it created. They also tap the about link at a point worked out from its
 * position. The layout tests instead register MonoDevice, whose font measures each character as 10
 * units wide and each line as 20 high. A snippet is compiled at a given width and the recorded
 * draw calls are compared, so expected coordinates can be worked out by hand.
 */
using System.Collections.Generic;
using System.Linq;
using HTMLEngine;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The help page, the about page's HTML and link, the HTML engine test screen, and the HTML layout rules.</summary>
	public class HelpTests : SceneTest
	{
		/// <summary>
		/// Finds every SpriteText under the named object, in the order GetComponentsInChildren
		/// returns them.
		/// </summary>
		private static List<SpriteText> Texts(string parent)
		{
			return Find(parent).GetComponentsInChildren<SpriteText>().ToList();
		}

		private static float Y(string name) => Find(name).transform.position.y;

		[Fact]
		public void HelpShowsOnItsPageBetweenAboutAndMessagesAndItsListScrollsByDragging()
		{
			Start("Menu");
			// After three seconds of menu start-up, the arrow opens the icon panel. Info opens the
			// slider, and Next moves it on to the help page.
			Do("wait 3", "tap ArrowToggle", "wait 1", "tap InfoButton", "wait 1", "tap NextButton", "wait 1");
			UIScrollList list = Get<UIScrollList>("InfoSlider/HelpPage/HelpScrollable");
			Assert.Equal(1, list.Count);
			Assert.NotNull(Find("HelpScrollable/Help"));
			Assert.Equal(new[] { -1280f, 0f, 1280f }, new[] { "AboutPage", "HelpPage", "MessagesPage" }.Select(page => Find(page).transform.position.x));
			// Help text clones are interleaved with headers. For a clone at position i (0, 2, 4,
			// 6), i / 2 picks the 0th to 3rd clone. Named items use their only match.
			float[] y = new[] { "HelpText(Clone)", "ControlsHeader", "HelpText(Clone)", "Pick-upsHeader", "HelpText(Clone)", "LevelsHeader", "HelpText(Clone)", "HelpPicture" }
				.Select((name, i) => Find("Help").transform.Cast<Transform>().Where(t => t.name == name).ElementAt(name == "HelpText(Clone)" ? i / 2 : 0).position.y).ToArray();
			for (int i = 1; i < y.Length; i++)
				Assert.True(y[i] < y[i - 1], "item " + i + " is not below the one before it");
			// The first help text sits at y 240, the top of the visible range checked after the
			// drag.
			Assert.Equal(240f, y[0], 3);
			Assert.Contains(Texts("Help"), t => t.Text.StartsWith("Coin: drive through one"));
			// Placeholders in braces must be replaced before the text is shown.
			Assert.DoesNotContain(Texts("Help"), t => t.Text.Contains("{Coins}"));

			// The view ends 280 below the centre: a drag up brings the last header and the picture into it.
			Assert.True(Y("LevelsHeader") < -280f);
			// A drag from screen y 100 to 590 moves the list so that its last header and the
			// picture come into the view.
			Do("touch 640 100", "touch 640 590", "release 640 590");
			Assert.InRange(Y("LevelsHeader"), -280f, 240f);
			Assert.InRange(Y("HelpPicture") - 64f, -280f, 240f);
		}

		[Fact]
		public void AboutPageIsLaidOutWithinTheListAndItsLinkOpensOnATapOnly()
		{
			Start("Menu");
			Do("wait 3", "tap ArrowToggle", "wait 1", "tap InfoButton", "wait 1");
			Transform content = Find("AboutContent").transform;
			List<SpriteText> runs = Texts("AboutContent");
			Assert.Equal("Lane Racer", runs[0].Text);
			Assert.Equal(new Color32(255, 210, 0, 255), (Color32)runs[0].color);
			// No run may end beyond 880 units, counting from its local x plus its total width.
			Assert.All(runs, t => Assert.True(t.transform.localPosition.x + t.TotalWidth <= 880f));
			UIButton image = content.GetComponentInChildren<UIButton>();
			Assert.Equal(new Vector2(256f, 128f), new Vector2(image.width, image.height));

			Vector3 link = runs.Single(t => t.Text == "www.publisher.example").transform.position;
			// The touch coordinates are the link's position shifted by 650 and 350 and cut to
			// integers.
			string at = " " + (int)(link.x + 650f) + " " + (int)(link.y + 350f);
			Take();
			Do("touch" + at, "release" + at);
			string opened = Take();
			Assert.Contains("\"event_identifier\":\"ad_click\"", opened);
			Assert.Contains("GoogleAnalytics.LogOpenURL: http://www.publisher.example/", opened);
			Assert.Contains("OpenURL: http://www.publisher.example/", opened);
			// The release is 6 units right of the touch, so it is not a tap and no URL opens.
			Do("touch" + at, "release " + (int)(link.x + 656f) + " " + (int)(link.y + 350f));
			Assert.DoesNotContain("OpenURL", Take());
		}

		[Fact]
		public void HtmlEngineTestScreenCompilesAtWidth50AndDrawsOnce()
		{
			Start("HTMLEngineTest");
			Do("wait 0.1");
			// The run count after the first frame must equal the count a second later, so the page
			// is built once and not every frame.
			int count = Texts("HTMLPage").Count;
			Do("wait 1");
			List<SpriteText> runs = Texts("HTMLPage");
			Assert.Equal(count, runs.Count);
			Assert.Equal(new[] { "Lane", "Racer", "A", "racing" }, runs.Take(4).Select(t => t.Text));
			// At width 50, any run containing a space must fit within 50. A single word may
			// overflow.
			Assert.All(runs, t => Assert.True(t.TotalWidth <= 50f || !t.Text.Contains(" ")));
		}

		/// <summary>A device whose fonts are 10 units a character and 20 a line, recording what they draw.</summary>
		private class MonoDevice : HtDevice
		{
			/// <summary>
			/// Shared with every font this device creates, so all draws land in one list in call
			/// order.
			/// </summary>
			public readonly List<string> drawn = new List<string>();

			public override HtFont LoadFont(string face, int size, bool bold, bool italic)
			{
				return new MonoFont(drawn);
			}

			public override HtImage LoadImage(string src)
			{
				// None of these snippets has images, so any image request fails the test.
				throw new System.NotSupportedException();
			}

			public override void FillRect(HtRect rect, HtColor color)
			{
			}
		}

		private class MonoFont : HtFont
		{
			private readonly List<string> drawn;

			public MonoFont(List<string> drawn) : base("mono", 10, false, false)
			{
				this.drawn = drawn;
			}

			public override float LineSpacing => 20f;

			public override float WhiteSize => 10f;

			public override HtSize Measure(string text) => new HtSize(10f * text.Length, 20f);

			/// <summary>
			/// Records text@x,y, so a whole layout can be compared as one joined string.
			/// </summary>
			public override void Draw(HtRect rect, HtColor color, string text) => drawn.Add(text + "@" + rect.X + "," + rect.Y);
		}

		private static HtCompiler Compile(string html, int width, out MonoDevice device)
		{
			// The device is a component and needs a GameObject. It is registered before
			// GetCompiler so that layout uses MonoFont's measures.
			device = new GameObject("Device").AddComponent<MonoDevice>();
			HtEngine.RegisterDevice(device);
			HtCompiler compiler = HtEngine.GetCompiler();
			compiler.Compile(html, width);
			compiler.Draw(0f);
			return compiler;
		}

		[Theory]
		[InlineData(75, "aaa bbb@0,0|ccc@0,20")]
		[InlineData(70, "aaa bbb@0,0|ccc@0,20")]
		[InlineData(69, "aaa@0,0|bbb@0,20|ccc@0,40")]
		[InlineData(20, "aaa@0,0|bbb@0,20|ccc@0,40")]
		public void WordsWrapAtTheWidth(int width, string expected)
		{
			// "aaa bbb" is 7 characters, or 70 units, so it fits on one line at 70 and 75 but not
			// at 69. The doubled space shows as one. At 20, every 30-unit word still gets its own
			// line, because words are not split.
			Compile("aaa  bbb\nccc", width, out MonoDevice device);
			Assert.Equal(expected, string.Join("|", device.drawn));
		}

		[Theory]
		[InlineData(35, 5, "u")]
		[InlineData(69, 19, "u")]
		[InlineData(25, 5, null)]
		[InlineData(75, 5, null)]
		[InlineData(35, 25, null)]
		public void GetLinkAnswersTheLinkUnderAPointElseNull(int x, int y, string link)
		{
			// "go" is 20 wide, and a 10-unit space puts "here" at 30 (40 wide, ending at 70).
			// After another space, "now" starts at 80, and <br> moves "next" to y 20. So x 35 and
			// 69 at y 5 or 19 fall on the link. x 25 and 75 fall on the spaces around it, and y 25
			// is on the second line.
			HtCompiler compiler = Compile("go <a href=\"u\">here</a> now<br>next", 1000, out MonoDevice device);
			Assert.Equal("go@0,0|here@30,0|now@80,0|next@0,20", string.Join("|", device.drawn));
			Assert.Equal(link, compiler.GetLink(x, y));
		}
	}
}
