// Stand-in for EZ GUI's AutoSpriteControlBase: the base of every control (UIButton, UIProgressBar,
// UISlider, UITextField, UIListItemContainer). It holds what a tap does: the input delegates, the
// click sound and the method to invoke on a script. SimulateTap() is a tap, which UIManager delivers.
using System;
using System.Reflection;
using UnityEngine;

public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public AudioSource soundOnClick;

	[SerializeField]
	private bool m_controlIsEnabled = true;
	private EZInputDelegate inputDelegate;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void AddInputDelegate( EZInputDelegate del )
	{
		inputDelegate += del;
	}

	// Whether the control takes input now: its object is active, it is enabled and the
	// UIManager has not locked input.
	public bool AcceptsInput
	{
		get
		{
			return gameObject.activeInHierarchy && controlIsEnabled && !UIManager.IsInputLocked;
		}
	}

	/// <summary>
	/// A tap on the control. Returns false, doing nothing, when the control does not take input;
	/// otherwise runs the input delegates with a TAP event, plays soundOnClick and calls
	/// methodToInvoke on scriptWithMethodToInvoke.
	/// </summary>
	public bool SimulateTap()
	{
		if (!AcceptsInput)
		{
			return false;
		}
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.targetObj = this;
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
		if (soundOnClick != null)
		{
			soundOnClick.Play();
		}
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
		}
		return true;
	}

	// Calls a parameterless method of the script by name, private ones and those of base classes
	// too.
	private static void InvokeByName( MonoBehaviour script, string method )
	{
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = script.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo mi = t.GetMethod(method, flags, null, Type.EmptyTypes, null);
			if (mi != null)
			{
				((Action)Delegate.CreateDelegate(typeof(Action), script, mi))();
				return;
			}
		}
		Debug.LogError("Trying to Invoke method: " + script.GetType().Name + "." + method + " couldn't be called.");
	}
}
