// Part of the engine loop stand-in: coroutines (resumed by what they yield: null, WaitForSeconds on game
// time, WaitForFixedUpdate, WaitForEndOfFrame, a nested Coroutine or IEnumerator, or anything with an
// isDone property such as WWW and AsyncOperation) and Invoke on game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal enum Wait
		{
			Frame,
			Seconds,
			FixedUpdate,
			EndOfFrame,
			Done,
			Nested
		}

		class InvokeCall
		{
			public MonoBehaviour owner;
			public string method;
			public double time;
			public bool done;
		}

		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly Dictionary<Type, PropertyInfo> isDoneProperties = new Dictionary<Type, PropertyInfo>();
		static int fixedStep;
		static int endOfFrameStarted = -1;

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		/// <summary>Stops all the owner's coroutines.</summary>
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, owner))
					c.done = true;
		}

		static void Resume(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Report(e);
				more = false;
			}
			if (c.done)
				return;
			if (!more)
			{
				c.done = true;
				if (c.waiters != null)
					foreach (Coroutine waiter in c.waiters)
						if (!waiter.done)
							Resume(waiter);
				return;
			}
			object yielded = c.routine.Current;
			c.waitingOn = null;
			c.wait = Wait.Frame;
			c.readyFrame = Time.frameCount + 1;
			if (yielded is WaitForSeconds)
			{
				c.wait = Wait.Seconds;
				c.until = Time.now + ((WaitForSeconds)yielded).seconds;
			}
			else if (yielded is WaitForFixedUpdate)
			{
				c.wait = Wait.FixedUpdate;
				c.readyFrame = fixedStep + 1;
			}
			else if (yielded is WaitForEndOfFrame)
			{
				c.wait = Wait.EndOfFrame;
				c.readyFrame = endOfFrameStarted == Time.frameCount ? Time.frameCount + 1 : Time.frameCount;
			}
			else if (yielded is Coroutine || yielded is IEnumerator)
			{
				Coroutine child = yielded as Coroutine ?? StartCoroutine(c.owner, (IEnumerator)yielded);
				if (!child.done)
				{
					c.wait = Wait.Nested;
					if (child.waiters == null)
						child.waiters = new List<Coroutine>();
					child.waiters.Add(c);
				}
			}
			else if (yielded != null && IsDoneProperty(yielded.GetType()) != null)
			{
				c.wait = Wait.Done;
				c.waitingOn = yielded;
			}
		}

		static PropertyInfo IsDoneProperty(Type type)
		{
			PropertyInfo p;
			if (!isDoneProperties.TryGetValue(type, out p))
			{
				p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (p != null && p.PropertyType != typeof(bool))
					p = null;
				isDoneProperties[type] = p;
			}
			return p;
		}

		/// <summary>Resumes the coroutines whose wait ends at this point of the frame.</summary>
		static void ResumeCoroutines(Wait phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
					continue;
				bool ready;
				switch (c.wait)
				{
					case Wait.Frame:
						ready = phase == Wait.Frame && Time.frameCount >= c.readyFrame;
						break;
					case Wait.Seconds:
						ready = phase == Wait.Frame && Time.frameCount >= c.readyFrame && Time.now + 1e-6 >= c.until;
						break;
					case Wait.Done:
						ready = phase == Wait.Frame && Time.frameCount >= c.readyFrame && (bool)IsDoneProperty(c.waitingOn.GetType()).GetValue(c.waitingOn);
						break;
					case Wait.FixedUpdate:
						ready = phase == Wait.FixedUpdate && fixedStep >= c.readyFrame;
						break;
					case Wait.EndOfFrame:
						ready = phase == Wait.EndOfFrame && Time.frameCount >= c.readyFrame;
						break;
					default:
						ready = false;
						break;
				}
				if (ready)
					Resume(c);
			}
		}

		// --- Invoke ---

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.now + time });
		}

		/// <summary>Cancels all the owner's pending Invoke calls.</summary>
		internal static void CancelInvokes(MonoBehaviour owner)
		{
			foreach (InvokeCall call in invokes)
				if (ReferenceEquals(call.owner, owner))
					call.done = true;
		}

		static void RunInvokes()
		{
			foreach (InvokeCall call in invokes.ToArray())
			{
				if (call.done || call.owner.destroyed || Time.now + 1e-6 < call.time)
					continue;
				call.done = true;
				MethodInfo m = Pick(call.owner.GetType(), call.method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
				else
					Call(call.owner, m, null);
			}
		}
	}
}
