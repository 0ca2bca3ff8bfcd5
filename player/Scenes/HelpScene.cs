using HTMLEngine.EZGUI;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Help scene, which the menu's HelpCreator loads additively: the help block, which lays its entries out
	/// between their headers and attaches itself to the menu's help scroll list. Also the HTML device that the
	/// about page and the HTML engine test share.
	/// </summary>
	public static class HelpScene
	{
		public static void Build()
		{
			GameObject help = Kit.Obj("Help");
			HelpLayout layout = help.AddComponent<HelpLayout>();
			help.AddComponent<UIListItemContainer>();
			help.AddComponent<HelpAttacher>();
			help.AddComponent<ReplaceHelpStrings>().helpLayout = layout;
			layout.helpText = (TextAsset)Resources.Load("Help", typeof(TextAsset));
			layout.textPrefab = Kit.Prefab("HelpText", o => Style(o.AddComponent<SpriteText>(), 28f, 860f)).GetComponent<SpriteText>();
			UIButton picture = Kit.Button("HelpPicture", help.transform);
			picture.SetSize(256f, 128f);
			layout.headers = new[] { Header("Controls", help), Header("Pick-ups", help), Header("Levels", help), picture.gameObject };
		}

		private static GameObject Header(string text, GameObject help)
		{
			SpriteText header = Kit.Text(text + "Header", help.transform, text);
			Style(header, 40f, 0f);
			return header.gameObject;
		}

		private static void Style(SpriteText text, float size, float maxWidth)
		{
			text.characterSize = size;
			text.maxWidth = maxWidth;
			text.anchor = SpriteText.Anchor_Pos.Upper_Center;
		}

		/// <summary>
		/// An object with an HtmlDevice under parent: a regular and a bold font, and the image sprite (a UIButton).
		/// </summary>
		public static HtmlDevice HtmlDevice(string name, Transform parent)
		{
			HtmlDevice device = Kit.Add<HtmlDevice>(name, parent);
			device.fonts = new[] { Font("HtmlFont"), Font("HtmlBoldFont") };
			device.sprite = Kit.Prefab("HtmlSprite", o =>
			{
				o.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
				o.AddComponent<UIButton>();
			});
			return device;
		}

		private static SpriteText Font(string name)
		{
			return Kit.Prefab(name, o => o.AddComponent<SpriteText>().characterSize = 24f).GetComponent<SpriteText>();
		}
	}
}
