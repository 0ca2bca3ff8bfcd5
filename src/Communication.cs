using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the game's server at "serverUrl" of Env.txt. Each request posts a form, sets its state to
/// PENDING and, when the reply is in, stores the parsed response and data and sets DONE. A server that
/// cannot be reached gives CONNECTION_ERROR.
/// </summary>
public class Communication : MonoBehaviour
{
	public enum RequestState
	{
		NONE,
		PENDING,
		DONE
	};

	/// <summary>
	/// Besides OK, the server's checks in the order it makes them.
	/// </summary>
	public enum RegisterResponse
	{
		NONE,
		OK,
		BAD_MAIL,
		BAD_NICK_LENGTH,
		BAD_NICK_LETTERS,
		BAD_PASSWORD,
		NICK_OR_MAIL_NOT_UNIQUE,
		CONNECTION_ERROR
	};

	public enum SendScoreResponse
	{
		NONE,
		OK,
		NOT_LOGGED_IN,
		CONNECTION_ERROR
	};

	public enum HighscoreResponse
	{
		NONE,
		OK,
		CONNECTION_ERROR
	};

	public enum PlayerMessagesResponse
	{
		NONE,
		OK,
		CONNECTION_ERROR
	};

	/// <summary>
	/// For prize usage and for getting a prize code.
	/// </summary>
	public enum PrizeResponse
	{
		NONE,
		OK,
		NO_PRIZE,
		NOT_LOGGED_IN,
		NO_CODES_LEFT,
		CONNECTION_ERROR
	};

	public class HighscoreRecord
	{
		public int rank;
		public int points;
		public string nick;
	}

	/// <summary>
	/// playerRecord is null when the asking player has no score in the table.
	/// </summary>
	public class HighscoresData
	{
		public HighscoreResponse response;
		public List<HighscoreRecord> records = new List<HighscoreRecord>();
		public HighscoreRecord playerRecord;
	}

	public class PlayerMessageRecord
	{
		public int id;
		public string date;
		public string message;
	}

	/// <summary>
	/// The server lists the messages newest first.
	/// </summary>
	public class PlayerMessagesData
	{
		public PlayerMessagesResponse response;
		public List<PlayerMessageRecord> messages = new List<PlayerMessageRecord>();
	}

	public class PrizeUsageData
	{
		public PrizeResponse response;
		public int used;
		public int total;
	}

	public class GetPrizeData
	{
		public PrizeResponse response;
		public string name;
		public string url;
		public string code;
	}

	private static Communication instance;

	private RequestState registerState;
	private RegisterResponse registerResponse;
	private RequestState sendScoreState;
	private SendScoreResponse sendScoreResponse;
	private RequestState getHighscoreState;
	private HighscoresData highscoresData = new HighscoresData();
	private RequestState playerMessagesState;
	private PlayerMessagesData playerMessagesData = new PlayerMessagesData();
	private RequestState prizeUsageState;
	private PrizeUsageData prizeUsageData = new PrizeUsageData();
	private RequestState getPrizeState;
	private GetPrizeData getPrizeData = new GetPrizeData();

	/// <summary>
	/// The scene's object named "Communication", or else a new one that lives across scene loads.
	/// </summary>
	public static Communication Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject communicationObject = GameObject.Find("Communication");
				if (communicationObject == null)
				{
					communicationObject = new GameObject("Communication");
					DontDestroyOnLoad(communicationObject);
					communicationObject.AddComponent<Communication>();
				}
				instance = communicationObject.GetComponent<Communication>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The password is sent as typed, for the server's check; an OK logs the player in.
	/// </summary>
	public void Register(string nick, string mail, string password)
	{
		registerState = RequestState.PENDING;
		WWWForm form = new WWWForm();
		form.AddField("nick", nick);
		form.AddField("mail", mail);
		form.AddField("password", password);
		Post("register", form, delegate(JSONObject reply)
		{
			registerResponse = ParseResponse(reply, RegisterResponse.CONNECTION_ERROR);
			if (registerResponse == RegisterResponse.OK)
			{
				Session.Login(mail, MD5Wrapper.Md5Sum(password), (int) reply.GetNumber("userId"), nick);
			}
			registerState = RequestState.DONE;
		});
	}

	/// <summary>
	/// Asks the server whose mail and password hash these are and logs that player in.
	/// </summary>
	public void Login(string mail, string passwordHash)
	{
		WWWForm form = new WWWForm();
		form.AddField("mail", mail);
		form.AddField("passwordHash", passwordHash);
		Post("login", form, delegate(JSONObject reply)
		{
			if (reply != null && reply.GetString("response") == "OK")
			{
				Session.Login(mail, passwordHash, (int) reply.GetNumber("userId"), reply.GetString("nick"));
			}
			else
			{
				Debug.LogWarning("Login failed");
			}
		});
	}

	/// <summary>
	/// The server keeps the player's best points for the level.
	/// </summary>
	public void SendScore(string gameId, int level, int points)
	{
		sendScoreState = RequestState.PENDING;
		WWWForm form = NewForm(gameId);
		form.AddField("level", level);
		form.AddField("points", points);
		Post("sendScore", form, delegate(JSONObject reply)
		{
			sendScoreResponse = ParseResponse(reply, SendScoreResponse.CONNECTION_ERROR);
			sendScoreState = RequestState.DONE;
		});
	}

