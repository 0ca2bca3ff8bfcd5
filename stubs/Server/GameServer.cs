// Stands in for the game's online server (registration, log in, scores, player messages, prize codes,
// store links) and for the Cobub Razor statistics server, on http://127.0.0.1:<port>/. Requests are
// form posts answered with JSON. State lives in memory; messages, prizes and links per game id come
// from seed.json.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

public sealed class GameServer : IDisposable
{
	private sealed class User
	{
		public int Id;
		public string Nick;
		public string Mail;
		public string PasswordHash;
	}

	private sealed class Score
	{
		public string Game;
		public int Level;
		public User User;
		public int Points;
	}

	private readonly HttpListener listener = new HttpListener();
	private readonly JsonElement games;
	private readonly List<User> users = new List<User>();
	private readonly List<Score> scores = new List<Score>();
	private readonly Dictionary<(string Game, int UserId), string> givenCodes = new Dictionary<(string Game, int UserId), string>();

	public GameServer(int port, string seedPath)
	{
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		games = JsonDocument.Parse(File.ReadAllText(seedPath)).RootElement;
	}

	public void Start()
	{
		listener.Start();
		Thread thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Dispose()
	{
		listener.Close();
	}

	/// <summary>
	/// Answers one request at a time, so the state needs no locks. Statistics posts name their path
	/// after the "?" of the address; an unknown path gets 404, a failing one 500.
	/// </summary>
	private void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
				string query = context.Request.Url.Query;
				object reply = query.StartsWith("?/ums/") ? Statistics(query.Substring(1), form["content"]) : Answer(context.Request.Url.AbsolutePath, form);
				if (reply == null)
				{
					context.Response.StatusCode = 404;
				}
				else
				{
					byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}
	}

	private object Answer(string path, NameValueCollection form)
	{
		string game = form["gameId"];
		switch (path)
		{
			case "/register":
				return Register(form["nick"], form["mail"], form["password"]);
			case "/login":
				User user = users.Find(u => Same(u.Mail, form["mail"]) && Same(u.PasswordHash, form["passwordHash"]));
				return user == null ? Reply("BAD_LOGIN") : new { response = "OK", userId = user.Id, nick = user.Nick };
			case "/sendScore":
				return SendScore(game, int.Parse(form["level"]), Auth(form), int.Parse(form["points"]));
			case "/highscores":
				return Highscores(game, int.Parse(form["level"]), int.Parse(form["count"]), int.Parse(form["userId"]));
			case "/messages":
				JsonElement? messages = Seed(game, "messages");
				return new { response = "OK", messages = messages == null ? new JsonElement[0] : messages.Value.EnumerateArray().OrderByDescending(m => m.GetProperty("date").GetString(), StringComparer.Ordinal).ToArray() };
			case "/prizeUsage":
				return PrizeUsage(game);
			case "/prize":
				return GivePrize(game, Auth(form));
			case "/links":
				JsonElement? links = Seed(game, "links");
				return new { response = "OK", googlePlay = Link(links, "googlePlay"), appStore = Link(links, "appStore"), flash = Link(links, "flash") };
		}
		return null;
	}

	/// <summary>
	/// The checks in the order the game's RegisterResponse names them. The password is kept as its
	/// MD5 hash in lowercase hex, which is what the game sends to log in.
	/// </summary>
	private object Register(string nick, string mail, string password)
	{
		if (!Regex.IsMatch(mail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
			return Reply("BAD_MAIL");
		if (nick.Length < 3 || nick.Length > 16)
			return Reply("BAD_NICK_LENGTH");
		if (!Regex.IsMatch(nick, "^[A-Za-z0-9_]+$"))
			return Reply("BAD_NICK_LETTERS");
		if (password.Length < 6)
			return Reply("BAD_PASSWORD");
		if (users.Exists(u => Same(u.Nick, nick) || Same(u.Mail, mail)))
			return Reply("NICK_OR_MAIL_NOT_UNIQUE");
		User user = new User { Id = users.Count + 1, Nick = nick, Mail = mail, PasswordHash = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(password))) };
		users.Add(user);
		return new { response = "OK", userId = user.Id };
	}

