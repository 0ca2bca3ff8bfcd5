// Stands in for the HTMLEngine plug-in core: the font base class that the game's HtmlFont
// subclasses; the compiler measures words with it and has it draw each text run.
using UnityEngine;

namespace HTMLEngine
{
	public abstract class HtFont
	{
		/// <summary>
		/// Takes the font's face, size and style as the plug-in's does; nothing reads them, so they are not kept.
		/// </summary>
		protected HtFont(string face, int size, bool bold, bool italic)
		{
		}

		/// <summary>
		/// Height of one line of text.
		/// </summary>
		public abstract float LineSpacing { get; }

		/// <summary>
		/// Width of the space between two words.
		/// </summary>
		public abstract float WhiteSize { get; }

		public abstract HtSize Measure(string text);

		public abstract void Draw(HtRect rect, HtColor color, string text);

		/// <summary>
		/// The engine's Instantiate, which a font's Draw uses to clone its text object.
		/// </summary>
		protected static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Object.Instantiate(original, position, rotation);
		}
	}
}
