/*
 * Runs the dubbing screen: one cell for each player line in the episode's recording list,
 * microphone recording into one WAV per line, playback of a single recorded line, and playback of
 * the whole scene. recClip and playCell mark what is in progress, and Update drives their timers
 * and progress bars. In the saved playback mode, the name, the icon and the player voices come
 * from downloaded files instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// アフレコ（セリフ収録）シーンの管理
/// </summary>
public class StoryWordsRecSceneManager : MonoBehaviour
{
	/// <summary>
	/// 1-based episode number, which the upload view also reads.
	/// </summary>
	public static int epIndex = 1;

	// 1セリフの最長録音秒数・マイクの周波数・セルの間隔
	const int REC_MAX_TIME = 10;
	const int REC_FREQUENCY = 44100;
	const float CELL_HEIGHT = 200f;

	public AlertViewControler AlertView;
	public AfurekoPanel afurekoPanel;
	public string FavUserName;
	public Sprite FavIcon;
	public bool isScenePlaying;

	/// <summary>
	/// セルを並べる親とセルのプレハブ
	/// </summary>
	public GameObject ScrollView;
	public GameObject UserCellPref;

	/// <summary>
	/// 録音ボタン
	/// </summary>
	public GameObject RecBtn;

	public bool IsFavPlay { get; set; }

	List<StoryWordsRecSceneUserCell> cells = new List<StoryWordsRecSceneUserCell> ();
	StoryWordsRecSceneUserCell recCell;		// 収録モードのセル
	StoryWordsRecSceneUserCell playCell;	// 自分の声を再生中のセル
	AudioClip recClip;						// 録音中のマイクのクリップ

	void Start ()
	{
		//アフレコ再生モードの保存値
		Dictionary<int, bool> afrecChange = SaveDataManager.LoadDictionaryValueWithKey<int, bool> ("afureko_change");
		// Playback mode is saved per episode under the key epIndex - 1; a missing entry means
		// false.
		IsFavPlay = afrecChange.ContainsKey (epIndex - 1) && afrecChange [epIndex - 1];

		SetFooter ();
		SetList ();
	}

	void Update ()
	{
		if (recClip != null) {
			// Samples recorded so far divided by the rate give seconds: position 220500 is 5
			// seconds and fills half the bar.
			float t = (float)Microphone.GetPosition (null) / REC_FREQUENCY;
			recCell.RecTimeLabel.text = TimeText (t);
			recCell.ProgressBar.value = t / REC_MAX_TIME;
			// Recording stops itself at 10 seconds, inside the 11-second clip that
			// Microphone.Start sets aside.
			if (t >= REC_MAX_TIME) {
				StopRec ();
			}
		} else if (playCell != null) {
			if (audio.isPlaying) {
				playCell.RecTimeLabel.text = TimeText (audio.time);
				playCell.ProgressBar.value = audio.time / audio.clip.length;
			} else {
				// Playback that ends on its own resets the cell through StopVoice.
				StopVoice ();
			}
		}
	}

	static string TimeText (float t)
	{
		// Shows whole seconds within the minute and milliseconds: 3.25 gives "03:250".
		return string.Format ("{0:00}:{1:000}", Math.Floor (t % 60), (t % 1) * 1000);
	}

	/// <summary>
	/// 収録リストのプレイヤーのセリフごとにセルを作る
	/// </summary>
	public void SetList ()
	{
		// Stops any recording or playback before the cells they refer to are destroyed.
		RecordingModeReleaseAllCell ();
		foreach (StoryWordsRecSceneUserCell cell in cells) {
			Destroy (cell.gameObject);
		}
		cells.Clear ();

		//ダウンロードしたアフレコのユーザー名とアイコン
		if (IsFavPlay) {
			string dir = Application.temporaryCachePath + "/dl_rec/";
			if (File.Exists (dir + "uNameText_" + epIndex + ".txt")) {
				FavUserName = File.ReadAllText (dir + "uNameText_" + epIndex + ".txt", Encoding.UTF8);
			}
			if (File.Exists (dir + "uIconImage_" + epIndex + ".png")) {
				Texture2D tex = new Texture2D (2, 2);
				tex.LoadImage (File.ReadAllBytes (dir + "uIconImage_" + epIndex + ".png"));
				FavIcon = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
			}
		}

		int curtWord = 0;
		foreach (List<Dictionary<string, string>> part in PlistParser.ParseRecList (epIndex)) {
			foreach (Dictionary<string, string> line in part) {
				// Only lines whose word is "empty", the player's parts, get a cell; all other
				// lines are skipped.
				if (line ["word"] != "empty") {
					continue;
				}
				curtWord++;
				GameObject go = NGUITools.AddChild (ScrollView, UserCellPref);
				// Cells stack downward by CELL_HEIGHT, so the third player line sits at y -400.
				go.transform.localPosition = new Vector3 (0f, -CELL_HEIGHT * (curtWord - 1), 0f);
				StoryWordsRecSceneUserCell cell = go.GetComponent<StoryWordsRecSceneUserCell> ();
				cell.SetData (line ["file"], line ["reverb"], curtWord, IsFavPlay);
				cells.Add (cell);
			}
		}
	}

	/// <summary>
	/// 画面下のユーザー名表示（AfurekoPanelが持つ）
	/// </summary>
	public void SetFooter ()
	{
		afurekoPanel.SetFooter ();
	}

	/// <summary>
	/// セルをタップ：そのセルを収録モードにする
	/// </summary>
	public void RecMode (StoryWordsRecSceneUserCell cell)
	{
		// Stopping first saves any recording into the previous cell's file before recCell changes.
		StopRec ();
		StopVoice ();
		foreach (StoryWordsRecSceneUserCell c in cells) {
			if (c != cell) {
				c.RecModeRelease ();
			}
		}
		recCell = cell;
		RecRecBtnActive (true);
	}

	public void RecordingModeReleaseAllCell ()
	{
		StopRec ();
		StopVoice ();
		foreach (StoryWordsRecSceneUserCell cell in cells) {
			cell.RecModeRelease ();
		}
		recCell = null;
	}

	public void RecRecBtnActive (bool active)
	{
		RecBtn.SetActive (active);
	}

	/// <summary>
	/// 録音ボタン：録音開始、もう一度押すと停止して保存
	/// </summary>
	public void OnRecButton ()
	{
		if (recCell == null) {
			return;
		}
		// A second press while recording stops and saves.
		if (recClip != null) {
			StopRec ();
			return;
		}
		StopVoice ();
		recClip = Microphone.Start (null, false, REC_MAX_TIME + 1, REC_FREQUENCY);
	}

	// 録音を止めて user_rec/<file>.wav に書き出す
	void StopRec ()
	{
		if (recClip == null) {
			return;
		}
		// The buffer is sized to the samples captured so far, so the file holds only what was
		// recorded and not the whole 11-second clip.
		float[] data = new float[Microphone.GetPosition (null)];
		Microphone.End (null);
		recClip.GetData (data, 0);
		// Clearing recClip here ends the recording timer in Update.
		recClip = null;

		string dir = Application.persistentDataPath + "/user_rec";
		Directory.CreateDirectory (dir);
		using (BinaryWriter w = new BinaryWriter (File.Create (dir + "/" + recCell.fileName + ".wav"))) {
			w.Write (Encoding.ASCII.GetBytes ("RIFF"));
			// Header sizes for 16-bit mono: one second, or 44100 samples, gives 88200 data bytes
			// and a RIFF size of 88236.
			w.Write (36 + data.Length * 2);
			w.Write (Encoding.ASCII.GetBytes ("WAVEfmt "));
			w.Write (16);
			w.Write ((short)1);		// PCM
			w.Write ((short)1);		// モノラル
			w.Write (REC_FREQUENCY);
			// Byte rate and block align for one 2-byte channel.
			w.Write (REC_FREQUENCY * 2);
			w.Write ((short)2);
			w.Write ((short)16);
			w.Write (Encoding.ASCII.GetBytes ("data"));
			w.Write (data.Length * 2);
			foreach (float f in data) {
				// Samples are clamped to -1..1, then scaled to signed 16-bit.
				w.Write ((short)(Mathf.Clamp (f, -1f, 1f) * 32767));
			}
		}
		recCell.ProgressBar.value = 0f;
		//収録時間を表示し直す
		recCell.SetFavPanel (false);
	}

	/// <summary>
	/// セルの再生ボタン：自分の声を再生、再生中なら停止
	/// </summary>
	public void OnPlayUserVoice (StoryWordsRecSceneUserCell cell, AudioClip voice)
	{
		// Ignored while recording.
		if (recClip != null) {
			return;
		}
		// Tapping the cell that is already playing only stops it.
		bool isSame = playCell == cell;
		StopVoice ();
		if (isSame) {
			return;
		}
		playCell = cell;
		cell.Playbtn.sprite2D = cell.RecStopBtnSprite;
		audio.clip = voice;
		audio.Play ();
	}

	void StopVoice ()
	{
		audio.Stop ();
		if (playCell != null) {
			playCell.Playbtn.sprite2D = playCell.RecPlayBtnSprite;
			playCell.ProgressBar.value = 0f;
			playCell = null;
		}
	}

	/// <summary>
	/// シーン再生ボタン：キャラのセリフと自分の声（アフレコ再生モードならダウンロードした声）を通して再生する
	/// </summary>
	public void OnScenePlay ()
	{
		// A second press while a scene is playing is ignored.
		if (isScenePlaying) {
			return;
		}
		RecordingModeReleaseAllCell ();
		RecRecBtnActive (false);
		StartCoroutine (PlayScene ());
	}

	IEnumerator PlayScene ()
	{
		isScenePlaying = true;
		AssetBundle cvRec = AssetBundle.CreateFromFile (Application.persistentDataPath + "/cv_rec.android.unity3d");
		int curtWord = 0;
		foreach (List<Dictionary<string, string>> part in PlistParser.ParseRecList (epIndex)) {
			foreach (Dictionary<string, string> line in part) {
				AudioClip clip = null;
				// Player lines load the saved WAV, or in the saved playback mode the downloaded
				// MP3 numbered by episode and player-line count (episode 2, third line gives
				// vc_2-003.mp3); other lines load from the voice asset bundle by file name.
				if (line ["word"] == "empty") {
					curtWord++;
					string path = Application.persistentDataPath + "/user_rec/" + line ["file"] + ".wav";
					if (IsFavPlay) {
						path = string.Format (Application.temporaryCachePath + "/dl_rec/vc_{0}-{1:D3}.mp3", epIndex, curtWord);
					}
					WWW www = new WWW ("file://" + path);
					yield return www;
					// A missing or unreadable file leaves clip null, and the line is skipped
					// without waiting.
					if (www.error == null) {
						clip = www.GetAudioClip (false, false);
					}
				} else if (cvRec != null) {
					clip = cvRec.Load (line ["file"]) as AudioClip;
				}
				if (clip != null) {
					audio.clip = clip;
					audio.Play ();
					// Waiting for the clip's length plays the lines back to back.
					yield return new WaitForSeconds (clip.length);
				}
			}
		}
		if (cvRec != null) {
			// Unloading with false frees the bundle but keeps the clips already loaded from it.
			cvRec.Unload (false);
		}
		isScenePlaying = false;
	}
}