	/// <summary>
	/// The top count records of the level, level "-1" ranking each player's best of all levels, and
	/// the record of the player with userID.
	/// </summary>
	public void GetHighscore(string gameId, string level, int count, int userID)
	{
		getHighscoreState = RequestState.PENDING;
		WWWForm form = new WWWForm();
		form.AddField("gameId", gameId);
		form.AddField("level", level);
		form.AddField("count", count);
		form.AddField("userId", userID);
		Post("highscores", form, delegate(JSONObject reply)
		{
			HighscoresData data = new HighscoresData();
			data.response = ParseResponse(reply, HighscoreResponse.CONNECTION_ERROR);
			if (data.response == HighscoreResponse.OK)
			{
				JSONArray records = reply.GetArray("records");
				for (int i = 0; i < records.Length; ++i)
				{
					data.records.Add(ToHighscoreRecord(records[i].Obj));
				}
				if (reply.GetObject("player") != null)
				{
					data.playerRecord = ToHighscoreRecord(reply.GetObject("player"));
				}
			}
			highscoresData = data;
			getHighscoreState = RequestState.DONE;
		});
	}

	public void GetPlayerMessages(string gameId)
	{
		playerMessagesState = RequestState.PENDING;
		Post("messages", NewForm(gameId), delegate(JSONObject reply)
		{
			PlayerMessagesData data = new PlayerMessagesData();
			data.response = ParseResponse(reply, PlayerMessagesResponse.CONNECTION_ERROR);
			if (data.response == PlayerMessagesResponse.OK)
			{
				JSONArray messages = reply.GetArray("messages");
				for (int i = 0; i < messages.Length; ++i)
				{
					PlayerMessageRecord record = new PlayerMessageRecord();
					record.id = (int) messages[i].Obj.GetNumber("id");
					record.date = messages[i].Obj.GetString("date");
					record.message = messages[i].Obj.GetString("message");
					data.messages.Add(record);
				}
			}
			playerMessagesData = data;
			playerMessagesState = RequestState.DONE;
		});
	}

	/// <summary>
	/// How many of the prize's codes are given out, of how many.
	/// </summary>
	public void GetPrizeUsage(string gameId)
	{
		prizeUsageState = RequestState.PENDING;
		Post("prizeUsage", NewForm(gameId), delegate(JSONObject reply)
		{
			PrizeUsageData data = new PrizeUsageData();
			data.response = ParseResponse(reply, PrizeResponse.CONNECTION_ERROR);
			if (data.response == PrizeResponse.OK)
			{
				data.used = (int) reply.GetNumber("used");
				data.total = (int) reply.GetNumber("total");
			}
			prizeUsageData = data;
			prizeUsageState = RequestState.DONE;
		});
	}

	/// <summary>
	/// Gives the logged-in player a code of the prize, the same one each time.
	/// </summary>
	public void GetPrize(string gameId)
	{
		getPrizeState = RequestState.PENDING;
		Post("prize", NewForm(gameId), delegate(JSONObject reply)
		{
			GetPrizeData data = new GetPrizeData();
			data.response = ParseResponse(reply, PrizeResponse.CONNECTION_ERROR);
			if (data.response == PrizeResponse.OK)
			{
				data.name = reply.GetString("name");
				data.url = reply.GetString("url");
				data.code = reply.GetString("code");
			}
			getPrizeData = data;
			getPrizeState = RequestState.DONE;
		});
	}

	public RequestState GetRegisterState()
	{
		return registerState;
	}

	public RegisterResponse GetRegisterResponse()
	{
		return registerResponse;
	}

	public RequestState GetSendScoreState()
	{
		return sendScoreState;
	}

	public SendScoreResponse GetSendScoreResponse()
	{
		return sendScoreResponse;
	}

	public RequestState GetGetHighscoreState()
	{
		return getHighscoreState;
	}

	public HighscoresData GetHighscoresData()
	{
		return highscoresData;
	}

	public RequestState GetPlayerMessagesState()
	{
		return playerMessagesState;
	}

	public PlayerMessagesData GetPlayerMessagesData()
	{
		return playerMessagesData;
	}

	public RequestState GetPrizeUsageState()
	{
		return prizeUsageState;
	}

	public PrizeUsageData GetPrizeUsageData()
	{
		return prizeUsageData;
	}

	public RequestState GetGetPrizeState()
	{
		return getPrizeState;
	}

	public GetPrizeData GetGetPrizeData()
	{
		return getPrizeData;
	}

	/// <summary>
	/// Posts the form to path under the server's address; onDone gets the reply, or null when the
	/// server could not be reached or did not answer JSON.
	/// </summary>
	public void Post(string path, WWWForm form, Action<JSONObject> onDone)
	{
		StartCoroutine(Routine_Post(MenuState.jsonEnvRoot.GetString("serverUrl") + path, form, onDone));
	}

	private IEnumerator Routine_Post(string url, WWWForm form, Action<JSONObject> onDone)
	{
		WWW www = new WWW(url, form);
		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning(url + ": " + www.error);
			onDone(null);
		}
		else
		{
			onDone(JSONObject.Parse(www.text));
		}
	}

	/// <summary>
	/// A form with the game id and the session's user id and password hash, by which the server
	/// knows the player.
	/// </summary>
	private static WWWForm NewForm(string gameId)
	{
		WWWForm form = new WWWForm();
		form.AddField("gameId", gameId);
		form.AddField("userId", Session.GetUserID());
		form.AddField("passwordHash", Session.GetPasswordHash());
		return form;
	}

	private static T ParseResponse<T>(JSONObject reply, T connectionError)
	{
		if (reply == null)
		{
			return connectionError;
		}
		return (T) Enum.Parse(typeof(T), reply.GetString("response"));
	}

	private static HighscoreRecord ToHighscoreRecord(JSONObject json)
	{
		HighscoreRecord record = new HighscoreRecord();
		record.rank = (int) json.GetNumber("rank");
		record.points = (int) json.GetNumber("points");
		record.nick = json.GetString("nick");
		return record;
	}
}
