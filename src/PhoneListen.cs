/*
 * One row of a character's call list. PhoneManager fills in the number, caption, character and
 * whether replay is allowed; the replay button then either asks for confirmation and calls back
 * into PhoneManager, or explains that the call wasn't recorded.
 */
using UnityEngine;

public class PhoneListen : MonoBehaviour {
	public UILabel listNum;
	public UILabel textLabel;

	private PhoneManager manager;

	public UI2DSprite replayBtn;
	public Sprite enabledSp;
	public Sprite disabledSp;
	private bool relaypEnabled;

	private int num;
	private string chara;


	// Use this for initialization
	void Start () {
		// manager is looked up here, so ReplayBtn needs Start to have run first.
		manager = FindObjectOfType<PhoneManager> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetNumber(int num) {
		this.num = num;
		// Shown one-based with two digits, so num 4 gives No.05; num itself stays zero-based for
		// ReplayBtn.
		listNum.text = "No." + (num + 1).ToString ("D2");
	}

	public void setTitle(string str) {
		textLabel.text = str;
	}

	public void setChara(string str) {
		this.chara = str;
	}

	public void BtnScript(bool repEnabled) {
		this.relaypEnabled = repEnabled;

		if (repEnabled) {
			replayBtn.sprite2D = enabledSp;
		} else {
			replayBtn.sprite2D = disabledSp;
		}
	}

	public void ReplayBtn() {
		string numStr = (num + 1).ToString("D2");

		if (relaypEnabled) {
			MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);

			manager.alert.ShowMultiAlert("録音No." + numStr + "を再生しますか？", delegate(bool success){
				if(success) {
					manager.ReplayBtn(chara, num);
				}
			}, "はい", "いいえ");
		} else {
			manager.alert.ShowSingleAlert("No." + numStr + "は録音されていません\n通話を録音するといつでも聴くことができます", null, "確認");
		}
	}
}
