/*
 * Fills one ranking row from a Kii object: the position with a 位 suffix, the nickname and the
 * score. When the object has an icon URL, it downloads the icon asynchronously and puts it into
 * Icon.
 */
using UnityEngine;
using System.Collections;
using KiiCorp.Cloud.Storage;
using System.Collections.Generic;

public class RankingNode : MonoBehaviour {
	
	public UI2DSprite Icon;
	public UILabel RankLabel;
	public UILabel NameLabel;
	public UILabel ScoreLabel;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetData(int index,KiiObject obj){
		
		RankLabel.text = "" + index + "位";
		NameLabel.text = obj["ARMSaveKeyNickName"].ToString();
		ScoreLabel.text = obj["ARMSaveKeyRankingScore"].ToString();
		
		
		// The icon download starts only when the URL key exists; otherwise the prefab's sprite
		// stays.
		if(obj.Has("ARMSaveKeyUserIconURL")){
			
			string url = obj["ARMSaveKeyUserIconURL"].ToString();
			StartCoroutine(GetIcon(url));
			
		}
	
	}
	
	IEnumerator GetIcon(string iconURL){
		
		Debug.Log("iconURL"+iconURL);
		WWW www = new WWW(iconURL);
		
		yield return www;
		
		if(www.error == null){
			Texture2D t = www.texture;
			// The sprite covers the whole texture and is centred on its pivot; after a failed
			// download nothing is changed.
			Icon.sprite2D = Sprite.Create(t,new Rect(0f,0f,t.width,t.height),new Vector2(0.5f,0.5f));
		}
		
	}
	
}
