// Stand-in for EZ GUI's simple controls: UIButton, BTButton (the bordered, tiled button),
// UIProgressBar, UISlider and UITextField.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
}

public class BTButton : UIButton
{
}

/// <summary>
/// A bar filled to Value, kept in [0, 1].
/// </summary>
public class UIProgressBar : AutoSpriteControlBase
{
	[SerializeField]
	private float m_value;

	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}

/// <summary>
/// A slider whose Value is kept in [0, 1].
/// </summary>
public class UISlider : AutoSpriteControlBase
{
	[SerializeField]
	private float m_value;

	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}

/// <summary>
/// A text entry field. The player types with SimulateTyping.
/// </summary>
public class UITextField : AutoSpriteControlBase
{
	[SerializeField]
	private string text = "";

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	/// <summary>
	/// Text typed into the field replaces its text. Returns false, doing nothing, when the field
	/// does not take input.
	/// </summary>
	public bool SimulateTyping( string typed )
	{
		if (!AcceptsInput)
		{
			return false;
		}
		text = typed;
		return true;
	}
}
