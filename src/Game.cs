/*
 * Runs one race: builds the track, spline, car and object pools when the scene wakes, spawns and
 * recycles traffic, pickups, gates and arrows ahead of the car, and scores the run against the
 * level's goal. Awake configures the shared prefabs and fills the pools, and Start resets counters
 * and places the car. Nothing spawns and no timer runs until CameraStartAnimFinished arms the
 * timers. FixedUpdate then counts down the timers, spawns objects out of the camera's view,
 * releases those left behind, and ends the run through GameOver. The finish camera animation, the
 * summary panel and achievement saving follow, and then another scene is loaded behind a fade.
 * Pausing and the tutorial freeze rigidbodies and particles, and they are restored once the popup
 * closes.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class Game : MonoBehaviour
{
	/// <summary>
	/// Cached by the Instance getter and cleared in OnDestroy, so a reloaded scene looks the
	/// component up again.
	/// </summary>
	private static Game instance;

	public const float COLLISION_FORWARD_SPEED_MULTIPLIER = 20.0f;
	public const float COLLISION_UP_SPEED_MULTIPLIER = 2.0f;
	public const float BOMB_FORWARD_SPEED_MULTIPLIER = 800.0f;
	public const float BOMB_UP_SPEED_MULTIPLIER = 700.0f;
	public const float SAFE_DISTANCE_BETWEEN_TWO_OBJECTS = 5.0f;

	/// <summary>
	/// Seconds left in the race. It is set to the level's time when the start animation ends,
	/// drained in FixedUpdate, and changed by AddTime. Whatever remains at a win becomes bonus
	/// points.
	/// </summary>
	private float levelTimer = 0;
	/// <summary>
	/// Running counters that only make spawned object names unique, e.g. "Sedan#7".
	/// </summary>
	private int obstacleCounter = 0;
	private int itemCounter = 0;
	private int gateCounter = 0;

	/// <summary>
	/// Scales the timer drain as 100 / FUEL: at 100 one second of play costs one second of timer,
	/// and at 50 it costs two.
	/// </summary>
	[HideInInspector]
	public static float FUEL = 100.0f; // in percents - 100.0f is full (modificator for fuel consumption)

	/// <summary>
	/// Countdown timers in seconds. A value of zero or less means idle, so nothing spawns before
	/// CameraStartAnimFinished sets them.
	/// </summary>
	private float obstacleSpawnTimer = 0;
	private float[] itemSpawnTimers = new float[ITEM_COUNT];
	/// <summary>
	/// Slow-motion time left, in scaled seconds. Zero means no slow motion is running.
	/// </summary>
	private float slowMotionTimer = 0;

	public CarController carController;
	public CarState carState;

	public GameObject splineCrossPrefab;
	public GameObject splineHangerPrefab;
	public GameObject splineTrianglePrefab;
	public GameObject splineEightPrefab;
	public GameObject splineGhostPrefab;
	public GameObject splineTowerPrefab;

	public GameObject boatPrefab;

	public Camera carCamera;

	public UIManager uiManager;
	public RaceGUI raceGui;
	public ShakeCamera shakeCamera;
	public CameraController cameraController;

	public ParticleEmitter detailedSmoke;
	public ParticleEmitter explosion;
	public ParticleEmitter explosionSmoke;
	public ParticleEmitter sparks;

	public AudioSource audioMusicBackground;
	public AudioSource audioPowerUpCollected;
	public AudioSource audioPowerDownCollected;
	public AudioSource audioCoinCollected;
	public AudioSource audioShieldCollected;
	public AudioSource audioCollision;
	public AudioSource audioCollisionInvulnerability;
	public AudioSource audioWreckage;
	public AudioSource audioNitroActivation;
	public AudioSource audioSlowDown;
	public AudioSource audioEngineConstantSpeed;
	public AudioSource audioGateHit;
	public AudioSource audioTimeOut;
	public AudioSource audioWin;

	/// <summary>
	/// Coin stats used for the coin star and the All Coins achievement. A coin counts as missed
	/// once the car passes it by BEHIND_CAR_MISSED_DISTANCE.
	/// </summary>
	private int collectedCoinCounter = 0;
	private int missedCoinCounter = 0;

	private int hitGateCounter = 0;
	private int missedGateCounter = 0;

	/// <summary>
	/// Seconds of active nitro. It drives the Nitro goal and the objective bar.
	/// </summary>
	private float nitroTotalTime = 0;

	/// <summary>
	/// Gate-mode goal distance and gate count, copied from the level in Start. Gate n (from 0) sits
	/// at start + (n+1) * distance / count.
	/// </summary>
	private float totalGateDistance = 0;
	private int gateCount = 0;

	private bool cameraStartAnimFinished = false;
	private bool cameraFinishAnimFinished = false;

	/// <summary>
	/// Live spawned objects that FixedUpdate checks each step for release.
	/// </summary>
	private List<ObstacleController> obstacles = new List<ObstacleController>();

	private List<ItemController> items = new List<ItemController>();

	private List<ItemController> gates = new List<ItemController>();

	private List<ItemController> arrows = new List<ItemController>();

	/// <summary>
	/// Duration passed by GameOver. StartSlowMotion treats any duration at or above this as the
	/// end-of-race slow motion and shows no power-up UI for it.
	/// </summary>
	private const float SLOW_MOTION_GAME_OVER_TIME = 1024.0f;
	
	private const float BEHIND_CAR_DESTROY_DISTANCE = 10.0f;
	private const float BEHIND_CAR_MISSED_DISTANCE = 3.0f;

	private const float CAR_SPEED = 40.0f;

	public const float SLOW_MOTION_POWER_UP_TIME = 10.0f;
	public const float SLOW_MOTION_POWER_UP_SPEED = 0.42f;
	public const float SLOW_MOTION_GAME_OVER_SPEED = 0.2f;

	/// <summary>
	/// Fraction of seen coins that must be collected for the coin star, e.g. 7 of 10 collected
	/// gives 0.7 and earns it.
	/// </summary>
	private const float COIN_STAR_CONDITION = 0.7f;
	private const int COIN_POINTS = 10;

	/// <summary>
	/// A coin popup is shown once no further coin is collected for this long, so a quick series
	/// shows one summed "+N" popup.
	/// </summary>
	private const float COIN_ACCUMULATOR_FLUSH_TIME = 0.1f;

	private const float NITRO_POINTS_PER_SECOND = 5;

	/// <summary>
	/// Spacing for items in a series, then the minimum gap and extra random span for a series'
	/// first item.
	/// </summary>
	private const float DISTANCE_BETWEEN_ITEMS_IN_SERIES = 3.0f;
	private const float MIN_DISTANCE_BETWEEN_ITEMS = 10.0f;
	private const float DISTANCE_BETWEEN_ITEMS_SPAN = 5.0f;

	public const float MORE_TIME_TIME = 5.0f;
	public const float LESS_TIME_TIME = -5.0f; //5s

	private const int TIME_LEFT_BONUS_POINTS = 10;
		
	public const int COLLISION_POINTS = 30;
	public const int HEAD_ON_COLLISION_POINTS = 50;

	/// <summary>
	/// Arrows trail each gate every 2 m, 20 per gate, so they cover the 38 m before the gate.
	/// </summary>
	private const float ARROW_INTERVAL = 2.0f;
	private const int ARROWS_PER_GATE_COUNT = 20;
	private const int GATE_AHEAD_SPAWN_COUNT = 2;

	/// <summary>
	/// Item kinds. These index itemArray, itemPools, itemSpawnTimers and the level's items array.
	/// </summary>
	public const int COIN = 0;
	public const int BOMB = 1;
	public const int FIRST_AID_KIT = 2;
	public const int INVULNERABILITY = 3;
	public const int JUMP_LEFT = 4;
	public const int JUMP_RIGHT = 5;
	public const int LESS_TIME = 6;
	public const int MORE_TIME = 7;
	public const int NITRO = 8;
	public const int NO_CONTROL = 9;
	public const int SLO_MO = 10;
	public const int SWITCHED_STEERING = 11;
	public const int ITEM_COUNT = 12;
	
	
	public const int SEDAN = 0;
	public const int PICKUP = 1;
	public const int BUS = 2;
	public const int TRUCK = 3;
	public const int OBSTACLE_COUNT = 4;
		
	/// <summary>
	/// Tint set on the shared materials of helpful and harmful item prefabs in Awake.
	/// </summary>
	public static readonly Color GOOD_ITEM_COLOR = new Color(38.0f / 255.0f, 201.0f / 255.0f, 0.0f / 255.0f);
	public static readonly Color BAD_ITEM_COLOR = new Color(222.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f);
	
	private GameObject[] itemArray = new GameObject[ITEM_COUNT];
	private GameObject[] obstacleArray = new GameObject[OBSTACLE_COUNT];

	private const int CAR_START_LANE = 2;

	[HideInInspector]
	public Track	track;
	[HideInInspector]
	public MegaShape		asphaltCrossSection;
	[HideInInspector]
	public MegaShapeLoft	loft;

	public GameObject	gateCollider;

	public WaysideObjectsSpawner waysideObjectsSpawner;

	public Material skyboxMountains;
	public Material skyboxMiami;

	public UnityEngine.Camera preloadCamera;
	public UnityEngine.GameObject preloadObjects;
	public UnityEngine.GameObject forschePrefab;
	public UnityEngine.GameObject missanPrefab;
	public UnityEngine.GameObject bamborghiniPrefab;
	public UnityEngine.GameObject ramborghiniPrefab;
	public UnityEngine.GameObject sedanPrefab;
	public UnityEngine.GameObject pickupPrefab;
	public UnityEngine.GameObject busPrefab;
	public UnityEngine.GameObject truckPrefab;
	public UnityEngine.GameObject bombPrefab;
	public UnityEngine.GameObject firstAidKitPrefab;
	public UnityEngine.GameObject invulnerabilityPrefab;
	public UnityEngine.GameObject jumpLeftPrefab;
	public UnityEngine.GameObject jumpRightPrefab;
	public UnityEngine.GameObject lessTimePrefab;
	public UnityEngine.GameObject moreTimePrefab;
	public UnityEngine.GameObject nitroPrefab;
	public UnityEngine.GameObject noControlPrefab;
	public UnityEngine.GameObject sloMoPrefab;
	public UnityEngine.GameObject switchedSteeringPrefab;
	public UnityEngine.GameObject gatePrefab;
	public UnityEngine.GameObject arrowPrefab;

	/// <summary>
	/// Holds enough arrows for GATE_AHEAD_SPAWN_COUNT gates of 20 arrows each, plus one: 41
	/// objects.
	/// </summary>
	private GameObject[] arrowsPool = new GameObject[ARROWS_PER_GATE_COUNT*GATE_AHEAD_SPAWN_COUNT+1];
	private int arrowsPoolNextIndex = 0;

	/// <summary>
	/// Each row is the preinstantiated copies of one prefab. The next-index arrays give where
	/// FetchItem and FetchObstacle start searching for an inactive copy.
	/// </summary>
	private GameObject[,] itemPools = new GameObject[ITEM_COUNT, 30]; // we have 12 pools each with specified capacity inside
	private int[] itemPoolNextIndices = new int[ITEM_COUNT]; // points to next free element in pool

	private GameObject[,] obstaclePools = new GameObject[OBSTACLE_COUNT, 10];
	private int[] obstaclePoolNextIndices = new int[ITEM_COUNT];

	[HideInInspector]
	public GameStateBase.Level currentLevel;
	private bool gameOver = false;

	[HideInInspector]
	public bool achievementNoCollisions = true;
	/// <summary>
	/// Cleared in CameraStartAnimFinished if nitro is not active when the race starts. Also
	/// requires nitro still active when results are saved.
	/// </summary>
	public bool achievementNitro = true;

	[HideInInspector]
	public float totalPlayingTime = 0.0f;
	/// <summary>
	/// Stays 0 until ShowSummaryPanel rates a won run. FixedUpdate uses the zero to keep retrying
	/// that call.
	/// </summary>
	private int stars = 0;
	private float points = 0;

	private bool levelGoalAchieved = false;

	private bool animOver = false;

	private Collider carCollider;
	
	/// <summary>
	/// Counts down from COIN_ACCUMULATOR_FLUSH_TIME after each coin. The popup fires when it
	/// crosses zero, and it is clamped at -10 so it cannot drift without bound.
	/// </summary>
	private float coinPopupTimer = -1;
	private int coinPopupPoints = 0;

	private ParticleEmitter[] nitroFlames;
	/// <summary>
	/// Delay before the summary after the finish animation of a surviving car.
	/// CameraFinishAnimFinished sets it to 2 s.
	/// </summary>
	private float timeToShowSummaryPanel = 0;

	private string pointsSuffix = string.Empty;
	private bool wasPopupShowed = false;
	/// <summary>
	/// Velocities captured by OnPopupShowed before bodies are made kinematic, replayed in
	/// FixedUpdate when the popup closes.
	/// </summary>
	struct SavedVelocities
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
	};
	private Dictionary<Rigidbody, SavedVelocities> savedVelocities;

	/// <summary>
	/// Finds the scene object named "Game" on first access and caches its Game component.
	/// </summary>
	public static Game Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.Find("Game").GetComponent<Game>();
			}
			return instance;
		}
	}

	public void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Tests only the viewport x and y against 0..1. Spawning uses it to keep new objects off
	/// screen.
	/// </summary>
	private bool PointInFrustum(Vector3 point, Camera camera)
	{
		Vector3 viewportCoords = camera.WorldToViewportPoint(point);
		return viewportCoords.x >= 0.0f && viewportCoords.x <= 1.0f && viewportCoords.y >= 0.0f && viewportCoords.y <= 1.0f;
	}

	/// <summary>
	/// True when an obstacle in the same lane is less than SAFE_DISTANCE_BETWEEN_TWO_OBJECTS along
	/// the track from the given position, e.g. 3 m apart is too close and 6 m is not.
	/// </summary>
	private bool CollidingWithOtherObstacles(int lane, float position)
	{
		foreach (var o in obstacles)
		{
			if (o.GetLane() == lane && Mathf.Abs(o.GetPosition() - position) < SAFE_DISTANCE_BETWEEN_TWO_OBJECTS)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes a pooled copy of the obstacle type, orients it for its lane's driving direction,
	/// starts it moving and registers it in obstacles.
	/// </summary>
	private void SpawnObstacle(int obstacleIndex, float positionOnTrack, int lane)
	{
		GameObject obstacleGO = FetchObstacle(obstacleIndex);
		if (obstacleGO == null)
			Debug.LogError("Za maly obstaclePool, zwieksz do " + obstaclePools.GetLength(1) * 2);
		obstacleGO.name = obstacleArray[obstacleIndex].name + '#' + obstacleCounter++;
		ObstacleController obstacleController = obstacleGO.GetComponent<ObstacleController>();
		float direction;
		// Lanes with an index below reverseLaneCount carry oncoming traffic. With 2 reverse lanes,
		// lanes 0 and 1 drive toward the car.
		if (lane < currentLevel.specific.reverseLaneCount)
		{
			direction = -1;
			// The model is turned around, and the proximity sensor is moved to the negative local
			// z side so it stays in front of the reversed car.
			obstacleController.walkLoft.rotate = new Vector3(0, 180, 0);

			Vector3 localPosition = obstacleController.proximitySensor.transform.localPosition;
			localPosition.z = -Mathf.Abs(localPosition.z);
			obstacleController.proximitySensor.transform.localPosition = localPosition;
		}
		else
		{
			direction = 1;
			obstacleController.walkLoft.rotate = Vector3.zero;

			Vector3 localPosition = obstacleController.proximitySensor.transform.localPosition;
			localPosition.z = Mathf.Abs(localPosition.z);
			obstacleController.proximitySensor.transform.localPosition = localPosition;
		}
		// Signed speed: a random 10 to 25 units, made negative for oncoming lanes.
		obstacleController.Initialize(direction * Random.Range(10.0f, 25.0f), positionOnTrack, lane);
		obstacles.Add(obstacleController);

		// Forces the walk-loft to place the object on the track surface now, not on its next
		// update.
		obstacleGO.GetComponent<MegaWalkLoftSmooth>().ForceUpdate();

		var detector = obstacleGO.GetComponent<ObstacleCollisionDetector>();
		detector.Initialize();
	}

	/// <summary>
	/// Activates a pooled item, names it uniquely, registers it in items and places it at the track
	/// position and lane.
	/// </summary>
	private void SpawnItem(int itemIndex, float positionOnTrack, int lane)
	{
		GameObject itemGO = FetchItem(itemIndex);
		if (itemGO == null)
			Debug.LogError("Za maly itemPool, zwieksz do " + itemPools.GetLength(1) * 2);
		itemGO.name = itemArray[itemIndex].name + '#' + itemCounter++;
		ItemController itemController = itemGO.GetComponent<ItemController>();
		items.Add(itemController);
		itemController.Initialize(positionOnTrack, lane);

		itemGO.GetComponent<MegaWalkLoftSmooth>().ForceUpdate();
	}

	/// <summary>
	/// Pushes a proposed position forward past any item already on the track, in any lane, until no
	/// item lies within the required gap. Each hit restarts the scan, because the new position may
	/// collide with another item. For a series item the gap is exactly 3 m. Otherwise it is 10 m
	/// plus a random 0 to 5 m. For example, 12.0 next to an item at 10.0 becomes 13.01 in a series.
	/// </summary>
	private float FindItemSpawningPosition(float position, int lane, bool inSeries)
	{
		bool tryAgain;
		float distance = inSeries ? DISTANCE_BETWEEN_ITEMS_IN_SERIES : MIN_DISTANCE_BETWEEN_ITEMS;
		float span = inSeries ? 0.0f : DISTANCE_BETWEEN_ITEMS_SPAN;
		do
		{
			// The flag is true when a full pass found no conflict. Despite its name, the loop
			// repeats only while it is false.
			tryAgain = true;
			foreach (var item in items)
			{
				if (position > item.GetPosition() - distance && position < item.GetPosition() + distance)
				{
					position = item.GetPosition() + distance + Random.Range(0, span) + 0.01f;
					tryAgain = false;
					break;
				}
			}
		} while (!tryAgain);
		return position;
	}

	/// <summary>
	/// Spawns the next gate and its trailing arrows if gates remain and the gate lies less than one
	/// track length ahead of the car. Returns whether it spawned one. Gates are fresh instances,
	/// not pooled.
	/// </summary>
	private bool TryToSpawnGate()
	{
		if (gateCounter < gateCount)
		{
			// Even spacing: with 1000 m and 4 gates, the gates fall at 250, 500, 750 and 1000 m
			// past the race start.
			float position = carController.actualStartPosition + (gateCounter + 1) * totalGateDistance / gateCount;
			if (position + MIN_DISTANCE_BETWEEN_ITEMS < carController.GetPosition() + track.pathLength)
			{
				GameObject gateGO = (GameObject)Instantiate(gatePrefab);
				gateGO.name = gatePrefab.name + '#' + gateCounter;
				Gate gate = gateGO.GetComponent<Gate>();
				gate.id = gateCounter++;
				// The flag is set after the id is assigned and the counter increments, so it is
				// true for the gate whose id is gateCount - 1.
				gate.isLast = (gateCounter == gateCount);
				ItemController gateController = gateGO.GetComponent<ItemController>();
				gates.Add(gateController);
				// One random lane per gate, shared by its arrows, which lead the player into that
				// lane.
				int lane = Random.Range(0, track.lanes.Count);
				gateController.Initialize(position, lane);
				gateGO.GetComponent<MegaWalkLoftSmooth>().ForceUpdate();

				for (int i = 0; i < ARROWS_PER_GATE_COUNT; i++)
				{
					GameObject arrowGO = FetchArrow();
					if (arrowGO == null)
					{
						Debug.LogError("Za maly ArrowPool, zwieksz do " + arrowsPool.Length * 2);
						break;
					}
					ItemController arrowController = arrowGO.GetComponent<ItemController>();
					arrows.Add(arrowController);
					// Arrow i sits i * 2 m before the gate, so arrow 0 is at the gate itself.
					arrowController.Initialize(position - i * ARROW_INTERVAL, lane);
					arrowGO.GetComponent<MegaWalkLoftSmooth>().ForceUpdate();
				}

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The three loaders save results and go through the "Loading" scene, which reads levelToLoad.
	/// Each is called via Invoke after a fade has begun.
	/// </summary>
	private void LoadThisLevel()
	{
		GameStateBase.SaveResults();
		Debug.Log("LoadLevel: Gameplay - restart");
		LoadingState.levelToLoad = "Gameplay";
		Application.LoadLevel("Loading");
	}

	private void LoadCarSelection()
	{
		GameStateBase.SaveResults();
		Debug.Log("LoadLevel: CarSelection");
		LoadingState.levelToLoad = "CarSelection";
		Application.LoadLevel("Loading");
	}

	private void LoadMenu()
	{
		GameStateBase.SaveResults();
		Debug.Log("LoadLevel: Menu");
		LoadingState.levelToLoad = "Menu";
		Application.LoadLevel("Loading");
	}

	/// <summary>
	/// Resets time scale, stores the screen in GameStateBase.currentLevel, fades to black and loads
	/// a scene 0.25 s later. A value of -2 selects the menu, and any other value the car selection.
	/// </summary>
	private void GoToMenu(int screen)
	{
		Time.timeScale = 1.0f;
		GameStateBase.currentLevel = screen;
		CameraFade.StartAlphaFade(new Color(0, 0, 0, 1), false, 0.5f, 0.0f, () => { });
		if(screen == -2)
		{
			Invoke("LoadMenu", 0.25f);
		}
		else
		{
			Invoke("LoadCarSelection", 0.25f);
		}
	}

	/// <summary>
	/// Updates the objective text and bar for the level's mode. The text shows what remains and the
	/// bar shows progress as a fraction.
	/// </summary>
	private void UpdateRaceGuiObjective()
	{
		if(string.IsNullOrEmpty(pointsSuffix))
			pointsSuffix = MenuState.jsonParamsRoot.GetString("pointsSuffix");
		
		switch (currentLevel.specific.mode)
		{
		case GameState.Mode.Nitro:
			{
				// For example, a goal of 30 s with 17.654 s used shows "12.35 sec." and a bar of
				// about 0.59.
				raceGui.SetObjectiveText(string.Format("{0:0.00} sec.", Mathf.Max(currentLevel.specific.goalNitro - nitroTotalTime, 0.0f)));
				raceGui.SetObjective(nitroTotalTime / currentLevel.specific.goalNitro);
			}
			break;
		case GameState.Mode.Destruction:
			{
				raceGui.SetObjectiveText(Mathf.Max(currentLevel.specific.goalDestruction - (int)points, 0) + pointsSuffix);
				raceGui.SetObjective(points / currentLevel.specific.goalDestruction);
			}
			break;
		case GameState.Mode.Gates:
			{
				float raceStart = carController.actualStartPosition;
				// actualStartPosition is set only when the start animation ends. Until then, the
				// current position is used, which shows full distance and zero progress.
				if (raceStart == 0)
					raceStart = carController.GetPosition();
				raceGui.SetObjectiveText(Mathf.Max((int)(totalGateDistance - (carController.GetPosition() - raceStart)), 0) + " m");
				raceGui.SetObjective((carController.GetPosition() - raceStart) / totalGateDistance);
			}
			break;
		}
	}

	/// <summary>
	/// Deactivates every pooled item so none is visible during the end-of-race sequence. Gates and
	/// arrows are not in these pools.
	/// </summary>
	private void HideAllItems()
	{
		for (int i = 0; i < itemPools.GetLength(0); i++)
		{
			for (int j = 0; j < itemPools.GetLength(1); j++)
			{
				itemPools[i,j].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Rates a finished run and opens the summary. It returns at once if the panel is already
	/// shown, so FixedUpdate may call it repeatedly.
	/// </summary>
	private void ShowSummaryPanel()
	{
		if(SummaryPanel.Instance.GetState() != SummaryPanel.State.HIDDEN)
			return;

		animOver = true;
		Time.timeScale = 1.0f;

		// Only a reached goal with the car still having HP earns stars. A lost run keeps 0 stars
		// and gets no time bonus.
		if (levelGoalAchieved && carState.GetHp() > 0.0f)
		{
			stars = 1;

			// With no coins seen the ratio is 0 / 0, a NaN that compares false, so no coin star is
			// given.
			if ((float)collectedCoinCounter / (float)(collectedCoinCounter + missedCoinCounter) >= COIN_STAR_CONDITION)
				stars++;

			if (!carState.HasLostSomeHp())
				stars++;

			if (levelTimer > 0.0f)
				points += levelTimer * TIME_LEFT_BONUS_POINTS;

			// Records a win with this car, which feeds the All Cars achievement.
			GameState.wonWithCar[GameState.selectedCarId] = true;
		}

		SummaryPanel.Instance.Init(collectedCoinCounter, (int)points, stars);
		SummaryPanel.Instance.Show();
	}

	private void CreateArrowPool()
	{
		for (int i = 0; i < arrowsPool.Length; i++)
		{
			arrowsPool[i] = (GameObject)Instantiate(arrowPrefab);
			arrowsPool[i].SetActive(false);
		}
	}

	/// <summary>
	/// Ring search for an inactive arrow, starting at the next index. The next index advances by
	/// one per fetch, not to the slot found. Returns null when all are active.
	/// </summary>
	private GameObject FetchArrow()
	{
		for (int i = 0; i < arrowsPool.Length; i++)
		{
			int index = (i + arrowsPoolNextIndex) % arrowsPool.Length;
			if (!arrowsPool[index].activeSelf)
			{
				arrowsPoolNextIndex++;
				arrowsPool[index].SetActive(true);
				return arrowsPool[index];
			}
		}
		return null;
	}

	/// <summary>
	/// Release only deactivates, so a later fetch can reuse the object. The same holds for items
	/// and obstacles.
	/// </summary>
	private void ReleaseArrow(GameObject arrow)
	{
		arrow.SetActive(false);
	}

	/// <summary>
	/// Builds ITEM_COUNT rows of 30 inactive copies. It must run after Awake has configured
	/// itemArray, because copies take the prefab's references.
	/// </summary>
	private void CreateItemPools()
	{
		for (int i = 0; i < itemPools.GetLength(0); i++)
		{
			for (int j = 0; j < itemPools.GetLength(1); j++)
			{
				itemPools[i, j] = (GameObject)Instantiate(itemArray[i]);
				itemPools[i, j].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same ring search as FetchArrow, within one item type's row. For example, with the next index
	/// at 28 and slot 28 active, it checks 29, then 0, 1 and so on.
	/// </summary>
	private GameObject FetchItem(int itemIndex)
	{
		for (int i = 0; i < itemPools.GetLength(1); i++)
		{
			int index = (i + itemPoolNextIndices[itemIndex]) % itemPools.GetLength(1);
			if (!itemPools[itemIndex, index].activeSelf)
			{
				itemPoolNextIndices[itemIndex]++;
				itemPools[itemIndex, index].SetActive(true);
				return itemPools[itemIndex, index];
			}
		}
		return null;
	}

	private void ReleaseItem(GameObject item)
	{
		item.SetActive(false);
	}

	private void CreateObstaclePools()
	{
		for (int i = 0; i < obstaclePools.GetLength(0); i++)
		{
			for (int j = 0; j < obstaclePools.GetLength(1); j++)
			{
				obstaclePools[i, j] = (GameObject)Instantiate(obstacleArray[i]);
				obstaclePools[i, j].SetActive(false);
			}
		}
	}

	private GameObject FetchObstacle(int obstacleIndex)
	{
		for (int i = 0; i < obstaclePools.GetLength(1); i++)
		{
			int index = (i + obstaclePoolNextIndices[obstacleIndex]) % obstaclePools.GetLength(1);
			if (!obstaclePools[obstacleIndex, index].activeSelf)
			{
				obstaclePoolNextIndices[obstacleIndex]++;
				obstaclePools[obstacleIndex, index].SetActive(true);
				return obstaclePools[obstacleIndex, index];
			}
		}
		return null;
	}

	private void ReleaseObstacle(GameObject obstacle)
	{
		obstacle.SetActive(false);
	}

	/// <summary>
	/// Draws the preload camera once into a temporary 32x32 target, then destroys the texture, the
	/// preload objects and the camera.
	/// </summary>
	private void PreloadObjects()
	{
		RenderTexture rt = new RenderTexture(32, 32, 24);
		rt.Create();
		preloadCamera.targetTexture = rt;
		preloadCamera.Render();
		RenderTexture.active = rt;
		preloadCamera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);
		Destroy(preloadObjects);
		Destroy(preloadCamera.gameObject);
	}

	/// <summary>
	/// Builds the level scene: picks the track and spline for the level, lofts the road, wires up
	/// the obstacle, item, gate and arrow prefabs, creates the selected car and links its parts to
	/// the controllers, and fills the pools. Prefab configuration has to come before the pools are
	/// created, because pooled copies take the prefab's settings.
	/// </summary>
	private void Awake()
	{
		GameObject splinePrefab = null;
		GameObject trackPrefab = null;
		
		// With no level list loaded, a fixed test level is used: a 60 s Nitro race with a 30 s
		// goal on the Ghost spline, with only coins enabled.
		if (GameStateBase.levels.Count == 0)
		{
			Debug.LogWarning("Launching through \"Gameplay\" scene, using default settings.");

			trackPrefab = (GameObject)Instantiate(Resources.Load("TrackMountainsForest"));
			
			splinePrefab = splineGhostPrefab;

			currentLevel = new GameStateBase.Level(0, 0, 0);
			currentLevel.specific.mode = GameState.Mode.Nitro;
			currentLevel.specific.goalNitro = 30;
			currentLevel.specific.spline = GameState.Spline.Ghost;
			currentLevel.specific.direction = GameState.Direction.CCW;
			currentLevel.specific.time = 60;
			currentLevel.specific.obstacleInterval = 2;

			currentLevel.specific.items = new GameState.ItemData[ITEM_COUNT];
			for (int i = 0; i < ITEM_COUNT; i++)
			{
				currentLevel.specific.items[i] = new GameState.ItemData();
				currentLevel.specific.items[i].enabled = false;
			}
			currentLevel.specific.items[COIN].enabled = true;
			currentLevel.specific.items[COIN].interval = 3;
			currentLevel.specific.items[COIN].maxSeries = 5;
		}
		else
		{
			// A negative current level, such as the -2 menu marker, falls back to level 0.
			currentLevel = GameStateBase.levels[GameStateBase.currentLevel < 0 ? 0 : GameStateBase.currentLevel];

			//Skybox
			Skybox skybox = carCamera.GetComponent<Skybox>();

			switch (currentLevel.specific.setting)
			{
				case GameState.Setting.MiamiBeach:
				{
					trackPrefab = (GameObject)Instantiate(Resources.Load("TrackMiamiBeach"));
					skybox.material = skyboxMiami;
				}
				break;
				
				case GameState.Setting.MiamiRocks:
				{
					trackPrefab = (GameObject)Instantiate(Resources.Load("TrackMiamiRocks"));
					skybox.material = skyboxMiami;
				}
				break;
				
				case GameState.Setting.MountainsForest:
				{
					trackPrefab = (GameObject)Instantiate(Resources.Load("TrackMountainsForest"));
					skybox.material = skyboxMountains;
				}
				break;
				
				case GameState.Setting.MountainsRocks:
				{
					trackPrefab = (GameObject)Instantiate(Resources.Load("TrackMountainsRocks"));
					skybox.material = skyboxMountains;
				}
				break;
			}
			
			//Spline
			switch (currentLevel.specific.spline)
			{
				case GameState.Spline.Cross:
				{
					splinePrefab = splineCrossPrefab;
				}
				break;
				
				case GameState.Spline.Hanger:
				{
					splinePrefab = splineHangerPrefab;
				}
				break;
				
				case GameState.Spline.Triangle:
				{
					splinePrefab = splineTrianglePrefab;
				}
				break;
				
				case GameState.Spline.Eight:
				{
					splinePrefab = splineEightPrefab;
				}
				break;
					
				case GameState.Spline.Ghost:
				{
					splinePrefab = splineGhostPrefab;
				}
				break;
					
				case GameState.Spline.Tower:
				{
					splinePrefab = splineTowerPrefab;
				}
				break;
			}
		}
		
		//----- Instantiate spline -----

		track = trackPrefab.GetComponent<Track>();

		loft = trackPrefab.GetComponent<MegaShapeLoft>();

		asphaltCrossSection = trackPrefab.transform.Find("AsphaltCrossSection").GetComponent<MegaShape>();

		GameObject spline = (GameObject)Instantiate(splinePrefab);
		spline.transform.parent = track.transform;
		MegaShape path = spline.GetComponent<MegaShape>();

		// Assign a layer section
		if (currentLevel.specific.direction == GameState.Direction.CCW)
		{
			// Layers from index 3 onward that are MegaLoftLayerSimple get the environment
			// cross-section for the race direction.
			for (int i = 3; i < loft.Layers.Length; i++)
			{
				MegaLoftLayerSimple layer = loft.Layers[i].GetComponent<MegaLoftLayerSimple>();
				if (layer)
				{
					// Assign track layer section
					loft.Layers[i].layerSection = track.envCrossSectionCCW;
				}
			}
		}
		else
		{
			// Reverse the spline itself
			path.Reverse(0);

			for (int i = 3; i < loft.Layers.Length; i++)
			{
				MegaLoftLayerSimple layer = loft.Layers[i].GetComponent<MegaLoftLayerSimple>();
				if (layer)
				{
					// Assign track layer section
					loft.Layers[i].layerSection = track.envCrossSectionCW;
				}
			}
		}

		// Every loft layer, including the first three, follows the new spline.
		foreach (MegaLoftLayerBase layerBase in loft.Layers)
		{
			// Reassign all layer paths to the appropriate spline
			layerBase.layerPath = path;
		}

		track.Initialize();
		// Force loft to rebuild
		loft.rebuild = true;
		// The mesh must be built before wayside objects and walkers sample the loft.
		loft.BuildMeshFromLayersNew();

		// Initialise Wayside Objects
		waysideObjectsSpawner.loft = loft;
		waysideObjectsSpawner.SpawnWaysideObjects();

		// Boats are placed only in these two settings, one per path tagged for the race direction.
		if (currentLevel.specific.setting == GameState.Setting.MiamiRocks || currentLevel.specific.setting == GameState.Setting.MountainsForest)
		{
			GameObject[] splineRoads;
			if (currentLevel.specific.direction == GameState.Direction.CCW)
			{
				splineRoads = GameObject.FindGameObjectsWithTag("SplineBoatCCW");
			}
			else
			{
				splineRoads = GameObject.FindGameObjectsWithTag("SplineBoatCW");
			}

			foreach (GameObject splineRoad in splineRoads)
			{
				GameObject boatGO = (GameObject)Instantiate(boatPrefab);
				MegaPathFollow boatFollower = boatGO.GetComponent<MegaPathFollow>();
				boatFollower.target = splineRoad.GetComponent<MegaShapeCircle>();
			}
		}
		
		//----- Initialize and pre-instantiate other prefabs -----

		//obstacles
		obstacleArray[SEDAN] = sedanPrefab;
		obstacleArray[PICKUP] = pickupPrefab;
		obstacleArray[BUS] = busPrefab;
		obstacleArray[TRUCK] = truckPrefab;
		foreach (GameObject obstacle in obstacleArray)
		{
			// Each obstacle prefab is wired to the loft's surface layer 0 and to this game, track
			// and GUI. Pooled copies made later inherit these references.
			MegaWalkLoftSmooth walkLoft = obstacle.GetComponentsInChildren<MegaWalkLoftSmooth>(true)[0];
			walkLoft.surfaceLoft = loft;
			walkLoft.surfaceLayer = 0;
			ObstacleController obstacleController = obstacle.GetComponentsInChildren<ObstacleController>(true)[0];

			obstacleController.track = track;
			obstacleController.game = this;
			obstacleController.raceGui = raceGui;
			ObstacleCollisionDetector collisionDetector = obstacle.GetComponentsInChildren<ObstacleCollisionDetector>(true)[0];
			collisionDetector.track = track.gameObject;
			collisionDetector.game = this;
			collisionDetector.carState = carState;
		}
		//items
		itemArray[COIN] = (GameObject)Instantiate(Resources.Load("Coin"));
		ElvaTixUtils.SetLayerRecursively(itemArray[COIN], LayerMask.NameToLayer("Items"));
		itemArray[BOMB] = bombPrefab;
		itemArray[FIRST_AID_KIT] = firstAidKitPrefab;
		itemArray[INVULNERABILITY] = invulnerabilityPrefab;
		itemArray[JUMP_LEFT] = jumpLeftPrefab;
		itemArray[JUMP_RIGHT] = jumpRightPrefab;
		itemArray[LESS_TIME] = lessTimePrefab;
		itemArray[MORE_TIME] = moreTimePrefab;
		itemArray[NITRO] = nitroPrefab;
		itemArray[NO_CONTROL] = noControlPrefab;
		itemArray[SLO_MO] = sloMoPrefab;
		itemArray[SWITCHED_STEERING] = switchedSteeringPrefab;
		// sharedMaterial changes the material asset itself, so every copy of a prefab shows the
		// tint.
		sloMoPrefab.renderer.sharedMaterial.color = GOOD_ITEM_COLOR;
		firstAidKitPrefab.renderer.sharedMaterial.color = GOOD_ITEM_COLOR;
		invulnerabilityPrefab.renderer.sharedMaterial.color = GOOD_ITEM_COLOR;
		bombPrefab.renderer.sharedMaterial.color = BAD_ITEM_COLOR;
		jumpLeftPrefab.renderer.sharedMaterial.color = BAD_ITEM_COLOR;
		jumpRightPrefab.renderer.sharedMaterial.color = BAD_ITEM_COLOR;
		nitroPrefab.renderer.sharedMaterial.color = BAD_ITEM_COLOR;
		noControlPrefab.renderer.sharedMaterial.color = BAD_ITEM_COLOR;
		switchedSteeringPrefab.renderer.sharedMaterial.color = BAD_ITEM_COLOR;
		moreTimePrefab.renderer.sharedMaterial.color = GOOD_ITEM_COLOR;
		lessTimePrefab.renderer.sharedMaterial.color = BAD_ITEM_COLOR;
		for (int i = 0; i < ITEM_COUNT; i++)
		{
			MegaWalkLoftSmooth walkLoft = itemArray[i].GetComponentsInChildren<MegaWalkLoftSmooth>(true)[0];
			walkLoft.surfaceLoft = loft;
			walkLoft.surfaceLayer = 0;
			ItemController itemController = itemArray[i].GetComponentsInChildren<ItemController>(true)[0];

			itemController.track = track;
			itemController.game = this;
		}
		{
			//gate
			MegaWalkLoftSmooth walkLoft = gatePrefab.GetComponentsInChildren<MegaWalkLoftSmooth>(true)[0];
			walkLoft.surfaceLoft = loft;
			walkLoft.surfaceLayer = 0;
			ItemController itemController = gatePrefab.GetComponentsInChildren<ItemController>(true)[0];

			itemController.track = track;
			itemController.game = this;
		}
		{
			//arrow
			MegaWalkLoftSmooth walkLoft = arrowPrefab.GetComponentsInChildren<MegaWalkLoftSmooth>(true)[0];
			walkLoft.surfaceLoft = loft;
			walkLoft.surfaceLayer = 0;
			ItemController itemController = arrowPrefab.GetComponentsInChildren<ItemController>(true)[0];

			itemController.track = track;
			itemController.game = this;
		}

		//----- Initialize and pre-instantiate dynamic stuff (player controlled) -----

		SetVulnerabilityMode(false);

		//"Car"
		GameObject carGO = null;
		// Car ids 0 to 3 map to the four car prefabs. Any other id leaves carGO null.
		switch (GameState.selectedCarId)
		{
		case 0:
			carGO = (GameObject)Instantiate(forschePrefab);
			break;
		case 1:
			carGO = (GameObject)Instantiate(missanPrefab);
			break;
		case 2:
			carGO = (GameObject)Instantiate(bamborghiniPrefab);
			break;
		case 3:
			carGO = (GameObject)Instantiate(ramborghiniPrefab);
			break;
		}
		// Hooks the chosen car model under the controller and hands its named child parts to the
		// car controller, car state, camera and collision detector. These children must exist in
		// each car prefab.
		carGO.transform.parent = carController.transform;

		carCollider = carGO.collider;

		Transform nitroFlamesPivot = carGO.transform.Find("NitroFlames");
		nitroFlames = new ParticleEmitter[nitroFlamesPivot.childCount];
		for (int i = 0; i < nitroFlamesPivot.childCount; i++)
		{
			nitroFlames[i] = nitroFlamesPivot.GetChild(i).GetComponent<ParticleEmitter>();
		}

		carController.carObject = carGO;
		carController.skiddingPivot = carGO.transform.Find("SkiddingPivot");
		carController.frontWheels = carGO.transform.Find("FrontWheels");
		carController.rearWheels = carGO.transform.Find("RearWheels");
		carController.nitroFlames = nitroFlames;

		carState.carNormalObject = carGO.transform.Find("CarNormal").gameObject;
		carState.carCrashedObject = carGO.transform.Find("CarCrashed").gameObject;
		carState.nitroFlames = nitroFlames;
		carState.shield = carGO.transform.Find("Shield").gameObject;
		carState.switchedSteeringIcon = carGO.transform.Find("SwitchedSteeringIcon").gameObject;

		cameraController.target = carGO.transform.Find("CameraTarget");

		CarCollisionDetector carCollisionDetector = carCollider.GetComponent<CarCollisionDetector>();
		carCollisionDetector.walkLoft = carController.GetComponent<MegaWalkLoftSmooth>();
		carCollisionDetector.carController = carController;
		carCollisionDetector.carState = carState;
		carCollisionDetector.game = this;
		carCollisionDetector.cameraController = cameraController;
		carCollisionDetector.audioCollision = audioCollision;
		carCollisionDetector.audioCollisionInvulnerability = audioCollisionInvulnerability;
		carCollisionDetector.audioWreckage = audioWreckage;
		carCollisionDetector.audioNitroActivation = audioNitroActivation;
		carCollisionDetector.audioSlowDown = audioSlowDown;
		carCollisionDetector.audioEngineConstantSpeed = audioEngineConstantSpeed;
		carCollisionDetector.sparks = sparks;
		carCollisionDetector.gateCollider = gateCollider;
		carCollisionDetector.raceGui = raceGui;

		//Item pools
		for (int i = 0; i < itemPoolNextIndices.Length; i++)
		{
			itemPoolNextIndices[i] = 0;
		}
		
		CreateItemPools();
		
		//Obstacle pools
		for (int i = 0; i < obstaclePoolNextIndices.Length; i++)
		{
			obstaclePoolNextIndices[i] = 0;
		}
		
		CreateObstaclePools();
	}

	/// <summary>
	/// Seeds Random from the clock, places the car at the spline's start fraction for the race
	/// direction, resets all run counters and sets up the GUI. Gate mode also gets its progress
	/// markers and the arrow pool.
	/// </summary>
	private void Start()
	{
		// The tick count is cast to int, so only part of its value seeds the generator.
		Random.seed = (int)System.DateTime.Now.Ticks;

		SplineSpecific specific = track.GetComponent<MegaLoftLayerSimple>().layerPath.GetComponent<SplineSpecific>();
		// The spline gives start fractions per direction, e.g. 0.25 on a 2000 m path starts the
		// car at 500 m.
		float position = (currentLevel.specific.direction == GameState.Direction.CCW ? specific.ccw : specific.cw) * track.pathLength;

		carController.Initialize(CAR_SPEED, position, CAR_START_LANE);

		collectedCoinCounter = 0;
		missedCoinCounter = 0;

		hitGateCounter = 0;
		missedGateCounter = 0;

		obstacleCounter = 0;
		itemCounter = 0;
		gateCounter = 0;

		obstacleSpawnTimer = 0.0f;
		slowMotionTimer = 0.0f;

		nitroTotalTime = 0.0f;

		cameraStartAnimFinished = false;
		cameraFinishAnimFinished = false;

		gameOver = false;

		totalPlayingTime = 0.0f;
		stars = 0;
		points = 0.0f;

		levelGoalAchieved = false;

		animOver = false;
		
		wasPopupShowed = false;

		audioMusicBackground.Play();

		raceGui.onPausePressed = Pause;

		if (currentLevel.specific.mode == GameState.Mode.Gates)
		{
			totalGateDistance = currentLevel.specific.goalGates.distance;
			gateCount = currentLevel.specific.goalGates.gateCount;
			// Markers between gates: with 4 gates, pipes sit at 0.25, 0.5 and 0.75 of the bar.
			for (uint id = 0; id < gateCount - 1; id++)
				raceGui.AddPipe((float)(id + 1) / gateCount);

			CreateArrowPool();
		}

		UpdateRaceGuiObjective();

		raceGui.ShowModeIcon(currentLevel.specific.mode);
		raceGui.ShowTutorial(currentLevel.specific);

		// Needs 0 <= reverseLaneCount < lane count, so at least one lane runs with the car.
		if (currentLevel.specific.reverseLaneCount < 0 || currentLevel.specific.reverseLaneCount >= track.lanes.Count)
			Debug.LogError("Incorrect number of reverse lanes.");

		CameraFade.StartAlphaFade(new Color(0, 0, 0, 1), true, 0.5f, 0.0f, () => { });

		PreloadObjects();
	}

	/// <summary>
	/// Per-step game loop. Some timers run even while paused: the coin popup flush, the summary
	/// delay, and resuming physics after a popup. Gameplay stops while paused, before the start
	/// animation ends, after game over and during the tutorial. Otherwise it spawns, releases,
	/// scores nitro, drains the level timer and runs slow motion.
	/// </summary>
	private void FixedUpdate()
	{
		//---Coin popup timer---
		float timerBefore = coinPopupTimer;
		// Divides the step by timeScale so slow motion does not stretch these delays. At timeScale
		// 0.2 each step counts five times.
		coinPopupTimer -= Time.deltaTime / Time.timeScale;
		if (timerBefore > 0 && coinPopupTimer <= 0)
		{
			raceGui.ShowPopup("+" + coinPopupPoints);
			coinPopupPoints = 0;
		}
		if (coinPopupTimer < -10.0f)
			coinPopupTimer = -10.0f;
		//------

		if (cameraFinishAnimFinished && stars == 0)
		{
			timeToShowSummaryPanel -= Time.deltaTime / Time.timeScale;
			if (timeToShowSummaryPanel < 0)
				ShowSummaryPanel();
		}

		bool showingPopup = PauseGame.IsPaused() || raceGui.ShowingTutorial();
		// On the step a pause or tutorial closes, bodies frozen by OnPopupShowed become dynamic
		// again, their saved velocities are reapplied, and particle emitters restart.
		if (wasPopupShowed && !showingPopup)
		{
			foreach (ObstacleController o in obstacles)
			{
				Rigidbody rb = o.GetComponentInChildren<Rigidbody>();
				if (rb.useGravity)
				{
					SavedVelocities v = savedVelocities[rb];
					rb.isKinematic = false;
					rb.AddForce(v.velocity, ForceMode.VelocityChange);
					rb.AddTorque(v.angularVelocity, ForceMode.VelocityChange);
				}
			}
			
			Rigidbody _rb = carCollider.GetComponent<Rigidbody>();
			if (_rb.useGravity)
			{
				SavedVelocities carVelocities = savedVelocities[_rb];
				_rb.isKinematic = false;
				_rb.AddForce(carVelocities.velocity, ForceMode.VelocityChange);
				_rb.AddTorque(carVelocities.angularVelocity, ForceMode.VelocityChange);
			}

			detailedSmoke.enabled = true;
			foreach (ParticleEmitter p in nitroFlames)
			{
				p.enabled = true;
			}
			explosion.enabled = true;
			explosionSmoke.enabled = true;
			sparks.enabled = true;
		}
		wasPopupShowed = showingPopup;

		if (PauseGame.IsPaused() || !cameraStartAnimFinished || gameOver || raceGui.ShowingTutorial())
			return;

		totalPlayingTime += Time.deltaTime;

		// When the obstacle countdown runs out it restarts at the level's interval, and one random
		// obstacle spawns in a random lane.
		if (obstacleSpawnTimer > 0)
		{
			obstacleSpawnTimer -= Time.deltaTime;
			if (obstacleSpawnTimer <= 0)
			{
				obstacleSpawnTimer = currentLevel.specific.obstacleInterval;

				int lane = Random.Range(0, track.lanes.Count);

				float position = carController.GetPosition();
				Vector3 worldPos;
				// Steps ahead 20 m at a time from the car until the spot is outside the camera's
				// view and clear of nearby obstacles in that lane. The lane offset is added to
				// world x for the view test.
				do
				{
					position += 20.0f;
					worldPos = carController.walkLoft.GetPos(position / track.pathLength);
					worldPos.x += track.lanes[lane];
				}
				while (PointInFrustum(worldPos, carCamera) || CollidingWithOtherObstacles(lane, position));

				SpawnObstacle(Random.Range(0, OBSTACLE_COUNT), position, lane);
			}
		}

		for (int index = 0; index < ITEM_COUNT; index++)
		{
			// Each enabled item type has its own countdown. Disabled types never spawn, because
			// their timer is never set.
			if (currentLevel.specific.items[index].enabled && itemSpawnTimers[index] > 0)
			{
				itemSpawnTimers[index] -= Time.deltaTime;
				if (itemSpawnTimers[index] <= 0)
				{
					itemSpawnTimers[index] = currentLevel.specific.items[index].interval;

					int lane = Random.Range(0, track.lanes.Count);
					// Jump items are kept off the outermost lane in their jump direction, so a
					// jump always has a lane to land in.
					if (index == JUMP_LEFT && lane == 0)
						lane++;
					else if (index == JUMP_RIGHT && lane == track.lanes.Count - 1)
						lane--;

					float position = carController.GetPosition();
					Vector3 worldPos;
					do
					{
						position += 20.0f;
						worldPos = carController.walkLoft.GetPos(position / track.pathLength);
						worldPos.x += track.lanes[lane];
					}
					while (PointInFrustum(worldPos, carCamera));

					// Series length is 1 to maxSeries, since the integer Random.Range excludes its
					// upper bound. With maxSeries 5 up to five items spawn, 3 m apart after the
					// first.
					int itemsInSeries = 1 + Random.Range(0, currentLevel.specific.items[index].maxSeries);
					for (uint itemInSeriesIndex = 0; itemInSeriesIndex < itemsInSeries; itemInSeriesIndex++)
					{
						float spawningPosition = FindItemSpawningPosition(position, lane, itemInSeriesIndex != 0);
						SpawnItem(index, spawningPosition, lane);
					}
				}
			}
		}

		for (int i = 0; i < obstacles.Count; i++)
		{
			ObstacleController obstacleController = obstacles[i];
			bool remove = false;

			// Crashed obstacles stay until they leave the camera frustum. Intact ones are released
			// once 10 m behind the car.
			if (obstacleController.crashed)
			{
				Plane[] cameraFrustum = GeometryUtility.CalculateFrustumPlanes(carCamera);
				Bounds obstacleBounds = obstacleController.collider.bounds;
				if (!GeometryUtility.TestPlanesAABB(cameraFrustum, obstacleBounds))
					remove = true;
			}
			else
			{
				if (carController.GetPosition() >= obstacleController.GetPosition() + BEHIND_CAR_DESTROY_DISTANCE)
					remove = true;
			}

			if (remove)
			{
				// Stepping the index back after RemoveAt keeps the next element from being
				// skipped. The loops below do the same.
				obstacles.RemoveAt(i);
				i--;
				ReleaseObstacle(obstacleController.gameObject);
			}
		}

		// A coin more than 3 m behind the car is counted as missed once. Its flag stops a recount
		// in later steps before it is released at 10 m.
		for (int i = 0; i < items.Count; i++)
		{
			ItemController itemController = items[i];
			if (carController.GetPosition() >= itemController.GetPosition() + BEHIND_CAR_MISSED_DISTANCE)
			{
				if (itemController.gameObject.GetComponent<Item>().GetItemType() == Item.Type.Coin)
				{
					ItemController coinController = itemController.gameObject.GetComponent<ItemController>();
					if (!coinController.countedAsMissed)
					{
						coinController.countedAsMissed = true;
						missedCoinCounter++;
					}
				}
			}
		}
		for (int i = 0; i < items.Count; i++)
		{
			ItemController itemController = items[i];
			if (carController.GetPosition() >= itemController.GetPosition() + BEHIND_CAR_DESTROY_DISTANCE)
			{
				items.RemoveAt(i);
				i--;
				ReleaseItem(itemController.gameObject);
			}
		}

		// Each gate that falls 10 m behind is destroyed and replaced by the next gate ahead,
		// keeping up to GATE_AHEAD_SPAWN_COUNT gates on the track.
		for (int i = 0; i < gates.Count; i++)
		{
			ItemController gateController = gates[i];
			if (carController.GetPosition() >= gateController.GetPosition() + BEHIND_CAR_DESTROY_DISTANCE)
			{
				gates.RemoveAt(i);
				i--;
				Destroy(gateController.gameObject);
				TryToSpawnGate();
			}
		}

		for (int i = 0; i < arrows.Count; i++)
		{
			ItemController arrowController = arrows[i];
			if (carController.GetPosition() >= arrowController.GetPosition() + BEHIND_CAR_DESTROY_DISTANCE)
			{
				arrows.RemoveAt(i);
				i--;
				ReleaseArrow(arrowController.gameObject);
			}
		}

		// Nitro earns 5 points per second, e.g. 2 s of nitro adds 10. In Nitro mode, reaching the
		// goal time wins the level.
		if (carController.IsNitroActive())
		{
			nitroTotalTime += Time.deltaTime;
			AddPoints(NITRO_POINTS_PER_SECOND * Time.deltaTime);
			if(currentLevel.specific.mode == GameState.Mode.Nitro && nitroTotalTime >= currentLevel.specific.goalNitro)
			{
				levelGoalAchieved = true;
				GameOver();
			}
		}

		// The timer drains only while the car has HP. Running out offers the SaveMe prompt, whose
		// OnWasted handler ends the game.
		if (carState.GetHp() > 0.0f && levelTimer > 0.0f)
		{
			levelTimer -= Time.deltaTime * 100 / Game.FUEL;
			raceGui.SetTime(levelTimer / currentLevel.specific.time);
			if (levelTimer <= 0.0f)
			{
				levelTimer = 0.0f;

				SaveMe.Instance.OnWasted += () => {
					this.GameOver();
				};
				SaveMe.Instance.Show();
			}
		}


		//---Slow motion timer---
		if (slowMotionTimer > 0 && Time.timeScale > 0)
		{
			slowMotionTimer -= Time.deltaTime;

								// Zoom envelope over the slow motion. It ramps in over the first
								// timeScale and out over the last, in scaled seconds. With speed
								// 0.42 and 10 s, the timer starts at 4.2. Zoom rises while the
								// timer is above 3.78, holds at 1, and falls once it drops below
								// 0.42.
								float val = 0.0f;
							float max = Time.timeScale * SLOW_MOTION_POWER_UP_TIME;
								if(slowMotionTimer > 0)
								{
									if(slowMotionTimer < Time.timeScale)
									{
										val = slowMotionTimer / Time.timeScale;
									}
									else if(slowMotionTimer > max - Time.timeScale)
									{
										val = 	(max - slowMotionTimer) / Time.timeScale;
										Debug.Log(slowMotionTimer);
									}
									else
									{
										val = 1;
									}	
								}
							
							cameraController.SetZoom(val);
			
			raceGui.SetPowerupTime(RaceGUI.SLO_MO, slowMotionTimer);
			// When the timer expires, normal speed returns and the slow-motion GUI is removed.
			if (slowMotionTimer <= 0)
			{
				slowMotionTimer = 0;
				Time.timeScale = 1;
				raceGui.HidePowerup(RaceGUI.SLO_MO);

				raceGui.SetSloMoEffect(false);
			}
		}
		//------

		raceGui.SetScore((int)points);

		UpdateRaceGuiObjective();
	}

	/// <summary>
	/// Adds or removes seconds, e.g. MORE_TIME_TIME or LESS_TIME_TIME. Reaching zero starts the
	/// SaveMe prompt. The bar is capped at full even if the timer exceeds the level time.
	/// </summary>
	public void AddTime(float time)
	{
		levelTimer += time;
		if (levelTimer <= 0.0f)
		{
			levelTimer = 0.0f;

			SaveMe.Instance.OnWasted += () => {
				this.GameOver();
			};
			SaveMe.Instance.Show();
		}
		raceGui.SetTime(Mathf.Min(levelTimer / currentLevel.specific.time, 1.0f));
	}

	/// <summary>
	/// Sets the time scale and stores the duration in scaled seconds, so it lasts about `time` real
	/// seconds. For example, speed 0.2 for 1024 gives a timer of 204.8. Durations below
	/// SLOW_MOTION_GAME_OVER_TIME are power-ups and show the GUI timer and effect. The icon appears
	/// only when no slow motion was running.
	/// </summary>
	public void StartSlowMotion(float speed, float time)
	{
		Time.timeScale = speed;

		if (time < SLOW_MOTION_GAME_OVER_TIME)
		{
			if (slowMotionTimer == 0)
			{
				raceGui.ShowPowerup(RaceGUI.SLO_MO);
			}

			raceGui.SetPowerupTime(RaceGUI.SLO_MO, time * Time.timeScale);

			raceGui.SetSloMoEffect(true);
		}
		
		slowMotionTimer = time * Time.timeScale;
	}

	/// <summary>
	/// Removes a collected item from tracking, returns it to its pool and plays a sound by type.
	/// Types other than coin and first-aid kit use the level's isHelpful flag, looked up by the
	/// type's integer value.
	/// </summary>
	public void CollectItem(ItemController itemController)
	{
		items.Remove(itemController);
		ReleaseItem(itemController.gameObject);
		Item.Type type = itemController.gameObject.GetComponent<Item>().type;
		if (type == Item.Type.Coin)
		{
			audioCoinCollected.Play();
		}
		else if (type == Item.Type.FirstAidKit)
		{
			audioShieldCollected.Play();
		}
		else
		{
			if (currentLevel.specific.items[(int)type].isHelpful)
				audioPowerUpCollected.Play();
			else
				audioPowerDownCollected.Play();
		}
	}

	/// <summary>
	/// Called when the intro camera ends. It arms the level timer and the spawn timers, records the
	/// race start position and, in Gates mode, spawns the first gates ahead. Only then does
	/// FixedUpdate start gameplay.
	/// </summary>
	public void CameraStartAnimFinished()
	{
		if (!carController.IsNitroActive())
			 achievementNitro = false;

		levelTimer = currentLevel.specific.time;
		obstacleSpawnTimer = currentLevel.specific.obstacleInterval;
		for (int index = 0; index < ITEM_COUNT; index++)
		{
			if (currentLevel.specific.items[index].enabled)
			{
				itemSpawnTimers[index] = currentLevel.specific.items[index].interval;
			}
		}

		//gate race
		carController.actualStartPosition = carController.GetPosition();
		if (currentLevel.specific.mode == GameState.Mode.Gates)
		{
			for (int i = 0; i < GATE_AHEAD_SPAWN_COUNT; i++)
				TryToSpawnGate();
		}

		cameraStartAnimFinished = true;
	}

	public bool IsCameraStartAnimFinished()
	{
		return cameraStartAnimFinished;
	}

	/// <summary>
	/// A destroyed car, with HP exactly 0, goes straight to the summary. Otherwise FixedUpdate
	/// shows it after 2 s.
	/// </summary>
	public void CameraFinishAnimFinished()
	{
		timeToShowSummaryPanel = 2.0f;
		if (carState.GetHp() == 0.0f)
		{
			ShowSummaryPanel();
		}
		else
		{
			cameraFinishAnimFinished = true;
		}
	}

	/// <summary>
	/// Ends the run at most once. It stops the car, plays the win or time-out cues, starts the
	/// finish camera and a long slow motion, shakes the camera if the car is destroyed, and hides
	/// pooled items.
	/// </summary>
	public void GameOver()
	{
		if(gameOver)
			return;

		carController.OnGameOver();

		if (levelGoalAchieved)
			audioWin.Play();

		raceGui.SetScore((int)points);
		UpdateRaceGuiObjective();
		
		if (levelTimer == 0.0f)
		{
			audioTimeOut.Play();
			raceGui.ShowEndOfTimeText();
		}

		// Set before the slow motion starts so FixedUpdate's gameplay section stops from the next
		// step.
		gameOver = true;
		cameraController.StartFinishAnim();

		StartSlowMotion(Game.SLOW_MOTION_GAME_OVER_SPEED, Game.SLOW_MOTION_GAME_OVER_TIME);

		if (carState.GetHp() == 0.0f)
			shakeCamera.Shake();

		HideAllItems();
	}

	public bool IsGameOver()
	{
		return gameOver;
	}

	/// <summary>
	/// Each coin adds 1 to the store currency and 10 points, and restarts the popup countdown, so
	/// coins collected within 0.1 s of each other share one popup.
	/// </summary>
	public void CoinCollected()
	{
		collectedCoinCounter++;
		StoreInventory.GiveItem("currency_coins", 1);
		AddPoints(COIN_POINTS);

		coinPopupPoints++;
		coinPopupTimer = COIN_ACCUMULATOR_FLUSH_TIME;
	}

	/// <summary>
	/// Raises the level's best score and stars, unlocks achievements earned this run, then saves.
	/// Must run before a scene change so results persist.
	/// </summary>
	private void CalculateAchievementsAndPowerups()
	{

		//Best score and starts
		if (currentLevel.bestScore < (int)points)
			currentLevel.bestScore = (int)points;
		if (currentLevel.stars < stars)
			currentLevel.stars = stars;

		Debug.Log("missed gates "+missedGateCounter);

		if(missedGateCounter == 0 && currentLevel.specific.mode == GameState.Mode.Gates)
		{
			Debug.Log("Achievement unlocked: All Gates");
			GameState.achievementAllGates = GameStateBase.AchievementState.Gold;
		}

		if (missedCoinCounter == 0 && collectedCoinCounter != 0)
		{
			Debug.Log("Achievement unlocked: All Coins");
			GameState.achievementAllCoins = GameStateBase.AchievementState.Gold;
		}

		if (achievementNoCollisions)
		{
			Debug.Log("Achievement unlocked: No collisions");
			GameState.achievementNoCollisions = GameStateBase.AchievementState.Gold;
		}

		if (achievementNitro && carController.IsNitroActive())
		{
			Debug.Log("Achievement unlocked: Nitro");
			GameState.achievementNitro = GameStateBase.AchievementState.Gold;
		}

		bool achievementUnlocked = true;
		// All Cars unlocks only when every entry in wonWithCar is true.
		for (int i = 0; i < GameState.wonWithCar.Length; i++)
		{
			if (!GameState.wonWithCar[i])
			{
				achievementUnlocked = false;
			}
		}
		if (achievementUnlocked)
		{
			Debug.Log("Achievement unlocked: All Cars");
			GameState.achievementAllCars = GameStateBase.AchievementState.Gold;
		}
		
		GameStateBase.SaveResults();
	}

	/// <summary>
	/// Restores normal time, locks input, saves results and reloads this level 0.25 s into a fade.
	/// </summary>
	public void RestartLevel()
	{
		Time.timeScale = 1.0f;
		uiManager.LockInput();

		CalculateAchievementsAndPowerups();

		CameraFade.StartAlphaFade(new Color(0, 0, 0, 1), false, 0.5f, 0.0f, () => { });
		Invoke("LoadThisLevel", 0.25f);
	}

	public void GoToMenu()
	{
		GoToMenu(GameStateBase.currentLevel);
	}

	/// <summary>
	/// Advances to the next level through car selection. After the last level it returns to the
	/// menu through the -2 screen value.
	/// </summary>
	public void SaveAndGoToNextOne()
	{
		uiManager.LockInput();

		CalculateAchievementsAndPowerups();
		
		if (GameStateBase.currentLevel < GameStateBase.levels.Count - 1)
		{
			Time.timeScale = 1.0f;
			GameStateBase.currentLevel++;
			Debug.Log("LoadLevel: Gameplay - level: " + GameStateBase.currentLevel);

			CameraFade.StartAlphaFade(new Color(0, 0, 0, 1), false, 0.5f, 0.0f, () => { });
			Invoke("LoadCarSelection", 0.25f);
		}
		else
		{
			GoToMenu(-2);
		}
	}

	public void SaveAndGoToMenu()
	{
		uiManager.LockInput();

		CalculateAchievementsAndPowerups();

		GoToMenu();
	}

	/// <summary>
	/// Hides the pause menu, keeps physics frozen and shows the tutorial. Gameplay stays stopped
	/// while the tutorial shows.
	/// </summary>
	public void ShowHelp()
	{
		PauseGame.Instance.Hide();
		OnPopupShowed();

		raceGui.ShowTutorial(currentLevel.specific);
	}

	/// <summary>
	/// Records a hit or missed gate. A hit adds the bonus time and shows it as a share of the level
	/// time, e.g. 5 s of 60 s is 8.33, which rounds to "+8%". The last gate id ends a Gates-mode
	/// race as won, hit or missed.
	/// </summary>
	public void GatePassed(bool gateHit, int gateId, bool isLastGate, string gateName)
	{
		if (gateHit)
		{
			hitGateCounter++;

			AddTime(currentLevel.specific.goalGates.gateBonusTime);

			if(!isLastGate)
			{
				int percPoints =(int)(100f*currentLevel.specific.goalGates.gateBonusTime/currentLevel.specific.time + 0.5f);
				raceGui.ShowPopup("+" +percPoints.ToString() + "%");
			}
			
			raceGui.OnHitGate(gateId);
			audioGateHit.Play();
		}
		else
		{
			missedGateCounter++;
			raceGui.OnMissedGate(gateId);
		}
		
		if (gateId == currentLevel.specific.goalGates.gateCount - 1 && currentLevel.specific.mode == GameState.Mode.Gates)
		{
			levelGoalAchieved = true;
			GameOver();
		}
	}

	/// <summary>
	/// Does nothing after game over or while the SaveMe prompt is up.
	/// </summary>
	public void Pause()
	{
		if(IsGameOver())
			return;

		if (SaveMe.Instance.isShowed)
			return;

		PauseGame.Instance.Show();

		OnPopupShowed();
	}

	/// <summary>
	/// Freezes physics for a popup. Bodies with gravity enabled, from obstacles and the car, have
	/// their velocities saved and become kinematic, and the particle emitters stop. FixedUpdate
	/// reverses this when the popup closes.
	/// </summary>
	private void OnPopupShowed()
	{
		savedVelocities = new Dictionary<Rigidbody, SavedVelocities>();
		foreach (ObstacleController o in obstacles)
		{
			Rigidbody rb = o.GetComponentInChildren<Rigidbody>();
			if (rb.useGravity)
			{
				SavedVelocities v;
				v.velocity = rb.velocity;
				v.angularVelocity = rb.angularVelocity;
				savedVelocities.Add(rb, v);
				rb.isKinematic = true;
			}
		}
		
		Rigidbody _rb = carCollider.GetComponent<Rigidbody>();
		if (_rb.useGravity)
		{
			SavedVelocities carVelocities;
			carVelocities.velocity = _rb.velocity;
			carVelocities.angularVelocity = _rb.angularVelocity;
			savedVelocities.Add(_rb, carVelocities);
			_rb.isKinematic = true;
		}

		detailedSmoke.enabled = false;
		foreach (ParticleEmitter p in nitroFlames)
		{
			p.enabled = false;
		}
		explosion.enabled = false;
		explosionSmoke.enabled = false;
		sparks.enabled = false;
	}

	/// <summary>
	/// All scoring passes through here, so Destruction mode ends as won as soon as points reach its
	/// goal.
	/// </summary>
	public void AddPoints(float amount)
	{
		points += amount;
		if(currentLevel.specific.mode == GameState.Mode.Destruction && points >= currentLevel.specific.goalDestruction)
		{
			levelGoalAchieved = true;
			GameOver();
		}
	}

	public bool IsAnimOver()
	{
		return animOver;
	}

	/// <summary>
	/// Recolors every renderer's shared material on the four obstacle prefabs. The materials are
	/// shared, so pooled copies change as well.
	/// </summary>
	public void SetVulnerabilityMode(bool on)
	{
		if (on)
		{
			foreach (Renderer renderer in sedanPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_VULNERABILITY_COLOR;
			}
			foreach (Renderer renderer in pickupPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_VULNERABILITY_COLOR;
			}
			foreach (Renderer renderer in busPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_VULNERABILITY_COLOR;
			}
			foreach (Renderer renderer in truckPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_VULNERABILITY_COLOR;
			}
		}
		else
		{
			foreach (Renderer renderer in sedanPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_NORMAL_COLOR;
			}
			foreach (Renderer renderer in pickupPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_NORMAL_COLOR;
			}
			foreach (Renderer renderer in busPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_NORMAL_COLOR;
			}
			foreach (Renderer renderer in truckPrefab.GetComponentsInChildren<Renderer>())
			{
				renderer.sharedMaterial.color = OBSTACLE_NORMAL_COLOR;
			}
		}
	}

	/// <summary>
	/// Continuing after SaveMe restores the full level time and full HP.
	/// </summary>
	public void OnSaveMe()
	{
		levelTimer = currentLevel.specific.time;
		carState.FullHp();
	}

	/// <summary>
	/// Obstacle colors used by SetVulnerabilityMode.
	/// </summary>
	private readonly Color OBSTACLE_NORMAL_COLOR = Color.white;
	private readonly Color OBSTACLE_VULNERABILITY_COLOR = new Color(0 / 255.0f, 139 / 255.0f, 255 / 255.0f);
}
