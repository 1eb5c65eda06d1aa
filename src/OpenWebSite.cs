/*
 * Plays a click sound and opens one of two sites in the browser. With an alert set, it asks first,
 * stores the chosen address in Url, and opens it half a second after a positive answer; without
 * one it opens immediately.
 */
using UnityEngine;

public class OpenWebSite : MonoBehaviour
{

	public AlertViewControler alert;
	bool isAfureko;
	/// <summary>
	/// Holds the pending choice between the prompt and the answer; a later prompt overwrites it.
	/// </summary>
	string Url;
	string siteUrl = "http://official-site.example/";
	string afurekoUrl = "http://dubbing-site.example/game";

	public void WebSite()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");
		if( alert != null){
			alert.ShowMultiAlert("『潜入ゲーム』公式サイトへ移動しますか？\n(ブラウザが起動します)", AlertSuccess, "はい", "いいえ");
			Url = siteUrl;

		}else{
			Application.OpenURL (siteUrl);
		}
	}

	public void Afureko()
	{
		MusicManager.playOneShot("Sounds/SE/SE_01");
		if( alert != null){
			alert.ShowMultiAlert("『アフレコSURU?』潜入ゲームアフレコ・台本投稿サイトへ\n移動しますか？\n(ブラウザが起動します)", AlertSuccess, "はい", "いいえ");
			Url = afurekoUrl;
		}else{
			Application.OpenURL (afurekoUrl);
		}
	}

	public void AlertSuccess(bool success)
	{
		if( success ){
			// Invoke finds the method by name, so renaming OpenUrl breaks this delay.
			Invoke("OpenUrl", 0.5f);
		}
	}

	private void OpenUrl()
	{
		Application.OpenURL (Url);
	}
}
