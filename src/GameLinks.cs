using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// The game's store links, asked from the server; a link stays empty until the server names it.
/// </summary>
public class GameLinks : MonoBehaviour
{
	public string googlePlayLink;
	public string appStoreLink;
	public string flashLink;

	public void RequestForLinks()
	{
		WWWForm form = new WWWForm();
		form.AddField("gameId", GameStateBase.GetGameID());
		Communication.Instance.Post("links", form, delegate(JSONObject reply)
		{
			if (reply != null)
			{
				googlePlayLink = reply.GetString("googlePlay");
				appStoreLink = reply.GetString("appStore");
				flashLink = reply.GetString("flash");
			}
		});
	}
}
