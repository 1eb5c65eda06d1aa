/*
 * Builds the character picker: Start lays out one icon per name in a three-column grid, and shows
 * the sixth icon only when entry 19 of a saved flag list is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhoneList : MonoBehaviour {
	private List<GameObject> detailMenu;
	public GameObject obj;
	public GameObject icon;
	public List<Sprite> iconList;
	private List<string> nameList = new List<string>()
	{
		"サキチ",
		"ピナ",
		"キョウ",
		"タケ",
		"社長",
		"ナル",
	};
	public int i;
	public bool isComp;

	// Use this for initialization
	void Start ()
	{
		detailMenu = new List<GameObject> ();

		List<bool> clearFlgList = SaveDataManager.LoadListValueWithKey<bool> ("B9gG7he7gg");
		if (clearFlgList [19]) {
			isComp = true;
		}

		int max;
		if (isComp)
			max = 6;//名前(6)
		else
			max = 5;
		for (i=0;i<max;i++) {
			int x = i % 3;
			int y = i / 3;
			// With 5 icons the second row is centred: i=3 and i=4 land at x -98 and 98, at y
			// 196-256 = -60.
			int tmpX = -196 + (196 * x);
			if(max < 6 && y > 0)
				tmpX = -98 + (196 * x);
			GameObject phoneObj = NGUITools.AddChild (obj, icon);
			phoneObj.transform.localPosition = new Vector2 (tmpX, 196-256 * y);
			detailMenu.Add(phoneObj);
			// iconList must follow the same order as nameList.
			phoneObj.GetComponent<UI2DSprite>().sprite2D = iconList[i];
			phoneObj.GetComponentInChildren<UILabel>().text = nameList[i];
			phoneObj.name = nameList[i];
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
