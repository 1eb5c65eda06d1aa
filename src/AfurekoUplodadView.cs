/*
 * Sends each recorded file, one after another, to the dubbing site, showing progress and then a
 * result alert. InitUpload checks the saved login ID and starts the Upload coroutine, which stops
 * at the first failed file and hides the view when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

/// <summary>
/// アップロード情報を表示するビュー
/// </summary>
public class AfurekoUplodadView : MonoBehaviour
{
	/// <summary>
	/// 『アップロードしています』ラベル
	/// </summary>
	public UILabel ProgressLabel;

	public AlertViewControler alert;

	/// <summary>
	/// 収録ファイルを1つずつアフレコ投稿サイトへ送る
	/// </summary>
	public void InitUpload (List<string> filePaths)
	{
		string uid = SaveDataManager.LoadStringValueWithKey ("afureko_uid");
		// Without a saved ID, nothing is sent and the view stays hidden.
		if (uid == string.Empty) {
			alert.ShowSingleAlert ("アップロードするには\nログインする必要があります", null, "確認");
			return;
		}
		gameObject.SetActive (true);
		StartCoroutine (Upload (uid, filePaths));
	}

	IEnumerator Upload (string uid, List<string> filePaths)
	{
		string url;
		if (Prefix.isDebug) {
			url = "http://www.dubbing-site.example/sennyu/test_area/api/uploadAfrec.php";
		} else {
			url = "http://www.dubbing-site.example/sennyu/api/uploadAfrec.php";
		}

		//Basic認証があるサイトにWAVをPOST
		Hashtable headers = new Hashtable ();
		headers ["Content-Type"] = "audio/wav";
		// Basic authentication header built from a fixed credential pair encoded in Base64.
		headers ["Authorization"] = "Basic " + System.Convert.ToBase64String (System.Text.Encoding.ASCII.GetBytes ("BASIC_USER:BASIC_PASSWORD"));

		bool success = true;
		// The loop ends at the first failure; if file 2 of 3 fails, file 3 is never sent.
		for (int i = 0; i < filePaths.Count && success; i++) {
			ProgressLabel.text = "アップロードしています... (" + (i + 1) + "/" + filePaths.Count + ")";
			// The query carries the user ID, the episode and a 1-based file number; the body is
			// the raw WAV bytes.
			WWW www = new WWW (url + "?id=" + uid + "&ep=" + StoryWordsRecSceneManager.epIndex + "&no=" + (i + 1), File.ReadAllBytes (filePaths [i]), headers);
			yield return www;
			// Success needs both no transport error and a positive result.flg in the JSON reply.
			success = www.error == null && (int)JsonMapper.ToObject (www.text) ["result"] ["flg"] > 0;
		}

		if (success) {
			alert.ShowSingleAlert ("アップロード完了\n\nアフレコを投稿しました", null, "確認");
		} else {
			alert.ShowSingleAlert ("エラー\n\nアップロードできませんでした", null, "確認");
		}
		gameObject.SetActive (false);
	}
}
