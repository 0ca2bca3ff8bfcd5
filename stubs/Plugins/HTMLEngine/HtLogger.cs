// Stands in for the HTMLEngine plug-in core: the logger base class that the game's HtmlLogger
// subclasses, and the levels it is called with.
namespace HTMLEngine
{
	public enum HtLogLevel
	{
		Debug,
		Info,
		Warning,
		Error
	}

	public abstract class HtLogger
	{
		public abstract void Log(HtLogLevel level, string message);
	}
}
