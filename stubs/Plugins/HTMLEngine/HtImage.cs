// Stands in for the HTMLEngine plug-in core: the image base class that the game's HtmlImage
// subclasses; the compiler lays an <img> out at its size and has it draw itself.
namespace HTMLEngine
{
	public abstract class HtImage
	{
		public abstract int Width { get; }

		public abstract int Height { get; }

		public abstract void Draw(HtRect rect, HtColor color);
	}
}
