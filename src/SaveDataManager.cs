using UnityEngine;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;

/// <summary>
///  ゲーム内のローカルセーブデータをPlayerPrefsで管理するクラス。プレイヤーの設定やクリア状況、コレクション
///  アイテムの保有情報などが含まれる。
/// </summary>
public class SaveDataManager : MonoBehaviour {
	
	//ユーザーアイコン
	public const string KEY_USER_ICON = "sf0f99f90ff";
	
	//スタミナ
	public const string KEY_STAMINA_CURRENT = "Gue7dBemkr"; //残り
	/// <summary>
	/// Saved data is looked up by these exact strings, so changing a value orphans what is already
	/// stored on devices; two keys with equal values would overwrite each other.
	/// </summary>
	public const string KEY_STAMINA_MAX = "mGu83G3uG7i";//最大値
	public const string KEY_STAMINA_TIME = "Lo0D4Q3jM0v";	//回復までの時間
	public const string KEY_DATE = "quT8g2mdMN"; //起動時間

	public const string KEY_TUTORIAL = "JiF97dgG8sssg";	//	チュートリアル経由
	public const string KEY_PLIST = "KosIf9fgk2E";	//	Plist
	public const string KEY_GOODSPLIST = "P0gGs8gFhhd";	//	GoodsPlist
	

	
	
	public const string KEY_SENNYU_DAYS = "kIfUf7FfaVs";	//	侵入済み日数


	public const string KEY_PARTNER = "PPo9f77sDos";	//	１体目のパートナーボーナス
	
	/// High Score
	
	public const string KEY_HIGHSCORE_EASY = "dRt7F7Wff33";	//	HighScore:easy
	public const string KEY_HIGHSCORE_NORMAL = "oogjge8osd9";	//	HighScore:normal
	public const string KEY_HIGHSCORE_HARD = "9sdpyu93oes";	//	HighScore:hard
	
	public const string KEY_SCORERANK_EASY = "j93us8gfdaG";	//	ScoreRank:easy
	public const string KEY_SCORERANK_NORMAL = "mvidUE8vd6G";	//	ScoreRank:normal
	public const string KEY_SCORERANK_HARD = "IUgvhY7Dgqe";	//	ScoreRank:hard
	
	public const string KEY_PHONE_MEMORY = "dxs98HIJ8f";	//	携帯電話メモリ
	public const string KEY_PHONE_PURCHASE = "OGie8Ghbrr";	//	携帯番号購入
	
	public const string KEY_USECOUNT = "Lkg9GU83GH";	//	修理できなかった数
	public const string KEY_MISSIONPLAYCOUNT = "GEYEwa8G1e";	//	ミッションプレイ回数
	public const string KEY_ATTRACTACOUNT = "zAt3ge7g";	//	伝単使用回数
	
	public const string KEY_PHONE_SAKICHI = "efigGuGU";	//	携帯：サキチ
	public const string KEY_PHONE_PINA = "lOiF9g66";	//	携帯：ピーナ
	public const string KEY_PHONE_KYOU = "fhHfu663";	//	携帯：キョウ
	public const string KEY_PHONE_TAKE = "Sf87G7Gs";	//	携帯：タケ
	public const string KEY_PHONE_PRES = "0u7Tgghd";	//	携帯：PRES
	public const string KEY_PHONE_NARU = "zQwD6767";	//	携帯：ナル
	
	public const string KEY_MESSAGELOG_SAKICHI = "KfiFIhg8";	//	メッセージログ サキチ用
	public const string KEY_MESSAGELOG_PINA = "apqdG7Gd";	//	メッセージログ ピーナ用
	public const string KEY_MESSAGELOG_KYOU = "GGGk8F7q";	//	メッセージログ キョウ用
	public const string KEY_MESSAGELOG_TAKE = "zdUgE6zx";	//	メッセージログ タケ用
	public const string KEY_MESSAGELOG_PRES = "o0o9d6fW";	//	メッセージログ PRES用
	public const string KEY_MESSAGELOG_NARU = "MMs6q7ER";	//	メッセージログ ナル用
	
	public const string KEY_EQUIPS = "ZfSfOSf9Sf8";	//	装備中アイテム
	
	public const string KEY_STORY_COMPLETED = "B9gG7he7gg";	//	ストーリー攻略済み
	
	public const string KEY_STORY_PURCHASED = "LouH83G93w";	//	ストーリー購入済みの配列
	
	public const string KEY_STORY_UNLOCKED = "fDr6EH4y8v";
	
	public const string KEY_UNLOCKEDCONTENTS = "7787e73yg6";	//	開放済み特殊隠しげーム配列
	
	public const string KEY_SPEAKER = "JguHGhids9";	//	サテライト同期用
	public const string KEY_FIRSTLAUNCH = "6yG8g6so9";	//	初回起動時取得用
	
	public const string KEY_IS_BK_UPDATE = "bkupdate";	//	秘伝の書更新ﾌﾗｸﾞ
	public const string KEY_IS_WP_UPDATE = "wpupdate";	//	壁紙更新ﾌﾗｸﾞ
	
