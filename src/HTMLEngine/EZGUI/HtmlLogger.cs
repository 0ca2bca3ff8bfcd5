/*
 * Sends engine log messages to the Unity console with a level prefix, using the warning and error
 * calls for those levels.
 */
using UnityEngine;
namespace HTMLEngine.EZGUI
{
	/// <summary>
	/// Logging utility for debug messages.
	/// </summary>
	public class HtmlLogger : HtLogger
	{
		public HtmlLogger()
		{
		}

		public override void Log(HtLogLevel level, string message)
		{
			// Levels outside these four write nothing, as there is no default case.
			switch (level)
			{

				case HtLogLevel.Debug:
					Debug.Log("[DEBUG]" + message);
					break;

				case HtLogLevel.Info:
					Debug.Log("[INFO]" + message);
					break;

				case HtLogLevel.Warning:
					Debug.LogWarning("[WARN]" + message);
					break;

				case HtLogLevel.Error:
					Debug.LogError("[ERROR]" + message);
					break;
			}
		}
	}
}
