// Stands in for the HTMLEngine plug-in core: the entry point where the game registers its device
// and logger and gets a compiler.
namespace HTMLEngine
{
	public static class HtEngine
	{
		internal static HtDevice Device { get; private set; }
		private static HtLogger logger;

		public static void RegisterLogger(HtLogger htLogger)
		{
			logger = htLogger;
		}

		public static void RegisterDevice(HtDevice device)
		{
			Device = device;
		}

		/// <summary>
		/// A new compiler; it uses the device registered when Compile runs.
		/// </summary>
		public static HtCompiler GetCompiler()
		{
			return new HtCompiler();
		}

		internal static void Log(HtLogLevel level, string message)
		{
			if (logger != null)
				logger.Log(level, message);
		}
	}
}
