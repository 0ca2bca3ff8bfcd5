/*
 * Holds this game's static save state (per-car win flags, selected car and colour, five
 * achievement states) and the per-level settings parsed from JSON. LevelSpecific.Load maps a
 * level's strings to enums and builds an item table indexed by the Game item constants.
 * AddCustomSaveData and AddCustomZeroValueSaveData write the same keys, from current values and
 * from defaults, and Load reads those keys back, so all three must change together. The static
 * members marked new hide the GameStateBase members rather than overriding them, so they run only
 * when called through GameState.
 */
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// This class implements the methods of GameStateBase for this game.
/// </summary>
public class GameState : GameStateBase
{
	//
	// fields
	//
	
	public enum Mode
	{
		Nitro,
		Destruction,
		Gates
	}
	
	public enum Setting
	{
		MiamiBeach,
		MiamiRocks,
		MountainsForest,
		MountainsRocks
	}
	
	public enum Spline
	{
		Cross,
		Hanger,
		Triangle,
		Eight,
		Ghost,
		Tower
	}
	
	public enum Direction
	{
		CCW,
		CW
	}
	
	public class ItemData
	{
		public bool		enabled;
		public float	interval;
		public int		maxSeries;	
		public bool		isHelpful;
		public string	itemType;
	}
	
	public class GoalGates
	{
		public float	distance;
		public int		gateCount;
		public float	gateBonusTime;
	}
	
	/// <summary>
	/// Only the goal field matching mode is filled; the other two keep their defaults.
	/// </summary>
	public struct LevelSpecific
	{
		public Mode				mode;
		public float			goalNitro;
		public int				goalDestruction;
		public GoalGates		goalGates;
		public Setting			setting;
		public Spline			spline;
		public Direction		direction;
		public float			time;
		public float			obstacleInterval;
		public int				reverseLaneCount;
		public ItemData[]		items;

		public void Load(JSONObject jsonLevel, JSONObject jsonSavedLevel)
		{
			string mode = jsonLevel.GetString("mode");
			// An unrecognised mode string leaves mode unchanged (Nitro on a fresh struct) and sets
			// no goal.
			switch( mode )
			{
			case "nitro":
				this.mode				= Mode.Nitro;
				this.goalNitro			= (float) jsonLevel.GetNumber("goal");
				break;

			case "destruction":
				this.mode				= Mode.Destruction;
				this.goalDestruction	= (int) jsonLevel.GetNumber("goal");
				break;

			case "gates":
				this.mode				= Mode.Gates;
				// Gates goals are an object with three numbers, not a single value, so goalGates
				// is allocated only here and stays null on a fresh struct in other modes.
				JSONObject jsonGoal		= jsonLevel.GetObject("goal");
				this.goalGates			= new GoalGates();
				this.goalGates.distance	= (float) jsonGoal.GetNumber("distance");
				this.goalGates.gateCount	= (int) jsonGoal.GetNumber("gateCount");
				this.goalGates.gateBonusTime	= (float) jsonGoal.GetNumber("gateBonusTime");
				break;

			default:
				break;
			}

			// As with mode, an unrecognised setting, spline or direction string leaves that field
			// at its previous value.
			string setting = jsonLevel.GetString("setting");
			switch( setting )
			{
			case "miamiBeach":
				this.setting			= Setting.MiamiBeach;
				break;

			case "miamiRocks":
				this.setting			= Setting.MiamiRocks;
				break;

			case "mountainsForest":
				this.setting			= Setting.MountainsForest;
				break;

			case "mountainsRocks":
				this.setting			= Setting.MountainsRocks;
				break;

			default:
				break;
			}

			string spline = jsonLevel.GetString("spline");
			switch( spline )
			{
			case "cross":
				this.spline				= Spline.Cross;
				break;

			case "hanger":
				this.spline				= Spline.Hanger;
				break;

			case "triangle":
				this.spline				= Spline.Triangle;
				break;

			case "eight":
				this.spline				= Spline.Eight;
				break;

			case "ghost":
				this.spline				= Spline.Ghost;
				break;

			case "tower":
				this.spline				= Spline.Tower;
				break;

			default:
				break;
			}

			string direction = jsonLevel.GetString("direction");
			switch( direction )
			{
			case "ccw":
				this.direction			= Direction.CCW;
				break;

			case "cw":
				this.direction			= Direction.CW;
				break;
			
			default:
				break;
			}

			time = (float) jsonLevel.GetNumber("time");
			obstacleInterval = (float) jsonLevel.GetNumber("obstacleInterval");
			reverseLaneCount = (int) jsonLevel.GetNumber("reverseLaneCount");

			// Every slot first gets a disabled ItemData, so items[type] is never null and types
			// missing from the JSON read as disabled.
			items = new ItemData[Game.ITEM_COUNT];
			for( int i = 0; i < Game.ITEM_COUNT; ++i)
			{
				items[i] = new ItemData();
				items[i].enabled = false;
			}
				

			JSONArray jsonItems = jsonLevel.GetArray("items");
			for( int i = 0; i < jsonItems.Length; ++i )
			{
				ItemData itemData	= new ItemData();
				// An unrecognised type string keeps this fallback, so its interval and maxSeries
				// land in the coin slot with isHelpful false.
				int type	= Game.COIN;

				itemData.itemType	= jsonItems[i].Obj.GetString("type");
				switch( itemData.itemType )
				{
				case "coin":
					type = Game.COIN;
					itemData.isHelpful = true;
					break;
				case "bomb":
					type = Game.BOMB;
					itemData.isHelpful = false;
					break;

				case "firstAidKit":
					type = Game.FIRST_AID_KIT;
					itemData.isHelpful = true;
					break;
					
				case "invulnerability":
					type = Game.INVULNERABILITY;
					itemData.isHelpful = true;
					break;
					
				case "jumpLeft":
					type = Game.JUMP_LEFT;
					itemData.isHelpful = false;
					break;
					
				case "jumpRight":
					type = Game.JUMP_RIGHT;
					itemData.isHelpful = false;
					break;
					
				case "lessTime":
					type = Game.LESS_TIME;
					itemData.isHelpful = false;
					break;
					
				case "moreTime":
					type = Game.MORE_TIME;
					itemData.isHelpful = true;
					break;
					
				case "nitro":
					type = Game.NITRO;
					itemData.isHelpful = false;
					break;
					
				case "noControl":
					type = Game.NO_CONTROL;
					itemData.isHelpful = false;
					break;
					
				case "sloMo":
					type = Game.SLO_MO;
					itemData.isHelpful = true;
					break;
					
				case "switchedSteering":
					type = Game.SWITCHED_STEERING;
					itemData.isHelpful = false;
					break;

				default:
					break;
				}

				itemData.enabled	= true;
				itemData.interval	= (float) jsonItems[i].Obj.GetNumber("interval");
				itemData.maxSeries	= (int) jsonItems[i].Obj.GetNumber("maxSeries");

				// A later entry of the same type replaces an earlier one.
				items[type] = itemData;
			}

			// Runs after all entries, so a coin entry anywhere in the array satisfies it.
			if( !items[Game.COIN].enabled )
			{
				Debug.LogError("Levels file incorrect - coin item must be enabled for all levels.");
			}
		}
	}

