// Stand-in for the Unity player's frame loop, for player/ and tests: scene loading through a loader
// the player registers, prefabs kept out of the scene, and one frame at a time in Unity's order:
// Start of new scripts, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Update, coroutines,
// Invoke, LateUpdate, OnGUI, WaitForEndOfFrame, deferred Destroy, pending level loads, input reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary>Builds the scene of that name (creates its objects); set by the player.</summary>
		public static Action<string> SceneLoader;

		/// <summary>Unscaled seconds of one frame.</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		internal static string loadedLevelName = "";

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<PendingLoad> loads = new List<PendingLoad>();
		static int building;

		class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		/// <summary>The live GameObjects of the scene (not prefabs), in creation order.</summary>
		public static GameObject[] AllObjects
		{
			get { return objects.FindAll(go => !go.destroyed && go.inScene).ToArray(); }
		}

		/// <summary>
		/// Destroys every scene object (with OnDisable/OnDestroy), clears the clocks, coroutines, invokes,
		/// pending loads, Resources registrations, the PlayerPrefs cache and Physics' pairs. SceneLoader and FrameTime stay.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.inScene && go.transform.parentTransform == null)
					DestroyGameObject(go);
			objects.Clear();
			behaviours.Clear();
			starts.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			loads.Clear();
			building = 0;
			fixedStep = 0;
			endOfFrameStarted = -1;
			Time.Reset();
			QuitRequested = false;
			loadedLevelName = "";
			Resources.Reset();
			PlayerPrefs.Reset();
			Physics.Reset();
		}

		/// <summary>
		/// Loads a scene now: a non-additive load first destroys every root object not kept by
		/// DontDestroyOnLoad. SceneLoader runs inside Build, so Awake/OnEnable come after all its objects exist.
		/// </summary>
		public static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.inScene && go.transform.parentTransform == null && !go.keepOnLoad)
						DestroyGameObject(go);
				loadedLevelName = name;
			}
			if (SceneLoader == null)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no Engine.SceneLoader is set.");
				return;
			}
			Build(() => SceneLoader(name));
		}

		/// <summary>
		/// Runs build with Awake/OnEnable held back, then gives them (in creation order) to every active
		/// scene script that has not had them. Start comes before each script's first Update.
		/// </summary>
		public static void Build(Action build)
		{
			building++;
			try
			{
				build();
			}
			finally
			{
				building--;
			}
			if (building == 0)
				foreach (MonoBehaviour b in behaviours.ToArray())
					Activate(b);
		}

		/// <summary>Takes go and its subtree out of the scene: not found, no messages; Instantiate copies it into the scene.</summary>
		public static void MakePrefab(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.owner.inScene = false;
				foreach (Component c in t.owner.components)
				{
					if (c is MonoBehaviour b)
					{
						StopCoroutines(b);
						CancelInvokes(b);
					}
				}
			}
		}

		/// <summary>Runs frames until seconds of unscaled frame time have passed (at least one frame).</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-3));
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>One frame.</summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.realNow += FrameTime;
			Time.frameDelta = FrameTime * Time.timeScale;
			Time.now += Time.frameDelta;
			RunStarts();
			while (Time.fixedDeltaTime > 0f && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				fixedStep++;
				Time.inFixedStep = true;
				CallAll("FixedUpdate");
				try
				{
					Physics.Simulate(Time.fixedDeltaTime);
				}
				catch (Exception e)
				{
					Report(e);
				}
				ResumeCoroutines(Wait.FixedUpdate);
				Time.inFixedStep = false;
			}
			RunStarts();
			CallAll("Update");
			ResumeCoroutines(Wait.Frame);
			RunInvokes();
			CallAll("LateUpdate");
			CallAll("OnGUI");
			endOfFrameStarted = Time.frameCount;
			ResumeCoroutines(Wait.EndOfFrame);
			RunDestroyQueue();
			RunLoads();
			Input.EndFrame();
			objects.RemoveAll(go => go.destroyed || !go.inScene);
			behaviours.RemoveAll(b => b.destroyed || !b.owner.inScene);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(call => call.done || call.owner.destroyed);
		}

		/// <summary>OnApplicationPause(paused) to every awake script on an active scene object.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.awoken || b.destroyed || !b.owner.inScene || !b.owner.activeInHierarchy)
					continue;
				System.Reflection.MethodInfo m = Pick(b.GetType(), "OnApplicationPause", 1);
				if (m != null)
					Call(b, m, new object[] { paused });
			}
		}

		/// <summary>OnApplicationQuit to every awake script on an active scene object, then PlayerPrefs.Save.</summary>
		public static void SendApplicationQuit()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.awoken && !b.destroyed && b.owner.inScene && b.owner.activeInHierarchy)
					Message(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		// --- Destroy ---

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj)
				destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));
		}

		static void RunDestroyQueue()
		{
			while (true)
			{
				int i = destroyQueue.FindIndex(e => e.Value <= Time.now + 1e-6);
				if (i < 0)
					return;
				Object obj = destroyQueue[i].Key;
				destroyQueue.RemoveAt(i);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject go)
				DestroyGameObject(go);
			else if (obj is Transform)
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the game object instead.");
			else if (obj is Component c)
				DestroyComponent(c);
			else
				obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
				tree.Add(t.owner);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour b)
					{
						Deactivate(b);
						StopCoroutines(b);
					}
				}
			}
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour b && b.awoken && !b.destroyed)
						Message(b, "OnDestroy");
			Transform root = go.transform;
			if (root.parentTransform != null)
				root.parentTransform.children.Remove(root);
			root.parentTransform = null;
			foreach (GameObject g in tree)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
					c.destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				Deactivate(b);
				StopCoroutines(b);
				if (b.awoken)
					Message(b, "OnDestroy");
			}
			c.owner.components.Remove(c);
			c.destroyed = true;
		}

		// --- level loads ---

		internal static void QueueLoad(string name, bool additive, AsyncOperation operation)
		{
			loads.Add(new PendingLoad { name = name, additive = additive, operation = operation });
		}

		/// <summary>At the end of the frame; an async load first raises its progress to 0.9 over three frames.</summary>
		static void RunLoads()
		{
			foreach (PendingLoad load in loads.ToArray())
			{
				AsyncOperation op = load.operation;
				if (op != null && (op.progressValue < 0.9f || !op.allowSceneActivation))
				{
					op.progressValue = Math.Min(0.9f, op.progressValue + 0.3f);
					continue;
				}
				loads.Remove(load);
				LoadScene(load.name, load.additive);
				if (op != null)
				{
					op.progressValue = 1f;
					op.done = true;
				}
			}
		}
	}
}
