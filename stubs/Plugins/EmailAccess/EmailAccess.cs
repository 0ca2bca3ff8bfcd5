// Stands in for the Android account-mail plug-in, which reads the mail address of the device's
// account: here it is the environment variable USER_EMAIL, or "" when that is unset.
public static class EmailAccess
{
	public static string GetUserEmail()
	{
		return System.Environment.GetEnvironmentVariable("USER_EMAIL") ?? "";
	}
}
