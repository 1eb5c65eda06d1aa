// The start of the game, doing the engine's part that Unity would: it loads the first scene (or the one named on the
// command line), runs the player loop at 60 frames a second of game time, and reads the player's and the device's
// actions as typed commands from standard input, one a line, until `quit` or the end of the input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : Scenes.First);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			string printed = Run(line);
			if (printed != "") Console.WriteLine(printed);
		}
		Engine.Quit();
	}

	/// <summary>Starts the engine on the GAME_DATA folder and loads the scene, as launching the app does. Unless
	/// http_proxy already points somewhere, the server stand-in starts here and http_proxy points the game at it.</summary>
	public static void Start(string scene)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")))
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs", "Server", "files"))) dir = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(dir));
			int port = WebServer.Start(0, Path.Combine(dir, "stubs", "Server", "files"));
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		}
		Engine.Reset();
		Engine.SceneLoader = Scenes.Load;
		Engine.ComponentServer = Scenes.Serve;
		Application.LoadLevel(scene);
		Engine.Frame();
		Engine.Frame();
	}

	/// <summary>Runs one command; what it prints comes back as text (empty for most).</summary>
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return "";
		string rest = line.Trim().Substring(words[0].Length).Trim();
		try
		{
			switch (words[0])
			{
				case "scene": Application.LoadLevel(rest); break;
				case "tap": Tap(words[1], words.Length > 2 ? words[2].Split(' ') : new string[0]); break;
				case "input": Input(words[1], words.Length > 2 ? words[2] : ""); break;
				case "mouse": Mouse(words[1], words.Length > 2 ? int.Parse(words[2]) : 1); break;
				case "pick": PlcrAndroidGalleryUtil.Pick(rest); break;
				case "wait": Engine.Run(float.Parse(rest)); return "";
				case "pause": Engine.Pause(true); break;
				case "resume": Engine.Pause(false); break;
				case "show": return Show();
				default: return "unknown command: " + words[0];
			}
		}
		catch (HostError e)
		{
			return e.Message;
		}
		Engine.Frame();
		return "";
	}

	class HostError : Exception
	{
		public HostError(string message) : base(message) { }
	}

	/// <summary>The live scripts of a class of the game, active ones first, each in the order they were made.</summary>
	static List<Component> Live(string className)
	{
		Type type = typeof(TitleSceneManager).Assembly.GetType(className);
		if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new HostError("no class " + className);
		List<Component> found = new List<Component>();
		foreach (bool active in new[] { true, false })
			foreach (GameObject go in Engine.Objects())
				foreach (Component c in go.GetComponents<Component>())
					if (type.IsInstanceOfType(c) && go.activeInHierarchy == active) found.Add(c);
		if (found.Count == 0) throw new HostError("no live " + className);
		return found;
	}

	static void Tap(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		if (dot < 0) throw new HostError("tap Class.Method");
		string[] named = target.Substring(0, dot).TrimEnd(']').Split('[');
		// Scripts made in the last frame start before the input reaches them, as in the engine.
		Engine.StartPending();
		Component c = Nth(named[0], named.Length > 1 ? int.Parse(named[1]) : 1);
		string name = target.Substring(dot + 1);
		foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
		{
			ParameterInfo[] ps = m.GetParameters();
			if (m.Name != name || ps.Length != args.Length) continue;
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				Type t = ps[i].ParameterType;
				try { values[i] = t.IsEnum ? Enum.Parse(t, args[i]) : Convert.ChangeType(args[i], t); }
				catch (Exception) { throw new HostError("bad argument " + args[i] + " for " + t.Name); }
			}
			try { m.Invoke(c, values); }
			catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
			return;
		}
		throw new HostError("no method " + target + " taking " + args.Length + " arguments");
	}

	static void Input(string target, string text)
	{
		int dot = target.LastIndexOf('.');
		if (dot < 0) throw new HostError("input Class.field TEXT");
		Component c = Live(target.Substring(0, dot))[0];
		FieldInfo f = c.GetType().GetField(target.Substring(dot + 1));
		UILabel label = f == null ? null : f.GetValue(c) as UILabel;
		if (label == null) throw new HostError("no label " + target);
		label.text = text;
	}

	static void Mouse(string className, int n)
	{
		Engine.StartPending();
		Component c = Nth(className, n);
		// A touch passes through an object whose collider is off.
		if (Array.Exists(c.GetComponents<Collider2D>(), k => !k.enabled)) throw new HostError(c.name + "'s collider is disabled");
		Engine.Call(c, "OnMouseDown");
	}

	/// <summary>The n-th live script of that class (from 1).</summary>
	static Component Nth(string className, int n)
	{
		List<Component> found = Live(className);
		if (n < 1 || n > found.Count) throw new HostError("only " + found.Count + " live " + className);
		return found[n - 1];
	}

	/// <summary>The scene's name, every active label's text by its object's name, and the open alert.</summary>
	public static string Show()
	{
		StringWriter o = new StringWriter();
		o.WriteLine("scene: " + Application.loadedLevelName);
		foreach (GameObject go in Engine.Objects())
		{
			UILabel[] labels = go.activeInHierarchy ? go.GetComponents<UILabel>() : new UILabel[0];
			UILabel label = labels.Length > 0 ? labels[0] : null;
			if (label != null && !string.IsNullOrEmpty(label.text)) o.WriteLine("  " + go.name + ": " + label.text.Replace("\n", "\\n"));
		}
		AlertViewControler alert = UnityEngine.Object.FindObjectOfType<AlertViewControler>();
		if (alert != null)
		{
			string buttons = alert.SingleFrame.activeSelf ? "[" + alert.SingleLabel.text + "]"
				: "[" + alert.MultiTrueLabel.text + "] [" + alert.MultiFalseLabel.text + "]";
			o.WriteLine("alert: " + alert.BodyLabel.text.Replace("\n", "\\n") + " " + buttons);
		}
		return o.ToString().TrimEnd();
	}
}
