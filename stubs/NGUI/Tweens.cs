// Stand-in for NGUI 3.x: the tweeners. A tweener moves its factor from 0 to 1 (or back) over `duration` seconds of
// game time in Update and applies from..to at that factor to its GameObject: TweenAlpha to the UIWidget/UIPanel alpha,
// TweenPosition to localPosition, TweenScale to localScale, TweenColor to the widget colour. A Once tweener turns
// itself off at the end; PingPong goes back and forth. Tweeners start off; Begin, Play*, or enabled = true start them.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseOut }
	public enum Style { Once, PingPong }

	public Method method;
	public Style style;
	public float duration = 1f;
	float factor;
	int direction = 1;

	// A scene's tweener waits to be started (the scenes here carry no from/to for it to play with).
	protected UITweener() { enabled = false; }

	protected abstract void Apply(float t);

	void Sample() { Apply(method == Method.EaseOut ? (float)System.Math.Sin(factor * System.Math.PI / 2) : factor); }

	void Update()
	{
		factor += direction * (duration > 0 ? Time.deltaTime / duration : 1f);
		if (style == Style.PingPong && (factor > 1 || factor < 0))
		{
			factor = factor > 1 ? 2 - factor : -factor;
			direction = -direction;
		}
		factor = Mathf.Clamp01(factor);
		Sample();
		if (style == Style.Once && factor == (direction > 0 ? 1 : 0)) enabled = false;
	}

	public void Play() { PlayForward(); }
	public void PlayForward() { direction = 1; enabled = true; }
	public void PlayReverse() { direction = -1; enabled = true; }

	/// <summary>Back to the start of the current direction, applied at once.</summary>
	public void ResetToBeginning()
	{
		factor = direction > 0 ? 0 : 1;
		Sample();
	}

	/// <summary>Nothing is ever added to onFinished, so there is nothing to remove.</summary>
	public void RemoveOnFinished(EventDelegate del) { }

	/// <summary>The tweener of that type on the object (added when missing), playing forward once from the start.</summary>
	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>() ?? go.AddComponent<T>();
		tw.style = Style.Once;
		tw.duration = duration;
		tw.factor = 0;
		tw.direction = 1;
		return tw;
	}

	/// <summary>Plays over the duration, or applies the end value at once when the duration is 0 or less.</summary>
	protected void Launch()
	{
		if (duration > 0)
		{
			enabled = true;
			return;
		}
		factor = 1;
		Sample();
		enabled = false;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	float own = 1f;

	float Current
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : own; }
		set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; else own = value; }
	}

	protected override void Apply(float t) { Current = Mathf.Lerp(from, to, t); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = Prepare<TweenAlpha>(go, duration);
		tw.from = tw.Current;
		tw.to = alpha;
		tw.Launch();
		return tw;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void Apply(float t) { value = Vector3.Lerp(from, to, t); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tw = Prepare<TweenPosition>(go, duration);
		tw.from = tw.value;
		tw.to = pos;
		tw.Launch();
		return tw;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void Apply(float t) { transform.localScale = Vector3.Lerp(from, to, t); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Prepare<TweenScale>(go, duration);
		tw.from = go.transform.localScale;
		tw.to = scale;
		tw.Launch();
		return tw;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	Color own = Color.white;

	Color Current
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : own; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; else own = value; }
	}

	protected override void Apply(float t) { Current = Color.Lerp(from, to, t); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tw = Prepare<TweenColor>(go, duration);
		tw.from = tw.Current;
		tw.to = color;
		tw.Launch();
		return tw;
	}
}

/// <summary>A callback for a tweener's onFinished list (only constructed by the game, never called).</summary>
public class EventDelegate
{
	public delegate void Callback();
	public EventDelegate(Callback call) { }
}
