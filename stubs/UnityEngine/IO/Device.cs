// Stand-in for Unity 4's device classes: Screen (a constant 1280x720 landscape phone), SystemInfo,
// Handheld, and the Android Java bridge (AndroidJavaClass/AndroidJavaObject). There is no phone and
// no Java here: Handheld.Vibrate and each Java method call print one line saying what would run.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}
	}

	public static class SystemInfo
	{
		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string operatingSystem
		{
			get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
		}

		/// <summary>Stable for a machine: an MD5 hex of its name.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
			Console.WriteLine("Handheld.Vibrate");
		}
	}

	/// <summary>
	/// A Java object seen through the bridge. Only its name is kept (the class name, or the owner's
	/// name and the field it was read from); Call prints "AndroidJavaObject(NAME).Call(METHOD, ARGS...)".
	/// </summary>
	public class AndroidJavaObject
	{
		protected readonly string javaName;

		public AndroidJavaObject(string className, params object[] args)
		{
			javaName = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Console.WriteLine("AndroidJavaObject(" + javaName + ").Call(" + methodName
				+ (args.Length > 0 ? ", " + string.Join(", ", args) : "") + ")");
		}

		/// <summary>A static field: a new AndroidJavaObject named after it, or default for other types.</summary>
		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(javaName + "." + fieldName);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
