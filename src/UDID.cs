using System;
using UnityEngine;

/// <summary>
/// Device id and wall clock for the statistics sessions.
/// </summary>
public class UDID
{
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static string GetUniqueID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// Whole seconds since 1970 (UTC): Razor compares differences with a number of seconds and
	/// multiplies them by 1000 to report milliseconds. Kept across runs in PlayerPrefs, so it is
	/// wall-clock time.
	/// </summary>
	public static int GetSeconds()
	{
		return (int) (DateTime.UtcNow - EPOCH).TotalSeconds;
	}
}
