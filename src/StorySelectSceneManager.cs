/*
 * Builds the episode selection list and unlocks episodes by the player's rank and play history.
 * Start loads the saved unlock count and SetStoryList creates one cell per story entry between two
 * spacers. UnlockTable then checks each episode; each new unlock saves the count and calls
 * UnlockedStoryEffect, which scrolls to that cell. WaitSpringMoveComp plays the unlock effect once
 * the scroll reaches its target. ShadePanel covers the screen from Start until no unlock remains
 * or the last effect's coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ストーリー選択シーンマネージャ.
/// </summary>
public class StorySelectSceneManager : MonoBehaviour {
	#region const

	/// <summary>
	/// UnlockTable checks episodes 1 to this count, indexing UNLOCKED_RANK_ARR and the played list
	/// up to it.
	/// </summary>
	private const int STORY_MAX = 20;

	#endregion

	#region フィールド変数

	/// <summary>
	/// スクロールビュー.
	/// </summary>
	public GameObject ScrollView;

	/// <summary>
	/// Story体験版リスト.
	/// </summary>
	private List<GameObject> detailMenu;

	/// <summary>
	/// Story体験版セルプレファブ.
	/// </summary>
	public GameObject epImgPref;

	/// <summary>
	/// Story体験版セルスペーサー.
	/// </summary>
	public GameObject StorySelectSceneSpacer;

	/// <summary>
	/// 詳細フラグ.
	/// </summary>
	private bool isDetail;

	/// <summary>
	/// 解除済みエピソード
	/// </summary>
	public int unlockedEp;

	/// <summary>
	/// ダイアログ.
	/// </summary>
	public AlertViewControler alert;

	/// <summary>
	/// ステータス.
	/// </summary>
	public UserStatusView usv;

	/// <summary>
	/// ヘッダー.
	/// </summary>
	public GameObject header;

	/// <summary>
	/// シャドーパネル.
	/// </summary>
	public GameObject ShadePanel;
	#endregion
	
	#region  メソッド

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () 
	{		
		MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;
		ShadePanel.SetActive(true);

		// The number of unlocked episodes; cells whose 0-based index is below it lose their grey
		// panel.
		unlockedEp = SaveDataManager.LoadIntValueWithKey( "fDr6EH4y8v" );

		Debug.Log("unlockedEp " + unlockedEp);

		SetStoryList();
		
		UnlockTable();	//Story解除判定処理

		if(!MusicManager.getAudioSource().isPlaying){
			MusicManager.play("Sounds/BGM/BGM_T1", 0.0f, 0.0f);
		}
	}

	/// <summary>
	/// 実行中.
	/// </summary>
	private void Update ()
	{
	}

	/// <summary>
	/// ストーリー選択リストアイテムをセットする.
	/// </summary>
	private void SetStoryList()
	{
		detailMenu = new List<GameObject>();

		//ストーリー情報を取得する
		List<Dictionary<string, string>> resultDataList = PlistParser.ParsStoryInfoData();

		List<bool> playedList = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");

		GameObject storySelectList = NGUITools.AddChild(ScrollView, StorySelectSceneSpacer);
		storySelectList.transform.localPosition = new Vector2(0.0f, 0.0f);
		// スクロールアイテムを設定
		for (int i = 0; i < resultDataList.Count; i++) {
			
			//スクロールアイテム用のプレハブを取得
			storySelectList = NGUITools.AddChild( ScrollView , epImgPref );
			// Cells are 290 units apart going down; the fourth cell (i=3) sits at -870.
			storySelectList.transform.localPosition = new Vector2(0.0f, i * -290);
			
			//リフレッシュ用リストに追加
			detailMenu.Add(storySelectList);
			
			//スクロールアイテムのComponentを取得する
			PanelEpImg epImg = storySelectList.GetComponent<PanelEpImg>();
			
			epImg.SetEpNumAndTtl(resultDataList[i]["episode"], resultDataList[i]["title"]);
			
			// 初期化処理を呼ぶ
			epImg.SetEpImg( i ) ;

			// An episode not yet played gets the new icon; the played list must be at least as
			// long as the story list.
			if(!playedList[i])
			{
				epImg.iconNew.SetActive(true);
			}

			if(i < unlockedEp)
			{
				epImg.HideGrayPanel();
			}
		}

		Vector3 pos = new Vector3(0.0f, header.transform.localPosition.y - 36.0f - 145.0f , 0);
		SpringPanel.Begin(ScrollView, pos, 5.0f);
		
		storySelectList = NGUITools.AddChild(ScrollView, StorySelectSceneSpacer);
		// The bottom spacer goes 140 above the slot after the last cell; 20 episodes give
		// -5800+140 = -5660.
		storySelectList.transform.localPosition = new Vector2(0.0f, resultDataList.Count * -290 + 140);
	}



	/// <summary>
	/// StoryDetailプレファブを削除する.
	/// </summary>
	public void removeStoryDetail()
	{
		foreach (GameObject epImg in detailMenu )
		{
			epImg.GetComponent<PanelEpImg>().HideStoryDetail();
		}
	}
	/// <summary>
	/// エピソードの開放
	/// </summary>
	private void UnlockTable()
	{
		UserStatusView usv = FindObjectOfType<UserStatusView>();
		int rank = usv.rank;

		List<bool> playedList = SaveDataManager.LoadListValueWithKey<bool>( "B9gG7he7gg" );

		bool isAlreadyUnlocked = false;
		
		// Episode i unlocks when the rank meets its threshold, episode i-1 has been played (index
		// i-2), and it is not already unlocked. For example, with unlockedEp 2, ep2 played and
		// enough rank, episode 3 unlocks and 3 is saved. Several episodes can unlock in one pass,
		// and each starts its own effect.
		for(int i=1; i<=STORY_MAX; i++)
		{
			int rankValue = Prefix.UNLOCKED_RANK_ARR[i-1];

			bool preCheck = true;
			if(i > 1) preCheck = playedList[i-2];
			
			if(rank >= rankValue && preCheck && unlockedEp < i)
			{
				unlockedEp = i;
				// アンロックデータを保存
				SaveDataManager.SaveIntValueWithKey( "fDr6EH4y8v" , unlockedEp );
				isAlreadyUnlocked = true;
				UnlockedStoryEffect(i-1);
			}
		}

		// If nothing unlocked, the shade is removed here; otherwise WaitSpringMoveComp removes it.
		if(!isAlreadyUnlocked)
		{
			ShadePanel.SetActive(false);
		}
	}

	/// <summary>
	/// エピソードの灰色パネルをアニメーションで解除 
	/// </summary>
	/// <param name="num">エピソード番号 0~</param>
	public void UnlockedStoryEffect(int num)
	{
		ShadePanel.SetActive(true);

		UIPanel uiPanel = NGUITools.FindInParents<UIPanel>(detailMenu[num]);

		// The target y grows by 290 per index, so cell num is scrolled to where the first cell
		// sits at the starting position.
		Vector3 pos = new Vector3(0.0f, header.transform.localPosition.y - 36.0f - 145.0f + 290 * num , 0);
		SpringPanel.Begin(uiPanel.cachedGameObject, pos, 6.0f);

		StartCoroutine(WaitSpringMoveComp(num, uiPanel, pos));
	}

	private IEnumerator WaitSpringMoveComp(int num, UIPanel panel, Vector3 pos)
	{
		while(panel.cachedGameObject.transform.localPosition != pos) 	yield return 1;

		detailMenu[num].GetComponent<PanelEpImg>().UnlockedStoryEffect();
		ShadePanel.SetActive(false);
	}

	#endregion
}
