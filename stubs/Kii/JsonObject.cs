// Stand-in (a small working replacement) for JsonOrg.JsonObject of the Kii Cloud SDK: the JSON object held in a field
// of a KiiObject (as kept in kii.json in the GAME_DATA folder), read through Has, GetString and GetInt.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JsonOrg
{
	public class JsonObject
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal JsonObject() { }

		public bool Has(string key) { return values.ContainsKey(key); }
		public string GetString(string key) { return Convert.ToString(Get(key), CultureInfo.InvariantCulture); }
		public int GetInt(string key) { return Convert.ToInt32(Get(key), CultureInfo.InvariantCulture); }

		object Get(string key)
		{
			object value;
			if (!values.TryGetValue(key, out value)) throw new KeyNotFoundException("JsonObject: no key \"" + key + "\"");
			return value;
		}
	}
}
