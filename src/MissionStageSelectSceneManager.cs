/*
 * Runs the mission stage-select screen: three difficulty nodes, a start button with a stamina
 * check, and the launch into the play scene. Start ranks each node for the chosen character and
 * selects Easy. The tap handlers all go through one selection method, which cross-fades the
 * backgrounds and records the choice in selectedIndex. The start button reads selectedIndex,
 * confirms through alert dialogs, deducts stamina and starts MissionStart. That coroutine plays a
 * voice clip and a blackout, then copies the static selections into MissionPlaySceneManager and
 * loads that scene.
 */
using UnityEngine;
using System.Collections;

public class MissionStageSelectSceneManager : MonoBehaviour {

    // キャラクタ画像
    public Sprite[] CharaSps;

    // インスタンス
    public MissionStageNode NodeEasy;
    public MissionStageNode NodeNormal;
    public MissionStageNode NodeHard;
    public GameObject BackGroundNodeEasy;
    public GameObject BackGroundNodeNormal;
    public GameObject BackGroundNodeHard;
    /// <summary>
    /// The large background that is currently faded in; the next selection fades it out before
    /// replacing it. It is null until the first selection.
    /// </summary>
    private GameObject beforeBG;
    public GameObject BackGroundEasy;
    public GameObject BackGroundNormal;
    public GameObject BackGroundHurd;
    public AlertViewControler alert;
    public UserStatusView usv;
    public GameObject ShadePanel;
    public GameObject CharaSprite;
    public GameObject BlackOutTop;
    public GameObject BlackOutBottom;

    // 選択したキャラ
    public static Prefix.Chara CharaSelected = Prefix.Chara.PINA;
    public static int EquipSelected = 1;

    // 選択したステージ
    private Prefix.Difficulty selectedIndex = Prefix.Difficulty.kDifficultyNormal;

