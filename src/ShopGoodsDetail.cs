/*
 * Shows one goods entry in a detail panel and, after a yes/no alert, opens that entry's url in the
 * browser. SetData expects name, price and description keys; Close hides this panel and shows the
 * goods list again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopGoodsDetail : MonoBehaviour {

	public GameObject GoodsPanel;

	public UI2DSprite image;
	public UILabel GoodsName;
	public UILabel price;
	public UILabel description;

	public AlertViewControler alert;

	Dictionary<string, string> plistData;
	public void SetData(Dictionary<string, string> dict, Sprite sprite){
		this.gameObject.SetActive(true);

		plistData = dict;
		image.sprite2D = sprite;
		GoodsName.text = dict["name"];
		price.text = dict["price"];
		description.text = dict["description"];
	}

	public void ToBuy(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		alert.ShowMultiAlert("商品購入ページヘ移動しますか？\nブラウザが起動します", new AlertViewControler.OnComplete(Choose), "はい", "いいえ");
	}

	public void Choose(bool success){
		if(success){
			// Reads the url key from the dictionary passed to the last SetData.
			Application.OpenURL(plistData["url"]);
		}
	}

	public void Close(){
		MusicManager.playOneShot("Sounds/SE/SE_03", 0, 0);
		this.gameObject.SetActive(false);
		GoodsPanel.SetActive(true);
	}
}