	public static AchievementState	achievementAllGates;
	public static AchievementState	achievementAllCoins;
	public static AchievementState	achievementNoCollisions;
	public static AchievementState	achievementNitro;
	public static AchievementState	achievementAllCars;

	/// <summary>
	/// One flag per car; the save keys come from the index, wonWithCar0 to wonWithCar3.
	/// </summary>
	public static bool[]			wonWithCar = new bool[4];

	public static int				selectedCarId;
	public static Color				selectedCarColor;

	//
	// methods
	//
	
	public static new AchievementState[] GetAchievementStates()
	{
		// Same order as GetAchievementNames, so index i of each array refers to the same
		// achievement.
		AchievementState[] s =
		{
			achievementAllGates,
			achievementAllCoins,
			achievementNoCollisions,
			achievementNitro,
			achievementAllCars
		};
		
		return s;
	}
	
	public static new string[] GetAchievementNames()
	{
		// These strings are the names Load matches in the saved achievements array.
		string[] s =
		{
			"gates",
			"coins",
			"collisions",
			"nitro",
			"cars"
		};
		
		return s;
	}
	
	public new static void AddCustomSaveData( JSONObject save )
	{		
		// With four cars this writes wonWithCar0 to wonWithCar3, the keys Load reads back.
		for( int i = 0; i < wonWithCar.Length; ++i )
		{
			save.Add("wonWithCar" + i, wonWithCar[i]);
		}

		save.Add("selectedCarId", selectedCarId);

		// The colour is saved as a three-element [r, g, b] array with no alpha; Load sets alpha to
		// 1.
		JSONArray js = new JSONArray();
		js.Add(selectedCarColor.r);
		js.Add(selectedCarColor.g);
		js.Add(selectedCarColor.b);
		save.Add("selectedCarColor", js);
	}
	
	public new static void AddCustomZeroValueSaveData( JSONObject save )
	{		
		for( int i = 0; i < wonWithCar.Length; ++i )
		{
			save.Add("wonWithCar" + i, false);
		}

		save.Add("selectedCarId", 0);

		// Same three-element layout as AddCustomSaveData, so Load can read a zero-value save.
		JSONArray js = new JSONArray();
		js.Add(0.6666667f);
		js.Add(0f);
		js.Add(0f);
		save.Add("selectedCarColor", js);
	}
	
	public new static void Load( JSONObject root )
	{
		for( int i = 0; i < wonWithCar.Length; ++i )
		{
			// Reads the same index-derived keys that the two save methods write.
			wonWithCar[i] = root.GetBoolean("wonWithCar" + i);
		}
		
		// The cast truncates, so a stored 2.9 loads as car 2.
		selectedCarId = (int) root.GetNumber("selectedCarId");
		
		JSONArray js = root.GetArray("selectedCarColor");
		// Needs at least three elements, in the order AddCustomSaveData writes them.
		selectedCarColor.r = (float) js[0].Number;
		selectedCarColor.g = (float) js[1].Number;
		selectedCarColor.b = (float) js[2].Number;
		selectedCarColor.a = 1.0f;
		
		// load achievements

		JSONArray achievements = root.GetArray("achievements");
		
		// Unknown names are skipped, and an achievement absent from the array keeps its previous
		// static value.
		foreach( JSONValue achievement in achievements )
		{
			JSONObject jo = achievement.Obj;
			string name = jo.GetString("name");
			
			if( name == "gates" )
			{
				// The stored number is cast to int and then to the enum.
				achievementAllGates = (AchievementState) ( (int) jo.GetNumber("state") );
			}
			else if( name == "coins" )
			{
				achievementAllCoins = (AchievementState) ( (int) jo.GetNumber("state") );
			}
			else if( name == "collisions" )
			{
				achievementNoCollisions = (AchievementState) ( (int) jo.GetNumber("state") );
			}
			else if( name == "nitro" )
			{
				achievementNitro = (AchievementState) ( (int) jo.GetNumber("state") );
			}
			else if( name == "cars" )
			{
				achievementAllCars = (AchievementState) ( (int) jo.GetNumber("state") );
			}
		}
	}

	public static string GetPlayerPrefsPrefix()
	{
		return "carsinapp_";
	}
}
