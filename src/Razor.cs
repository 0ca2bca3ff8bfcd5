/*
 * Singleton component that reports usage statistics to an HTTP server. It sends device details and
 * any queued posts on Start, a session activity log on each pause or quit, and named events such
 * as ad clicks. The app key and ad-click event ID come from the jsonGame asset, and the server
 * address comes from jsonEnv; with no app key, every report is skipped. Each post is first stored
 * in PlayerPrefs, then sent one at a time by a coroutine. It is removed only when the server
 * answers with flag 1, so unconfirmed posts are resent on the next Start.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;

public class Razor : MonoBehaviour
{
	// Singleton

	private static Razor instance;

	/// <summary>
	/// Looks up the object named "Razor" on first access, or after OnDestroy has cleared the cache.
	/// GameObject.Find returns null when no such object exists, and the GetComponent call then
	/// throws.
	/// </summary>
	public static Razor Instance {
		get {
			if (instance == null)
				instance = GameObject.Find("Razor").GetComponent<Razor>();
			return instance;
		}
	}

	public void OnDestroy() {
		instance = null;
	}

	/// <summary>
	/// A second Razor destroys itself so that only one instance survives. The object is detached
	/// from its parent because DontDestroyOnLoad keeps only root objects.
	/// </summary>
	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}

		transform.parent = null;
		DontDestroyOnLoad(gameObject);
		// Starts the first session's clock; later sessions are started from
		// OnApplicationPause(false).
		OnResume();
	}

	// Accessed in run time
	private string _appKey;
	private string _adClickEventId;

	// Session state
	private string session_id;
	private int start_seconds;
	private string startDateTime;

	// Assets
	public TextAsset jsonGame;
	public TextAsset jsonEnv;

	// Accessed in Game.txt file
	private string appKey {
		get {
			if (_appKey == null)
				LoadAppKey();
			return _appKey;
		}
	}
	/// <summary>
	/// Checks _appKey rather than _adClickEventId because LoadAppKey fills both in one pass and may
	/// leave the event ID null.
	/// </summary>
	private string adClickEventId {
		get {
			if (_appKey == null)
				LoadAppKey();
			return _adClickEventId;
		}
	}

	private void LoadAppKey()
	{
		// Set to empty first so that a missing key still marks loading as done, which makes
		// StatisticsDisabled return true.
		_appKey = String.Empty;

		JSONObject json = JSONObject.Parse(jsonGame.text);
		JSONObject razorData = json.GetObject("cobubRazorData");
		
		if (razorData != null)
		{
			string key = "androidChannelAppKey";
			if (razorData.GetValue(key) != null)
				_appKey = razorData.GetString(key);
			else
				Debug.LogWarning(key + " in cobubRazorData in Game.txt not found");

			if (razorData.GetValue("adClickEventId") != null)
				_adClickEventId = razorData.GetString("adClickEventId");
			else
				Debug.LogWarning("adClickEventId in cobubRazorData in Game.txt not found"); 
		}
		else
		{
			Debug.LogWarning("cobubRazorData in Game.txt not found");
		}
	}

	private bool StatisticsDisabled() {
		return String.IsNullOrEmpty(appKey);
	}

	// User

	private string clientDataUrl = "/ums/postClientData";

	/// <summary>
	/// Called only from Start. The resolution is built from Screen size, for example "1280x720".
	/// </summary>
	private void PostUserData() {
		const string platform = "Android";
		string language = Application.systemLanguage.ToString();
		string deviceID = UDID.GetUniqueID();
		string deviceName = SystemInfo.deviceName;
		string deviceOS = SystemInfo.operatingSystem;
		string resolution = Screen.width.ToString() + "x" + Screen.height.ToString();

		JSONObject obj = new JSONObject();
		obj.Add("platform", platform);
		obj.Add("language", language);
		obj.Add("deviceid", deviceID);
		obj.Add("appkey", appKey);
		obj.Add("devicename", deviceName);
		obj.Add("os_version", deviceOS);
		obj.Add("resolution", resolution);
		obj.Add("phonetype", "NONE");
		obj.Add("version", "1");
		obj.Add("ismobiledevice", true);

		PostData(obj, clientDataUrl);
	}

	// Start/End session

	private string activityUrl = "/ums/postActivityLog";

	/// <summary>
	/// duration arrives in milliseconds. start and end are the formatted UTC strings from
	/// GetUTCDateTimeString.
	/// </summary>
	private void PostInfo(int duration, string start, string end) {
		JSONObject obj = new JSONObject();
		obj.Add("session_id", session_id);
		obj.Add("start_millis", start);
		obj.Add("end_millis", end);
		obj.Add("appkey", appKey);
		obj.Add("duration", duration);
		obj.Add("version", "1");
		obj.Add("activities", "DefaultActivity");
		Debug.Log(obj.ToString());

		PostData(obj, activityUrl);
	}

	// Events

	private string eventUrl = "/ums/postEvent";

	// Permanent events

	private void OnEvent(string eventName) {
		if (StatisticsDisabled())
			return;

		// A null event name, for example when adClickEventId was not found in the game JSON, sends
		// nothing.
		if (String.IsNullOrEmpty(eventName))
			return;

		JSONObject obj = new JSONObject();
		obj.Add("time", GetUTCDateTimeString());
		obj.Add("version", "1");
		obj.Add("event_identifier", eventName);
		obj.Add("appkey", appKey);
		obj.Add("activity", "DefaultActivity");

		Debug.Log(obj.ToString());
		
		PostData(obj, eventUrl);
	}

	// Special events

	public void OnAdClickEvent() {
		OnEvent(adClickEventId);
	}

	// Events

	private void UpdateSessionID() {
		// The first call in a process always generates a new ID. A stored value of -1 below means
		// no pause time was ever saved.
		if (session_id == null) {
			session_id = GenSessionId();
			return;
		}

		int SECONDS_TO_RENEW_SESSION = 30;

		int current_seconds = UDID.GetSeconds();
		int session_seconds = PlayerPrefs.GetInt(GameState.GetPlayerPrefsPrefix() + "session_milis", -1);

		if (session_seconds == -1) {
			session_id = GenSessionId();
			return;
		}

		// A session is reused only if the resume comes within 30 seconds of the pause time OnPause
		// stored. For example, stored 1000 and now 1025 keeps the ID; now 1031 makes a new one.
		if (current_seconds - session_seconds > SECONDS_TO_RENEW_SESSION) {
			session_id = GenSessionId();
			return;
		}
	}

	private void OnResume() {
		if (StatisticsDisabled())
			return;

		Debug.Log("On resume");
		UpdateSessionID();

		start_seconds = UDID.GetSeconds();
		startDateTime = GetUTCDateTimeString();
	}

	private void OnPause() {
		if (StatisticsDisabled())
			return;

		Debug.Log("On Pause");
		// The pause time is saved and flushed at once so UpdateSessionID can compare against it
		// even after a restart.
		PlayerPrefs.SetInt(GameState.GetPlayerPrefsPrefix() + "session_milis", UDID.GetSeconds());
		PlayerPrefs.Save();

		if (session_id != null) {
			int current_seconds = UDID.GetSeconds();
			string endDateTime = GetUTCDateTimeString();

			// For example, resumed at 1000 and paused at 1045 gives 45, which is sent as 45000.
			int duration = current_seconds - start_seconds;
			PostInfo(duration * 1000, startDateTime, endDateTime);
		}
	}

	private void OnApplicationPause(bool pause) {
		if (pause)
			OnPause();
		else
			OnResume();
	}

	/// <summary>
	/// Quitting is handled as a pause, so the final session is logged.
	/// </summary>
	private void OnApplicationQuit() {
		OnPause();
	}

	private void Start() {
		if (StatisticsDisabled())
			return;

		SendStoredEntries();
		PostUserData();
	}

	// Accessed in Env.txt file

	private string _baseUrl;

	private string baseUrl {
		get {
			// The route is appended after a "?", so the request address is the base, then "?",
			// then a route such as /ums/postEvent.
			if (_baseUrl == null ) {
				JSONObject json = JSONObject.Parse(jsonEnv.text);
				if (json.GetValue("cobubApiUrl") != null)
					_baseUrl = json.GetString("cobubApiUrl") + "?";
				else {
					_baseUrl = "http://stats.example/razor/index.php?";
					Debug.LogWarning("cobubApiUrl in Env.txt not found (default value is " + _baseUrl + ")");
				}
			}
			return _baseUrl;
		}
	}

	/////// HELPERS

	private static string GetUTCDateTimeString()
	{
		// Each part is zero-padded, giving yyyy-MM-dd HH:mm:ss in UTC on a 24-hour clock; for
		// example, minute 7 becomes "07".
		DateTime t = DateTime.UtcNow;
		
		string y = t.Year.ToString();
		while (y.Length < 4)
			y = "0" + y;
		
		string m = t.Month.ToString();
		while (m.Length < 2)
			m = "0" + m;
		
		string d = t.Day.ToString();
		while (d.Length < 2)
			d = "0" + d;
		
		string h = t.Hour.ToString();
		while (h.Length < 2)
			h = "0" + h;
		
		string mm = t.Minute.ToString();
		while (mm.Length < 2)
			mm = "0" + mm;
		
		string s = t.Second.ToString();
		while (s.Length < 2)
			s = "0" + s;
		
		return y + "-" + m + "-" + d + " " + h + ":" + mm + ":" + s;
	}

	// POST Coroutine

	private void PostData(JSONObject obj, string url) {
		// The post is stored before sending so it survives a failed request or a quit. The
		// returned uid lets the coroutine remove exactly this copy.
		int datauid = StoreData(obj, url);

		print("post data:");
		print(obj.ToString());

		StartCoroutine(Routine_PostData(datauid, obj, url));
	}

	/// <summary>
	/// Non-null while a request is in flight. Waiting coroutines poll it, so posts go out one at a
	/// time.
	/// </summary>
	private UnityEngine.WWW www;

	private System.Collections.IEnumerator Routine_PostData(int datauid, JSONObject obj, string url) {
		while (www != null) {
			yield return new WaitForFixedUpdate();
		}

		// Add post data
		WWWForm form = new WWWForm();
		form.AddField("content", obj.ToString());

		// Post
		www = new WWW(baseUrl + url, form);
		yield return www;

		// Parse
		if (Success(www.text)) {
			RemoveData(datauid);
			print("DONE");
		} else {
			print(www.text);
			print("ERROR");
		}
		
		www = null;
	}

	// Result

	private bool Success(string text) {
		// Success needs a JSON reply whose flag is 1. Empty text, or text the parser turns into
		// null, counts as failure.
		if (String.IsNullOrEmpty(text))
			return false;

		JSONObject obj = JSONObject.Parse(text);
		if (obj == null)
			return false;

		if ((int)obj.GetNumber("flag") == 1)
			return true;

		return false;
	}

	// Data

	private string dataKey = "CRData";

	private int StoreData(JSONObject obj, string url) {
		JSONArray array = JSONArray.Parse(PlayerPrefs.GetString(GameState.GetPlayerPrefsPrefix() + dataKey, "[]"));

		// For example, stored uids 3 and 5 give 6, and an empty store gives 1.
		int maxuid = 0;
		for (int i=0; i<array.Length; i++) {
			int uid = (int)array[i].Obj.GetNumber("uid");
			if (maxuid < uid)
				maxuid = uid;
		}

		int newuid = maxuid + 1;
		Debug.Log("adding id: " + newuid);

		JSONObject elem = new JSONObject();
		elem.Add("uid", newuid);
		elem.Add("url", url);
		elem.Add("obj", obj);

		// At 10 entries the oldest one (index 0) is dropped, so at most 10 unconfirmed posts are
		// kept.
		if (array.Length == 10) {
			array.Remove(0);
		}

		array.Add(elem);

		PlayerPrefs.SetString(GameState.GetPlayerPrefsPrefix() + dataKey, array.ToString());
		PlayerPrefs.Save();

		return newuid;
	}

	private void RemoveData(int id) {
		Debug.Log("removing id: " + id);

		// Re-read from PlayerPrefs because other posts may have stored or removed entries while
		// this request was in flight.
		JSONArray array = JSONArray.Parse(PlayerPrefs.GetString(GameState.GetPlayerPrefsPrefix() + dataKey, "[]"));
		
		for (int i=0; i<array.Length; i++) {
			int uid = (int)array[i].Obj.GetNumber("uid");
			if (uid == id) {
				array.Remove(i);
				PlayerPrefs.SetString(GameState.GetPlayerPrefsPrefix() + dataKey, array.ToString());
				PlayerPrefs.Save();

				return;
			}
		}

		// Reached when the entry is already gone, for example after it was dropped by the 10-entry
		// cap.
		Debug.LogError ("[Statistics] Cannot found uid " + id);
	}

	private JSONArray GetAndRemoveData() {
		JSONArray array = JSONArray.Parse(PlayerPrefs.GetString(GameState.GetPlayerPrefsPrefix() + dataKey, "[]"));
		
		// The store is emptied because SendStoredEntries posts each entry again, which stores it
		// under a new uid.
		PlayerPrefs.SetString(GameState.GetPlayerPrefsPrefix() + dataKey, "[]");

		return array;
	}

	// Data send on Start
	private void SendStoredEntries() {
		if (www != null)
			return;

		JSONArray array = GetAndRemoveData();

		for (int i=0; i<array.Length; i++) {
			JSONObject elem = array[i].Obj;

			PostData(elem.GetObject("obj"), elem.GetString("url"));
		}
	}

	// Session id

	private string GenSessionId()
	{
		// The device ID plus the current UTC time to the second, passed through MD5Wrapper.Md5Sum.
		return MD5Wrapper.Md5Sum(UDID.GetUniqueID() + GetUTCDateTimeString());
	}

}
