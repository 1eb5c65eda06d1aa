// Stand-in for iTween: each call adds an iTween component to its target that waits "delay" seconds of game time, then
// moves, rotates, recolours or counts over "time" seconds with the easing (time 0 snaps), sends "onupdate" each frame
// (with the value, for ValueTo) and "oncomplete" (with "oncompleteparams") by SendMessage, and removes itself. Numbers
// may be given as int. A tween of the same kind that starts on an object stops the one already running there.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only five of iTween's ease types exist in this stub.
	/// </summary>
	public enum EaseType { easeOutExpo, easeInQuint, easeInOutCubic, easeInOutSine, easeOutBack }

	enum Kind { Move, Value, Color, Fade, Rotate }

	Kind kind;
	Hashtable args;
	float delay, time, elapsed, value;
	bool running;
	Vector3 fromV, toV;
	Quaternion fromQ;
	readonly List<Component> painted = new List<Component>();
	readonly List<Color> fromC = new List<Color>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// An odd number of arguments leaves the last one out of the table in this stub, whereas
		// iTween logs an error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, args); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		Launch(target, Kind.Fade, Hash("alpha", alpha, "time", time));
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.delay = tween.Number("delay", 0f);
		tween.time = tween.Number("time", 1f);
	}

	float Number(string key, float otherwise) { return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : otherwise; }
	bool IsLocal { get { return args["islocal"] is bool && (bool)args["islocal"]; } }

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed + 1e-4f < delay) return;
		if (!running) Begin();
		float p = time > 0 ? (elapsed - delay) / time : 1f;
		if (p > 1 - 1e-4f) p = 1;
		Apply(Ease(p));
		if (args.ContainsKey("onupdate")) Send("onupdate", "onupdatetarget", kind == Kind.Value ? (object)value : null);
		if (p < 1) return;
		enabled = false;
		Destroy(this);
		if (args.ContainsKey("oncomplete")) Send("oncomplete", "oncompletetarget", args["oncompleteparams"]);
	}

	void Begin()
	{
		running = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other == this || other.kind != kind || !other.running) continue;
			other.enabled = false;
			Destroy(other);
		}
		Transform t = transform;
		switch (kind)
		{
			case Kind.Move:
				fromV = IsLocal ? t.localPosition : t.position;
				toV = args["position"] is Vector3 ? (Vector3)args["position"] : fromV;
				toV = new Vector3(Number("x", toV.x), Number("y", toV.y), Number("z", toV.z));
				break;
			case Kind.Rotate:
				fromQ = t.localRotation;
				toV = new Vector3(Number("x", 0), Number("y", 0), Number("z", 0));
				break;
			case Kind.Value:
				fromV = new Vector3(Number("from", 0), 0, 0);
				toV = new Vector3(Number("to", 0), 0, 0);
				break;
			default:
				Collect(gameObject);
				break;
		}
	}

	// ColorTo and FadeTo act on every SpriteRenderer and UIWidget of the object and its children.
	void Collect(GameObject go)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			if (!(c is SpriteRenderer) && !(c is UIWidget)) continue;
			painted.Add(c);
			fromC.Add(c is SpriteRenderer ? ((SpriteRenderer)c).color : ((UIWidget)c).color);
		}
		foreach (Transform child in go.transform) Collect(child.gameObject);
	}

	void Apply(float e)
	{
		Vector3 v = fromV + (toV - fromV) * e;
		switch (kind)
		{
			case Kind.Move:
				if (IsLocal) transform.localPosition = v;
				else transform.position = v;
				break;
			case Kind.Rotate:
				Vector3 a = toV * e;
				transform.localRotation = Multiply(fromQ, Multiply(Multiply(Turn(a.y, 1), Turn(a.x, 0)), Turn(a.z, 2)));
				break;
			case Kind.Value:
				value = v.x;
				break;
			default:
				for (int i = 0; i < painted.Count; i++)
				{
					Color to = fromC[i];
					if (kind == Kind.Fade) to.a = Number("alpha", to.a);
					else to = (Color)args["color"];
					Color c = fromC[i];
					c = new Color(c.r + (to.r - c.r) * e, c.g + (to.g - c.g) * e, c.b + (to.b - c.b) * e, c.a + (to.a - c.a) * e);
					if (painted[i] is SpriteRenderer) ((SpriteRenderer)painted[i]).color = c;
					else ((UIWidget)painted[i]).color = c;
				}
				break;
		}
	}

	void Send(string key, string targetKey, object param)
	{
		GameObject target = args[targetKey] as GameObject ?? gameObject;
		if (target != null) target.SendMessage((string)args[key], param);
	}

	float Ease(float t)
	{
		// An easetype given as a string falls back to easeOutExpo in this stub, whereas iTween
		// also accepts the type's name as a string.
		EaseType ease = args["easetype"] is EaseType ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		switch (ease)
		{
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)System.Math.Pow(2 - 2 * t, 3) / 2;
			case EaseType.easeInOutSine: return (1 - (float)System.Math.Cos(System.Math.PI * t)) / 2;
			case EaseType.easeOutBack: return 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1);
			default: return t >= 1 ? 1 : 1 - (float)System.Math.Pow(2, -10 * t);
		}
	}

	// A turn of that many degrees about the x (0), y (1) or z (2) axis.
	static Quaternion Turn(float degrees, int axis)
	{
		double half = degrees * System.Math.PI / 360;
		Quaternion q = new Quaternion { w = (float)System.Math.Cos(half) };
		float s = (float)System.Math.Sin(half);
		if (axis == 0) q.x = s;
		else if (axis == 1) q.y = s;
		else q.z = s;
		return q;
	}

	static Quaternion Multiply(Quaternion a, Quaternion b)
	{
		return new Quaternion
		{
			w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
			x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		};
	}
}
