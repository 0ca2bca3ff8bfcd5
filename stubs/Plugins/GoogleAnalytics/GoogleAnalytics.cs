// Stands in for the Google Analytics plug-in: each report is printed as one line instead of being
// sent.
using UnityEngine;

public class GoogleAnalytics
{
	private static GoogleAnalytics instance;

	/// <summary>
	/// Created on first use.
	/// </summary>
	public static GoogleAnalytics Instance
	{
		get
		{
			if (instance == null)
				instance = new GoogleAnalytics();
			return instance;
		}
	}

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics.LogScreen: " + title);
	}

	public void LogEvent(string category, string action, int value)
	{
		Debug.Log("GoogleAnalytics.LogEvent: " + category + " " + action + " " + value);
	}

	public void LogOpenURL(string url)
	{
		Debug.Log("GoogleAnalytics.LogOpenURL: " + url);
	}
}
