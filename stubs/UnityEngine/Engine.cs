// Stand-in for the Unity 4 engine (UnityEngine): the player loop. Not a Unity class: it is what the host program
// calls to run frames of 60 a second of game time (Awake/OnEnable, Start before the first Update, Update, Invoke,
// coroutines, Destroy at the end of the frame), to hand Application.LoadLevel to its scene loader, and to send the
// application's pause and quit messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>Builds the scene of that name; Application.LoadLevel hands it over at the end of the frame.</summary>
		public static Action<string> SceneLoader;
		/// <summary>Gives an object that the host built for a scene the component the code asks of it, as the scene file's
		/// object would carry it.</summary>
		public static Func<GameObject, Type, Component> ComponentServer;
		/// <summary>Exceptions thrown by the game's scripts: logged, and the frame goes on, as in Unity.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		class Scheduled
		{
			public MonoBehaviour behaviour;
			public string method;
			public Object target;
			public double at;
			public int frame;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Scheduled> invokes = new List<Scheduled>();
		static readonly List<Scheduled> destroys = new List<Scheduled>();
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLevel;
		static bool building;
		internal static double now;
		internal static double realNow;

		/// <summary>Ends every object, coroutine and timer and starts the clock and PlayerPrefs again from GAME_DATA.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && (object)go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			started.Clear();
			Exceptions.Clear();
			pendingLevel = null;
			now = 0;
			realNow = 0;
			Time.Set(0, 0, 1f);
			PlayerPrefs.Reload();
		}

		/// <summary>Runs the build, then wakes every object it made, as a loaded scene does.</summary>
		public static void BuildScene(Action build)
		{
			building = true;
			try { build(); }
			finally { building = false; }
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) Awaken(go);
		}

		/// <summary>An object outside the scene, as a prefab asset is: it runs nothing until instantiated.</summary>
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

		/// <summary>Marks an object the host built for a scene: GetComponent on it goes to the ComponentServer.</summary>
		public static void Serve(GameObject go) { go.served = true; }
		public static bool IsPrefab(GameObject go) { return go.isPrefab; }

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Frame()
		{
			Time.Set(Time.frameCount + 1, FrameTime * Time.timeScale, Time.timeScale);
			now += Time.deltaTime;
			realNow += FrameTime;
			List<MonoBehaviour> behaviours = StartPending();
			foreach (MonoBehaviour b in behaviours) if (started.Contains(b) && Runs(b)) Call(b, "Update");
			foreach (Scheduled s in invokes.ToArray())
			{
				if (s.frame >= Time.frameCount || s.at > now + 1e-6) continue;
				invokes.Remove(s);
				if (s.behaviour.destroyed) continue;
				MethodInfo m = FindMethod(s.behaviour.GetType(), s.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + s.behaviour.GetType().Name + "." + s.method + " couldn't be called.");
				else Invoke(s.behaviour, m, null);
			}
			foreach (Coroutine c in coroutines.ToArray()) if (Ready(c)) Step(c);
			foreach (Scheduled s in destroys.ToArray())
			{
				if (s.at > now + 1e-6) continue;
				destroys.Remove(s);
				if (!s.target.destroyed) DestroyNow(s.target);
			}
			if (pendingLevel != null) LoadPending();
		}

		/// <summary>Runs Start on the live scripts that have not started, as the engine does before a frame's input; returns
		/// the live scripts it went through.</summary>
		public static List<MonoBehaviour> StartPending()
		{
			List<MonoBehaviour> behaviours = LiveBehaviours();
			foreach (MonoBehaviour b in behaviours)
			{
				if (started.Contains(b) || !Runs(b)) continue;
				started.Add(b);
				object result = Call(b, "Start");
				if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, null);
			}
			return behaviours;
		}

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>The message Unity sends every live script, such as OnApplicationPause.</summary>
		public static void Broadcast(string message, object value)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
			{
				MethodInfo m = FindMethod(b.GetType(), message, value == null ? 0 : 1);
				if (m != null && b.gameObject.activeInHierarchy) Invoke(b, m, value == null ? null : new object[] { value });
			}
		}

		internal static void RequestLoad(string level) { pendingLevel = level; }

		static void LoadPending()
		{
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
			Application.loadedLevelName = level;
			Console.WriteLine("[scene] " + level);
			if (SceneLoader != null) SceneLoader(level);
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		/// <summary>The live objects of the scene, in the order they were made.</summary>
		public static IEnumerable<GameObject> Objects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Objects())
				foreach (Component c in go.Components) if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
			return list;
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.awakeDone && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void Awaken(Component c)
		{
			if (building || c.awakeDone || c.owner.isPrefab) return;
			c.awakeDone = true;
			if (!(c is MonoBehaviour)) return;
			Call(c, "Awake");
			if (((Behaviour)c).enabled && !c.destroyed) Call(c, "OnEnable");
		}

		internal static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.Components.ToArray()) Awaken(c);
			foreach (Transform child in go.transform) Awaken(child.gameObject);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (building) return;
			if (active)
			{
				foreach (Component c in go.Components.ToArray())
				{
					if (!c.awakeDone) Awaken(c);
					else if (c is MonoBehaviour && ((Behaviour)c).enabled) Call(c, "OnEnable");
				}
			}
			else
			{
				foreach (Component c in go.Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || !b.awakeDone) continue;
					if (b.enabled) Call(b, "OnDisable");
					b.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform) if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.gameObject.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { routine = routine, methodName = name, behaviour = b };
			b.coroutines.Add(c);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			if (c.stopped || c.behaviour.destroyed) { Finish(c); return false; }
			if (Time.frameCount < c.resumeFrame || c.resumeAt > now + 1e-6) return false;
			WWW www = c.waitFor as WWW;
			if (www != null && !www.isDone) return false;
			Coroutine inner = c.waitFor as Coroutine;
			return inner == null || !coroutines.Contains(inner);
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || c.stopped) { Finish(c); return; }
			object wait = c.routine.Current;
			c.waitFor = wait;
			c.resumeFrame = Time.frameCount + 1;
			c.resumeAt = 0;
			if (wait is WaitForSeconds) c.resumeAt = now + ((WaitForSeconds)wait).seconds;
		}

		static void Finish(Coroutine c)
		{
			coroutines.Remove(c);
			c.behaviour.coroutines.Remove(c);
		}

		internal static void ScheduleInvoke(MonoBehaviour b, string method, float time)
		{
			invokes.Add(new Scheduled { behaviour = b, method = method, at = now + time, frame = Time.frameCount });
		}

		internal static void CancelInvoke(MonoBehaviour b, string method)
		{
			invokes.RemoveAll(s => s.behaviour == b && s.method == method);
		}

		internal static void ScheduleDestroy(Object target, float t)
		{
			destroys.Add(new Scheduled { target = target, at = now + t });
		}

		internal static void DestroyNow(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null)
			{
				Component c = (Component)target;
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c.awakeDone && c is MonoBehaviour) Call(c, "OnDestroy");
				c.destroyed = true;
				c.owner.RemoveComponent(c);
				return;
			}
			foreach (Transform child in go.transform) DestroyNow(child.gameObject);
			foreach (Component c in go.Components.ToArray())
			{
				if (c.awakeDone && c is MonoBehaviour && !c.destroyed) Call(c, "OnDestroy");
				c.destroyed = true;
				if (c is MonoBehaviour) started.Remove((MonoBehaviour)c);
			}
			go.destroyed = true;
			go.transform.SetParentKeepLocal(null);
			objects.Remove(go);
		}

		/// <summary>Calls a message method such as Start or OnMouseDown, whatever its visibility; null when it has none.</summary>
		public static object Call(Component target, string method)
		{
			MethodInfo m = FindMethod(target.GetType(), method, 0);
			return m == null ? null : Invoke(target, m, null);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return null;
		}

		static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			string key = type.FullName + "." + name + "/" + parameters;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters) { found = m; break; }
			methods[key] = found;
			return found;
		}
	}
}
