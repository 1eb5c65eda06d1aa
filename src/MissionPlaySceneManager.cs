/*
 * Runs one timed butterfly-catching round. It sets the round up from static selections, plays a
 * typed opening, and then drives play through coroutines for the countdown, spawning, the skill
 * gauge and the end sequence. The countdown and spawner are started and stopped by name, so Pause,
 * the fever phase, game over and tutorial steps can halt and restart them, while
 * UnscheduleAllSelectors halts every coroutine at once. Catches flow through DestroyButterfly or
 * AllDestroy into score, combo and gauge, and a full gauge starts a fever of rainbow butterflies.
 * White escapes cost extensions, and the round ends by time-up or by losing them all, handing
 * results to MissionResultSceneManager through static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-wide butterfly handling goes through FindGameObjectsWithTag("Butterfly"), which returns
/// only active objects, so the cap, freezes and clears act on whatever active objects carry that
/// tag, tutorial demo butterflies included.
/// </summary>
public class MissionPlaySceneManager : MonoBehaviour {
	// 同時に画面上に出せる蝶の最大数
	private const int MAX_BUTTERFLY = 30;

	// 蝶の種類数
	private const int BUTTERFLY_VARIATION = 9;

	// 制限時間
	private const double LIMIT_TIME = 60d;

	// 蝶を消した時の基本ポイント
	private const int POINT = 5;

	// スキルゲージの上昇調整値
	private const float SkillAdjustment = 0.008f;

	// キャラの列挙
	public static Prefix.Chara CharaSelected = Prefix.Chara.TAKE;

	// 装備の選択値
	public static int EquipSelected = 1;

	// 難易度
	public static Prefix.Difficulty Difficulty = Prefix.Difficulty.kDifficultyHard;

	/// <summary>
	/// Copied into isTutorial at Start.
	/// </summary>
	public static bool isStartTutorial;

	// 1000から蝶の出現数を引いて0以下になったら生成
	private int appearCount;

	// 緑の蝶の出現管理 30フレーム毎にb=0：8
	private int greenAppear;

	// シールド取得フラグ
	private bool isGetKey;

	// 錠を付けて放つフラグ
	private bool isKeyFly;

	// 蝶のPrefab
	// 金
	public BtfSprite BtfGoldPref;
	// 緑
	public BtfSprite BtfGreenPref;
	// 錠
	public BtfSprite BtfKeyPref;
	// 虹
	public BtfSprite BtfRainbowPref;
	// 赤
	public BtfSprite BtfRedPref;
	// 蛾
	public BtfSprite BtfMothPref;
	// 白
	public BtfSprite BtfWhitePref;
	// tandem
	public BtfSprite tandemObj;

	public UILabel scoreLabel;

	public UILabel limitTime;

	// タイムアップ
	public GameObject GameOverLabel;

	public AlertViewControler alert;
	public UserStatusView usv;

	// ラベル表示・タイマー変数
	private double time;

	// スコア変数
	private int score;

	// ★ポイント表示部分
	public UIRoot uiRoot;
	public GameObject PointLabel;

	// timerバー
	public UI2DSprite timerProgress;

	// progressバー
	public UI2DSprite skillProgress;
	// 次のprogressバーの参照値
	private float skillComparisonTarget;
	// progressバーのAnimation中
	private bool isProgressAnimation;
	// スキル有効フラグ
	private bool isSkillEnabled;
	// skill使用時
	private bool isSkillUsed;

	// シールド
	public UI2DSprite KeyHolder;

	public Sprite KeyHolderFull;

	// エクステンション数 ★はveryhardのみ
	public int extension;

	// コンボ回数
	private int comboCount;

	// 最大コンボ回数
	private int maxCombo;

	// フィーバー蝶の捕捉でのコンボの数を表示
	private int fvComboCount;

	// コンボラベル
	public UILabel ComboLabel;

	// コンボテキスト
	public UI2DSprite ComboTextLabel;

	// エフェクト
	public TweenAlpha ComboEffect;

	// 蝶の減速
	public double decelerate;

	/// <summary>
	/// While true, gold butterflies are not spawned and the combo text is drawn black.
	/// </summary>
	private bool isDecelerate;

	// スモッグ使用時
	public bool isSmog;

	// スモッグ
	public Animator SmogFilter;

	// 消し炭
	public Animator FireFilter;

	// 減速
	public Animator DecelerationFilter;

	//フィーバーゲージのパーティクル
	public ParticleSystem feverParticle;

	public ParticleSystem feverParticle2;
	
	public GameObject attractorBox;
	
	public Sprite attractorBoxOpenSp;
	
	
	private float box_x;

	private float box_y;

	private float box_w;

	private float box_h;

	private float pattern;

	// 錠を飛ばす時間帯
	private int appearKeyBtfTime;

	// ミッションスタートで表示するオペレーティング
	public GameObject OperatingPanel;

	// オペレーティングパネルのラベルを書く数
	// 文字数
	private int opCnt;
	// 最大文字数
	private int opStrMax;
	// オペレーティングテキスト用の文字列
	private string opStr;
	// オペレーティングラベル
	public UILabel OpLabel;
	// オペレーティングのスタート
	public Animator OpeningAmimator;
	
	// 難易度を変更する部分
	// ミッションの難易度に合わせて蝶が発生するタイミングの幅を広くする
	private int bVec;
	// 後半の蝶々が生成する幅を広くする為の変数
	private int bCmp;
	// 蝶を消した時のスコアを上げる変数
	private float adv;
	
	// 装備品
	private int equipItem;

	// チュートリアル

	public TutorialLayer tutorialLayer;

	// プレイ中のトレーニングで青ポーズいらないから青ポーズになっても適当にスルーできるように
	public bool isTutorial;

	// ゲームの背景画像
	public SpriteRenderer GameBG;

	public Sprite[] GameBGSprites;

	public SpriteRenderer GameBG_dt;

	public Sprite[] GameBGDtSprites;

	// キャラ
	public UI2DSprite Face;

	public Sprite[] Faces;

	// 装備品
	public UI2DSprite Eqip;

	public Sprite[] Eqips;

	// ポーズ画像
	public UI2DSprite PauseBtn;

	public Sprite[] Barrier;

	// ミッション終了
	public GameObject MissionEndPanel;

	// ミッション終了時のエクステンションの演出で使用する ★エクステンションがハードの時にだけ使用
	// 射撃のマーカーにも使用
	public GameObject[] EXTENTIONS;

	// ミッションの終了判定
	// ミスと時間切れの二つで使用してUnscheduleAllSelectorsは一つにする為にフラグを使用
	public bool isFinish;

	// チュートリアルのカウント
	private int tutorialProgress = 4;

	// シールドのカメラ
	public Camera AttractorBoxCamera;

	// バーンアウトパーテイクル
	public GameObject BurnOutParticle;

	
	// 矢印の演出をゲットする
	public GameObject ParticleArrow;

	// チャンスタイム
	// キャラクター
	public SpriteRenderer ChFeaverObj;

	// チャンスタイムのセリフ
	public Sprite[] ChFeaverSps;
	// チャンスタイムのセリフ（音声）
	private AudioClip cvFeaverClip;
	// チャンスタイムのポーズアニメーション
	public Animator ChanceEffect;

	// フェイスの周りのエフェクト格納
	public GameObject FaceEfffect;

	// フィーバー中の表情エフェクト
	public Sprite[] ChFeaverEffectSps;

	// スクリーンマスク フィーバー中にタップでゲームが始まるのを防ぐ
	public GameObject ScreenMask;

	// 蝶をタッチしたときのSE
	public AudioClip[] SeBtfTapFvs;
	// フィーバー中
	public AudioClip[] SeBtfTaps;

	// ジュエル課金関係
	public JewelPay jewelPay;

	// Resume用一時タイムスケール
	private float tmpTimeScale;

	// シールド取得時のパーツ
	private GameObject piece;

	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
		// All later equipment checks read equipItem rather than the static.
		equipItem = EquipSelected;

		// cv読み込み
		string path = Application.persistentDataPath + "/cv_mis.android.unity3d";
		// Character voice bundle from persistent data; the fever clip name is a saved string with
		// "_feaver" appended.
		AssetBundle bundle = AssetBundle.CreateFromFile(path);

		string voicePath = SaveDataManager.LoadStringValueWithKey("PPo9f77sDos") + "_feaver";
		
		Debug.Log("fileName " + voicePath);

		cvFeaverClip = bundle.Load(voicePath) as AudioClip;

		// SoundBundleを開放する
		bundle.Unload(false);

		isTutorial = isStartTutorial;

		// The tutorial path skips the opening and difficulty setup; TutorialEnded, passed as the
		// layer's end callback, assigns bVec, bCmp, adv and extension and starts play.
		if (isTutorial) {
			AndroidGoogleAnalytics.instance.SendView("チュートリアルプレイ");
			Destroy(OperatingPanel);
			// チュートリアルになったら蝶カウントをインクリメントする
			tutorialProgress = 0;
			// Leaves the step at 1, the first-catch step.
			tutorialProgress++;
			Tutorial("mission1");
			setUI();
		} else {
			setUI();
			Application.targetFrameRate = 60;

			extension = 5;
			// Range excludes 20, so the key window is 30 minus 0..19, i.e. 11..30 seconds.
			appearKeyBtfTime = MAX_BUTTERFLY - UnityEngine.Random.Range(0, 20);
			if (Difficulty == Prefix.Difficulty.kDifficultyHard) { // ★
				bVec = 0;
				bCmp = 0;
				adv = 1.25f;
				AndroidGoogleAnalytics.instance.SendView("ミッションプレイ ハード");
			} else if (Difficulty == Prefix.Difficulty.kDifficultyEasy) {
				bVec = 100;
				bCmp = 4;
				adv = 0.75f;
				AndroidGoogleAnalytics.instance.SendView("ミッションプレイ イージー");
			} else {
				bVec = 50;
				bCmp = 2;
				adv = 1.0f;
				AndroidGoogleAnalytics.instance.SendView("ミッションプレイ ノーマル");
			}

			opStr = "スタンバイ";
			opStrMax = opStr.Length;
			opCnt = 0;

			// The timer and spawner start only when this opening finishes.
			StartCoroutine(openingScheduler());


			// 難易度イージーの時だけ矢印を隠して虹色装備消える
			if (Difficulty == Prefix.Difficulty.kDifficultyEasy) {
				// Easy hides the extension icons; on Easy escapes never cost extensions and
				// finishMission skips the extension bonus.
				foreach (GameObject exs in EXTENTIONS) {
					exs.SetActive(false);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	// ポーズボタンを押したときの処理
	// チャンスタイムになったらStopAllCoroutineを使う時は注意する
	public void Resume(){
		// タイムスケールを元に戻す
		Time.timeScale = tmpTimeScale;
				
		// While a tutorial panel is open only the time scale comes back; the tutorial callbacks
		// restart play.
		if(tutorialLayer.gameObject.activeSelf){
			return;
		}

		// オープニング中はopeningSchedulerが、フィーバー中はprogressDecreaseが時間を再開する
		if(OperatingPanel != null){
			return;
		}
		// During fever progressDecrease restarts the timer once the gauge empties.
		if(!isSkillUsed){
			StartCoroutine("timeCountScheduler");
		}

		// 既に終了してる時はappearCountまでスタートしない
		if(isFinish){
			return;
		}

		// Restarted even during fever, where it keeps spawning rainbow butterflies.
		StartCoroutine("appearScheduler");

		// 蝶々ストップ解除
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		foreach(GameObject go in objects){
			// Tagged objects without a BtfSprite are logged and skipped.
			try{
				go.GetComponent<BtfSprite>().IsStop = false;
			}catch(NullReferenceException e){
				Debug.Log(go.name);
				Debug.Log(e.ToString());
			}
		}
	}
	
	// ポーズボタンを押したときの処理
	public void Pause(){
		
		// 蝶々ストップ
		tmpTimeScale = Time.timeScale;
		// A zero time scale also stalls scaled waits and deltaTime-driven loops not stopped here,
		// such as the opening and the fever drain.
		Time.timeScale = 0;
		// StopCoroutine with a string only stops coroutines started with that string, which is why
		// the timer and spawner are always started by name.
		StopCoroutine("timeCountScheduler");
		StopCoroutine("appearScheduler");
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		foreach(GameObject go in objects){
			try{
				go.GetComponent<BtfSprite>().IsStop = true;
			}catch(NullReferenceException e){
				Debug.Log(go.name);
				Debug.Log(e.ToString());
			}
		}
	}
	
	// オペレーティングの演出
	IEnumerator openingScheduler() {
		while(true) {
			// Every 0.1 s the label grows by one character; opCnt is post-incremented, so the
			// first pass shows an empty string and the five characters take six passes.
			if (opStrMax > OpLabel.text.Length) {
				OpLabel.text = opStr.Substring(0, opCnt++);
			} else {
				yield return new WaitForSeconds(1f);

				// Eight passes alternate text and blank, so the start message blinks four times.
				for (int i = 0; i < 8; ++i) {
					if (i % 2 == 0) {
						OpLabel.text = "ミッション開始";
					} else {
						OpLabel.text = string.Empty;
					}
					
					yield return new WaitForSeconds(0.1f);
				}

				OpeningAmimator.SetTrigger("Start");


				// Waits for the start animation before play begins.
				yield return new WaitForSeconds(1.6f);
				
				StartCoroutine("timeCountScheduler");
				StartCoroutine("appearScheduler");
				
				// Destroying the panel is what lets Resume restart coroutines from now on.
				Destroy(OperatingPanel);

				yield break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	// ゲーム全体のui変更
	private void setUI() {

		// Both background arrays need an entry for every difficulty value.
		GameBG.sprite = GameBGSprites[(int)Difficulty];
		GameBG_dt.sprite = GameBGDtSprites[(int)Difficulty];

		comboCount = 0;
		decelerate = 1f;
		isDecelerate = false;
		// The first spawn waits until the budget falls below zero.
		appearCount = 1000;
		greenAppear = 10;

		MusicManager.play("Sounds/BGM/BGM_M1", 0, 0);

		// 制限時間
		time = LIMIT_TIME;
		// Equipment 8 lengthens the round to 63 seconds.
		if (equipItem == 8) {
			time += 3;
		}

		// スコア表示
		score = 0;

		// キャラ選択

		Face.sprite2D = Faces[(int)CharaSelected - 1];

		// Six names, indexed by CharaSelected minus one.
		string[] charaNames = new string[] { "サキチ", "ピナ", "キョウ", "タケ", "社長", "ナル" };
		string charaMissionName = string.Format("ミッションパートナー {0}", charaNames[((int)CharaSelected)-1]);
		AndroidGoogleAnalytics.instance.SendView(charaMissionName);

		Eqip.sprite2D = Eqips[EquipSelected - 1];
		
		isProgressAnimation = false;
	}
	
	// 制限時間
	IEnumerator timeCountScheduler() {
		while(true) {
			
			if(time > 0){
				// At 60 fps with decelerate 0.2 each frame removes about 0.0033 s instead of
				// 0.0167 s.
				time -= Time.deltaTime * decelerate;
				limitTime.text = "" + (int)time;
				
				// The bar reads full at 59 seconds left.
				timerProgress.fillAmount = (float)time / 59f;
				
			}else{
				
				Debug.Log("タイムアップ");
				// The loop exits either way; finishMission runs only if the round is not already
				// marked finished.
				if(!isFinish){
					finishMission();
				}
				break;
			}
			
			yield return null;
		}
	}
	
	// 蝶の生成
	// 0.1秒に一匹生成するように蝶の生成を削減
	IEnumerator appearScheduler() {

        while (true) {
            
			// Fever removes 30..59 per frame, about one spawn every 23 frames, unaffected by
			// decelerate.
			if (isSkillUsed) {
        		
				// 0～MAX_BUTTERFLY+MAX_BUTTERFLY
                appearCount -= UnityEngine.Random.Range(0, MAX_BUTTERFLY)+MAX_BUTTERFLY;
        		
			} else if (time < 10) {
        		
                // Under 10 s: 20..39 per frame, about one spawn every 34 frames at full speed.
                appearCount -= (int)(decelerate * (UnityEngine.Random.Range(0, 20) + 20));
        		
            } else if (time < 35) {
        		
                appearCount -= (int)(decelerate * (UnityEngine.Random.Range(0, 15) + 15));
        		
			} else if (time < 45) {
        		
                // Between 35 and 45 s: 10..19 per frame, about 69 frames per spawn; at decelerate
                // 0.2 the cast gives 2 or 3 per frame, about 400 frames.
                appearCount -= (int)(decelerate * (UnityEngine.Random.Range(0, 10) + 10));
        		
			} else {
        		
                // Above 45 s: 5..14 per frame, about 105 frames per spawn.
                appearCount -= (int)(decelerate * (UnityEngine.Random.Range(0, 10) + 5));
        		
            }
			
            // The budget refills even when the cap blocks the spawn.
            if (appearCount < 0) {
        		
            	AppearButterfly();
            	
            	appearCount = 1000;
            }
            
			yield return null;
        }
	}
	
	// 蝶の生成
	private void AppearButterfly() {
        
		// 画面上のMAX_BUTTERFLY以下の時は、
        // とりあえず出現できるようにする。
		bool isAppear = false;
		int n = 0;

		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		// No spawn while 30 or more tagged objects are active.
		if(objects.Length < MAX_BUTTERFLY) {
			isAppear = true;
		}
		
		// isAppear falseだったら蝶生成しない
		if (isAppear == false)
			return;
		
		//蝶の大きさと速度をランダムで決定
		float sc = 0.75f + UnityEngine.Random.Range(0, 25) * 0.01f;
		// Horizontal drift from -0.015 up to 0.00735.
		float vecLow = (UnityEngine.Random.Range(0, 150)/100f - 1f) * 0.015f;
		// Base rising speed 0.015..0.04485; later phases widen the upper end, reduced by bVec.
		float vecUp = (UnityEngine.Random.Range(0, 200)/100f + 1f) * 0.015f;
		if (time < 10) {
			vecUp = (UnityEngine.Random.Range(0, 320 - bVec)/100f + 1f) * 0.015f;
		} else if (time < 35) {
			vecUp = (UnityEngine.Random.Range(0, 300 - bVec)/100f + 1f) * 0.015f;
		} else if (time < 45) {
			vecUp = (UnityEngine.Random.Range(0, 280 - bVec)/100f + 1f) * 0.015f;
		}
		
		// Drift is exactly zero only when the draw is 100; it then becomes 0.01 so each butterfly
		// drifts.
		if (vecLow == 0f) {
			vecLow = 0.01f;
		}
		
		if (vecUp == 0f) {
			vecUp = 0.01f;
		}
		
		// 蝶勾型生成を白い蝶々で生成する
		BtfSprite tmp_btf;

		// Starting x from -1.4 to 1.3.
		float x = 0.1f * (UnityEngine.Random.Range(0, 28) - 14);

		// Tutorial steps 1 and 2 spawn only whites, step 3 only moths.
		if (tutorialProgress <= 2 && isTutorial) {

			// 白い蝶々を出す部分
			// タチュートリアル２、２～３番目の白い蝶々
        	tmp_btf = Instantiate(BtfWhitePref) as BtfSprite;
			
		} else if (tutorialProgress == 3 && isTutorial) {
			// 白以外の蝶が出る
			tmp_btf = Instantiate(BtfMothPref) as BtfSprite;
			
		} else {
		
			// 蝶の生成
			// 00~29の乱数に従い生成する
			n = UnityEngine.Random.Range(0, MAX_BUTTERFLY);
        	// First match wins: fever gives rainbow regardless of n; otherwise n 2 gives green
        	// only after an extension is lost, n 0 gold and n 1 red below 35 s (gold not while
        	// decelerating), n 3..5 moths below 45 s, and the rest white.
        	if(isSkillUsed){
				// 虹
        		tmp_btf = Instantiate(BtfRainbowPref) as BtfSprite;
				// Fixed speeds replace the random one but are still scaled by equipment 5 below.
				vecUp = 0.08f;
			    
			} else if(n == 2 && extension < 5){
				// 緑
				// extensionが5が最大
				tmp_btf = Instantiate(BtfGreenPref) as BtfSprite;
				vecUp = 0.0525f;
			    
			} else if(n == 0 && time < 35 && !isDecelerate){
				// 金
				tmp_btf = Instantiate(BtfGoldPref) as BtfSprite;
				vecUp = 0.045f;
			    
			} else if(n == 1 && time < 35){
				// 赤
				tmp_btf = Instantiate(BtfRedPref) as BtfSprite;
				vecUp = 0.045f;
				
			} else if(n >= 3 && n <= 5 && time < 45){
				// 蛾 制限時間４５秒以下規制解除
				tmp_btf = Instantiate(BtfMothPref) as BtfSprite;
				
			} else {
				
				// 白
				tmp_btf = Instantiate(BtfWhitePref) as BtfSprite;
				
				// Odds divisor for the endurance and tandem rolls; Hard at 20 s gives 6, a 1 in 6
				// chance each.
				int keyPer = 10;
				if (time < 15) {
					keyPer = 4 + bCmp;
				} else if (time < 35) {
					keyPer = 6 + bCmp;
				} else if (time < 45) {
					keyPer = 8 + bCmp;
				}				
				
				tmp_btf.IsKey = false;

				//難易度に応じて錠の発生場所、発生確率を変える
				if (appearKeyBtfTime >= time && isKeyFly == false){
					
					// Once the window opens, a white pick is swapped for the single key butterfly.
					Destroy(tmp_btf.gameObject);
					tmp_btf = Instantiate(BtfKeyPref) as BtfSprite;

		        	tmp_btf.Velocity = new Vector2(vecLow, vecUp);

					isKeyFly = true;
					

				} else {
					
					// 耐久度２
					if(UnityEngine.Random.Range(0, keyPer) == 0 && Difficulty != Prefix.Difficulty.kDifficultyEasy){
						
						// Draw 0..5: 0-2 give endurance 1, 3-4 give 2, 5 gives 3.
						int n2 = UnityEngine.Random.Range(0, 6);
						int endu;
						
						if(n2 < 3){
							endu = 1;
						} else if(n2 > 4){
							endu = 3;
						} else {
							endu = 2;
						}
						
						tmp_btf.SetEndurance(endu);
					}

					// 縦に2匹並んで出る蝶
					if(UnityEngine.Random.Range(0, keyPer) == 1 && Difficulty == Prefix.Difficulty.kDifficultyHard){

						// Recounts tagged objects so the tandem swap respects the cap.
						objects = GameObject.FindGameObjectsWithTag("Butterfly");
						if(objects.Length < MAX_BUTTERFLY) {
	
							Destroy(tmp_btf.gameObject);
							tmp_btf = Instantiate(tandemObj) as BtfSprite;
							GameObject near_btf = tmp_btf.gameObject.transform.FindChild("btf_tandem").gameObject;
							GameObject far_btf = tmp_btf.gameObject.transform.FindChild("moth_tandem").gameObject;
							// Both tandem parts share one animation speed of 0.5..0.79.
							float scale = 0.5f + UnityEngine.Random.Range(0, MAX_BUTTERFLY) * 0.01f;
							near_btf.gameObject.GetComponent<Animator>().speed = scale;
							far_btf.gameObject.GetComponent<Animator>().speed = scale;
							// Tandems rise straight up with no drift.
							vecLow = 0.0f;
						}
					}
				}
			}
		}

		// Equipment 5 cuts every rising speed by a quarter, e.g. fever 0.08 to 0.06.
		if (equipItem == 5) {
			Debug.Log(" ヘッドホン効果で上昇速度減少");
			vecUp = vecUp * 0.75f;
		}
		
		// Final speed, scale and x apply to whichever prefab was chosen; y and z keep the prefab's
		// own values.
		tmp_btf.Velocity = new Vector2(vecLow, vecUp);
		tmp_btf.gameObject.transform.localScale = new Vector3(sc, sc, sc);
		tmp_btf.transform.position = new Vector3(x, tmp_btf.transform.position.y, tmp_btf.transform.position.z);
	}
	
	// 装備品　アイスノン
	public void DecelerationTime(GameObject sp){
		
		this.audio.PlayOneShot(this.audio.clip);

		MusicManager.play("Sounds/SE/SE_M03", 0, 0);
		
		// エフェクト始まり
		decelerate = 0.2f;
		
		// フィルター
		if(isDecelerate == false){
			DecelerationFilter.SetTrigger("Start");
		} else {
			// When already slowed the filter is reset and started again, restarting its animation.
			DecelerationFilter.SetTrigger("Reset");
			DecelerationFilter.SetTrigger("Start");
		}

		isDecelerate = true;
		
		Destroy(sp);
	}
	
	// 装備品　アイスノンの終わり
	public void CompDecelerationTime(){
		
		// Switches audio back to the round BGM and restores full speed.
		MusicManager.play("Sounds/BGM/BGM_M1", 0, 0);
		
		decelerate = 1f;
		
		isDecelerate = false;
	}
	
	// 装備品　おたまお呪い
	public void AdditionExtensionEffect(GameObject sp){
		
		MusicManager.playOneShot("Sounds/SE/SE_M06", 0, 0);

		// Capped at 5; from 3 the count becomes 4 and EXTENTIONS[3] fades back in.
		if(extension < 5){
			this.extension = this.extension + 1;
			TweenAlpha.Begin(EXTENTIONS[this.extension-1], 0.5f, 1f);
		}
		
		Destroy(sp);
	}
	
	// 装備品　スモッグ
	public void NegativeEffect(GameObject sp){
		
		// Ignored once the object is inactive, so one smog object takes effect once.
		if(sp.activeSelf){
			MusicManager.playOneShot("Sounds/SE/SE_M05", 0, 0);

			isSmog = true;
		
			Destroy(sp);
		
			// 装備品　セイブツ耐性　効果発動時間設定
			double smogTime = 0.5;
			// 装備品　似せ煙玉　効果発動時間設定
			if(equipItem == 3){
				smogTime = 0.0;
			}
		
			// フィルター
			// 装備品　セイブツ耐性
			this.SmogFilter.SetInteger("equipItem", equipItem == 3 ? 3 : 1);
			
		}
	}
	
	// 装備品　　スモッグ
	public void FinishNegativeEffect(){
		
		isSmog = false;
		
		// シェーダー解除
		this.SmogFilter.SetInteger("equipItem", 0);

		// In tutorial step 3 the smog ending advances to the next tutorial panel.
		if (tutorialProgress == 3 && isTutorial) {
			StopAllCoroutines();
			tutorialProgress++;
			Tutorial("mission4");
		}
	}
	
	// 装備品　消し炭
	public void AllDestroy(GameObject sp){
		
		// 見えなくなる　フィルター
		FireFilter.SetTrigger("Start");
		
		Destroy(sp);
		
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		
		int destroyScore = 0;

		foreach (GameObject btf in objects) {

			MusicManager.playOneShot("Sounds/SE/SE_M04", 0, 0);
			
			// バーンアウトパーテイクル
			GameObject fire = Instantiate(BurnOutParticle, btf.transform.position, btf.transform.rotation) as GameObject;

			Destroy(fire, 1.6f);

			// Each butterfly scores adv*(5+combo) without raising the combo; Hard with combo 4
			// gives (int)11.25 = 11 each.
			destroyScore = destroyScore + (int)(adv * (POINT + comboCount));

			// Burning a key butterfly still counts as capturing the key.
			if(btf.GetComponent<BtfSprite>().IsKey == true){

				MusicManager.playOneShot("Sounds/SE/SE_M10", 0, 0);

				isGetKey = true;

				KeyHolder.sprite2D = KeyHolderFull;
			}

			Destroy(btf);
		}
	
	
		// 効果
		// 装備品　FモードⅤ
		if(equipItem == 2){
			Debug.Log("equipItem2 スコア増加");
			// Equipment 2 multiplies the burn total by 1.5, e.g. 44 becomes 66.
			destroyScore = (int)(1.5f * (destroyScore));
		}

		// Passed as a normal gain, so it also fills the gauge.
		ScoreAddition(destroyScore, false);
		
	}
	
	// 蝶が消えるか画面をフェードアウト
	public void DestroyButterfly(GameObject sp){

		// The key is recorded even if the object is already inactive and scores nothing.
		if(sp.GetComponent<BtfSprite>().IsKey == true){

			MusicManager.playOneShot("Sounds/SE/SE_M10", 0, 0);

			isGetKey = true;

			KeyHolder.sprite2D = KeyHolderFull;
		}
		
		// The tag is read before the object is destroyed.
		string ctag = sp.GetComponent<BtfSprite>().ColorTag;
	
		// もし爆散するオブジェクトがまだ有効だったら
		if (sp.activeSelf == true) {
		
			double bottom = -6;
            // Height bonus: |y+6|/5*30, so y = -1 gives 30; with combo 2 and adv 1 the catch is
            // (int)(5+2+30) = 37.
            double xeffi = Math.Abs((sp.transform.position.y - bottom))/5;
            xeffi *= 30;
			int point = (int)((POINT + comboCount + xeffi) * adv);
			
			// 現状のスコアを表示ラベルに反映する。
			score = score + point;
			scoreLabel.text = "" + score.ToString("0000000");
			
			StartCoroutine(ShowPointLabel(point, 0.5f));
			
			if (isSkillUsed == false){
				// Float division here, unlike the integer division in ScoreAddition.
				skillComparisonTarget = skillProgress.fillAmount + (point / 5f) * SkillAdjustment;
				if (isProgressAnimation == false) {
					isProgressAnimation = true;
					StartCoroutine(SkillProgressAnimation());
				}
			}

			comboCount = comboCount + 1;
			if (isDecelerate == false) {
				// NGUI colour tag: white text normally, black while slowed.
				ComboLabel.text = "[ffffff]" + comboCount;
			} else {
				ComboLabel.text = "[000000]" + comboCount;
			}
			ComboLabel.GetComponent<TweenAlpha>().ResetToBeginning();
			ComboLabel.GetComponent<TweenAlpha>().PlayForward();
			
			ComboTextLabel.GetComponent<TweenAlpha>().ResetToBeginning();
			ComboTextLabel.GetComponent<TweenAlpha>().PlayForward();
			ComboLabel.GetComponent<TweenScale>().ResetToBeginning();
			ComboLabel.GetComponent<TweenScale>().PlayForward();
			// Makes the effect fully visible again before replaying it.
			ComboEffect.GetComponent<UISprite>().alpha = 1;
			ComboEffect.ResetToBeginning();
			ComboEffect.PlayForward();
			if (isDecelerate == false) {
				ComboTextLabel.color = Color.white;
			} else {
				ComboTextLabel.color = Color.black;
			}
			
			if (comboCount > maxCombo) {
				maxCombo = comboCount;
			}

			Destroy(sp);

			// Combo clamped to 12 for sound lookup; SeBtfTaps and SeBtfTapFvs need 12 entries,
			// indexed 1-based.
			int cnum = comboCount;
			
			if(cnum > 12){
				cnum = 12;
			}
			
			if(ctag == "CCCS_RAINBOW"){
				fvComboCount = fvComboCount + 1;
				
				if(fvComboCount > 12){
					MusicManager.playOneShot(SeBtfTapFvs[12-1], 0, 0);
				} else {
					MusicManager.playOneShot(SeBtfTapFvs[fvComboCount-1], 0, 0);
				}
				
			} else {
				MusicManager.playOneShot(SeBtfTaps[cnum-1], 0, 0);
			}
			
			if(isTutorial == true){
				// Tutorial step 1 advances on the first catch, step 2 once the combo reaches
				// three.
				if(tutorialProgress == 1){
					// チュートリアル
					StopAllCoroutines();
					tutorialProgress++;
					Tutorial("mission2");
				} else if(tutorialProgress == 2 && comboCount >= 3){
					// チュートリアル
					StopAllCoroutines();
					tutorialProgress++;
					Tutorial("mission3");
				}
			}
		}
	}
	
	// 白い蝶が画面外に抜けた時
	public void BtfEscape(GameObject sp){
		
		// 白だったら終了
		if(sp.GetComponent<BtfSprite>().ColorTag == "CCCS_WHITE"){
			
			// Any white escape breaks the combo, tutorial or not.
			comboCount = 0;
		
			// Early tutorial steps keep the escaped butterfly and skip the penalty.
			if(isTutorial == true && tutorialProgress < 4){
				// チュートリアルの時は白い蝶が抜けた時にリアクションがいるから戻さない
				
				return;
			}
			
			// SE 蝶逃げ

			MusicManager.playOneShot("Sounds/SE/SE_M07", 0, 0);
			
			Destroy(sp);
			
			//背景グレー
			iTween.ColorTo(GameBG.gameObject, iTween.Hash("color", Color.gray, "time", 0.25F));
			// The second tween waits 0.25 s, so the background flashes gray and returns to white.
			iTween.ColorTo(GameBG.gameObject, iTween.Hash("color", Color.white, "time", 0.25f, "delay", 0.25f));
			
			if (Difficulty != Prefix.Difficulty.kDifficultyEasy) {
				// From 5 to 4 dims EXTENTIONS[4]; the check keeps a negative count from indexing
				// the array.
				extension = extension - 1;
				if (extension >= 0) {
					TweenAlpha.Begin(EXTENTIONS[extension], 0.5f, 0.17f);
				}				
				
				// エクステンション 5 -> 1 -> 0 ifで判定させる
				if(extension <= 0){

					// At zero the game-over label fades in and GameoverCoroutine starts after its
					// own delay.
					TweenAlpha.Begin(GameOverLabel, 0.25f, 1f);
					Debug.Log("ゲームオーバー " + extension);
					StartCoroutine("GameoverCoroutine");
				}
			}
		}
	}
	
	// ゲームオーバー
	IEnumerator GameoverCoroutine(){
		// Scaled wait, so the icon fade shows before play stops.
		yield return new WaitForSeconds(0.5f);
		
		Debug.Log("GameoverCoroutine");

		// Blocks taps while the alert decides the outcome.
		ScreenMask.SetActive(true);

		UnscheduleAllSelectors();
		
		// ちかちか背景
		iTween.ColorTo(GameBG.gameObject, iTween.Hash("color", Color.gray, "time", 0.25F));
		
		// The tutorial shows its miss panel instead of the revive offer.
		if (isTutorial) {
			TweenAlpha.Begin(GameOverLabel, 0.1f, 0);
			tutorialProgress = tutorialProgress + 1;
			Tutorial("mission5_miss");
		} else {

			MusicManager.stop(0.0f);

			Debug.Log("アラート表示");

			// ジュエル所持数によって表示するアラート変える
			alert.ShowMultiAlert("ジュエル×1個で復帰できます", delegate(bool success) {
				if (success) {

					iTween.ColorTo(GameBG.gameObject, iTween.Hash("color", Color.white, "time", 0.25F));
					TweenAlpha.Begin(GameOverLabel, 0.1f, 0f);

					// A true result revives the round; otherwise the player is offered a jewel
					// purchase.
					if (usv.AddJewel(1, true)) {

						MusicManager.play("Sounds/BGM/BGM_M1", 0, 0);

						ScreenMask.SetActive(false);

						// The field is cleared so the revived round starts empty.
						GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
						foreach (GameObject go in objects) {
							Destroy(go);	
						}

						StartCoroutine("timeCountScheduler");
						StartCoroutine("appearScheduler");

						// エクステンション復活
						extension = 5;
						// All five icons come back, with remaining time unchanged.
						for (int i = 0; i < 5; ++i) {
							TweenAlpha.Begin(EXTENTIONS[i], 0.5f, 1f);
						}

					} else {
						
						alert.ShowMultiAlert("ジュエルが足りません\nジュエル×1個を購入しますか？", delegate(bool success2) {
							if (success2) {
								// 課金処理を呼び出し
								jewelPay.MissionResurrectionJewel();
							} else {
								// Declining the purchase ends the round as a game over.
								ToResult();
							}
						}, "はい", "いいえ");
					}

				} else {
					ToResult();
				}
			}, "ジュエル×1個で復帰", "いいえ");
		}
	}

	/// <summary>
	/// Sends the current state to the result scene flagged as a game over.
	/// </summary>
	private void ToResult () {

		MissionResultSceneManager.difficulty = (int)Difficulty;
		MissionResultSceneManager.score = score;
		MissionResultSceneManager.combo = maxCombo;
		MissionResultSceneManager.gameOver = true;
		MissionResultSceneManager.order = (int)CharaSelected;
		Application.LoadLevel("MissionResultScene");
	}
	
	// スキル発動
	private void SkillTriggered() {
		
		MusicManager.playOneShot("Sounds/SE/SE_M02", 0, 0);

		// 減速状態だったら取る
		if(isDecelerate){
			// Fever cancels deceleration so play runs at full speed.
			decelerate = 1f;
			isDecelerate = false;
		}
	
		// 現在の出現している蝶を消す
			
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		foreach (GameObject btf in objects) {
			
			// スキル使用に伴って、既に出現済みの錠付き蝶が全滅したら、
			// もう一度錠付き蝶が出現しようにフラグを戻してやる。
			if (btf.GetComponent<BtfSprite>().IsKey == true){
				// Wiping a live key butterfly lets another spawn later.
				isKeyFly = false;
			}
			
			Destroy(btf);
		}
			
		// 将来消されるかもしれないけど…
		iTween.ColorTo(GameBG.gameObject, iTween.Hash("color", Color.gray, "time", 0.15F));
		
		// スキルが発動したかどうか
		isSkillUsed = true;

		// Shows the gauge again; SkillProgressAnimation hid it on reaching full.
		skillProgress.gameObject.GetComponent<UI2DSprite>().alpha = 1;

		fvComboCount = 0;

		ScreenMask.SetActive(true);
				
		// Both stay off through the chance animation; progressDecrease restarts spawning and, at
		// the end, the timer.
		StopCoroutine("timeCountScheduler");
		StopCoroutine("appearScheduler");

		// キャラのCV入れて変える
		if(cvFeaverClip != null){
			this.audio.PlayOneShot(cvFeaverClip);
		}

		// Character-indexed fever art, 1-based like the faces.
		ChFeaverObj.sprite = ChFeaverSps[(int)CharaSelected-1];

		ChanceEffect.SetTrigger("Start");

		FaceEfffect.SetActive(true);
		FaceEfffect.GetComponent<UI2DSprite>().sprite2D = ChFeaverEffectSps[(int)CharaSelected-1];
		FaceEfffect.GetComponent<Animator>().SetTrigger("Start");
	}

	// ChanceEffectコンプリートの時
	public void CompChanceEffect () {

		// Runs when the chance effect completes, unmasking the screen and starting the drain.
		ScreenMask.SetActive(false);
		
		StartCoroutine(progressDecrease());
	}
	
	// skill発動時の時間減少
	IEnumerator progressDecrease() {

		// フィーバーパーテクル
		feverParticle.Play();
		feverParticle2.Play();
		
        // 蝶生成
		StartCoroutine("appearScheduler");
		
        // One pass per frame drains the gauge with scaled time, so Pause freezes it.
        while(true){
				
			if (isSkillUsed == true) {
				// 0.2 of the gauge per second, a 5 s fever; equipment 6 drains 0.15 per second,
				// about 6.7 s.
				float dec = Time.deltaTime * 20 * 0.01f;
				// コンボ倍率延長
				if(equipItem == 6 ){
					dec = Time.deltaTime * 15 * 0.01f;
				}
				skillProgress.fillAmount = skillProgress.fillAmount - dec;
				
				if (skillProgress.fillAmount <= 0) {
						
					// The drain ends the fever, clears the field and restores the background.
					isSkillUsed = false;

					// 黒い蝶をすべて破壊する
					GameObject[] butterflys = GameObject.FindGameObjectsWithTag("Butterfly");
					foreach (GameObject btf in butterflys) {
						Destroy(btf);
					}

					// 背景を戻す
					iTween.ColorTo(GameBG.gameObject, iTween.Hash("color", Color.white, "time", 0.15F));
					
					// フィーバー終わり
					feverParticle.Stop();
					feverParticle2.Stop();
					
					// Only the timer is restarted; the spawner started at fever start keeps
					// running with normal rates.
					StartCoroutine("timeCountScheduler");

					FaceEfffect.GetComponent<Animator>().SetTrigger("Stop");
					FaceEfffect.SetActive(false);

					yield break;
				}
			} else {
				StartCoroutine("timeCountScheduler");

				FaceEfffect.GetComponent<Animator>().SetTrigger("Stop");
				FaceEfffect.SetActive(false);
				
				Debug.Log("ブレイク");
				yield break;
			}
			
            yield return 0;
        }
	}
	
	// ゲージアニメーション
	IEnumerator SkillProgressAnimation() {
		while(true){
			// Reaching full hides the gauge, releases the guard and starts the fever.
			if(skillProgress.fillAmount >= 1){

				skillProgress.gameObject.GetComponent<UI2DSprite>().alpha = 0;

				isProgressAnimation = false;
				SkillTriggered();
				yield break;
			} else if(skillComparisonTarget >= skillProgress.fillAmount) {
				// Climbs 0.01 per frame while at or below the target.
				skillProgress.fillAmount = skillProgress.fillAmount + 0.01f;
			} else {
				isProgressAnimation = false;
				// Overshoots by one step, then snaps to the target: from 0.50 to 0.53 it passes
				// 0.54 and settles at 0.53.
				skillProgress.fillAmount = skillComparisonTarget;
				yield break;
			}
	        yield return 0;
    	}
	}

	// スコア加算処理
	private void ScoreAddition(int addScore, bool isFinish){

		// Shared by burn scores and end bonuses.
		score = score + addScore;
		scoreLabel.text = "" + score.ToString("0000000");
		StartCoroutine(ShowPointLabel(addScore, 0f));

		// The parameter hides the field; end bonuses pass true so they never fill the gauge.
		if (isSkillUsed == false && isFinish == false){
			// Integer division first: 11 points gives 2*0.008 = 0.016; equipment 7 multiplies the
			// gain by 1.15.
			float fill = addScore/5 * SkillAdjustment;

			// 装備品　フィーバーサポーター
			if(equipItem == 7){
				Debug.Log("フィーバーゲージの上昇率増加");
				fill = 1.15f * fill;
			}
			skillComparisonTarget = skillProgress.fillAmount + fill;
			if (isProgressAnimation == false) {
				isProgressAnimation = true;
				StartCoroutine(SkillProgressAnimation());
			}
		}
	}

	// ★ 獲得ポイントのテキスト表示のとこ
	IEnumerator ShowPointLabel(int addScore, float delay = 0.5f){
		// Catches delay the popup 0.5 s; bonuses show it at once.
		yield return new WaitForSeconds(delay);

		// 既に出現してるラベルをすべて破壊する。
		GameObject[] goAry = GameObject.FindGameObjectsWithTag("MissionPointLabel");
		// Only the newest popup stays on screen.
		foreach(GameObject go in goAry) {
			Destroy(go);	
		}

		GameObject pLabel = NGUITools.AddChild(uiRoot.gameObject, PointLabel);
		pLabel.transform.localPosition = new Vector3(100, 420, 0);
		pLabel.GetComponent<UILabel>().text = "+" + addScore;
	}
	
	// ミッションの終了
	private void finishMission(){
		
		// Marks the round ended so Resume no longer restarts spawning.
		isFinish = true;

		// もしもチュートリアルだった場合はタイムアップリアクションが終わった後
		// 逃げた蝶の処理の部分を再使用するからそこでコルーチンの停止をかける
		if(isTutorial && isFinish){
			// Tutorial steps 1 to 3 show their miss panel and stop there.
			UnscheduleAllSelectors();
			
			if(tutorialProgress == 1){
				Tutorial("mission1_miss");
				return;
			}else if(tutorialProgress == 2){
				Tutorial("mission2_miss");
				return;
			}else if(tutorialProgress == 3){
				Tutorial("mission3_miss");
				return;
			}
		}	
		
		// Freezes every butterfly and stops all coroutines before the end panel.
		UnscheduleAllSelectors();
		
		// ボタン押し制御切る
		MissionEndPanel.SetActive(true);
		
		// スコア表示アニメーション
		
		GameObject scoreLabel = MissionEndPanel.transform.FindChild("scoreLabel").gameObject;
		
		TweenAlpha tAlpha = scoreLabel.GetComponent<TweenAlpha>();
		tAlpha.PlayForward();
		
			
		// ミッションによってゲームバックの色換える
		GameObject missionBG = MissionEndPanel.transform.FindChild("bg").gameObject;
		
		TweenAlpha tAlphaBG = missionBG.GetComponent<TweenAlpha>();
		tAlphaBG.PlayForward();
		
		// イージー以外はExtensionの演出流してからFinishMissionAnim
		
		if(Difficulty == Prefix.Difficulty.kDifficultyEasy){
			
			// Easy goes straight to the ending; other difficulties first cash in remaining
			// extensions.
			StartCoroutine(FinishMissionAnim());
		} else {
			StartCoroutine(ExtensionRisingEffect());
		}
	}
	
	// ミッション終了演出
	IEnumerator FinishMissionAnim(){
		// チュートリアル
		if(isTutorial){
			// The tutorial closes with its final panel and hides the score instead of loading
			// results.
			UnscheduleAllSelectors();
			tutorialProgress = tutorialProgress + 1;
			Tutorial("mission5");
		}

		if(isTutorial){
			GameObject scoreLabel = MissionEndPanel.transform.FindChild("scoreLabel").gameObject;
			scoreLabel.GetComponent<TweenAlpha>().PlayReverse(); 
			yield break;
		}

		// A captured key adds the box sequence before results.
		if (isGetKey) {
			StartCoroutine(OpenBox());
		} else {
			// ゲーム終了
			// 前画面に戻る

			MusicManager.stopImmediate();

			// Normal end: results with gameOver false.
			MissionResultSceneManager.difficulty = (int)Difficulty;
			MissionResultSceneManager.score = score;
			MissionResultSceneManager.combo = maxCombo;
			MissionResultSceneManager.gameOver = false;
			MissionResultSceneManager.order = (int)CharaSelected;

			Application.LoadLevel("MissionResultScene");
		}

		yield return 0;
	}
	
	// Extensionの演出
	IEnumerator ExtensionRisingEffect(){
		
		yield return new WaitForSeconds(0.25f);
					
		// 各エクステンションを指定したポイントで消し飛ばす→ポイント加算		
		int rNum = 0;

		// One pass per remaining extension, 0.5 s apart.
		for (int i=0; i<extension; ++i) {

			GameObject ext = EXTENTIONS[i];
			// ポイント計算
			
			float x = 1.3f-i*0.65f;
			float y = -4.5f;
			// Arrow start x is -(1.3-0.65i): -1.3 for the first icon, 1.3 for the fifth.
			Vector3 pos = new Vector3(x*-1.0f, y, 5);
			
			GameObject particleArrow = Instantiate(ParticleArrow, transform.position, transform.rotation) as GameObject;
			particleArrow.GetComponent<ParticleArrow>().SetFromPos(pos);
			
			// Per-extension bonus: 300 Normal, 500 Hard; Hard with 3 left adds 1500.
			int addScore = 300;
			
			if (Difficulty == Prefix.Difficulty.kDifficultyEasy) {
				addScore = 150;
			} else if (Difficulty == Prefix.Difficulty.kDifficultyHard) {
				addScore = 500;
			}

			// End bonus, so the gauge does not move.
			ScoreAddition(addScore, true);
			
			// Dims each icon as it is cashed in.
			TweenAlpha.Begin(ext, 0.5f, 0.17f);
					
			yield return new WaitForSeconds(0.5f);
			
			rNum = rNum + 1;
		}
			
		
		StartCoroutine(FinishMissionAnim());
	}
	
	// シールド入手演出
	IEnumerator OpenBox() {

		GameObject scoreLabel = MissionEndPanel.transform.FindChild("scoreLabel").gameObject;
		scoreLabel.GetComponent<TweenAlpha>().PlayReverse();
	       
		yield return new WaitForSeconds(0.5f);
		
		// Shows the box through its own camera.
		AttractorBoxCamera.gameObject.SetActive(true);

		// Saved counter incremented on every box opening; only the tenth sets entry 18 of the
		// saved list, so that list needs at least 19 entries.
		int boxOpenCount = SaveDataManager.LoadIntValueWithKey ("zAt3ge7g") + 1;
		SaveDataManager.SaveIntValueWithKey ("zAt3ge7g", boxOpenCount);
		
		List<bool> bookletConditions = SaveDataManager.LoadListValueWithKey<bool>("JFJFJu73");
		// 禁じられた箱回数
		if (boxOpenCount == 10) {
			//シールド　あなたのカギ
			bookletConditions[18] = true;	
		}

		SaveDataManager.SaveListValueWithKey("JFJFJu73", bookletConditions);
		

		// ユーザ画像のアニメーションoff
		attractorBox.GetComponent<Animator>().enabled = false;
		
		// 蝶破壊する

		GameObject[] butterflys = GameObject.FindGameObjectsWithTag("Butterfly");
		foreach (GameObject delBtf in butterflys) {
			Destroy(delBtf);
		}
		
		MusicManager.playOneShot("Sounds/SE/SE_M11", 0, 0);
		
		//画像変更
		attractorBox.GetComponent<SpriteRenderer>().sprite = attractorBoxOpenSp;

		// 箱の位置にピースを生成
		
		int pieceIndex = UnityEngine.Random.Range(1, 5);
		// Range excludes 5, so the piece sprite is one of 1..4.
		Sprite pieceSp = Resources.Load<Sprite>("Images/Mission/play/piece/piece_" + pieceIndex);

		GameObject piecePrefab = Resources.Load<GameObject>("Images/Mission/play/piece/piece");
		piece = Instantiate(piecePrefab, attractorBox.transform.position, attractorBox.transform.rotation) as GameObject;

		piece.GetComponent<SpriteRenderer>().sprite = pieceSp;

		yield return new WaitForSeconds(1.0f);

		piece.GetComponent<Animator>().SetTrigger("show");

		MusicManager.playOneShot("Sounds/SE/SE_M12", 0, 0);
		
		// 箱を破ると+200などが表示される
		int addScore = 0;
		
		// Box bonus: 300 Easy, 500 Normal, 1000 Hard.
		if (Difficulty == Prefix.Difficulty.kDifficultyEasy) {
			addScore = 300;
		} else if (Difficulty == Prefix.Difficulty.kDifficultyNormal) {
			addScore = 500;
		} else if (Difficulty == Prefix.Difficulty.kDifficultyHard) {
			addScore = 1000;
		}
		
		ScoreAddition(addScore, true);
		
		yield return new WaitForSeconds(0.14f);
		
		GameObject bonusLabel = MissionEndPanel.transform.FindChild("bonusLabel").gameObject;
		bonusLabel.GetComponent<UILabel>().text = "記憶復旧ボーナス\n" + addScore;
		
		bonusLabel.GetComponent<TweenAlpha>().PlayForward();
		bonusLabel.GetComponent<TweenPosition>().PlayForward();
		
		// コンプリートしたシールドを見せる
		yield return new WaitForSeconds(2.5f);
		
		bonusLabel.GetComponent<TweenAlpha>().PlayReverse();

		// ゲーム終了
		// 前画面に戻る		
		MusicManager.stopImmediate();
		// Same hand-off as a normal end, after the bonus display.
		MissionResultSceneManager.difficulty = (int)Difficulty;
		MissionResultSceneManager.score = score;
		MissionResultSceneManager.combo = maxCombo;
		MissionResultSceneManager.gameOver = false;
		MissionResultSceneManager.order = (int)CharaSelected;
		Application.LoadLevel("MissionResultScene");
	}
	
	// チュートリアル部分
	private void Tutorial(string key){
		
		// Each tutorial panel starts on an empty field.
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		foreach (GameObject btf in objects) {
			Destroy(btf);
		}

		tutorialLayer.gameObject.SetActive(true);
		// The layer calls TutorialDuring as steps advance and TutorialEnded when the panel closes.
		tutorialLayer.InitWithTutorialKey(key, TutorialDuring, TutorialEnded);
	}
	
	// 画面の途中でチュートリアルが終了した時の処理（キャンセルボタンなど
	public void TutorialEnded (string tutorialKey) {
		
		// The two final panels leave for the preparation scene; any other panel restarts play.
		if (tutorialKey == "mission5" || tutorialKey == "mission5_miss") {
			MusicManager.stop(0.0f);
			ChangeScene.Move("MissionPreparationScene");
		} else {
			
			// Each restart uses Easy tuning with fresh score, combo, gauge and extensions.
			bVec = 100;
			bCmp = 4;
			adv = 0.75f;
			// 61 makes the first displayed whole number 60.
			time = 61;
			limitTime.text = "60";
			score = 0;
			comboCount = 0;
			extension = 5;
			scoreLabel.text = "0000000";
			skillProgress.fillAmount = 0;
			isProgressAnimation = false;
			isFinish = false;
			
			GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
			foreach (GameObject btf in objects) {
				Destroy(btf);
			}
			
			StartCoroutine("timeCountScheduler");
			StartCoroutine("appearScheduler");
		}
	}
	
	// 画面の途中でチュートリアルが終了した時の処理（それ以外の処理
	private void TutorialDuring (string tutorialKey, int index) {
		
		// Demo butterflies have colliders off so they cannot be tapped, appear at (-1.5, 0) and
		// fade in over 0.5 s.
		if (tutorialKey == "mission1") {
			switch(index) {
			case 3:
				BtfSprite w = Instantiate(BtfWhitePref) as BtfSprite;
				w.GetComponent<CircleCollider2D>().enabled = false;
				w.gameObject.transform.position = new Vector3(-1.5f, 0.0f);
				iTween.FadeTo(w.gameObject, 0.0f, 0.0f);
				iTween.FadeTo(w.gameObject, 1.0f, 0.5f);
				break;
			default:
				break;
			}

		} else if (tutorialKey == "mission3") {
			switch(index) {
			case 3:
				BtfSprite w = Instantiate(BtfMothPref) as BtfSprite;
				w.GetComponent<CircleCollider2D>().enabled = false;
				w.gameObject.transform.position = new Vector3(-1.5f, 0.0f);
				iTween.FadeTo(w.gameObject, 0.0f, 0.0f);
				iTween.FadeTo(w.gameObject, 1.0f, 0.5f);
				break;
			default:
				break;
			}
		} else if (tutorialKey == "mission4") {
			// This panel shows red, gold, green and rainbow in turn, clearing the previous demo
			// each time; step 6 clears the field.
			switch(index) {
			case 2:
				BtfSprite w = Instantiate(BtfRedPref) as BtfSprite;
				w.GetComponent<CircleCollider2D>().enabled = false;
				w.gameObject.transform.position = new Vector3(-1.5f, 0.0f);
				iTween.FadeTo(w.gameObject, 0.0f, 0.0f);
				iTween.FadeTo(w.gameObject, 1.0f, 0.5f);
				break;
			case 3:
				GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
				foreach (GameObject btf in objects) {
					Destroy(btf);
				}
				BtfSprite y = Instantiate(BtfGoldPref) as BtfSprite;
				y.GetComponent<CircleCollider2D>().enabled = false;
				y.gameObject.transform.position = new Vector3(-1.5f, 0.0f);
				iTween.FadeTo(y.gameObject, 0.0f, 0.0f);
				iTween.FadeTo(y.gameObject, 1.0f, 0.5f);
				break;
			case 4:
				GameObject[] objects2 = GameObject.FindGameObjectsWithTag("Butterfly");
				foreach (GameObject btf in objects2) {
					Destroy(btf);
				}
				BtfSprite g = Instantiate(BtfGreenPref) as BtfSprite;
				g.GetComponent<CircleCollider2D>().enabled = false;
				g.gameObject.transform.position = new Vector3(-1.5f, 0.0f);
				iTween.FadeTo(g.gameObject, 0.0f, 0.0f);
				iTween.FadeTo(g.gameObject, 1.0f, 0.5f);
				break;
			case 5:
				GameObject[] objects3 = GameObject.FindGameObjectsWithTag("Butterfly");
				foreach (GameObject btf in objects3) {
					Destroy(btf);
				}
				BtfSprite r = Instantiate(BtfRainbowPref) as BtfSprite;
				r.GetComponent<CircleCollider2D>().enabled = false;
				r.gameObject.transform.position = new Vector3(-1.5f, 0.0f);
				iTween.FadeTo(r.gameObject, 0.0f, 0.0f);
				iTween.FadeTo(r.gameObject, 1.0f, 0.5f);
				break;
			case 6:
				GameObject[] objects4 = GameObject.FindGameObjectsWithTag("Butterfly");
				foreach (GameObject btf in objects4) {
					Destroy(btf);
				}
				break;
			default:
				break;
			}
		}
	}

	// 全てのappearSchedulerを停止
	private void UnscheduleAllSelectors(){
		
		// Stops every coroutine of this component, including the opening, the fever drain and the
		// gauge animation, not only the spawner.
		StopAllCoroutines();
		
		// 蝶々ストップ
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		foreach(GameObject go in objects){
			BtfSprite btf = go.GetComponent<BtfSprite>();
			if (btf != null) {
				btf.IsStop = true;
			}
		}
	}

	/// <summary>
	/// Same revive as the jewel path: cleared field, restarted timer and spawner, five extensions.
	/// </summary>
	public void DidFinishPurchase () {
		
		MusicManager.play("Sounds/BGM/BGM_M1", 0, 0);

		ScreenMask.SetActive(false);
		
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Butterfly");
		foreach (GameObject go in objects) {
			Destroy(go);	
		}
			
		StartCoroutine("timeCountScheduler");
		StartCoroutine("appearScheduler");
		
		// エクステンション復活
		extension = 5;
		for (int i = 0; i < 5; ++i) {
			TweenAlpha.Begin(EXTENTIONS[i], 0.5f, 1f);
		}
	}

	/// <summary>
	/// A failed purchase ends the round as a game over after the alert.
	/// </summary>
	public void DidFailedPurchase () {

		alert.ShowSingleAlert("ジュエルの購入ができませんでした", delegate(bool success) {
			ToResult();
		}, "確認");
	}
}
