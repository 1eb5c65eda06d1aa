/*
 * Runs the headphone equipment list on the mission preparation screen. Init shows the character's
 * face, applies the starting item through its SetEquipN method and paints each slot as disabled,
 * selected or plain from saved unlock flags. For a locked item, SetEquipN shows the unlock
 * condition. For an unlocked one, it fills the side view, name and description and calls
 * EquipChange. EquipChange moves the highlight and check mark, and enables the decision button
 * only when the choice differs from the item Init started with. Equipping hands the choice to the
 * scene manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class MpsEquipListLayer : MonoBehaviour {

    private MissionPreparationSceneManager manager;
    /// <summary>
    /// The name of the last unlocked item shown by a SetEquipN method. It stays empty until one
    /// runs, and Equipping passes it on.
    /// </summary>
    private string equipName = string.Empty;

    // 顔
    public UI2DSprite Face;
    // ヘッドフォン
    public UI2DSprite HeadPhone;
    public UILabel EquipLabel;
    public UILabel EquipDiscLabel;
    public UI2DSprite EquipDecisionBtn;

    /// <summary>
    /// The item equipped when Init ran; EquipChange compares against it to decide whether the
    /// decision button is enabled.
    /// </summary>
    private int BeforeSelected;
    private int equipSelected;

    // 顔のアイコン
    public Sprite KyouFace;      // キョウ
    public Sprite NaruFace;      // ナル
    public Sprite PinaFace;      // ピナ
    public Sprite PresFace;      // 社長
    public Sprite SakichiFace;   // サキチ
    public Sprite TakeFace;      // タケ

    /// <summary>
    /// Slot sprites in item order: element k is item k+1, matching the image file numbers and the
    /// unlock flags.
    /// </summary>
    public UI2DSprite[] HeadPhones;

    public GameObject EquipCheck;         // チェック

    /// <summary>
    /// Unlock flags in item order, loaded in Init. SetEquipN and EquipChange index into it.
    /// </summary>
    private List<bool> unlocked;                                    // 開放されたかどうか

    public AlertViewControler alert;

    // Use this for initialization
    void Start()
    {
        manager = (MissionPreparationSceneManager)FindObjectOfType(typeof(MissionPreparationSceneManager));
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(Prefix.Chara charaName, int equip)
    {
        // Both start at the current item, so the SetEquipN call below reaches EquipChange with an
        // equal index and returns there, leaving the decision button disabled.
        BeforeSelected = equip;
        equipSelected = equip;                              // 装備

        // 更新ボタンは使えなくする
        EquipDecisionBtn.GetComponent<UIButton>().isEnabled = false;

        // 顔の画像を切り替え
        switch (charaName)
        {
            // サキチ
            case Prefix.Chara.SAKICHI:
                Face.sprite2D = SakichiFace;
                break;
            // ピナ
            case Prefix.Chara.PINA:
                Face.sprite2D = PinaFace;
                break;
            // キョウ
            case Prefix.Chara.KYOU:
                Face.sprite2D = KyouFace;
                break;
            // タケ
            case Prefix.Chara.TAKE:
                Face.sprite2D = TakeFace;
                break;
            // 社長
            case Prefix.Chara.PRES:
                Face.sprite2D = PresFace;
                break;
            // ナル
            case Prefix.Chara.NARU:
                Face.sprite2D = NaruFace;
                break;
        }

        // 装備を切り替える
        string str = "SetEquip" + equip;
        Invoke (str, 0f);
        
        Debug.Log("equip"+equip);
        // i is the 1-based item number, while x only counts iterations. Example: equip 3 with
        // flags true, true, true, false gives the detail sprite for items 1 and 2, the selected
        // sprite plus the check mark for item 3, and the disabled sprite for item 4.
        int i = 1;
        unlocked = SaveDataManager.LoadListValueWithKey<bool> ("kGI9dhha");
        for (int x = 0; x < unlocked.Count; ++x)
        {
            if (unlocked[i - 1] == false)
            {
                Sprite img = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem" + i + "_disabled");
                HeadPhones[i - 1].sprite2D = img;
            }
            else
            {
                if (equip == i)
                {
                    Debug.Log ("選択中のは"+i);
                    Sprite img = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem" + i + "_selected");
                    HeadPhones[i - 1].sprite2D = img;
                    // The check mark is moved under the selected slot and placed at offset (33,
                    // -33) within it.
                    EquipCheck.transform.parent = HeadPhones[i - 1].transform;
                    EquipCheck.transform.localPosition = new Vector3(33, -33f, 0f);
                }
                else
                {
                    Sprite img = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem" + i + "_detail");
                    HeadPhones[i - 1].sprite2D = img;
                }
            }
            i++;
        }
    }

    /// <summary>
    /// 決定ボタンのタップ処理
    /// </summary>
    public void Equipping()
    {
        // Passes the highlighted item number and its name to the manager.
        MusicManager.playOneShot("Sounds/SE/SE_02", 0f, 0f);
        manager.Equipping(equipSelected, equipName);
    }

    /// <summary>
    /// index is zero-based, one less than the item number that SetEquipN checked.
    /// </summary>
    private void ShowEquipAlert(int index)
    {
        Debug.Log("index"+index);
        List<Dictionary<string, string>> equipingList = PlistParser.ParseRewards("headphone");
        int itemCount = 0;
        switch(index)
        {
        // Index 7, the eighth item, reads its progress from its own key instead of the numbered
        // key used for the others.
        case 7:
            itemCount = SaveDataManager.LoadIntValueWithKey("zAt3ge7g");
            break;
        default:
            itemCount = SaveDataManager.LoadIntValueWithKey("Lkg9GU83GH" + index);
            break;
        }

        // Required points minus the player's saved progress. Example: 10 points with progress 4
        // gives 6, shown as the remaining count; at 0 or below, only the condition text is shown.
        int difnum = int.Parse(equipingList[index]["point"]) - itemCount;

        string value = equipingList[index]["reward"];
        string desc = equipingList[index]["desc"];

        string message = string.Empty;
        if (difnum > 0)
        {
            message = value + "\n\n解除条件\nあと" + difnum + "回" + desc;
        }
        else
        {
            message = value + "\n\n解除条件\n" + desc;
        }
        alert.ShowSingleAlert(message,null,"確認");
    }

    /// <summary>
    /// Takes a 1-based item number. The tap sound plays even when the item is already selected.
    /// </summary>
    private void EquipChange(int index)
    {
        Debug.Log(equipSelected + "==" + index);
        MusicManager.playOneShot("Sounds/SE/SE_02", 0f, 0f);
        // 同じ場合はスルー
        if (equipSelected == index)
        {
            return;
        }

        equipSelected = index;

        // Only the new choice and the unlocked slots are repainted; locked slots keep the disabled
        // sprite set in Init.
        for (int i = 0; i < HeadPhones.Length; ++i)
        {
            if (i == index - 1)
            {
                Sprite img = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem" + (i + 1) + "_selected");
                HeadPhones[i].sprite2D = img;
                EquipCheck.transform.parent = HeadPhones[i].transform;
                EquipCheck.transform.localPosition = new Vector3(33f,-33f,0f);
            }
            else
            {
                if (unlocked[i] == true)
                {
                    Sprite img = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem" + (i + 1) + "_detail");
                    HeadPhones[i].sprite2D = img;
                }
            }
        }
        // Going back to the item Init started with disables the button again; any other item
        // re-enables it and resets its tint to white.
        if (BeforeSelected == index)
        {
            Debug.Log("のｎあくてぃぶ");
            EquipDecisionBtn.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
    Debug.Log("あくてぃぶ");
            EquipDecisionBtn.GetComponent<UIWidget>().color = Color.white;
            EquipDecisionBtn.GetComponent<UIButton>().isEnabled = true;
        }
    }

#region ヘッドフォン設定

    /// <summary>
    /// Each SetEquipN follows this pattern. A locked item shows its unlock condition at index N-1
    /// and returns without changing the selection. An unlocked one fills the side view, name and
    /// description, then calls EquipChange(N).
    /// </summary>
    public void SetEquip1()
    {
        int i = 1;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem1_sideView");
        EquipLabel.text = equipName = "ヘッドフォン";
        EquipDiscLabel.text = "タケが近くの家電量販店で購入した何の変哲も無いヘッドホン";
        EquipChange(1);
    }

    public void SetEquip2()
    {
        int i = 2;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem2_sideView");
        EquipLabel.text = equipName = "イーチカス";
        EquipDiscLabel.text = "赤の蝶の効果で得られる得点が増加するヘッドホン";
        EquipChange(2);
    }

    public void SetEquip3()
    {
        int i = 3;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem3_sideView");
        EquipLabel.text = equipName = "アニップ";
        EquipDiscLabel.text = "蛾の鱗粉を素早く払えるヘッドホン";
        EquipChange(3);
    }
    
    public void SetEquip4()
    {
        int i = 4;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem4_sideView");
        EquipLabel.text = equipName = "ウォーク";
        EquipDiscLabel.text = "蝶のシャボンを一発で破壊できるヘッドホン";
        EquipChange(4);
    }
    
    public void SetEquip5()
    {
        int i = 5;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem5_sideView");
        EquipLabel.text = equipName = "エカット";
        EquipDiscLabel.text = "蝶の上昇するスピードが少し落ちるヘッドホン";
        EquipChange(5);
    }
    
    public void SetEquip6()
    {
        int i = 6;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem6_sideView");
        EquipLabel.text = equipName = "オーカイス";
        EquipDiscLabel.text = "チャンスタイムが少し長くなるヘッドホン";
        EquipChange(6);
    }
    
    public void SetEquip7()
    {
        int i = 7;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem7_sideView");
        EquipLabel.text = equipName = "ウラヌ";
        EquipDiscLabel.text = "チャンスゲージの上昇率が増加するヘッドホン";
        EquipChange(7);
    }
    
    public void SetEquip8()
    {
        int i = 8;
        if (unlocked[i-1] == false){
            ShowEquipAlert(i-1);
            return;
        }
        HeadPhone.sprite2D = Resources.Load<Sprite>("Images/Mission/pre/equipItem/equipItem8_sideView");
        EquipLabel.text = equipName = "アトカッタ";
        EquipDiscLabel.text = "潜入時間が5秒増加するヘッドホン";
        EquipChange(8);
    }

#endregion
}