    // Use this for initialization
	void Start () {
        NodeEasy.SetRank(Prefix.Difficulty.kDifficultyEasy, (int)CharaSelected);
        NodeNormal.SetRank(Prefix.Difficulty.kDifficultyNormal, (int)CharaSelected);
        NodeHard.SetRank(Prefix.Difficulty.kDifficultyHard, (int)CharaSelected);
        SelectedStageWithTapSprite(Prefix.Difficulty.kDifficultyEasy, false);
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SelectedStageWithTapSpriteEasy()
    {
        SelectedStageWithTapSprite(Prefix.Difficulty.kDifficultyEasy);
    }
    public void SelectedStageWithTapSpriteNormal()
    {
        SelectedStageWithTapSprite(Prefix.Difficulty.kDifficultyNormal);
    }
    public void SelectedStageWithTapSpriteHard()
    {
        SelectedStageWithTapSprite(Prefix.Difficulty.kDifficultyHard);
    }

    // タップしたステージを選択する
    private void SelectedStageWithTapSprite(Prefix.Difficulty difficulty, bool isSE = true)
    {
        Debug.Log("selectedIndex " + selectedIndex);
        Debug.Log ("difficulty " + difficulty);

        // もし選択されたのが同じIndexの場合は処理をしない
        if (selectedIndex == difficulty) {
            return;
        }

        selectedIndex = difficulty;
        if (isSE) {
            MusicManager.playOneShot ("Sounds/SE/SE_02", 0f, 0f);
        }

        // 中途経過の選択を消す処理
        if (beforeBG != null) {
            TweenAlpha.Begin(beforeBG, 0.25f, 0f);
        }

        // The fade-out above targets the old background before beforeBG is reassigned. All three
        // node highlights are reset to 0 so that only the new one ends up visible.
        BackGroundNodeEasy.GetComponent<UI2DSprite>().alpha = 0;
        BackGroundNodeNormal.GetComponent<UI2DSprite>().alpha = 0;
        BackGroundNodeHard.GetComponent<UI2DSprite>().alpha = 0;

        // 選択された場合の判別処理
        if (difficulty == Prefix.Difficulty.kDifficultyEasy)
        {
            NodeEasy.SnowNode();
            NodeNormal.CloseNode();
            NodeHard.CloseNode();
            
        }
        else if (difficulty == Prefix.Difficulty.kDifficultyNormal)
        {
            NodeEasy.CloseNode();
            NodeNormal.SnowNode();
            NodeHard.CloseNode();
        }
        else
        {
            // Any value other than Easy or Normal lands here and is treated as Hard.
            NodeEasy.CloseNode();
            NodeNormal.CloseNode();
            NodeHard.SnowNode();
        }

        if (difficulty == Prefix.Difficulty.kDifficultyEasy)
        {
            BackGroundNodeEasy.GetComponent<UI2DSprite>().alpha = 1;
            beforeBG = BackGroundEasy;
        }
        else if (difficulty == Prefix.Difficulty.kDifficultyNormal)
        {
            BackGroundNodeNormal.GetComponent<UI2DSprite>().alpha = 1;
            beforeBG = BackGroundNormal;
        }
        else
        {
            BackGroundNodeHard.GetComponent<UI2DSprite>().alpha = 1;
            beforeBG = BackGroundHurd;
        }

        // Fades the newly chosen background to fully visible over 0.25 seconds, overlapping the
        // fade-out started above.
        TweenAlpha.Begin(beforeBG, 0.25f, 1f);
    }

    /// <summary>
    /// 「ミッション開始」ボタンのタップ処理
    /// </summary>
    public void sendMissionStartBtn()
    {
        Prefix.Difficulty difficulty = selectedIndex;
        MusicManager.playOneShot("Sounds/SE/SE_02", 0f, 0f);

        // Stamina cost per difficulty is Easy 5, Normal 7 and Hard 10; an unlisted difficulty
        // leaves it at 0.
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

        string msg = "";
        if (difficulty == Prefix.Difficulty.kDifficultyEasy) {
            msg = "サキチの高校\nスタミナ消費量:5\n難易度:イージー\n\nミッションを開始しますか？";
        } else if (difficulty == Prefix.Difficulty.kDifficultyHard) {
            msg = "商店街\nスタミナ消費量:10\n難易度:ハード\n\nミッションを開始しますか？";
        } else {
            msg = "地下モール\nスタミナ消費量:7\n難易度:ノーマル\n\nミッションを開始しますか？";
        }

        alert.ShowMultiAlert(msg,new AlertViewControler.OnComplete((success) => {
            // The mission is not started after a refill; the player must press start again.
            if (success && cons > usv.stamina){
                alert.ShowMultiAlert("スタミナが足りません\nジュエルを1個消費してスタミナを全回復しますか？",new AlertViewControler.OnComplete((success2) => {
                    if (success2){
                        // The refill needs at least one jewel. On success it calls AddJewel(1,
                        // true), adds a full stamina recovery and saves through SendUserData, in
                        // that order, then shows a notice.
                        if (usv.jewel >= 1){
                            usv.AddJewel(1,true);
                            usv.AddStamina(UserStatusView.FULL_RECOVERY);
                            usv.SendUserData();
                            alert.ShowSingleAlert("スタミナが全回復しました",null,"確認");
                        }else{
                            alert.ShowMultiAlert("ジュエルが足りません\n復屋でジュエルを購入しますか？",new AlertViewControler.OnComplete((success3) => {
                                if (success3){
                                    ChangeScene.Move("ShopScene");
                                }
                            }),"はい","いいえ");
                        }
                    }
                }),"はい","いいえ");
                return;
            }
            
            if (success){
                // With enough stamina confirmed, the shade panel goes up and the cost is passed to
                // AddStamina as a negative amount. The status view is hidden 2.5 seconds later and
                // the launch coroutine starts.
                ShadePanel.SetActive(true);
                usv.AddStamina(-cons);
                // Invoke finds HiddenUsv by its name string, so renaming that method breaks this
                // call without any compile error.
                Invoke("HiddenUsv", 2.5f);
                StartCoroutine(MissionStart());
            }
        }),"はい","いいえ");
    }

    private void HiddenUsv(){
        usv.Hidden(0.25f);
    }

    private IEnumerator MissionStart()
    {
        Debug.Log("(int)CharaSelected+" + (int)CharaSelected);
        MusicManager.stopImmediate ();
        // CharaSps is indexed by the character's enum value minus one, so an enum value of 1 picks
        // element 0.
        CharaSprite.GetComponent<UI2DSprite>().sprite2D = CharaSps [(int)CharaSelected - 1];
        CharaSprite.GetComponent<TweenAlpha> ().Play ();
        CharaSprite.GetComponent<TweenScale> ().Play ();
        string path = Application.persistentDataPath + "/cv_mis.android.unity3d";

        // The voice clip is loaded from a bundle file in persistentDataPath. Its name is the
        // string saved under the key shown, followed by _sennyu.
        AssetBundle cv_misAsset = AssetBundle.CreateFromFile (path);
        string characterTag = SaveDataManager.LoadStringValueWithKey ("PPo9f77sDos");
        string fileStr = characterTag + "_sennyu";

        AudioClip cp = cv_misAsset.Load (fileStr) as AudioClip;

        MusicManager.playOneShot (cp,0f,0f);

        // Unload(false) releases the bundle but keeps assets already loaded from it, so cp can
        // still be played and its length read below.
        cv_misAsset.Unload (false);

        yield return new WaitForSeconds (cp.length);

        MusicManager.playOneShot ("Sounds/ME/ME_M1",0f,0f);

        // Both blackout panels fade in over 2.5 seconds and slide to the origin over 10 seconds;
        // the 10-second wait below matches the slide.
        TweenAlpha.Begin (BlackOutTop, 2.5f, 1f);
        TweenPosition.Begin (BlackOutTop, 10f, Vector3.zero);

        TweenAlpha.Begin (BlackOutBottom, 2.5f, 1f);
        TweenPosition.Begin (BlackOutBottom, 10f, Vector3.zero);

        yield return new WaitForSeconds (10f);

        // The selections are handed over through static fields before LoadLevel, and tutorial mode
        // is switched off on this path.
        MissionPlaySceneManager.Difficulty = selectedIndex;
        MissionPlaySceneManager.EquipSelected = EquipSelected;
        MissionPlaySceneManager.CharaSelected = CharaSelected;
        MissionPlaySceneManager.isStartTutorial = false;
        Application.LoadLevel("MissionPlayScene");
    }

}
