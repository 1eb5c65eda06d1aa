/*
 * Drives one episode tile on the story-select screen. It shows the episode image, number and
 * title, toggles a detail view through Animator triggers, and routes taps to playback, voice
 * recording or jewel purchases. Each tap handler reads two per-episode bool lists from
 * SaveDataManager at epIndex - 1 and picks an alert from them. Alerts go through the
 * StorySelectSceneManager found in Start, so Start must run before any handler. epIndex is
 * one-based, and SetEpImg sets it from a zero-based index.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelEpImg : MonoBehaviour {

	/// <summary>
	/// One-based episode number, 1 until SetEpImg runs; every save list and epData lookup uses
	/// epIndex - 1.
	/// </summary>
	int epIndex = 1;

	public GameObject iconNew;
	public UI2DSprite epImg;
	public UILabel epNum;
	public UILabel epTtl;

	StorySelectSceneManager manager;

	public Animator animator;

	/// <summary>
	/// Remembers whether the last trigger sent was Show, so Show and Hide are not fired twice in a
	/// row.
	/// </summary>
	bool isDetail = false;

	public UILabel epLabel;

	public GameObject GrayPanel;

	// Use this for initialization
	void Start () {
		manager = FindObjectOfType<StorySelectSceneManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Converts the zero-based index: index 0 gives epIndex 1 and loads Images/Story/img/epImg_1.
	/// If no sprite is found, the image keeps its current sprite and alpha.
	/// </summary>
	public void SetEpImg(int index)
	{
		epIndex = index + 1;

		Sprite sp = Resources.Load<Sprite> ("Images/Story/img/"+"epImg_"+epIndex);

		if(sp != null)
		{
			epImg.sprite2D = sp;
			epImg.alpha = 1f;
		}
	}

	public void SetEpNumAndTtl(string num , string ttl)
	{
		epNum.text = num;
		epTtl.text = ttl;

		// The combined label puts the number, a blank line, then the title in corner brackets.
		epLabel.text = num + "\n\n『" + ttl + "』";
	}

	public void ShowStoryDetail()
	{
		MusicManager.playOneShot ("Sounds/SE/SE_02");

		if (isDetail) {
			return;
		}

		// Set before manager.removeStoryDetail runs, so the next HideStoryDetail call on this
		// panel is skipped once and the Show trigger below stays in effect.
		skipNextHide = true;

		manager.removeStoryDetail();

		animator.SetTrigger ("Show");
		isDetail = true;
	}

	public void HideStoryDetail ()
	{
		// The first call after a Show only clears the skip flag; a later call sends Hide if the
		// detail is open.
		if(skipNextHide)
		{
			skipNextHide = false;
			return;
		}

		if (isDetail) {
			animator.SetTrigger ("Hide");
			isDetail = false;
		}
	}

	public void Tap()
	{
	}

	/// <summary>
	/// Cleared only by TransitionToStoryPlay and not set back in this class. Once a fade to
	/// playback starts, both scene handlers ignore further taps.
	/// </summary>
	bool isTap = true;
	bool skipNextHide = false;

	/// <summary>
	/// The second list outranks the first. Purchased gives a play confirmation. Completed but not
	/// purchased gives an offer to buy for 3 jewels. Neither gives a warning, then play.
	/// </summary>
	public void ToStoryScene()
	{
		if(!isTap)
		{
			return;
		}

		MusicManager.playOneShot ("Sounds/SE/SE_02");
		bool isComp = false;
		bool isBuyed = false;

		List<bool> arr = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		// The List indexer throws ArgumentOutOfRangeException if the stored list has fewer than
		// epIndex entries.
		isComp = arr[epIndex - 1];

		arr = SaveDataManager.LoadListValueWithKey<bool>("LouH83G93w");
		isBuyed = arr[epIndex - 1];


		//ストーリー確認
		if(isBuyed)
		{


			manager.alert.ShowMultiAlert(epNum.text + "『" + epTtl.text + "』を再生しますか？",(success)=>
			 {
				if(success)
				{
					SA_Singleton<AndroidGoogleAnalytics>.instance.SendView("第"+epIndex+"話 再生");

					TransitionToStoryPlay();
				}

				},"はい","いいえ");

		}
		else if(isComp)
		{
			manager.alert.ShowMultiAlert("このストーリーは視聴済みです\n購入すると何度も再生できるようになります\nまた、収録したあなたの声が差し込まれます",(success)=>
			 {
				if(success)
				{
					PurchaseStory();
				}
				
			},"ジュエル×3個で購入","閉じる");
		}
		else 
		{
			manager.alert.ShowMultiAlert("一度再生すると購入しない限り再度再生するこ\nとはできません\nこの話を再生しますか？",(success)=>
			 {
				if(success)
				{
					TransitionToStoryPlay();
				}
				
			},"はい","いいえ");
		}

	}

	void PurchaseStory()
	{
		// The bool returned by AddJewel(3, true) decides the branch. True sets and saves the
		// purchased flag, notifies, syncs user data and logs an analytics view. False offers a
		// move to ShopScene.
		if(manager.usv.AddJewel(3 , true))
		{
			//購入フラグ ON

			List<bool> arr = SaveDataManager.LoadListValueWithKey<bool>("LouH83G93w");
			// The list is loaded fresh here and only this episode's entry is changed before it is
			// written back.
			arr[epIndex - 1] = true;
			SaveDataManager.SaveListValueWithKey("LouH83G93w", arr);

			manager.alert.ShowSingleAlert("購入しました！",null,"確認");

			manager.usv.SendUserData();

			SA_Singleton<AndroidGoogleAnalytics>.instance.SendView("第"+epIndex+"話 購入");
		}
		else
		{
			manager.alert.ShowMultiAlert("ジュエルが足りません\n復屋でジュエルを購入しますか？",(success)=>
			 {

				if(success)
				{
					ChangeScene.Move ("ShopScene");
				}
				
				
			},"はい","いいえ");
		}
	}
	
	/// <summary>
	/// Only the completed flag decides here; if it is not set, a notice with an empty callback is
	/// shown and nothing else happens.
	/// </summary>
	public void ToStoryWordsRecScene()
	{
		if(!isTap)
		{
			return;
		}

		MusicManager.playOneShot ("Sounds/SE/SE_02");

		bool isComp = false;
		bool isBuyed = false;
		
		
		List<bool> arr = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		isComp = arr[epIndex - 1];

		arr = SaveDataManager.LoadListValueWithKey<bool>("LouH83G93w");
		isBuyed = arr[epIndex - 1];


		if(isComp)
		{
			//コンテンツ確認
			string textStr = epNum.text + "『" + epTtl.text + "』の収録を行いますか？";


			manager.alert.ShowMultiAlert(textStr,(success)=>
			{
				if(success)
				{
					// A static field carries the episode number across the LoadLevel call, after
					// which this object is gone.
					StoryWordsRecSceneManager.epIndex = epIndex;
					
					SA_Singleton<AndroidGoogleAnalytics>.instance.SendView("第"+epIndex+"話 収録");

					CameraFade.StartAlphaFade (Color.white , false, 0.3f , 0.3f , ()=>{
						Application.LoadLevel("StoryWordsRecScene");
					});
				}
				
			},"はい","いいえ");
		}
		else
		{
			manager.alert.ShowSingleAlert("声の収録をするには一度ストーリーを聴く必要があります",(success)=>
			 {
				
				
			},"確認");		
		}
		

	}


	public void TapGrayPanel()
	{
		// Episode data is parsed on every tap. For epIndex 4, unlockEp is epData[2], episode 3's
		// entry, and the rank comes from UNLOCKED_RANK_ARR[3].
		List<Dictionary<string,string>> epData = PlistParser.ParsStoryInfoData ();

		MusicManager.playOneShot ("Sounds/SE/SE_02");

		Dictionary<string,string> unlockEpData = epData [epIndex - 1];
		// 第1話には前の話がないので自分の話を読む（条件文はランクだけ）
		Dictionary<string,string> unlockEp = epData [epIndex > 1 ? epIndex - 2 : 0];

		string title = unlockEpData ["title"];
		string epNum = unlockEpData ["episode"];
		
		string prevTtl = unlockEp ["title"];
		string prevEpNum = unlockEp ["episode"];
		
		int unlockRank = Prefix.UNLOCKED_RANK_ARR [epIndex - 1];

		string s = string.Empty;
		// Episode 1 lists only the rank, episode 2 only the previous episode, and later episodes
		// list both.
		if (epIndex == 1) {
			s =  "ストーリー" + epNum + "『" + title + "』\n\n解放条件\n"+"ランクを"+unlockRank +"にする";
		}else if (epIndex == 2) {

			s =  "ストーリー" + epNum + "『" + title + "』\n\n解放条件\n" + prevEpNum + "『" + prevTtl + "』を聴く";
		}else {

			s =  "ストーリー" + epNum + "『" + title + "』\n\n解放条件\n"+"ランクを"+unlockRank +"にする\n"+ prevEpNum + "『" + prevTtl + "』を聴く";
		}

		int jewel = SaveDataManager.LoadIntValueWithKey ("userJewel");

		// A purchase is offered only for the episode right after manager.unlockedEp, and never for
		// episode 1, with a saved jewel count above 0. Example: unlockedEp 3 offers epIndex 4,
		// while tapping 5 shows the conditions alone. The jewel check here does not test for 5;
		// AddJewel decides that.
		if (manager.unlockedEp == epIndex - 1 && epIndex - 1 > 0 && jewel > 0) {

			manager.alert.ShowMultiAlert (s, (success) => {


				if (success) {

					// Reassigns the captured s inside the callback, so the second alert shows the
					// purchase text.
					s = "購入すると今すぐ視聴できます\nまた、何度も再生できるようになります\nまた、収録したあなたの声が差し込まれます\nジュエル×5個で" + epNum + "『" + title +"』を購入しますか？";

					manager.alert.ShowMultiAlert (s , (innnerSuccess)=>{
					

						if (innnerSuccess) {

							if(manager.usv.AddJewel(5 , true))
							{
								manager.alert.ShowSingleAlert("購入しました！",(finishPurchase)=>
								                              {
									// Runs after the purchase notice is dismissed. It advances
									// unlockedEp and sets both per-episode flags, so the tile
									// counts as completed and purchased.
									manager.unlockedEp ++;
									SaveDataManager.SaveIntValueWithKey ("fDr6EH4y8v" , manager.unlockedEp);


									List<bool> arr = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
									arr[epIndex - 1] = true;
									SaveDataManager.SaveListValueWithKey("B9gG7he7gg", arr);

									
									List<bool> arr2 = SaveDataManager.LoadListValueWithKey<bool>("LouH83G93w");
									arr2[epIndex - 1] = true;
									SaveDataManager.SaveListValueWithKey("LouH83G93w", arr2);


									// For epIndex 7 this sets UL_ep_7, UL_rec_7 and UL_m_kyou;
									// episodes outside the switch set only the first two.
									string unlockEpKey = "UL_ep_" + epIndex;
									string unlockRec = "UL_rec_" + epIndex;
									string unlockEpMore = string.Empty;
									
									switch (epIndex) {
									case 3:
										unlockEpMore = "UL_m_sakichi";
										break;
									case 5:
										unlockEpMore = "UL_m_pina";
										break;
									case 7:
										unlockEpMore = "UL_m_kyou";
										break;
									case 8:
										unlockEpMore = "UL_m_pres";
										break;
									case 20:
										unlockEpMore = "UL_m_naru";
										break;
									}

									Dictionary<string ,bool> dic = SaveDataManager.LoadDictionaryValueWithKey<string , bool>("7787e73yg6");
									// The dictionary indexer adds a key or overwrites it, so a
									// repeated unlock does not throw.
									dic[unlockEpKey] = true;
									dic[unlockRec] = true;
									
									if(unlockEpMore != string.Empty)
										dic[unlockEpMore] = true;
									
									SaveDataManager.SaveDictionaryValueWithKey("7787e73yg6" , dic);
									
									// The manager receives the zero-based index.
									manager.UnlockedStoryEffect (epIndex - 1);

									manager.usv.SendUserData();
								}
								,"確認");
							}
							else
							{
								manager.alert.ShowMultiAlert("ジュエルが足りません\nジュエル購入ページへ移動しますか？",(success2)=>
								{
									if(success2)
									{
										ChangeScene.Move ("ShopScene");
									}
								},"はい","いいえ");
							}

						}

					}, "はい", "いいえ");
				}


			}, "ジュエル×5個で購入", "閉じる");
		} else {

			manager.alert.ShowSingleAlert(s , (success) => {

			}, "確認");

		}
	}

	public void ShowGrayPanel()
	{
		epImg.alpha = 0;

		// In NGUI a higher depth draws over lower-depth widgets in the same panel, so the gray
		// sprite covers the tile while the image is hidden.
		GrayPanel.GetComponent<UI2DSprite>().depth = 8;
	}

	public void HideGrayPanel()
	{
		GrayPanel.SetActive (false);
	}

	/// <summary>
	/// Restores the image alpha that ShowGrayPanel set to 0.
	/// </summary>
	public void UnlockedStoryEffect()
	{
		animator.SetTrigger ("Unlock");
		epImg.alpha = 1f;
	}

	public void UnlockedStoryEffectGrayPanel()
	{
		GrayPanel.SetActive (false);
	}

	public void PlayUnlockSE()
	{
		MusicManager.playOneShot ("Sounds/SE/SE_M11");
	}

	void TransitionToStoryPlay()
	{
		// Cleared first so taps during the 0.3-second fade cannot start another transition.
		isTap = false;

		StoryPlaySceneManager.epIndex = epIndex;

		CameraFade.StartAlphaFade (Color.white , false, 0.3f , 0.3f , ()=>{
			Application.LoadLevel("StoryPlayScene");
		});
	}
}
