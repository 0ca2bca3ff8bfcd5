/*
 * Builds the Gameplay scene in code and wires the pieces together. It sets the global physics
 * layer matrix, then makes the UI manager and click sound, the player's car with its camera rig,
 * and the GUI camera with the race GUI and panels. Next it creates Game, filling its effects,
 * sounds and prefabs from the GameplayModels helpers. It finishes by linking CarController,
 * CarState and CameraController to Game and to each other. The static game field carries the Game
 * instance from Build into Sounds, so Game must be created before Sounds runs.
 */
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Gameplay scene: the player's car with its camera rig, the race GUI, the pause, save-me, summary
	/// and shop panels, and Game with its prefabs, sounds and effects. The car is made before Game so that
	/// CarController.Start comes before Game.Start, as the editor's scene orders them.
	/// </summary>
	public static partial class GameplayScene
	{
		/// <summary>
		/// Sounds fills this Game's audio fields through this static, so it must be assigned before
		/// Sounds is called.
		/// </summary>
		public static Game game;
		private static AudioSource click;

		public static void Build()
		{
			Layers();
			UIManager uiManager = Kit.Add<UIManager>("UIManager");
			// The ButtonClick object has to exist before Panels runs, because the save-me button
			// looks it up by name when it is built.
			click = Kit.Sound("ButtonClick", null, 0.2f);

			GameObject car = Kit.Obj("Car");
			CarController carController = car.AddComponent<CarController>();
			car.AddComponent<MegaWalkLoftSmooth>();
			CarState carState = car.AddComponent<CarState>();
			Camera carCamera = CameraRig(car.transform);
			// Placed far back at z -5000 so its orthographic view sees the GUI and not the road.
			Camera guiCamera = Kit.Camera("GUICamera", true);
			guiCamera.transform.position = new Vector3(0f, 0f, -5000f);
			// Depth 1 draws it after the car camera, and clearing only depth keeps the car
			// camera's picture underneath the GUI.
			guiCamera.depth = 1f;
			guiCamera.clearFlags = CameraClearFlags.Depth;
			RaceGUI raceGui = RaceGui(guiCamera, carCamera, car.transform);
			Panels(guiCamera);

			game = Kit.Add<Game>("Game");
			Transform t = game.transform;
			game.carController = carController;
			game.carState = carState;
			game.carCamera = carCamera;
			game.uiManager = uiManager;
			game.raceGui = raceGui;
			game.cameraController = carCamera.GetComponent<CameraController>();
			game.shakeCamera = carCamera.GetComponent<ShakeCamera>();
			// The effects hang off the car so they move with it, and Emitter leaves them switched
			// off until a script fires them.
			game.detailedSmoke = Emitter("DetailedSmoke", car.transform, 0f, 0.8f, 1.8f);
			game.explosion = Emitter("Explosion", car.transform, 0f, 0.5f, 0f);
			game.explosionSmoke = Emitter("ExplosionSmoke", car.transform, 0f, 1f, 0f);
			game.sparks = Emitter("Sparks", car.transform, 0f, 0.6f, 2f);
			Sounds(t);

			// The gate collider's layer meets only GATES, so gate arches register this box and not
			// the car's own trigger box. The kinematic body gives the trigger pair the rigidbody
			// Unity needs before it reports trigger contacts.
			GameObject gateCollider = Kit.Obj("GateCollider", car.transform, 0f, 0.6f, 0f);
			gateCollider.layer = GATE_DETECTOR;
			Box(gateCollider, Vector3.zero, new Vector3(1.6f, 1.2f, 4f));
			Body(gateCollider, true);
			gateCollider.AddComponent<GateCollisionDetector>().game = game;
			game.gateCollider = gateCollider;

			// The indices follow the names array in Splines: 0 Cross, 1 Hanger, 2 Triangle, 3
			// Eight, 4 Ghost, 5 Tower.
			GameObject[] splines = Splines();
			game.splineCrossPrefab = splines[0];
			game.splineHangerPrefab = splines[1];
			game.splineTrianglePrefab = splines[2];
			game.splineEightPrefab = splines[3];
			game.splineGhostPrefab = splines[4];
			game.splineTowerPrefab = splines[5];
			game.boatPrefab = Model("Boat", o =>
			{
				o.AddComponent<MeshRenderer>();
				o.AddComponent<MegaPathFollow>().speed = 8f;
			});

			// All four car models share this one material, and CarState gets it as normalBody, so
			// colouring it recolours whichever car is driven.
			Material body = new Material(Shader.Find("Diffuse"));
			body.name = "CarBody";
			game.forschePrefab = CarModel("Forsche", body);
			game.missanPrefab = CarModel("Missan", body);
			game.bamborghiniPrefab = CarModel("Bamborghini", body);
			game.ramborghiniPrefab = CarModel("Ramborghini", body);
			game.sedanPrefab = Obstacle("Sedan", 4.4f, 1.4f);
			game.pickupPrefab = Obstacle("Pickup", 5f, 1.8f);
			game.busPrefab = Obstacle("Bus", 11f, 3.2f);
			game.truckPrefab = Obstacle("Truck", 9f, 3.5f);
			game.bombPrefab = ItemModel("Bomb", Item.Type.Bomb);
			game.firstAidKitPrefab = ItemModel("FirstAidKit", Item.Type.FirstAidKit);
			game.invulnerabilityPrefab = ItemModel("Invulnerability", Item.Type.Invulnerability);
			game.jumpLeftPrefab = ItemModel("JumpLeft", Item.Type.JumpLeft);
			game.jumpRightPrefab = ItemModel("JumpRight", Item.Type.JumpRight);
			game.lessTimePrefab = ItemModel("LessTime", Item.Type.LessTime);
			game.moreTimePrefab = ItemModel("MoreTime", Item.Type.MoreTime);
			game.nitroPrefab = ItemModel("Nitro", Item.Type.Nitro);
			game.noControlPrefab = ItemModel("NoControl", Item.Type.NoControl);
			game.sloMoPrefab = ItemModel("SloMo", Item.Type.SloMo);
			game.switchedSteeringPrefab = ItemModel("SwitchedSteering", Item.Type.SwitchedSteering);
			game.gatePrefab = GateModel();
			game.arrowPrefab = Walker("Arrow", true);
			game.skyboxMiami = new Material(Shader.Find("RenderFX/Skybox"));
			game.skyboxMiami.name = "SkyboxMiami";
			game.skyboxMountains = new Material(Shader.Find("RenderFX/Skybox"));
			game.skyboxMountains.name = "SkyboxMountains";

			// The scenery prefabs are Walkers without an ItemController, unlike the arrow above.
			WaysideObjectsSpawner wayside = Kit.Add<WaysideObjectsSpawner>("WaysideObjectsSpawner");
			wayside.coniferousTreePrefab = Walker("ConiferousTree");
			wayside.leafyTreePrefab = Walker("LeafyTree");
			wayside.mountainRocksPrefab = Walker("MountainRocks");
			wayside.bushPrefab = Walker("Bush");
			wayside.sunshade1Prefab = Walker("Sunshade1");
			wayside.sunshade2Prefab = Walker("Sunshade2");
			game.waysideObjectsSpawner = wayside;

			// Rendered once in Game.Start so their art loads up front, then destroyed.
			game.preloadCamera = Kit.Camera("PreloadCamera", false);
			// The preload objects stand 5 along z from the camera at the same depth of -1000, so
			// they fall in its view and stay far below the course.
			game.preloadCamera.transform.position = new Vector3(0f, -1000f, 0f);
			game.preloadObjects = Kit.Obj("PreloadObjects", null, 0f, -1000f, 5f);
			foreach (string name in new[] { "Explosion", "Sparks", "Shield", "Gate" })
				Part(name, game.preloadObjects.transform);

			carController.game = game;
			carController.carState = carState;
			carController.raceGui = raceGui;
			// Both sounds are read from game, so this must come after Sounds has filled them, or
			// the controller would get null.
			carController.audioNitroActivation = game.audioNitroActivation;
			carController.audioEngineConstantSpeed = game.audioEngineConstantSpeed;
			// Game.Awake points these at the chosen car's parts.
			carController.carObject = carState.shield = carState.switchedSteeringIcon = car;
			carController.skiddingPivot = carController.frontWheels = carController.rearWheels = car.transform;
			carState.game = game;
			carState.raceGui = raceGui;
			carState.carController = carController;
			carState.detailedSmoke = game.detailedSmoke;
			carState.explosion = game.explosion;
			carState.explosionSmoke = game.explosionSmoke;
			carState.normalBody = body;
			carState.frozenBody = new Material(Shader.Find("Diffuse"));
			carState.frozenBody.name = "CarFrozen";
			carState.damagedStateThreshold = 50f;
			CameraController cameraController = game.cameraController;
			cameraController.game = game;
			cameraController.carController = carController;
			cameraController.raceGui = raceGui;
		}

		/// <summary>
		/// The camera rig rides on the car: MegaShapeFollow carries it along the start spline (from in front
		/// of the car round to behind it), then along a finish spline up and away; the camera in it aims at
		/// the car's CameraTarget.
		/// </summary>
		private static Camera CameraRig(Transform car)
		{
			// The start spline runs from 9 ahead of the car around its right side to (0, 2.5,
			// -7.5) behind it. Both finish splines start at that same point, so the camera
			// switches curves without a jump.
			MegaShape start = Shape(Kit.Obj("StartSpline", car), false, true, new Vector3(0f, 1.5f, 9f), new Vector3(6f, 2.5f, 5f), new Vector3(7f, 3f, -3f), new Vector3(3f, 2.8f, -7f), new Vector3(0f, 2.5f, -7.5f));
			MegaShape finishUp = Shape(Kit.Obj("FinishSplineUp", car), false, true, new Vector3(0f, 2.5f, -7.5f), new Vector3(0f, 5f, -10f), new Vector3(0f, 10f, -16f));
			MegaShape finishSide = Shape(Kit.Obj("FinishSplineSide", car), false, true, new Vector3(0f, 2.5f, -7.5f), new Vector3(-5f, 4f, -6f), new Vector3(-10f, 6f, 0f));
			MegaShapeFollow follow = Kit.Add<MegaShapeFollow>("CameraRig", car);
			follow.Targets.Add(new MegaShapeTarget());
			Camera camera = Kit.Camera("CarCamera", false, "MainCamera", follow.transform);
			camera.farClipPlane = 2000f;
			camera.gameObject.AddComponent<Skybox>();
			camera.gameObject.AddComponent<AudioListener>();
			camera.gameObject.AddComponent<ShakeCamera>();
			CameraController controller = camera.gameObject.AddComponent<CameraController>();
			controller.megaShapeFollow = follow;
			controller.startSpline = start;
			controller.finishSplines = new[] { finishUp, finishSide };
			controller.target = car;
			return camera;
		}

		/// <summary>The project's layer collision matrix: items meet only the car, traffic meets the car,
		/// traffic and sensors, sensors only traffic, gates only the car's gate collider.</summary>
		private static void Layers()
		{
			// Unity's layer ignoring is symmetric, so each call also rewrites the other layer's
			// row for these pairs. Collide(OBSTACLES, ...) runs last and sets OBSTACLES against
			// SENSORS, OBSTACLES and Default, which the earlier calls only touched from the other
			// side.
			Collide(LayerMask.NameToLayer("Items"), 0);
			Collide(SENSORS, OBSTACLES);
			Collide(GATES, GATE_DETECTOR);
			Collide(GATE_DETECTOR, GATES);
			Collide(OBSTACLES, 0, OBSTACLES, SENSORS);
		}

		/// <summary>
		/// Every one of the 32 layers is ignored unless it is in the with list. For example,
		/// Collide(SENSORS, OBSTACLES) keeps only 13 against 12 and ignores 13 against all other
		/// layers, including 13 itself and Default.
		/// </summary>
		private static void Collide(int layer, params int[] with)
		{
			for (int other = 0; other < 32; other++)
				Physics.IgnoreLayerCollision(layer, other, System.Array.IndexOf(with, other) < 0);
		}

		/// <summary>
		/// The emitter starts with emit off, so it makes nothing until a script turns emission on.
		/// </summary>
		private static ParticleEmitter Emitter(string name, Transform parent, float x, float y, float z)
		{
			ParticleEmitter emitter = Kit.Obj(name, parent, x, y, z).AddComponent<ParticleEmitter>();
			emitter.emit = false;
			return emitter;
		}

		/// <summary>
		/// This writes through the static game field, so it is valid only once Build has created
		/// Game.
		/// </summary>
		private static void Sounds(Transform t)
		{
			game.audioMusicBackground = Kit.Sound("MusicBackground", t, 60f, true);
			game.audioPowerUpCollected = Kit.Sound("PowerUpCollected", t, 0.5f);
			game.audioPowerDownCollected = Kit.Sound("PowerDownCollected", t, 0.5f);
			game.audioCoinCollected = Kit.Sound("CoinCollected", t, 0.3f);
			game.audioShieldCollected = Kit.Sound("ShieldCollected", t, 0.5f);
			game.audioCollision = Kit.Sound("Collision", t, 0.8f);
			game.audioCollisionInvulnerability = Kit.Sound("CollisionInvulnerability", t, 0.8f);
			game.audioWreckage = Kit.Sound("Wreckage", t, 2f);
			game.audioNitroActivation = Kit.Sound("NitroActivation", t, 1f);
			game.audioSlowDown = Kit.Sound("SlowDown", t, 1f);
			game.audioEngineConstantSpeed = Kit.Sound("EngineConstantSpeed", t, 2f, true);
			// The engine loop's volume is set after it is made, so this 0.8 value is the one the
			// race starts with.
			game.audioEngineConstantSpeed.volume = 0.8f;
			game.audioGateHit = Kit.Sound("GateHit", t, 0.5f);
			game.audioTimeOut = Kit.Sound("TimeOut", t, 1.5f);
			game.audioWin = Kit.Sound("Win", t, 2f);
		}
	}
}
