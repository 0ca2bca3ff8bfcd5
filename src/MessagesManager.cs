using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills the message list with the player's messages, newest first, and counts the ones not yet
/// opened. A message opens when its row is tapped; opened ids are kept in PlayerPrefs.
/// </summary>
public class MessagesManager : MonoBehaviour
{
	public UIScrollList list;
	public GameObject messageBar;
	public GameObject counter;
	public SpriteText counterText;

	private static MessagesManager instance;
	private bool refreshing;
	private int unopened;

	/// <summary>
	/// Looked up by object name on first use and cleared in OnDestroy, so a reloaded scene finds the
	/// new object.
	/// </summary>
	public static MessagesManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.Find("MessagesManager").GetComponent<MessagesManager>();
			}
			return instance;
		}
	}

	public void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Asks for the messages; Update fills the list when they are in.
	/// </summary>
	public void RefreshMessages()
	{
		Communication.Instance.GetPlayerMessages(GameStateBase.GetGameID());
		refreshing = true;
	}

	/// <summary>
	/// Pops the counter up and back, so the player notices it.
	/// </summary>
	public void Bump()
	{
		LeanTween.cancel(counter);
		counter.transform.localScale = Vector3.one;
		LeanTween.scale(counter, new Vector3(1.3f, 1.3f, 1f), 0.25f).setEase(LeanTweenType.easeOutBack);
		LeanTween.scale(counter, Vector3.one, 0.25f).setEase(LeanTweenType.easeInBack).setDelay(0.25f);
	}

	private void Update()
	{
		if (refreshing && Communication.Instance.GetPlayerMessagesState() == Communication.RequestState.DONE)
		{
			refreshing = false;
			Communication.PlayerMessagesData data = Communication.Instance.GetPlayerMessagesData();
			// A failed request keeps the list that is shown.
			if (data.response == Communication.PlayerMessagesResponse.OK)
			{
				FillList(data.messages);
			}
		}
	}

	private void FillList(List<Communication.PlayerMessageRecord> messages)
	{
		list.ClearList(true);
		unopened = 0;
		foreach (Communication.PlayerMessageRecord message in messages)
		{
			UIListItemContainer item = list.CreateItem(messageBar);
			MessageBar bar = item.GetComponent<MessageBar>();
			bar.SetContainer(item);
			bar.msgHeaderText.Text = message.message;
			bar.msgDateText.Text = message.date;
			bool opened = IsOpened(message.id);
			bar.SetOpened(opened);
			if (!opened)
			{
				++unopened;
			}
			int id = message.id;
			bar.msgWhiteSticker.AddInputDelegate(delegate(ref POINTER_INFO ptr)
			{
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && !IsOpened(id))
				{
					Open(id, bar);
				}
			});
		}
		list.RepositionItems();
		UpdateCounter();
	}

	private void Open(int id, MessageBar bar)
	{
		PlayerPrefs.SetString(OpenedKey(), PlayerPrefs.GetString(OpenedKey(), ",") + id + ",");
		PlayerPrefs.Save();
		bar.SetOpened(true);
		--unopened;
		UpdateCounter();
	}

	private void UpdateCounter()
	{
		counterText.Text = unopened.ToString();
		counter.SetActive(unopened > 0);
	}

	/// <summary>
	/// Opened ids are kept as ",3,7,".
	/// </summary>
	private bool IsOpened(int id)
	{
		return PlayerPrefs.GetString(OpenedKey(), ",").Contains("," + id + ",");
	}

	private static string OpenedKey()
	{
		return GameState.GetPlayerPrefsPrefix() + "openedMessages";
	}
}
