/*
 * Runs the mission preparation screen. On start it may offer a one-time tutorial, picks the
 * background and filter sprites from the saved unlock list, and starts the menu music.
 * CharacterSelect checks the partner's unlock flag and opens the config layer; the difficulty,
 * equipment and ranking methods each swap that layer for their own panel. PushMissionBtn charges
 * stamina by difficulty, offering a jewel refill when short. Once the player confirms,
 * MissionStart plays the intro sequence and then passes difficulty, equipment and partner to
 * MissionPlaySceneManager's statics before loading the play scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionPreparationSceneManager : MonoBehaviour
{
	public MpsMissionConfigLayer MissionConfigLayer;

	public GameObject SelectDifficultyLayer;
	public GameObject EquipListLayer;
	public GameObject ShowRankingLayer;

	private Prefix.Chara charaSelected;
	/// <summary>
	/// Starts at 1 and is passed on to the stage select scene, the play scene and the equip list,
	/// so it needs a valid equipment index before any of them runs.
	/// </summary>
	private int equipSelected = 1;
	/// <summary>
	/// Defaults to the one partner that needs no unlock. It is saved as the chosen partner and used
	/// to build voice clip names such as "take_sennyu".
	/// </summary>
	private string characterTag = "take";
	//パーティー編成用
	public GameObject SelectText;

	public UILabel DifLabel;

	public UI2DSprite EquipButton;
	public UILabel EquipLabel;
	
	public GameObject CharaSprite;
	public GameObject Header;
	public GameObject CloseBtn;
	public GameObject PreparationLayer;
	public GameObject BlackOutTop;
	public GameObject BlackOutBottom;

	public UI2DSprite SelectBG;
	public UI2DSprite SelectFilter;

	public AlertViewControler alert;
	public UserStatusView usv;
	//アンロック
	private int mcnt;
	private int sacnt;
	private int picnt;
	private int kyocnt;
	private int tacnt;
	private int syacnt;
	private int nacnt;

	void Start()
	{
		MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;

		// The flag is cleared before the alert appears, so the tutorial offer shows only once,
		// even if the player answers no.
		if (SaveDataManager.LoadBoolValueWithKey("JiF97dgG8sssg")) {
			SaveDataManager.SaveBoolValueWithKey("JiF97dgG8sssg", false);
			
			alert.ShowMultiAlert("ミッションへようこそ！\n\n初回だけタケからミッションの\nレクチャーを受けることができます\nレクチャーを受けますか？",(success)=>{
				if (success) {
					MusicManager.stop(0f);

					// The result scene reads the partner tag from this same key to load the
					// character sprite and voice, so the tutorial run is recorded as Take.
					SaveDataManager.SaveStringValueWithKey("PPo9f77sDos","take");

					MissionPlaySceneManager.Difficulty = Prefix.Difficulty.kDifficultyNormal;
					MissionPlaySceneManager.isStartTutorial = true;
				
					//フェードアウト
					ChangeScene.Move("MissionPlayScene");
				}
			}, "はい","いいえ");
		}

		// Index 19 of this list selects the cleared background here and also gates the Naru
		// partner in CharacterSelect.
		List<bool> unlocked = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");

		if( unlocked[19] == true ){
			Sprite clearBg = Resources.Load<Sprite>("Images/Mission/pre/selectBG_clear");
			SelectBG.sprite2D = clearBg;
		}

		// The checks run from the highest index down, so the first set flag wins. If index 7 is
		// set, no filter is shown. With 0, 2 and 4 set but not 6 or 7, the filter is
		// selectFilter_3. Index 0 and the no-flag case both keep selectFilter_1.
		string wfName = "selectFilter_1";
		bool showFilter = true;
		if (unlocked [7] == true) {
			showFilter = false;
		}else if (unlocked[6] == true) {
			wfName = "selectFilter_4";
		}else if (unlocked[4] == true) {
			wfName = "selectFilter_3";
		}else if (unlocked[2] == true) {
			wfName = "selectFilter_2";
		}else if (unlocked[0] == true) {
			wfName = "selectFilter_1";
		}

		if (showFilter) {
			string wfPath = "Images/Mission/pre/" + wfName;
			Sprite wfSprite = Resources.Load<Sprite>( wfPath );
			SelectFilter.gameObject.SetActive(true);
			SelectFilter.sprite2D = wfSprite;
		}

		// Music is only started when nothing is playing, so a track carried over from the previous
		// scene keeps going without a restart.
		if (!MusicManager.getAudioSource ().isPlaying) {
			MusicManager.play ("Sounds/BGM/BGM_T1", 0.0f, 0.0f);
		}
	}

	/// <summary>
	/// Passes the current equipment and partner to the stage select scene and clears the tutorial
	/// flag, so a mission started from there runs normally.
	/// </summary>
	public void PushStageSelectBtn()
	{
		MusicManager.playOneShot("Sounds/SE/SE_02", 0.0f, 0.0f);
	
		//どのキャラを使ったかというフラグを立てる
		MissionStageSelectSceneManager.EquipSelected = equipSelected;
		MissionStageSelectSceneManager.CharaSelected = charaSelected;
		MissionPlaySceneManager.isStartTutorial = false;

		//フェードアウト
		ChangeScene.Move("MissionStageSelectScene");
	}

	/// <summary>
	/// Stamina cost is Easy 5, Normal 7, Hard 10. Any other difficulty value leaves the cost at 0.
	/// </summary>
	public void PushMissionBtn()
	{
		MusicManager.playOneShot("Sounds/SE/SE_02", 0.0f, 0.0f);
		int cons = 0;
		switch (difficulty) {
		case Prefix.Difficulty.kDifficultyEasy:
			cons = 5;
			break;
		case Prefix.Difficulty.kDifficultyNormal:
			cons = 7;
			break;
		case Prefix.Difficulty.kDifficultyHard:
			cons = 10;
			break;
		}
		
		Debug.Log(cons);
		Debug.Log(usv.stamina);

		// When stamina is short the method returns without starting. After a refill the player has
		// to press the button again.
		if (cons > usv.stamina) {
			alert.ShowMultiAlert("スタミナが足りません\nジュエルを1個消費してスタミナを全回復しますか？",(success)=>{
				if (success) {
					// With at least one jewel, stamina is restored to FULL_RECOVERY and a notice
					// is shown. With none, a second prompt offers the shop scene instead.
					if(usv.jewel >= 1){
						usv.AddJewel(1,true);
						usv.AddStamina(UserStatusView.FULL_RECOVERY);
						
						alert.ShowSingleAlert("スタミナが全回復しました",null,"確認");

					}else{
					
						alert.ShowMultiAlert("ジュエルが足りません\n復屋でジュエルを購入しますか？",(success2)=>{
							if (success2) {
								ChangeScene.Move("ShopScene");
							}
						}, "はい","いいえ");
					}
				}
			}, "はい","いいえ");

			return;

		}

		// The confirmation text lists the stamina cost and score multiplier. The final else branch
		// covers Normal.
		string msg = string.Empty;

		if (difficulty == Prefix.Difficulty.kDifficultyEasy) {
			msg = "スタミナ消費量:5\n"
			+ "難易度:イージー(スコア×0.75)\n\n"
			+ "ミッションを開始しますか？";
		}else if(difficulty == Prefix.Difficulty.kDifficultyHard){
			msg = "スタミナ消費量:10\n"
			+ "難易度:ハード(スコア×1.25)\n\n"
			+ "ミッションを開始しますか？";
		}else{
			msg = "スタミナ消費量:7\n"
			+ "難易度:ノーマル(スコア×1.0)\n\n"
			+ "ミッションを開始しますか？";
		}


		alert.ShowMultiAlert(msg,(success)=>{
			if (success) {
				// Stamina is deducted only after the player confirms, and before the intro
				// coroutine starts.
				usv.AddStamina(-cons);

				StartCoroutine(MissionStart());
			}
		}, "はい","いいえ");
	}
	
	/// <summary>
	/// The steps run in a fixed order. The config UI hides, the character slides, and after 0.6 s
	/// the header, close button and music stop. One frame later the partner's voice plays, and the
	/// sequence waits for the clip to finish. Then the status view hides, both blackouts fade in
	/// over 2.5 s and slide over 10 s, and after 10 s the play scene loads.
	/// </summary>
	private IEnumerator MissionStart()
	{
		MissionConfigLayer.HideUI();
		
		CharaSprite.GetComponent<TweenPosition>().PlayForward();
		
		yield return new WaitForSeconds(.6f);
		
		CloseBtn.SetActive(false);
		Header.SetActive(false);
		MusicManager.stopImmediate();

		yield return 0;
		
		// The clip comes from a bundle file in persistentDataPath and is named from the partner
		// tag, for example "pina_sennyu" for Pina.
		string path = Application.persistentDataPath + "/cv_mis.android.unity3d";
		AssetBundle cv_misAsset = AssetBundle.CreateFromFile(path);
		string fileStr = characterTag + "_sennyu";
		AudioClip cp = cv_misAsset.Load(fileStr) as AudioClip;
		MusicManager.playOneShot (cp, 0.0f, 0.0f);
		cv_misAsset.Unload(false);
		
		// Waiting for the clip's length lets the voice finish before the blackout starts.
		yield return new WaitForSeconds(cp.length);
		
		usv.Hidden(.25f);
		
		MusicManager.playOneShot("Sounds/ME/ME_M1", 0.0f, 0.0f);
		TweenAlpha.Begin(BlackOutTop, 2.5f, 1.0f);
		TweenPosition.Begin(BlackOutTop, 10f, Vector3.zero);
		
		TweenAlpha.Begin(BlackOutBottom, 2.5f, 1.0f);
		TweenPosition.Begin(BlackOutBottom, 10f, Vector3.zero);
		
		// This wait matches the 10 s position tweens, so the scene loads only after the blackout
		// has fully moved in.
		yield return new WaitForSeconds(10f);
		
		// The statics are set just before the load, so the play scene reads the final choices.
		MissionPlaySceneManager.Difficulty = difficulty;
		MissionPlaySceneManager.EquipSelected = equipSelected;
		MissionPlaySceneManager.CharaSelected = charaSelected;
		MissionPlaySceneManager.isStartTutorial = false;
		
		Application.LoadLevel("MissionPlayScene");
	}
	//リストから選択した時に選んだキャラに情報を編纂して、選択した難易度を選択したキャラに添付するメソッド(タグボタンにつける)
	public void CharacterSelect(string btnName){
		// Clicks are ignored while the config layer is showing. CloseMissionConfigLayer must hide
		// it before another partner can be picked.
		if (MissionConfigLayer.gameObject.activeSelf) {
			return;
		}

		List<bool> unlocked = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		
		// Each locked partner plays the SE, shows its unlock condition and returns with the
		// previous selection kept. The flag indexes are Sakichi 2, Pina 4, Kyou 6, Pres 7 and Naru
		// 19; a locked Naru returns silently. Take always succeeds, and an unknown button name
		// sets NONE.
		switch (btnName) {
		case "BoxSakichi":
			if (unlocked[2] == true) {
				characterTag = "sakichi";
				charaSelected = Prefix.Chara.SAKICHI;
			} else {
				MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
				alert.ShowSingleAlert("パートナー『サキチ』\n\n解放条件\nストーリー第三話を聴く",null,"確認");
				return;
			}
			break;
			
		case "BoxPina":
			if (unlocked[4] == true){
				characterTag = "pina";
				charaSelected = Prefix.Chara.PINA;
			} else {
				MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
				alert.ShowSingleAlert("パートナー『ピナ』\n\n解放条件\nストーリー第五話を聴く",null,"確認");
				return;
			}
			break;
			
		case "BoxKyou":
			if (unlocked[6] == true){
				characterTag = "kyou";
				charaSelected = Prefix.Chara.KYOU;
			} else {
				MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
				alert.ShowSingleAlert("パートナー『キョウ』\n\n解放条件\nストーリー第七話を聴く",null,"確認");
				return;
			}
			break;
			
		case "BoxTake":
			characterTag = "take";
			charaSelected = Prefix.Chara.TAKE;
			break;
			
		case "BoxPres":
			if (unlocked[7] == true){
				characterTag = "pres";
				charaSelected = Prefix.Chara.PRES;
			} else {
				MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
				alert.ShowSingleAlert("パートナー『社長』\n\n解放条件\nストーリー第八話を聴く",null,"確認");
				return;
			}
			break;
			
		case "BoxNaru":
			if (unlocked[19] == false){
				return;
			}
			characterTag = "naru";
			charaSelected = Prefix.Chara.NARU;
			break;
			
		default:
			charaSelected = Prefix.Chara.NONE;
			break;
		}
		
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		
		// A NONE selection stops here after the SE, so nothing is saved and no layer opens.
		if (charaSelected == Prefix.Chara.NONE) return;
		
		// Saving the tag here is what the result scene later reads for the sprite and voice.
		SaveDataManager.SaveStringValueWithKey("PPo9f77sDos", characterTag);

		SelectText.SetActive(false);

		// Alpha is forced to 0 before the layer is activated, so it fades in from transparent to 1
		// over 0.2 s.
		TweenAlpha.Begin(MissionConfigLayer.gameObject, 0f, 0f);
		MissionConfigLayer.Init (charaSelected, charaSelected, difficulty);
		MissionConfigLayer.gameObject.SetActive(true);
		TweenAlpha.Begin(MissionConfigLayer.gameObject, .2f, 1.0f);

	}

	/// <summary>
	/// Records the equipment and loads its enabled sprite. For example, equip 3 loads
	/// equipItem3_enabled. It then returns from the equip list to the config layer.
	/// </summary>
	public void Equipping(int equip, string equipName){
		equipSelected = equip;
		EquipButton.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem" + equip + "_enabled");
		EquipLabel.text = equipName;
		
		MissionConfigLayer.gameObject.SetActive (true);
		EquipListLayer.SetActive (false);
	}

	/// <summary>
	/// Hiding the config layer reopens CharacterSelect, which ignores clicks while the layer is
	/// active.
	/// </summary>
	public void CloseMissionConfigLayer(){
		MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		MissionConfigLayer.gameObject.SetActive(false);
		SelectText.SetActive(true);
	}

	/// <summary>
	/// Works as a toggle. An open difficulty panel closes with SE_03 and the config layer returns;
	/// otherwise the panel opens with SE_02. Afterwards the two layers always have opposite active
	/// states.
	/// </summary>
	public void SelectDifficulty(){


		bool showDifficulty = true;
		if (SelectDifficultyLayer.activeSelf == true){
			showDifficulty = false;
			MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		}else{
			MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		}
		MissionConfigLayer.gameObject.SetActive (!showDifficulty);
		SelectDifficultyLayer.SetActive (showDifficulty);
	}

	/// <summary>
	/// Being static, the choice outlives reloads of this scene. It defaults to Easy and feeds
	/// stamina cost, the config layer, the ranking panel and the play scene.
	/// </summary>
	private static Prefix.Difficulty difficulty = Prefix.Difficulty.kDifficultyEasy;
	/// <summary>
	/// Stores the choice, then applies the same toggle between the difficulty panel and the config
	/// layer, playing SE_02 in both branches.
	/// </summary>
	public void SelectedDifficulty(Prefix.Difficulty dif){
		difficulty = dif;
		
		bool showDifficulty = true;
		if (SelectDifficultyLayer.activeSelf == true){
			showDifficulty = false;
			MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		}else{
			MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		}
		MissionConfigLayer.gameObject.SetActive (!showDifficulty);
		SelectDifficultyLayer.SetActive (showDifficulty);
	}

	/// <summary>
	/// The equip list is initialised with the current partner and equipment only when it opens.
	/// Closing it plays SE_03 and restores the config layer.
	/// </summary>
	public void EquipList(){
		bool showEquipList = true;
		if (EquipListLayer.activeSelf == true){
			showEquipList = false;
			MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		}else{
			EquipListLayer.GetComponent<MpsEquipListLayer>().Init(charaSelected, equipSelected);
		}
		MissionConfigLayer.gameObject.SetActive (!showEquipList);
		EquipListLayer.SetActive (showEquipList);
	}

	/// <summary>
	/// The ranking panel is initialised after activation, with the partner and difficulty as ints,
	/// and only when it opens.
	/// </summary>
	public void Ranking(){
		Debug.Log("ランキングレイヤー表示");
		bool showRanking = true;
		if (ShowRankingLayer.activeSelf == true){
			showRanking = false;
			MusicManager.playOneShot ("Sounds/SE/SE_03", 0.0f, 0.0f);
		}else{
			MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		}
		MissionConfigLayer.gameObject.SetActive (!showRanking);
		ShowRankingLayer.SetActive (showRanking);
		if(showRanking)ShowRankingLayer.GetComponent<MissionRanking>().Init((int)charaSelected,(int)difficulty);
	}

	void OnGUI(){
	}
}
