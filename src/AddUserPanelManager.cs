using UnityEngine;
using System.Collections;
using Galritro.Serif.Data;
using System.Collections.Generic;

public class AddUserPanelManager : MonoBehaviour
{
		public UILabel NameLabel;
		public UI2DSprite IconSp;
		public string IconSpfilePath;
		public UserStatusView usv;
		public AlertViewControler alert;
	

		void OnEnable ()
		{
				NameLabel.text = usv.userName;
				IconSp.sprite2D = UserStatusView.userIcon;
		}

		public void OnUserDataInput ()
		{
				MusicManager.playOneShot ("Sounds/SE/SE_02", 0f, 0f);
				if (NameLabel.text != string.Empty) {
						string message = "ユーザー名は『" + NameLabel.text + "』でよろしいですか？";
						if (Application.loadedLevelName == "MainScene") {
								message = "登録内容を変更しますか？\n変更が適応されるまで時間がかかる場合があります";
						}
						alert.ShowMultiAlert (message, (bool success) => {
								if (success){
										gameObject.SetActive(false);
										usv.updateUserName(NameLabel.text);	
								}
						}, "はい", "いいえ");
				}
		}

		public void IconChange ()
		{				
				#if UNITY_ANDROID
			PlcrAndroidGalleryUtil.CallGetPicture();
				#endif
				#if UNITY_IPHONE
			UIImagePickerManager.LaunchPickerController();
				#endif
		}

		//androidのギャラリから一時保存ファイルパスが取得できます		
		public void LoadImageAndShow (string filePath)
		{
				StartCoroutine (LoadImageAndShowProgress (filePath));
		}

		IEnumerator LoadImageAndShowProgress (string filePath)
		{
				WWW		www = new WWW ("file://" + filePath);

				yield return www;

				if (www.error == null) {
						var texture = www.texture;
						var      sprite = Sprite.Create (texture, 
								new Rect (0, 0, texture.width, texture.height), 
								new Vector2 (0.5f, 0.5f));
						IconSp.sprite2D = sprite;
						UserStatusView.userIcon = sprite;
			
						// ファイル保存
						Texture2D tex = sprite.texture;
						var pngData = tex.EncodeToPNG ();
						var appFilePath = Application.persistentDataPath + "/";
						var fileName = "user_icon.png";
			
						System.IO.File.WriteAllBytes ((appFilePath + fileName), pngData);
						IconSpfilePath = (appFilePath + fileName);
				}
				www.Dispose ();
		}

		public void ShowUUID ()
		{
				MusicManager.playOneShot ("Sounds/SE/SE_02", 0f, 0f);
				var userId = ARMUserManager.user.ID;

			
				// コピーするかどうかのダイアログを表示する
				alert.ShowMultiAlert ("あなたのユーザーID\n" + userId,  
						(bool success) => {
								if (success) {
										// コピーを選んだ場合
										#if UNITY_ANDROID
										AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
										AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
										activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
												var clipboard = activity.Call<AndroidJavaObject> ("getSystemService", new object[] {"clipboard"});
												var clipdata = new AndroidJavaClass ("android.content.ClipData").CallStatic<AndroidJavaObject>("newPlainText", new object[]{"simple text", userId});
												clipboard.Call ("setPrimaryClip", clipdata);
										}));
										alert.ShowSingleAlert ("クリップボードにコピーしました", null, "確認");
										#endif
								}
						}, "コピーする", "閉じる");
		}

}
