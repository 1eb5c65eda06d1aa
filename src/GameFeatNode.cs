/*
 * Fills one advertised-app list entry from a JSON record. SetData sets the title and description
 * labels and starts an asynchronous icon download. The two click handlers pass the record's adId
 * to PlcrAndroidGameFeatUtil, so they depend on SetData having run first.
 */
using UnityEngine;
using System.Collections;
using KiiCorp.Cloud.Storage;
using LitJson;

public class GameFeatNode : MonoBehaviour {
	JsonData nodeData;
	public UI2DSprite Icon;
	public UILabel TitleLabel;
	public UILabel DetailLabel;
	public GameObject reviewLabel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetData(JsonData _json){
		
		nodeData = _json;
		
		// A field is applied only when its value is not null, so missing data keeps the label's
		// existing text.
		if(nodeData["appIconUrl"] != null){
			StartCoroutine(GetIcon((string)nodeData["appIconUrl"]));
		}
		if(nodeData["appTitle"] != null){
			TitleLabel.text = (string)nodeData["appTitle"];
		}
		if(nodeData["appDescription"] != null){
			DetailLabel.text = (string)nodeData["appDescription"];
		}
		// The review label is always hidden here, whatever hasReview holds.
		reviewLabel.SetActive(false);
		if((string) nodeData["hasReview"] != "0"){
		}
	}

	public void OnAdReviewClick(){
		// adId is stored as a string and parsed here; int.Parse throws if it is not numeric.
		PlcrAndroidGameFeatUtil.OnAdReviewClick(int.Parse((string)nodeData["adId"]));
	}

	public void OnAdStoreClick(){
		PlcrAndroidGameFeatUtil.OnAdStoreClick(int.Parse((string)nodeData["adId"]));
	}
	IEnumerator GetIcon(string appIconUrl) {

		WWW www = new WWW(appIconUrl);
		
		yield return www;

		// On a download error the icon is left unchanged and the error is only logged.
		if(www.error == null){

			Texture2D t = www.texture;
			Icon.sprite2D = Sprite.Create(t,new Rect(0f,0f,t.width,t.height),new Vector2(0.5f,0.5f));
		} else {
			Debug.Log(www.error);
		}
		
	}
}
