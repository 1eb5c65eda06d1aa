/*
 * Runs the dubbing menu on the recording screen: the login footer, the slide-in menu, the
 * favourite lists, upload, the playback mode switch, the website link and logout. The menu
 * button's sprite name decides whether AppearMenuList opens the menu or closes it. Menu items pass
 * work to AfurekoListView, AfurekoUplodadView and StoryWordsRecSceneManager. Login state is the
 * saved afureko_uid key that AccountAuthView writes and logout removes.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// メニュー画面での表示ビュー
/// </summary>
public class AfurekoPanel : MonoBehaviour {

	/// <summary>
	/// ログインボタン
	/// </summary>
	public GameObject LoginBtn;
	
	/// <summary>
	/// ユーザー情報表示
	/// </summary>
	public GameObject FooterUI;
	
	/// <summary>
	/// ユーザー名
	/// </summary>
	public UILabel NameLabel;

	/// <summary>
	/// メニューリストの中身
	/// </summary>
	public GameObject MenuList;
	
	/// <summary>
	/// 暗幕
	/// </summary>
	public GameObject ShadePanel;

	/// <summary>
	/// お気に入りリスト表示
	/// </summary>
	public AfurekoListView afurekoListView;

    /// <summary>
    /// メニュー位置計算に使うルート
    /// </summary>
    public UIRoot uiRoot;

    /// <summary>
    /// アップロード情報を表示するビュー
    /// </summary>
    public AfurekoUplodadView afurekoUplodadView;
	
	/// <summary>
	/// メニューボタンのUI2DSprite
	/// </summary>
    public UI2DSprite MenuBtn;
    public Sprite btn_afurekoMenu;
    public Sprite btn_afurekoClose; 

	/// <summary>
	/// 音声切り替えボタンのラベル
	/// </summary>
	public UILabel item_change_mode;
	
	/// <summary>
	/// ダイアログ
	/// </summary>
	public AlertViewControler alert;

    public StoryWordsRecSceneManager Manager;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// 画面下ユーザー名の表示をセット
	/// </summary>
	public void SetFooter()
	{
		// The footer shows whenever the uid key exists; the saved name is then read separately.
		if( PlayerPrefs.HasKey("afureko_uid") )
		{
            LoginBtn.SetActive( false );
            FooterUI.SetActive(true);
            
            //名前の表示
            string userName = SaveDataManager.LoadStringValueWithKey("afureko_uname");
            NameLabel.text = userName;
            // The label width allows 20 units per character, so a 6-character name gets 120 by 36.
            NameLabel.SetDimensions(userName.Length*20, 36);
		}
		else
		{
			FooterUI.SetActive( false );
			LoginBtn.SetActive( true );	
		}
	}
	
	/// <summary>
	/// メニュー表示
	/// </summary>
	public void AppearMenuList()
	{
        // The menu has no separate open flag; the current button sprite name stands in for it and
        // is swapped on every open and close.
        if (MenuBtn.GetComponent<UI2DSprite>().sprite2D.name == "btn_afurekoMenu")
        {
            // Integer offset for the menu's open position; for example, manualHeight 960 gives
            // (1136-960)/2 = 88.
            int h = (1136 - uiRoot.manualHeight) / 2;
            MenuList.GetComponent<TweenPosition>().to = new Vector3(0.0f, h, 0);
            MenuList.GetComponent<TweenPosition>().PlayForward();

            MenuBtn.GetComponent<UI2DSprite>().sprite2D = btn_afurekoClose;
            ShadePanel.SetActive(true);

            Manager.RecordingModeReleaseAllCell();
			Manager.RecRecBtnActive(false);

			//ボタン表示切り替え
			string title = "収録モードへ切り替える";
			// The label names the mode the switch will change to, the opposite of the current
			// IsFavPlay.
			if( !Manager.IsFavPlay ){
				title = "アフレコ再生モードへ切り替える";
			}
			item_change_mode.text = title;
        }
        else
        {
            RemoveMenuList();
        }
	}
	
	/// <summary>
	/// メニューを閉じる
	/// </summary>
	public void RemoveMenuList()
	{
        MenuList.GetComponent<TweenPosition>().PlayReverse();
        ShadePanel.SetActive(false);
        MenuBtn.GetComponent<UI2DSprite>().sprite2D = btn_afurekoMenu; 
	}

    /// <summary>
    /// アフレコのアップロードボタン押下時
    /// </summary>
    public void MenuButtonUpload()
    {
        RecFileUpload();
        RemoveMenuList();
    }

    /// <summary>
    /// 台本のダウンロードボタン押下時
    /// </summary>
	public void MenuButtonScenarioDownload(){
        //台本一覧を表示
        ShowAfurekoListView((int)AfurekoListView.ListType.kkListType_Serif);
	}

    /// <summary>
    /// アフレコのダウンロードボタン押下時
    /// </summary>
    public void MenuButtonAfurekoDownload(){
		//アフレコ一覧を表示
        ShowAfurekoListView((int)AfurekoListView.ListType.kkListType_Rec);
	}

    /// <summary>
    /// 各リスト画面を表示
    /// </summary>
    /// <param name="type">リストの種類</param>
    public void ShowAfurekoListView(int type)
    {
        string uid = SaveDataManager.LoadStringValueWithKey("afureko_uid");

        //ユーザーIDの有無を確認
        if (uid != string.Empty)
        {
            afurekoListView.InitUploadWithListType(type, uid, StoryWordsRecSceneManager.epIndex);
        }
        else
        {
            AppearMenuList();
        }

        RemoveMenuList();

    }

	/// <summary>
	/// 音声モード切り替え
	/// </summary>
    public void MenuButtonChangeMode()
    {


		//リストを取得
		Dictionary<int, bool> afrecChange = SaveDataManager.LoadDictionaryValueWithKey<int, bool>("afureko_change");


        //ダウンロード済みか確認
        string appFilePath = Application.temporaryCachePath + "/";
        int ep = StoryWordsRecSceneManager.epIndex;
        
        // A download counts as done if the name text file written by
        // AfurekoListView.ProcessingOfRec exists; this path string matches that one.
        bool isDownLoaded = File.Exists(appFilePath + "/dl_rec/uNameText_" + ep + ".txt");


        //ダウンロード済み
        if (isDownLoaded)
        {
			
			// Flips IsFavPlay and stores the new value under the 0-based episode key, so the
			// choice is kept for each episode.
			if( Manager.IsFavPlay ){
				Manager.IsFavPlay = false;

				//リストを変更
				afrecChange[ep-1] = false;
				SaveDataManager.SaveDictionaryValueWithKey<int, bool>("afureko_change", afrecChange);
	
			}else{

				Manager.IsFavPlay = true;
				
				//リストを変更
				afrecChange[ep-1] = true;
				SaveDataManager.SaveDictionaryValueWithKey<int, bool>("afureko_change", afrecChange);

			}


            // The manager rebuilds its list only after the mode is switched; without downloaded
            // data nothing changes.
            Manager.SetList();
            RemoveMenuList();
        }
        else
        {
            alert.ShowSingleAlert("音声を切り替えるにはアフレコデータを\nダウンロードする必要があります", null, "確認");
            
        }
        
	}

    /// <summary>
    /// Webサイトを開く
    /// </summary>
	public void MenuButtonAfurekoWebSite(){
		alert.ShowMultiAlert("『アフレコSURU?』潜入ゲームアフレコ・台本\n投稿サイトへ移動しますか？\nブラウザが起動します",new AlertViewControler.OnComplete((bool success) =>
		{
			if(success)
			{
				string url;
				if(Prefix.isDebug){
					url = "http://www.dubbing-site.example/sennyu/test_area/";
				}else{
					url = "http://dubbing-site.example/sennyu";
				}

				Application.OpenURL(url);
			}
		}), "はい", "いいえ");
	}

    /// <summary>
    /// ログアウト
    /// </summary>
	public void MenuButtonLogout(){
		alert.ShowMultiAlert("ログアウトしますか？",new AlertViewControler.OnComplete((bool success) =>
		{
			if(success)
			{
                alert.ShowSingleAlert("ログアウトしました", null, "確認");
                RemoveMenuList();
                //オートログインのデータを削除
                SaveDataManager.RemoveObjectValue("afureko_uid");
                SetFooter();
			}
		}), "はい", "いいえ");
	}

    //収録ファイルのアップロード
    private void RecFileUpload()
    {
        //アップロードデータチェック（すべて揃っているか確認）
        List<string> filePathList = new List<string>();
        List<List<Dictionary<string, string>>> recList = PlistParser.ParseRecList(StoryWordsRecSceneManager.epIndex);

        for (int r = 0; r < recList.Count; r++)
        {
            for (int t = 0; t < recList[r].Count; t++)
            {
                // Only rows whose word is "empty" need a user recording, and each of them must
                // have a wav file under user_rec. The first missing file shows an alert and stops
                // the upload.
                if (recList[r][t]["word"] == "empty")
                {
                    string file = recList[r][t]["file"];
                    string wavePath = Application.persistentDataPath + "/user_rec/" + file + ".wav";

                    //ファイルが存在するか確認
                    if (File.Exists(wavePath))
                    {
                        //パスを格納してリストに追加
                        filePathList.Add(wavePath);
                    }
                    else
                    {
                        alert.ShowSingleAlert("アップロードするにはすべて収録する必要があります", null, "確認");
                        return;
                    }
                }
            }
        }

        // The upload view receives the paths in row order.
        afurekoUplodadView.InitUpload(filePathList);
    }
}
