using Boomlagoon.JSON;
using System.Collections;
using UnityEngine;

/// <summary>
/// Prize panel: the prize named by "prize" in Game.txt, how many of its codes the server has given
/// out; the claim button beside them runs the pop-ups' claim (registration first when not logged in).
/// </summary>
public class PrizeState : MonoBehaviour
{
	public SpriteText nameText;
	public SpriteText descriptionText;
	public SpriteText usageText;

	private void Start()
	{
		// MenuState destroys the panel when the game has no prize.
		if (!MenuState.prizeEnabled)
		{
			return;
		}
		JSONObject prize = MenuState.jsonGameRoot.GetObject("prize");
		nameText.Text = prize.GetString("name");
		descriptionText.Text = prize.GetString("description");
		StartCoroutine(Routine_RefreshUsage());
	}

	/// <summary>
	/// Called by the pop-ups when the prize request has finished: shows the code, or the failure.
	/// </summary>
	public void OnPrizeReceived()
	{
		JSONObject prize = MenuState.jsonGameRoot.GetObject("prize");
		Communication.GetPrizeData data = Communication.Instance.GetGetPrizeData();
		if (data.response == Communication.PrizeResponse.OK)
		{
			PopupState.Instance.ShowPrizePopup(data.code, prize.GetString("description"));
		}
		else
		{
			Debug.LogWarning(data.response.ToString());
			PopupState.Instance.ShowPrizePopup(string.Empty, prize.GetString("failedText"));
		}
		StartCoroutine(Routine_RefreshUsage());
	}

	/// <summary>
	/// Shows "used/total"; empty when the server does not answer.
	/// </summary>
	private IEnumerator Routine_RefreshUsage()
	{
		Communication.Instance.GetPrizeUsage(GameStateBase.GetGameID());
		while (Communication.Instance.GetPrizeUsageState() == Communication.RequestState.PENDING)
		{
			yield return null;
		}
		Communication.PrizeUsageData usage = Communication.Instance.GetPrizeUsageData();
		usageText.Text = usage.response == Communication.PrizeResponse.OK ? usage.used + "/" + usage.total : string.Empty;
	}
}
