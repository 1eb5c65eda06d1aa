/*
 * Plays background music and sound effects through one looping AudioSource on an object that is
 * made on first use and kept across scene loads. play swaps the clip at full volume, stop sets up
 * a fade that Update carries out frame by frame, and stopImmediate cuts the music at once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// BGMとSEの再生。BGMは一つのAudioSourceで鳴らし、シーンをまたいで残す
/// </summary>
public class MusicManager : MonoBehaviour
{
	static MusicManager instance;

	AudioSource bgmSource;
	float fadeTime;
	float fadeLeft;

	static MusicManager Instance
	{
		get
		{
			// The first access builds the object, marks it to survive loads and adds the looping
			// source; later calls reuse it.
			if (instance == null) {
				GameObject go = new GameObject ("MusicManager");
				DontDestroyOnLoad (go);
				instance = go.AddComponent<MusicManager> ();
				instance.bgmSource = go.AddComponent<AudioSource> ();
				instance.bgmSource.loop = true;
			}
			return instance;
		}
	}

	/// <summary>
	/// BGMを差し替えて鳴らす。pathはResourcesのパス（拡張子なし）
	/// </summary>
	public static void play (string path, float a = 0f, float b = 0f)
	{
		AudioSource source = getAudioSource ();
		// Cancelling any pending fade and resetting the volume keeps an earlier fade from muting
		// or stopping the new track.
		Instance.fadeLeft = 0f;
		source.Stop ();
		source.clip = Resources.Load<AudioClip> (path);
		source.volume = 1f;
		source.Play ();
	}

	/// <summary>
	/// BGMを止めずにSEを鳴らす
	/// </summary>
	public static void playOneShot (string path, float a = 0f, float b = 0f)
	{
		playOneShot (Resources.Load<AudioClip> (path), a, b);
	}

	public static void playOneShot (AudioClip clip, float a = 0f, float b = 0f)
	{
		if (clip != null) {
			getAudioSource ().PlayOneShot (clip);
		}
	}

	/// <summary>
	/// BGMをfadeTime秒でフェードアウトして止める
	/// </summary>
	public static void stop (float fadeTime = 0f)
	{
		// A zero or negative time stops the music at once instead of being used as a divisor in
		// Update.
		if (fadeTime <= 0f) {
			stopImmediate ();
			return;
		}
		Instance.fadeTime = fadeTime;
		Instance.fadeLeft = fadeTime;
	}

	public static void stopImmediate ()
	{
		Instance.fadeLeft = 0f;
		getAudioSource ().Stop ();
	}

	public static AudioSource getAudioSource ()
	{
		return Instance.bgmSource;
	}

	void Update ()
	{
		if (fadeLeft <= 0f) {
			return;
		}
		fadeLeft -= Time.deltaTime;
		// Volume falls linearly: with fadeTime 2, after 0.5 seconds fadeLeft is 1.5 and the volume
		// is 0.75.
		bgmSource.volume = Mathf.Clamp01 (fadeLeft / fadeTime);
		if (fadeLeft <= 0f) {
			bgmSource.Stop ();
		}
	}
}
