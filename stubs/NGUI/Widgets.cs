// Stand-in for NGUI 3.x: the widgets, panels and controls the game's scripts touch. Nothing is drawn; each keeps the
// values the scripts set (text, colour, alpha, depth, fill, size), clamping where NGUI clamps (fillAmount, progress
// value, panel alpha). TypewriterEffect types its label's text in game time at a fixed rate.
using UnityEngine;

/// <summary>What TweenAlpha fades: a widget or a panel.</summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	Color tint = Color.white;
	public int depth;

	public Color color { get { return tint; } set { tint = value; } }
	public override float alpha { get { return tint.a; } set { tint.a = value; } }
}

public class UILabel : UIWidget
{
	string content = "";
	int width = 100, height = 100;
	public int fontSize = 16;
	public bool autoResizeBoxCollider;

	public string text { get { return content; } set { content = value ?? ""; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
		if (!autoResizeBoxCollider) return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null) box.size = new Vector3(w, h, 0);
	}

	/// <summary>Sizes the label to its text: fontSize per character of the longest line and per line.</summary>
	public void AssumeNaturalSize()
	{
		string[] lines = content.Split('\n');
		int longest = 0;
		foreach (string line in lines) if (line.Length > longest) longest = line.Length;
		SetDimensions(longest * fontSize, lines.Length * fontSize);
	}
}

public class UISprite : UIWidget { }

public class UI2DSprite : UIWidget
{
	float fill = 1f;
	public Sprite sprite2D;

	public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
}

public class UIPanel : UIRect
{
	float panelAlpha = 1f;
	public int depth;

	public override float alpha { get { return panelAlpha; } set { panelAlpha = Mathf.Clamp01(value); } }
	public GameObject cachedGameObject { get { return gameObject; } }
}

public class UIRoot : MonoBehaviour
{
	/// <summary>The scenes' design height (the game computes its layout from 1136).</summary>
	public int manualHeight = 1136;
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white, hover = Color.white, pressed = Color.white;

	/// <summary>Enabled and touchable: turning it off disables the button's collider (or the button without one).</summary>
	public bool isEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return enabled && (c == null || c.enabled);
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	float current = 1f;
	public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar { }

/// <summary>Types the UILabel on its GameObject: when the label's text is set, it shows from empty and grows by a
/// fixed number of characters a second of game time until the whole text shows.</summary>
public class TypewriterEffect : MonoBehaviour
{
	const float CharsPerSecond = 20f;
	string full = "", written;
	float typed;

	UILabel Label { get { return GetComponent<UILabel>(); } }

	// A text that differs from what the typewriter last wrote was set by the game: type it from the start.
	void Sync()
	{
		UILabel label = Label;
		if (label == null || label.text == written) return;
		full = label.text;
		typed = 0;
		written = null;
	}

	void Write()
	{
		if (typed > full.Length) typed = full.Length;
		written = full.Substring(0, (int)typed);
		Label.text = written;
	}

	void Update()
	{
		Sync();
		if (Label == null || written == full) return;
		typed += CharsPerSecond * Time.deltaTime;
		Write();
	}

	public bool isFullText()
	{
		Sync();
		return typed >= full.Length;
	}

	public void ShowFullText()
	{
		Sync();
		if (Label == null) return;
		typed = full.Length;
		Write();
	}

	/// <summary>Types the label's next text from the start, even if it equals the last one.</summary>
	public void Reset()
	{
		written = null;
		typed = 0;
	}
}
