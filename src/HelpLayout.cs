/*
 * Stacks help paragraphs and header objects into a vertical column, then has the list item
 * container rescan its children. Start reads the "help" array from a JSON TextAsset and places
 * paragraph i above header i, moving downwards from y = 0. ReplaceString substitutions only take
 * effect if called before Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public class HelpLayout : MonoBehaviour
{
	private const float SPACING_Y = 40f;
	
	public TextAsset helpText;
	public SpriteText textPrefab;
	public GameObject[] headers;
		
	private Dictionary<string, string> replacedValues = new Dictionary<string, string>();
	
	
	public void ReplaceString(string oldValue, string newValue)
	{
		// Dictionary.Add throws if the same oldValue is registered twice.
		replacedValues.Add(oldValue, newValue);
	}
	
	// Use this for initialization
	void Start ()
	{
		JSONObject json = JSONObject.Parse(helpText.text);
		JSONArray help = json.GetArray("help");
		
		// A size mismatch is only logged. Headers without a matching paragraph are still laid out,
		// and extra paragraphs are dropped.
		if(headers.Length!=help.Length)
		{
			Debug.LogError("Wrong table size: " + headers.Length + ", " + help.Length);
		}
		
		float cur_y = 0;
		
		for(int i = 0; i < headers.Length; i++)
		{
			if(i < help.Length)
			{
				JSONValue cell = help[i];
				
				SpriteText o = (SpriteText)Instantiate(textPrefab);
				o.transform.parent = transform;
				
				// Turns the escaped sequences \" and \n in the JSON text into a real quote and a
				// newline.
				string s = cell.Str.Replace("\\\"", "\"").Replace("\\n", "\n");
				foreach(KeyValuePair<string, string> kvp in replacedValues)
				{
					s = s.Replace(kvp.Key, kvp.Value);
				}
				o.Text = s;
				o.CalcSize();
				
				o.transform.localPosition = new Vector3(0, cur_y, 0);
				float h = o.TopLeft.y - o.BottomRight.y;
				// Height in parent space, since the text may be scaled.
				h *= o.transform.localScale.y;
				if(i==0)
				{
					// The first paragraph is followed by 40 units of space, later ones by 120.
					cur_y -= (h + SPACING_Y);
				}
				else
				{
					cur_y -= (h + 120);	
				}
			}
			
			GameObject header = headers[i];
			if(header!=null)
			{
				SpriteText o = header.GetComponent<SpriteText>();
				if(o!=null)
				{
					// Assigning the text back to itself before CalcSize makes the size be measured
					// from the current text.
					o.Text = o.Text;
					o.CalcSize();
					o.transform.localPosition = new Vector3(0, cur_y, 0);
					float h = o.TopLeft.y - o.BottomRight.y;
					h *= o.transform.localScale.y;
					cur_y -= h;
				}
				
				UIButton b = header.GetComponent<UIButton>();
				if(b!=null)
				{
					float h = b.height;
					h *= b.transform.localScale.y;
					// The button is positioned by its centre, so it drops half its height below
					// cur_y to keep its top edge there.
					b.transform.localPosition = new Vector3(0, cur_y - h/2, 0);
					cur_y -= (h + SPACING_Y);	
				}
			}
		}
		
		textPrefab.transform.parent = null;
		GetComponent<UIListItemContainer>().ScanChildren();
	}
}
