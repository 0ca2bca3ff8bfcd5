// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts. The engine loop calls their
// messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy...)
// by name; this class adds coroutines, Invoke and print.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// lifecycle state, kept by Engine
		internal bool awoken;
		internal bool live;      // OnEnable called and no OnDisable since
		internal bool started;
		internal bool startQueued;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		/// <summary>Runs the routine up to its first yield now; it goes on in the frame loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		/// <summary>Starts the IEnumerator method of that name (private too, 0 or 1 parameter).</summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			IEnumerator routine = Engine.CallByName(this, methodName, value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		/// <summary>Calls the method of that name after time seconds of game time.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}
	}
}
