// Stand-in for the Unity 4 engine (UnityEngine): time, random numbers, the log, PlayerPrefs, Application and
// Resources. Settings: GAME_DATA is the folder behind Application.persistentDataPath (PlayerPrefs are kept there in
// PlayerPrefs.json); GAME_NETWORK=none makes Application.internetReachability answer NotReachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float time { get { return (float)Engine.now; } }
		internal static void Set(int frame, float delta, float scale)
		{
			frameCount = frame;
			deltaTime = delta;
			timeScale = scale;
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random();
		public static int seed { set { generator = new System.Random(value); } }
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		/// <summary>
		/// The result can equal min but never max, unlike Unity, whose float Range may also return
		/// max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get; internal set; } = "";

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
				path = Path.GetFullPath(path).TrimEnd('/');
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string temporaryCachePath
		{
			get
			{
				string path = persistentDataPath + "-cache";
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static NetworkReachability internetReachability
		{
			get
			{
				return Environment.GetEnvironmentVariable("GAME_NETWORK") == "none"
					? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		/// <summary>
		/// Only prints the address, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
	}

	/// <summary>PlayerPrefs kept as JSON in the GAME_DATA folder, written on Save and on quit.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string file;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Reload();
				return values;
			}
		}

		internal static void Reload()
		{
			file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			values = new Dictionary<string, object>();
			if (!File.Exists(file)) return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				foreach (JsonProperty p in doc.RootElement.GetProperty("ints").EnumerateObject()) values[p.Name] = p.Value.GetInt32();
				foreach (JsonProperty p in doc.RootElement.GetProperty("floats").EnumerateObject()) values[p.Name] = p.Value.GetSingle();
				foreach (JsonProperty p in doc.RootElement.GetProperty("strings").EnumerateObject()) values[p.Name] = p.Value.GetString();
			}
		}

		public static void Save()
		{
			Dictionary<string, Dictionary<string, object>> kinds = new Dictionary<string, Dictionary<string, object>>
			{
				{ "ints", new Dictionary<string, object>() },
				{ "floats", new Dictionary<string, object>() },
				{ "strings", new Dictionary<string, object>() },
			};
			foreach (KeyValuePair<string, object> p in Values)
				kinds[p.Value is int ? "ints" : p.Value is float ? "floats" : "strings"][p.Key] = p.Value;
			File.WriteAllText(file, JsonSerializer.Serialize(kinds));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] content;
		public TextAsset(string name, byte[] content) { this.name = name; this.content = content; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(content); } }
		public byte[] bytes { get { return content; } }
	}

	/// <summary>Data comes from the Resources folder beside the program (the game's src/Resources); art and sound are
	/// blank placeholders.</summary>
	public static class Resources
	{
		/// <summary>
		/// Without a type this loads a TextAsset, unlike Unity, which loads an asset of any type.
		/// </summary>
		public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string name = Path.GetFileName(path);
			// Sprites, clips and prefabs are made fresh for any path and are never null, unlike
			// Unity, which gives null when no asset lies at the path.
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero, name);
			if (type == typeof(AudioClip)) return AudioClip.Create(name, AudioClip.PlaceholderSamples, 1, AudioClip.Frequency, false, false);
			if (type == typeof(GameObject))
			{
				GameObject art = Engine.NewPrefab(name);
				art.AddComponent<SpriteRenderer>();
				art.AddComponent<Animator>();
				return art;
			}
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, name + ".*"))
				return new TextAsset(name, File.ReadAllBytes(file));
			return null;
		}
		/// <summary>
		/// Does nothing here, unlike Unity, which frees assets that nothing refers to.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
