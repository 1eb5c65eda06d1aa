/*
 * Lists notices from the "mail" bucket in Kii Cloud storage and shows one notice in a detail
 * panel. Show clears the old cells and calls GetMail. GetMail's asynchronous query callback passes
 * the results to SetMailSummary, which stacks spacer and cell prefabs down the scroll view.
 * ShowDetailView keeps the notice's dictionary in detailDict for BannerDL and TapDetailViewbtn. On
 * the first read it marks the notice read, lowers the static BadgeNum that MainSceneManager sets
 * and shows, and grants any jewel or gold through ReceivedReward. The detail panel is hidden while
 * an alert is up and shown again in the alert's callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using JsonOrg;

/// <summary>
/// 画面右下のメールボタンから表示されるお知らせパネルの処理を記述しているスクリプトです
/// </summary>
public class MailView : MonoBehaviour
{
	// お知らせ件数
	public static int BadgeNum;

	/// お知らせ一覧画面全体のオブジェクト
	public GameObject InfoPanel;
	/// スクロールビュー部分のオブジェクト
	public GameObject ScrollView;
	/// スクロールビュー上に配置するお知らせ表示用オブジェクト
	public GameObject InfoMailPref;
	/// スクロールビュー上でお知らせを表示するのに合わせて配置して使用するスペーサーのオブジェクト
	public GameObject InfoPanelSpacerPref;
	/// <summary>
	/// Set only by ShowDetailView; BannerDL and TapDetailViewbtn read it, so they need
	/// ShowDetailView to have run first.
	/// </summary>
	private JsonObject detailDict;

	/// お知らせの詳細ページパネル部分のオブジェクト
	public GameObject DetailPanel;
	/// お知らせ詳細ページに表示するラベル（本文以外）
	public UILabel DetailDate;
	public UILabel DetailTitle;
	public UILabel DetailText;
	public UILabel DetailBtnLabel;
	public UI2DSprite DetailImage;
	public UILabel DetailImageLabel;
	/// リンクがある場合の項目
	public GameObject BtnLink;
	public UILabel BtnLinkLabel;
	/// 画像がある場合の項目
	public GameObject DetalPlaceholderImage;
	

	// お知らせ詳細ページでのゴールド、ジュエル獲得を通知するアラートコントローラー
	public AlertViewControler alert;

	// ユーザー情報表示用のUI
	public UserStatusView usv;
	// よく使う機能、ほかのシーンのボタン画像更新のためのマネージャ
	public MainSceneManager manager;
	// ロード画面
	public GameObject indicator;

	void Start ()
	{
		
	}
	
	/// <summary>
	/// お知らせパネル画面を表示する
	/// </summary>
	public void Show()
	{
		MusicManager.playOneShot("Sounds/SE/SE_02");
		// The indicator stays on until GetMail's query callback turns it off, on success and on
		// error alike.
		indicator.SetActive(true);
		gameObject.SetActive(true);
		
		// Destroy takes effect at the end of the frame, so the old cells are gone before the
		// asynchronous query result adds new ones; without this, each Show would stack another set
		// of cells.
		GameObject[] cells = GameObject.FindGameObjectsWithTag("InfoCellItem");
		foreach (GameObject cell in cells) {
			GameObject.Destroy(cell);
		}
		

		// Kind 110 makes GetMail match on kind alone instead of also filtering by the current
		// user's ID.
		GetMail(110, false);	// 他案情報取得
	}

	void Update ()
	{
		
	}

	/// <summary>
	/// お知らせパネル画面を閉じる
	/// </summary>
	public void Close()
	{
		MusicManager.playOneShot("Sounds/SE/SE_03");
		// Hides the list without destroying its cells; the next Show rebuilds them.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// クラウドストレージに登録されているお知らせ情報を取得して、
	/// 該当するお知らせがあればリスト表示を行う
	/// </summary>
	/// <param name="kind">メール種別　110:全体向けのお知らせ　それ以外:個別ユーザーに対するお知らせ</param>
	/// <param name="isUpdate">取得回数の増加を行うかどうか（未使用）</param>
	public void GetMail(int kind, bool isUpdate)
	{
		KiiBucket bucket = Kii.Bucket("mail");

		// クエリ作成
		KiiClause dataclause = null;
		// 110 means broadcast notices, so only the kind is matched; any other kind also needs
		// ARMSaveKeyMailUserID equal to the current user's ID.
		if (kind == 110) {	// 全体向けに配信するお知らせ
			Debug.Log("管理者からのお知らせの場合");
			dataclause = KiiClause.Equals("ARMSaveKeyMailKind", kind);
		} else {
			KiiClause dataclause1 = KiiClause.Equals("ARMSaveKeyMailKind", kind);
			KiiClause dataclause2 = KiiClause.Equals("ARMSaveKeyMailUserID", ARM.GetMyUserID());
			dataclause = KiiClause.And(dataclause1, dataclause2);
		}
		KiiQuery query = new KiiQuery(dataclause);
		// Only the first page of up to 10 objects is used; no further pages are requested.
		query.Limit = 10;
		
		// クエリ実行
		bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception e) {
			indicator.SetActive(false);
			// On error nothing is listed, and the cells cleared by Show stay empty.
			if (e != null) {
				Debug.Log("err " + e.ToString());
			} else {
				//クエリ結果の処理
				SetMailSummary(result);
			}
		});
	}
	
	/// <summary>
	///  取得してきたお知らせ情報から、個別項目の生成を行う
	/// </summary>
	/// <param name="result">クエリによって取得してきたお知らせのリスト</param>
	private void SetMailSummary(KiiQueryResult<KiiObject> result)
	{
		// スクロールビュー部分でのお知らせ表示位置調整用のオフセット
		float offsetY = 464f;	// スクロール領域の基準となる高さ値
		float itemheight = 118.0f;	// 個別オブジェクトの高さ値
		float spacerSize = 15.0f;	// 間隔部分の高さ値
		
		// スクロールビューの移動が表示途中で行われてUIが崩れるのを防ぐために位置リセットを行う
		GetComponent<ScrollViewUtil>().ResetPosition(ScrollView.GetComponent<UIScrollView>());

		// 上部のスペーサー生成
		GameObject spacerObj = NGUITools.AddChild(ScrollView, InfoPanelSpacerPref);
		// Worked layout: the top spacer sits at y 464, then offsetY becomes 464 − 7.5 + 118 =
		// 574.5, so the first cell lands at 456.5 and the second at 338.5.
		spacerObj.transform.localPosition = new Vector3(0,offsetY,0);
		offsetY -= (spacerSize / 2);
		offsetY += itemheight;

		Debug.Log("offsetY" + offsetY);
		
		// 取得してきたお知らせの中で、自分宛のメッセージか、全体向けのメッセージかをユーザーIDで判定
		string userId = SaveDataManager.LoadStringValueWithKey("ARMSaveUserID");
		// Each object is checked against the user ID saved locally, so a broadcast that carries a
		// different user ID is still skipped here.
		for(int i=0; i < result.Count; i++) {
			JsonObject mailDataDic = null;
			// 自分宛か全体向けかを判定
			if (result[i].Has("ARMSaveKeyMailUserID") && result[i].GetString("ARMSaveKeyMailUserID") != userId) { // 自分宛じゃなかったらスキップ
				// Objects without ARMSaveKeyMailUserID pass as broadcasts; only a differing ID is
				// skipped.
				continue;
			}
			
			// An object with no data dictionary gets no cell and uses no vertical slot.
			if (result[i].Has("ARMSaveKeyMailDataDic")) {		// 付与データが含まれているかを判定
				mailDataDic = result[i].GetJsonObject("ARMSaveKeyMailDataDic");	// 表示用ディクショナリーを抽出
				
				// 項目生成
				GameObject mailObj = NGUITools.AddChild(ScrollView, InfoMailPref);
				// The compound assignment subtracts before the value is used, so every cell sits
				// one item height below the previous one.
				mailObj.transform.localPosition = new Vector3(0,(offsetY -= itemheight),0);
				Debug.Log("offsetY" + offsetY);
				mailObj.GetComponent<infoCellItem>().SetMailLabel(mailDataDic);
				
				// 閲覧フラグが立っているかどうか
				bool isReadFlg = ARM.IsReadMail(mailDataDic);
				// ShowNewIcon marks unread notices; ARM.IsReadMail decides from the same
				// dictionary that ShowDetailView later marks as read.
				if (!isReadFlg) {
					mailObj.GetComponent<infoCellItem>().ShowNewIcon();
				}
			}
		}
		// 下部のスペーサー生成
		spacerObj = NGUITools.AddChild(ScrollView, InfoPanelSpacerPref);
		// With two cells offsetY ends at 338.5, so the bottom spacer goes to 338.5 − (118 + 7.5) =
		// 213 and leaves scroll room below the last cell.
		spacerObj.transform.localPosition = new Vector3(0,offsetY -= (itemheight + spacerSize / 2),0);
	}

	/// <summary>
	/// お知らせ配信処理（現在は未使用のため、お知らせの配信は全て管理サイトから行うため、このメソッドは使用しません）
	/// </summary>
	/// 配信設定ユーザー、種別、お知らせ表示用の情報の辞書
	public void SendMail(string userID, int kind, Dictionary<string, string> dataDic)
	{
		KiiObject mailObj = Kii.Bucket("mail").NewKiiObject();
		mailObj["ARMSaveKeyMailKind"] = kind;		// メール種別
		mailObj["ARMSaveKeyMailUserID"] = userID;	// メールの送信先のユーザーID
		mailObj["ARMSaveKeyMailFromUser"] = ARM.GetMyUserID();	// メールを送ってくれたユーザーのID
		// Nickname and icon URL are written only when non-empty, so the object may lack those
		// fields.
		if (ARM.GetNickName() != string.Empty) {
			mailObj["ARMSaveKeyMailFromUserNickName"] = ARM.GetNickName(); // 送ってくれたユーザーのニックネーム
		}
		if (ARM.GetUserIconURL() != string.Empty) {
			mailObj["ARMSaveKeyMailFromUserIconURL"] = ARM.GetUserIconURL(); // 送ってくれたユーザーの画像アドレス
		}
		mailObj["ARMSaveKeyMailDataDic"] = dataDic; // 見せるためのディクショナリー
		// The save callback does nothing, so success or failure isn't reported to the caller.
		mailObj.Save(delegate(KiiObject savedObj, Exception e) {});
	}

	/// <summary>
	/// お知らせの詳細ページパネルを表示する
	/// </summary>
	/// ラベル情報のディクショナリー
	public void ShowDetailView(JsonObject dataDic)
	{
		// Stored before anything else because BannerDL, started below, reads the image URL from
		// this field.
		detailDict = dataDic;
		// Label部分情報の更新
		DetailDate.text = (dataDic.Has("ARMSaveKeyMailDataDicDate")) ? dataDic.GetString ("ARMSaveKeyMailDataDicDate") : string.Empty;
		DetailTitle.text = (dataDic.Has("ARMSaveKeyMailDataDicTitle")) ? dataDic.GetString ("ARMSaveKeyMailDataDicTitle") : string.Empty;

		// 画像の表示非表示
		DetailImage.sprite2D = null;
		// The sprite is cleared first so the previous notice's banner doesn't show while the new
		// one downloads. With an image the description goes under the image and the body is blank;
		// without one it goes in the body.
		if (dataDic.Has("ARMSaveKeyMailDataDicImageURL")) {	// 画像がある場合
			DetailImageLabel.text = (dataDic.Has("ARMSaveKeyMailDataDicDescription")) ? dataDic.GetString("ARMSaveKeyMailDataDicDescription") : string.Empty;
			DetailText.text = string.Empty;
			DetalPlaceholderImage.SetActive(true);

			// StartCoroutine runs BannerDL up to its first yield at once, so the URL is read from
			// this dictionary before the method returns.
			StartCoroutine(BannerDL());
		} else {	// 画像がない場合
			DetailImageLabel.text = string.Empty;
			DetailText.text = (dataDic.Has("ARMSaveKeyMailDataDicDescription")) ? dataDic.GetString("ARMSaveKeyMailDataDicDescription") : string.Empty;
			DetalPlaceholderImage.SetActive(false);
		}
		// Web遷移用のリンクの表示非表示
		if (dataDic.Has("ARMSaveKeyMailDataDicLinkTitle")) {
			// リンクに飛ばすボタンの表示非表示
			BtnLink.gameObject.SetActive(true);
			// リンクに飛ばすボタンの名称を設定
			BtnLinkLabel.text = dataDic.GetString("ARMSaveKeyMailDataDicLinkTitle");
		} else {
			// 非表示
			BtnLink.gameObject.SetActive(false);
		}

		// 一覧表画面を非表示に、詳細ページ画面を表示する
		InfoPanel.SetActive(false);
		DetailPanel.SetActive(true);
		
		// メール閲覧フラグが立っているかどうか
		bool isReadFlg = ARM.IsReadMail(dataDic);
		// Read marking, badge decrement and reward happen only on the first view; reopening a read
		// notice grants nothing.
		if (!isReadFlg) {	// 閲覧フラグが立っていなければ
			// 閲覧フラグ立て込み
			ARM.ReadMail(dataDic);
			// 読んでいないお知らせの件数を減らす
			BadgeNum--;
			// バッジ表示処理
			manager.SetMailBadge();
			
			// 送られてくるお知らせに付与情報がある場合は、獲得処理を行う
			int reward = (dataDic.Has("ARMSaveKeyMailDataDicJewel")) ? dataDic.GetInt("ARMSaveKeyMailDataDicJewel") : 0;
			// The sum only decides whether ReceivedReward runs; for example jewel 0 and gold 50
			// give 50, so the gold is granted.
			reward += (dataDic.Has("ARMSaveKeyMailDataDicGold")) ? dataDic.GetInt("ARMSaveKeyMailDataDicGold") : 0;
			if (reward > 0) {
				ReceivedReward(dataDic);
			}
		}
	}

	/// <summary>
	/// 表示用のディクショナリーに画像が含まれていたら、その表示を行う
	/// </summary>
	IEnumerator BannerDL()
	{
		string url = detailDict.GetString("ARMSaveKeyMailDataDicImageURL");
		WWW www = new WWW (url);
		
		yield return www;
		
		// On a download error the sprite stays null and only the image label text shows.
		if (www.error == null) {
			Texture2D tmpTexture = www.texture;
			// The sprite covers the whole texture with a centered pivot.
			Sprite tmpSprite = Sprite.Create(tmpTexture, new Rect(0,0,tmpTexture.width,tmpTexture.height), new Vector2(0.5f,0.5f));
			DetailImage.sprite2D = tmpSprite;
		}
	}

	/// <summary>
	/// お知らせの詳細ページパネルを非表示にして、お知らせ一覧に戻る
	/// </summary>
	public void CloseDetailView()
	{
		MusicManager.playOneShot("Sounds/SE/SE_03");
		InfoPanel.SetActive(true);
		DetailPanel.SetActive(false);
	}

	/// <summary>
	/// お知らせの付与情報があったら、そのアラートを表示して情報の付与処理を行う
	/// </summary>
	/// <param name="dataDic">お知らせ情報のディクショナリー</param>
	private void ReceivedReward(JsonObject dataDic)
	{
		// Example: jewel 5 and gold 100 build "ジュエル×5個受け取りました" and "100ゴールド受け取りました" on two lines;
		// gold alone gives one line with no leading newline.
		string msg = string.Empty;

		// 通知に送るジュエル数、ゴールド数
		int j_num = 0;
		int g_num = 0;
		// 付与情報があれば、その旨通知するアラートを表示
		if (dataDic.Has("ARMSaveKeyMailDataDicJewel")) {
			j_num = dataDic.GetInt("ARMSaveKeyMailDataDicJewel");
			msg = "ジュエル×" + j_num + "個受け取りました";
		}
		if (dataDic.Has("ARMSaveKeyMailDataDicGold")) {
			g_num = dataDic.GetInt("ARMSaveKeyMailDataDicGold");
			if (msg != string.Empty) {
				msg += "\n";
			}
			msg += string.Empty + g_num + "ゴールド受け取りました";
		}

		// The detail panel is hidden while the alert is up and shown again in its callback.
		if (msg != string.Empty) {
			DetailPanel.SetActive(false);
			alert.ShowSingleAlert(msg, delegate(bool success) {
				// 通知内容に合わせてしてUIを更新
				DetailPanel.SetActive(true);
				// Currency is added only after the alert is confirmed, and zero amounts are
				// skipped before SendUserData pushes the totals.
				if (j_num > 0) {
					usv.AddJewel(j_num);
				}
				if (g_num > 0) {
					usv.AddGold(g_num);
				}
				usv.SendUserData();
			}, "確認");
		} else {
			DetailPanel.SetActive(true);
		}
	}

	/// <summary>
	/// お知らせの詳細ページの遷移ボタンが押された時の処理
	/// Web遷移前にアラートを表示する
	/// </summary>
	public void TapDetailViewbtn()
	{
		// The panel is hidden first and shown again in the alert callback whatever the answer.
		MusicManager.playOneShot("Sounds/SE/SE_02");
		DetailPanel.SetActive(false);

		string alertText = detailDict.GetString("ARMSaveKeyMailDataDicAlertText");
		// Replace is case-sensitive, so both spellings are replaced separately.
		alertText = alertText.Replace("safari", "ブラウザ");
		alertText = alertText.Replace("Safari", "ブラウザ");
		
		alert.ShowMultiAlert(alertText, delegate(bool success) {
			// アラートで「はい」が押されたか
			if (success) {
				// Web遷移
				Application.OpenURL(detailDict.GetString("ARMSaveKeyMailDataDicWeb"));
			}
			// The URL opens only on "はい"; the detail panel returns for either answer.
			DetailPanel.SetActive(true);
		}, "はい", "いいえ");
	}
}
