// Stands in for the Boomlagoon.JSON plug-in: a JSON array, parsed from text (null on bad input),
// indexed, enumerated, grown with Add, shrunk with Remove and written back with ToString.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
	public class JSONArray : IEnumerable<JSONValue>
	{
		private readonly List<JSONValue> values = new List<JSONValue>();

		/// <summary>
		/// Null when the text is not one JSON array.
		/// </summary>
		public static JSONArray Parse(string text)
		{
			JSONValue value = JSONParser.Parse(text);
			return value != null && value.Type == JSONValueType.Array ? value.Array : null;
		}

		public JSONValue this[int index]
		{
			get { return values[index]; }
		}

		public int Length
		{
			get { return values.Count; }
		}

		public void Add(JSONValue value)
		{
			values.Add(value);
		}

		public void Remove(int index)
		{
			values.RemoveAt(index);
		}

		public IEnumerator<JSONValue> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < values.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				sb.Append(values[i].ToString());
			}
			return sb.Append(']').ToString();
		}
	}
}
