using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Menu scene's help part: the info panel's HelpCreator, which loads the Help scene, the help page's scroll
	/// list, which the Help scene's help block joins, and the about page, whose HTML is laid out in its scroll list.
	/// </summary>
	public static partial class MenuScene
	{
		static partial void AddHelp()
		{
			// The info panel is saved inactive: its HelpCreator loads the Help scene when the panel first shows, so the
			// help block finds the help page's list active, whichever panel the menu starts on.
			Kit.Add<HelpCreator>("HelpCreator", infoSlider.transform.parent);
			infoSlider.transform.parent.gameObject.SetActive(false);

			UIScrollList list = List("AboutScrollable", infoPages[0].transform);
			List("HelpScrollable", infoPages[1].transform);
			// The page starts 10 units inside the list's top left corner; HTMLText wraps at its width less 20.
			Transform content = Kit.Obj("AboutContent", list.transform, -440f, 250f).transform;
			HTMLText html = HelpScene.HtmlDevice("HTMLText", content).gameObject.AddComponent<HTMLText>();
			html.htmlText = (TextAsset)Resources.Load("About", typeof(TextAsset));
			html.scrollList = list;
		}

		private static UIScrollList List(string name, Transform page)
		{
			UIScrollList list = Kit.Add<UIScrollList>(name, page);
			list.transform.localPosition = new Vector3(0f, -20f, 0f);
			list.viewableArea = new Vector2(900f, 520f);
			return list;
		}
	}
}