	/// <summary>
	/// Keeps the player's best points per game and level.
	/// </summary>
	private object SendScore(string game, int level, User user, int points)
	{
		if (user == null)
			return Reply("NOT_LOGGED_IN");
		Score score = scores.Find(s => s.Game == game && s.Level == level && s.User == user);
		if (score == null)
			scores.Add(new Score { Game = game, Level = level, User = user, Points = points });
		else
			score.Points = Math.Max(score.Points, points);
		return Reply("OK");
	}

	/// <summary>
	/// The top count of the level's table, ranked from 1 by points (earlier first on a tie), and the
	/// asking player's own record when they have one. Level -1 ranks each player's best of all levels.
	/// </summary>
	private object Highscores(string game, int level, int count, int userId)
	{
		List<(User User, int Points)> table = scores.Where(s => s.Game == game && (level == -1 || s.Level == level))
			.GroupBy(s => s.User)
			.Select(g => (g.Key, g.Max(s => s.Points)))
			.OrderByDescending(r => r.Item2)
			.ToList();
		Func<int, object> record = i => new { rank = i + 1, nick = table[i].User.Nick, points = table[i].Points };
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["response"] = "OK";
		reply["records"] = Enumerable.Range(0, Math.Min(count, table.Count)).Select(record).ToArray();
		int own = table.FindIndex(r => r.User.Id == userId);
		if (own >= 0)
			reply["player"] = record(own);
		return reply;
	}

	private object PrizeUsage(string game)
	{
		JsonElement? prize = Seed(game, "prize");
		if (prize == null)
			return Reply("NO_PRIZE");
		return new { response = "OK", used = givenCodes.Keys.Count(k => k.Game == game), total = prize.Value.GetProperty("codes").GetArrayLength() };
	}

	/// <summary>
	/// Gives the player the next unused code of the game's prize, or the one they were given before.
	/// </summary>
	private object GivePrize(string game, User user)
	{
		JsonElement? prize = Seed(game, "prize");
		if (prize == null)
			return Reply("NO_PRIZE");
		if (user == null)
			return Reply("NOT_LOGGED_IN");
		JsonElement codes = prize.Value.GetProperty("codes");
		if (!givenCodes.TryGetValue((game, user.Id), out string code))
		{
			int used = givenCodes.Keys.Count(k => k.Game == game);
			if (used == codes.GetArrayLength())
				return Reply("NO_CODES_LEFT");
			code = codes[used].GetString();
			givenCodes.Add((game, user.Id), code);
		}
		return new { response = "OK", name = prize.Value.GetProperty("name").GetString(), url = prize.Value.GetProperty("url").GetString(), code };
	}

	private static object Statistics(string path, string content)
	{
		Console.WriteLine("statistics " + path + " " + content);
		return new { flag = 1 };
	}

	/// <summary>
	/// The player whose user id and password hash the form carries, or null.
	/// </summary>
	private User Auth(NameValueCollection form)
	{
		return users.Find(u => u.Id.ToString() == form["userId"] && Same(u.PasswordHash, form["passwordHash"]));
	}

	private JsonElement? Seed(string game, string name)
	{
		JsonElement entry;
		if (games.TryGetProperty(game ?? string.Empty, out entry) && entry.TryGetProperty(name, out entry))
			return entry;
		return null;
	}

	private static string Link(JsonElement? links, string name)
	{
		JsonElement link;
		return links != null && links.Value.TryGetProperty(name, out link) ? link.GetString() : string.Empty;
	}

	private static object Reply(string response)
	{
		return new { response };
	}

	private static bool Same(string a, string b)
	{
		return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}
}
