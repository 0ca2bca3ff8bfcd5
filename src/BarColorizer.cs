using UnityEngine;

/// <summary>
/// Gives a leaderboard row's label the panes colour of Params.txt, unless the leaderboard has set
/// ignore to keep its highlight.
/// </summary>
public class BarColorizer : MonoBehaviour
{
	public bool ignore;

	private void Start()
	{
		if (!ignore)
		{
			GetComponent<UIButton>().SetColor(MenuState.GetColor(MenuState.jsonParamsRoot.GetObject("menu").GetObject("panesColor")));
		}
	}
}
