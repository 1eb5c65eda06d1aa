/*
 * Shows a notice screen built from a plist that is fetched the first time Show is called.
 * PlistDownload parses the plist's "text" and "banner" entries, and SetInfoSummary stacks spacer,
 * banner and text cells from the top of the scroll view downward. ShowDetailView, given one
 * notice's dictionary, swaps the list panel for a detail panel, loads the optional image through
 * the BannerDL coroutine and records the notice's tag as read under "info_already". The link
 * button asks for confirmation before opening a URL. Close hides the view and runs the callback
 * passed to the last Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class InformationView : MonoBehaviour {

	public delegate void DidClosedInformationView();
	/// <summary>
	/// Holds the callback from the most recent Show; each Show replaces it rather than queueing
	/// another, and Close runs it.
	/// </summary>
	private DidClosedInformationView tmpCallBack;

	public GameObject InfoPanel;
	public GameObject ScrollView;

	public GameObject InfoBannerPef;
	public GameObject InfoTextPref;
	public GameObject InfoPanelSpacerPref;

	private Dictionary<string,string> detailDict;

	public GameObject DetailPanel;
	public UILabel DetailDate;
	public UILabel DetailTitle;
	public UI2DSprite DetailImg;
	public UILabel DetailText;
	public UILabel DetailBtnLabel;
	public GameObject BtnLink;

	public AlertViewControler alert;

	/// <summary>
	/// Set as soon as the download starts, so later Show calls reuse the built list instead of
	/// fetching again and adding duplicate cells.
	/// </summary>
	private bool isInit;
	private string plist;

	private List<Dictionary<string,string>> infoTextArr;
	private List<Dictionary<string,string>> infoBannerArr;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Show(DidClosedInformationView callback = null,bool isSE = true) {
		tmpCallBack = callback;

		if(isSE) {
			MusicManager.playOneShot("Sounds/SE/SE_02");
		}

		gameObject.SetActive (true);

		if (!isInit) {
			StartCoroutine (PlistDownload());
			isInit = true;
		}
	}

	public void Close() {
		MusicManager.playOneShot("Sounds/SE/SE_03");
		gameObject.SetActive (false);

		if (tmpCallBack != null) {
			tmpCallBack();
		}
	}

	private IEnumerator PlistDownload() {

		// Waits one frame before the request is made.
		yield return null;

		string path = Prefix.MEDEVE_SV_URL + "inforesource/information_android.plist";

		WWW www = new WWW (path);
		yield return www;

		// On a network error the list stays empty, and because isInit is already true, later Show
		// calls do not retry.
		if (www.error != null){
			print (www.error);
			yield break;
		}

		plist = www.text;

		print (plist);
		infoTextArr = PlistParser.ParseNotice (plist, "text");
		infoBannerArr = PlistParser.ParseNotice (plist, "banner");

		SetInfoSummary ();
	}

	/// <summary>
	/// Lays cells out downward from y = 376 in the scroll view's local space. With two banners: the
	/// spacer sits at 376, the banners at 293.5 and 123.5 (150 tall, 20 apart, with no step after
	/// the last one), y then rises by 20 to 143.5, the text cells sit at 25.5 and -92.5 (118
	/// apart), and the closing spacer lands at -218.
	/// </summary>
	private void SetInfoSummary() {
		GetComponent<ScrollViewUtil> ().ResetPosition (ScrollView.GetComponent<UIScrollView> ());
		float y = 376f;
		float bannerHeight = 150f;
		float height = 20f;
		float spacerHeight = 15f;

		GameObject spacerGo = NGUITools.AddChild (ScrollView, InfoPanelSpacerPref);
		spacerGo.transform.localPosition = new Vector3 (0, y, 0);
		y -= spacerHeight / 2 + bannerHeight / 2;

		for (int i = 0; i < infoBannerArr.Count; i++) {
			GameObject go = NGUITools.AddChild (ScrollView, InfoBannerPef);
			go.transform.localPosition = new Vector3 (0, y, 0);

			if (i < infoBannerArr.Count - 1) {
				y -= bannerHeight + height;
			}

			go.GetComponent<infoCellItem> ().SetImage (infoBannerArr[i]);
		}

		y += height;

		float h = 118f;

		List<string> readTags = SaveDataManager.LoadListValueWithKey<string> ("info_already");

		for (int i = 0; i < infoTextArr.Count; i++) {
			GameObject go = NGUITools.AddChild (ScrollView, InfoTextPref);
			// y is decreased before it is used, so each text cell sits one step of h below the
			// previous position.
			go.transform.localPosition = new Vector3 (0, y -= h, 0);
			go.GetComponent<infoCellItem> ().SetLabel (infoTextArr [i]);

			// The new marker appears only for notices that carry a tag not yet in the saved read
			// list; untagged notices never get it.
			if (infoTextArr[i].ContainsKey("tag") && !readTags.Contains(infoTextArr[i]["tag"])) {
				go.GetComponent<infoCellItem> ().ShowNewIcon ();
			}

			if (i == infoTextArr.Count - 1) {
				go.GetComponent<infoCellItem> ().ShowEndLine ();
			}
		}

		spacerGo = NGUITools.AddChild (ScrollView, InfoPanelSpacerPref);
		spacerGo.transform.localPosition = new Vector3 (0, y-= (h + spacerHeight/2), 0);
	}

	/// <summary>
	/// dict holds one notice's key-value entries; a missing key gives an empty label rather than an
	/// error.
	/// </summary>
	public void ShowDetailView(Dictionary<string,string> dict) {
		detailDict = dict;

		InfoPanel.SetActive (false);

		DetailPanel.SetActive (true);

		DetailDate.text = dict.ContainsKey("date") ? dict["date"] : string.Empty;
		DetailTitle.text = dict.ContainsKey("title") ? dict["title"] : string.Empty;
		DetailText.text = dict.ContainsKey("detail") ? dict["detail"] : string.Empty;
		DetailBtnLabel.text = dict.ContainsKey("linkText") ? dict["linkText"] : string.Empty;

		// The old image is cleared and its download stopped first so the previous notice's
		// picture is not shown while loading, nor on a notice without one.
		DetailImg.sprite2D = null;
		StopCoroutine ("BannerDL");
		if (dict.ContainsKey ("image")) {
			StartCoroutine ("BannerDL");
		}

		// Marks the tag as read as soon as the detail opens, and saves only when the tag is new,
		// so the list holds each tag once.
		if (dict.ContainsKey ("tag")) {
			string tag = dict ["tag"];

			List<string> readTags = SaveDataManager.LoadListValueWithKey<string> ("info_already");

			if (!readTags.Contains (tag)) {
				readTags.Add (dict["tag"]);
				SaveDataManager.SaveListValueWithKey<string> ("info_already", readTags);
			}
		}

		// The link button appears only when the notice has both a label and a URL.
		if (dict.ContainsKey("linkText") && dict.ContainsKey("linkUrl")) {
			BtnLink.SetActive(true);
		} else {
			BtnLink.SetActive(false);
		}
	}

	/// <summary>
	/// Started by name so that StopCoroutine("BannerDL") can cancel it. It reads detailDict when it
	/// starts, so it fetches the image of the notice shown at that moment. A failed download leaves
	/// the image empty.
	/// </summary>
	private IEnumerator BannerDL() {
		
		string url = Prefix.MEDEVE_SV_URL + "inforesource/image/" + detailDict["image"];
		WWW www = new WWW (url);
		
		yield return www;
		
		if (www.error == null){
			Texture2D tex = www.texture;
			Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

			DetailImg.sprite2D = sprite;
		}
	}

	public void TapDetailViewbtn() {
		MusicManager.playOneShot("Sounds/SE/SE_02");

		// Does nothing unless the notice has both a URL and a confirmation text. The detail panel
		// is hidden while the alert is up and shown again whatever the answer, and the URL opens
		// only on confirm.
		if (detailDict.ContainsKey("linkUrl") && detailDict.ContainsKey("linkAlert")) {
			DetailPanel.SetActive(false);
			string msg = detailDict["linkAlert"];
			// Both capitalizations of the browser name are replaced with the generic word for
			// browser.
			msg = msg.Replace("safari","ブラウザ");
			msg = msg.Replace("Safari","ブラウザ");
			alert.ShowMultiAlert(msg,(bool success) => {
				if (success) {
					Application.OpenURL(detailDict["linkUrl"]);
				}
				DetailPanel.SetActive(true);
			});
		}
	}

	public void CloseDetailView() {
		MusicManager.playOneShot("Sounds/SE/SE_03");

		DetailPanel.SetActive (false);
		InfoPanel.SetActive (true);
	}
}
