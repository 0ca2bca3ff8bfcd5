// Stands in for the HTMLEngine plug-in core: the compiler. Compile reads the HTML the game's
// pages use (text, <p>, <br>, <b>/<strong>, <i>/<em>, <font face size color>, <a href>,
// <img src width height>, entities such as &amp;) and lays it out left to right, line by line,
// wrapping words within the width; Draw hands each text run to its HtFont and each image to its
// HtImage with their rectangles; GetLink answers the href under a point.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace HTMLEngine
{
	public class HtCompiler
	{
		private const string DEFAULT_FACE = "Arial";
		private const int DEFAULT_SIZE = 14;
		private static readonly HtColor DEFAULT_COLOR = new HtColor(255, 255, 255, 255);
		// Images are drawn untinted.
		private static readonly HtColor IMAGE_COLOR = new HtColor(255, 255, 255, 255);
		private static readonly Regex ATTRIBUTE = new Regex("([\\w-]+)\\s*(?:=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s\"'>]+)))?");

		private class Style
		{
			public string tag;
			public string face;
			public int size;
			public bool bold;
			public bool italic;
			public HtColor color;
			public string link;

			public Style Copy(string newTag)
			{
				Style style = (Style)MemberwiseClone();
				style.tag = newTag;
				return style;
			}
		}

		/// <summary>
		/// A text run (font and text) or an image, with its place on the page.
		/// </summary>
		private class Item
		{
			public HtFont font;
			public string text;
			public HtImage image;
			public HtColor color;
			public string link;
			public HtRect rect;
		}

		private readonly List<Item> items = new List<Item>();
		private readonly List<Item> line = new List<Item>();
		private readonly List<Style> styles = new List<Style>();
		private readonly Dictionary<string, HtFont> fonts = new Dictionary<string, HtFont>();
		private HtDevice device;
		private int width;
		private float x;
		private float y;
		private bool pendingSpace;
		private bool gapDone;

		private Style CurrentStyle
		{
			get { return styles[styles.Count - 1]; }
		}

		private HtFont CurrentFont
		{
			get
			{
				Style s = CurrentStyle;
				string key = s.face + "|" + s.size + "|" + s.bold + "|" + s.italic;
				HtFont font;
				if (!fonts.TryGetValue(key, out font))
				{
					font = device.LoadFont(s.face, s.size, s.bold, s.italic);
					fonts[key] = font;
				}
				return font;
			}
		}

		/// <summary>
		/// Lays the page out within width, replacing an earlier layout.
		/// </summary>
		public void Compile(string html, int width)
		{
			device = HtEngine.Device;
			this.width = width;
			items.Clear();
			line.Clear();
			styles.Clear();
			Style root = new Style();
			root.face = DEFAULT_FACE;
			root.size = DEFAULT_SIZE;
			root.color = DEFAULT_COLOR;
			styles.Add(root);
			x = 0;
			y = 0;
			pendingSpace = false;
			gapDone = true;

			int pos = 0;
			while (pos < html.Length)
			{
				int lt = html.IndexOf('<', pos);
				while (lt >= 0 && lt + 1 < html.Length && !char.IsLetter(html[lt + 1]) && html[lt + 1] != '/' && html[lt + 1] != '!')
					lt = html.IndexOf('<', lt + 1);
				if (lt < 0)
				{
					AddText(html.Substring(pos));
					break;
				}
				AddText(html.Substring(pos, lt - pos));
				if (string.CompareOrdinal(html, lt, "<!--", 0, 4) == 0)
				{
					int end = html.IndexOf("-->", lt + 4);
					pos = end < 0 ? html.Length : end + 3;
					continue;
				}
				int gt = html.IndexOf('>', lt);
				if (gt < 0)
					gt = html.Length;
				Tag(html.Substring(lt + 1, gt - lt - 1));
				pos = gt + 1;
			}
			if (line.Count > 0)
				FinishLine();
		}

		/// <summary>
		/// Has every text run and image of the layout draw itself.
		/// </summary>
		public void Draw(float deltaTime)
		{
			foreach (Item item in items)
			{
				if (item.image != null)
					item.image.Draw(item.rect, item.color);
				else
					item.font.Draw(item.rect, item.color, item.text);
			}
		}

		/// <summary>
		/// The href of the link drawn at that point, else null.
		/// </summary>
		public string GetLink(int x, int y)
		{
			foreach (Item item in items)
			{
				if (item.link != null && item.rect.Contains(x, y))
					return item.link;
			}
			return null;
		}

		private void Tag(string body)
		{
			bool closing = body.StartsWith("/");
			if (closing)
				body = body.Substring(1);
			body = body.Trim();
			int nameEnd = 0;
			while (nameEnd < body.Length && char.IsLetterOrDigit(body[nameEnd]))
				nameEnd++;
			string name = body.Substring(0, nameEnd).ToLowerInvariant();
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			foreach (Match m in ATTRIBUTE.Matches(body.Substring(nameEnd)))
			{
				string value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
				attributes[m.Groups[1].Value.ToLowerInvariant()] = DecodeEntities(value);
			}

			switch (name)
			{
				case "b":
				case "strong":
				case "i":
				case "em":
				case "font":
				case "a":
					if (closing)
						PopStyle(name);
					else
						PushStyle(name, attributes);
					break;
				case "p":
					ParagraphBreak();
					break;
				case "br":
					if (!closing)
						FinishLine();
					break;
				case "img":
					if (!closing)
						AddImage(attributes);
					break;
				case "html":
				case "body":
					break;
				default:
					HtEngine.Log(HtLogLevel.Warning, "Unknown tag <" + (closing ? "/" : "") + name + ">");
					break;
			}
		}

		private void PushStyle(string name, Dictionary<string, string> attributes)
		{
			Style style = CurrentStyle.Copy(name);
			string value;
			if (name == "b" || name == "strong")
				style.bold = true;
			else if (name == "i" || name == "em")
				style.italic = true;
			else if (name == "a")
			{
				if (attributes.TryGetValue("href", out value))
					style.link = value;
			}
			else
			{
				if (attributes.TryGetValue("face", out value))
					style.face = value;
				int size;
				if (attributes.TryGetValue("size", out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out size))
					style.size = size;
				HtColor color;
				if (attributes.TryGetValue("color", out value))
				{
					if (HtColor.TryParse(value, out color))
						style.color = color;
					else
						HtEngine.Log(HtLogLevel.Warning, "Unknown color " + value);
				}
			}
			styles.Add(style);
		}

		/// <summary>
		/// Closes the innermost open tag of that name and every tag opened inside it.
		/// </summary>
		private void PopStyle(string name)
		{
			if (name == "strong")
				name = "b";
			else if (name == "em")
				name = "i";
			for (int i = styles.Count - 1; i > 0; i--)
			{
				string tag = styles[i].tag == "strong" ? "b" : styles[i].tag == "em" ? "i" : styles[i].tag;
				if (tag == name)
				{
					styles.RemoveRange(i, styles.Count - i);
					return;
				}
			}
		}

		/// <summary>
		/// Words are separated by white space, which collapses to one space and is dropped at the
		/// start of a line.
		/// </summary>
		private void AddText(string text)
		{
			StringBuilder word = new StringBuilder();
			foreach (char c in text)
			{
				if (char.IsWhiteSpace(c))
				{
					if (word.Length > 0)
						AddWord(word.ToString());
					word.Length = 0;
					pendingSpace = true;
				}
				else
				{
					word.Append(c);
				}
			}
			if (word.Length > 0)
				AddWord(word.ToString());
		}

		private void AddWord(string rawWord)
		{
			string word = DecodeEntities(rawWord);
			Style style = CurrentStyle;
			HtFont font = CurrentFont;
			bool space = pendingSpace && line.Count > 0;
			pendingSpace = false;
			gapDone = false;

			float gap = space ? font.WhiteSize : 0;
			float wordWidth = font.Measure(word).Width;
			// A word that follows a run of the same style joins that run.
			Item last = line.Count > 0 ? line[line.Count - 1] : null;
			bool join = last != null && last.font == font && last.text != null && last.link == style.link && last.color.Equals(style.color);
			if (join)
			{
				string joined = last.text + (space ? " " : "") + word;
				float joinedWidth = font.Measure(joined).Width;
				if (last.rect.X + joinedWidth <= width)
				{
					last.text = joined;
					last.rect.Width = joinedWidth;
					x = last.rect.X + joinedWidth;
					return;
				}
			}
			if ((join || x + gap + wordWidth > width) && line.Count > 0)
			{
				FinishLine();
				gap = 0;
			}
			Item item = new Item();
			item.font = font;
			item.text = word;
			item.color = style.color;
			item.link = style.link;
			item.rect = new HtRect(x + gap, 0, wordWidth, font.LineSpacing);
			line.Add(item);
			x = item.rect.X + wordWidth;
		}

		private void AddImage(Dictionary<string, string> attributes)
		{
			string src;
			attributes.TryGetValue("src", out src);
			HtImage image = device.LoadImage(src);
			string value;
			int imageWidth = image.Width;
			int imageHeight = image.Height;
			if (attributes.TryGetValue("width", out value))
				int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out imageWidth);
			if (attributes.TryGetValue("height", out value))
				int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out imageHeight);

			float gap = pendingSpace && line.Count > 0 ? CurrentFont.WhiteSize : 0;
			pendingSpace = false;
			gapDone = false;
			if (x + gap + imageWidth > width && line.Count > 0)
			{
				FinishLine();
				gap = 0;
			}
			Item item = new Item();
			item.image = image;
			item.color = IMAGE_COLOR;
			item.link = CurrentStyle.link;
			item.rect = new HtRect(x + gap, 0, imageWidth, imageHeight);
			line.Add(item);
			x = item.rect.X + imageWidth;
		}

		/// <summary>
		/// Ends the line: it is as tall as its tallest item (an empty line as tall as the current
		/// font's line) and every item sits on its bottom.
		/// </summary>
		private void FinishLine()
		{
			float lineHeight = 0;
			foreach (Item item in line)
			{
				if (item.rect.Height > lineHeight)
					lineHeight = item.rect.Height;
			}
			if (line.Count == 0)
				lineHeight = CurrentFont.LineSpacing;
			foreach (Item item in line)
			{
				item.rect.Y = y + lineHeight - item.rect.Height;
				items.Add(item);
			}
			line.Clear();
			y += lineHeight;
			x = 0;
			pendingSpace = false;
		}

		/// <summary>
		/// Ends the current line and leaves one empty line before the next paragraph, once,
		/// and not at the top of the page.
		/// </summary>
		private void ParagraphBreak()
		{
			if (line.Count > 0)
				FinishLine();
			if (!gapDone)
			{
				y += CurrentFont.LineSpacing;
				gapDone = true;
			}
			pendingSpace = false;
		}

		private static string DecodeEntities(string text)
		{
			if (text.IndexOf('&') < 0)
				return text;
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			while (pos < text.Length)
			{
				int amp = text.IndexOf('&', pos);
				int semi = amp < 0 ? -1 : text.IndexOf(';', amp);
				if (semi < 0)
				{
					sb.Append(text, pos, text.Length - pos);
					break;
				}
				sb.Append(text, pos, amp - pos);
				string name = text.Substring(amp + 1, semi - amp - 1);
				string decoded = null;
				int code;
				switch (name)
				{
					case "amp": decoded = "&"; break;
					case "lt": decoded = "<"; break;
					case "gt": decoded = ">"; break;
					case "quot": decoded = "\""; break;
					case "apos": decoded = "'"; break;
					case "nbsp": decoded = " "; break;
					default:
						if (name.StartsWith("#x") && int.TryParse(name.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							decoded = char.ConvertFromUtf32(code);
						else if (name.StartsWith("#") && int.TryParse(name.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
							decoded = char.ConvertFromUtf32(code);
						break;
				}
				if (decoded == null)
				{
					sb.Append('&');
					pos = amp + 1;
				}
				else
				{
					sb.Append(decoded);
					pos = semi + 1;
				}
			}
			return sb.ToString();
		}
	}
}
