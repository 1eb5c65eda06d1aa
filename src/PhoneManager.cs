/*
 * Drives the phone screen. CallBtn offers a call, and Accept (jewel, recorded) or Decline (gold,
 * not recorded) checks the network and charges through usv. CallPhoneWithSave then asks the server
 * which character and call to play, stores the call index in a per-character saved list and starts
 * PhoneCallLayer.Call. ShowPlayLavel lists a character's 20 calls from those lists, and ReplayBtn
 * plays one again; either way the call ends through CallDeclineBtn and InvokeDecline. iconList,
 * namaeList, nameList, FILE_ARR and callCharaList share one character index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PhoneManager : MonoBehaviour {
	/// <summary>
	/// Price of a jewel call (Accept) and of a gold call (Decline); the same amounts are refunded
	/// when the call fails.
	/// </summary>
	private const int PHONE_JEWEL = 1;
	private const int PHONE_GOLD = 200;
	/// <summary>
	/// Base of the two server requests in CallPhoneWithSave: ?kbn= yields a character key and ?list
	/// yields a call index.
	/// </summary>
	private const string RANDOM_PHP_URL = "http://app.phone-server.example/~app/random_api/";

	public GameObject phoneBtn;
	public GameObject declineRecCall;
	public GameObject acceptRecCall;
	public GameObject callObj;

	public GameObject phoneListObj;

	public GameObject playLabel;
	private List<GameObject> labelList;

	public GameObject ScrollView;

	public GameObject callBtn;

	public GameObject decline;
	public GameObject decline2;
	public GameObject accept;

	public UILabel stateLabel;

	public GameObject phoneCallLayer;
	/// <summary>
	/// True while replaying from the list (set in ReplayBtn) and false for a live call (cleared in
	/// CallPhoneWithSave); InvokeDecline uses it to pick the screen to return to.
	/// </summary>
	private bool reCall;

	public GameObject header;
	public UserStatusView usv;
	/// <summary>
	/// Set by InvokeDecline so the list rebuilt after a replay opens silently; ShowPlayLavel clears
	/// it.
	/// </summary>
	private bool noAudio;
	private bool audioPlaying;

	public GameObject phoneListBtn;
	public GameObject BtnHome;

	private bool rePlay;

	public UI2DSprite listIcon;
	public UILabel listNamae;
	public UILabel listName;
	public List<Sprite> iconList;
	private List<string> nList = new List<string>()
	{
		"サキチ",
		"ピナ",
		"キョウ",
		"タケ",
		"社長",
		"ナル",
	};
	private List<string> namaeList = new List<string>()
	{
		"藤野 佐吉",
		"宮澤 雛",
		"桐谷 京",
		"竹ノ内 司",
		"花岡 大介",
		"栗原 成海",
	};
	private List<string> nameList = new List<string>()
	{
		"Sakichi Fujino",
		"Hina Miyazawa",
		"Kyou Kiritani",
		"Tsukasa Takenouchi",
		"Daisuke Hanaoka",
		"Narumi Kurihara",
	};
	private List<string> FILE_ARR = new List<string>()
	{
		"sakichi",
		"pina",
		"kyou",
		"take",
		"pres",
		"naru",
	};
	private int iconNum;
	public List<Sprite> callCharaList;
	public UI2DSprite callChara;
	public UILabel callName;

	public AlertViewControler alert;

	public GameObject StorySelectSceneSpacer;

	public GameObject captionLabel;

	public GameObject DescriptionLabel;
	public GameObject DescriptionSubLabel;

	public GameObject firstPlayAcceptBtn;

	// Use this for initialization
	void Start () {
		MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;

		MusicManager.stopImmediate ();
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void CallBtn(){
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);

		phoneBtn.SetActive (false);
		callObj.SetActive (true);

		// This saved flag is set only after a valid call starts. Until then the offer is the free
		// first call with its single accept button; after that, the record and no-record choices
		// animate in.
		bool isFlg = SaveDataManager.LoadBoolValueWithKey ("HDGKS7sddf");
		Debug.Log ("isFlg " + isFlg);
		if (!isFlg) {
			Debug.Log ("初回です");
			DescriptionLabel.GetComponent<UILabel> ().text = "初回無料";
			DescriptionSubLabel.GetComponent<UILabel> ().text = "通話音声は保存されます";

			firstPlayAcceptBtn.SetActive (true);
		} else {
			DescriptionLabel.GetComponent<UILabel> ().text = "この通話を録音しますか？";
			DescriptionSubLabel.GetComponent<UILabel> ().text = "録音するといつでもその通話を聴くことができます";

			declineRecCall.GetComponent<Animator>().SetBool("open", true);
			acceptRecCall.GetComponent<Animator>().SetBool("open", true);
		}

		TweenAlpha.Begin (DescriptionLabel, 0.25f, 1.0f);
	}

	/// <summary>
	/// The 0.1 s delay before Cancel matches the label fade-out, so the buttons switch only after
	/// the fade.
	/// </summary>
	public void CancelBtn(){
		MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		declineRecCall.GetComponent<Animator>().SetBool("open", false);
		acceptRecCall.GetComponent<Animator>().SetBool("open", false);

		TweenAlpha.Begin (DescriptionLabel, 0.1f, 0.0f);
		Invoke ("Cancel", 0.1f);
	}

	private void Cancel() {
		phoneBtn.SetActive (true);
		callObj.SetActive (false);
	}

	public void PhoneListBtn(){
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);

		phoneBtn.SetActive(false);
		callObj.SetActive(false);
		phoneListBtn.SetActive(false);

		phoneListObj.SetActive(true);
	}

	/// <summary>
	/// charaNum picks the character in the shared lists and is kept in iconNum for ReplayBtn and
	/// for rebuilding the list after a replay.
	/// </summary>
	public void ShowPlayLavel(int charaNum){
		this.iconNum = charaNum;
		listIcon.sprite2D = iconList [charaNum];
		listNamae.text = namaeList [charaNum];
		listName.text = nameList [charaNum];

		phoneListObj.SetActive (false);
		ScrollView.SetActive (true);
		// Rows from an earlier visit are destroyed first so a rebuild doesn't stack duplicates.
		GameObject[] labels = GameObject.FindGameObjectsWithTag("PlayLabel");
		foreach(GameObject label in labels) {
		    Destroy(label); 		
		}
		// Each character has two saved index lists: the first holds calls received through
		// Decline, the second calls recorded through Accept.
		string key = "dxs98HIJ8f" + FILE_ARR[charaNum];
		List<int> getList = SaveDataManager.LoadListValueWithKey<int>(key);
		key = "OGie8Ghbrr" + FILE_ARR[charaNum];
		List<int> calledList = SaveDataManager.LoadListValueWithKey<int>(key);
		
		List<System.Collections.Hashtable> callList = PlistParser.ParsTelPlayList() [FILE_ARR[charaNum]];

		// Always 20 rows, 120 units apart below the caption: with the caption at y 0, row 0 sits
		// at -137 and row 19 at -2417.
		for (int i = 0; i < 20; i++) {
			string caption = "？？？？";
			bool isOpen = false;

			GameObject label = NGUITools.AddChild(ScrollView, playLabel);
			label.transform.localPosition = new Vector2 (0, i * -120 + captionLabel.transform.localPosition.y - 137);

			PhoneListen listenScript = label.GetComponent<PhoneListen>();
			// A recorded index shows its caption with replay enabled, a received one shows its
			// caption with replay disabled, and any other shows the ？？？？ placeholder; callList is
			// indexed only for listed indices.
			if(calledList.Contains(i)){
				caption = (string)callList[i] ["caption"];
				isOpen = true;
			} else {
				if(getList.Contains(i)){
					caption = (string)callList[i] ["caption"];
					isOpen = false;
				} else {
					isOpen = false;
				}
			}
			listenScript.SetNumber(i);
			listenScript.setTitle(caption);
			listenScript.setChara(FILE_ARR[charaNum]);
			listenScript.BtnScript(isOpen);
		}

		// The spacer goes at caption y - 2483, 66 units below row 19.
		GameObject spacer = NGUITools.AddChild (ScrollView, StorySelectSceneSpacer);
		spacer.transform.localPosition = new Vector2 (0, -2400 + captionLabel.transform.localPosition.y - 137 + 54);

		if (!noAudio) {
			MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		}
		ScrollView.transform.localPosition = new Vector3 (0f, header.transform.localPosition.y - 533, 0f);
		noAudio = false;
	}
	
	/// <summary>
	/// Called by PhoneCallLayer after the last clip: hides decline2, stops vibration, shows the
	/// ended label and runs InvokeDecline after 2 s.
	/// </summary>
	public void CallDeclineBtn() {
		UI2DSprite sp = decline2.gameObject.GetComponent<UI2DSprite> ();

		sp.color = new Color (1f, 1f, 1f, 0f);
		decline2.transform.localPosition = new Vector2 (136f, -380f);

		PhoneCallLayer cl = FindObjectOfType<PhoneCallLayer> ();
		cl.isVibrate = false;
		this.stateLabel.text = "終 了";
		this.callBtn.SetActive (false);

		Invoke ("InvokeDecline", 2.0f);
	}

	/// <summary>
	/// A live call returns to the main phone buttons. A replay rebuilds the same character's list
	/// without the sound and re-enables the home button that ReplayBtn disabled. Both paths restore
	/// the header hidden when the call started.
	/// </summary>
	private void InvokeDecline() {
		if (!reCall) {
			phoneCallLayer.SetActive (false);
			this.callBtn.SetActive (true);
			this.stateLabel.text = "着 信";

			phoneBtn.SetActive (true);
			phoneListBtn.SetActive (true);
		} else {
			phoneCallLayer.SetActive (false);
			this.callBtn.SetActive (true);
			this.stateLabel.text = "着 信";

			noAudio = true;
			ShowPlayLavel(this.iconNum);
			
			BtnHome.GetComponent<BoxCollider> ().enabled = true;
		}

		header.SetActive (true);
		usv.Show (0.25f);
	}

	/// <summary>
	/// callIndex is the zero-based call index of the character named getName.
	/// </summary>
	public void ReplayBtn(string getName, int callIndex){
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);

		// Marks this as a replay, so InvokeDecline later returns to the list instead of the main
		// screen; ReplayBtn itself writes no save data.
		this.reCall = true;

		this.ScrollView.SetActive (false);
		this.phoneCallLayer.SetActive (true);
		// The picture and name come from iconNum, set by the last ShowPlayLavel, while getName and
		// callIndex choose the audio.
		callChara.sprite2D = callCharaList [iconNum];
		callName.text = namaeList [iconNum];
		
		BtnHome.GetComponent<BoxCollider> ().enabled = false;
		header.SetActive (false);
		usv.Hidden (0.25f);

		phoneCallLayer.SetActive (true);
		phoneCallLayer.GetComponent<PhoneCallLayer> ().Call (getName, callIndex, true, false);
	}

	public void Accept(){
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		
		// Without a network only the alert appears and nothing is charged. The first call skips
		// the jewel charge, and a refused charge offers the shop instead of calling.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			alert.ShowSingleAlert ("圏外またはインターネットに接続できないため通話できません", 
			                       delegate(bool success) {}, "確認");
		} else {
			bool isFlg = SaveDataManager.LoadBoolValueWithKey ("HDGKS7sddf");
			if (!isFlg) {
				StartCoroutine(CallPhoneWithSave(true));
			} else {
				bool accepted = usv.AddJewel(PHONE_JEWEL, true);

				if (!accepted) {
					alert.ShowMultiAlert ("ジュエルが足りません\nジュエルショップへ移動しますか？", 
					                      (bool success) => { if (success) { ChangeScene.Move ("ShopScene"); } }, "はい", "いいえ");
				} else {
					StartCoroutine(CallPhoneWithSave(true));
				}
			}
		}
	}

	public void Decline(){
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			alert.ShowSingleAlert ("圏外またはインターネットに接続できないため通話できません", 
			                       (bool success) => {}, "確認");
		} else {
			// A refused gold charge only shows an alert; nothing else changes.
			bool accepted = usv.AddGold(PHONE_GOLD, true);

			if (!accepted) {
				alert.ShowSingleAlert ("ゴールドが足りません\nミッションをプレイしてゴールドを貯めよう！", (bool success) => {}, "確認");
			} else {
				StartCoroutine(CallPhoneWithSave(false));
			}
		}
	}

	public void Call(){
		accept.GetComponent<Animator>().SetBool("callAccept", true);
		decline.GetComponent<Animator>().SetBool("call", true);
		decline2.GetComponent<Animator>().SetBool("callDec", true);
	}

	/// <summary>
	/// Steps back one screen: the main phone or call offer goes to the shop scene, the call list to
	/// the character picker, and the picker to the main phone buttons; otherwise nothing happens.
	/// </summary>
	public void BackBtn(){
		if(phoneBtn.activeSelf || callObj.activeSelf){
			ShopSceneManager.IsPlayVoice = false;
			ChangeScene.Move("ShopScene");
			MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		}else if(ScrollView.activeSelf){
			ScrollView.SetActive(false);
			phoneListObj.SetActive(true);
			MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		}else if(phoneListObj.activeSelf){
			phoneListObj.SetActive (false);
			phoneBtn.SetActive(true);
			phoneListBtn.SetActive(true);
			MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		}
	}

	private IEnumerator CallPhoneWithSave(bool isSave){
		
		yield return new WaitForSeconds (0.5f);
		
		this.reCall = false;
		// The free first call (its flag not yet set) charged no jewel.
		bool jewelCharged = SaveDataManager.LoadBoolValueWithKey ("HDGKS7sddf");
		
		callObj.SetActive (false);
		usv.SendUserData();
		
		phoneListBtn.SetActive (false);
		header.SetActive (false);
		usv.Hidden (0.25f);

		if (isSave) {
			SA_Singleton <AndroidGoogleAnalytics>.instance.SendView("キャラ着電 ジュエル");
		} else {
			SA_Singleton <AndroidGoogleAnalytics>.instance.SendView("キャラ着電 ゴールド");
		}
		
		// kind2 is requested when entry 19 of the same saved flag list that PhoneList checks is
		// set; otherwise kind1.
		string kind = "kind1";
		List<bool> data = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		bool isComp = data [19];
		if (isComp) {
			kind = "kind2";
			Debug.Log ("kind2");
		}
		
		string getName = string.Empty;
		string url = RANDOM_PHP_URL + "?kbn=" + kind;
		WWW www = new WWW (url);
		yield return www;
		// Every failure path refunds what was charged (second argument false), shows the network
		// alert and returns to the phone screen.
		if (www.error != null) {
			Debug.Log (url + "--" + www.error);
			alert.ShowSingleAlert("ネットワークに接続できません", (bool a) => {}, "確認");
			if(isSave) {
				if(jewelCharged) usv.AddJewel(PHONE_JEWEL, false);
			} else {
				usv.AddGold(PHONE_GOLD, false);
			}
			InvokeDecline();
			yield break;
		}
		getName = www.text;
		Debug.Log ("getName: " + getName);

		string result = string.Empty;
		url = RANDOM_PHP_URL + "?list";
		www = new WWW (url);
		yield return www;
		
		if (www.error != null) {
			alert.ShowSingleAlert("ネットワークに接続できません", (bool a) => {}, "確認");
			if(isSave) {
				if(jewelCharged) usv.AddJewel(PHONE_JEWEL, false);
			} else {
				usv.AddGold(PHONE_GOLD, false);
			}
			InvokeDecline();
			yield break;
		}
		result = www.text;
		Debug.Log ("result: " + result);

		int callIndex = -1;
		List<System.Collections.Hashtable> callList = null;
		// Accepts the call only if the key is in FILE_ARR and the play list and the index text
		// parses inside callList, e.g. 3 with 20 entries passes while empty text or 20 fails.
		bool validCall = FILE_ARR.Contains(getName)
			&& PlistParser.ParsTelPlayList().TryGetValue(getName, out callList)
			&& int.TryParse(result, out callIndex)
			&& callIndex >= 0 && callIndex < callList.Count;
		if (!validCall) {
			alert.ShowSingleAlert("ネットワークに接続できません", (bool a) => {}, "確認");
			if(isSave) {
				if(jewelCharged) usv.AddJewel(PHONE_JEWEL, false);
			} else {
				usv.AddGold(PHONE_GOLD, false);
			}
			InvokeDecline();
			yield break;
		}

		// Accept (isSave) adds the index to the recorded list and Decline to the received-only
		// list; an index already present is not added twice.
		string key = "dxs98HIJ8f" + getName;
		if (isSave) {
			key = "OGie8Ghbrr" + getName;
		}
		List<int> callData = SaveDataManager.LoadListValueWithKey<int>(key);
		if(!callData.Contains(callIndex)){
			callData.Add(callIndex);
			SaveDataManager.SaveListValueWithKey<int>(key, callData);
		}

		phoneCallLayer.SetActive (true);
		// The first-call flag is set only here, after validation, so a failed first attempt stays
		// free and its jewelCharged stays false, so no jewel is refunded.
		SaveDataManager.SaveBoolValueWithKey ("HDGKS7sddf", true);

		firstPlayAcceptBtn.SetActive (false);
		decline.GetComponent<Animator> ().SetBool ("call", false);
		phoneCallLayer.GetComponent<PhoneCallLayer> ().Call(getName, callIndex, false, isSave);

		
		yield return 0;
	}
}
