/*
 * Runs the title screen: it checks connectivity, loads the saved user icon, and on a tap either
 * logs an existing user in or starts first-time registration. Registration resets and seeds the
 * save data, obtains an ID and shows the name panel. Once the name is confirmed, it stores the
 * name, uploads it with the icon path and logs in. A successful login through CompleteLogin
 * initialises the status view, runs DownloadResource to refresh the character-talk data, and then
 * fades to the main scene. A failed login shows the restart label and an alert.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using ICSharpCode.SharpZipLib;

public class TitleSceneManager : MonoBehaviour
{
		public AlertViewControler alert;
		public GameObject AddUserPanel;
		public GameObject StartLabel;
		public GameObject ReStartLabel;
		public UILabel NameLabel;
		public GameObject Indicator;
		public GameObject LoadingLabel;
		public UserStatusView usv;
		public UILabel DLabel;
		
		void Start ()
		{	
				MusicManager.play ("Sounds/BGM/BGM_T2", 0f, 0f);
		
				// Without a connection, the restart label is shown instead of the start label,
				// alongside the alert raised by checkNetworkAccess.
				if (checkNetworkAccess ()) {
						StartLabel.SetActive (true);
				} else {
						ReStartLabel.SetActive (true);
				}
				StartCoroutine (GetUserIcon ());
		
		}

		void Update ()
		{
		}

		IEnumerator GetUserIcon ()
		{	
				// The icon is read from the same user_icon.png path that AlertSuccess passes to
				// UpdateNickName. If the file is missing, the shared icon is left as it was.
				var filePath = Application.persistentDataPath + "/user_icon.png";
				WWW www = new WWW ("file://" + filePath);
		
				yield return www;
		
				if (www.error == null) {
						var texture = www.texture;
						var sprite = Sprite.Create (texture,  
								new Rect (0, 0, texture.width, texture.height), 
								new Vector2 (0.5f, 0.5f));
						UserStatusView.userIcon = sprite;
				}
		}
	
		bool checkNetworkAccess ()
		{
				if (Application.internetReachability == NetworkReachability.NotReachable) {
						alert.ShowSingleAlert ("インターネット接続エラー\n潜入ゲーム1st Storyはインターネットアクセスを必要とします\nWi-Fiまたはモバイル回線の接続をオンにしてアプリを再起動してください", null, "OK");		
						return false;
				} else {
						return true;
				}
		}
	
		//登録ダイアログが表示される前
		public void LabelTouch ()
		{	

				MusicManager.playOneShot ("Sounds/SE/SE_01", 0f, 0f);
				// The label's alpha tween is disabled before the label blinks five times.
				this.StartLabel.GetComponent<TweenAlpha> ().enabled = false;
		
				var blinker = this.GetComponent<Blinker> ();
				blinker.Blink (this.StartLabel, 5, 0.05f, () => {
						// A stored nickname marks a user who has registered before, so login
						// happens straight away.
						if (PlayerPrefs.HasKey ("ARMSaveKeyMailFromUserNickName")) {
								//登録内容を変えて戻ってきた場合
								KiiCloudLogin ();
						} else {
								// This flag is only set in AlertSuccess. If registration never got
								// that far, all saved data is cleared before it is seeded again.
								if (!SaveDataManager.LoadBoolValueWithKey ("6yG8g6so9")) {
										ARMSaveData.__debug_clearAllData ();
								}
								InitSaveData ();
								// The callback shows the name panel without checking success.
								ARMUserManager.GetUUIDAndLogin (
								(bool success) => {
										Debug.Log ("userID " + ARMUserManager.user.ID);																				
										AddUserPanel.SetActive (true);										
										
								}, true);
						}
				});

	}
		
		void ToMainScene ()
		{
				MainSceneManager.IsFromTitleTransited = true;
				MusicManager.stop (0.3f);
				CameraFade.StartAlphaFade (Color.white, false, 0.3f, 0.3f, () => {
						Application.LoadLevel ("MainScene");
				});



		}

		//登録ダイアログ――――――		
		public void OnUserDataInput ()
		{
				MusicManager.playOneShot ("Sounds/SE/SE_02", 0f, 0f);
				if (NameLabel.text != string.Empty) {
						alert.ShowMultiAlert ("ユーザー名は『" + NameLabel.text + "』でよろしいですか？", AlertSuccess, "はい", "いいえ");
				}								
		}

		public void AlertSuccess (bool success)
		{	
				// The nickname is saved locally before the upload, so on later taps LabelTouch
				// finds it and goes straight to login.
				if (success) {    // Yesが押された時の処理
						//AddUserPanelを消す
						this.AddUserPanel.SetActive (false);	
					
						//KiiCloudに保存する
						PlayerPrefs.SetString ("ARMSaveKeyMailFromUserNickName", NameLabel.text);
						var appFilePath = Application.persistentDataPath + "/user_icon.png";
						ARMUserManager.UpdateNickName (NameLabel.text, appFilePath);
						SaveDataManager.SaveBoolValueWithKey ("6yG8g6so9", true);
						this.StartLabel.SetActive (false);
						Indicator.SetActive (true);
						LoadingLabel.SetActive (true);		
						//KiiCloudCloud認証		
						ARMUserManager.GetUUIDAndLogin (CompleteLogin, false);							
				}
		}
	

		void KiiCloudLogin ()
		{	
				this.StartLabel.SetActive (false);
				Indicator.SetActive (true);
				LoadingLabel.SetActive (true);		
				//KiiCloudCloud認証		
				ARMUserManager.GetUUIDAndLogin (CompleteLogin, false);		
		}
	
	
		void CompleteLogin (bool success)
		{
				// Both outcomes hide the loading indicator; only success continues to the download
				// and the scene change.
				if (success) {                        
						Indicator.SetActive (false);
						LoadingLabel.SetActive (false);
						var usv = FindObjectOfType<UserStatusView>();
						usv.InitUserStatusView();
						StartCoroutine (DownloadResource ());
				} else {     
						Indicator.SetActive (false);
						LoadingLabel.SetActive (false);
						ReStartLabel.SetActive (true);
						alert.ShowSingleAlert ("ログインに失敗しました。アプリを再起動してください", null, "確認");				
				}
		}
		
		IEnumerator DownloadResource ()
		{
				// Three files are fetched from this folder: the talk plist, a version text and,
				// when that version differs from the stored one, the zip of talk images.
				string url = "http://app.example/~app/sennyustory/communication/";
				string plistURL = url + "characterTalk.plist" ;
				WWW www = new WWW (plistURL);
				yield return www;
				if (www.error == null) {
						SaveDataManager.SaveStringValueWithKey ("talkplist", www.text);
				} else {
						// A failed plist download is only logged, and the previously saved plist
						// stays in place.
						Debug.LogError("plist保存失敗 "+www.error);
				}
				www = new WWW (url + "ct_checker.txt");
				yield return www;
				if (www.error == null) {
						string cmp = SaveDataManager.LoadStringValueWithKey ("talkimage");
						string version = www.text;
						// The versions are compared as exact text, so any change in the served
						// file, including whitespace, triggers a new download.
						if (version != cmp) {
								www = new WWW (url + "characterTalk.zip");
								yield return www;
								if (www.error == null) {
										var tmpPath = Application.temporaryCachePath + "/ct.zip";
										var savePath = Application.persistentDataPath + "/fukuya";
					
										// The temporary zip is deleted first so the write starts
										// from an empty file; File.Delete does nothing if the file
										// is absent.
										File.Delete (tmpPath);
										File.WriteAllBytes (tmpPath, www.bytes);
					
										// zipを解凍する
										try {
												// Extraction runs only when every entry resolves
												// inside the save folder. A rejected archive is
												// logged, and its version is not recorded.
												if (IsZipInsideFolder (tmpPath, savePath)) {
														var fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip ();
														fastZip.ExtractZip (tmpPath, savePath, "");
														// 展開できた版だけを記録する（失敗したら次の起動で取り直す）
														SaveDataManager.SaveStringValueWithKey ("talkimage", version);
												} else {
														Debug.Log ("zip entry outside of " + savePath);
												}
										} catch (Exception e) {
												Debug.Log (e.ToString ());
										}

										// characterTalkフォルダのものを移動（展開先ではサブフォルダか、名前に\を含むファイルになる）
										foreach (var stFilePath in Directory.GetFiles(savePath, "*", SearchOption.AllDirectories)) {
												// For example, .../fukuya/characterTalk/a.png moves
												// to .../fukuya/a.png, replacing any existing file
												// there, while paths containing MACOSX are left
												// alone. This loop runs even when extraction was
												// skipped or failed.
												var folder = stFilePath.IndexOf ("characterTalk\\") > -1 ? "characterTalk\\" : "characterTalk" + Path.DirectorySeparatorChar;
												if (stFilePath.IndexOf (folder) > -1 && stFilePath.IndexOf ("MACOSX") < 0) {
														var moveFilePath = stFilePath.Replace (folder, "");
														if (File.Exists (moveFilePath)) {
																File.Delete (moveFilePath);
														}
														File.Move (stFilePath, moveFilePath);
												}
										}

										// zipファイルの削除
										File.Delete (tmpPath);

								}
						}				
						
				} 

				// Every path ends here, download failures included, and moves to the main scene
				// after 0.6 seconds.
				yield return new WaitForSeconds (0.6f);
				ToMainScene ();
		
		
		}

		/// <summary>
		/// Returns false as soon as any entry lands outside the folder, after its backslashes are
		/// turned into slashes and it is resolved against the folder. The trailing separator on
		/// root stops a sibling such as fukuya2 from passing the prefix test. Example: an entry
		/// "../x" resolves beside fukuya and fails.
		/// </summary>
		private static bool IsZipInsideFolder (string zipPath, string folder)
		{
				string root = Path.GetFullPath (folder).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				using (var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile (zipPath)) {
						foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zipFile) {
								string name = entry.Name.Replace ('\\', '/');
								string target = Path.GetFullPath (Path.Combine (root, name));
								if (!target.StartsWith (root, StringComparison.Ordinal)) {
										return false;
								}
						}
				}
				return true;
		}

		void InitSaveData ()
		{
				Debug.Log ("セーブセーブデータ初期化");
				// チュートリアル用
				SaveDataManager.SaveBoolValueWithKey ("JiF97dgG8sssg", true);
				//ゴールドとエキスを0にしておく

				SaveDataManager.SaveIntValueWithKey ("userGold", 0);
				SaveDataManager.SaveIntValueWithKey ("userGold", 0);
				SaveDataManager.SaveIntValueWithKey ("userExp", 0);
				//スタミナを11にしておく
				UserStatusView usv = GameObject.FindObjectOfType<UserStatusView> ();

				SaveDataManager.SaveIntValueWithKey ("mGu83G3uG7i", 11);
				SaveDataManager.SaveIntValueWithKey ("Gue7dBemkr", 11);
				// Needs a UserStatusView in the scene; stamina is filled with FULL_RECOVERY after
				// both stamina values are saved as 11.
				usv.AddStamina (UserStatusView.FULL_RECOVERY);	
				//シャナイ
				SaveDataManager.SaveIntValueWithKey ("fDr6EH4y8v", 0);
				// シーケンスの読了チェックリスト初期化
				var bList = new System.Collections.Generic.List<bool> ();
				// Twenty read flags, all false.
				for (int i = 0; i < 20; i++) {
						bList.Add (false);
				}
				SaveDataManager.SaveListValueWithKey<bool> ("B9gG7he7gg", bList);
				bList.Clear ();
		
				//イベント再生チェック初期化（EVが増える度に追加する）
				var musicList2 = new System.Collections.Generic.List<bool> ();
				// Twenty event flags, with only the first set to true.
				musicList2.Add (true);
				for (int i = 1; i < 20; i++) {
						musicList2.Add (false);	
				}
				SaveDataManager.SaveListValueWithKey<bool> ("LouH83G93w", musicList2);
				musicList2.Clear ();
		
				//キャラチケ
				var TicketDict = new System.Collections.Generic.Dictionary<string,int> ();

				// Each of six characters starts with one ticket.
				TicketDict.Add ("sakichi", 1);
				TicketDict.Add ("pina", 1);
				TicketDict.Add ("kyou", 1);
				TicketDict.Add ("take", 1);
				TicketDict.Add ("pres", 1);
				TicketDict.Add ("naru", 1);
				SaveDataManager.SaveDictionaryValueWithKey<string,int> ("ZfSfOSf9Sf8", TicketDict);
		
				//ダウンロードされるコンテンツ
				var DlDict = new System.Collections.Generic.Dictionary<string,bool> ();

				SaveDataManager.SaveDictionaryValueWithKey<string,bool> ("ZfSfOSf9Sf8", DlDict);
				DlDict.Clear ();
		
				//フィルター checkしたエピソード

				var FilterList = new System.Collections.Generic.List<bool> ();
				// Eight filter flags, with the first one selected.
				FilterList.Add (true);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);	
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				SaveDataManager.SaveListValueWithKey <bool> ("kGI9dhha", FilterList);

				FilterList = new System.Collections.Generic.List<bool> ();
				// Twenty-eight flags, with the first one selected.
				FilterList.Add (true);
				FilterList.Add (false);
				FilterList.Add (false);	
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);	
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);	
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);	
				FilterList.Add (false);

				SaveDataManager.SaveListValueWithKey <bool>("JFJFJu73", FilterList);
				FilterList = new System.Collections.Generic.List<bool> ();
				// Twenty flags, none of them selected.
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);	
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);	
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);
				FilterList.Add (false);	//20
		
				SaveDataManager.SaveListValueWithKey<bool> ("HUGE7#g8", FilterList);

		
		
		}

		void OnGUI ()
		{
				// When Prefix.isDebug is set, a button at the top-left wipes every PlayerPrefs
				// entry.
				if (Prefix.isDebug && GUI.Button(new Rect(10, 10, 300, 100), "セーブデータ削除")) {
						PlayerPrefs.DeleteAll ();
				}
		}
}
