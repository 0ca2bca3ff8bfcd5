// Stand-in for UnityEngine.WebCamTexture and WebCamDevice: a camera device stand-in. There is no real camera;
// two devices are listed (a front-facing and a back camera) and the texture yields a generated 640x480
// picture (a colour gradient that drifts with game time), so photo code has real pixels to copy.
namespace UnityEngine
{
	public struct WebCamDevice
	{
		internal string deviceName;
		internal bool frontFacing;

		public string name { get { return deviceName; } }
		public bool isFrontFacing { get { return frontFacing; } }
	}

	public class WebCamTexture : Texture
	{
		public string deviceName;

		public WebCamTexture(string deviceName)
		{
			this.deviceName = deviceName;
		}

		public static WebCamDevice[] devices
		{
			get
			{
				return new WebCamDevice[]
				{
					new WebCamDevice { deviceName = "Front Camera", frontFacing = true },
					new WebCamDevice { deviceName = "Back Camera", frontFacing = false }
				};
			}
		}

		public override int width { get { return 640; } }
		public override int height { get { return 480; } }
		public int videoRotationAngle { get { return 0; } }

		/// <summary>Starts and stops the device in Unity; the generated picture needs neither.</summary>
		public void Play() { }
		public void Stop() { }

		/// <summary>The generated frame: red grows to the right, green upwards, blue cycles with time.</summary>
		public Color GetPixel(int x, int y)
		{
			float t = Time.time;
			return new Color(x / (float)(width - 1), y / (float)(height - 1), 0.5f + 0.5f * Mathf.Sin(t), 1f);
		}

		public Color[] GetPixels()
		{
			Color[] c = new Color[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					c[y * width + x] = GetPixel(x, y);
				}
			}
			return c;
		}
	}
}
