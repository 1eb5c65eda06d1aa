/*
 * Maps the child label's character name to an index from 0 to 5 and asks the PhoneManager found at
 * Start to show that character's list; an unknown name leaves charaNum at its previous value.
 */
using UnityEngine;

public class ShowPlayList : MonoBehaviour {

	private PhoneManager manager;
	public int charaNum;

	// Use this for initialization
	void Start () {
		manager = FindObjectOfType<PhoneManager>();
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Btn() {
		string name = gameObject.GetComponentInChildren<UILabel>().text;
		if (name == "サキチ") {
			charaNum = 0;
		} else if (name == "ピナ") {
			charaNum = 1;
		} else if (name == "キョウ") {
			charaNum = 2;
		} else if (name == "タケ") {
			charaNum = 3;
		} else if (name == "社長") {
			charaNum = 4;
		} else if (name == "ナル") {
			charaNum = 5;
		}

		manager.ShowPlayLavel(charaNum);
	}
}
