/*
 * Signs the device into Kii Cloud under a user named by a per-device UUID, then loads or creates
 * that user's object in the "userdata" bucket and links it through the user's ARMUserDataURI
 * field. GetUUIDAndLogin starts the chain, GetUserData fetches or creates the object, and
 * SaveUserData writes the link before the callback gets true. The results sit in the static user
 * and kiiUserData. UpdateNickName and UpdateUserCloudDataIfNeeded save through kiiUserData, so
 * they need a successful login first.
 */
using UnityEngine;
using System;
using KiiCorp.Cloud.Storage;
using System.IO;

public class ARMUserManager :  MonoBehaviour  {

	/// <summary>
	/// Receives false as soon as any step of the login chain fails, and true only after the user
	/// data object is loaded and linked.
	/// </summary>
	public delegate void OnComplete(bool success) ;

	/// <summary>
	/// KiiCloud登録用AppID
	/// </summary>
	public static string KIICLOUD_APP_ID = "YOUR_KII_APP_ID" ;
	/// <summary>
	/// KiiCloud登録用CLIET KEY
	/// </summary>
	public static string KIICLOUD_CLIET_KEY = "YOUR_KII_CLIENT_KEY" ;

	public static KiiUser user ;
	/// <summary>
	/// Null until GetUserData succeeds.
	/// </summary>
	public static KiiObject kiiUserData ;

	// Use this for initialization
	void Start () {
		 
	}

	//1.UUIDのロード or 生成
	//2.ロードに失敗→アカウント作成とログインを行う
	//3.作成したアカウント情報でログインを行う
	//4.ログインに成功したら進む

	public static void GetUUIDAndLogin( OnComplete Callback  , bool isRegist = false) {


		//UUIDをローカルから取得し取れなかったら生成
		var deviceUUID = string.Empty;

		// The UUID is kept in PlayerPrefs so that later runs on the device log into the same
		// account. A new one is "android_" plus the 32 hex digits of a Guid.
		if (PlayerPrefs.HasKey ("ARMSaveRootKeyUUID")) {
			// ありの場合
			deviceUUID = PlayerPrefs.GetString("ARMSaveRootKeyUUID") ;
		}else {
			// なし場合
			Guid u = Guid.NewGuid();
			deviceUUID = "android_"+u.ToString("N");
			PlayerPrefs.SetString("ARMSaveRootKeyUUID", deviceUUID);

			Debug.Log ("初回ユーザー作成 " + deviceUUID);
		}

		var userPass = "YOUR_USER_PASSWORD";

		// The caller picks whether to register or log in. A failed login reports false and does
		// not fall back to registering.
		if (isRegist) {
			// ユーザー作成&ログイン
			KiiUser.Builder builder = KiiUser.BuilderWithName (deviceUUID);			
			// 作成とログイン用UUID
			user = builder.Build();
			
			user.Register(userPass, delegate(KiiUser registeredUser, Exception e){
				if (e != null) {
					// Error handling
					Debug.LogError("Login failed: " + e.ToString());
					Callback(false);
				} else {
					Debug.Log("Register succeeded");
					user = registeredUser;
					
					SaveDataManager.SaveStringValueWithKey("ARMSaveUserID", user.ID);
					
					// ユーザー登録終了したら、ユーザーLocalDataを取得処理を行う
					GetUserData(Callback);
				}
			});
			                          
		} else {
			Debug.Log ("login");
			KiiUser.LogIn(deviceUUID, userPass, delegate(KiiUser tmpUser, Exception e){
				if (e != null) {
					
					// Error handling
					Debug.LogError("Login failed: " + e.ToString());
					Callback(false);
					
				} else {
					Debug.Log("Login succeeded");
					user = tmpUser;
					
					SaveDataManager.SaveStringValueWithKey("ARMSaveUserID", user.ID);
					
					// ユーザー登録終了したら、ユーザーLocalDataを取得処理を行う
					GetUserData(Callback);
				}
			});

		}
	}


