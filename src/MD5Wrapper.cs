using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 of a string as the server expects it: UTF-8 bytes, lowercase hex.
/// </summary>
public class MD5Wrapper
{
	public static string Md5Sum(string text)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
		StringBuilder hex = new StringBuilder();
		foreach (byte b in hash)
		{
			hex.Append(b.ToString("x2"));
		}
		return hex.ToString();
	}
}
