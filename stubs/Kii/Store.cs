// Stand-in (a small working replacement) for the Kii Cloud SDK: its store. Users and bucket objects are kept in one
// JSON file, kii.json in the GAME_DATA folder (UnityEngine.Application.persistentDataPath), or in the KII_DATA folder
// when that is set (one cloud for several devices, each a GAME_DATA folder), written after every change:
// { "users": { "<name>": { "id", "password", "fields": {..} } },
//   "buckets": { "<bucket>": { "<object id>": { "fields": {..}, "bodyType", "body" (base64) } } } }
// Field values are JSON numbers, strings, booleans and objects; a System.Uri is kept as its string. Without network
// (GAME_NETWORK=none, see Application.internetReachability) every call ends with a WebException through its callback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
	internal class KiiUserRecord
	{
		public string Id { get; set; }
		public string Password { get; set; }
		public Dictionary<string, JsonElement> Fields { get; set; } = new Dictionary<string, JsonElement>();
	}

	internal class KiiObjectRecord
	{
		public Dictionary<string, JsonElement> Fields { get; set; } = new Dictionary<string, JsonElement>();
		public string BodyType { get; set; }
		public string Body { get; set; }
	}

	internal class KiiData
	{
		public Dictionary<string, KiiUserRecord> Users { get; set; } = new Dictionary<string, KiiUserRecord>();
		public Dictionary<string, Dictionary<string, KiiObjectRecord>> Buckets { get; set; } = new Dictionary<string, Dictionary<string, KiiObjectRecord>>();
	}

	internal static class KiiStore
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
		static KiiData data;
		static string file;
		static DateTime stamp;

		// Read at first use and when the file changes; a new folder also logs the current user out.
		internal static KiiData Load()
		{
			string dir = Environment.GetEnvironmentVariable("KII_DATA");
			string path = Path.Combine(string.IsNullOrEmpty(dir) ? UnityEngine.Application.persistentDataPath : dir, "kii.json");
			if (path != file)
			{
				file = path;
				data = null;
				KiiUser.current = null;
			}
			DateTime time = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
			if (data == null || time != stamp)
			{
				data = File.Exists(file) ? JsonSerializer.Deserialize<KiiData>(File.ReadAllText(file), options) : new KiiData();
				stamp = time;
			}
			return data;
		}

		internal static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(data, options));
			File.Move(file + ".tmp", file, true);
			stamp = File.GetLastWriteTimeUtc(file);
		}

		internal static T Try<T>(Func<T> work, out Exception error)
		{
			error = null;
			try
			{
				if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) throw new WebException("Kii: no network");
				return work();
			}
			catch (Exception e) { error = e; return default(T); }
		}

		internal static object Field(Dictionary<string, object> fields, string key)
		{
			object value;
			return key != null && fields.TryGetValue(key, out value) ? value : null;
		}

		internal static object Get(Dictionary<string, object> fields, string key)
		{
			object value;
			if (!fields.TryGetValue(key, out value)) throw new KeyNotFoundException("Kii: no field \"" + key + "\"");
			return value;
		}

		internal static bool IsNumber(object value)
		{
			TypeCode type = Convert.GetTypeCode(value);
			return type >= TypeCode.SByte && type <= TypeCode.Decimal;
		}

		// A value as it is kept: int, long, double, bool, string, JsonObject or null.
		internal static object Normalize(object value)
		{
			if (value == null || value is string || value is bool || value is int || value is long || value is double || value is JsonObject) return value;
			if (value is Uri) return value.ToString();
			if (value is IDictionary)
			{
				JsonObject json = new JsonObject();
				foreach (DictionaryEntry entry in (IDictionary)value) json.values[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Normalize(entry.Value);
				return json;
			}
			if (IsNumber(value)) return Convert.GetTypeCode(value) <= TypeCode.Int64 ? (object)Convert.ToInt64(value) : Convert.ToDouble(value);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		internal static Dictionary<string, JsonElement> ToRecord(Dictionary<string, object> fields)
		{
			Dictionary<string, JsonElement> record = new Dictionary<string, JsonElement>();
			foreach (KeyValuePair<string, object> p in fields) record[p.Key] = JsonSerializer.SerializeToElement(Plain(p.Value));
			return record;
		}

		internal static Dictionary<string, object> FromRecord(Dictionary<string, JsonElement> record)
		{
			Dictionary<string, object> fields = new Dictionary<string, object>();
			foreach (KeyValuePair<string, JsonElement> p in record) fields[p.Key] = FromJson(p.Value);
			return fields;
		}

		static object Plain(object value)
		{
			JsonObject json = value as JsonObject;
			if (json == null) return value;
			Dictionary<string, object> plain = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> p in json.values) plain[p.Key] = Plain(p.Value);
			return plain;
		}

		static object FromJson(JsonElement element)
		{
			int i;
			long l;
			switch (element.ValueKind)
			{
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number: return element.TryGetInt32(out i) ? i : element.TryGetInt64(out l) ? (object)l : element.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Null: return null;
				case JsonValueKind.Object:
					JsonObject json = new JsonObject();
					foreach (JsonProperty p in element.EnumerateObject()) json.values[p.Name] = FromJson(p.Value);
					return json;
				default: return element.GetRawText();
			}
		}
	}
}
