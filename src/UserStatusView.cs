/*
 * Holds the player's name, gold, jewels, experience, rank and stamina in fields, loads them from
 * SaveDataManager once, and shows changes on UI labels and bars with tweened effects. Earning or
 * spending gold and jewels, gaining experience and changing stamina each go through one method
 * that updates the field, saves it and plays the effect. Rank, the next experience threshold and
 * the previous one all come from a threshold table read through PlistParser, and crossing a
 * threshold raises rank and the stamina cap and unlocks skills. Stamina regains one point per
 * RECOVERY_TIME seconds counted down in Update; on pause or quit the time and remaining countdown
 * are stored, and on start or resume the elapsed time is turned into whole points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserStatusView : MonoBehaviour
{
    public string userName;
    public static Sprite userIcon;
    public int gold;
    public int jewel;
    public int rank;
    public int stamina = 11;
    /// <summary>
    /// Set to 10 + rank in InitUserStatusView and RankUp, the only places it changes; 11 is the
    /// value for rank 1.
    /// </summary>
    private int stm_max = 11;
    /// <summary>
    /// Seconds left until the next stamina point; Update lowers it once per tick and it is reset to
    /// RECOVERY_TIME after a point is gained.
    /// </summary>
    public int recoveryTime;
    public int experience;
    public int exp_limit;

    //タイマー起動フラグ
    public bool isTimerActive;

    public bool isInit;

    private bool isStmTimer;

    /// <summary>
    /// Experience threshold of the current rank, the empty end of the experience bar.
    /// </summary>
    private float exp_before;
    private bool isStmMax;

    // 経験値バーの表示
    public UI2DSprite expView;

    // スタミナバー
    public UI2DSprite stmView;

    // レベル/経験値
    public UILabel mainView;

    // レベル/経験値 の横
    public UILabel subView;

    // ユーザ名
    public UILabel nameLabel;

    // ユーザーのランク
    public UILabel rankLabel;

    // ユーザーのお金
    public UILabel goldLabel;

    // ユーザーのジュエル
    public UILabel jewelLabel;

    // スタミナという文言
    public UILabel stmLabel;

    // スタミナを使った場合に次に増える時間
    public UILabel stmCountLabel;

    // 現在スタミナの値
    public UILabel stmCurrent;

    // スタミナの最大値
    private UILabel stmMax;
    public UILabel curtExpLabel;
    public UILabel limitExpLabel;
    public UILabel rankUpeffectsLabel;
    public UILabel jeweleffectsLabel;
    public UILabel goldeffectsLabel;
    /// <summary>
    /// ExpViewColor tints gains and StmViewColor tints spending on the effect labels.
    /// </summary>
    public Color ExpViewColor;
    public Color StmViewColor;
    /// <summary>
    /// Root object that Show and Hidden fade or deactivate.
    /// </summary>
    public GameObject Frame;

    // スタミナ回復時間
    private static int RECOVERY_TIME = 300;
    /// <summary>
    /// Large enough that AddStamina clamps it to stm_max, so passing it refills stamina.
    /// </summary>
    public static int FULL_RECOVERY = 999;

    // エフェクトラベルの移動量と時間
    private const int EFFECT_MOVE_Y_UP = 40;
    /// <summary>
    /// Resting y positions the effect labels return to after fading; a move time of 0 makes that
    /// return instant.
    /// </summary>
    private const int Y_VALUE_RANK_UP = -14;
    private const int Y_VALUE = 10;
    private const int MOVE_TIME_RANK_UP = 0;
    private const int MOVE_TIME = 0;
    /// <summary>
    /// Default fade duration for Show and Hidden.
    /// </summary>
    private const float TWEEN_ALPHA_WAIT_NORMAL = 0.25f;

    /// <summary>
    /// Seconds gathered from frame times since the last countdown tick.
    /// </summary>
    private float stmTimerCnt;
    /// <summary>
    /// Elapsed seconds computed by StaminaRecoveryKeyDate.
    /// </summary>
    private int time;
    // スタミナが初期化されているかどうか
    private bool isInitUserStatusView = false;
    //ローカルストレージからストリングで取得する
    private string timestring = string.Empty;
    /// <summary>
    /// InitUserStatusView must run first because StaminaRecoveryKeyDate uses stm_max, which is only
    /// set from rank there.
    /// </summary>
    void Start()
    {
        InitUserStatusView();
        StaminaRecoveryKeyDate();
        isStmTimer = true;
    }

    void Update()
    {
        /// スタミナの回復時間
        if (isStmTimer)
        {
            stmTimerCnt += Time.deltaTime;
            if (stmTimerCnt > 1)
            {
                // Resetting to 0 rather than subtracting 1 drops the part of the frame past one
                // second, so each tick takes at least one full second.
                stmTimerCnt = 0;

                // At the cap the countdown label is cleared and the timer stops until AddStamina
                // restarts it.
                if (stamina >= stm_max)
                {
                    stmCountLabel.text = "";
                    isStmTimer = false;
                    return;
                }
                recoveryTime--;
                int mm = recoveryTime / 60;
                int ss = recoveryTime % 60;

                string timeString = string.Format("{0:00}:{1:00}", mm, ss);
                stmCountLabel.text = timeString;
                // At zero one point is added; AddStamina itself resets recoveryTime when stamina
                // reaches the cap, so the reset here is only needed below it.
                if (recoveryTime <= 0)
                {
                    AddStamina(1);
                    if (stamina < stm_max)
                    {
                        recoveryTime = RECOVERY_TIME;
                    }
                    mm = recoveryTime / 60;
                    ss = recoveryTime % 60;

                    timeString = string.Format("{0:00}:{1:00}", mm, ss);
                    stmCountLabel.text = timeString;
                }
            }
        }
    }

    void FixedUpdate()
    {
    }

    // ユーザーステータスを初期化
    public void InitUserStatusView()
    {
        if (this.isInitUserStatusView)
        {
            // スタミナの計算処理の呼び出しの関係で初期化されていた場合は処理を返す
            // 複数個所から呼ばれているため・・・
            return;
        }
        this.isInitUserStatusView = true;

        userName = SaveDataManager.LoadStringValueWithKey("ARMSaveKeyMailFromUserNickName");
        gold = SaveDataManager.LoadIntValueWithKey("userGold");
        jewel = SaveDataManager.LoadIntValueWithKey("userJewel");
        experience = SaveDataManager.LoadIntValueWithKey("userExp");

        exp_limit = GetExpLimit();

        // 変数に経験値とに、ランクアップとランク取得を
        rank = GetUserRank();

        // スタミナを保存した値を読み込む
        stamina = SaveDataManager.LoadIntValueWithKey("Gue7dBemkr");
        isTimerActive = true;

        nameLabel.text = userName;
        goldLabel.text = "" + gold;
        jewelLabel.text = "" + jewel;

        exp_before = GetBeforeExpLimit();

        // EXP のバーのゲージを決定
        expView.fillAmount = ((experience * 1.0f) - exp_before) / (exp_limit - exp_before);

        // 「ランク 1」のラベルの更新
        string str_rank = string.Format("ランク {0:D}", rank);
        rankLabel.text = str_rank;

        // 必要 EXP の表示（最大ランクではGetExpLimitが0）
        string str_curt_exp = string.Format("あと {0:D} EXP", exp_limit - experience);
        curtExpLabel.text = exp_limit > 0 ? str_curt_exp : "最大";

        stm_max = 10 + rank;

        stmView.fillAmount = (stamina * 1.0f) / stm_max;
        string str_stm = string.Format("{0:D}/{1:D}", stamina, stm_max);
        stmCurrent.text = str_stm;
        isStmMax = false;

        // A full stamina bar shows no countdown, and the rest of the method is skipped.
        if (stm_max <= stamina)
        {
            stmCountLabel.text = "";
            isStmMax = true;
            return;
        }

        int mm = recoveryTime / 60;
        int ss = recoveryTime % 60;

        string timeString = string.Format("{0:00}:{1:00}", mm, ss);
        stmCountLabel.text = timeString;
    }

    public void updateUserName(string name)
    {
        this.userName = name;
        nameLabel.text = name;
        // Written with PlayerPrefs directly, under the same key InitUserStatusView reads through
        // SaveDataManager.
        PlayerPrefs.SetString("ARMSaveKeyMailFromUserNickName", name);
    }

    /// <summary>
    /// ランクアップ
    /// </summary>
    private void RankUp()
    {
        this.rank = this.rank + 1;
        string str_rank = string.Format("ランク {0:d}", rank);
        rankLabel.text = str_rank;

        // The label appears at once, rises to y 40 over 0.5 s, and iTween then calls
        // EffectsLabelFadeOut on this object with the label as argument.
        TweenAlpha.Begin(rankUpeffectsLabel.gameObject, 0.0f, 1.0f);
        iTween.MoveTo(rankUpeffectsLabel.gameObject, iTween.Hash("y", EFFECT_MOVE_Y_UP, "islocal", true, "time", 0.5f, "oncompleteparams", rankUpeffectsLabel.gameObject, "oncomplete", "EffectsLabelFadeOut", "oncompletetarget", gameObject));
        TweenColor.Begin(rankUpeffectsLabel.gameObject, 0.5f, ExpViewColor);

        this.stm_max = 10 + rank;

        // stm_max has just grown, and the oversized amount is clamped to it, so a rank-up leaves
        // stamina full.
        AddStamina(FULL_RECOVERY);

        // ランクUPで使用出来るスキル
        List<bool> SkillIsOpenArray = SaveDataManager.LoadListValueWithKey<bool>("JFJFJu73");
        // Ranks 10 to 60 in steps of 10 open skill slots 8 to 13; the stored list needs at least
        // 14 entries by rank 60, or the index throws.
        switch (rank)
        {
            case 10:
                SkillIsOpenArray[8] = true;
                break;
            case 20:
                SkillIsOpenArray[9] = true;
                break;
            case 30:
                SkillIsOpenArray[10] = true;
                break;
            case 40:
                SkillIsOpenArray[11] = true;
                break;
            case 50:
                SkillIsOpenArray[12] = true;
                break;
            case 60:
                SkillIsOpenArray[13] = true;
                break;
        }
        SaveDataManager.SaveListValueWithKey<bool>("JFJFJu73", SkillIsOpenArray);
        // クリーン（メモリから開放する）
        SkillIsOpenArray.Clear();
    }

    /// <summary>
    /// 画面に映ってるプラスの値をフェードアウトさせる。
    /// </summary>
    /// <param name='label'>
    /// Label.
    /// </param>

    public void EffectsLabelFadeOut(GameObject label)
    {
        TweenAlpha.Begin(label, 0.5f, 0.0f);
        // The label's object name picks its resting height, so renaming that object in the scene
        // makes it return to Y_VALUE instead.
        if (label.name == "rankUpEffectsLabel")
        {
            // The 0.5 s delay matches the fade, so the label jumps back only once it is invisible.
            iTween.MoveTo(label.gameObject, iTween.Hash("y", Y_VALUE_RANK_UP, "islocal", true, "time", MOVE_TIME_RANK_UP, "delay", 0.5f));
        }
        else
        {
            iTween.MoveTo(label.gameObject, iTween.Hash("y", Y_VALUE, "islocal", true, "time", MOVE_TIME, "delay", 0.5f));
        }
    }

    /// <summary>
    /// ユーザのジュエルを変更
    /// </summary>
    /// <param name='jewel'>
    /// Jewel.
    /// </param>
    /// <param name='isCons'>
    /// Is cons.
    /// </param>
    public bool AddJewel(int jewel, bool isCons = false)
    {
        // Jewelを消費する
        if (isCons)
        {
            // Spending more than is held returns false with nothing changed, saved or animated;
            // for example holding 5 and spending 8.
            if (this.jewel < jewel)
            {
                return false;
            }
            this.jewel -= jewel;
        }
        else
        {
            this.jewel += jewel;
        }
        SaveDataManager.SaveIntValueWithKey("userJewel", this.jewel);
        jewelLabel.text = "" + this.jewel;
        TweenAlpha.Begin(jeweleffectsLabel.gameObject, 0.0f, 1.0f);
        iTween.MoveTo(jeweleffectsLabel.gameObject, iTween.Hash("y", EFFECT_MOVE_Y_UP, "islocal", true, "time", 0.5f, "oncompleteparams", jeweleffectsLabel.gameObject, "oncomplete", "EffectsLabelFadeOut", "oncompletetarget", gameObject));

        // Spending shows "-N" in StmViewColor, earning shows "+N" in ExpViewColor.
        if (isCons)
        {
            jeweleffectsLabel.text = "-" + jewel;
            TweenColor.Begin(jeweleffectsLabel.gameObject, 0.5f, StmViewColor);
        }
        else
        {
            jeweleffectsLabel.text = "+" + jewel;
            TweenColor.Begin(jeweleffectsLabel.gameObject, 0.5f, ExpViewColor);
        }
        return true;
    }
    public bool AddGold(int gold, bool isCons = false)
    {
        if (isCons)
        {
            if (this.gold < gold)
            {
                return false;
            }
            this.gold -= gold;
        }
        else
        {
            this.gold += gold;
        }
        SaveDataManager.SaveIntValueWithKey("userGold", this.gold);
        // Unlike AddJewel, gold changes are also flushed to disk at once.
        PlayerPrefs.Save();
        goldLabel.text = "" + this.gold;
        TweenAlpha.Begin(goldeffectsLabel.gameObject, 0.0f, 1.0f);
        iTween.MoveTo(goldeffectsLabel.gameObject, iTween.Hash("y", EFFECT_MOVE_Y_UP, "islocal", true, "time", 0.5f, "oncompleteparams", goldeffectsLabel.gameObject, "oncomplete", "EffectsLabelFadeOut", "oncompletetarget", gameObject));

        if (isCons)
        {
            goldeffectsLabel.text = "-" + gold;
            TweenColor.Begin(goldeffectsLabel.gameObject, 0.5f, StmViewColor);
        }
        else
        {
            goldeffectsLabel.text = "+" + gold;
            TweenColor.Begin(goldeffectsLabel.gameObject, 0.5f, ExpViewColor);
        }
        return true;
    }

    /// <summary>
    /// EXPの加算
    /// </summary>
    /// <param name='exp'>
    /// Exp.
    /// </param>
    public void AddExp(int exp)
    {
        Debug.Log("AddExp " + exp);
        // Limits are taken from experience before the addition, so they describe the rank the
        // player is in now.
        exp_limit = GetExpLimit();
        exp_before = GetBeforeExpLimit();
        experience += exp;

        if (exp_limit > 0)
        {
            // Non-negative when the gain reaches the next threshold; the value is the experience
            // carried over into the next rank.
            int new_exp = experience - exp_limit;
            float diff_value_per = (experience * 1.0f - exp_before) / (exp_limit * 1.0f - exp_before);
            // ゲージを加算
            iTween.ValueTo(expView.gameObject, iTween.Hash(
                "from", expView.fillAmount,
                "to", diff_value_per,
                "time", 1.0f,
                "onupdatetarget", gameObject,
                "onupdate", "ExpUpdateHandler",
                "easetype", iTween.EaseType.easeInOutCubic));

            // Experience is capped at the threshold, rank rises, and the overflow is added again
            // for the new rank, repeating for several rank-ups. With thresholds 100 and 250,
            // experience 90 and a gain of 30: the first call caps at 100 and ranks up, the second
            // call finds limit 250, reaches 120 and shows 130 still needed.
            if (new_exp >= 0)
            {
                // ランクアップ
                experience = exp_limit;
                expView.fillAmount = 0;
                RankUp();
                AddExp(new_exp);
                expView.fillAmount = 0;
                return;
            }
            else
            {
                // ランクアップしない場合
                int need_exp = exp_limit - experience;
                if (need_exp < 0)
                {
                    need_exp = 0;
                }
                string str_curt_exp = string.Format("あと {0:D} EXP", need_exp);
                // 必要 EXP の表示
                curtExpLabel.text = str_curt_exp;
            }
        }
        else
        {
            // At the last rank experience still accumulates and is saved, but no rank-up occurs.
            curtExpLabel.text = "最大";
        }
        // Reached only by a call that did not rank up, so after a chain of rank-ups the innermost
        // call saves the final total.
        SaveDataManager.SaveIntValueWithKey("userExp", experience);
    }

    /// <summary>
    /// Exps the update handler.
    /// </summary>
    /// <param name='value'>
    /// Value.
    /// </param>
    void ExpUpdateHandler(float value)
    {
        expView.fillAmount = value;
    }

    public void AddStamina(int stm)
    {
        // Loads saved state and stm_max first when this is called before Start.
        if (!isInitUserStatusView)
        {
            this.InitUserStatusView();
        }

        Debug.Log("this.stm_max " + this.stm_max);
        Debug.Log("this.stamina " + this.stamina);

        // Any amount that reaches the cap sets stamina to exactly stm_max.
        if (stm_max <= stm + stamina)
        {
            stamina = stm_max;
        }
        else
        {
            // Below the cap the sum starts from the stored stamina, not the field, so a field
            // value that was never saved is replaced here.
            this.stamina = SaveDataManager.LoadIntValueWithKey("Gue7dBemkr");
            stamina = stm + stamina;
        }
        string str_stm = string.Format("{0:D}/{1:D}", stamina, stm_max);
        stmCurrent.text = str_stm;
        SaveDataManager.SaveIntValueWithKey("Gue7dBemkr", stamina);

        float per = (stamina * 1.0f) / stm_max;
        iTween.ValueTo(stmView.gameObject, iTween.Hash(
            "from", stmView.fillAmount,
            "to", per,
            "time", 0.15f,
            "onupdatetarget", gameObject,
            "onupdate", "StaminaUpdateHandler"));

        // At the cap the countdown stops and recoveryTime is reset, so the next countdown starts
        // full once stamina is spent; below it the timer runs.
        if (stm_max <= stamina)
        {
            isStmTimer = false;
            isStmMax = true;
            stmCountLabel.text = "";
            recoveryTime = RECOVERY_TIME;
        }
        else
        {
            isStmTimer = true;
        }
    }

    private void StaminaUpdateHandler(float value)
    {
        stmView.fillAmount = value;
    }
    /// <summary>
    /// Gets the user rank.
    /// </summary>
    /// <returns>
    /// The user rank.
    /// </returns>
    private int GetUserRank()
    {
        // Rank is the 1-based index of the first threshold above experience: with thresholds 100
        // and 250 and experience 130 the answer is 2; past every threshold it is 100.
        List<int> exptable = PlistParser.ParseExpTable();
        for (int i = 0; i < exptable.Count; i++)
        {

            int threshold = exptable[i];
            if (experience < threshold)
            {
                return i + 1;
            }
        }
        return 100;
    }

    // クライアントの保持するユーザデータを KiiCloud の仕様に更新する
    public void SendUserData()
    {
        // Only gold, jewels, experience and stamina are copied; name and rank are not.
        ARMUserManager.kiiUserData["userGold"] = gold;
        ARMUserManager.kiiUserData["userJewel"] = jewel;
        ARMUserManager.kiiUserData["userExp"] = experience;
        ARMUserManager.kiiUserData["userStamina"] = stamina;
        //もしCloud上より最新のクリアデータがあったら上書きする
        ARMUserManager.UpdateUserCloudDataIfNeeded();
    }

    /// <summary>
    /// 次の経験値の上限を返す
    /// </summary>
    /// <returns>
    /// The exp limit.
    /// </returns>
    private int GetExpLimit()
    {
        // First threshold strictly above experience; 0 once experience reaches the last one, which
        // callers treat as the top rank.
        List<int> exptable = PlistParser.ParseExpTable();
        for (int i = 0; i < exptable.Count; i++)
        {
            if (exptable[i] > experience)
            {
                return exptable[i];
            }
        }
        return 0;
    }

    /// <summary>
    /// 前のランクの経験値制限
    /// </summary>
    /// <returns>
    /// The before exp limit.
    /// </returns>
    private float GetBeforeExpLimit()
    {
        // Threshold just before the next one, as a float for the bar division; 0 while still below
        // the first threshold or past the last.
        List<int> exptable = PlistParser.ParseExpTable();
        for (int i = 0; i < exptable.Count; i++)
        {
            int threshold = exptable[i];
            if (threshold > experience)
            {
                if (i == 0)
                {
                    break;
                }
                threshold = exptable[i - 1];
                return threshold;
            }
        }
        return 0;
    }

    private void HideStatusView(float delayTime = TWEEN_ALPHA_WAIT_NORMAL)
    {
        this.Hidden(delayTime);
    }

    // メニューを非表示
    public void Hidden(float delayTime = TWEEN_ALPHA_WAIT_NORMAL)
    {
        // The argument is the fade duration: non-zero fades Frame to transparent but leaves it
        // active, zero deactivates it at once.
        if (delayTime != 0f)
        {
            Debug.Log("delayTime" + delayTime);
            TweenAlpha.Begin(this.Frame, delayTime, 0f);
        }
        else
        {
            this.Frame.SetActive(false);
        }

    }

    private void ShowStatusView(float delayTime = TWEEN_ALPHA_WAIT_NORMAL)
    {
        this.Show(delayTime);
    }

    // メニューを表示
    public void Show(float delayTime = TWEEN_ALPHA_WAIT_NORMAL)
    {
        // Frame is activated before fading so it is visible while it fades to 0.7 alpha.
        this.Frame.SetActive(true);
        TweenAlpha.Begin(this.Frame, delayTime, 0.7f);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // The timestamp and remaining countdown are stored so that StaminaRecoveryKeyDate can
            // credit the time spent away on resume.
            DateTime time = DateTime.Now;

            // 保存
            SaveDataManager.SaveStringValueWithKey("quT8g2mdMN", time.ToString());
            SaveDataManager.SaveIntValueWithKey("Lo0D4Q3jM0v", this.recoveryTime);
        }
        else
        {
            // スタミナ回復キー用の時間
            StaminaRecoveryKeyDate();
        }
    }

    /// <summary>
    /// スタミナ回復時間を時間を格納。
    /// </summary>
    private void StaminaRecoveryKeyDate()
    {
        // A saved countdown replaces the in-memory one before the elapsed time is applied to it.
        if (PlayerPrefs.HasKey("Lo0D4Q3jM0v"))
        {
            // スタミナ回復時間を使う
            recoveryTime = SaveDataManager.LoadIntValueWithKey("Lo0D4Q3jM0v");
        }

        // 現在時間が保存されている場合
        if (PlayerPrefs.HasKey("quT8g2mdMN"))
        {
            // 保存した時間を文字列で取得
            timestring = SaveDataManager.LoadStringValueWithKey("quT8g2mdMN");
            // 保存した値は消す
            SaveDataManager.SaveStringValueWithKey("quT8g2mdMN", "");
        }

        if (timestring == null || (string.Empty.Equals(timestring)))
        {
            return;
        }


        DateTime backgroundTime;
        // ToString and Parse both use the current culture, so the saved text parses back as long
        // as that culture is unchanged.
        backgroundTime = DateTime.Parse(timestring);

        // 現在時刻を取得し、現在の時刻と、保持しておいた日時の相違をはか

        TimeSpan span = System.DateTime.Now - backgroundTime;
        // Seconds since the app was paused or quit. If the device clock was moved back, this is
        // negative, and nothing is added.
        time = (int)span.TotalSeconds;
        Debug.Log("経過時間を秒で取得 " + time);

        //時間差が0以下の場合はそのまま
        if (time <= 0)
        {
            return;
        }

        // Being away longer than a full refill from empty needs fills stamina; with stm_max 12
        // that is 12 * 300 = 3600 seconds.
        double maxsec = stm_max * RECOVERY_TIME;
        if (maxsec < time)
        {
            // スタミナを最大に
            AddStamina(FULL_RECOVERY);
            stmCountLabel.text = "";
            return;
        }
        // Whole periods become points and the rest is taken off the countdown, wrapping once for
        // one more point. With recoveryTime 100 and 750 s away: add = 2, recoveryTime = 100 - 150
        // = -50, wrapped to 250, add becomes 3.
        int add = time / RECOVERY_TIME;
        recoveryTime = recoveryTime - (time - add * RECOVERY_TIME);
        if (recoveryTime < 0)
        {
            recoveryTime = recoveryTime + RECOVERY_TIME;
            add++;
        }

        if (add == 0)
        {
            return;
        }

        // Reloaded so AddStamina adds the points to the stored value.
        stamina = SaveDataManager.LoadIntValueWithKey("Gue7dBemkr");
        Debug.Log("USVバックグランドからスタミナADD " + add);
        AddStamina(add);
    }

    void OnApplicationQuit()
    {
        // Saves the same timestamp and countdown as a pause, so the next start credits the time
        // the app was closed.
        DateTime time = DateTime.Now;

        // 保存
        SaveDataManager.SaveStringValueWithKey("quT8g2mdMN", time.ToString());
        SaveDataManager.SaveIntValueWithKey("Lo0D4Q3jM0v", this.recoveryTime);
    }

    void OnDestroy()
    {
        // Stores only the countdown, not a timestamp, so time after destruction is credited only
        // if a pause or quit also saved the time.
        SaveDataManager.SaveIntValueWithKey("Lo0D4Q3jM0v", recoveryTime);
    }
}
