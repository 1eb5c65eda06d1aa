/*
 * Shows the result of a mission from static fields read on Start: score, combo, gameOver, order
 * and difficulty. Start counts missions and calls ToResult. ToResult picks the rank thresholds,
 * records a high score, works out rewards and unlock flags, and launches four digit-shuffle
 * coroutines of different lengths. The Exp shuffle ends last, grants the rewards and starts Voice,
 * which shows the rank, plays the partner voice and enables tapping. The menu buttons go through
 * SceneChangeProcessing, which may detour to the unlock notice scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionResultSceneManager : MonoBehaviour
{
	public static int score = 0;
	public static int combo = 0;
	public static bool gameOver = false;
	public static int order = 0;

	/// <summary>
	/// Kept as an int and used directly to index resultBgs, so that array must follow the
	/// Difficulty order.
	/// </summary>
	public static int difficulty = (int)Prefix.Difficulty.kDifficultyEasy;

	/// <summary>
	/// Set in ToResult and read later by ScoreShuffleAnime and Voice, so those must run after
	/// ToResult.
	/// </summary>
	private bool isHighScore = false;

	/// <summary>
	/// These are progress counters for the four shuffles. They are never reset, so each shuffle
	/// runs once per scene instance.
	/// </summary>
	private float checker_1 = 0f;
	private float checker_2 = 0f;
	private float checker_3 = 0f;
	private float checker_4 = 0f;


	private int _score = 0;
	private int _addExp = 0;
	private int _addGold = 0;

	/// <summary>
	/// These are the S, A and B score thresholds for the current difficulty, filled in by ToResult
	/// and used by Voice.
	/// </summary>
	private int sc_S, sc_A, sc_B;

	private bool isGameOver;
	private List<string> resultArr;

	public UI2DSprite BackGround;
	public Sprite[] resultBgs;
	public UILabel ClearTextLabel;
	public UILabel RankTextLabel;
	public UI2DSprite Chara;
	public UI2DSprite HighScoreLabel;
	public UILabel TapTextLabel;
	public UILabel ScoreNumLabel;
	public UILabel ComboNumLabel;
	public UILabel GoldNumLabel;
	public UILabel ExpNumLabel;

	public UIPanel MenuPanel;
	public UserStatusView usv;
	
	public AudioClip BGM_GAMEOVER;
	public AudioClip BGM_RESULT;

	/// <summary>
	/// Stays false until Voice finishes, so TapResultBG does nothing during the animations.
	/// </summary>
	private bool isTouchEnabled;

	/// <summary>
	/// The character and rank start invisible so their alpha tweens can fade them in later.
	/// </summary>
	void Awake(){
		Chara.alpha = 0;
		RankTextLabel.alpha = 0;
	}

	void Start()
	{
		MusicManager.stopImmediate ();
		MusicManager.getAudioSource().volume = 1;
		BackGround.sprite2D = resultBgs[difficulty];
		
		//ミッション実施回数を記録
		
		int missionCnt = SaveDataManager.LoadIntValueWithKey("GEYEwa8G1e");
		// The count goes up on every result, failures included.
		missionCnt += 1;
		SaveDataManager.SaveIntValueWithKey("GEYEwa8G1e" , missionCnt);
		
		//スペシャルアンロックコンプリートフラグをセット
		
		List<bool> compleateAmount = SaveDataManager.LoadListValueWithKey<bool>("JFJFJu73");
		
		// Equality means the flag is set only on exactly the tenth result.
		if (missionCnt == 10){
			compleateAmount[1] = true;
			SaveDataManager.SaveListValueWithKey<bool>("JFJFJu73", compleateAmount);
		}
		
		ToResult (score, combo, gameOver);
	}

	private void ToResult(int score, int combo, bool gameOver)
	{
		_score = score;
		isGameOver = gameOver;

		string clearText = "ミッション終了";
		if( isGameOver ){
			clearText = "ミッション失敗";
            audio.PlayOneShot(BGM_GAMEOVER);
        }
		else {
            audio.PlayOneShot(BGM_RESULT);
        }
		
		ClearTextLabel.text = clearText;
		
		// The partner tag saved on the preparation screen picks the sprite, for example
		// Images/Public/character/pina.
		string myCharaTag = SaveDataManager.LoadStringValueWithKey("PPo9f77sDos");
		
		Chara.sprite2D = Resources.Load<Sprite>("Images/Public/character/" + myCharaTag);
		Chara.GetComponent<TweenAlpha>().PlayForward();
	
		
		// The thresholds (S/A/B) are Hard 12000/9800/5800, Normal 8200/6400/4500 and Easy
		// 3800/2400/1500. The high score key ends with the order value.
		string hsKey = string.Empty;
		if (difficulty == (int)Prefix.Difficulty.kDifficultyHard) {
			sc_S = 12000;
			sc_A = 9800;
			sc_B = 5800;
			hsKey = "9sdpyu93oes" + order;
		}else if(difficulty == (int)Prefix.Difficulty.kDifficultyNormal){
			sc_S = 8200;
			sc_A = 6400;
			sc_B = 4500;
			hsKey = "oogjge8osd9" + order;
		}else{ 
			sc_S = 3800;
			sc_A = 2400;
			sc_B = 1500;
			hsKey = "dRt7F7Wff33" + order;
		}

		// Rewards are earned only on success, as exp = 10 + score/100 and gold = 25 + score/500,
		// truncated. For score 4567, exp is 55 and gold is 34. On game over both stay 0, and no
		// high score or ranking is sent.
		if (!isGameOver) {
			float tsc = _score;
			_addExp = (int)( 10 + tsc/100);
			_addGold = (int)(25 + tsc/500);
			// A tie with the saved best does not count as a new high score.
			if(score > SaveDataManager.LoadIntValueWithKey(hsKey)){
				SaveDataManager.SaveIntValueWithKey(hsKey , score);
				isHighScore = true;
			}
			ARMRankingManager.SendScoreAndUpdate(order, score, difficulty);
		}

		// D7 pads with zeros to seven digits, so 4567 becomes "0004567".
		string scoreStr = score.ToString("D7");
		string comboStr = combo.ToString("D7");
		string trustStr = _addGold.ToString("D7");
		string expStr = _addExp.ToString("D7");

		resultArr = new List<string>(){scoreStr, comboStr, trustStr, expStr};
		
		// All four run at once. Their stop points of 1, 2.5, 3 and 3.5 in steps of 0.02 give about
		// 51, 126, 151 and 176 steps of at least 0.01 s each, so the labels settle one after
		// another.
		StartCoroutine(ScoreShuffleAnime());
		StartCoroutine(ComboShuffleAnime());
		StartCoroutine(TrustShuffleAnime());
		StartCoroutine(ExpShuffleAnime());

		//アンロック関連
		if(difficulty >= (int)Prefix.Difficulty.kDifficultyNormal && !isGameOver){
			// This block and the rest are reached only on a successful Normal or Hard run.
			if(combo >= 50){
				//スペシャルアンロックのコンボフラグを立てる
				List<bool> comboOver = SaveDataManager.LoadListValueWithKey<bool>("JFJFJu73");
				comboOver[17] = true;
				SaveDataManager.SaveListValueWithKey<bool>("JFJFJu73",comboOver);
			}
			
			if(score >= sc_S){
				//スペシャルアンロックのSランクフラグを立てる
				List<bool> sRanksCount = SaveDataManager.LoadListValueWithKey<bool>("kGI9dhha");
				sRanksCount[7] = true;
				SaveDataManager.SaveListValueWithKey<bool>("kGI9dhha",sRanksCount);
			}

			// The per-stage clear count is keyed by order. Its milestones use equality, so 30 and
			// 50 each trigger once.
			string cKey = "Lkg9GU83GH" + order;
			Debug.Log("key" + cKey);
			int sameStageCnt = SaveDataManager.LoadIntValueWithKey(cKey);
			sameStageCnt = sameStageCnt + 1;
			SaveDataManager.SaveIntValueWithKey (cKey, sameStageCnt);
			
			// Each known stage sets its own flag index; an unlisted order sets nothing but still
			// saves the list.
			if(sameStageCnt == 30){
				//おなじステージ挑戦回数フラグを立てる
				List<bool> someStage = SaveDataManager.LoadListValueWithKey<bool>("JFJFJu73");
				switch(order){
				case (int)Prefix.Stage.SAMADORA_PART:
					someStage[3] = true;
					break;
				case (int)Prefix.Stage.HASSHA_PART:
					someStage[2] = true;
					break;
				case (int)Prefix.Stage.BOARD_PART:
					someStage[7] = true;
					break;
				case (int)Prefix.Stage.WC_PART:
					someStage[5] = true;
					break;
				case (int)Prefix.Stage.GARDEN_PART:
					someStage[6] = true;
					break;
				case (int)Prefix.Stage.MARKET_PART:
					someStage[4] = true;
					break;
					default:
					break;
				}
				SaveDataManager.SaveListValueWithKey<bool>("JFJFJu73",someStage);
			} else if(sameStageCnt == 50){
				//おなじミッション制覇フラグを立てる
				List<bool> stageComp = SaveDataManager.LoadListValueWithKey<bool>("kGI9dhha");
				switch(order){
				case (int)Prefix.Stage.SAMADORA_PART:
					stageComp[1] = true;
					break;
				case (int)Prefix.Stage.HASSHA_PART:
					stageComp[2] = true;
					break;
				case (int)Prefix.Stage.BOARD_PART:
					stageComp[3] = true;
					break;
				case (int)Prefix.Stage.WC_PART:
					stageComp[4] = true;
					break;
				case (int)Prefix.Stage.GARDEN_PART:
					stageComp[5] = true;
					break;
				case (int)Prefix.Stage.MARKET_PART:
					stageComp[6] = true;
					break;
					default:
					break;
				}
				SaveDataManager.SaveListValueWithKey<bool>("kGI9dhha",stageComp);
			}
		}
	}

	/// <summary>
	/// Shows random seven-digit numbers until the counter passes 1, then the real score in white,
	/// and then the high score badge if one was set.
	/// </summary>
	private IEnumerator ScoreShuffleAnime()
	{
		while (checker_1 <= 1f) {
			ScoreNumLabel.text = Random.Range (0, 10000000).ToString ("D7");
			checker_1 += 0.02f;
			yield return new WaitForSeconds (0.01f);
		}

		ScoreNumLabel.text = resultArr [0];
		ScoreNumLabel.GetComponent<UILabel>().color = Color.white;

		if (isHighScore) {
			HighScoreLabel.gameObject.SetActive(true);
		}
	}

	private IEnumerator ComboShuffleAnime()
	{
		while (checker_2 <= 2.5f) {
			ComboNumLabel.text = Random.Range (0, 10000000).ToString ("D7");
			checker_2 += 0.02f;
			yield return new WaitForSeconds (0.01f);
		}

		ComboNumLabel.text = resultArr [1];
		ComboNumLabel.GetComponent<UILabel>().color = Color.white;
	}

	private IEnumerator TrustShuffleAnime()
	{
		while (checker_3 <= 3f) {
			GoldNumLabel.text = Random.Range (0, 10000000).ToString ("D7");
			checker_3 += 0.02f;
			yield return new WaitForSeconds (0.01f);
		}
		GoldNumLabel.text = resultArr [2];
		GoldNumLabel.GetComponent<UILabel>().color = Color.white;
	}

	/// <summary>
	/// Because this shuffle finishes last, it also starts Voice and applies the exp and gold, which
	/// are 0 on game over, before sending user data.
	/// </summary>
	private IEnumerator ExpShuffleAnime()
	{
		while (checker_4 <= 3.5f) {
			ExpNumLabel.text = Random.Range (0, 10000000).ToString ("D7");
			checker_4 += 0.02f;
			yield return new WaitForSeconds (0.01f);
		}
		ExpNumLabel.text = resultArr [3];
		ExpNumLabel.GetComponent<UILabel>().color = Color.white;
		StartCoroutine (Voice ());

		usv.AddExp (_addExp); 
		usv.AddGold (_addGold, false);
		usv.SendUserData ();
	}

	/// <summary>
	/// The rank is D on game over. Otherwise it is S, A or B by threshold, and C below B. For
	/// example, Normal with 7000 reaches 6400 but not 8200, so the rank is A with voice 4.
	/// </summary>
	private IEnumerator Voice()
	{
		int vo = 2;
		string saveRank = "C";

		if (isGameOver) {
			vo = 1;
			saveRank = "D";
		} else if (score >= sc_S) {
			vo = 5;
			saveRank = "S";
		} else if (score >= sc_A) {
			vo = 4;
			saveRank = "A";
		} else if (score >= sc_B) {
			vo = 3;
			saveRank = "B";
		}

		// The rank is saved only alongside a new high score, under a key ending in order.
		if (isHighScore) {
			string scoreRankKey = string.Empty;
			if (difficulty == (int)Prefix.Difficulty.kDifficultyHard) {
				scoreRankKey = "IUgvhY7Dgqe" + order;
			} else if (difficulty == (int)Prefix.Difficulty.kDifficultyNormal) {
				scoreRankKey = "mvidUE8vd6G" + order;
			} else{ 
				scoreRankKey = "j93us8gfdaG" + order;
			}
			SaveDataManager.SaveStringValueWithKey (scoreRankKey, saveRank);
		}

		RankTextLabel.text = saveRank;


		RankTextLabel.GetComponent<TweenScale>().PlayForward();
		RankTextLabel.GetComponent<TweenAlpha>().PlayForward();
		
		yield return new WaitForSeconds(.5f);
		
		string path = Application.persistentDataPath + "/cv_mis.android.unity3d";
		AssetBundle cv_misAsset = AssetBundle.CreateFromFile(path);
		// The clip name joins the saved partner tag and the voice number, for example
		// "pina_result_4".
		string fileName = SaveDataManager.LoadStringValueWithKey("PPo9f77sDos") + "_result_" + vo;
		AudioClip clip = cv_misAsset.Load(fileName) as AudioClip;
		MusicManager.playOneShot(clip, 0.0f, 0.0f);
		cv_misAsset.Unload(false);

		TapTextLabel.gameObject.SetActive(true);
		isTouchEnabled = true;


	}

	/// <summary>
	/// Ignored until Voice has finished. Raising the panel depth to 10 draws the menu above the
	/// result.
	/// </summary>
	public void TapResultBG()
	{
		if (!isTouchEnabled) return;
		
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		MenuPanel.depth = 10;
	}

	public void TapPartnerLabel()
	{
		SceneChangeProcessing ("MissionPreparationScene");
	}

	public void TapTopLabel()
	{
		SceneChangeProcessing ("MainScene");
	}

	/// <summary>
	/// Checks only the first locked entry in the unlock list. If the player's rank reaches
	/// UNLOCKED_RANK_ARR for it, the key becomes "UL_ep_" plus its 1-based position. For example, a
	/// first false at index 4 gives UL_ep_5. Otherwise the key stays empty but is still passed on.
	/// </summary>
	private void SceneChangeProcessing(string sceneName)
	{
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);

		bool isNewUnlock = false;
		List<bool> unlocked = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		string uKey = string.Empty;
		for (int i = 0; i < unlocked.Count; i++) {
			bool val = unlocked[i];
			if (val == false) {
				int requestRank = Prefix.UNLOCKED_RANK_ARR[i];
				int myRank = usv.rank;
				
				if (myRank >= requestRank) {
					uKey = "UL_ep_" + (i + 1);
					Debug.Log ("ulKey" + uKey);
				}
				break;
			}
		}

		// On the very first mission, "UL_contents" is added to the keys to notify.
		int missionCnt = SaveDataManager.LoadIntValueWithKey("GEYEwa8G1e");
		
		//UnlockedSceneManagerにnoticableKeysとTransitionTagを引き渡し
		if (missionCnt == 1) {
			ContentsUnlockedSceneManager.TransitionTag = sceneName;
			ContentsUnlockedSceneManager.NoticeKeys = new List<string>(){"UL_contents",uKey};
			isNewUnlock = ContentsUnlockedSceneManager.CheckNotification (sceneName, new List<string>(){"UL_contents",uKey});
			
		} else {
			ContentsUnlockedSceneManager.TransitionTag = sceneName;
			ContentsUnlockedSceneManager.NoticeKeys = new List<string>(){uKey};
			isNewUnlock = ContentsUnlockedSceneManager.CheckNotification (sceneName, new List<string>(){uKey});
		}
		// If there is a notice, the unlock scene is shown with the target stored in TransitionTag.
		// Otherwise the preparation scene gets BGM_T1 and other scenes get silence.
		if (isNewUnlock) {
			ChangeScene.Move ("ContentsUnlockedScene");
		} else {
			if(sceneName == "MissionPreparationScene"){
				MusicManager.play ("Sounds/BGM/BGM_T1", 0.0f, 0.0f);
				ChangeScene.Move(sceneName);
			}else{
				MusicManager.stop(0f);
				ChangeScene.Move(sceneName);
			}
		}
	}
}
