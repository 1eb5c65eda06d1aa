/*
 * Runs the main menu scene. It sets button colors by unlock state, starts the BGM, fires the menu
 * animator triggers, scrolls the clouds and moves to other scenes. Coming from the title, Start
 * calls UpdateCheck one second later. ResourceCheck compares local asset bundles with expected
 * sizes and either shows the information view at once or, after an alert, has ResourceDownload
 * fetch missing files one at a time. The WebClient handlers only set progressValue,
 * resourceCheckCount and two flags. Update polls them each frame to redraw progress, finish or
 * retry. When the information view closes, DidClosedInformationView counts unread notices into
 * MailView.BadgeNum and sets up the menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ComponentModel;
using KiiCorp.Cloud.Storage;
using JsonOrg;

/// <summary>
/// 電話少女起動時に表示される最初の画面の制御を行います。
/// 各種UIの表示と、各画面へのパネル遷移を行います
/// </summary>
public class MainSceneManager : MonoBehaviour
{
	/// <summary>
	/// These values both pick the animator state Start restores and are compared with
	/// AppearMenuButtonType.
	/// </summary>
	public const int APPEAR_MAIN_MENU = 0;	// ゲームの最初の画面に遷移させるフラグ
	public const int APPEAR_SUB_MENU = 1;	// 電話画面に遷移させるフラグ

	/// <summary>
	/// Static, so it keeps its value when the scene is loaded again; Start and BackToMainScene read
	/// it.
	/// </summary>
	public static int AppearMenuButtonType = APPEAR_MAIN_MENU;	// 起動時に遷移させる場所のフラグ。初回はゲームの最初の画面

	// タイトルシーンから遷移してきたかどうか
	public static bool IsFromTitleTransited = false;
	
	// 雲を動かすパラメーター
	private const float ScreenRight = 715f;	
	/// <summary>
	/// Clouds that pass ScreenRight jump back to ScreenLeft in Update.
	/// </summary>
	private const float ScreenLeft = -715f;
	
	// メインメニューボタン
	public GameObject[] BtnMainMenu;
	// サブメニューボタン
	public GameObject[] BtnSubMenu;
	// 雲オブジェクト
	public GameObject MoveCloud1;	// 流れる雲
	public GameObject MoveCloud2;	// 静止雲
	// アニメーター
	public Animator MainMenuAnimator;

	// 通知用アラートコントローラー
	public AlertViewControler alert;
	
	// ファイルDL
	WebClient downloadClient = null;
	// DL進捗等を表示するグロサリーレイヤー
	public GlossaryLayerManager glossaryLayer;
	// DL進捗中のステータス
	public UILabel StatusLabel;
	
	// DL中の進捗を種別しているラベル
	public UILabel ProgressLabel;
	// DL中の進捗の値
	public float progressValue = 0f;
	// 残りのファイル数を表示するラベル
	public UILabel FileNumLabel;
	// 取得したファイル数
	public int fileNum = 0;
	// 進捗状況を表すプログレスバー
	public UIProgressBar ProgressBar;
	// ファイルのパスなど
	private string persistentDataPath;
	// DL完了する条件を満たしているかどうか
	private bool isDownLoadComp;
	// DLに失敗したかどうか
	private bool isDownLoadError;
	// DLチェック回数
	private int resourceCheckCount = 0;
	// DLする対象のファイルの名前配列
	private List<string> dlList;

	// 右下のメニューを１つにまとめたアイコン
	public GameObject IcoMenu;
	// お知らせ画面
	public InformationView InformationViewPanel;
	// ユーザープロフィール画面
	public GameObject ProfileViewPanel;

	// ミッションがクリアされるまで下線を無効にしたものは色変更するための項目
	public UIButton MenuBtnMission;
	// 復屋が解放されるまで色変更するための項目
	public UIButton MenuBtnContents;
	// コンテンツを一つも解放していない状態を示す色
	public Color ccGRAY;
	// 未確認のお知らせ件数を通知するバッジ
	public GameObject mailBadge;
	public UILabel mailBadgeLabel;

	// ユーザー情報表示用のUI
	public UserStatusView usv;

	// 点滅制御
	public Blinker blinker;

	// おすすめの新元素バッジ
	public GameObject daysBadge;

	// ログ確認用ラベル
	public UILabel DebugLabel;

	/// <summary>
	/// The mission list must hold at least two entries, because index 1 is read without a length
	/// check.
	/// </summary>
	void Start () {
		// ミッション解放状態チェック
		List<bool> missionStep = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		if (!missionStep[1]) {	// ミッション解放条件を満たしていなかったら、ミッションがクリアされるまで下線を無効にしたものを選択する
			MenuBtnMission.defaultColor = ccGRAY;
			MenuBtnMission.hover = ccGRAY;
			MenuBtnMission.pressed = ccGRAY;
		}

		// 復屋解放状態チェック
		int isShopOpen = SaveDataManager.LoadIntValueWithKey("GEYEwa8G1e");
		// The same saved key gates the shop in ToShopScene and the trial-phone alert in
		// StartMainMenu.
		if (isShopOpen <= 0) {		// 復屋解放条件を満たしていなかったら、ミッションがクリアされるまで下線を無効にしたものを選択する
			MenuBtnContents.defaultColor = ccGRAY;
			MenuBtnContents.hover = ccGRAY;
			MenuBtnContents.pressed = ccGRAY;
		}

		// BGMを流す。すでにほかのBGMが流れていた場合は重複させない
		if (!MusicManager.getAudioSource().isPlaying) {
			MusicManager.play("Sounds/BGM/BGM_T1");
		}

		// From the title the menu icon stays hidden until SetUI runs after the download and notice
		// steps; Invoke calls UpdateCheck by name after 1 second.
		if (IsFromTitleTransited) { // タイトルシーンから遷移したか
			IcoMenu.SetActive(false);
			// DLリソースのチェック
			Invoke("UpdateCheck", 1f);
		} else {
			// The sub-menu case jumps straight to the open state. Otherwise the type is
			// APPEAR_MAIN_MENU, so BackToMainScene goes on to StartMainMenu.
			if (AppearMenuButtonType == MainSceneManager.APPEAR_SUB_MENU) {
				ContentsSubMenu();	// 起動時のサブメニューオープン状態にする
			} else {
				BackToMainScene();
			}	
		}
	}

	/// <summary>
	/// メイン画面に戻ってきた時の状態を復元する
	/// </summary>
	private void BackToMainScene()
	{
		SetUI();
		if (AppearMenuButtonType == MainSceneManager.APPEAR_MAIN_MENU) {
			StartMainMenu();
			
		} else {
			ApperSubMenu();	// 起動時のサブメニューオープン状態にする
		}
	}

	/// <summary>
	/// アイコン画像や、ボタンなど再度状態を復元する
	/// </summary>
	private void SetUI()
	{
		// Many paths call SetUI, so the mail badge is refreshed each time and a new SetDaysBadge
		// coroutine starts on each call.
		IcoMenu.SetActive(true);
		SetMailBadge();
		StartCoroutine(SetDaysBadge());
	}


#region DL処理関連
	/// <summary>
	/// 起動時にDLが必要なファイルがあるかどうかをチェックして、処理を分岐させる
	/// </summary>
	private void UpdateCheck()
	{
		// Cached here for ResourceDownload, which builds each target path from it.
		persistentDataPath = Application.persistentDataPath;

		// DL
		ResourceCheck();
	}

	/// <summary>
	/// DLのチェックを行う
	/// </summary>
	private void ResourceCheck()
	{
		// DLするファイルのリストを生成
		dlList = new List<string>();
		// DLするファイル名　各言語対応したファイル名
		string[] fileNames = new string[]{
			"cv_ep.android.unity3d",
			"cv_rec.android.unity3d",
			"cv_tel.android.unity3d",
			"cv_mis.android.unity3d",
			"bgm.android.unity3d",
			"wp.android.unity3d",
			"bk.android.unity3d"
		};
		
		// 本体側の正しいサイズ
		long[] correctSizes = new long[]{
			174266500,
			36990568,
			50672620,
			2132244,
			39485688,
			40988836,
			61217316
		};
		
		// fileNames and correctSizes are parallel arrays: a file is queued when it is missing or
		// its size differs from the entry at the same index. Example: bgm missing and wp the wrong
		// size give dlList = [bgm, wp].
		for(int i=0; i < fileNames.Length; ++i) {
			// 本体側のファイルチェック
			string path = Application.persistentDataPath + "/" + fileNames[i];
			// ファイルの存在チェック
			if(!File.Exists(path)){
				dlList.Add(fileNames[i]);
				// The debug label collects per-file results so the check can be read on the
				// device.
				DebugLabel.text += "DLするファイル: " + fileNames[i];
			}else{
				DebugLabel.text += path + "\n";
				DebugLabel.text += string.Empty + FileDownLoader.GetFileSize(path) + "\n";
				Debug.Log(path + "---" + FileDownLoader.GetFileSize(path));
				DebugLabel.text += "------\n";
				if (FileDownLoader.GetFileSize(path) != correctSizes[i]) {
					dlList.Add(fileNames[i]);
					Debug.Log("DLします " + path + "---" + FileDownLoader.GetFileSize(path));
					DebugLabel.text += fileNames[i];
				}
			}
		}
		
		// With nothing to fetch the progress layer is hidden and the notice list opens directly,
		// with DidClosedInformationView as its close callback.
		if(dlList.Count == 0){
			// ローカルリソースが更新されていない場合はDLは行わない
			glossaryLayer.gameObject.SetActive(false);

			InformationViewPanel.Show(DidClosedInformationView, false);
		}else{
			// DLリソースがあった場合はダウンロードを確認するアラートを表示。
			alert.ShowSingleAlert("ダウンロードが必要なファイルがあります\n\n■Wi-Fi環境での実行をおすすめします\n■3G回線ではダウンロードにかかる時間が大幅に長くなる場合があります", 
			                                 delegate(bool status) {
				// The alert has a single confirm button, so the download starts as soon as it is
				// dismissed.
				glossaryLayer.gameObject.SetActive(true);		
				ResourceDownload();	// DLの本処理に遷移
			}, "確認");
		}
	}
	
	/// <summary>
	/// DLの本処理
	/// </summary>
	private void ResourceDownload()
	{	
		// resourceCheckCount starts at 0 and is advanced only by the completion handler, so a
		// retry fetches the same file again.
		string path = persistentDataPath + "/" + dlList[resourceCheckCount];
		Debug.Log (path);
		
		// Each file's URL is SERVER_URL plus "/" plus its file name.
		Uri uri = new Uri(Prefix.SERVER_URL + "/" + dlList[resourceCheckCount]);
		Debug.Log ("URL " + uri.ToString());
		
		try {
			// クライアントのインスタンス生成
			if(downloadClient == null) {
				downloadClient = new WebClient();
				// 非同期処理の完了ハンドラを設定する
				downloadClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloadClient_DownloadProgressChanged);
				downloadClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadClient_DownloadFileCompleted);
			}
		} catch(WebException e) {
			Debug.Log(e.ToString());
		}
		// 非同期版ファイルダウンロードを開始する
		downloadClient.DownloadFileAsync(uri, path);
	}
	
	// ダウンロードの進捗を表示
	private void downloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
	{
		// Percentage from 0 to 100 for the current file only, not for the whole list.
		progressValue = e.ProgressPercentage;
	}
	
	// ダウンロード完了時の処理。次のファイルがあれば続けてDLする
	private void downloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
	{
		// Cancel or error sets the error flag for Update to handle. Otherwise the last index ends
		// the run; with 3 files, index 2 finishing gives 2 + 1 == 3. Any earlier index moves on to
		// the next file.
		if(e.Cancelled){
			isDownLoadError = true;
		} else if (e.Error != null){
			Debug.Log(string.Empty + e.Error.Message);
			isDownLoadError = true;
		} else if(resourceCheckCount + 1 == dlList.Count){
			// DLが完了した際の処理 : DL完了を設定するフラグをtrueに
			isDownLoadComp = true;
		}else{
			resourceCheckCount++;
			ResourceDownload();
		}		
	}
	
	// ダウンロードが完了した際の処理
	public void DownloadComp()
	{
		// Cleared first so Update doesn't call DownloadComp again on later frames while the alert
		// is open.
		isDownLoadComp = false;

		alert.ShowSingleAlert("ダウンロード完了\n\nお待たせいたしました\n潜入ゲーム1st Storyをお楽しみください！", 
		                                 delegate(bool status) {
			glossaryLayer.gameObject.SetActive(false);
			// Opens the notice list with DidClosedInformationView as the close callback, the same
			// as when no download is needed.
			InformationViewPanel.Show(DidClosedInformationView, true);
		}, "確認");
	}
#endregion

	void Update()
	{
		// DLが必要な場合はfpsあたり値加算処理を行う
		if (glossaryLayer.gameObject.activeSelf) {
			// Example: progress 47 shows "47%" and a bar value of 0.47; index 1 of 3 files shows
			// "2/3".
			ProgressLabel.text = string.Empty + progressValue + "%";
			ProgressBar.value = progressValue / 100;
			FileNumLabel.text = string.Empty + (resourceCheckCount + 1) + "/" + dlList.Count;
			// DL完了したらDL完了処理を行う
			if (isDownLoadComp) {
				DownloadComp();
			}
			// DLに失敗したら同じファイルからやり直す
			if (isDownLoadError) {
				// Cleared before the alert so each failure shows one alert; its retry button
				// restarts the file at the current index.
				isDownLoadError = false;
				alert.ShowSingleAlert("エラー\n\nダウンロードできませんでした", delegate(bool status) {
					ResourceDownload();
				}, "再試行");
			}
		}

		// 雲のパラメーターを加算
		if (MoveCloud1.transform.localPosition.x < ScreenRight) {
			// Cloud 1 moves 3 units per second and cloud 2 moves 4, each wrapping from 715 back to
			// -715.
			MoveCloud1.transform.localPosition = new Vector3(MoveCloud1.transform.localPosition.x + Time.deltaTime * 3, MoveCloud1.transform.localPosition.y, MoveCloud1.transform.localPosition.z);
		} else {
			MoveCloud1.transform.localPosition = new Vector3(ScreenLeft, MoveCloud1.transform.localPosition.y, MoveCloud1.transform.localPosition.z);
		}
		if (MoveCloud2.transform.localPosition.x < ScreenRight) {
			MoveCloud2.transform.localPosition = new Vector3(MoveCloud2.transform.localPosition.x + Time.deltaTime * 4, MoveCloud2.transform.localPosition.y, MoveCloud2.transform.localPosition.z);
		} else {
			MoveCloud2.transform.localPosition = new Vector3(ScreenLeft, MoveCloud2.transform.localPosition.y, MoveCloud2.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// サブメニューを表示する
	/// </summary>
	public void ApperSubMenu()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");
		MainMenuAnimator.SetTrigger("APPEAR_SUB_MENU");
		// メインメニュー側のボタンを無効、サブメニュー側のボタンを有効
		BtnMainMenu[3].GetComponent<UIButton>().enabled = false;
		BtnSubMenu[4].GetComponent<UIButton>().enabled = true;
		SetUI();
	}
	
	/// <summary>
	/// サブメニューを非表示にする
	/// </summary>
	public void ApperMainMenu()
	{
		MusicManager.playOneShot("Sounds/SE/SE_03");
		MainMenuAnimator.SetTrigger("APPEAR_MAIN_MENU");
		SetUI();
		// サブメニュー側のボタンを無効、メインメニュー側のボタンを有効
		BtnSubMenu[4].GetComponent<UIButton>().enabled = false;
		BtnMainMenu[3].GetComponent<UIButton>().enabled = true;
	}

	/// <summary>
	/// ゲームの最初の画面を表示して、アニメーションでゲームのタイトルを表示する
	/// </summary>
	public void StartMainMenu()
	{
		// The trial-phone alert appears once: the flag is saved before the 2.6 second Invoke, so
		// later visits skip it even if the alert is dismissed.
		MainMenuAnimator.SetTrigger("START_MAIN_MENU");
		
		// ホーム画面に戻ってきた時に電話機能をお試しさせる。
		int isOpenedMIssion1 = SaveDataManager.LoadIntValueWithKey("GEYEwa8G1e");	// ミッション1クリア状態チェック
		bool isFreePhoneShown = SaveDataManager.LoadBoolValueWithKey("8gjOH83lei");	// おためし電話アニメーションが表示されたかどうか
		if (!isFreePhoneShown && isOpenedMIssion1 > 0) {
			SaveDataManager.SaveBoolValueWithKey("8gjOH83lei", true);	// 電話機能をお試しを行ったことにする
			
			Invoke("ShowFreePhoneAlert", 2.6f);
		}
	}
	
	/// <summary>
	/// サブメニューの電話機能が利用できることを通知する
	/// </summary>
	private void ShowFreePhoneAlert()
	{
		alert.ShowMultiAlert(
			"キャラクターと通話ができる『キャラ着電』\n初回無料！\n今すぐ体験しますか？",
			delegate(bool success) {
				if (success) {
					// Only "はい" changes scene; "いいえ" just closes the alert.
					ChangeScene.Move("PhoneScene");
				}
			},
			"はい", "いいえ");
	}

	/// <summary>
	/// サブメニューが表示された状態の表示を直接作る
	/// </summary>
	public void ContentsSubMenu()
	{
		// Sets the sub-menu end state without playing the appear animation or a sound.
		MainMenuAnimator.SetTrigger("CONTENTS_SUB_MENU");
		SetUI();
	}

	/// <summary>
	/// ユーザープロフィールを表示する
	/// </summary>
	public void ShowProfileView()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");	// 引数省略すると.mp3がついてエラー
		ProfileViewPanel.SetActive(true);
	}

	/// <summary>
	/// ユーザープロフィールを非表示にする
	/// </summary>
	public void HideProfileView()
	{
		MusicManager.playOneShot("Sounds/SE/SE_03");	// 引数省略すると.mp3がついてエラー
		ProfileViewPanel.SetActive(false);
	}

	/// <summary>
	/// タイトル経由で起動してきたときにお知らせボードを呼ぶ（通常時は起動演出終了時に呼ぶ）
	/// </summary>
	public void DidClosedInformationView()
	{
		// The flag is cleared at once, so only the first close after the title transition counts
		// notices; later closes take the else branch.
		if (IsFromTitleTransited) {
			IsFromTitleTransited = false;

			// 未読のお知らせがあるかどうかを表示するかどうか
			KiiBucket bucket = Kii.Bucket("mail");
			
			// クエリ作成
			KiiClause dataclause = KiiClause.Equals("ARMSaveKeyMailKind", 110);
			KiiQuery query = new KiiQuery(dataclause);
			// Counting uses at most 10 broadcast notices, the same limit as the notice list.
			query.Limit = 10;
			
			// クエリ実行
			bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception e) {
				// On a query error the menu is still set up, but BadgeNum and the badge are left
				// unchanged.
				if (e != null) {
					Debug.Log("err " + e.ToString());
					SetUI();
					IsFromTitleTransited = false;
					StartMainMenu();
					
				} else {
					// 取得してきたお知らせの個数
					int infoNum = result.Count;
					// infoNum starts at the result count and is lowered once for each read notice
					// and each notice addressed to another user.
					Debug.Log("メール総数 " + infoNum);

					// 取得してきたお知らせの中で、自分宛のメッセージか、全体向けのメッセージかをユーザーIDで判定
					string userId = SaveDataManager.LoadStringValueWithKey("ARMSaveUserID");

					// すでに読んだ判定の配列
					List<string> readFlgAr = SaveDataManager.LoadListValueWithKey<string>("ARMSaveKeyLogReadFlagAr");
					
					// 取得してきたお知らせの一つ一つに処理
					foreach(KiiObject obj in result) {
						if (obj.Has("ARMSaveKeyMailDataDic")) {
							JsonObject mailDataDic = obj.GetJsonObject("ARMSaveKeyMailDataDic");
							// 読んだものだったら数から取り除く
							if ( readFlgAr.Contains(mailDataDic.GetString("ARMSaveKeyMailDataDicDate") + mailDataDic.GetString("ARMSaveKeyMailDataDicTitle"))) {
								infoNum--;
								continue;
							}
						}
						// 自分宛か全体向けかを判定
						if (obj.Has("ARMSaveKeyMailUserID")) {	// 自分ID宛が判定可能であれば
							Debug.Log("自分のID宛じゃなかった" + obj.GetString("ARMSaveKeyMailUserID") + " --- " + userId);
							if (obj.GetString("ARMSaveKeyMailUserID") != userId) {
								infoNum--;	// 自分宛じゃなかったら数値をマイナスする
							}
						}
					}

					// The menu is set up inside the alert callback, so it waits until "確認" is
					// pressed.
					if (infoNum > 0) {	// 表示するお知らせの件数が０より大きかったら
						alert.ShowSingleAlert("メールが" + infoNum + "通届いています", delegate(bool status) {
							SetUI();
							IsFromTitleTransited = false;
							StartMainMenu();	// メニューを起動時の状態にする
						}, "確認");
					} else {	// 表示するお知らせの件数が０だったら情報をまとめて終了。通知はしない
						SetUI();
						IsFromTitleTransited = false;
						StartMainMenu();
					}
					// BadgeNum and the badge are updated straight away, before the alert is
					// dismissed.
					MailView.BadgeNum = infoNum;	// バッヂに表示する数も代入しておく

					SetMailBadge();
				}
			});
		} else {
			// バッジ設定
			SetUI();
			// Later closes only refresh the badges and show the main menu with its sound.
			ApperMainMenu();	// メニューを起動時の状態にする
		}
	}

	/// <summary>
	/// お知らせの件数表示バッジの制御
	/// </summary>
	public void SetMailBadge()
	{
		// A count of zero or below hides the badge; ShowDetailView lowers the count and calls
		// this.
		if (MailView.BadgeNum > 0) {
			mailBadge.SetActive(true);
			mailBadgeLabel.text = string.Empty + MailView.BadgeNum;
		} else {
			mailBadge.SetActive(false);
		}
	}
	
	/// <summary>
	/// 報酬ボタンのバッジ制御
	/// </summary>
	IEnumerator SetDaysBadge()
	{
		// The remote text is compared with the value saved under the key; any difference shows the
		// badge, and nothing here hides it again.
		WWW www = new WWW (Prefix.ZENRELIN_SV_URL + "/sennyudays/sennyudays_update.txt");
		
		yield return www;
		
		if (www.error == null) {
			string latestUpdate = www.text;
			string seenUpdate = SaveDataManager.LoadStringValueWithKey("mmmoiG8d88");
			if (latestUpdate != seenUpdate) {
				daysBadge.SetActive(true);
			}
		} else {
			Debug.Log(www.url);
			Debug.Log(www.error);
		}
	}
	
	/// <summary>
	/// お知らせを一覧表示する（このメソッドでのみお知らせ表示を行うとしていたが、 複数カ所から呼ぶように変更しています）
	/// </summary>
	public void ShowInformationView()
	{
		// No close callback is passed, so closing the list from this button doesn't run
		// DidClosedInformationView.
		InformationViewPanel.Show(null, true);
	}

	///　スプラッシュからの通常アニメ遷移ハンドラ郡
	/// <summary>
	/// パネル郡: ストーリー選択
	/// </summary>	
	public void ToStoryScene()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");	// 引数省略すると.mp3がついてエラー
		// The blink callback is empty; the scene change is requested at once, not after the blink.
		blinker.Blink(BtnMainMenu[0] ,20, 0.05f, delegate () {
			
		});
		// Disabling right away means a second tap can't start another scene change.
		BtnMainMenu[0].GetComponent<UIButton>().enabled = false;	// 連打防止
		ChangeScene.Move("StorySelectScene");
	}
	
	/// <summary>
	/// パネル郡: ミッション選択
	/// </summary>
	public void ToMissionScene()
	{
		List<bool> missionStep = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		// Same check as in Start: a locked mission shows the unlock condition and stays in this
		// scene.
		if (!missionStep[1]) {	// ミッション解放条件を満たしていなかったらミッションプレイ不可
			alert.ShowSingleAlert("ミッション\n\n解放条件\nストーリー第二話を聴く", null, "確認");
		} else {
			MusicManager.playOneShot("Sounds/SE/SE_01");	// 引数省略すると.mp3がついてエラー
			blinker.Blink(BtnMainMenu[1] ,20, 0.05f, delegate () {
				
			});
			BtnMainMenu[1].GetComponent<UIButton>().enabled = false;	// 連打防止
			ChangeScene.Move("MissionPreparationScene");
		}
	}

	/// <summary>
	/// サブメニュー: パネル郡
	/// </summary>
	public void ToPhoneScene()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");	// 引数省略すると.mp3がついてエラー
		blinker.Blink(BtnSubMenu[0] ,20, 0.05f, delegate () {
			
		});
		BtnSubMenu[0].GetComponent<UIButton>().enabled = false;	// 連打防止
		ChangeScene.Move("PhoneScene");
	}
	
	/// <summary>
	/// メッセージはまだ未実装
	/// </summary>
	public void ToMessageScene()
	{
		// Only an alert; no scene change.
		alert.ShowSingleAlert("近日公開！", delegate(bool success){}, "確認");
	}
	
	/// <summary>
	/// アルバム
	/// </summary>
	public void ToGalleryScene()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");	// 引数省略すると.mp3がついてエラー
		blinker.Blink(BtnSubMenu[2] ,20, 0.05f, delegate () {
			
		});
		BtnSubMenu[2].GetComponent<UIButton>().enabled = false;	// 連打防止
		ChangeScene.Move("GalleryScene");
	}

	/// <summary>
	/// 復屋
	/// </summary>
	public void ToShopScene()
	{
		int isShopOpen = SaveDataManager.LoadIntValueWithKey("GEYEwa8G1e");	// 復屋解放条件を満たしていなかったら復屋開かない
		// Same saved key and threshold as the shop button coloring in Start.
		if (isShopOpen <= 0) {
			alert.ShowSingleAlert("復屋\n\n解放条件\nミッションをプレイする", null, "確認");
		} else {
			MusicManager.playOneShot("Sounds/SE/SE_01");	// 引数省略すると.mp3がついてエラー
			// Set before the scene change so the shop scene can read it on arrival.
			ShopSceneManager.IsPlayVoice = true;	// ボイスをかける初回遷移フラグ
			blinker.Blink(BtnMainMenu[2] ,20, 0.05f, delegate () {
				
			});
			BtnMainMenu[2].GetComponent<UIButton>().enabled = false;	// 連打防止
			ChangeScene.Move("ShopScene");
		}
	}
	
	/// <summary>
	/// クレジット
	/// </summary>
	public void ToCreditScene()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");	// 引数省略すると.mp3がついてエラー
		blinker.Blink(BtnSubMenu[3] ,20, 0.05f, delegate () {
			
		});
		BtnSubMenu[3].GetComponent<UIButton>().enabled = false;	// 連打防止
		ChangeScene.Move("CreditScene");
	}
	
	/// <summary>
	/// 新元素シーンに遷移する
	/// </summary>
	public void ToSennyuDaysScene()
	{
		MusicManager.playOneShot("Sounds/SE/SE_02");	// 引数省略すると.mp3がついてエラー
		// Set before moving so the destination scene knows it was entered from here.
		SennyuDaysManager.IsBackManinscene = true; // メインシーンから遷移したフラグを有効に
		ChangeScene.Move("SennyuDaysScene");
	}

	void OnGUI()
	{
		// Debug buttons draw only when Prefix.isDebug is true and add gold, jewels or experience
		// through usv.
		if (Prefix.isDebug) {
			if (GUI.Button(new Rect(10, 10, 200, 100), "Add GOLD 100")) {
				usv.AddGold(100);
			}
			
			if (GUI.Button(new Rect(10, 150, 200, 100), "Add Jewel 100")) {
				usv.AddJewel(100);
			}
			
			if (GUI.Button(new Rect(10, 300, 200, 100), "Add Exp 10")) {
				usv.AddExp(10);
			}	

			if (GUI.Button(new Rect(10, 450, 200, 100), "Add Exp 100")) {
				usv.AddExp(100);
			}	
		}
	}
}
