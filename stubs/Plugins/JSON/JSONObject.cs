// Stands in for the Boomlagoon.JSON plug-in: a JSON object, parsed from text (null on bad input),
// read with typed getters, built with Add and written back with ToString.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		/// <summary>
		/// Null when the text is not one JSON object.
		/// </summary>
		public static JSONObject Parse(string text)
		{
			JSONValue value = JSONParser.Parse(text);
			return value != null && value.Type == JSONValueType.Object ? value.Obj : null;
		}

		/// <summary>
		/// A key added again replaces its value.
		/// </summary>
		public void Add(string key, JSONValue value)
		{
			values[key] = value;
		}

		/// <summary>
		/// Null when the key is missing.
		/// </summary>
		public JSONValue GetValue(string key)
		{
			JSONValue value;
			values.TryGetValue(key, out value);
			return value;
		}

		public string GetString(string key)
		{
			JSONValue value = GetValue(key);
			return value == null ? null : value.Str;
		}

		public double GetNumber(string key)
		{
			JSONValue value = GetValue(key);
			return value == null ? 0.0 : value.Number;
		}

		public bool GetBoolean(string key)
		{
			JSONValue value = GetValue(key);
			return value != null && value.Boolean;
		}

		public JSONObject GetObject(string key)
		{
			JSONValue value = GetValue(key);
			return value == null ? null : value.Obj;
		}

		public JSONArray GetArray(string key)
		{
			JSONValue value = GetValue(key);
			return value == null ? null : value.Array;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			foreach (KeyValuePair<string, JSONValue> pair in values)
			{
				if (sb.Length > 1)
					sb.Append(',');
				sb.Append(JSONValue.Quote(pair.Key)).Append(':').Append(pair.Value.ToString());
			}
			return sb.Append('}').ToString();
		}
	}
}
