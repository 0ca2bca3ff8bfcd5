using UnityEngine;

/// <summary>
/// The logged-in player, kept in PlayerPrefs so it outlives a restart. A user id of 0 means nobody
/// is logged in.
/// </summary>
public static class Session
{
	/// <summary>
	/// Logs in the player the server gave userID. With a userID of 0 the server is asked first which
	/// player the login (mail) and password hash belong to.
	/// </summary>
	public static void Login(string login, string passwordHash, int userID, string nick = "")
	{
		if (userID == 0)
		{
			Communication.Instance.Login(login, passwordHash);
			return;
		}
		Store(login, passwordHash, userID, nick);
	}

	public static void Logout()
	{
		Store(string.Empty, string.Empty, 0, string.Empty);
	}

	public static bool IsLoggedIn()
	{
		return GetUserID() != 0;
	}

	public static string GetLogin()
	{
		return PlayerPrefs.GetString(Key("login"), string.Empty);
	}

	public static string GetNick()
	{
		return PlayerPrefs.GetString(Key("nick"), string.Empty);
	}

	public static int GetUserID()
	{
		return PlayerPrefs.GetInt(Key("userID"), 0);
	}

	public static string GetPasswordHash()
	{
		return PlayerPrefs.GetString(Key("passwordHash"), string.Empty);
	}

	private static void Store(string login, string passwordHash, int userID, string nick)
	{
		PlayerPrefs.SetString(Key("login"), login);
		PlayerPrefs.SetString(Key("passwordHash"), passwordHash);
		PlayerPrefs.SetInt(Key("userID"), userID);
		PlayerPrefs.SetString(Key("nick"), nick);
		PlayerPrefs.Save();
	}

	private static string Key(string name)
	{
		return GameState.GetPlayerPrefsPrefix() + "session_" + name;
	}
}
