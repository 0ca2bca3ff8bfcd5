using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Menu scene's help part: the info panel's HelpCreator, which loads the Help scene, and the about page, whose
	/// HTML is laid out in its scroll list.
	/// </summary>
	public static partial class MenuScene
	{
		static partial void AddHelp()
		{
			Kit.Add<HelpCreator>("HelpCreator", infoSlider.transform.parent);

			UIScrollList list = Kit.Add<UIScrollList>("AboutScrollable", infoPages[0].transform);
			list.transform.localPosition = new Vector3(0f, -20f, 0f);
			list.viewableArea = new Vector2(900f, 520f);
			// The page starts 10 units inside the list's top left corner; HTMLText wraps at its width less 20.
			Transform content = Kit.Obj("AboutContent", list.transform, -440f, 250f).transform;
			HTMLText html = HelpScene.HtmlDevice("HTMLText", content).gameObject.AddComponent<HTMLText>();
			html.htmlText = (TextAsset)Resources.Load("About", typeof(TextAsset));
			html.scrollList = list;
		}
	}
}
