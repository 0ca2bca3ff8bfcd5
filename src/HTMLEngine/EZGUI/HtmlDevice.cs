/*
 * Adapts the HTML layout engine to EZGUI in Unity: the device clones its template SpriteText and
 * sprite objects into fonts and images, which the engine then measures and draws. Text is measured
 * with SpriteText widths and drawn as a new SpriteText clone per run. Images draw by moving and
 * sizing their UIButton under the device's parent transform.
 */
namespace HTMLEngine.EZGUI
{
	using UnityEngine;
	
	public class HtmlDevice : HtDevice
	{
		public SpriteText[]	fonts;
		public GameObject	sprite;

		public HtmlDevice()
		{
		}

		public struct NamedFont
		{
			public string		name;
			public SpriteText	font;
		}

		/// <summary>
		/// Bold requests use the second template when at least two exist, otherwise the first;
		/// face, size and italic only reach the HtFont base. Each call clones a new SpriteText.
		/// </summary>
		public override HTMLEngine.HtFont LoadFont(string face, int size, bool bold, bool italic)
		{
			HtmlFont font = new HtmlFont( face, size, bold, italic );
			font.parent = transform.parent;
			if(bold && fonts.Length > 1)
			{
				font.spriteText = (SpriteText)Instantiate(fonts[1]);
			}
			else
			{
				font.spriteText = (SpriteText)Instantiate(fonts[0]);
			}
			return font;
		}

		public override HtImage LoadImage(string src)
		{
			GameObject spr;

			spr = (GameObject)Instantiate(sprite);
			spr.renderer.material = new Material(spr.renderer.material);
			Texture2D texture2d = (Texture2D)Resources.Load("Html/" + src);
			spr.renderer.material.mainTexture = texture2d;
			// src must parse as an integer and is a 1-based index into the Html array, so "3"
			// reads element 2. The entry's width and height go to HtmlImage, which scales them by
			// 0.1.
			var data = MenuState.jsonImagesRoot.GetArray("Html")[ (int.Parse(src) - 1) ].Obj;
			return new HtmlImage(spr, transform.parent, (int)data.GetNumber("width"), (int)data.GetNumber("height"));
		}

		public override void FillRect(HtRect rect, HtColor color)
		{
		}
	}

	public class HtmlFont : HtFont
	{
		public SpriteText	spriteText;
		public Transform	parent;
		private float		whiteSize;

		public HtmlFont(string face, int size, bool bold, bool italic) : base(face, size, bold, italic)
		{
			whiteSize = 0.0f;
		}

		public override float LineSpacing
		{
			get
			{
				return spriteText.lineHeight;
			}
		}

		public override float WhiteSize
		{
			get
			{
				if(whiteSize == 0.0f)
				{
					// The width of three spaces minus that of two, each set between dashes, gives
					// one space's width. The result is cached, so it is measured once unless it
					// comes out as zero.
					whiteSize = (spriteText.GetWidth("-   -") - (spriteText.GetWidth("-  -")));
				}
				return whiteSize;
			}
		}

		public override HTMLEngine.HtSize Measure(string text)
		{
			float width = 0.0f;
			string [] lines = text.Split('\n');
			float afterWidth = spriteText.GetWidth("-  -");
			for(int i = 0; i < lines.Length; i++)
			{
				if(string.IsNullOrEmpty(lines[i]))
				{
					continue;
				}

				// Dashes around the line keep its leading and trailing spaces in the width;
				// subtracting the dash-and-space frame leaves the text's own width.
				width = Mathf.Max(width, spriteText.GetWidth("- " + lines[i] + " -") - afterWidth );
			}
			// Height counts every line, empty ones included, so "a\n\nb" gives three line
			// spacings.
			return new HtSize(width, LineSpacing * lines.Length);
		}

		public override void Draw(HtRect rect, HtColor color, string text)
		{
			GameObject 	cloneObject;
			SpriteText	clone;

			// Y is negated to turn downward layout coordinates into Unity's upward axis.
			cloneObject 		= (GameObject)Instantiate( spriteText.gameObject, new Vector3(rect.X, -rect.Y, 1000), Quaternion.identity );
			clone 				= cloneObject.GetComponent<SpriteText>();
			clone.color 		= new Color32(color.R, color.G, color.B, color.A);
			clone.Text 			= text;
			clone.maxWidth 		= rect.Width;
			cloneObject.transform.parent = parent;
		}
	}

	public class HtmlImage : HtImage
	{
		private Transform	parent;
		private UIButton	sprite;
		private GameObject go;

		public HtmlImage(GameObject _go, Transform _parent, int width, int height)
		{
			parent 		= _parent;
			go 			= _go;
			go.transform.parent = parent;
			sprite 		= go.GetComponent<UIButton>();
			sprite.width= width * 0.1f;
			sprite.height=height * 0.1f;
			go.renderer.material.mainTextureScale = new Vector2(1, 1);
		}

		/// <summary>
		/// Returns width of image.
		/// </summary>
		public override int Width
		{
			get
			{
				sprite.CalcSize();
				 return sprite == null ? 1 : (int)sprite.width;
			}
		}
		
		/// <summary>
		/// Returns height of image.
		/// </summary>
		public override int Height
		{
			get
			{
				sprite.CalcSize();
				return sprite == null ? 1 : (int)sprite.height;
			}
		}


		public override void Draw(HtRect rect, HtColor color)
		{
			// rect gives the top-left corner; adding half the size moves the button to the center.
			go.transform.localPosition = new Vector3(rect.X, -rect.Y, 0) + new Vector3(rect.Width / 2f, -rect.Height / 2f, 0);
			UIButton button 	= go.GetComponent<UIButton>();
			button.color 		= new Color32(color.R, color.G, color.B, color.A);
			button.width= rect.Width;
			button.height= rect.Height;
			go.transform.parent = parent;
		}
	}
}