	public const string KEY_HEADPHONE_CONDITIONS = "kGI9dhha";	//ヘッドフォンゲットコンディション達成フラグ
	public const string KEY_BOOKLET_CONDITIONS = "JFJFJu73";	//ブックレットゲットコンディション達成フラグ
	public const string KEY_WALLPAPER_CONDITIONS = "HUGE7#g8";	//壁紙ゲットコンディション達成フラグ
	
	public const string KEY_STORY_FIRTSTPLAY = "bHVyf78";	//	終了時にセーブが動かないバグ対策のため追加。初プレイフラグ
	
	public const string KEY_JEWEL_INFO = "ssk_jewelInfo";
	public const string KEY_INFO_ALREADY = "info_already";	// アイテムゲット情報をセーブ
	public const string KEY_SENNYU_DAYS_UPDATE = "mmmoiG8d88";	// 侵入日数更新フラグ。
	public const string KEY_FREE_PHONE = "HDGKS7sddf";	//フレーバーフラグ読み込み用
	public const string KEY_FREE_PHONE_ALERT = "8gjOH83lei";	//フレーバーアラート読み込み用
	
	//アフレコ関連
	public const string KEY_AFUREKO_USER_ID = "afureko_uid";				//  アフレコ用ユーザーID
	public const string KEY_AFUREKO_USER_NAME = "afureko_uname";			//  アフレコ用ユーザー名
	public const string KEY_AFUREKO_SERIF_FILE = "afureko_serif";			//  アフレコ用台詞ファイル
	public const string KEY_AFUREKO_VOICE_FILE = "afureko_voice";			//  アフレコ用ボイスファイル
	public const string KEY_AFUREKO_CHANGE = "afureko_change";				//  アフレコデータを読み込み直したかのチェッカー
	public const string KEY_AFUREKO_PLAY_DLFILE = "afureko_play_dlfile";	//  アフレコを再生できるようにDLできた番号
	
	//台詞シャッフル
	public const string KEY_TALK_PLIST = "talkplist";	//台詞シャッフルのテキスト置き場
	public const string KEY_TALK_IMAGE = "talkimage";	//台詞シャッフルの顔置き場
	
	//パート再生
	public const string KEY_REC_TUTORIAL = "rec_tutorial";	//  パート再生済みチェック
	
	//　シリアルコード情報
	public const string KEY_SERIAL_CODE_INFO = "serial_code_info";	
	
	//　リクエストモード
	public const string KEY_REQUEST_MODE = "isreqmode";
	
	public const string saveKey = "wfGaAev8M9dE3";
	
	//KiiCloud関連
	public static void SetKiiUser(KiiUser kiiuser)
	{
		Debug.Log("未実装");
	}
	
	/// <summary>
	/// KeyでIntを読み込む
	/// </summary>
	/// <returns>
	/// <c>int</c>
	/// </returns>
	/// <param name='key'>
	/// キー
	/// </param>
	public static int LoadIntValueWithKey(string key)
	{
		// A missing key reads as 0, the same as a stored 0.
		return PlayerPrefs.GetInt(key);
	}
	
