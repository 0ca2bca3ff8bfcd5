using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Gameplay scene's prefabs, as the editor's project holds them: the four tracks and the Coin in
	/// Resources, the six splines, the cars, the traffic, the items, the gate, the arrow, the boat and the
	/// scenery. Art is blank: a renderer with its own material, a box collider of the model's size.
	/// </summary>
	public static partial class GameplayScene
	{
		// Layers of the project's collision matrix (set in Build): the player's car is on Default.
		public const int OBSTACLES = 12;
		public const int SENSORS = 13;
		public const int GATES = 14;
		public const int GATE_DETECTOR = 15;

		/// <summary>Four lanes across the 16-wide asphalt section, left to right.</summary>
		public static readonly float[] LANES = { 0.171875f, 0.390625f, 0.609375f, 0.828125f };

		public static readonly string[] TRACKS = { "TrackMiamiBeach", "TrackMiamiRocks", "TrackMountainsForest", "TrackMountainsRocks" };

		/// <summary>A prefab built as is, not filled: the race sets its references at run time.</summary>
		public static GameObject Model(string name, Action<GameObject> build)
		{
			GameObject prefab = null;
			Engine.Build(() =>
			{
				prefab = new GameObject(name);
				build(prefab);
				Engine.MakePrefab(prefab);
			});
			return prefab;
		}

		public static GameObject Part(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f)
		{
			GameObject o = Kit.Quad(name, parent);
			o.transform.localPosition = new Vector3(x, y, z);
			return o;
		}

		public static BoxCollider Box(GameObject o, Vector3 center, Vector3 size, bool trigger = true)
		{
			BoxCollider box = o.AddComponent<BoxCollider>();
			box.center = center;
			box.size = size;
			box.isTrigger = trigger;
			return box;
		}

		public static Rigidbody Body(GameObject o, bool kinematic)
		{
			Rigidbody body = o.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.isKinematic = kinematic;
			return body;
		}

		public static MegaShape Shape(GameObject o, bool closed, bool smooth, params Vector3[] points)
		{
			MegaShape shape = o.AddComponent<MegaShape>();
			shape.splines.Add(MegaSpline.Through(points, closed, smooth));
			return shape;
		}

		/// <summary>A closed course in the ground plane: polar radius with a wave, stretched along z.</summary>
		private static Vector3[] Polar(float radius, float wave, float lobes, float stretch)
		{
			Vector3[] points = new Vector3[32];
			for (int i = 0; i < points.Length; i++)
			{
				float angle = i * 2f * Mathf.PI / points.Length;
				float r = radius + wave * Mathf.Cos(lobes * angle);
				points[i] = new Vector3(r * Mathf.Cos(angle), 0f, r * stretch * Mathf.Sin(angle));
			}
			return points;
		}

		public static void RegisterResources()
		{
			for (int i = 0; i < TRACKS.Length; i++)
				Resources.Register(TRACKS[i], Track(TRACKS[i], i < 2, i == 1 || i == 2));
			// Below the road: Game keeps a copy of it, which must not meet the car at the origin on the first frame.
			GameObject coin = ItemModel("Coin", Item.Type.Coin);
			coin.transform.position = new Vector3(0f, -100f, 0f);
			Resources.Register("Coin", coin);
		}

		/// <summary>
		/// A track: the loft (asphalt, lines and barriers on the asphalt section, then the verge and the
		/// scenery layers on the environment section), the lanes, the asphalt material, and for the sea and
		/// lake settings the water and the boat circles.
		/// </summary>
		private static GameObject Track(string name, bool miami, bool boats)
		{
			return Model(name, o =>
			{
				Box(o, Vector3.zero, new Vector3(1f, 0.1f, 1f), false);
				Track track = o.AddComponent<Track>();
				track.lanes = new List<float>(LANES);
				track.asphaltMaterial = new Material(Shader.Find("Diffuse"));
				track.oneWayAsphalt = new Texture2D(4, 4);
				track.oneWayAsphalt.name = "AsphaltOneWay";
				track.twoWayAsphalt = new Texture2D(4, 4);
				track.twoWayAsphalt.name = "AsphaltTwoWay";
				MegaShape asphalt = Shape(Kit.Obj("AsphaltCrossSection", o.transform), false, false, new Vector3(-8f, 0f, 0f), new Vector3(8f, 0f, 0f));
				// The road takes crossalpha 0.306..0.406 of the environment section; scenery stands either side.
				MegaShape env = Shape(Kit.Obj("EnvCrossSectionCCW", o.transform), false, false, new Vector3(-57f, 0f, 0f), new Vector3(103f, 0f, 0f));
				track.envCrossSectionCCW = env;
				MegaShapeLoft loft = o.AddComponent<MegaShapeLoft>();
				string[] layers = miami ? new[] { "Asphalt", "Lines", "Barriers", "Verge", "Beach" } : new[] { "Asphalt", "Lines", "Barriers", "Verge", "Meadow", "Hills" };
				List<MegaLoftLayerBase> list = new List<MegaLoftLayerBase>();
				foreach (string layer in layers)
				{
					MegaLoftLayerSimple simple = o.AddComponent<MegaLoftLayerSimple>();
					simple.layerSection = list.Count < 3 ? asphalt : env;
					list.Add(simple);
				}
				if (miami)
				{
					// The palms along the road.
					foreach (float crossAlpha in new[] { 0.28f, 0.45f })
					{
						MegaLoftLayerCloneRules palms = o.AddComponent<MegaLoftLayerCloneRules>();
						palms.layerSection = env;
						palms.CrossAlpha = crossAlpha;
						list.Add(palms);
					}
				}
				loft.Layers = list.ToArray();
				if (boats)
				{
					Part("Water", o.transform, 0f, -1f, 0f).AddComponent<WaterAnimator>();
					foreach (string direction in new[] { "CCW", "CW" })
					{
						GameObject circle = Kit.Obj("BoatCircle" + direction, o.transform, direction == "CCW" ? 30f : -30f, -1f, 0f);
						circle.tag = "SplineBoat" + direction;
						circle.AddComponent<MegaShapeCircle>().radius = 60f;
					}
				}
			});
		}

		/// <summary>
		/// The six courses, closed smooth splines in the ground plane, with where a race starts in each
		/// direction and the billboard posts of each direction.
		/// </summary>
		private static GameObject[] Splines()
		{
			// Courses that keep turning, so the road ahead soon leaves the camera's view and traffic and
			// items appear just out of sight: r(angle) = radius + wave * cos(lobes * angle).
			List<Vector3[]> shapes = new List<Vector3[]>
			{
				Polar(120f, 20f, 4f, 1f),
				Polar(115f, 15f, 3f, 1.3f),
				Polar(125f, 25f, 3f, 1f),
				Eight(),
				Polar(115f, 10f, 5f, 1f),
				Polar(105f, 10f, 2f, 1.6f),
			};
			string[] names = { "SplineCross", "SplineHanger", "SplineTriangle", "SplineEight", "SplineGhost", "SplineTower" };
			GameObject[] splines = new GameObject[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				Vector3[] points = shapes[i];
				splines[i] = Model(names[i], o =>
				{
					MegaShape shape = Shape(o, true, true, points);
					SplineSpecific specific = o.AddComponent<SplineSpecific>();
					specific.ccw = 0.1f;
					specific.cw = 0.6f;
					specific.billboardPostsCCW = Posts(o, shape, "CCW", 0.15f, 0.55f);
					specific.billboardPostsCW = Posts(o, shape, "CW", 0.35f, 0.85f);
				});
			}
			return splines;
		}

		/// <summary>A figure eight whose crossing is a bridge: the road climbs 6 over and dips 6 under.</summary>
		private static Vector3[] Eight()
		{
			Vector3[] points = new Vector3[16];
			for (int i = 0; i < points.Length; i++)
			{
				float t = i * 2f * Mathf.PI / points.Length;
				points[i] = new Vector3(200f * Mathf.Cos(t), 6f * Mathf.Sin(t), 110f * Mathf.Sin(2f * t));
			}
			return points;
		}

		private static GameObject[] Posts(GameObject spline, MegaShape shape, string direction, params float[] alphas)
		{
			GameObject[] posts = new GameObject[alphas.Length];
			for (int i = 0; i < alphas.Length; i++)
			{
				posts[i] = Part("BillboardPost" + direction + (i + 1), spline.transform);
				posts[i].transform.position = shape.InterpCurve3D(0, alphas[i]) + new Vector3(0f, 4f, 0f);
			}
			return posts;
		}

		/// <summary>
		/// A player's car: the trigger box with its collision detector on a kinematic body, and the children
		/// Game.Awake finds. All cars share the body material CarState colours.
		/// </summary>
		private static GameObject CarModel(string name, Material body)
		{
			return Model(name, o =>
			{
				Box(o, new Vector3(0f, 0.6f, 0f), new Vector3(1.8f, 1.2f, 4.2f));
				Body(o, true);
				o.AddComponent<CarCollisionDetector>();
				Transform flames = Kit.Obj("NitroFlames", o.transform, 0f, 0.5f, -2.2f).transform;
				foreach (float x in new[] { -0.4f, 0.4f })
				{
					ParticleEmitter flame = Kit.Obj("Flame", flames, x).AddComponent<ParticleEmitter>();
					flame.emit = false;
				}
				Kit.Obj("SkiddingPivot", o.transform, 0f, 0f, -1.5f);
				Part("FrontWheels", o.transform, 0f, 0.35f, 1.4f);
				Part("RearWheels", o.transform, 0f, 0.35f, -1.4f);
				Part("CarNormal", o.transform).renderer.sharedMaterial = body;
				Part("CarCrashed", o.transform).SetActive(false);
				Part("Shield", o.transform, 0f, 0.6f, 0f);
				Part("SwitchedSteeringIcon", o.transform, 0f, 2f, 0f);
				Kit.Obj("CameraTarget", o.transform, 0f, 1f, 3f);
			});
		}

		/// <summary>
		/// Traffic: it walks the asphalt, a trigger box on a free body that is thrown off the road when hit,
		/// and a proximity sensor ahead that slows it behind slower traffic.
		/// </summary>
		private static GameObject Obstacle(string name, float length, float height)
		{
			return Model(name, o =>
			{
				o.layer = OBSTACLES;
				Box(o, new Vector3(0f, height / 2f, 0f), new Vector3(2f, height, length));
				// Heavy enough that the crash's push leaves it slower than the slowed car, which drives on
				// through it: one crash, one hit.
				Body(o, false).mass = 2.5f;
				o.AddComponent<MegaWalkLoftSmooth>();
				ObstacleController controller = o.AddComponent<ObstacleController>();
				ObstacleCollisionDetector detector = o.AddComponent<ObstacleCollisionDetector>();
				detector.carNormalObject = Part("CarNormal", o.transform);
				detector.carCrashedObject = Part("CarCrashed", o.transform);
				List<Transform> wheels = new List<Transform>();
				foreach (float z in new[] { length * 0.35f, -length * 0.35f })
					foreach (float x in new[] { -0.9f, 0.9f })
						wheels.Add(Part("Wheel", o.transform, x, 0.4f, z).transform);
				controller.wheels = wheels.ToArray();
				GameObject sensor = Kit.Obj("ProximitySensor", o.transform, 0f, height / 2f, length / 2f + 2f);
				sensor.layer = SENSORS;
				Box(sensor, Vector3.zero, new Vector3(1.5f, 1f, 4f));
				sensor.AddComponent<ProximitySensor>();
				controller.proximitySensor = sensor;
			});
		}

		/// <summary>An item: it stands on the asphalt, spins, and is a trigger the car collects.</summary>
		private static GameObject ItemModel(string name, Item.Type type)
		{
			return Model(name, o =>
			{
				o.layer = LayerMask.NameToLayer("Items");
				o.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
				Box(o, new Vector3(0f, 0.8f, 0f), new Vector3(1.2f, 1.2f, 1.2f));
				o.AddComponent<Item>().type = type;
				o.AddComponent<ItemController>().rotating = true;
				o.AddComponent<MegaWalkLoftSmooth>();
			});
		}

		/// <summary>
		/// A gate: an arch in its lane; its HitCollider spans the lane and the MissedCollider just behind it
		/// spans the whole road, so the car reaches the hit one first when it drives through.
		/// </summary>
		private static GameObject GateModel()
		{
			return Model("Gate", o =>
			{
				o.AddComponent<Gate>();
				o.AddComponent<ItemController>();
				o.AddComponent<MegaWalkLoftSmooth>();
				Part("Arch", o.transform, 0f, 2.5f, 0f);
				GameObject hit = Kit.Obj("HitCollider", o.transform, 0f, 1f, 0f);
				hit.layer = GATES;
				Box(hit, Vector3.zero, new Vector3(3f, 2f, 0.5f));
				GameObject missed = Kit.Obj("MissedCollider", o.transform, 0f, 1f, 3f);
				missed.layer = GATES;
				Box(missed, Vector3.zero, new Vector3(40f, 2f, 0.5f));
			});
		}

		/// <summary>Something that stands on a loft layer: scenery, or with an ItemController the gate arrows.</summary>
		private static GameObject Walker(string name, bool item = false)
		{
			return Model(name, o =>
			{
				o.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
				o.AddComponent<MegaWalkLoftSmooth>();
				if (item)
					o.AddComponent<ItemController>();
			});
		}
	}
}
