using UnityEngine;
 
public class LockedBackBtn : MonoBehaviour {
 
    //非表示にするパネル
    GameObject lockedPanel;
 
 
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
 
    // 戻るボタン
    public void BackBtn() {

	//パネルを指定
	lockedPanel = GameObject.FindGameObjectWithTag("Locked");

    	//パネルを取得して非表示にする
	UIPanel anipanel = lockedPanel.GetComponent<UIPanel>();
	// The panel is hidden by pushing its depth below the other panels rather than deactivating it.
	anipanel.depth = -3;
    }
}
