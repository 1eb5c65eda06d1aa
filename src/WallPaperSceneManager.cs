/*
 * Runs the wallpaper gallery. Start loads the reward conditions and a saved list of unlock flags,
 * and listSort then builds one cell per wallpaper in a three-column grid. The thumbnails come from
 * an asset bundle file loaded on first use, and locked wallpapers get a locked picture instead.
 * The sort buttons only show or hide cells that are already built. A cell tap calls ShowSavePanel,
 * which either describes how to unlock a locked wallpaper or shows the full image with tweens.
 * SaveImageDisplayed then writes that image as a PNG under the directory from
 * PlcrAndroidGalleryUtil.CallGetESD and asks for it to be scanned, and the bundle is unloaded when
 * this object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallPaperSceneManager : MonoBehaviour {

	private const int SORT_ALL = 10;
	private const int SORT_EXIST = 11;

	/// <summary>
	/// スクロールビュー
	/// </summary>
	public GameObject ScrollView;
	
	public GameObject wallpaper;

	public AlertViewControler alert;

	UI2DSprite sprite;
	
	/// <summary>
	/// Loaded lazily by GetWpEpAsset and kept until OnDestroy.
	/// </summary>
	AssetBundle wpEpAsset;
	
	private List<GameObject> detailMenu;
	
	/// <summary>
	/// Indexed by zero-based wallpaper position; it must hold at least 20 entries, since listSort
	/// reads each of the 20 and ShowSavePanel reads wpNum - 1.
	/// </summary>
	private List<bool> unlockedArr;
	private List<Dictionary<string,string>> rewardArr;

	public GameObject SavePanel;
	public UI2DSprite SavePanelImage;
	public GameObject SavePanelLabel;
	public GameObject SavePanelShade;
	public GameObject SavePanelBackBtn;

	/// <summary>
	/// One-based number of the wallpaper in the open save panel, used for the saved file name.
	/// </summary>
	private int ImageDisplayedNum;

	public GameObject header;

	private bool isPstionInitFlg;

	// Use this for initialization
	void Start () {
		//GoogleAnalytics
		AndroidGoogleAnalytics.instance.SendView("壁紙");

		rewardArr = PlistParser.ParseRewards("wallpaper");
		unlockedArr =  SaveDataManager.LoadListValueWithKey<bool> ("HUGE7#g8");
		listSort (SORT_ALL);
	}
	
	// Update is called once per frame
	void Update () {
		// Runs once, on the first frame, placing the scroll view 533 units below the header's
		// current local y.
		if (!isPstionInitFlg) {
			ScrollView.transform.localPosition = new Vector2 (0, header.transform.localPosition.y - 533f);
			isPstionInitFlg = true;
		}
	}

	// カタログソート（１ページ３つ。１ページに９アイテム）
	private void listSort(int sortType) {

		// ソートタイプによって、コレクションの取得を変える

		int totalCnt = 20;
		// 20 wallpapers in rows of 3 give yCnt = 20 / 3 + 1 = 7 rows, the last holding 2; the
		// index check leaves the third slot of that row empty.
		int pageCount = 3;

		int yCnt = totalCnt / pageCount + 1;
		int index = 0;

		detailMenu = new List<GameObject>();

		for (int y = 0; y < yCnt; y++) {
			for (int x = 0; x < pageCount; x++) {

				if(index < totalCnt){

					bool isUnlock = true;
					var assetName = "s_wp_" + (index + 1) + "-568h@2x";
					Sprite sprtie = GetWpEpAsset ().Load (assetName, typeof(Sprite)) as Sprite;

					// With SORT_ALL, a locked entry shows the locked picture and is flagged. With
					// SORT_EXIST it is skipped, and x is stepped back so that the next unlocked
					// wallpaper fills the same column.
					if(!unlockedArr[index]){

						if(sortType == SORT_ALL) {
							sprtie = GetWpEpAsset().Load ("wp_locked-568h@2x",typeof(Sprite)) as Sprite;
							isUnlock = false;
						} else if (sortType == SORT_EXIST) {
							x--;
							index++;
							continue;
						}
					}



					GameObject intantiatedPrefab = NGUITools.AddChild(ScrollView,wallpaper);

					WallPaper goWpa = intantiatedPrefab.GetComponent<WallPaper>();

					// Columns sit at x = -213, 1 and 215 (213 wide plus a 1-unit gap, centred on
					// the middle column); rows are 418 apart, starting at y = 266.
					float w = x * 213f + 1f * x - 213f;
					intantiatedPrefab.transform.localPosition = new Vector2 (w,266 - (y*418));

					detailMenu.Add(intantiatedPrefab);

					goWpa.SetNumber(index);
					goWpa.SetSprite(sprtie);
					goWpa.isUnlock = isUnlock;
					index++;
				}
			}
		}

		ScrollView.GetComponent<UIScrollView> ().ResetPosition ();
	}

	/// <summary>
	/// Reactivates every cell built by listSort.
	/// </summary>
	public void TapSortAll() {
		foreach (GameObject go in detailMenu) {
			go.SetActive(true);
		}

		ScrollView.GetComponent<UIScrollView> ().ResetPosition ();
	}
	/// <summary>
	/// Only deactivates locked cells; the others keep their grid slots, so hidden cells leave gaps.
	/// </summary>
	public void TapSortExist() {

		foreach (GameObject go in detailMenu) {
			WallPaper wp = go.GetComponent<WallPaper>();
			if(!wp.isUnlock) {
				go.SetActive(false);
			}
		}

		ScrollView.GetComponent<UIScrollView> ().ResetPosition ();
	}

	/// <summary>
	/// wpNum is one-based, from WallPaper. For a locked wallpaper with point "3", the message gives
	/// the reward, then the unlock condition with a remaining count of 3 before desc; a point of 0
	/// or less drops the count. int.Parse throws if point is not an integer.
	/// </summary>
	public void ShowSavePanel(int wpNum) {
		MusicManager.playOneShot("Sounds/SE/SE_02");
		if(!unlockedArr[wpNum-1]) {
			Dictionary<string,string> dict = rewardArr[wpNum-1];
			string reward = dict["reward"];
			string desc = dict["desc"];
			string point = dict["point"];
			string msg = reward + "\n\n解放条件\nあと" + point + "回" + desc;
			if (int.Parse(point) <= 0) {
				msg = reward + "\n\n解放条件\n" + desc;
			}
			alert.ShowSingleAlert(msg);
		} else {
			ImageDisplayedNum = wpNum;
			// Loads the full-size image; the grid uses the "s_wp_" thumbnails.
			var assetName = "wp_" + wpNum + "-568h@2x";
			SavePanelImage.sprite2D = GetWpEpAsset ().Load (assetName, typeof(Sprite)) as Sprite;
			SavePanel.SetActive(true);
			UIPanel anipanel = SavePanel.GetComponent<UIPanel>();
			// Depth 2 raises the panel; HideSavePabel sets it back to -2.
			anipanel.depth = 2;
			// Each tween is reset before it plays, so the entrance animation replays on every
			// open.
			SavePanelImage.GetComponent<TweenAlpha>().ResetToBeginning();
			SavePanelImage.GetComponent<TweenScale>().ResetToBeginning();
			SavePanelLabel.GetComponent<TweenAlpha>().ResetToBeginning();
			SavePanelShade.GetComponent<TweenAlpha>().ResetToBeginning();
			SavePanelBackBtn.GetComponent<TweenAlpha>().ResetToBeginning();
			
			SavePanelImage.GetComponent<TweenAlpha>().PlayForward();
			SavePanelImage.GetComponent<TweenScale>().PlayForward();
			SavePanelLabel.GetComponent<TweenAlpha>().PlayForward();
			SavePanelShade.GetComponent<TweenAlpha>().PlayForward();
			SavePanelBackBtn.GetComponent<TweenAlpha>().PlayForward();
		}
	}

	public void HideSavePabel() {
		MusicManager.playOneShot("Sounds/SE/SE_03");
		SavePanel.SetActive(false);
		UIPanel anipanel = SavePanel.GetComponent<UIPanel>();
		anipanel.depth = -2;
	}

	/// <summary>
	/// アルバムに保存する
	/// </summary>
	public void SaveImageDisplayed() {
		MusicManager.playOneShot("Sounds/SE/SE_02");
		// The save runs only if the user confirms.
		alert.ShowMultiAlert("この壁紙を保存しますか？",(bool success) => {
			if(success){
				try{
					// ESDを取得
					string esd = PlcrAndroidGalleryUtil.CallGetESD ();
					
					// ファイルのpathを定義
					string path = esd + "/1stStory/";
					// For wallpaper 5 the file is wp_5.png inside the 1stStory folder.
					string filename = "wp_"+ ImageDisplayedNum +".png";
					
					if (!System.IO.Directory.Exists(path)) {
						System.IO.Directory.CreateDirectory (path);
					}
					
					//画像ファイルをEncodeしてbyte配列を作成
					Sprite sp = SavePanelImage.sprite2D;
					// Encodes the sprite's whole texture as it was loaded from the bundle.
					Texture2D tex = sp.texture;
					byte[] buf = tex.EncodeToPNG ();
					
					//画像ファイルをbyte配列から取得しアルバムに保存
					if (path.Length > 0) {
						System.IO.File.WriteAllBytes (path + filename, buf);
					}
					
					//アルバム更新
					PlcrAndroidGalleryUtil.CallOnScanCompleted (path + filename);
					alert.ShowSingleAlert("画像を保存しました");
				}catch(System.Exception e){
					Debug.Log(e);
					alert.ShowSingleAlert("画像を保存に失敗しました");
				}
			}
		});
	}

	private void OnDestroy() {
		// Unload(true) also destroys the sprites that were loaded from the bundle.
		wpEpAsset.Unload (true);
	}

	/// <summary>
	/// Opens the bundle file from persistent data on the first call and reuses it afterwards.
	/// </summary>
	private AssetBundle GetWpEpAsset() {
		if (wpEpAsset == null) {
			string path = Application.persistentDataPath + "/wp.android.unity3d";
			wpEpAsset = AssetBundle.CreateFromFile(path);
		}

		return wpEpAsset;
	}
}
