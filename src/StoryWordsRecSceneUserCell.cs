using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// One row in the voice-recording list, showing either the player's own recording or, in favourite
/// mode, a downloaded recording from another user. SetData stores the file name, reverb flag and
/// word number, then calls SetFavPanel. SetFavPanel styles the row and starts SetRecFileTime, which
/// shows the clip length or a not-recorded label. Tapping the row puts it into recording mode
/// through the scene's StoryWordsRecSceneManager and shows the word to speak; RecModeRelease undoes
/// this. The play button loads the row's wav file and hands the clip to the same manager.
/// </summary>
public class StoryWordsRecSceneUserCell : MonoBehaviour
{
		public UI2DSprite IconFrame;
		public UI2DSprite Icon;
		public UILabel Name;
		public UILabel recText;
		public GameObject RecMode;
		string _reverb;
		public Sprite DefaultUserIcon;
		public string fileName = string.Empty;
		private bool isRecMode;
		public UILabel VoiceNoLabel;
		private bool isReverb;
		public UISlider ProgressBar;
		public UI2DSprite ForeGround;
		public UILabel RecTimeLabel;
		public UI2DSprite Playbtn;
		public Sprite RecPlayBtnSprite;
		public Sprite RecStopBtnSprite;
		public AlertViewControler alert;
		public UILabel SerifName;
		public UILabel SerifDescription;
		public GameObject WordBoard;
		public UI2DSprite CellSprite;
		public Sprite UserCell;
		public Sprite DotWt;
		/// <summary>
		/// One-based index of the word this row records, where zero means none. In favourite mode
		/// it also numbers the downloaded file.
		/// </summary>
		int _curtWord = 0;
		bool _isFavPlay = false;

		void Start ()
		{

		}

		public void SetData (string file, string reverb, int curtWord, bool isFavPlay)
		{
				fileName = file;
				_reverb = reverb;
				_curtWord = curtWord;
				this.SetFavPanel (isFavPlay);
		}

		IEnumerator SetRecFileTime (string path)
		{
				recText.color = UserColor.uGreen;
				recText.text = string.Empty;
				path = "file://" + path;
				WWW www = new WWW (path);
				yield return www;
				if (www.error == null) {
						AudioClip clip = www.GetAudioClip (false, false);
						// Only the seconds within the minute and the milliseconds are shown: a
						// 75.25-second clip gives 15 and 250, displayed as "15:250".
						recText.text = string.Format ("{0:00}:{1:000}", Math.Floor (clip.length % 60), (clip.length % 1) * 1000);
				} else {
						recText.text = "収録済み";
				}
				
				www.Dispose ();

		}

		public void Tap ()
		{
				StoryWordsRecSceneManager controller = FindObjectOfType<StoryWordsRecSceneManager> ();
				
				// Taps are ignored while the scene is playing, and a second tap while already in
				// recording mode does nothing.
				if (controller.isScenePlaying) {
						return;
				}
				if (!isRecMode) {
						controller.RecMode (this);
						TweenAlpha.Begin (RecMode, 0.2f, 1f);              
						isRecMode = true;
						
						Dictionary<int,List<string>> afrecSerif = SaveDataManager.LoadDictionaryValueWithKey<int,List<string>> ("afureko_serif");
						if (afrecSerif.Count != 0) {
								// The saved word lists are keyed by the episode index minus one.
								int epKey = StoryWordsRecSceneManager.epIndex - 1;
								if (afrecSerif.ContainsKey (epKey)) {
										List<string> words = afrecSerif [epKey];
										// Because _curtWord is one-based, word 3 needs at least
										// three entries and shows words[2].
										if (_curtWord > 0 && words.Count >= _curtWord) {
												WordBoard.GetComponent<TweenAlpha> ().ResetToBeginning ();
												WordBoard.GetComponent<TweenAlpha> ().PlayForward ();
												WordBoard.GetComponent<TweenScale> ().duration = 0.4f;
												WordBoard.GetComponent<TweenScale> ().ResetToBeginning ();
												WordBoard.GetComponent<TweenScale> ().PlayForward ();
												SerifName.text = Name.text;
												SerifDescription.text = "「" + words [_curtWord - 1] + "」";
										}
								}
						}
			
						// The icon, name and status text are hidden at once; ShowIconAndLabel
						// fades them back in after release.
						TweenAlpha.Begin (IconFrame.gameObject, 0f, 0f);
						TweenAlpha.Begin (Name.gameObject, 0f, 0f);
						TweenAlpha.Begin (recText.gameObject, 0f, 0f);
				}
		}

