/*
 * Fills the mission settings panel on the preparation screen: character portrait and name,
 * description, saved points, rank and ranking score. Init draws all of it once. The difficulty tab
 * handlers tell the scene manager about the new tab, then redraw only the points, rank and
 * difficulty labels through ShowRank. The manager reference comes from a scene lookup in Start, so
 * the tab handlers depend on Start having run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MpsMissionConfigLayer : MonoBehaviour {

    private MissionPreparationSceneManager manager;

    // キャラクターのスプライト
    public UI2DSprite CharaSprite;

    public Sprite Kyou;
    public Sprite Naru;
    public Sprite Pina;
    public Sprite Pres;
    public Sprite Sakichi;
    public Sprite Take;

    // キャラクターの名前
    public UILabel CharaNameLabel;
    // 能力値
    public UILabel ValueLabel;
    // ヘッドフォンボタン
    public UI2DSprite EquipButton;
    // ポイント
    public UILabel PointLabel;
    // ランク
    public UILabel RankLabel;
    // 難易度
    public UILabel DifLabel;
    public UILabel RankingScoreLabel;

    // キャラクター解説
    public UILabel CharaDescLabel;

    /// <summary>
    /// The character whose saved points and ranking score are shown; Init sets it and ShowRank
    /// reads it.
    /// </summary>
    private Prefix.Chara charaSelected;
    public GameObject LayerUI;
    public GameObject LayerLabel;
    public GameObject LayerButton;

    // Use this for initialization
    void Start()
    {
        manager = (MissionPreparationSceneManager)FindObjectOfType(typeof(MissionPreparationSceneManager));
   }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(Prefix.Chara charaName, Prefix.Chara charaSelected, Prefix.Difficulty difficulty)
    {
        // The portrait and name follow charaName, while the rank labels and ranking score use
        // charaSelected, so the two parameters can name different characters.
        this.charaSelected = charaSelected;
        switch (charaName)
        {
            // サキチ
            case Prefix.Chara.SAKICHI:
                this.CharaSprite.sprite2D = this.Sakichi;
                this.CharaNameLabel.text = "サキチ";
                break;
            // ピナ
            case Prefix.Chara.PINA:
                this.CharaSprite.sprite2D = this.Pina;
                this.CharaNameLabel.text = "ピナ";
                break;
            // キョウ
            case Prefix.Chara.KYOU:
                this.CharaSprite.sprite2D = this.Kyou;
                this.CharaNameLabel.text = "キョウ";
                break;
            // タケ
            case Prefix.Chara.TAKE:
                this.CharaSprite.sprite2D = this.Take;
                this.CharaNameLabel.text = "タケ";
                break;
            // 社長
            case Prefix.Chara.PRES:
                this.CharaSprite.sprite2D = this.Pres;
                this.CharaNameLabel.text = "社長";
                break;
            // ナル
            case Prefix.Chara.NARU:
                this.CharaSprite.sprite2D = this.Naru;
                this.CharaNameLabel.text = "ナル";
                break;
        }
        ShowRank(difficulty);
        // The description comes from a glossary entry. It is keyed by the string saved under the
        // same key that MissionStart uses to build the voice clip name.
        Dictionary<string, string> gloss = PlistParser.ParseGlossary (SaveDataManager.LoadStringValueWithKey("PPo9f77sDos"));
        CharaDescLabel.text = gloss["detail"];
        
        Hashtable ht = ARMRankingManager.GetMyScore ((int)charaSelected, (int)difficulty);
        // The ranking score is read from the returned table, parsed as an int and zero-padded to
        // seven digits, so 1234 shows as 0001234.
        int st = int.Parse (ht ["ARMSaveKeyRankingScore"].ToString ());

        RankingScoreLabel.text = string.Format ("{0:D7}", st);
    }

    private void ShowRank(Prefix.Difficulty dif)
    {
        // Each save key is a fixed prefix for the difficulty followed by the character's enum
        // value; for example, enum value 2 on Easy reads the points key ending in 2.
        int charaNum = (int)charaSelected;
        string dsKey = string.Empty;
        string rsKey = string.Empty;
        switch (dif)
        {
            case Prefix.Difficulty.kDifficultyEasy:
                DifLabel.text = "イージー";
                dsKey = "dRt7F7Wff33" + charaNum;
                rsKey = "j93us8gfdaG" + charaNum;
                break;
            case Prefix.Difficulty.kDifficultyNormal:
                DifLabel.text =  "ノーマル";
                dsKey = "oogjge8osd9" + charaNum;
                rsKey = "mvidUE8vd6G" + charaNum;
                break;
            case Prefix.Difficulty.kDifficultyHard:
                DifLabel.text = "ハード";
                dsKey = "9sdpyu93oes" + charaNum;
                rsKey = "IUgvhY7Dgqe" + charaNum;
                break;
        }

        // Points are zero-padded to seven digits, like the ranking score; the rank is shown as the
        // stored string.
        PointLabel.text = SaveDataManager.LoadIntValueWithKey(dsKey).ToString("D7");
        RankLabel.text = SaveDataManager.LoadStringValueWithKey(rsKey);
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// ミッション画面から難易度のタブを変更した時
    /// </summary>
    public void SetDifficultyEasy()
    {
        // The manager is updated first, then this panel's difficulty labels. The portrait and
        // ranking score keep the values drawn in Init.
        manager.SelectedDifficulty(Prefix.Difficulty.kDifficultyEasy);
        ShowRank(Prefix.Difficulty.kDifficultyEasy);
    }

    public void SetDifficultyNormal()
    {
        manager.SelectedDifficulty(Prefix.Difficulty.kDifficultyNormal);
        ShowRank(Prefix.Difficulty.kDifficultyNormal);
    }

    public void SetDifficultyHard()
    {
        manager.SelectedDifficulty(Prefix.Difficulty.kDifficultyHard);
        ShowRank(Prefix.Difficulty.kDifficultyHard);
    }

    public void HideUI(){
        LayerUI.SetActive(false);
        LayerLabel.SetActive(false);
        LayerButton.SetActive(false);
    }

}
