/*
 * Plays one incoming character call. Call loads that call's voice clips from an asset bundle into
 * phoneArr and shows the ringing screen, and PlayPhone answers after a short delay. Update
 * vibrates while the phone rings, then plays the clips in order with a two-second gap before each
 * and a running mm:ss timer. After the last clip it marks the call ended and hands off to
 * PhoneManager.CallDeclineBtn, while CallDeclineBtn here stops everything early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PhoneCallLayer : MonoBehaviour {
	private System.Collections.Hashtable CHARACTER_ID;

	public bool isCall;
	public bool isVibrate;
	private bool isTalking;

	private string curtName;
	private int curtIndex;

	private List<AudioClip> phoneArr;

	private int vIndex;
	private float timeCount;
	private float vibrateCount;
	private bool isAudioDelay;
	private float audioDelay;

	public UILabel WaitCallLabel;
	public UI2DSprite CallBG;
	public UI2DSprite CharaSp;
	public UILabel CharaName;
	public UILabel StateLabel;

	public PhoneManager phoneManager;
	public GameObject decline2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Pulses roughly once a second while ringing; the counter keeps growing while vibration is
		// off, so the first pulse after Call can fire at once.
		if (isVibrate && vibrateCount > 1.0f) {
			Handheld.Vibrate();
			vibrateCount = 0;
		} else {
			vibrateCount += Time.deltaTime;
		}

		if (isTalking) {
			timeCount += Time.deltaTime;
			// Minutes and seconds of talk time, e.g. 75.4 s gives 01:15.
			this.StateLabel.text = string.Format ("{0:00}:{1:00}", System.Math.Floor(timeCount / 60.0f), System.Math.Floor(timeCount % 60.0f));

			// vIndex starts at -1, so the first pass moves it to 0 and waits 2 s before clip 0;
			// with 3 clips it plays 0, 1 and 2 with a gap before each, and the step to 3 ends the
			// call.
			if(!audio.isPlaying){
				if(!isAudioDelay){
					vIndex ++;

					if(vIndex < phoneArr.Count){
						audioDelay = 0.0f;
						isAudioDelay = true;
					} else {
						this.isTalking = false;
						this.StateLabel.text = "終 了"; 
						phoneManager.CallDeclineBtn();
						audio.clip = null;
					}
				} else {
					if(audioDelay < 2.0f){
						audioDelay += Time.deltaTime;
					} else {
						isAudioDelay = false;

						if(vIndex < 0){
							vIndex = 0;
						}

						audio.clip = phoneArr[vIndex];
						audio.Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// Clip names come from the play list entry: an optional begin clip, then num numbered clips,
	/// e.g. index 2 with num 3 looks for tel_&lt;name&gt;_3-1 to 3-3; names absent from the bundle
	/// are skipped.
	/// </summary>
	public void Call(string name, int index, bool isRecall, bool isSave){
		CHARACTER_ID = new System.Collections.Hashtable () {
			{"sakichi", "藤野 佐吉"},
			{"pina", "宮澤 雛"},
			{"naru", "栗原 成海"},
			{"kyou", "桐谷 京"},
			{"take", "竹ノ内 司"},
			{"pres", "花岡 大介"}
		};

		phoneArr = new List<AudioClip> ();

		this.audioDelay = 0.0f;
		this.timeCount = 0.0f;

		this.curtName = name;
		this.curtIndex = index;

		System.Collections.Hashtable callDataHash = PlistParser.ParsTelPlayList() [curtName] [curtIndex];
		string bundle_path = Application.persistentDataPath + "/cv_tel.android.unity3d";
		AssetBundle bundle = AssetBundle.CreateFromFile(bundle_path);

		// 最初の声
		if (bundle.Contains("tel_" + curtName + "_begin_" + (string)callDataHash ["beginning"])) {
			AudioClip begin = bundle.Load ("tel_" + curtName + "_begin_" + (string)callDataHash ["beginning"]) as AudioClip;
			phoneArr.Add (begin);
		}

		for (int i = 0; i < int.Parse ((string)callDataHash ["num"]); i ++) {  
			string str = "tel_" + curtName + "_" + (curtIndex + 1) + "-" + (i + 1);
			if (bundle.Contains (str)) {
				AudioClip cv = bundle.Load (str) as AudioClip;
				phoneArr.Add (cv);
			}
		}

		// Unloading with false frees the bundle but keeps the clips already loaded into phoneArr.
		bundle.Unload (false);

		this.vIndex = -1;
		this.isVibrate = true;

		this.isCall = true;
		ShowCallDisplay ();
	}

	private void ShowCallDisplay() {
		gameObject.SetActive (true);

		decline2.GetComponent<Animator> ().SetBool ("callDec", false);

		TweenAlpha.Begin (CallBG.gameObject, 0.25f, 1.0f);
		CharaSp.sprite2D = Resources.Load<Sprite>("Images/Gallery/Phone/calling/call_" + curtName);
		TweenAlpha.Begin (CharaSp.gameObject, 0.25f, 1.0f);
		CharaName.text = (string)CHARACTER_ID [curtName];
		TweenAlpha.Begin (CharaName.gameObject, 0.25f, 1.0f);
		StateLabel.text = "着 信";
		TweenAlpha.Begin (StateLabel.gameObject, 0.25f, 1.0f);
	}

	public void PlayPhone() {
		this.isVibrate = false;
		Invoke ("PlayAudio", 0.6f);
	}

	private void PlayAudio() {
		audio.clip = null;
		this.isAudioDelay = false;
		this.isTalking = true;
	}

	/// <summary>
	/// Cancels a pending PlayAudio, so declining within 0.6 s of answering doesn't start the talk
	/// loop.
	/// </summary>
	public void CallDeclineBtn() {
		CancelInvoke ("PlayAudio");
		this.isVibrate = false;
		this.isTalking = false;
		audio.clip = null;
		audio.Stop ();
		audio.clip = null;

		StateLabel.text = "終 了";
	}
}
