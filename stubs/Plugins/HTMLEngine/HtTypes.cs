// Stands in for the HTMLEngine plug-in core: the rectangle, size and colour values passed between
// the compiler and the game's device, font and image classes. Layout units: x to the right,
// y downwards from the top left corner of the page.
namespace HTMLEngine
{
	public struct HtRect
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;

		public HtRect(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		internal bool Contains(float x, float y)
		{
			return x >= X && x < X + Width && y >= Y && y < Y + Height;
		}
	}

	public struct HtSize
	{
		public float Width;
		public float Height;

		public HtSize(float width, float height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct HtColor
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		public HtColor(byte r, byte g, byte b, byte a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		/// <summary>
		/// Reads "#rrggbb", "#rgb" or one of a few colour names; false for anything else.
		/// </summary>
		internal static bool TryParse(string text, out HtColor color)
		{
			color = new HtColor(0, 0, 0, 255);
			string s = text.Trim().ToLowerInvariant();
			switch (s)
			{
				case "black": s = "#000000"; break;
				case "white": s = "#ffffff"; break;
				case "red": s = "#ff0000"; break;
				case "green": s = "#008000"; break;
				case "blue": s = "#0000ff"; break;
				case "yellow": s = "#ffff00"; break;
				case "gray":
				case "grey": s = "#808080"; break;
			}
			if (s.Length == 4 && s[0] == '#')
				s = "#" + s[1] + s[1] + s[2] + s[2] + s[3] + s[3];
			int rgb;
			if (s.Length != 7 || s[0] != '#' || !int.TryParse(s.Substring(1), System.Globalization.NumberStyles.AllowHexSpecifier, null, out rgb))
				return false;
			color = new HtColor((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
			return true;
		}
	}
}
