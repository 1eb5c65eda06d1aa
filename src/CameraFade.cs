/*
 * Waits for a delay, then for a duration, and calls a callback once, all through one component
 * that is made on first use. A new call restarts the timing and replaces the pending callback.
 */
using UnityEngine;
using System;

/// <summary>
/// 画面全体を指定色でフェードさせ、終わったらコールバックを呼ぶ
/// </summary>
public class CameraFade : MonoBehaviour
{
	static CameraFade instance;

	float duration;
	float delayLeft;
	float elapsed;
	Action onFinish;

	/// <summary>
	/// fadeDelay秒待ってからfadeDuration秒かけてフェードし、終わったらonFadeFinishを呼ぶ
	/// </summary>
	public static void StartAlphaFade (Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay, Action onFadeFinish)
	{
		if (instance == null) {
			instance = new GameObject ("CameraFade").AddComponent<CameraFade> ();
		}
		// Each call resets the timers, so a second call made before the first finishes drops the
		// first callback.
		instance.duration = fadeDuration;
		instance.delayLeft = fadeDelay;
		instance.elapsed = 0f;
		instance.onFinish = onFadeFinish;
		instance.enabled = true;
	}

	void Update ()
	{
		// The frame that ends the delay adds nothing to elapsed.
		if (delayLeft > 0f) {
			delayLeft -= Time.deltaTime;
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed < duration) {
			return;
		}
		enabled = false;
		// Clearing onFinish before the call means that a callback which starts a new fade does not
		// have its new callback erased.
		Action callback = onFinish;
		onFinish = null;
		if (callback != null) {
			callback ();
		}
	}
}
