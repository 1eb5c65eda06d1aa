// Stand-in for the Unity 4 engine (UnityEngine): the built-in components the scripts touch (Animator, renderers,
// particles, colliders, the camera), the debug GUI, the device's vibration and the Java bridge. Nothing is drawn:
// they keep the values the scripts set. The Animator records its parameters and prints the triggers and bools it is
// set; the methods its clips would call at their end are called by the host's `tap` command.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1f;

		public void SetTrigger(string name) { parameters[name] = true; Console.WriteLine("[animator] " + gameObject.name + " " + name); }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
			if (value) Console.WriteLine("[animator] " + gameObject.name + " " + name);
		}
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
	}

	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size;
		public Vector3 center;
	}

	public class Collider2D : Behaviour { }

	public class CircleCollider2D : Collider2D { }

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
		/// <summary>The screen is taken as a 2 x 2 world square centred on the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return new Vector3(transform.position.x + position.x * 2 - 1, transform.position.y + position.y * 2 - 1, position.z);
		}
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
	}

	public static class Handheld
	{
		public static void Vibrate() { Console.WriteLine("[vibrate]"); }
	}

	public delegate void AndroidJavaRunnable();

	/// <summary>The bridge to the device's Java classes: there is no device, so calls do nothing.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
		static T Answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Only the namespace is used (a using in ContentsUnlockedSceneManager).</summary>
	public enum TimeScope { Today, Week, AllTime }
}
