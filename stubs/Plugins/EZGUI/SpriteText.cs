// Stand-in for EZ GUI's SpriteText: a text label. It is measured with a fixed advance per
// character, half the character size; lines split on '\n' and, when maxWidth is set, words wrap at
// it. Sizes are in the text's local units (callers multiply by the transform's scale).
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public float maxWidth;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Color color = Color.white;

	[SerializeField]
	private string text = "";
	[SerializeField]
	private bool hidden;

	// A text is drawn by a mesh renderer, which the scripts switch on and off.
	protected virtual void Awake()
	{
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public void SetColor( Color c )
	{
		color = c;
	}

	public void Hide( bool tf )
	{
		hidden = tf;
		if (renderer != null)
		{
			renderer.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return hidden;
	}

	// Height of one line of characters.
	public float BaseHeight
	{
		get { return characterSize; }
	}

	// Distance from one line to the next.
	public float lineHeight
	{
		get { return characterSize * lineSpacing; }
	}

	/// <summary>
	/// Width of the given string in this text's font: its widest line, without wrapping.
	/// </summary>
	public float GetWidth( string s )
	{
		int longest = 0;
		foreach (string line in s.Split('\n'))
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return longest * 0.5f * characterSize;
	}

	/// <summary>
	/// Width of the widest displayed line.
	/// </summary>
	public float TotalWidth
	{
		get
		{
			float w = 0f;
			foreach (string line in DisplayLines())
			{
				w = Mathf.Max(w, GetWidth(line));
			}
			return w;
		}
	}

	public float TotalHeight
	{
		get { return DisplayLines().Count * lineHeight; }
	}

	// The extents are worked out when asked for, so there is nothing to recalculate.
	public void CalcSize()
	{
	}

	public Vector2 TopLeft
	{
		get { return SpriteRoot.AnchorCorner(TotalWidth, TotalHeight, (int)anchor, true); }
	}

	public Vector2 BottomRight
	{
		get { return SpriteRoot.AnchorCorner(TotalWidth, TotalHeight, (int)anchor, false); }
	}

	/// <summary>
	/// The lines as displayed: the text split on '\n', each wrapped at word breaks to maxWidth
	/// when that is set.
	/// </summary>
	public List<string> DisplayLines()
	{
		List<string> lines = new List<string>();
		if (string.IsNullOrEmpty(text))
		{
			return lines;
		}
		foreach (string line in text.Split('\n'))
		{
			if (maxWidth <= 0f || GetWidth(line) <= maxWidth)
			{
				lines.Add(line);
				continue;
			}
			string current = "";
			foreach (string word in line.Split(' '))
			{
				string longer = current.Length == 0 ? word : current + " " + word;
				if (current.Length > 0 && GetWidth(longer) > maxWidth)
				{
					lines.Add(current);
					current = word;
				}
				else
				{
					current = longer;
				}
			}
			lines.Add(current);
		}
		return lines;
	}
}
