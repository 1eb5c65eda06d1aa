/*
 * Plays one episode as a chain of voice clips, with background music timed against the overall
 * position. Start sets the background and pause labels from the static epIndex, then runs
 * SettingSound. SettingSound loads every clip and builds the running start offsets, a BGM start
 * and stop timetable, and a per-second fade volume table. StartStory begins playback once loading
 * is done. Update then moves to the next clip as each one ends, drives the time labels and slider,
 * and starts, stops or fades the BGM. DragOver and DragOut seek by mapping the slider thumb to a
 * clip and an offset, and didFinishAudioPlayed writes save flags once and changes scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class StoryPlaySceneManager : MonoBehaviour
{
	/// <summary>
	/// One-based episode number, set by the caller before this scene loads.
	/// </summary>
	public static int epIndex = 1;
	private const string StorySound = "StorySound";
	private const string StoryBGM = "StoryBGM";

	public UILabel currentTimeLabel;
	public UILabel lastTimeLabel;
	public UIProgressBar slider;
	public UIDragObject SliderThumb;
	public UI2DSprite BackGround;
	public UI2DSprite PlayBtn;
	public Sprite Plaing;
	public Sprite Pause;
	bool isPlayComp = false;

	public GameObject PauseMenu;
	public UILabel PauseTitle;
	public UILabel PauseEpNum;

	float clipLength;
	bool isSliderDragging = false;

	List<Hashtable> episodeList;


	public UIPanel LoadingPanel;
	public UILabel LoadingLabel;
	public UI2DSprite LoadingProgress;
	bool isLoadComp = false;

	public AudioSource BgmSource;

	/// <summary>
	/// Entry i holds the overall start second of clip i, and the last entry holds the total. Clips
	/// of 3 s and 5 s give [0, 3, 8].
	/// </summary>
	float[] voiceTimeOffset;

	Dictionary<string ,AudioClip> bgmList;
	/// <summary>
	/// One Hashtable per BGM start, in episode order; times are stored as strings and parsed again
	/// in Update.
	/// </summary>
	List<Hashtable> bgmTimetable;
	List<AudioClip> soundList;
	/// <summary>
	/// Maps a whole second to the BGM volume at that second during a fade-out.
	/// </summary>
	Dictionary<float, float> bgmVolumeList;

	int nowPlaySoundIndex = 0;
	/// <summary>
	/// Set by StartStory; until then Update only refreshes labels and the slider.
	/// </summary>
	bool isSettingComp = false;

	bool isPause = false;

	public GameObject AudioControler;
	public GameObject StoryFirtstplayPanelObj;

	public UserStatusView usv;
	public AlertViewControler alert;

	void Start()
	{
		MusicManager.stopImmediate ();
		Resources.UnloadUnusedAssets();

		BackGround.sprite2D = Resources.Load<Sprite> ("Images/Story/img/"+"epBG_"+epIndex);



		List<Dictionary<string,string>> epData = PlistParser.ParsStoryInfoData ();
		
		PauseEpNum.text = epData [epIndex-1] ["episode"];
		PauseTitle.text = epData [epIndex-1] ["title"];

		StartCoroutine (SettingSound());
	}

	IEnumerator SettingSound()
	{
		episodeList = PlistParser.ParseEpisode (epIndex);

		soundList = new List<AudioClip>();
		AudioClip clip = new AudioClip();
		
		// Has one more slot than there are clips, so the total length fits at the end.
		voiceTimeOffset = new float[episodeList.Count + 1];
		voiceTimeOffset[0] = 0f;

		bgmList = new Dictionary<string, AudioClip> ();
		bgmTimetable = new List<Hashtable>();
		bgmVolumeList = new Dictionary<float, float>(); //時間＝音量割合

		float lengeToal = 0;
		var path = "";

		// Both bundles are read from persistentDataPath and unloaded with false at the end, which
		// keeps the clips already loaded.
		path = Application.persistentDataPath + "/cv_ep.android.unity3d";
		AssetBundle ev_epAsset = AssetBundle.CreateFromFile (path);
		
		path = Application.persistentDataPath + "/bgm.android.unity3d";
		AssetBundle bgmAsset = AssetBundle.CreateFromFile (path);

		path = "";
		
		for (int i = 0; i < episodeList.Count; i++)
		{
			string fileName = (string)episodeList [i]["FileName"];

			if(fileName.IndexOf("vc") > -1)
			{
				string soundURL = "file://" + Application.persistentDataPath + "/user_rec/" + fileName + ".wav";

				WWW soundFilePath = new WWW(soundURL);
				yield return soundFilePath;
				if(soundFilePath.error == null)
				{
					clip = soundFilePath.GetAudioClip(false, false);
				}
				else
				{
					clip = AudioClip.Create(fileName, 1, 2, 44100, false, false);
				}
			}
			else if(ev_epAsset.Contains(fileName))
			{
				clip = ev_epAsset.Load (fileName) as AudioClip;
			}

			soundList.Add(clip);

			// Yielding a plain value in a Unity coroutine waits one frame, which spreads loading
			// over frames.
			yield return 10;

			
			if(episodeList[i].ContainsKey("IsStartBGM"))
			{

				float delayTime = 0f;
				string delayStr = episodeList [i].ContainsKey ("BGMStartDelay") ? (string)episodeList [i] ["BGMStartDelay"] : "0";
				delayTime = float.Parse (delayStr);

				string bgmFile = (string)episodeList [i] ["BGMFileName"];
				
				Hashtable hash = new Hashtable ();
				hash ["IsStartBGM"] = true;
				// Start second = running total before this clip + delay. A total of 12.5 and a
				// delay of "2" store "14.5".
				hash ["BGMStartDelay"] = string.Empty + (lengeToal + delayTime);
				hash ["fileName"] = bgmFile;
				bgmTimetable.Add (hash);

				// Each BGM file is loaded only once, however many entries start it.
				if(!bgmList.ContainsKey(bgmFile) && bgmAsset.Contains(bgmFile))
				{
					AudioClip bgmClip = bgmAsset.Load (bgmFile) as AudioClip;

					bgmList.Add (bgmFile, bgmClip);
				}
			}

			//IsStopPreviousBGM
			//IsFadeoutPreviousBGM
			
			yield return 10;
			
			if(episodeList[i].ContainsKey("IsStopPreviousBGM")  || episodeList[i].ContainsKey("IsFadeoutPreviousBGM") )
			{
				// The stop second is truncated to an int. A total of 12.7 and a delay of "3" give
				// 15; with no delay the stop is the clip start. Fade length defaults to 1 second.
				int previousBGMStopDelay = episodeList [i].ContainsKey ("PreviousBGMStopDelay") ? (int)lengeToal + int.Parse ((string)episodeList [i] ["PreviousBGMStopDelay"]) : (int)lengeToal;
				int fadeoutTimePreviousBGM = episodeList [i].ContainsKey ("FadeoutTimePreviousBGM") ? int.Parse ((string)episodeList [i] ["FadeoutTimePreviousBGM"]) : 1;
				
				// The stop goes on the first timetable entry that has none yet, so stops pair with
				// starts in order.
				for (int ii = 0; ii < bgmTimetable.Count; ii++) {
					
					if(!bgmTimetable[ii].ContainsKey("IsStopPreviousBGM"))
					{

						Hashtable hash = bgmTimetable[ii];
						hash ["IsStopPreviousBGM"] = true;
						hash ["PreviousBGMStopDelay"] = string.Empty + previousBGMStopDelay;
						hash ["FadeoutTimePreviousBGM"] = string.Empty + fadeoutTimePreviousBGM;
						break;
					}
				}
				
				// Builds a linear fade from the stop second on. A stop at 15 with a fade of 4 gives
				// 15→0.75, 16→0.5, 17→0.25 and 18→0, and the music stops at 19. Dictionary.Add
				// throws if two fades claim the same second.
				for (int j = 1; j < fadeoutTimePreviousBGM + 1; j++) {
					bgmVolumeList.Add (previousBGMStopDelay + j - 1, 1f - 1f / fadeoutTimePreviousBGM * j);
				}
			}
			
			yield return 10;

			// The clip length is added only after the markers are handled, so markers on entry i
			// count from the start of clip i.
			lengeToal += clip.length;			
			voiceTimeOffset[i+1] = lengeToal;

			// After 3 of 12 clips the bar is at 0.25.
			LoadingProgress.fillAmount = (i + 1f) / episodeList.Count;
			
			yield return 10;
		}
		
		clipLength = lengeToal;

		isLoadComp = true;
		LoadingLabel.text = "タップで開始";
		
		UITweener tw = TweenAlpha.Begin(LoadingLabel.gameObject, 1f, 0f);
		tw.style = UITweener.Style.PingPong;
		tw.PlayForward ();

		ev_epAsset.Unload (false);
		bgmAsset.Unload (false);

		LoadingProgress.fillAmount = 1f;
	}

	void Update()
	{
		if (isSettingComp) {

			// A clip that has ended, with no pause and no drag, moves playback on. After the last
			// clip, isPlayComp stops the label updates and didFinishAudioPlayed runs.
			if(!audio.isPlaying && !isPause && !isSliderDragging)
			{
				nowPlaySoundIndex++;
				if(nowPlaySoundIndex < soundList.Count)
				{
					audio.clip = soundList[nowPlaySoundIndex];
					audio.time = 0f;
					audio.Play();
				}
				else
				{
					isPlayComp = true;
					didFinishAudioPlayed();
				}
			}
		}

		if(!isPlayComp)
		{
			// Overall time = position in the clip + clip offset. 10 s into a clip that starts at
			// 83 s shows 01:33.
			currentTimeLabel.text = string.Format("{0:00}:{1:00}", Math.Floor((audio.time + voiceTimeOffset[nowPlaySoundIndex]) / 60f), Math.Floor((audio.time + voiceTimeOffset[nowPlaySoundIndex]) % 60f));

			float lastTime = clipLength - (audio.time + voiceTimeOffset[nowPlaySoundIndex]);
			lastTimeLabel.text = "-" + string.Format("{0:00}:{1:00}",Math.Floor(lastTime / 60f), Math.Floor(lastTime % 60f));



			if(!isSliderDragging)
			{
				slider.value = (audio.time + voiceTimeOffset[nowPlaySoundIndex]) / clipLength;
			}
			else
			{
				float x = 274f;

				// While dragging, the thumb is clamped to ±274 and mapped linearly. With a
				// 600-second story, a thumb at 137 gives 600 × 411 / 548 = 450, shown as 07:30.
				if(SliderThumb.transform.localPosition.x <= -x)
				{
					SliderThumb.transform.localPosition = new Vector3(-x , SliderThumb.transform.localPosition.y , SliderThumb.transform.localPosition.z);
				}
				if(SliderThumb.transform.localPosition.x >= x)
				{
					SliderThumb.transform.localPosition =new Vector3(x , SliderThumb.transform.localPosition.y , SliderThumb.transform.localPosition.z);
				}
				
				float time = clipLength * (SliderThumb.transform.localPosition.x + x) / (x * 2);
				
				currentTimeLabel.text = string.Format("{0:00}:{1:00}", Math.Floor(time / 60f), Math.Floor(time % 60f));
				lastTime = clipLength - time;
				lastTimeLabel.text = "-" + string.Format("{0:00}:{1:00}",Math.Floor(lastTime / 60f), Math.Floor(lastTime % 60f));

			}


			if(isSettingComp && !isPause && !isSliderDragging)
			{
				// Starts as true; the loop turns it off for a passed stop and keeps it on when it
				// finds a matching start.
				bool isBGMCase = true;
				float currentTime = audio.time + voiceTimeOffset [nowPlaySoundIndex];

				for (int ii = 0; ii < bgmTimetable.Count; ii++) {

					
					Hashtable bgmTimings = bgmTimetable [ii];

					// A BGM with no stop after it plays to the end.
					float previousBGMStopDelay = float.MaxValue; 
					if(bgmTimings.ContainsKey("PreviousBGMStopDelay"))
					{
						previousBGMStopDelay = float.Parse ((string)bgmTimings ["PreviousBGMStopDelay"]);
					}

					float bgmStartDelay = 0f; 
					if(bgmTimings.ContainsKey("BGMStartDelay"))
					{
						bgmStartDelay = float.Parse ((string)bgmTimings ["BGMStartDelay"]);
					}

					// A stop whose second has passed keeps the BGM off until the next entry's
					// start, and the last entry stays off to the end.
					if (bgmTimetable [ii].ContainsKey ("IsStopPreviousBGM") && previousBGMStopDelay <= currentTime) {

						//IsStopPreviousBGMのBGM終了時間が来てから


						if (ii < bgmTimetable.Count - 1) {

							float nextStrtDelay = float.Parse((string)bgmTimetable[ii +1]["BGMStartDelay"]);
							
							//現在の時間が次にBGMが再生される迄だったら、
							if (currentTime < nextStrtDelay) {
																

								isBGMCase = false;
							}

						} else {
							isBGMCase = false;
						}





					} else if (bgmTimetable [ii].ContainsKey ("IsStartBGM") && (!BgmSource.audio.isPlaying || BgmSource.audio.clip != bgmList [(string)bgmTimings ["fileName"]]) && bgmStartDelay <= currentTime && previousBGMStopDelay > currentTime) {

						//BGM終了時間が来ていない、かつ、BGM開始時間が来た、かつ音が鳴っていないか別のBGMが鳴っている（シーク後）
						BgmSource.audio.clip = bgmList [(string)bgmTimings ["fileName"]];
						// Breaks at the first start whose window contains the current time. The
						// clip is assigned here, and the Play call below starts it if the source
						// is idle, which is how a seek lands in the right music.
						isBGMCase = true;
						break;
					
					}


				}


				
				// Keeps the music off before the first scheduled start; this reads
				// bgmTimetable[0], so an episode needs at least one BGM start.
				if (currentTime < float.Parse ((string)bgmTimetable [0] ["BGMStartDelay"])) {
					isBGMCase = false;
				}
				
				
			
				if (isBGMCase) {

					//再生中かつ再生ディレイが来た場合の処理（今回の再生ファイル）
					if (!BgmSource.audio.isPlaying) {


						// Volume is reset to full because an earlier fade may have lowered it.
						BgmSource.audio.volume = 1f;
						BgmSource.audio.Play ();
					}
				} else {

					//PreviousBGMストップ状態に入るフラグが立っている

					//現在の時間が音量操作するリストの中に存在する場合
					if (bgmVolumeList.ContainsKey ((int)currentTime)) {

						//現在の時間の音量をゲット
						float vol = bgmVolumeList [(int)currentTime];

						//BGM音量をセット
						BgmSource.audio.volume = vol;
					} else {

						//再生中かつ再生ディレイが来なかった場合の処理（今回の再生ファイル）、もしくは、再生がストップした時の処理（再生し続けていた前の再生ファイル）
						BgmSource.audio.Stop ();
					}

				}

				
			}
		}
	}

	public void DragOver()
	{
		// The drag flag halts both clip advancing and the BGM logic in Update until DragOut.
		isSliderDragging = true;
		if(audio.isPlaying)
		{
			audio.Pause();	
			BgmSource.audio.Pause ();
		}
	}

	public void DragOut()
	{
		float x = 275f;

		// Finds the first offset later than the target time. Offsets [0, 3, 8] and a time of 5
		// give clip index 1, starting 2 s in.
		float time = clipLength * (SliderThumb.transform.localPosition.x + x) / (x * 2);

		float remainTime = 0f;

		for (int i = 0; i < voiceTimeOffset.Length; i++) {

			if(time < voiceTimeOffset[i])
			{
				nowPlaySoundIndex = i - 1;
				remainTime = time - voiceTimeOffset[nowPlaySoundIndex];
				break;
			}
		}

		// A time at or past the last offset matches no entry, so the current index is kept and
		// remainTime stays 0; the clamp keeps the index within soundList.
		if (nowPlaySoundIndex > soundList.Count - 1) {
			nowPlaySoundIndex = soundList.Count - 1;
		}

		audio.clip = soundList[nowPlaySoundIndex];
		audio.time = remainTime;

		isSliderDragging = false;
		if (!isPause) {
			audio.Play();	
			BgmSource.audio.Play ();
		}
	
	}


	public void TapPlayOrPause()
	{
		// Resuming starts only the voice; Update restarts the BGM on its next frame, since the
		// source is idle and the timetable says to play.
		if(audio.isPlaying)
		{
			MusicManager.playOneShot ("Sounds/SE/SE_03");
			PlayBtn.sprite2D = Plaing;
			isPause = true;
			audio.Pause();	
			BgmSource.audio.Pause ();
			PauseMenu.SetActive(true);
		}
		else
		{
			PlayBtn.sprite2D = Pause;
			isPause = false;
			audio.Play();
			PauseMenu.SetActive(false);
		}
	}

	public void ReturnStorySelectScene()
	{
		MusicManager.playOneShot ("Sounds/SE/SE_03");

		alert.ShowMultiAlert ("ストーリー選択画面へ戻りますか？",(success)=>{

			if(success)
			{
				CameraFade.StartAlphaFade (Color.white , false, 0.3f , 0.3f , ()=>{
					Application.LoadLevel("StorySelectScene");
				});
			}

		} , "はい" , "いいえ");
	}

	public void ReturnMainScene()
	{
		MusicManager.playOneShot ("Sounds/SE/SE_03");

		alert.ShowMultiAlert ("トップへ戻りますか？",(success)=>{
			
			if(success)
			{
				CameraFade.StartAlphaFade (Color.white , false, 0.3f , 0.3f , ()=>{
					Application.LoadLevel("MainScene");
				});
			}
			
		} , "はい" , "いいえ");
	}

	public void StartStory()
	{
		// Ignored until SettingSound finishes loading.
		if(!isLoadComp)
		{
			return;
		}

		// On the very first story play, the intro panel is shown and the flag is saved, so a
		// second tap is needed to start.
		if(!SaveDataManager.LoadBoolValueWithKey("bHVyf78"))
		{
			StoryFirtstplayPanelObj.SetActive(true);
			SaveDataManager.SaveBoolValueWithKey("bHVyf78" , true);
			return;
		}

		LoadingPanel.gameObject.SetActive(false);
		UnityEngine.Object.Destroy(LoadingPanel.gameObject);

		// nowPlaySoundIndex is still 0 here, so playback begins with the first clip.
		audio.clip = soundList[nowPlaySoundIndex];
		audio.Play();
		isSettingComp = true;	
	}


	bool didFinishProgress = false;
	void didFinishAudioPlayed()
	{
		// Update can reach here again while the scene change is pending, so this guard runs the
		// work only once.
		if(didFinishProgress)
		{
			return;
		}

		didFinishProgress = true;

		AudioControler.SetActive(false);

		//epの再生済み判定
		List<bool> epArr = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		
		// This is the flag that PanelEpImg reads as the completed state.
		if(!epArr[epIndex - 1])
		{
			epArr[epIndex - 1] = true;
			SaveDataManager.SaveListValueWithKey("B9gG7he7gg", epArr);
		}
		
		//epUnlockフラグONにする (復習モードの解放）
		List<bool> unlockArr = SaveDataManager.LoadListValueWithKey<bool>("HUGE7#g8");
		unlockArr[epIndex - 1] = true;
		SaveDataManager.SaveListValueWithKey("HUGE7#g8", unlockArr);

		List<bool> flagArr = SaveDataManager.LoadListValueWithKey<bool>("JFJFJu73");

		// Episodes not listed leave this list unchanged; it is still saved back below.
		switch (epIndex) {
		case 1:
			flagArr[14] = true;
			flagArr[15] = true;
			flagArr[16] = true;
			break;
		case 2:
			flagArr[19] = true;
			break;
		case 5:
			flagArr[20] = true;
			break;
		case 8:
			flagArr[21] = true;
			break;
		case 11:
			flagArr[22] = true;
			break;
		case 14:
			flagArr[23] = true;
			break;
		case 17:
			flagArr[24] = true;
			break;
		case 20:
			flagArr[25] = true;
			break;
		}

		SaveDataManager.SaveListValueWithKey("JFJFJu73", flagArr);
		
		//コンテンツ解放があるかどうかの判定
		bool isContentsUnlocked = false;
		string unlockEp = string.Empty;
		
		//epコンテンツの解放があるかどうか
		for (int i = 0; i < epArr.Count; i++) {
			
			bool isComp = epArr[i];
			
			if(!isComp)
			{
				int unlockRank = Prefix.UNLOCKED_RANK_ARR[i];
				int rank = usv.rank;
				if(rank >= unlockRank)
				{
					unlockEp = "UL_ep_" + (i+1);
				}
				
				break;
			}
		}
		
		// Listed episodes add one extra key in front of the recording key; every other episode
		// sends only the recording key and unlockEp.
		switch (epIndex) {
		case 2:
			isContentsUnlocked = ContentsUnlockedSceneManager.CheckNotification ("StorySelectScene", new List<string>(){"UL_mission" , "UL_rec_" + epIndex , unlockEp});
			break;
		case 3:
			isContentsUnlocked = ContentsUnlockedSceneManager.CheckNotification ("StorySelectScene", new List<string>(){"UL_m_sakichi" , "UL_rec_" + epIndex , unlockEp});
			break;
		case 5:
			isContentsUnlocked = ContentsUnlockedSceneManager.CheckNotification ("StorySelectScene", new List<string>(){"UL_m_pina" , "UL_rec_" + epIndex , unlockEp});
			break;
		case 7:
			isContentsUnlocked = ContentsUnlockedSceneManager.CheckNotification ("StorySelectScene", new List<string>(){"UL_m_kyou" , "UL_rec_" + epIndex , unlockEp});
			break;
		case 8:
			isContentsUnlocked = ContentsUnlockedSceneManager.CheckNotification ("StorySelectScene", new List<string>(){"UL_m_pres" , "UL_rec_" + epIndex ,  unlockEp});
			break;
		case 20:
			isContentsUnlocked = ContentsUnlockedSceneManager.CheckNotification ("StorySelectScene", new List<string>(){"UL_m_naru" , "UL_rec_" + epIndex , unlockEp});
			break;
		default:
			isContentsUnlocked = ContentsUnlockedSceneManager.CheckNotification ("StorySelectScene", new List<string>(){"UL_rec_" + epIndex , unlockEp});
			break;
		}
		
		
		
		//コンテンツ解放がある場合UnlockedCheckNotificationを送る
		if(isContentsUnlocked)
		{
			ChangeScene.Move ("ContentsUnlockedScene");
		}else
		{
			ChangeScene.Move ("StorySelectScene");
		}
	}
}