		public void RecModeRelease ()
		{
				if (isRecMode) {
						isRecMode = false;
						TweenAlpha.Begin (RecMode, 0.25f, 0f);              
						WordBoard.GetComponent<TweenScale> ().duration = 0.2f;
						WordBoard.GetComponent<TweenScale> ().PlayReverse ();
						// The 0.25-second delay matches the recording-panel fade-out, so the icon
						// and labels return only after it finishes.
						Invoke ("ShowIconAndLabel", 0.25f);
				}
		}

		void ShowIconAndLabel ()
		{
				TweenAlpha.Begin (IconFrame.gameObject, 0.25f, 1f);
				TweenAlpha.Begin (Name.gameObject, 0.25f, 1f);
				TweenAlpha.Begin (recText.gameObject, 0.25f, 1f);
		}

		public void OnPlayButton ()
		{
				StartCoroutine (OnPlayButtonProcessing ());
		}

		IEnumerator OnPlayButtonProcessing ()
		{
				// Playback always reads the player's own wav file under user_rec, named after
				// fileName.
				string soundURL = "file://" + Application.persistentDataPath + "/user_rec/" + fileName + ".wav";
				WWW soundFilePath = new WWW (soundURL);
				yield return soundFilePath;
				if (soundFilePath.error == null) {
						AudioClip voice = soundFilePath.GetAudioClip (false, false);
						FindObjectOfType<StoryWordsRecSceneManager> ().OnPlayUserVoice (this, voice);
				} else {
						
						FindObjectOfType<StoryWordsRecSceneManager>().AlertView.ShowSingleAlert ("録音データがありません\n録音ボタンを押して声を収録しましょう", null, "OK");	
 						
				}		
		}

		public void SetFavPanel (bool isFavPlay)
		{
				_isFavPlay = isFavPlay;
				if (isFavPlay) {

						// Favourite rows cannot be pressed or centred on click.
						this.GetComponent<UIButton> ().enabled = false;
						this.GetComponent<UICenterOnClick> ().IsEnable = false;
						var manager = FindObjectOfType<StoryWordsRecSceneManager> ();
				
						this.CellSprite.sprite2D = this.DotWt;
						this.CellSprite.color = new Color32 (49, 133, 199, 255);
						this.IconFrame.color = new Color32 (49, 133, 199, 255);
						Name.text = manager.FavUserName;
						Name.color = Color.white;

		
						Icon.sprite2D = manager.FavIcon;
						int ep = StoryWordsRecSceneManager.epIndex;
						// The word number is zero-padded to three digits, so episode 2, word 7
						// looks for vc_2-007.mp3 in the download cache.
						string numPadded = string.Format ("{0:D3}", _curtWord);

						//今回の収録ファイルを探しに行く
						string soundURL = Application.temporaryCachePath + "/dl_rec/vc_" + ep + "-" + numPadded + ".mp3";

				
						Debug.Log ("path " + soundURL);
						StartCoroutine (SetRecFileTime (soundURL));
				} else {
				
						this.CellSprite.sprite2D = this.UserCell;
						this.CellSprite.color = Color.white;
						this.IconFrame.color = Color.white;
						this.GetComponent<UIButton> ().enabled = true;
						this.GetComponent<UICenterOnClick> ().IsEnable = true;
						// A file name such as "vc_12" is shown as "Voice No.12".
						VoiceNoLabel.text = fileName.Replace ("vc_", "Voice No.");
						Name.color = Color.black;
						Name.text = PlayerPrefs.GetString ("ARMSaveKeyMailFromUserNickName");
						if (UserStatusView.userIcon != null) {
								Icon.sprite2D = UserStatusView.userIcon;
						} else {
								Icon.sprite2D = DefaultUserIcon;
						}
						string recPath = (Application.persistentDataPath + "/user_rec/" + fileName + ".wav");
						if (File.Exists (recPath)) {
				
								StartCoroutine (SetRecFileTime (recPath));
						
						} else {
								recText.color = UserColor.uRed;
								recText.text = "未収録";
						}
						// reverb 声の加工フラグ
						if (_reverb == "YES") {
								isReverb = true;
						}
				}
		}
}
