/*
 * Shows one wallpaper cell. SetNumber turns a zero-based position into a one-based number shown as
 * "No.001", and Tap passes that number to the scene manager's ShowSavePanel.
 */
using UnityEngine;

public class WallPaper : MonoBehaviour {

	public UILabel wallNumber;

	public UI2DSprite sprite;

	private int wpNum;
	/// <summary>
	/// Read by WallPaperSceneManager.TapSortExist to decide which cells to hide.
	/// </summary>
	public bool isUnlock = true;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetNumber(int cnt){
		wpNum = cnt + 1;
		wallNumber.text = "No." + wpNum.ToString ("D3");
	}

	public void SetSprite(Sprite sp) {
		sprite.sprite2D = sp;
	}

	public void Tap() {
		WallPaperSceneManager manager = FindObjectOfType<WallPaperSceneManager>();
		manager.ShowSavePanel(wpNum);
	}
}
