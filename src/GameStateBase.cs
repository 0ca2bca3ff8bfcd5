using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// State every game of this kind keeps: the levels with their results, the level being played,
/// the settings, and saving all of it as JSON in PlayerPrefs. GameState adds this game's part.
/// </summary>
public class GameStateBase
{
	//
	// fields
	//

	public enum AchievementState
	{
		None,
		Bronze,
		Silver,
		Gold
	}

	public class Level
	{
		public GameState.LevelSpecific	specific;
		public int						stars;
		public int						bestScore;

		/// <summary>
		/// 1-based index into the LevelImages of Images.txt and the LevelMiniatures textures.
		/// </summary>
		public int						imageId;

		public Level(int stars, int bestScore, int imageId)
		{
			this.stars		= stars;
			this.bestScore	= bestScore;
			this.imageId	= imageId;
		}
	}

	/// <summary>
	/// The four ranks are reached at each quarter of the levels; the last one, all levels, unlocks
	/// the trophy.
	/// </summary>
	private const int RANK_COUNT = 4;

	public static List<Level>	levels = new List<Level>();

	/// <summary>
	/// -1 on a fresh start; scenes set the level played, or -2 and -3 to send the menu to the
	/// results or the prize.
	/// </summary>
	public static int			currentLevel = -1;
	public static int			imageId;
	private static bool			soundOn = true;
	private static bool			vibrationOn = true;

	/// <summary>
	/// Settings are saved as soon as they change, so a toggle in the menu survives a restart.
	/// </summary>
	public static bool sound
	{
		get { return soundOn; }
		set { soundOn = value; SaveResults(); }
	}

	public static bool vibration
	{
		get { return vibrationOn; }
		set { vibrationOn = value; SaveResults(); }
	}

	//
	// methods
	//

	/// <summary>
	/// Every scene start reaches the game state before the store, so the store gets its assets
	/// here, once.
	/// </summary>
	static GameStateBase()
	{
		Soomla.Store.SoomlaStore.Initialize(new GameStoreAssets());
	}

	/// <summary>
	/// Reads the levels file and the saved results. The menu calls it on each load, after the other
	/// scenes saved, so it rebuilds the list and keeps currentLevel.
	/// </summary>
	public static void Init()
	{
		JSONObject save;
		if( PlayerPrefs.HasKey(MenuState.PLAYER_PREFS_SAVE_KEY) )
		{
			save = JSONObject.Parse(PlayerPrefs.GetString(MenuState.PLAYER_PREFS_SAVE_KEY));
		}
		else
		{
			save = GetZeroValueSaveData();
		}

		JSONArray jsonLevels = MenuState.jsonLevelsRoot.GetArray("levels");
		JSONArray savedLevels = save.GetArray("levels");
		levels.Clear();
		for( int i = 0; i < jsonLevels.Length; ++i )
		{
			JSONObject jsonLevel = jsonLevels[i].Obj;
			// Levels past the saved ones have no results yet.
			JSONObject savedLevel = i < savedLevels.Length ? savedLevels[i].Obj : null;
			Level level = new Level(0, 0, (int) jsonLevel.GetNumber("imageId"));
			if( savedLevel != null )
			{
				level.stars = (int) savedLevel.GetNumber("stars");
				level.bestScore = (int) savedLevel.GetNumber("bestScore");
			}
			level.specific.Load(jsonLevel, savedLevel);
			levels.Add(level);
		}

		imageId = (int) save.GetNumber("imageId");
		soundOn = save.GetBoolean("sound");
		vibrationOn = save.GetBoolean("vibration");
		AudioListener.volume = sound ? 1 : 0;
		GameState.Load(save);
	}

	public static void SaveResults()
	{
		JSONObject save = new JSONObject();
		JSONArray jsonLevels = new JSONArray();
		foreach( Level level in levels )
		{
			JSONObject jsonLevel = new JSONObject();
			jsonLevel.Add("stars", level.stars);
			jsonLevel.Add("bestScore", level.bestScore);
			jsonLevels.Add(jsonLevel);
		}
		save.Add("levels", jsonLevels);
		save.Add("imageId", imageId);
		save.Add("sound", sound);
		save.Add("vibration", vibration);
		save.Add("achievements", GetAchievementsArray(GameState.GetAchievementStates()));
		GameState.AddCustomSaveData(save);

		PlayerPrefs.SetString(MenuState.PLAYER_PREFS_SAVE_KEY, save.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The save of a first start: no results, settings on, every achievement None.
	/// </summary>
	private static JSONObject GetZeroValueSaveData()
	{
		JSONObject save = new JSONObject();
		save.Add("levels", new JSONArray());
		save.Add("imageId", 0);
		save.Add("sound", true);
		save.Add("vibration", true);
		save.Add("achievements", GetAchievementsArray(new AchievementState[GameState.GetAchievementNames().Length]));
		GameState.AddCustomZeroValueSaveData(save);
		return save;
	}

	/// <summary>
	/// One {"name", "state"} entry per achievement, in the order of GetAchievementNames.
	/// </summary>
	private static JSONArray GetAchievementsArray( AchievementState[] states )
	{
		string[] names = GameState.GetAchievementNames();
		JSONArray achievements = new JSONArray();
		for( int i = 0; i < names.Length; ++i )
		{
			JSONObject achievement = new JSONObject();
			achievement.Add("name", names[i]);
			achievement.Add("state", (int) states[i]);
			achievements.Add(achievement);
		}
		return achievements;
	}

	/// <summary>
	/// Levels with at least one star. Levels open in order, so this is also the index of the first
	/// one not won.
	/// </summary>
	public static int GetLevelsCompleted()
	{
		int completed = 0;
		foreach( Level level in levels )
		{
			if( level.stars > 0 )
			{
				completed++;
			}
		}
		return completed;
	}

	public static int GetTotalScore()
	{
		int total = 0;
		foreach( Level level in levels )
		{
			total += level.bestScore;
		}
		return total;
	}

	/// <summary>
	/// Levels completed needed for each rank, lowest first; with 8 levels: 2, 4, 6, 8.
	/// </summary>
	public static List<int> GetRankLevels()
	{
		List<int> rankLevels = new List<int>();
		for( int i = 1; i <= RANK_COUNT; ++i )
		{
			rankLevels.Add(Mathf.CeilToInt(levels.Count * i / (float) RANK_COUNT));
		}
		return rankLevels;
	}

	/// <summary>
	/// The game's id on the game server, the "gameId" entry of the configuration in Game.txt.
	/// </summary>
	public static string GetGameID()
	{
		return MenuState.GetValue("gameId");
	}

	//
	// GameState hides these with this game's own
	//

	public static AchievementState[] GetAchievementStates()
	{
		return new AchievementState[0];
	}

	public static string[] GetAchievementNames()
	{
		return new string[0];
	}

	public static void AddCustomSaveData( JSONObject save )
	{
	}

	public static void AddCustomZeroValueSaveData( JSONObject save )
	{
	}

	public static void Load( JSONObject root )
	{
	}
}
