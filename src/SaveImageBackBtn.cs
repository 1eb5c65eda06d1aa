using UnityEngine;
 
public class SaveImageBackBtn : MonoBehaviour {
 
    //非表示にするパネル
    GameObject savePanel;
 
 
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
 
    // 戻るボタン
    public void BackBtn() {

	//パネルを指定
	savePanel = GameObject.FindGameObjectWithTag("SavePanel");

    	//パネルを取得して非表示にする
	UIPanel anipanel = savePanel.GetComponent<UIPanel>();
	// Depth -2 matches the value HideSavePabel uses, so both paths leave the save panel in the
	// same hidden state.
	anipanel.depth = -2;
    }
}
