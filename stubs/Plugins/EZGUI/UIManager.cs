// Stand-in for EZ GUI's UIManager: the scene's GUI input hub. Here it only holds the input lock
// that the scripts set with LockInput before a scene change; the lock ends with the object.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	private static UIManager s_instance;
	private bool inputLocked;

	/// <summary>
	/// The scene's UIManager, or null when there is none.
	/// </summary>
	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = (UIManager)FindObjectOfType(typeof(UIManager));
			}
			return s_instance;
		}
	}

	public static bool IsInputLocked
	{
		get
		{
			UIManager m = instance;
			return m != null && m.inputLocked;
		}
	}

	public void LockInput()
	{
		inputLocked = true;
	}
}
