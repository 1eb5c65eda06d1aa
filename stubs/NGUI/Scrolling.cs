// Stand-in for NGUI 3.x: scroll views and the spring that moves them, centring on a child, and NGUITools. Nothing is
// dragged by a finger; SpringPanel moves a panel's localPosition toward its target each frame of game time and lands
// exactly on it.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	Vector3 start;

	void Awake() { start = transform.localPosition; }

	/// <summary>Stops any spring and puts the view back where it started.</summary>
	public void ResetPosition()
	{
		SpringPanel spring = GetComponent<SpringPanel>();
		if (spring != null) spring.enabled = false;
		transform.localPosition = start;
	}
}

public class SpringPanel : MonoBehaviour
{
	Vector3 target;
	float strength;

	/// <summary>Starts (or retargets) the spring on that object; it closes a share of the distance every frame,
	/// growing with strength, and snaps onto the target once within 0.1.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
		spring.target = pos;
		spring.strength = strength;
		spring.enabled = true;
		return spring;
	}

	void Update()
	{
		Vector3 now = transform.localPosition;
		Vector3 next = now + (target - now) * (1f - (float)System.Math.Exp(-strength * Time.deltaTime));
		if ((next - target).sqrMagnitude < 0.01f)
		{
			next = target;
			enabled = false;
		}
		transform.localPosition = next;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	GameObject centered;

	public GameObject centeredObject { get { return centered; } }

	/// <summary>Springs the enclosing panel so that the child sits at the panel's resting origin.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		centered = target.gameObject;
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel != null) SpringPanel.Begin(panel.cachedGameObject, panel.transform.position - target.position, 8f);
	}
}

public class UICenterOnClick : MonoBehaviour
{
	public bool IsEnable = true;
}

public class UIDragObject : MonoBehaviour { }

public static class NGUITools
{
	/// <summary>A copy of the prefab (tag, components, Awake/OnEnable) under the parent, with a reset local transform.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		if (parent != null)
		{
			t.SetParentKeepLocal(parent.transform);
			go.layer = parent.layer;
		}
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return go;
	}

	/// <summary>The component of that type on the object or its nearest parent.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			T found = t.gameObject.GetComponent<T>();
			if (found != null) return found;
		}
		return null;
	}
}
