/*
 * Shows a paged list of the user's favourite dubbing recordings or scripts for the current episode
 * and downloads the entry the user picks. InitUploadWithListType stores the list type, user and
 * episode, clears old cells and starts GetResource, which chooses the icon, colours and API by
 * type, fetches page 1 and lays out cells through SetScrollView. AddListItem fetches the page
 * named in nextPage and adds its cells below lastCell. SendList asks for confirmation, then
 * GetDataList sends recordings to ProcessingOfRec and scripts to ProcessingOfSerif. A recording
 * download saves a name file and an icon, then the voice files one after another through
 * WebClient; each completion either starts the next file or sets a flag, and Update turns those
 * flags into UI changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using System.IO;
using System.Text;
using System.Net;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// アフレコ選択ビュー
/// </summary>
public class AfurekoListView : MonoBehaviour {
	/// <summary>
	/// The declared order makes Rec 0 and Serif 1; these int values are what _listType is compared
	/// against throughout.
	/// </summary>
	public enum ListType {
		kkListType_Rec,
		kkListType_Serif,
	};

    // 一覧の種類・取得対象ユーザーID・対象エピソード
    private int _listType;
    private string _userID;
    private int _ep;
	/// <summary>
	/// The page number from the last list response; AddListItemProgress puts it into the next
	/// request.
	/// </summary>
	private int nextPage;

    /// <summary>
    /// The bottom cell laid out so far. AddListItemProgress places new cells below its y, so it
    /// must be set by an earlier SetScrollView with at least one item.
    /// </summary>
    private GameObject lastCell;

    /// <summary>
    /// ユーザー情報を表示するTweenPosition
    /// </summary>
    public TweenPosition ShowAnim;
	
	/// <summary>
	/// アイコン(RecまたはBook)
	/// </summary>
	public UI2DSprite Icon;
	
	/// <summary>
	/// Book用アイコン
	/// </summary>
	public Sprite afureko_book;
	
	/// <summary>
	/// Rec用アイコン
	/// </summary>
	public Sprite afureko_rec;
	
	/// <summary>
	/// 見出し
	/// </summary>
	public UILabel favTitleLabel;
	
	/// <summary>
	/// エピソード書き
	/// </summary>
	public UILabel epStrLabel;
	
	/// <summary>
	/// 線１
	/// </summary>
	public UI2DSprite Line1;
	
	/// <summary>
	/// 線２
	/// </summary>
	public UI2DSprite Line2;

    /// <summary>
    /// ScrollViewパネル
    /// </summary>
    public GameObject ScrollView;

    /// <summary>
    /// セルオブジェクト
    /// </summary>
    public GameObject dl_scenarioCell;

    /// <summary>
    /// 『一覧を取得しています･･･』ラベル
    /// </summary>
    public GameObject WaitingLabel;

    /// <summary>
    /// ダイアログ
    /// </summary>
    public AlertViewControler alert;
	
	/// <summary>
	/// 読み込みコンプ
	/// </summary>
	public GameObject LoadCompSp;

    /// <summary>
    /// ダウンロード中マスクアニメ
    /// </summary>
    public GameObject DownloadMask;


    //ダウンロード用
    private WebClient downloadClient;
    /// <summary>
    /// A 1-based counter that is the current key into downloadDataDic and the three-digit number in
    /// the saved mp3 name.
    /// </summary>
    private int resourceCheckCount;
    /// <summary>
    /// The "serif" object from the recording response, with keys "1" to "n"; its Count ends the
    /// download chain.
    /// </summary>
    private JsonData downloadDataDic;
    private string appFilePath;
    /// <summary>
    /// This flag and isDownLoadError are set by the WebClient callback and are read and cleared
    /// only in Update.
    /// </summary>
    private bool isDownLoadComp = false;
    private bool isDownLoadError = false;

    /// <summary>
    /// The list endpoint chosen by GetResource. AddListItemProgress reuses it for later pages, so
    /// GetResource must run first.
    /// </summary>
    private string indexUrl;
	
	// Use this for initialization
	void Start () {
		
		//エピソードを更新
		List<Dictionary<string, string>> storyMaps = PlistParser.ParsStoryInfoData();
		// epIndex is 1-based and the story list is 0-based; for episode 3 this reads entry 2.
		string epNum = storyMaps[ StoryWordsRecSceneManager.epIndex - 1 ][ "episode" ];
		string title = storyMaps[ StoryWordsRecSceneManager.epIndex - 1 ][ "title" ];
		epStrLabel.text = epNum + "『" + title + "』";
	}
	
	// Update is called once per frame
	void Update () {
        // The flag is cleared before acting, so the mask is hidden and the view closed only once
        // per completed download.
        if (isDownLoadComp)
        {
            isDownLoadComp = false;

            //DL画面フェードアウト
            DownloadMask.SetActive(false);

            //画面閉じる
            CloseView();
        }

        //DL失敗（リストからもう一度選べる）
        if (isDownLoadError)
        {
            isDownLoadError = false;
            DownloadMask.SetActive(false);
            alert.ShowSingleAlert("エラー\n\nダウンロードできませんでした", null, "確認");
        }
	}

    /// <summary>
    /// AfurekoPanelからの呼び出しメソッド
    /// 開始宣言の部分
    /// </summary>
    /// <param name="type">リストの種類</param>
    /// <param name="userID">ユーザーID</param>
    /// <param name="ep">エピソード番号</param>
    public void InitUploadWithListType(int type, string userID, int ep)
    {
        //セリフセル残骸を削除
        GameObject[] serifCells = GameObject.FindGameObjectsWithTag("SerifCell");
        // This removes every object tagged SerifCell in the scene, not only the children of this
        // view.
        foreach (GameObject serifCell in serifCells)
        {
			Destroy (serifCell);
        }
        
        _listType = type;
        _userID = userID;
        _ep = ep;

        ShowAnim.ResetToBeginning();
        // Alpha is set to fully visible, and the tween was reset beforehand, so the show animation
        // replays from its start on every call.
        ShowAnim.GetComponent<UIPanel>().alpha = 1.0f;
        ShowAnim.PlayForward();

        WaitingLabel.SetActive(true);

        //リソース取得
        StartCoroutine(GetResource());
    }


    /// <summary>
    /// WEBからアフレコリストを取得する
    /// </summary>
    /// <returns>レスポンス</returns>
    private IEnumerator GetResource()
    {
        //リストタイプによって初期値・API切り替え
        if (_listType == (int)ListType.kkListType_Rec)
        {
            Icon.sprite2D = afureko_rec;
            favTitleLabel.text = "お気に入りアフレコ一覧";
            Line1.color = new Color32(49, 133, 199, 255);
            Line2.color = new Color32(49, 133, 199, 255);
            WaitingLabel.GetComponent<UILabel>().text = "アフレコ一覧を取得しています...";


            if (Prefix.isDebug)
            {
                indexUrl = "http://www.dubbing-site.example/sennyu/test_area/api/getMyFavoriteAfrecList.php";
            }else{
                indexUrl = "http://www.dubbing-site.example/sennyu/api/getMyFavoriteAfrecList.php";
            }
        }
        else
        {
            Icon.sprite2D = afureko_book;
            favTitleLabel.text = "お気に入り台本一覧";
            Line1.color = new Color32(245, 189, 60, 255);
            Line2.color = new Color32(245, 189, 60, 255);
            WaitingLabel.GetComponent<UILabel>().text = "台本一覧を取得しています...";


            if (Prefix.isDebug)
            {
                indexUrl = "http://www.dubbing-site.example/sennyu/test_area/api/getMyFavoriteScriptList.php";
            }else{
                indexUrl = "http://www.dubbing-site.example/sennyu/api/getMyFavoriteScriptList.php";
            }
        }

        // The first request always asks for page 1 with 10 items; for example id=abc, ep=3 gives
        // "?id=abc&ep=3&count=10&page=1".
        string url = indexUrl + "?id=" + _userID + "&ep=" + _ep + "&count=10&page=1";

        Debug.Log("url " + url);

        //Basic認証があるサイトにリクエスト
        WWWForm form = new WWWForm();
        form.AddField("name", "value");

        Hashtable headers = form.headers;
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("BASIC_USER:BASIC_PASSWORD"));

        WWW www = new WWW(url, null, headers);

        //テキスト確認
        yield return www;

        if (www.error == null)
        {
            WaitingLabel.SetActive(false);

            //デバック用
            Debug.Log(www.text);

            JsonData jsonData = JsonMapper.ToObject(www.text);
            int success = (int)jsonData["result"]["flg"];

            // Only a positive flg builds the list. Zero or below leaves the list empty with no
            // alert, and the waiting label is already hidden.
            if (success > 0)     //成功
            {
				nextPage = (int)jsonData["result"]["nextPage"];

                //ScrollView生成
                SetScrollView(jsonData["result"]["data"]);
            }

        }
        else
        {
            WaitingLabel.SetActive(false);
            alert.ShowSingleAlert("エラー\n\nネットワークに接続できません", null, "確認");
        }

        yield return null;
    }


    /// <summary>
    /// 取得したアフレコリストを表示
    /// </summary>
    /// <param name="jsonData">取得データの中身</param>
    private void SetScrollView(JsonData jsonData)
    {
        //セルを表示する
        float offsetY = 0.0f;
        // The offset is lowered before each use, so the first cell sits at -175 and cell i at
        // -175*(i+1); for example i=2 gives -525.
        float blockH = 175.0f;

        // The scroll view is reset to its start position before the cells are added.
        GetComponent<ScrollViewUtil>().ResetPosition(ScrollView.GetComponent<UIScrollView>());

        for (int i = 0; i < jsonData.Count; i++)
        {
            //一つずつセルを追加
            GameObject go = NGUITools.AddChild(ScrollView, dl_scenarioCell);

            //配置位置調整
            go.transform.localPosition = new Vector3(0.0f, offsetY -= blockH, 0.0f);

            //セルヘデータ挿入
            go.GetComponent<ScenarioCell>().SetData(jsonData[i]);
            
            //最終行ならフラグを立てる
            if(i == jsonData.Count-1)
            {
                // Only the final cell is flagged and kept as lastCell; an empty response leaves
                // lastCell unchanged.
                go.GetComponent<ScenarioCell>().IsLastCell = true;
                lastCell = go;
            }
        }
    }

	/// <summary>
	/// リスト送信
	/// </summary>
    /// <param name="uniqueCode">ユニークコード</param>
	public void SendList(string uniqueCode)
    {
        string alertMsg;
        
        if (_listType == (int)ListType.kkListType_Rec)
        {
            alertMsg = "このアフレコデータをダウンロードしますか？";
        }
        else
        {
            alertMsg = "この台本データをダウンロードしますか？";
        }

        // Nothing is requested until the user answers "はい"; "いいえ" just closes the dialog.
        alert.ShowMultiAlert(alertMsg,new AlertViewControler.OnComplete((bool success) =>
		{
			//OKをタップされたらダウンロード処理スタート
			if(success)
			{
                string getDataUrl;

                //デバッグ/本番・アフレコ/台本での呼び出しアドレス切り替え処理
                if (_listType == (int)ListType.kkListType_Rec)
                {
                    if (Prefix.isDebug)
                    {
                        getDataUrl = "http://www.dubbing-site.example/sennyu/test_area/api/getAfrecData.php";
                    }
                    else
                    {
                        getDataUrl = "http://www.dubbing-site.example/sennyu/api/getAfrecData.php";
                    }
                }
                else
                {
                    if (Prefix.isDebug)
                    {
                        getDataUrl = "http://www.dubbing-site.example/sennyu/test_area/api/getScriptData.php";
                    }
                    else
                    {
                        getDataUrl = "http://www.dubbing-site.example/sennyu/api/getScriptData.php";
                    }
                }


                //api叩く
                string url = getDataUrl + "?id=" + uniqueCode;
                // The endpoint depends on both list type and debug mode. uniqueCode is appended as
                // given, without escaping.
                StartCoroutine(GetDataList(url));
			}
			
		}), "はい", "いいえ");
	}

    /// <summary>
    /// APIへリクエストする
    /// </summary>
    /// <returns>レスポンス</returns>
    /// <param name="url">URL</param>
    IEnumerator GetDataList(string url)
    {
        //Basic認証があるサイトにリクエスト
        WWWForm form = new WWWForm();
        form.AddField("name", "value");

        Hashtable headers = form.headers;
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("BASIC_USER:BASIC_PASSWORD"));

        WWW www = new WWW(url, null, headers);
        yield return www;

        if (www.error == null)
        {
            //デバック用
            Debug.Log(www.text);

            JsonData jsonData = JsonMapper.ToObject(www.text);
            int success = (int)jsonData["result"]["flg"];
            if (success > 0)     //成功
            {
                if (_listType == (int)ListType.kkListType_Rec)
                {
                    // Recordings need a coroutine because the icon download has to be awaited;
                    // scripts are saved synchronously.
                    StartCoroutine(ProcessingOfRec(jsonData["result"]));
                }
                else 
                {
                    // A flg of zero or below does nothing here: there is no alert, and the mask
                    // was never shown.
                    ProcessingOfSerif(jsonData["result"]);
                }
            }
        }
        else
        {
            alert.ShowSingleAlert("エラー\n\nネットワークに接続できません", null, "確認");
        }
    }
	
	/// <summary>
	/// 収録時処理
	/// </summary>
	/// <param name="jsonData">Json data.</param>
    private IEnumerator ProcessingOfRec(JsonData jsonData)
	{
        // The mask stays up until Update sees the completion flag or the error flag.
        DownloadMask.SetActive(true);

        // The cache path ends in a slash, so the name file below gets a double slash;
        // AfurekoPanel.MenuButtonChangeMode checks the same string to decide whether this
        // episode's data has been downloaded.
        appFilePath = Application.temporaryCachePath + "/";

        if ( !System.IO.Directory.Exists( appFilePath + "dl_rec" ) ){
            System.IO.Directory.CreateDirectory( appFilePath + "dl_rec" );
        }

        Encoding utf8Enc = System.Text.Encoding.GetEncoding("utf-8");

        string uName = WWW.UnEscapeURL((string)jsonData["data"]["nickname"]);
        // This per-episode text file is the marker for a downloaded recording, and it is written
        // before any audio arrives.
        File.WriteAllText(appFilePath + "/dl_rec/uNameText_" + _ep + ".txt", uName, utf8Enc);


        //画像ダウンロード
        string url = (string)jsonData["data"]["file_1"];

        //Basic認証があるサイトにリクエスト
        WWWForm form = new WWWForm();
        form.AddField("name", "value");

        Hashtable headers = form.headers;
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("BASIC_USER:BASIC_PASSWORD"));

        WWW www = new WWW(url, null, headers);
        yield return www;

        // A failed icon download is ignored, and the voice downloads still go ahead.
        if (www.error == null)
        {
            //アバター画像を保存
            string filePath = appFilePath + "dl_rec/uIconImage_" + _ep + ".png";
            File.WriteAllBytes(filePath, www.bytes);
        }

        //カウンター初期化
        resourceCheckCount = 1;

        //バイナリDLスタート
        downloadDataDic = jsonData["data"]["serif"];
        ResourceDownload();
	}
    private void ResourceDownload()
    {
        
		//保存先
		string savePath = string.Format(appFilePath + "dl_rec/vc_{0}-{1:D3}.mp3", _ep, resourceCheckCount);


        string assetbundleUrl = (string)downloadDataDic[resourceCheckCount.ToString()];
        
        //ダウンロード実行
        Uri serverUri = new Uri(assetbundleUrl);
		Debug.Log("URL " + serverUri.ToString());

        
        try
        {
            // One WebClient is created and reused for every file and every later download. The
            // handlers are attached only at creation, so each completed file raises a single
            // callback.
            if (downloadClient == null)
            {
                downloadClient = new WebClient();
                
                //Basic認証
                downloadClient.Credentials = new NetworkCredential("BASIC_USER", "BASIC_PASSWORD");
                
                //イベントを作成
                downloadClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloadClient_DownloadProgressChanged);
                downloadClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadClient_DownloadFileCompleted);
            }
        }
        catch (WebException) { }

        // The call returns at once; when the file finishes, downloadClient_DownloadFileCompleted
        // runs.
        downloadClient.DownloadFileAsync(serverUri, savePath);
    }
    private void downloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
		Debug.Log ("進捗 " + e.ProgressPercentage);
    }
    /// <summary>
    /// This callback makes no UI calls. It either sets a flag for Update or chains the next
    /// download.
    /// </summary>
    private void downloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        if (e.Cancelled)
        {
            isDownLoadError = true;
        }
        else if (e.Error != null)
        {
            isDownLoadError = true;
        }
        else
        {
            // The chain ends when the counter reaches the entry count. With 5 entries, files 1 to
            // 5 are fetched and the flag is set after the 5th. Cancellation or any error stops the
            // chain at that file.
            if(resourceCheckCount == downloadDataDic.Count)
            {
                isDownLoadComp = true;
            }else{
                resourceCheckCount ++;
                ResourceDownload();
            }
        }
    }

    /// <summary>
    /// セリフ取得時の処理
    /// </summary>
    /// <param name="jsonData"></param>
    private void ProcessingOfSerif(JsonData jsonData)
    {
        JsonData serifDic = jsonData["data"]["serif"];

        //溜め込み用リスト
        List<string> dataList = new List<string>();

        //配列をリストの溜め込む(Dictionaryに溜めた方が楽かもしれない)
        for (int i = 1; i <= serifDic.Count; i++)
        {
            string serifStr = WWW.UnEscapeURL((string)serifDic[i.ToString()]);
            Debug.Log("セリフ_" + i + " : " + serifStr);

            dataList.Add(serifStr);
        }
        
        //保存
        Dictionary<int, List<string>> afrecSerif = SaveDataManager.LoadDictionaryValueWithKey<int, List<string>>("afureko_serif");

        afrecSerif[StoryWordsRecSceneManager.epIndex - 1] = dataList;
        SaveDataManager.SaveDictionaryValueWithKey<int, List<string>>("afureko_serif", afrecSerif);

        //画面を閉じる
        CloseView();
    }

	/// <summary>
	/// 画面を閉じる
	/// </summary>
	private void CloseView()
	{
		// The show tween plays backwards to hide the view; the alert message depends on which list
		// type was downloaded.
		ShowAnim.PlayReverse();

        string alertMsg;

        if (_listType == (int)ListType.kkListType_Rec)
        {
            alertMsg = "『アフレコ再生モードへ切り替える』ボタンで\n音声を切り替えられるようになりました";
        }else{
            alertMsg = "収録時にセリフが表示されるようになりました";
        }

		alert.ShowSingleAlert(alertMsg,null, "確認");

	}
	
	/// <summary>
	/// リスト追加
	/// </summary>
	public void AddListItem()
	{
		StartCoroutine(AddListItemProgress());
	}
	
	/// <summary>
	/// 追加通信処理
	/// </summary>
	private IEnumerator AddListItemProgress()
    {
        // Uses indexUrl and the nextPage from the previous response; with nextPage 2, this
        // requests "&count=10&page=2".
        string url = indexUrl + "?id=" + _userID + "&ep=" + _ep + "&count=10&page=" + nextPage;

        Debug.Log("url " + url);

        //Basic認証があるサイトにリクエスト
        WWWForm form = new WWWForm();
        form.AddField("name", "value");

        Hashtable headers = form.headers;
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("BASIC_USER:BASIC_PASSWORD"));

        WWW www = new WWW(url, null, headers);

        //テキスト確認
        yield return www;

        if (www.error == null)
        {
            WaitingLabel.SetActive(false);

			//デバック用
			Debug.Log(www.text);
			
			JsonData jsonData = JsonMapper.ToObject(www.text);
			int success = (int)jsonData["result"]["flg"];
			
			if(success > 0)		//取得成功
			{
				nextPage = (int)jsonData["result"]["nextPage"];

				//成功
				jsonData = jsonData["result"]["data"];
				
				//現在のセル最終位置を取得
				Vector3 cBlockPos = lastCell.transform.localPosition;
				
				//オフセットをそのポジションに合わせる
				float offsetY = cBlockPos.y;
				
				//行数分増やすような処理にしていく
				float blockH = 175.0f;

				for(int i=0; i<jsonData.Count; i++)
				{
					GameObject go = NGUITools.AddChild(ScrollView, dl_scenarioCell);
					
					//配置位置調整
					go.transform.localPosition = new Vector3(0.0f, offsetY -= blockH, 0.0f);

					//セルヘデータ挿入
					go.GetComponent<ScenarioCell>().SetData(jsonData[i]);

					if(i == jsonData.Count-1){
						go.GetComponent<ScenarioCell>().IsLastCell = true;
						lastCell = go;
					}
				}
				
				int mh = FindObjectOfType<UIRoot>().manualHeight;//画面の高さ
				// The completion sprite starts 36 units below the bottom edge; with manualHeight
				// 1136 it sits at y -604, rises 72 to -532, stays for one second, then slides
				// back.
				LoadCompSp.transform.localPosition = new Vector3(0.0f, mh * -0.5f - 36, 0.0f);
				TweenPosition tween = LoadCompSp.GetComponent<TweenPosition>();
				tween.from = LoadCompSp.transform.localPosition;
				tween.to = new Vector3(LoadCompSp.transform.localPosition.x, LoadCompSp.transform.localPosition.y + 72, LoadCompSp.transform.localPosition.z);
				
				tween.PlayForward();
				
				yield return new WaitForSeconds(1.0f);
				
				tween.PlayReverse();
			}
		}
	}
}