	/// <summary>
	/// keyで受け取った型でセーブする
	/// </summary>
	/// <param name='key'>
	/// <c>int</c>
	/// 
	/// </param>
	/// <param name='value'>
	/// <c>int</c>
	/// </param>
	public static void SaveIntValueWithKey(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		// Every setter flushes with PlayerPrefs.Save, so each call costs a disk write but the
		// value survives an abrupt exit right after it.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// keyで受け取った型でロード出来る型を読む
	/// </summary>
	/// <returns>
	/// <c>float</c>
	/// </returns>
	/// <param name='key'>
	/// キー
	/// </param>
	public static float LoadFloatValueWithKey(string key)
	{
		// A missing key reads as 0f.
		return PlayerPrefs.GetFloat(key);
	}
	
	/// <summary>
	/// keyで受け取った型でセーブする
	/// </summary>
	/// <param name='key'>
	/// <c>float</c>
	/// </param>
	/// <param name='value'>
	/// <c>float</c>
	/// </param>
	public static void SaveFloatValueWithKey(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Keyでbool値を読み込む
	/// </summary>
	/// <returns>
	/// <c>true</c>, if value with key was loaded, <c>false</c> otherwise.
	/// </returns>
	/// <param name='key'>
	/// Key
	/// </param>
	public static bool LoadBoolValueWithKey(string key)
	{
		
		// キーが登録されていなかったら初期値を返して終了
		if(PlayerPrefs.HasKey(key) == false)
		{
			return false;
		}
		
		// intに変換して読み込み(ブーリアンは仕様に無いようで) 1でセーブされている場合はtrue、0でセーブされてる場合はfalse
		if(PlayerPrefs.GetInt(key)==1)
		{
			return true;
		}
		else
		{
			return false;
		}
		
	}
	
	/// <summary>
	/// Keyでbool値を保存する
	/// </summary>
	/// <param name='key'>
	/// Key
	/// </param>
	/// <param name='value'>
	/// Value
	/// </param>
	public static void SaveBoolValueWithKey(string key, bool value)
	{
		// ブーリアンを直接保存出来ないので、Intで代替して保存
		if(value==true)
		{
			PlayerPrefs.SetInt(key, 1);
		}
		else
		{
			PlayerPrefs.SetInt(key, 0);
		}
		PlayerPrefs.Save();
	}
	
	
	/// <summary>
	/// Keyで文字列を読み込む
	/// </summary>
	/// <returns>
	/// <c>string</c>
	/// </returns>
	/// <param name='key'>
	/// キー
	/// </param>
	public static string LoadStringValueWithKey(string key)
	{
		// A missing key reads as an empty string, not null.
		return PlayerPrefs.GetString(key);
	}
	
	/// <summary>
	/// Keyで文字列を保存
	/// </summary>
	/// <param name='key'>
	/// キー
	/// </param>
	/// <param name='value'>
	/// <c>string</c>
	/// </param>
	public static void SaveStringValueWithKey(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	
	/// <summary>
	/// Keyでリストを読み込む
	/// </summary>
	/// <returns>
	/// The list value with key.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public static List<T> LoadListValueWithKey<T>(string key)
	{
		// A missing key yields an empty list, never null; a stored value must come from
		// SaveListValueWithKey with the same T, or decoding or the cast throws.
		List<T> defaultValue = new List<T>();
		if (PlayerPrefs.HasKey(key)) {
			string str = PlayerPrefs.GetString(key);
			defaultValue = Deserialize<List<T>> (str);
		}
		return defaultValue;
	}
	
	
	
	/// <summary>
	/// Keyでリストを保存する
	/// </summary>
	/// <param name='key'>
	/// Key.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static void SaveListValueWithKey<T>(string key, List<T> value)
	{
		// T must be serializable by BinaryFormatter, or Serialize throws a SerializationException.
		string str = Serialize<List<T>> (value);
		PlayerPrefs.SetString(key, str);
		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// Keyで辞書を読み込む
	/// </summary>
	/// <returns>
	/// The dictionary value with key.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public static Dictionary<K, V> LoadDictionaryValueWithKey<K, V>(string key)
	{
		// A dictionary is stored as two parallel lists under key+"key" and key+"val", e.g. "abc"
		// uses "abckey" and "abcval"; pairs match by index, and only the "key" entry is checked
		// for presence.
		List<K> keyList = new List<K>();
		List<V> valueList = new List<V>();
		Dictionary<K, V> value = new Dictionary<K, V> ();
		if (PlayerPrefs.HasKey (key+"key")) {
			string keyJSON = PlayerPrefs.GetString(key+"key");
			keyList = Deserialize<List<K>> (keyJSON);
			string valueJSON = PlayerPrefs.GetString(key+"val");
			valueList = Deserialize<List<V>> (valueJSON);
			for(int i = 0; i < keyList.Count; ++i) {
				value.Add(keyList[i], valueList[i]);
			}
		}
		return value;
	}
	
	/// <summary>
	/// Keyで辞書を保存する
	/// </summary>
	/// <param name='key'>
	/// Key.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static void SaveDictionaryValueWithKey<K, V>(string key, Dictionary<K, V> value)
	{
		List<K> keyList = new List<K>();
		List<V> valueList = new List<V>();
		
		// Keys and values are filled in one enumeration so equal indices always form a pair.
		foreach(KeyValuePair< K, V > kvp in value)
		{
			keyList.Add(kvp.Key);
			valueList.Add(kvp.Value);
		}
		
		string keyJSON = Serialize<List<K>> (keyList);
		string valueJSON = Serialize<List<V>> (valueList);
		// Both entries are written before a single Save.
		PlayerPrefs.SetString (key+"key", keyJSON);
		PlayerPrefs.SetString (key+"val", valueJSON);
		
		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// Removes the object value.
	/// </summary>
	/// <param name='key'>
	/// Key.
	/// </param>
	public static void RemoveObjectValue(string  key)
	{
		// Given a dictionary's base key, this removes neither its key+"key" nor its key+"val"
		// entry.
		if (PlayerPrefs.HasKey(key)) {
			PlayerPrefs.DeleteKey(key);
		}
		
		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// Serialize the specified obj.
	/// </summary>
	/// <returns>
	/// The serialize.
	/// </returns>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public static string Serialize<T>(T obj)
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		System.IO.MemoryStream ms = new System.IO.MemoryStream();
		formatter.Serialize(ms, obj);
		// GetBuffer returns the whole internal buffer, which can be longer than the bytes written;
		// Deserialize reads only the serialized graph, so the extra bytes are never read.
		return System.Convert.ToBase64String(ms.GetBuffer());
	}
	
	/// <summary>
	/// デシリアライズする
	/// </summary>
	/// <returns>
	/// The deserialize.
	/// </returns>
	/// <param name='str'>
	/// String.
	/// </param>
	public static T Deserialize<T>(string str)
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		// str must be Base64 from Serialize, and T must match the saved type, or the cast throws
		// InvalidCastException.
		System.IO.MemoryStream ms = new System.IO.MemoryStream(System.Convert.FromBase64String(str));
		return (T)formatter.Deserialize(ms);
	}
	
}