	private static void GetUserData( OnComplete Callback) {

		Debug.Log ("GetUserData");
		Debug.Log ("userID " + user.ID);

		// A user that already has the link field gets its object fetched by URI. Otherwise a new
		// object is created with exp, jewel and gold set to zero.
		if (user.Has ("ARMUserDataURI")) {
			Debug.Log ("既存データ");

			
			Uri uri = new Uri(user["ARMUserDataURI"].ToString());
			Debug.Log("ARMUserDataURI "+uri)  ;
			KiiObject userdata = KiiObject.CreateByUri(uri);
			userdata.Refresh(delegate(KiiObject refreshedObj, Exception e) {
				
				if (e != null) {
					// Error handling
					Callback(false);
				} else {
					// userにレコードデータ格納
					kiiUserData = userdata;
					
					SaveUserData( Callback );
				}
			});


		}else {

			Debug.Log ("新規データ");

			//--------------------------------------------------
			//userdataバケットにユーザー用のKiiObjectを作る
			//まだ存在しなかったのでSave()で書き込む
			KiiObject userdata = Kii.Bucket("userdata").NewKiiObject();
			userdata ["ARMUserURI"] = user.Uri ;
			userdata ["dataType"] = "application/json" ;
			//プレイヤーのエクスペリエンス ;
			userdata ["userExp"] = 0 ;
			//ジェワル ;
			userdata ["userJewel"] = 0;
			//ゴールド ;
			userdata ["userGold"] = 0 ;
			userdata.Save(delegate(KiiObject savedObj, Exception e) {
				if (e != null) {
					// Error handling
					Callback(false);
				} else {
					// userにレコードデータ格納
					kiiUserData = userdata  ;
					
					SaveUserData(Callback);
				}
			});

		}

	}

	private static void SaveUserData( OnComplete Callback) {

		// The link is written only once; a user that already has it goes straight to the callback.
		if (! user.Has ("ARMUserDataURI")) {

			UserFields fields = new UserFields();

			fields ["ARMUserDataURI"] = ( kiiUserData.Uri );

			Debug.Log ("kiiUserData.Uri " + kiiUserData.Uri);

			KiiUser.CurrentUser.Update (null, fields, delegate(KiiUser _user, Exception e) {
				if (e != null) {
					// Error handling
					Callback(false);
				} else {
					user = _user;
					Callback(true);
				}
			});
			
			
		}else {
			Callback (true);
		}
	}

	/// <summary>
	/// Sets the nickname on the user data object and saves it. When icon names an existing file,
	/// the file is uploaded as the PNG body first and the save runs in the upload callback. Results
	/// are not reported, and exceptions from opening the file are swallowed.
	/// </summary>
	public static void UpdateNickName(string name , string icon) {

		// ユーザー文字列はKiiCloud上管理
		kiiUserData ["ARMSaveKeyNickName"] = name;

		if (icon != null) {

			try {

				if(File.Exists(icon) ){

					FileStream fs = new FileStream(icon, FileMode.Open) ;
					
					kiiUserData.UploadBody("image/png", fs , delegate(KiiObject uploadedObj, Exception e) {
						fs.Close();
						// 本体のアップロードではフィールドは送られないので、名前は保存する
						kiiUserData.Save(delegate(KiiObject updatedObj, Exception e2) {
							return;
						});
						if (e != null) {
							// 送信失敗
							return;
						}
						
						return;
						
					}, delegate(KiiObject uploadingObj, float progress) {

						return;
					});
							
				}else {
					kiiUserData.Save(delegate(KiiObject updatedObj, Exception e) {
						return;
					});
				}


				
			} catch (System.Exception) {
							
			}
						
		}else{
			kiiUserData.Save(delegate(KiiObject updatedObj, Exception e) {
				return;
			});
		}

	}

  //--------------------------------------------------

	public static void UpdateUserCloudDataIfNeeded( ) {

		// Sends whatever fields were changed on kiiUserData; a failure is only logged.
		kiiUserData.Save(delegate(KiiObject updatedObj, Exception e) {
			
			if (e != null) {
				// Error handling
				Debug.Log ("UpdateUserCloudDataIfNeeded: " + e.ToString ());
				
			} else {

				Debug.Log ("UpdateUserCloudDataIfNeeded: success");

			}

		});		


	}


}
