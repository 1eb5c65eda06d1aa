/*
 * Drives the shop scene: Start chooses the music and runs a coroutine that picks a character,
 * loads its talk lines, image and voice, then animates it in with a greeting. Menu buttons swap
 * MainPanel for the goods, jewel or app panel and pick a matching talk category; BtnBack closes
 * whichever panel is open, or leaves for MainScene. Goods data is fetched once per scene instance
 * and laid out as a grid of ShopItem tiles, and the app list is built once from JSON. The static
 * ShopCharacter and IsPlayVoice carry the chosen character across reloads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ShopSceneManager : MonoBehaviour {

	public TextAsset plist;

	public UILabel TitleLanel;

	public GameObject MainPanel;
	
	Dictionary<string, List<string>> talkDic;
	public UI2DSprite CharaSprite;
	public UILabel CharaNameLabel;
	public UILabel CharaWordLabel;
	public GameObject Bubble;

	/// <summary>
	/// When false on entry, the previous character is reused, the greeting is a talk line with no
	/// voice, and music restarts only if it has stopped; ShowCharacter sets it back to true.
	/// </summary>
	public static bool IsPlayVoice = true;

	//goods
	public GameObject GoodsPanel;
	public ShopGoodsDetail GoodsDetailPanel;
	private bool isGoodsDataGet = false;

	public GameObject ScrollView;
	public GameObject ShopItemPref;

	//JewelPurchase
	public GameObject JewelPurchasePanel;

	//GameFeat 
	public GameObject GameFeatPanel;

	AndroidJavaClass plugin;
	AndroidJavaClass unityPlayer;
	AndroidJavaObject activity;

	public NendAdIcon NendIcon1;
	public NendAdIcon NendIcon2;
	public NendAdIcon NendIcon3;
	public NendAdBanner NendBanner;

	public AlertViewControler alert;

	public static string ShopCharacter;

	#region GameFeat

	private bool isInitGameFeat = false;
	public GameObject GFScrollView;
	public GameObject GameFeatNodePref;

	#endregion

	void Start () {
		MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;
		if(IsPlayVoice || !MusicManager.getAudioSource().isPlaying){
			MusicManager.play("Sounds/BGM/BGM_S1", 0, 0);
		}
		StartCoroutine(ShowCharacter());
	}

	IEnumerator ShowCharacter(){
		List<bool> list = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		Debug.Log("list [19]" + list[19]);
		// The flag at index 19 of the saved bool list adds a sixth character to the random pool.
		bool isComp = (list[19] == true) ? true : false ;
		string[] ary;
		if(!isComp){
			ary  = new string[5]{"sakichi", "pina", "kyou", "take", "pres"};
		}else{
			ary  = new string[6]{"sakichi", "pina", "kyou", "take", "pres", "naru"};
		}
		string tag = ary[UnityEngine.Random.Range(0, ary.Length)];
		// The random pick is replaced by the saved character only when voice is off and a
		// character was saved; otherwise the pick is saved for next time.
		if(!IsPlayVoice && !string.IsNullOrEmpty(ShopCharacter)){
			tag = ShopCharacter;
		}else{
			ShopCharacter = tag;
		}

		// Talk text saved under talkplist in PlayerPrefs takes precedence over the bundled
		// resource.
		if(PlayerPrefs.HasKey("talkplist")){
			string plist = SaveDataManager.LoadStringValueWithKey("talkplist");
			talkDic = PlistParser.ParseCharacterTalk(plist, tag);
		}else{
			TextAsset plist = Resources.Load("Plists/characterTalk") as TextAsset;
			talkDic = PlistParser.ParseCharacterTalk(plist.text, tag);
		}

		// The bundled sprite is a fallback that a png in the persistent data folder replaces when
		// it loads without error; the mp3 below likewise sets the voice clip only when it loads.
		Sprite charaSp = Resources.Load<Sprite>("Images/Shop/shop_" + tag);
		WWW www = new WWW("file://" + Application.persistentDataPath + "/fukuya/" + "shop_" + tag + ".png");
		yield return www;
		if(www.error == null){
			Texture2D t = www.texture;
			charaSp = Sprite.Create(t, new Rect(0,0,t.width,t.height), new Vector2(0.5f, 0.5f));
		}
		CharaSprite.sprite2D = charaSp;

		www = new WWW("file://" + Application.persistentDataPath + "/fukuya/" + "shop_" + tag + ".mp3");
		yield return www;
		if(www.error == null){
			audio.clip = www.GetAudioClip(false);
		}

		string name = string.Empty;
		// Names are matched by position in ary, so entries here must stay in the array's order.
		if(tag == ary[0]){
			name = "サキチ";
		}else if (tag == ary[1]){
			name = "ピナ";
		}else if (tag == ary[2]){
			name = "キョウ";
		}else if (tag == ary[3]){
			name = "タケ";
		}else if (tag == ary[4]){
			name = "社長";
		}else if (tag == ary[5]){
			name = "ナル";
		}
		CharaNameLabel.text = name;

		CharaSprite.GetComponent<TweenAlpha>().enabled = true;
		CharaSprite.GetComponent<TweenPosition>().enabled = true;
		
		Bubble.GetComponent<TweenAlpha>().enabled = true;
		yield return new WaitForSeconds(0.5f);

		CharaNameLabel.GetComponent<UILabel>().alpha = 1;
		if(IsPlayVoice){
			SetWords("shop");
			audio.Play();
		}else{
			SetWords("talk");
		}
		IsPlayVoice = true;
	}

	private void OnApplicationPause(bool  pauseStatus)  {
	}

	void Update () {
	}



	void SetWords(string tag){
		// Picks a random line from the category and resets the typewriter so the new text types
		// out from the start.
		string words = talkDic[tag][UnityEngine.Random.Range(0, talkDic[tag].Count)];
		CharaWordLabel.GetComponent<TypewriterEffect>().Reset();
		CharaWordLabel.text = words;
	}


	public void ToGoods(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		SetWords("goods");
		TitleLanel.text = "グッズ";
		GoodsPanel.SetActive(true);
		MainPanel.SetActive(false);
		// Requests goods data until one response succeeds; a failure returns to the main panel via
		// BtnBack and leaves the flag false, so the next visit retries.
		if(!isGoodsDataGet){
			GetComponent<HttpWrapper>().GET(Prefix.ZENRELIN_SV_URL +  "goodsresource/goodsData.plist", new HttpWrapper.OnComplete(ShowGoods));
		}
	}

	public void ShowGoods(bool status, WWW  www){
		if(!status){
			Debug.Log("通信エラー" + www.error);
			BtnBack();
			return;
		}
		isGoodsDataGet = true;
		List<Dictionary<string, string>> list = PlistParser.ParseGoodsData(www.text);
		int columns = 3;
		int rows = 3;
		int items = 0;

		var nameArray = new String [3];
		nameArray[0] =  "潜入ゲーム1st";
		nameArray[1] =  "ファンタスティッシュ";
		nameArray[2] =  "反射神経ゲーム『オコメちゃんぷる』第一幕〜煎餅作り競争〜";

		// Entries whose name equals one of the three fixed titles are skipped and take no grid
		// slot.
		for(int i=0; i<list.Count; i++){
			//same title pass method
			var isPass = false;
			for(int j=0 ; j < nameArray.Length ; j++) {

				if(list[i]["name"] != nameArray[j]){
				}else{
					isPass = true;
					break;
				}
			}
			if(isPass){
				continue;
			}


			GameObject obj = NGUITools.AddChild(ScrollView, ShopItemPref);
			ShopItem si = obj.GetComponent<ShopItem>();
			si.SetData(list[i]);
			// Tiles fill three per row, 210 units apart, starting at x -210. The fifth tile (items
			// 4) lands at x 0 and y 320 - 1*230 = 90. The row index divides by rows, which equals
			// columns here.
			int x = -210 + items % columns * 210;
			int y = 320 - items / rows * 230;
			si.transform.localPosition = new Vector2(x,y);
			items++;
		}
	}

	public void ShowGoodsDetail(Dictionary<string, string> dict, Sprite sprite){
		GoodsPanel.SetActive(false);
		GoodsDetailPanel.SetData(dict, sprite);
		AndroidGoogleAnalytics.instance.SendView("グッズショップ");
	}

	public void ToJewelPurchase(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		SetWords("jewel");
		TitleLanel.text = "ジュエル購入";
		AndroidGoogleAnalytics.instance.SendView("ジュエルショップ");
		JewelPurchasePanel.SetActive(true);
		MainPanel.SetActive(false);
	}
	public void ToGameFeat(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		SetWords("gamefeat");
		TitleLanel.text = "タケのおすすめアプリ";
		GameFeatPanel.SetActive(true);
		MainPanel.SetActive(false);
		
		// The flag is set before setup, so the list is built at most once; an exception while
		// parsing is swallowed and stops adding nodes.
		if(!isInitGameFeat){
			isInitGameFeat = true;
			PlcrAndroidGameFeatUtil.SetUp();
			var str = PlcrAndroidGameFeatUtil.GetCustomAds();
			
			try {
				LitJson.JsonData ads = LitJson.JsonMapper.ToObject(str);
				GetComponent<ScrollViewUtil>().ResetPosition(GFScrollView.GetComponent<UIScrollView>());
				var from = 0f;
				var adWidth = 180f;
				// Nodes stack downward from y 0 in 180-unit steps, so the third ad sits at y -360.
				for(var i = 0; i < ads.Count; i++){
					var node = NGUITools.AddChild(GFScrollView, GameFeatNodePref);
					node.transform.localPosition = new Vector3(-228, from, 0);
					from = from - adWidth;
					node.GetComponent<GameFeatNode>().SetData(ads[i]);
				}
			} catch (Exception){

			}

		}

	}

	public void BtnBack(){
		SetWords("shop");
		TitleLanel.text = "ショップ";
		// Panels are checked in order: goods, jewel, then app. Only when none is open does the
		// scene unload unused assets and move to MainScene.
		if(GoodsPanel.activeSelf || GoodsDetailPanel.gameObject.activeSelf){
			GoodsPanel.SetActive(false);
			GoodsDetailPanel.gameObject.SetActive(false);
			MainPanel.SetActive(true);
			MusicManager.playOneShot("Sounds/SE/SE_03", 0, 0);
		}else if(JewelPurchasePanel.activeSelf){
			JewelPurchasePanel.SetActive(false);
			MainPanel.SetActive(true);
			MusicManager.playOneShot("Sounds/SE/SE_03", 0, 0);
		}else if(GameFeatPanel.activeSelf){
			GameFeatPanel.SetActive(false);
			MainPanel.SetActive(true);
			NendIcon1.Hide();
			NendIcon2.Hide();
			NendIcon3.Hide();
			NendBanner.Hide();
			MusicManager.playOneShot("Sounds/SE/SE_03", 0, 0);
		}else{
			Resources.UnloadUnusedAssets();
			MusicManager.stopImmediate();
			MusicManager.playOneShot("Sounds/SE/SE_03", 0, 0);
			ChangeScene.Move("MainScene");
		}
	}

	public void TapBtnHome(){
		MusicManager.playOneShot("Sounds/SE/SE_03", 0, 0);
		Resources.UnloadUnusedAssets();
		MusicManager.stop();
		ChangeScene.Move("MainScene");
	}

	public void ToPhoneScene(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		ChangeScene.Move("PhoneScene");
	}

	public void ToMessageScene(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		alert.ShowSingleAlert("近日公開！", delegate(bool success) {
			return;
		}, "確認");
	}

	public void ToGalleryScene(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		 ChangeScene.Move("GalleryScene");
	}
}
