/*
 * Runs the Gameplay scene to check level setup, steering, spawning, item effects, collisions, the
 * three objective modes, the end of a race and the pools behind traffic and items. The constructor
 * pins FULL_HP and FUEL to 100, so damage and speed checks can use absolute numbers. Open only
 * loads a level. Race also plays the tutorial and countdown, then zeroes the spawn timers so that
 * only what Obstacle and Item place is on the road. Call finds a Game method, public or not, by
 * name and argument count and runs it on the current game.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The race in the Gameplay scene: its start, driving, items, collisions, the three modes, the end, and the rules they rest on.</summary>
	public class RaceTests : SceneTest
	{
		private Game game;
		private CarController car;

		public RaceTests()
		{
			GameStateBase.levels.Clear();
			GameState.selectedCarId = 0;
			// The HP numbers asserted below, such as 70 after a rear hit and 25 after a head-on
			// one, assume 100.
			CarState.FULL_HP = 100f;
			Game.FUEL = 100f;
		}

		private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

		private static void Set(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

		/// <summary>
		/// Takes the first method with that name and argument count; the arguments must then match
		/// its parameter types.
		/// </summary>
		private object Call(string name, params object[] args) => typeof(Game).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(game, args);

		private List<ObstacleController> Traffic => Field<List<ObstacleController>>(game, "obstacles");

		private List<ItemController> Items => Field<List<ItemController>>(game, "items");

		/// <summary>
		/// A lane of -1 means the car is outside every lane; the lane theory shows the cut-offs.
		/// </summary>
		private int Lane => game.track.GetLaneNumber(car.GetCrossAlpha());

		private float Timer => Field<float>(game, "levelTimer");

		private void Open(int level)
		{
			GameStateBase.currentLevel = level;
			Start("Gameplay");
			game = Game.Instance;
			car = game.carController;
		}

		/// <summary>The level started directly, tutorial closed, countdown and start flight over; nothing spawns by itself.</summary>
		private void Race(int level)
		{
			Open(level);
			// Seeded after the level has loaded, so the random draws from here on repeat from run
			// to run.
			UnityEngine.Random.seed = 7;
			while (Find("TutorialNextButton").activeInHierarchy)
				Do("tap TutorialNextButton");
			Do("tap TutorialStartButton", "wait 4.1");
			Assert.True(game.IsCameraStartAnimFinished());
			// Zeroed spawn timers keep traffic and items from spawning by themselves.
			Set(game, "obstacleSpawnTimer", 0f);
			Set(game, "itemSpawnTimers", new float[Game.ITEM_COUNT]);
			Take();
		}

		private ObstacleController Obstacle(float ahead, int lane, float speed)
		{
			// Spawns a sedan at a distance ahead of the car, then overrides its speed; the new
			// obstacle is always the last in the list. A negative speed makes it oncoming.
			Call("SpawnObstacle", Game.SEDAN, car.GetPosition() + ahead, lane);
			Traffic.Last().speed = speed;
			return Traffic.Last();
		}

		private void Item(int type, float ahead, int lane) => Call("SpawnItem", type, car.GetPosition() + ahead, lane);

		[Fact]
		public void MenuLevelAndCarSelectionStartTheRaceWithTheChosenCarInItsColour()
		{
			Start("Menu");
			GameStateBase.levels[0].stars = 1;
			GameStateBase.SaveResults();
			Restart("Menu");
			// One star on level 1 unlocks the next level; after the restart the player picks it,
			// picks a colour and presses Play, which reaches the Rocks track in the chosen colour.
			Do("wait 2.5", "tap PlayButton", "tap LevelsState/1LevelPanel/LevelBar2/1", "wait 2", "tap ColorButton2", "tap PlayButton", "wait 2");
			Assert.Equal("Gameplay", Application.loadedLevelName);
			Assert.NotNull(Find("Car/Forsche(Clone)/CarNormal"));
			Assert.Equal(new Color(0f, 0.3f, 0.8f), Game.Instance.carState.normalBody.color);
			Assert.NotNull(Find("TrackMiamiRocks(Clone)"));
			Assert.Equal("Crash your way to 300 points within 60 seconds!", Get<SpriteText>("DestructionText").Text);
		}

		[Theory]
		[InlineData(0, "TrackMiamiBeach", "SplineCross", "Coin,More time", "Nitro")]
		[InlineData(1, "TrackMiamiRocks", "SplineHanger", "Coin,First aid kit,Shield", "Bomb,Jump left")]
		[InlineData(2, "TrackMountainsForest", "SplineTriangle", "Coin,Slow motion", "Jump right,Less time")]
		[InlineData(3, "TrackMountainsRocks", "SplineEight", "Coin,Shield", "Nitro,No control")]
		[InlineData(4, "TrackMiamiBeach", "SplineGhost", "Coin,First aid kit,Shield", "Bomb,Switched steering")]
		[InlineData(5, "TrackMiamiRocks", "SplineTower", "Coin,Shield,More time", "Jump left,Less time")]
		public void EachLevelStartsOnItsTrackAndSplineInItsDirectionWithSceneryTutorialCountdownAndStartFlight(int level, string track, string spline, string collect, string avoid)
		{
			Open(level);
			GameState.LevelSpecific specific = GameStateBase.levels[level].specific;
			bool ccw = specific.direction == GameState.Direction.CCW, miami = track.StartsWith("TrackMiami");
			Assert.NotNull(Find(track + "(Clone)"));
			MegaShape path = Find(spline + "(Clone)").GetComponent<MegaShape>();
			MegaShape prefab = Field<GameObject>(game, "spline" + spline.Substring(6) + "Prefab").GetComponent<MegaShape>();
			// Counter-clockwise levels use the spline as built. For clockwise levels, the point a
			// quarter along matches the prefab three quarters along, so the path runs reversed.
			Assert.True((path.InterpCurve3D(0, 0.25f) - prefab.InterpCurve3D(0, ccw ? 0.25f : 0.75f)).magnitude < 0.5f);
			Assert.Equal(ccw, Find("BillboardPostCCW1").activeSelf);
			Assert.Equal(!ccw, Find("BillboardPostCW1").activeSelf);
			float length = game.track.pathLength;
			// The car starts at 10% of the path on CCW levels and at 60% on CW ones, within 1
			// unit.
			Assert.InRange(car.GetPosition() - (ccw ? 0.1f : 0.6f) * length, 0f, 1f);
			string[] scenery = { "Bush(Clone)", "ConiferousTree(Clone)", "LeafyTree(Clone)", "MountainRocks(Clone)" };
			// Miami scenery is one object per 15 units of path; mountain scenery is two per 50. A
			// 1500-unit path gives 100 and 60.
			Assert.Equal(miami ? (int)(length / 15f) : 2 * (int)(length / 50f), Engine.AllObjects.Count(o => scenery.Contains(o.name)));
			// Only levels with level % 4 of 1 or 2 get water and a boat, and the water texture
			// must scroll by the end of the test.
			Assert.Equal(level % 4 == 1 || level % 4 == 2 ? 1 : 0, Engine.AllObjects.Count(o => o.name == "Boat(Clone)"));
			GameObject water = Find(track + "(Clone)/Water");
			Assert.Equal(level % 4 == 1 || level % 4 == 2, water != null);
			Vector2 waves = water != null ? water.renderer.material.mainTextureOffset : Vector2.zero;
			Assert.Same(miami ? game.skyboxMiami : game.skyboxMountains, game.carCamera.GetComponent<Skybox>().material);

			Transform rig = Find("CameraRig").transform;
			Do("wait 1");
			// During the tutorial the camera rig sits far forward (z > 5); after the start flight
			// it settles at -7.5.
			Assert.True(Find("Tutorial" + specific.mode).activeSelf && rig.localPosition.z > 5f);
			foreach (string page in new[] { collect, avoid })
			{
				Do("tap TutorialNextButton");
				string[] items = page.Split(',');
				// Each tutorial page fills four text slots, leaving the unused ones empty.
				for (int i = 0; i < 4; i++)
					Assert.Equal(i < items.Length ? items[i] : "", Get<SpriteText>("ItemText" + (i + 1)).Text);
			}
			Assert.False(Find("TutorialNextButton").activeSelf);
			Do("tap TutorialStartButton");
			Assert.False(game.raceGui.ShowingTutorial());
			// Each second shows exactly one countdown digit, from 3 down to 0, and the time bar
			// stays full until the race begins.
			foreach (int shown in new[] { 3, 2, 1, 0 })
			{
				Do("wait 0.5");
				for (int i = 0; i < 4; i++)
					Assert.Equal(i == shown, Find("Countdown" + i).activeSelf);
				Assert.Equal(1f, Get<UIProgressBar>("TimeBar").Value);
				Do("wait 0.5");
			}
			Do("wait 0.2");
			Assert.True(game.IsCameraStartAnimFinished() && !Find("Countdown0").activeSelf);
			Assert.Equal(-7.5f, rig.localPosition.z, 1);
			Do("wait 1");
			// One second into the race, the bar has lost one second's share of the level time.
			Assert.Equal(1f - 1f / specific.time, Get<UIProgressBar>("TimeBar").Value, 1);
			if (water != null)
				Assert.NotEqual(waves, water.renderer.material.mainTextureOffset);
		}

		[Fact]
		public void LanesChangeByArrowAreasAndKeysChainedAndReversedAndNitroByButtonAndSpace()
		{
			Race(0);
			// The car starts in lane 2. A, LeftArrow and the left area step left; D, RightArrow
			// and the right area step right.
			Assert.Equal(2, Lane);
			Do("key A", "wait 0.5");
			Assert.Equal(1, Lane);
			Do("tap RightArrowArea", "wait 0.5", "key RightArrow", "wait 0.5", "key D", "wait 0.5");
			Assert.Equal(3, Lane);
			// Two quick presses chain into a two-lane move, while opposite presses cancel each
			// other out.
			Do("key A", "key A", "wait 0.6");
			Assert.Equal(1, Lane);
			Do("key LeftArrow", "key D", "wait 0.6");
			Assert.Equal(1, Lane);
			Do("tap LeftArrowArea", "wait 0.5", "key A", "wait 0.5");
			Assert.Equal(0, Lane);
			// Space turns nitro on, and a tap on the nitro area turns it off.
			Do("key Space", "wait 0.1");
			Assert.True(car.IsNitroActive() && Find("NitroButtonPressed").activeSelf && Find("Frame").activeSelf);
			Do("tap NitroArea");
			Assert.False(car.IsNitroActive() || Find("NitroButtonPressed").activeSelf);
		}

		[Fact]
		public void TrafficSpawnsOffScreenInFreeLanesOncomingInTheReverseLanesAndSlowsBehindSlowerTraffic()
		{
			Race(1);
			for (int i = 0; i < 12; i++)
			{
				// The timer is set just above zero so a single frame spawns one obstacle. Each new
				// one must keep 4 units from others in its lane, appear outside the camera view,
				// and be oncoming (negative speed, sensor facing back) only in lanes 0 and 1.
				Set(game, "obstacleSpawnTimer", 0.001f);
				Engine.Step();
				ObstacleController o = Traffic.Last();
				Assert.DoesNotContain(Traffic, b => b != o && b.GetLane() == o.GetLane() && Mathf.Abs(b.GetPosition() - o.GetPosition()) < 4f);
				Vector3 view = game.carCamera.WorldToViewportPoint(car.walkLoft.GetPos(o.GetPosition() / game.track.pathLength) + new Vector3(game.track.lanes[o.GetLane()], 0f, 0f));
				Assert.False(view.x >= 0f && view.x <= 1f && view.y >= 0f && view.y <= 1f);
				bool oncoming = o.GetLane() < 2;
				Assert.Equal(oncoming, o.speed < 0f);
				Assert.Equal(oncoming, o.proximitySensor.transform.localPosition.z < 0f);
				Do("wait 0.1");
			}

			Race(0);
			// A faster car placed behind a slower one in the same lane drops to the slower speed
			// within 2.5 s, and neither crashes.
			ObstacleController slow = Obstacle(70f, 0, 10f);
			ObstacleController fast = Obstacle(45f, 0, 25f);
			Do("wait 2.5");
			Assert.Equal(10f, fast.speed);
			Assert.False(fast.crashed || slow.crashed);
		}

		[Fact]
		public void ItemsSpawnInSeriesAtTheLevelsIntervalAndObjectsBehindTheCarAreReleased()
		{
			Race(0);
			// A coin timer of 3 s spawns nothing by 2.9 s and a series by 3.1 s: 1 to 5 coins in
			// one lane, spaced 3.01 apart, the first at least 18 ahead.
			Field<float[]>(game, "itemSpawnTimers")[Game.COIN] = 3f;
			Do("wait 2.9");
			Assert.Empty(Items);
			Do("wait 0.2");
			List<ItemController> series = Items.ToList();
			Assert.InRange(series.Count, 1, 5);
			Assert.True(series[0].GetPosition() - car.GetPosition() >= 18f);
			for (int i = 1; i < series.Count; i++)
			{
				Assert.Equal(series[0].GetLane(), series[i].GetLane());
				Assert.Equal(3.01f, series[i].GetPosition() - series[i - 1].GetPosition(), 1);
			}
			// Coin spawning stops, and a parked obstacle is placed so that both it and the coins
			// fall behind the car.
			Field<float[]>(game, "itemSpawnTimers")[Game.COIN] = 0f;
			ObstacleController passed = Obstacle(30f, 1, 0f);
			// Drives until the car is 10.5 past the last coin and past the obstacle. By then all
			// are released and inactive, and every coin counts as either collected or missed.
			while (car.GetPosition() < series.Last().GetPosition() + 10.5f || car.GetPosition() < passed.GetPosition() + 10.5f)
				Do("wait 0.1");
			Assert.Empty(Items);
			Assert.Empty(Traffic);
			Assert.DoesNotContain(series, i => i.gameObject.activeSelf);
			Assert.False(passed.gameObject.activeSelf);
			Assert.Equal(series.Count, Field<int>(game, "collectedCoinCounter") + Field<int>(game, "missedCoinCounter"));
		}

		[Theory]
		[InlineData(Game.COIN)]
		[InlineData(Game.BOMB)]
		[InlineData(Game.FIRST_AID_KIT)]
		[InlineData(Game.INVULNERABILITY)]
		[InlineData(Game.JUMP_LEFT)]
		[InlineData(Game.JUMP_RIGHT)]
		[InlineData(Game.LESS_TIME)]
		[InlineData(Game.MORE_TIME)]
		[InlineData(Game.NITRO)]
		[InlineData(Game.NO_CONTROL)]
		[InlineData(Game.SLO_MO)]
		[InlineData(Game.SWITCHED_STEERING)]
		public void ACollectedItemTakesEffectWithItsPowerupIconAndTimer(int type)
		{
			Race(0);
			CarState state = game.carState;
			// Damage of 60 first leaves 40 HP, so a first aid kit's heal shows as 90.
			state.AddDamage(60f);
			float timer = Timer;
			Item(type, 15f, 2);
			// Placed 15 ahead in the car's lane, the item is picked up within 0.6 s.
			Do("wait 0.6");
			Assert.Empty(Items);
			// Maps an item type to its powerup icon slot, with -1 for types that show no icon;
			// slots 0 and 3 use the good-item colour.
			int powerup = new[] { -1, -1, -1, 0, -1, -1, -1, -1, 1, 2, 3, 4 }[type];
			if (powerup >= 0)
			{
				Assert.Equal(0f, Field<Vector3[]>(game.raceGui, "powerupsDestPos")[powerup].y);
				Assert.NotEqual("", game.raceGui.powerupsTime[powerup].Text);
				Assert.Equal(powerup == 0 || powerup == 3 ? Game.GOOD_ITEM_COLOR : Game.BAD_ITEM_COLOR, game.raceGui.powerups[powerup].GetComponent<UIButton>().color);
			}
			Renderer bus = game.busPrefab.GetComponentInChildren<Renderer>();
			switch (type)
			{
				case Game.COIN:
					Assert.Equal("+1", Get<SpriteText>("CarPopupText(Clone)").Text);
					Assert.Equal(1, StoreInventory.GetItemBalance(GameStoreAssets.COINS_ID));
					Assert.Equal(10f, Field<float>(game, "points"));
					break;
				case Game.BOMB:
					// A bomb empties HP and offers save-me; without payment the race ends 6.2 s
					// later with the car body no longer kinematic.
					Assert.True(state.GetHp() == 0f && SaveMe.Instance.isShowed);
					Do("wait 6.2");
					Assert.True(game.IsGameOver() && !car.carObject.rigidbody.isKinematic);
					break;
				case Game.FIRST_AID_KIT:
					Assert.True(state.GetHp() == 90f && state.carNormalObject.activeSelf);
					break;
				case Game.INVULNERABILITY:
					Assert.True(state.shield.activeSelf);
					// The shield tints the shared bus material while it lasts and restores white
					// within 5 s.
					Assert.Equal(new Color(0f, 139f / 255f, 1f), bus.sharedMaterial.color);
					Do("wait 5");
					Assert.False(state.shield.activeSelf);
					Assert.Equal(Color.white, bus.sharedMaterial.color);
					break;
				case Game.JUMP_LEFT:
				case Game.JUMP_RIGHT:
					Assert.Equal(type == Game.JUMP_LEFT ? 1 : 3, Lane);
					break;
				case Game.LESS_TIME:
				case Game.MORE_TIME:
					// The timer moves by 5 s either way, on top of the 0.6 s that ran meanwhile.
					Assert.Equal(timer - 0.6f + (type == Game.LESS_TIME ? -5f : 5f), Timer, 0);
					break;
				case Game.NITRO:
					Assert.True(car.IsNitroActive() && car.nitroFlames[0].emit);
					Do("wait 5");
					Assert.False(car.IsNitroActive());
					break;
				case Game.NO_CONTROL:
					Assert.Same(state.frozenBody, state.carNormalObject.renderer.sharedMaterial);
					// While frozen, steering is ignored; about 3.5 s later the A key works again.
					Do("key A", "wait 0.5");
					Assert.Equal(2, Lane);
					Do("wait 3", "key A", "wait 0.5");
					Assert.Equal(1, Lane);
					break;
				case Game.SLO_MO:
					// Slow motion scales time to 0.42 and moves the camera forward; after 10.5 s
					// of waits time runs at 1 again.
					Assert.True(Time.timeScale == 0.42f && Find("Frame").activeSelf);
					Do("wait 2");
					Assert.True(game.carCamera.transform.localPosition.z > 5f);
					Do("wait 8.5");
					Assert.Equal(1f, Time.timeScale);
					break;
				case Game.SWITCHED_STEERING:
					Assert.True(state.switchedSteeringIcon.activeSelf);
					// With switched steering, A moves the car right.
					Do("key A", "wait 0.5");
					Assert.Equal(3, Lane);
					break;
			}
		}

		[Fact]
		public void RearAndHeadOnCollisionsDamageSkidDodgeShakeSparkAndThrowTheObstacleOffTheRoadUntilItIsReused()
		{
			Race(0);
			ObstacleController rear = Obstacle(20f, 2, 20f);
			// Steps frame by frame, at most 60, until the car behind closes in and hits. Then HP
			// is 70, there are sparks and a camera shake, speed is 12, and the obstacle is thrown
			// off its path with gravity on.
			for (int frame = 0; frame < 60 && game.carState.GetHp() == 100f; frame++)
				Engine.Step();
			Assert.Equal(70f, game.carState.GetHp());
			Assert.True(game.sparks.emit && Field<float>(game.cameraController, "shakeTimer") > 0f);
			Assert.Equal(12f, car.GetSpeed(), 0);
			Assert.True(rear.crashed && rear.rigidbody.useGravity && !rear.walkLoft.enabled);
			Vector3 hit = rear.transform.position;
			// Half a second later there is no second hit: the car has skidded out of lane 2 and
			// the obstacle has flown more than 2 units and dropped.
			Do("wait 0.5");
			Assert.Equal(70f, game.carState.GetHp());
			Assert.NotEqual(2, Lane);
			Assert.NotEqual(Quaternion.identity, car.carObject.transform.localRotation);
			Assert.True((rear.transform.position - hit).magnitude > 2f && rear.transform.position.y < hit.y - 0.5f);
			Assert.True(game.carState.carNormalObject.activeSelf);

			// A head-on hit takes 45, leaving 25 HP, below half, so the crashed model and smoke
			// show.
			ObstacleController headOn = Obstacle(40f, Lane, -15f);
			Do("wait 1.5");
			Assert.True(headOn.crashed && game.carState.GetHp() == 25f);
			Assert.True(game.carState.carCrashedObject.activeSelf && !game.carState.carNormalObject.activeSelf && game.detailedSmoke.emit);

			// Two more obstacles right ahead bring HP to zero and the save-me offer.
			Obstacle(10f, Lane, 5f);
			Obstacle(10f, Lane, 5f);
			for (int frame = 0; frame < 60 && !SaveMe.Instance.isShowed; frame++)
				Engine.Step();
			Assert.Equal(3, SaveMe.Instance.OnWasted.GetInvocationList().Length);

			// Releases the thrown obstacle and spawns until the pool hands it back; the reused one
			// shows its normal model again.
			Call("ReleaseObstacle", rear.gameObject);
			while (Obstacle(100f, 0, 0f) != rear)
			{
			}
			ObstacleCollisionDetector reused = rear.GetComponent<ObstacleCollisionDetector>();
			Assert.True(reused.carNormalObject.activeSelf && !reused.carCrashedObject.activeSelf);
		}

		[Fact]
		public void NitroModeIsWonByNitroSecondsThenTheEngineFadesAndTheSummaryShowsAfterTheFinishFlight()
		{
			Race(0);
			// The objective border spans 1280 plus 2.
			Assert.Equal(1280f + 2f, Get<BTButton>("ObjectiveBorder").width);
			// Ten seconds of nitro wins the mode: not over at 9.9 s, over at 10.1 s with the win
			// sound playing and time slowed to 0.2.
			Do("key Space", "wait 9.9");
			Assert.False(game.IsGameOver());
			Do("wait 0.2");
			Assert.True(game.IsGameOver() && game.audioWin.isPlaying);
			Assert.Equal("0.00 sec.", Get<SpriteText>("ObjectiveText").Text);
			Assert.Equal(0.2f, Time.timeScale);
			Do("wait 1");
			// The engine fades, the camera rig is detached for the finish flight, and the summary
			// appears only after the later wait.
			Assert.True(game.audioEngineConstantSpeed.volume < 0.8f);
			Do("wait 4.5");
			Assert.Null(Find("CameraRig").transform.parent);
			Assert.False(Find("SummaryPanel").activeSelf);
			Do("wait 2.2");
			Assert.True(Find("SummaryPanel").activeSelf && Field<int>(game, "stars") >= 1);
		}

		[Fact]
		public void DestructionModeScoresInvulnerableCollisionsUpToTheGoal()
		{
			Race(1);
			// With invulnerability a hit costs no HP and scores 30, leaving 270 of the 300 goal.
			// Adding 269 leaves 1 point to go, and that last point ends the race.
			game.carState.ActivateInvulnerability();
			Obstacle(20f, Lane, 10f);
			Do("wait 1");
			Assert.Equal(100f, game.carState.GetHp());
			Assert.Equal("+30", Get<SpriteText>("CarPopupText(Clone)").Text);
			Assert.Equal("270 pts", Get<SpriteText>("ObjectiveText").Text);
			game.AddPoints(269f);
			Assert.False(game.IsGameOver());
			game.AddPoints(1f);
			Assert.True(game.IsGameOver());
		}

		[Fact]
		public void TimeOutShowsEndOfTimeAfterTheSaveMeOfferThenTheLoseSummary()
		{
			Race(0);
			// A timer of 0.3 runs out in the next 0.5 s wait; the end-of-time text waits until the
			// save-me counter has run out.
			Set(game, "levelTimer", 0.3f);
			Do("wait 0.5");
			Assert.True(SaveMe.Instance.isShowed && Time.timeScale == 0f && !Find("EndOfTimeText").activeSelf);
			Do("wait 6.2");
			Assert.True(game.IsGameOver() && game.audioTimeOut.isPlaying && Find("EndOfTimeText").activeSelf);
			Do("wait 7.5");
			// The lose summary follows 7.5 s later with 0 stars.
			Assert.True(Find("SummaryPanel").activeSelf && Field<int>(game, "stars") == 0);
		}

		[Fact]
		public void GatesModeStreamsGatesAndArrowsLightsPipesAddsBonusTimeAndTheLastGateEnds()
		{
			Race(2);
			// Two gates exist at a time, with 40 arrows, four pipes in the objective bar and about
			// 1500 m to go.
			Assert.Equal(new[] { "Gate#0", "Gate#1" }, Engine.AllObjects.Where(o => o.name.StartsWith("Gate#")).Select(o => o.name));
			Assert.Equal(40, Engine.AllObjects.Count(o => o.name == "Arrow(Clone)" && o.activeSelf));
			GatePipe[] pipes = Find("ObjectiveBar").GetComponentsInChildren<GatePipe>();
			Assert.Equal(4, pipes.Length);
			Assert.InRange(int.Parse(Get<SpriteText>("ObjectiveText").Text.Replace(" m", "")), 1495, 1500);
			for (int id = 0; id < 2; id++)
			{
				ItemController gate = Field<List<ItemController>>(game, "gates").First(g => g.GetComponent<Gate>().id == id);
				// The first gate is met in its own lane; the second is met two lanes away, (lane +
				// 2) % 4, so it is missed.
				int lane = id == 0 ? gate.GetLane() : (gate.GetLane() + 2) % 4;
				// The first gate is passed without touching its MissedCollider, so only its hit is remembered.
				gate.transform.Find("MissedCollider").gameObject.SetActive(id != 0);
				while (Lane != lane)
					Do(Lane < lane ? "key D" : "key A", "wait 0.4");
				// Timer plus total playing time stays constant while driving, so any change is
				// gate bonus time: 6 s and a +11% popup for the hit, nothing for the miss.
				float clock = Timer + game.totalPlayingTime;
				while (car.GetPosition() < gate.GetPosition() + 5f)
					Do("wait 0.1");
				Assert.Equal(id == 0, pipes[id].lightHit.gameObject.activeSelf);
				Assert.Equal(id == 1, pipes[id].lightMissed.gameObject.activeSelf);
				Assert.Equal(id == 0 ? 6f : 0f, Timer + game.totalPlayingTime - clock, 1);
				if (id == 0)
					Assert.Equal("+11%", Get<SpriteText>("CarPopupText(Clone)").Text);
			}
			Assert.True(Field<int>(game, "hitGateCounter") == 1 && Field<int>(game, "missedGateCounter") == 1);
			// Passing gates streams the next one in; the call for Gate#4 ends the race with the
			// goal reached.
			Assert.NotNull(Find("Gate#2"));
			game.GatePassed(true, 4, true, "Gate#4");
			Assert.True(game.IsGameOver() && Field<bool>(game, "levelGoalAchieved"));
		}

		[Fact]
		public void TheLaneIsTheNearestWithinATenthPastTheOuterOnes()
		{
			Track track = new GameObject("Track").AddComponent<Track>();
			track.lanes = new List<float>(GameplayScene.LANES);
			float[] crossAlphas = { 0.05f, 0.08f, 0.28f, 0.29f, 0.5f, 0.92f, 0.94f };
			// Rows show the mapping: 0.05 and 0.94 are outside every lane (-1), 0.08 and 0.28 are
			// lane 0, 0.29 is lane 1, 0.5 is lane 2 and 0.92 is lane 3.
			Assert.Equal(new[] { -1, 0, 0, 1, 2, 3, -1 }, crossAlphas.Select(track.GetLaneNumber));
		}

		[Fact]
		public void AJumpCrossesLanesAtOnceIgnoringSteeringAndOutOfRangeLanes()
		{
			Race(0);
			// During a jump to lane 0 the D key is ignored.
			car.Jump(CarController.Direction.Left, 0);
			Do("key D", "wait 0.4");
			Assert.Equal(0, Lane);
			// Target lane 4 is out of range: the message is printed and the car stays in lane 0.
			car.Jump(CarController.Direction.Right, 4);
			Do("key A", "wait 0.4");
			Assert.Contains("Lane number out of range.", Take());
			Assert.Equal(0, Lane);
		}

		[Fact]
		public void SpeedStartsAt65PercentDropsTo30OnAHitRecoversInFiveSecondsAndNitroAdds40()
		{
			Open(0);
			// Before the race the speed is already 26.
			Assert.Equal(26f, car.GetSpeed(), 0);
			Race(0);
			// A hit drops speed to 12. It is back at 26 by 2.5 s and reaches 40 by 5.1 s; nitro
			// then lifts it to 56.
			car.Hit(0, false);
			Assert.Equal(12f, car.GetSpeed(), 1);
			Do("wait 2.5");
			Assert.Equal(26f, car.GetSpeed(), 0);
			Do("wait 2.6");
			Assert.Equal(40f, car.GetSpeed(), 1);
			Do("key Space", "wait 0.6");
			Assert.Equal(56f, car.GetSpeed(), 1);
			// Hit with true keeps the nitro speed. Hit with false ends nitro and leaves 12 * 1.4.
			car.Hit(0, true);
			Assert.Equal(56f, car.GetSpeed(), 1);
			car.Hit(0, false);
			Assert.False(car.IsNitroActive());
			Assert.Equal(12f * 1.4f, car.GetSpeed(), 0);
		}

		[Fact]
		public void ItemsInASeriesArePackedThreeApartAndOthersKeepTenToFifteenFromAnyItem()
		{
			Race(0);
			Item(Game.COIN, 100f, 0);
			float at = car.GetPosition() + 100f;
			// From 2 before an existing coin, a series slot comes 3.01 after it and any other slot
			// comes 10 to 15 after it; a request 20 ahead is clear of it and comes back unchanged.
			Assert.Equal(at + 3.01f, (float)Call("FindItemSpawningPosition", at - 2f, 3, true), 2);
			Assert.InRange((float)Call("FindItemSpawningPosition", at - 2f, 3, false), at + 10f, at + 15.02f);
			Assert.Equal(at + 20f, (float)Call("FindItemSpawningPosition", at + 20f, 3, false));
		}

		[Fact]
		public void DamageShowsTheCrashedCarFromHalfHp()
		{
			Race(0);
			CarState state = game.carState;
			// HP 51 keeps the normal model, and HP 50 switches to the crashed one; healing 1
			// brings the normal model back.
			state.AddDamage(49f);
			Assert.True(state.carNormalObject.activeSelf);
			state.AddDamage(1f);
			Assert.True(state.carCrashedObject.activeSelf && !state.carNormalObject.activeSelf);
			state.Heal(1f);
			Assert.True(state.carNormalObject.activeSelf);
		}

		[Fact]
		public void PoolsHandOutEachFreeCopyOnceThenNullAndReuseReleasedOnes()
		{
			Race(0);
			// The coin pool holds 30 distinct copies: a 31st fetch returns null, and a released
			// copy is the next one fetched.
			List<object> coins = Enumerable.Range(0, 30).Select(i => Call("FetchItem", Game.COIN)).ToList();
			Assert.Equal(30, coins.Distinct().Count());
			Assert.Null(Call("FetchItem", Game.COIN));
			Call("ReleaseItem", coins[7]);
			Assert.Same(coins[7], Call("FetchItem", Game.COIN));
			// Of 11 bus fetches, 10 return a copy.
			Assert.Equal(10, Enumerable.Range(0, 11).Count(i => Call("FetchObstacle", Game.BUS) != null));
		}
	}
}
