// Stands in for the HTMLEngine plug-in core: the device base class (a component) that the
// game's HtmlDevice subclasses to make fonts and images out of EZ GUI objects.
using UnityEngine;

namespace HTMLEngine
{
	public abstract class HtDevice : MonoBehaviour
	{
		public abstract HtFont LoadFont(string face, int size, bool bold, bool italic);

		public abstract HtImage LoadImage(string src);

		public abstract void FillRect(HtRect rect, HtColor color);
	}
}
