/*
 * Runs the volume list screen and its detail view. Start fetches a plist of titles and then a
 * server update text, and fills the scroll view with one cell per title, newest first. The top
 * cell shows a new marker when the update text differs from the string that DaysNumber.Tap last
 * saved. A cell tap calls ShowDatail, which hides the list, shows the detail panel and loads that
 * volume's image; the previous and next buttons step through volumes 1 to daysList.Count. BackBtn
 * first returns from the detail view to the list, and from the list it leaves for MainScene or
 * GalleryScene depending on IsBackManinscene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SennyuDaysManager : MonoBehaviour {

	/// <summary>
	/// Static and rewritten on each list load: true when the top volume's new marker is shown.
	/// </summary>
	public static bool IsNewIcon = true;

	/// <summary>
	/// スクロールビュー
	/// </summary>
	public GameObject ScrollView;

	public ScrollViewUtil svu;

	/// <summary>
	/// サムネイル
	/// </summary>
	public GameObject thum;

	/// <summary>
	/// デイズ詳細画面
	/// </summary>
	public GameObject days;
	// 戻る
	public GameObject btn;

	/// <summary>
	/// 詳細データ
	/// </summary>
	/// 番号
	public UILabel daysDetailIndex;
	
	/// <summary>
	/// 年月
	/// </summary>
	public UILabel daysDetailTitle;
	
	/// <summary>
	/// 詳細画像
	/// </summary>
	public UIScrollView daysDetailScrollView;
	
	public UI2DSprite daysDetailSprite;
	
	private List<GameObject> detailMenu;
	
	private List<string> daysList;

	/// <summary>
	/// One-based volume number of the detail view; daysList is zero-based, hence the nowViewsIndex
	/// - 1 lookups.
	/// </summary>
	private int nowViewsIndex = 1;

	public GameObject Indicator;

	/// <summary>
	/// Read by BackBtn: when set, leaving the list goes to MainScene once and the flag is cleared.
	/// </summary>
	public static bool IsBackManinscene;

	// Use this for initialization
	void Start () {

		// 先に画像を破棄してメモリを確保する
		Resources.UnloadUnusedAssets ();

		//GoogleAnalytics
		AndroidGoogleAnalytics.instance.SendView("せんにゅうでいず");

		StartCoroutine(GetDaysPlist());
	}

	private IEnumerator GetDaysPlist(){
		string url = Prefix.DAYS_URL + "sennyuDays.plist";
		WWW www = new WWW (url);

		yield return www;

		// If either request fails, the coroutine stops with the list empty and the loading
		// indicator still shown.
		if (www.error != null){
			print (www.url);
			Debug.LogError("通信Error" + www.text);
			yield break;
		}

		svu.ResetPosition(ScrollView.GetComponent<UIScrollView>());

		string daysPlist = www.text;
		daysList = PlistParser.ParsSennyuDays(daysPlist);

		www = new WWW (Prefix.MEDEVE_SV_URL + "/sennyudays/sennyudays_update.txt");
		
		yield return www;
		
		if (www.error != null){
			print (www.url);
			Debug.LogError("通信Error" + www.text);
			yield break;
		}

		string aNewEp = www.text;
		string seenUpdate = SaveDataManager.LoadStringValueWithKey ("mmmoiG8d88");

		// Cells are placed 175 apart from y = 444 in reverse order. With 10 titles, i = 0 gets
		// position 9 (vol.010, the last title) at y 444, and i = 9 gets vol.001 at y -1131.
		for(int i = 0; i < daysList.Count;i++){
			GameObject go = NGUITools.AddChild(ScrollView,thum);
			go.transform.localPosition = new Vector2(0, 444 - (i*175));
			DaysNumber goDaysNum = go.GetComponent<DaysNumber>();
			goDaysNum.SetTitle(daysList.Count- 1 - i,daysList[daysList.Count-1 - i]);

			// 入門デイズの1番上の項目のみ判定
			if (i == 0) {
				// Only the top cell, the newest volume, is compared; when the texts match,
				// IsNewIcon is cleared and no marker shows.
				if (aNewEp != seenUpdate) {
					IsNewIcon = true;
					goDaysNum.ShowNewIcon();
				} else {
					IsNewIcon = false;
				}
			}
		}

		svu.ResetPosition(ScrollView.GetComponent<UIScrollView>());
		Indicator.SetActive (false);
	}

	/// <summary>
	/// daysIndex is the one-based number passed from DaysNumber. The indicator stays on until
	/// SetDatailImage runs, and the sprite is cleared so the previous image does not show in the
	/// meantime.
	/// </summary>
	public void ShowDatail(int daysIndex){
		ScrollView.SetActive (false);
		Indicator.SetActive (true);
		days.SetActive (true);
		btn.SetActive (true);

		svu.ResetPosition (daysDetailScrollView);

		nowViewsIndex = daysIndex;

		daysDetailIndex.text = "Vol." + nowViewsIndex.ToString ("D3");
		daysDetailTitle.text = daysList[nowViewsIndex - 1];
		daysDetailSprite.sprite2D = null;

		string getUrl = Prefix.DAYS_URL + "image/days_" + nowViewsIndex + ".png";
		var httpw = GetComponent<HttpWrapper>();
		httpw.GET(getUrl,SetDatailImage);
	}

	/// <summary>
	/// Runs on both success and failure: a failed fetch leaves the image empty but still resets the
	/// scroll and hides the indicator.
	/// </summary>
	public void SetDatailImage(bool status, WWW www){
		if (status) {				
			Texture2D tex = www.texture;
			daysDetailSprite.sprite2D = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		}

		svu.ResetPosition(daysDetailScrollView);
		Indicator.SetActive (false);
	}

	public void TapPrevBtn() {
		// Bounds are one-based: stepping below 1 or past daysList.Count shows a toast instead.
		if (nowViewsIndex > 1) {
			nowViewsIndex--;

			daysDetailSprite.sprite2D = null;
			daysDetailIndex.text = "Vol." + nowViewsIndex.ToString ("D3");
			daysDetailTitle.text = daysList[nowViewsIndex - 1];

			string getUrl = Prefix.DAYS_URL + "image/days_" + nowViewsIndex + ".png";
			var httpw = GetComponent<HttpWrapper>();
			httpw.GET(getUrl,SetDatailImage);

			Indicator.SetActive (true);
		} else {
			AndroidToast.ShowToastNotification("最初のページです");
		}
	}

	public void TapNextBtn() {
		if (nowViewsIndex < daysList.Count) {
			nowViewsIndex++;

			daysDetailSprite.sprite2D = null;
			daysDetailIndex.text = "Vol." + nowViewsIndex.ToString ("D3");
			daysDetailTitle.text = daysList[nowViewsIndex - 1];

			string getUrl = Prefix.DAYS_URL + "image/days_" + nowViewsIndex + ".png";
			var httpw = GetComponent<HttpWrapper>();
			httpw.GET(getUrl,SetDatailImage);

			Indicator.SetActive (true);
		} else {
			AndroidToast.ShowToastNotification("最後のページです");
		}
	}

	/// <summary>
	/// Hides the detail view if it is open; otherwise leaves the scene.
	/// </summary>
	public void BackBtn() {
		if (days.activeSelf) {
			ScrollView.SetActive (true);
			days.SetActive (false);
			btn.SetActive (false);
		} else {
			MusicManager.playOneShot("Sounds/SE/SE_03");

			if (IsBackManinscene) {
				IsBackManinscene = false;
				ChangeScene.Move ("MainScene");
			} else {
				ChangeScene.Move ("GalleryScene");
			}
		}
	}
}
