// Part of the engine loop stand-in: script lifecycle (Awake, OnEnable, Start, OnDisable), adding
// components, and calling messages by name through reflection (private ones too, cached per type).
// Every call into a script is wrapped: an exception is logged with Debug.LogError and the loop goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		// --- lifecycle ---

		/// <summary>Awake on first activation, then OnEnable if enabled; held back while building.</summary>
		static void Activate(MonoBehaviour b)
		{
			if (building > 0 || b.destroyed || !b.owner.inScene || !b.owner.activeInHierarchy)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				Message(b, "Awake");
				if (b.destroyed || !b.owner.activeInHierarchy)
					return;
			}
			if (b.enabledFlag && !b.live)
			{
				b.live = true;
				if (!b.started && !b.startQueued)
				{
					b.startQueued = true;
					starts.Add(b);
				}
				Message(b, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour b)
		{
			if (!b.live)
				return;
			b.live = false;
			Message(b, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (b.enabledFlag)
				Activate(b);
			else
				Deactivate(b);
		}

		/// <summary>go (in the scene) became active or inactive in the hierarchy: its subtree follows.</summary>
		internal static void ActiveInHierarchyChanged(GameObject go, bool nowActive)
		{
			if (go.inScene)
				ActiveChanged(go.transform, nowActive);
		}

		static void ActiveChanged(Transform t, bool nowActive)
		{
			foreach (Component c in t.owner.components.ToArray())
			{
				if (!(c is MonoBehaviour b))
					continue;
				if (nowActive)
				{
					Activate(b);
				}
				else
				{
					Deactivate(b);
					StopCoroutines(b);
				}
			}
			foreach (Transform child in t.children.ToArray())
				if (child.owner.activeSelfFlag)
					ActiveChanged(child, nowActive);
		}

		static void RunStarts()
		{
			while (starts.Count > 0)
			{
				MonoBehaviour[] batch = starts.ToArray();
				starts.Clear();
				foreach (MonoBehaviour b in batch)
				{
					b.startQueued = false;
					if (b.live && !b.started && !b.destroyed && b.owner.inScene && !Doomed(b))
					{
						b.started = true;
						Message(b, "Start");
					}
				}
			}
		}

		/// <summary>
		/// Queued for destruction at the end of this frame, the script or its object or a parent: as in Unity,
		/// a script destroyed before its Start (in its own Awake) gets no Start and so no Update.
		/// </summary>
		static bool Doomed(MonoBehaviour b)
		{
			for (Transform t = b.owner.transform; t != null; t = t.parentTransform)
				if (destroyQueue.Exists(e => ReferenceEquals(e.Key, t.owner)))
					return true;
			return destroyQueue.Exists(e => ReferenceEquals(e.Key, b));
		}

		/// <summary>The message to every started, enabled script on an active scene object.</summary>
		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.started || !b.live || b.destroyed || !b.owner.inScene)
					continue;
				MethodInfo m = Pick(b.GetType(), message, 0);
				if (m != null)
					Call(b, m, null);
			}
		}

		// --- components ---

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { need.m_Type0, need.m_Type1, need.m_Type2 })
					if (needed != null && go.GetComponent(needed) == null)
						AddComponent(go, needed);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			if (c is MonoBehaviour b)
			{
				behaviours.Add(b);
				Activate(b);
			}
			return c;
		}

		internal static Type FindComponentType(string name)
		{
			Type found;
			if (componentTypes.TryGetValue(name, out found))
				return found;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t))
				{
					found = t;
					break;
				}
			}
			componentTypes[name] = found;
			return found;
		}

		// --- messages ---

		/// <summary>
		/// The script's method of that name taking that many parameters: its own or a base class's
		/// (private too), the most derived first. Cached per type.
		/// </summary>
		internal static MethodInfo Pick(Type type, string name, int parameterCount)
		{
			MethodInfo found;
			if (methodCache.TryGetValue((type, name, parameterCount), out found))
				return found;
			for (Type t = type; found == null && t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
					{
						found = m;
						break;
					}
			methodCache[(type, name, parameterCount)] = found;
			return found;
		}

		static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Report(e);
			}
			return null;
		}

		static void Message(MonoBehaviour b, string name)
		{
			MethodInfo m = Pick(b.GetType(), name, 0);
			if (m != null)
				Call(b, m, null);
		}

		/// <summary>Calls the method by name with value if it takes one parameter; null if there is none.</summary>
		internal static object CallByName(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = value != null ? Pick(target.GetType(), name, 1) : null;
			if (m == null)
				m = Pick(target.GetType(), name, 0);
			if (m == null)
				return null;
			return Call(target, m, m.GetParameters().Length == 1 ? new[] { value } : null);
		}

		/// <summary>SendMessage to one object: every script with the method (disabled ones too). False if none had it.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.inScene || !go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed)
					continue;
				MethodInfo withValue = Pick(b.GetType(), name, 1);
				MethodInfo without = Pick(b.GetType(), name, 0);
				if (withValue != null && (value != null || without == null))
				{
					Type p = withValue.GetParameters()[0].ParameterType;
					received = true;
					Call(b, withValue, new[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) });
				}
				else if (without != null)
				{
					received = true;
					Call(b, without, null);
				}
			}
			return received;
		}

		/// <summary>Logs an exception from a script: type, message and the first lines of its stack.</summary>
		internal static void Report(Exception e)
		{
			List<string> lines = new List<string>();
			foreach (string line in (e.StackTrace ?? "").Split('\n'))
				if (lines.Count < 4 && !line.Contains("System.Reflection.") && !line.Contains("InvokeStub_") && !line.Contains(" UnityEngine.Engine."))
					lines.Add(line.TrimEnd());
			Debug.LogError(e.GetType().Name + ": " + e.Message + (lines.Count > 0 ? "\n" + string.Join("\n", lines) : ""));
		}
	}
}
