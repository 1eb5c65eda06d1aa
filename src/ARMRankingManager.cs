/*
 * Keeps a player's weekly record in Kii Cloud's "ranking" bucket and works out the player's place
 * in it. Each ranking id and rank pair maps to a key whose record sits in a locally saved
 * dictionary under "ARMSaveKeyUserCloudData". SendScoreAndUpdate decides from that record whether
 * to send; SendScoreAndUpdateRun then writes the cloud object, stores its URI locally and drops
 * the cached order. GetMyOrder counts this week's cloud records with a higher score, and
 * GetMyScore reads the local record. Weeks start Monday 04:00, as built by SepareteDate, and every
 * date comparison relies on that fixed-width yyyyMMddHHmmss number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using System;

public class ARMRankingManager : MonoBehaviour
{
	/// <summary>
	/// The callback gets the 1-based order, the score used, and true. On a failed query, or with no
	/// record from the current week, it gets 0, 0 and false.
	/// </summary>
	public delegate void GetMyOrderCallback(int GP_QuestSortOrder, int GPScore, bool status);
	/// <summary>
	/// Cloud objects by ranking key, filled only after a successful save so that later submissions
	/// skip the Refresh round trip.
	/// </summary>
	private static Dictionary<string, KiiCorp.Cloud.Storage.KiiObject> kiiObjectCacheDic;
	/// <summary>
	/// Computed orders by ranking key. An entry lives until the next successful save for that key
	/// removes it, so repeated GetMyOrder calls don't query the server.
	/// </summary>
	private static Dictionary<string, Hashtable> myOrderCacheDic;

	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	public static void GetMyOrder(int rankingid, int rank, GetMyOrderCallback callback = null) {

		// Both numbers are zero-padded to five digits, so ranking id 3 with rank 12 gives
		// "ARMRankingKey_0000300012"; SendScoreAndUpdate and GetMyScore build the same key.
		string key = string.Format ("ARMRankingKey_{0:D5}{1:D5}" , rankingid , rank);

		if (myOrderCacheDic == null) {
			myOrderCacheDic = new Dictionary<string, Hashtable> ();
		}

		if (myOrderCacheDic.ContainsKey (key)) {

			Hashtable ht = myOrderCacheDic [key];
			if (callback != null) {
				callback (
					(int)ht ["ARMSaveKeyRankingMyOrder"],
					(int)ht ["ARMSaveKeyRankingScore"],
					true
				);
			}

			return;
		}


		var userLocalData = SaveDataManager.LoadDictionaryValueWithKey<string,Hashtable>("ARMSaveKeyUserCloudData");

		if (userLocalData.ContainsKey (key)) {

			var rdic = userLocalData [key];

			int score = (int)rdic["ARMSaveKeyRankingScore"];

			Debug.Log("score "+score);
			Debug.Log("rdic [Prefix._ARMSaveKeyRankingDate] " + rdic["ARMSaveKeyRankingDate"]);
			Debug.Log("rdic [Prefix._ARMSaveKeyRankingScore] " + rdic["ARMSaveKeyRankingScore"]);

			// 今日のシーズン日付取得
			long past_day = Int64.Parse( rdic ["ARMSaveKeyRankingDate"].ToString() );
			long now_day = Int64.Parse(SepareteDate());

			// Both values are yyyyMMddHHmmss numbers, so this asks whether the last save came
			// after this week's Monday 04:00. A zero score or an older save means the player is
			// out of this week's ranking.
			if (score != 0 && now_day < past_day) {

				KiiBucket bucket = Kii.Bucket("ranking");
				
				// ランキングを取得 --------------------------------------------------------
				
				// 条件作成
				var clause1 = KiiClause.Equals("ARMSaveKeyRankingRankingID", rankingid);
				var clause2 = KiiClause.Equals("ARMSaveKeyRankingRank", rank);
				var clause3 = KiiClause.GreaterThan("ARMSaveKeyRankingDate", now_day);
				// Strictly greater, so players tied with this score are not counted and they share
				// the same order.
				var clause4 = KiiClause.GreaterThan("ARMSaveKeyRankingScore", rdic ["ARMSaveKeyRankingScore"]);
				
				KiiQuery query = new KiiQuery(KiiClause.And(clause1, clause2 , clause3 , clause4));

				// スコアの降順にセットする
				query.SortByDesc("ARMSaveKeyRankingScore");

				bucket.Count(query, delegate(KiiBucket retBucket, KiiQuery retQuery, int count, Exception e) {

					if (e != null) {
						Debug.Log("Failed to query " + e.ToString());
						if (callback != null) {
							callback(0 , 0 , false);
						}
					} else {
						Debug.Log ("Query succeeded");
						
						//ランキング取得成功
						
						Hashtable ht = new Hashtable ();
						// The order is one more than the number of higher scores: 4 higher records
						// give order 5.
						ht ["ARMSaveKeyRankingMyOrder"] = count+1;
						ht ["ARMSaveKeyRankingScore"] = score;
						myOrderCacheDic [key] = ht;
												
						if (callback != null) {
							callback (
								(int)ht ["ARMSaveKeyRankingMyOrder"],
								(int)ht ["ARMSaveKeyRankingScore"],
								true
							);
						}
					}
				});
				
				// --------------------------------------------------------	
			}else {
				Debug.Log ("//最終プレーがスコアリセットより前になっているのでランク圏外");

				if (callback != null) {
					callback (0 , 0 , false);
				}
			}

		}else {
			Debug.Log ("//一度もプレーしていないケース");

			if (callback != null) {
				callback (0 , 0 , false);
			}
		}
	}

	public static void SendScoreAndUpdate( int rankingid , int score  , int rank) {

		string key = string.Format ("ARMRankingKey_{0:D5}{1:D5}" , rankingid , rank);
		Debug.Log ("key " + key);
		Debug.Log ("score " + score);
		var userLocalData = SaveDataManager.LoadDictionaryValueWithKey<string,Hashtable>("ARMSaveKeyUserCloudData");

		Hashtable rdic = null;
		KiiObject obj = null;

		var isUpdate = false;
		var isNewRecode = false;

		if (userLocalData.ContainsKey (key)) {
			//保存済みスコアあり

			Debug.Log("既にデータがある ");
			rdic = userLocalData[key];

			Debug.Log("(int)rdic [Prefix._ARMSaveKeyRankingScore] " + (int)rdic["ARMSaveKeyRankingScore"]);
			Debug.Log("score" + score);

			// Score and ScoreHigh are raised only when the new score beats them; a lower
			// submission leaves isUpdate false.
			if ((int)rdic ["ARMSaveKeyRankingScore"] < score ) {
				rdic ["ARMSaveKeyRankingScore"] = score;
				isUpdate = true;
			}

			if ((int)rdic ["ARMSaveKeyRankingScoreHigh"] < score) {
				rdic ["ARMSaveKeyRankingScoreHigh"] = score;
				isUpdate = true;
			}

			//記録がローカル上に保存されているとき
			if( rdic.ContainsKey("ARMRankingDataURI") ) {

				// 今日のシーズン日付取得
				long today = Int64.Parse(SepareteDate());
				long past_day = Int64.Parse(rdic ["ARMSaveKeyRankingDate"].ToString());

				Debug.Log("isUpdate "+isUpdate+"---date1 "+today+" date2 "+past_day);

				// Here today is this week's start. The record is sent again when the score
				// improved or when the last save is from an earlier week, even with a lower score.
				if( isUpdate || (today > past_day ) ){
					//更新の必要があるケース


					// 日付の更新は不要
					// SendScoreAndUpdateRunの中でやってるっぽい
					rdic ["ARMSaveKeyRankingScore"] = score;

					if ( kiiObjectCacheDic != null && kiiObjectCacheDic.ContainsKey (key) ) {
						Debug.Log("キャッシュあり");
						obj = kiiObjectCacheDic [key];
						SendScoreAndUpdateRun( key , rankingid , score , rank , userLocalData , rdic , obj , isUpdate , isNewRecode );

					}else {
						Debug.Log("キャッシュなし");
						//一度保存したことがあって参照可能な状態でセットされている

						Uri uri = new Uri((string)rdic["ARMRankingDataURI"]);
						Debug.Log(uri);
						
						obj = KiiObject.CreateByUri(uri);
						// The object is fetched by its URI before SendScoreAndUpdateRun writes to
						// it. On a read error the failure is only logged and nothing is sent.
						obj.Refresh(delegate(KiiObject refreshedObj, Exception e) {
							
							if (e != null) {
								Debug.LogError("error(read) " + e.ToString());
							}else {
								Debug.Log("//同期取得");
								SendScoreAndUpdateRun( key , rankingid , score , rank , userLocalData , rdic , obj , isUpdate , isNewRecode );
							}
						});
					}
				}else {
					Debug.Log("//レコードが保存済みで更新の必要がないケース");
				}

			}else {
				//レコード保存前の状態で、レコード保存に失敗して終了している
				//ローカル上は記録があるが、参照するデータが無い状態
				//この時呼ばれた場合は新規扱いで保存する
				
				isNewRecode = true;
				Debug.Log("//前回レコードの保存に失敗しているので新規扱い");
				
				// Here obj is still null, so SendScoreAndUpdateRun creates a new cloud object
				// while reusing this stored record.
				SendScoreAndUpdateRun( key , rankingid , score , rank , userLocalData , rdic , obj , isUpdate , isNewRecode );
			}

		}else {
			//初回プレー・・・新規扱い

			Debug.Log("新規");
			// ローカル上に記録が無いケース
			// 指定されたユーザーの、参照可能なデータが無い状態なので新規扱い保存を行う
			SendScoreAndUpdateRun( key , rankingid , score , rank , userLocalData , rdic , obj , isUpdate , isNewRecode );
		}
	}

	private static void SendScoreAndUpdateRun( string key , int rankingid , int score  , int rank , Dictionary<string,Hashtable> userLocalData ,Hashtable rdic , KiiObject obj ,bool isUpdate , bool isNewRecode ) {

		Debug.Log ("SendScoreAndUpdateRun");

		// A null obj always means a new cloud object, so isNewRecode is forced true and the saved
		// URI gets recorded after the save.
		if (obj == null) {

			//新規で作成する場合
			obj = Kii.Bucket("ranking").NewKiiObject();
			isNewRecode = true;
		}

		if (rdic == null) {
			// ローカル上に前回の記録がなかったら新規で作成
			rdic = new Hashtable();
			rdic ["ARMSaveKeyRankingRankingID"] = rankingid;
			rdic ["ARMSaveKeyRankingRank"] = rank;
			rdic ["ARMSaveKeyRankingScore"] = score;
			rdic ["ARMSaveKeyRankingScoreHigh"] = score;
			rdic ["ARMUserURI"] = ARM.GetMyUserID();

			Debug.Log ("rdic情報追加");
		}



		// 今日のシーズン日付取得
		var nowdatetimestr = DateTime.Now.ToString ("yyyyMMddHHmmss");
		// The stored date is the full save time, not the week start. Other checks only need it to
		// be later than the Monday 04:00 value.
		rdic ["ARMSaveKeyRankingDate"] = Int64.Parse( nowdatetimestr  );

		Debug.Log ("日付の更新 " + nowdatetimestr);

		// ローカル上のユーザーNameデータを確認して最新状態にして強制更新の送信を行う
		Debug.Log ("//KiiObjectへアタッチ");

		foreach (DictionaryEntry element in rdic)
		{
			obj[(string)element.Key] = element.Value;
		}

		if (PlayerPrefs.HasKey ("ARMSaveKeyUserIconURL")) {
			obj ["ARMSaveKeyUserIconURL"] = SaveDataManager.LoadStringValueWithKey ("ARMSaveKeyUserIconURL");
		}

		if (PlayerPrefs.HasKey ("ARMSaveKeyMailFromUserNickName")) {
			obj ["ARMSaveKeyNickName"] = SaveDataManager.LoadStringValueWithKey ("ARMSaveKeyMailFromUserNickName");
		}

		Debug.Log ("//強制更新 " + obj);
		obj.Save (delegate(KiiObject updatedObj, Exception e) {

			if (e != null) {
				Debug.LogError ("error(save) : " + e.ToString ());
			} else {
				Debug.Log ("保存成功");

				if (kiiObjectCacheDic == null) {
					kiiObjectCacheDic = new Dictionary<string, KiiObject> ();
				}	
				kiiObjectCacheDic [key] = obj;

				// For an existing record, rdic is the Hashtable already held in userLocalData.
				// Only new records need the URI added and the entry inserted.
				if (isNewRecode == true) {
					rdic ["ARMRankingDataURI"] = updatedObj.Uri.ToString ();
					userLocalData [key] = rdic;
				}

				SaveDataManager.SaveDictionaryValueWithKey ("ARMSaveKeyUserCloudData", userLocalData);

				// 順位は新しいスコアで取り直す
				if (myOrderCacheDic != null) {
					myOrderCacheDic.Remove (key);
				}
			}
		});
		
	}

	//--------------------------------------------------

	public static Hashtable GetMyScore( int rankingid , int rank ) {

		string key = string.Format ("ARMRankingKey_{0:D5}{1:D5}" , rankingid , rank);
		Debug.Log ("key " + key);

		var userLocalData = SaveDataManager.LoadDictionaryValueWithKey<string,Hashtable>("ARMSaveKeyUserCloudData");
		Hashtable rdic = null;

		if (userLocalData.ContainsKey (key)) {
			//保存済みスコアあり
			
			rdic = userLocalData[key];

	
			// 今日のシーズン日付取得
			long past_day = Int64.Parse( rdic ["ARMSaveKeyRankingDate"].ToString() );
			long now_day = Int64.Parse(SepareteDate());

			// A record last saved before this week's start reports a score of 0. That change is
			// not written back to storage here.
			if (now_day > past_day ) {
				rdic ["ARMSaveKeyRankingScore"] = 0;
			}
		}

		// Without a local record, a zeroed record is returned with the same fields that
		// SendScoreAndUpdateRun creates, minus the date.
		if (rdic == null) {

			// ローカル上に前回の記録がなかったら新規で作成
			rdic = new Hashtable();
			rdic ["ARMSaveKeyRankingRankingID"] = rankingid;
			rdic ["ARMSaveKeyRankingRank"] = rank;
			rdic ["ARMSaveKeyRankingScore"] = 0;
			rdic ["ARMSaveKeyRankingScoreHigh"] = 0;
			rdic ["ARMUserURI"] = ARM.GetMyUserID();

		}

		return rdic;

	}

	/// <summary>
	/// Returns this week's Monday 04:00 as yyyyMMddHHmmss. For a Wednesday at 02:00, shifting back
	/// four hours gives Tuesday. Tuesday's DayOfWeek of 2 gives a diff of 1, so stepping one day
	/// back lands on Monday, and then 04:00 is added.
	/// </summary>
	public static string SepareteDate() {

		// 週は月曜日の朝4時から: 4時前はまだ前の日
		var dt = DateTime.Now.AddHours (-4).Date;

		// 今週の月曜日を調べる
		var diff = (int)dt.DayOfWeek - 1;
		// Sunday is DayOfWeek 0, which gives -1. Adding 7 makes it 6, so Sunday goes back to the
		// Monday six days earlier.
		if (diff < 0) {
			diff += 7;
		}
		diff = diff * -1;
		
		dt = dt.AddDays (diff);

		// 日付を朝にする
		dt = dt.AddHours (4);

		return dt.ToString ("yyyyMMddHHmmss") ;
	}

}
