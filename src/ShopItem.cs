/*
 * Fills one goods tile from a parsed dictionary and loads its image from the server
 * asynchronously; tapping the tile passes the dictionary and the loaded sprite to the scene's
 * ShopSceneManager.
 */
using UnityEngine;
using System.Collections.Generic;


public class ShopItem : MonoBehaviour {

	public UI2DSprite image;
	public UILabel ItemName;
	public UILabel price;

	Dictionary<string, string> plistData;
	Sprite sprite;
	public void SetData(Dictionary<string, string> dict){
		plistData = dict;
		ItemName.text = dict["name"];
		price.text = dict["price"];
		string url = Prefix.ZENRELIN_SV_URL +  "goodsresource/image/" + dict["image"];
		GetComponent<HttpWrapper>().GET(url, new HttpWrapper.OnComplete(SetImage));
	}

	public void SetImage(bool status, WWW www){
		Debug.Log(www.error);
		if(status){
			Texture2D t = www.texture;
			sprite = Sprite.Create(t, new Rect(0,0,t.width,t.height), new Vector2(0.5f, 0.5f));
			image.sprite2D = sprite;
		}
	}

	public void ShowGoodsDetail(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		// sprite stays null until SetImage succeeds, so a tap before then passes no image.
		FindObjectOfType<ShopSceneManager>().ShowGoodsDetail(plistData, sprite);
	}
}
