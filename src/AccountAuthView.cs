/*
 * Checks the entered mail address and password, sends them to the login API and saves the user
 * code and nickname that come back. Authentication turns away empty or placeholder input, builds
 * the test or production URL from the escaped values, shows the loading mask and starts the
 * StartRequest coroutine. When the response arrives, that coroutine hides the mask, parses the
 * JSON, and then either reports the failure or saves the user data, confirms the login and closes
 * the panel through CloseView. RegistAccount hides the panel while a yes/no dialog decides whether
 * the registration page opens in the browser.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;


public class AccountAuthView : MonoBehaviour {

	/// <summary>
	/// メールアドレス 
	/// </summary>
	public UILabel idTf;

	/// <summary>
	/// パスワード
	/// </summary>
	public UILabel passTf;

	/// <summary>
	/// ロード中のマスクUI
	/// </summary>
	public GameObject LoginMask;

	/// <summary>
	/// パネル表示アニメーション
	/// </summary>
	public TweenPosition TweenShow;

	/// <summary>
	/// パネル非表示アニメーション
	/// </summary>
	public TweenPosition TweenClose;

	/// <summary>
	/// アラート
	/// </summary>
	public AlertViewControler alert;

	/// <summary>
	/// マネージャクラス
	/// </summary>
	public StoryWordsRecSceneManager Manager;


	/// <summary>
	/// 使わない
	/// </summary>
	void Start () {
	
	}
	
	/// <summary>
	/// 使われない
	/// </summary>
	void Update () {		
	}

	/// <summary>
	/// ID(メールアドレス)とパス(パスワード)を使ってWEBAPIに問い合わせる
	/// </summary>
	public void Authentication()
	{
		string alertTtl;
		string alertMsg;

		// Only the exact placeholder strings count as empty, leading space included, so any other
		// text passes on to the request.
		if(idTf.text == string.Empty || idTf.text == " メールアドレス")
		{
			alertTtl = "エラー";
			alertMsg = "メールアドレスが未入力です";
			alert.ShowSingleAlert(alertTtl + "\n\n" + alertMsg, null, "確認");
	
			return;
		}else if(passTf.text == string.Empty || passTf.text == " パスワード")
		{
			alertTtl = "エラー";
			alertMsg = "パスワードが未入力です";
			alert.ShowSingleAlert(alertTtl + "\n\n" + alertMsg, null, "確認");
			return;
		}

		//デバッグ時はテスト環境のAPIを使う
		string url;
		// Both values are escaped before they are joined into the query, so characters such as &
		// or + in the address or password cannot split the parameters.
		string mail = WWW.EscapeURL(idTf.text), pass = WWW.EscapeURL(passTf.text);
		if(Prefix.isDebug)
		{
			url = "http://www.dubbing-site.example/sennyu/test_area/api/login.php?mail=" + mail + "&pass=" + pass;
		}else{
			url = "http://www.dubbing-site.example/sennyu/api/login.php?mail=" + mail + "&pass=" + pass;
		}

		// The text being replaced is the same escaped password that was appended, so the log shows
		// "&pass=***" in its place.
		Debug.Log("api " + url.Replace("&pass=" + pass, "&pass=***"));

		// The mask stays up until StartRequest gets a response; both the success branch and the
		// error branch turn it off.
		LoginMask.SetActive(true);

		StartCoroutine(StartRequest(url));
	}

	/// <summary>
	/// APIへリクエストする
	/// </summary>
	/// <returns>レスポンス</returns>
	/// <param name="url">URL</param>
    IEnumerator StartRequest(string url)
    {
        //Basic認証があるサイトにリクエスト
        WWWForm form = new WWWForm();
        form.AddField("name", "value");

        Hashtable headers = form.headers;
        // The header holds "Basic " plus the Base64 of the ASCII user:password pair. The postData
        // argument is null, so WWW sends a GET and the form only supplies the header table.
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("BASIC_USER:BASIC_PASSWORD"));

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.error == null)
        {
			Debug.Log(www.text);	//デバック用
			LoginMask.SetActive(false);
			
			JsonData jsonData = JsonMapper.ToObject(www.text);
			// A negative flg means the login was rejected; zero or any positive value is treated
			// as success.
			int success = (int)jsonData["result"]["flg"];

			if(success < 0)		//ログイン失敗
			{
				string alertTtl = "ログイン失敗";
				string alertMsg = "入力情報に誤りがあります";
				alert.ShowSingleAlert(alertTtl + "\n\n" + alertMsg, null, "OK");
			}else	//ログイン成功
			{
				JsonData dataDic = jsonData["result"]["data"];
				// The nickname and user code come back URL-escaped and are unescaped before they
				// are logged and saved.
				string userName = WWW.UnEscapeURL((string)dataDic["nickname"]);
				Debug.Log("名前 : " + userName);

				string userID = WWW.UnEscapeURL((string)dataDic["user_code"]);
				Debug.Log("ユーザーID : " + userID);

				//保存
				SaveDataManager.SaveStringValueWithKey( "afureko_uid", userID );
				// AfurekoPanel reads these keys: SetFooter checks for afureko_uid, and
				// ShowAfurekoListView loads it as the list owner.
				SaveDataManager.SaveStringValueWithKey( "afureko_uname", userName );

				string alertTtl = "ログイン完了";
				string alertMsg = "『" + userName + "』でログインしました";
				alert.ShowSingleAlert(alertTtl + "\n\n" + alertMsg, null, "確認");

				//画面を閉じる
				CloseView();
			}
		}
		else
		{
			Debug.Log(www.error);	//デバック用
			LoginMask.SetActive(false);
			
			string alertTtl = "エラー";
			string alertMsg = "ネットワークに接続できません";
			alert.ShowSingleAlert(alertTtl + "\n\n" + alertMsg, null, "確認");
		}
	}

	/// <summary>
	/// 新規登録サイトへ移動
	/// </summary>
	public void RegistAccount()
	{
		MusicManager.playOneShot("Sounds/SE/SE_02", 0.0f, 0.0f);
		// The panel hides while the dialog is up. The callback shows it again for either answer
		// and opens the browser only on "はい".
		gameObject.SetActive(false);
		alert.ShowMultiAlert("アフレコする？新規登録画面へ移動しますか？\nブラウザが起動します",new AlertViewControler.OnComplete((bool success) =>
		{
			gameObject.SetActive(true);

			if(success)
			{
                Application.OpenURL("http://www.dubbing-site.example/sennyu/entry.php");
			}

		}), "はい", "いいえ");
	}
	
	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		// Full alpha is restored first, and the tween is reset to its start, so the slide-in plays
		// again each time Show is called.
		GetComponent<UIPanel>().alpha = 1.0f;
		
		TweenShow.ResetToBeginning();
		TweenShow.PlayForward();
	}
	
	/// <summary>
	/// 非表示
	/// </summary>
	public void CloseView()
	{
		TweenClose.ResetToBeginning();
		TweenClose.PlayForward();
		
		// The footer refresh is requested right away, while the close tween is still playing.
		Manager.SetFooter();
	}
}
