/*
 * Controls one stage entry. It shows or hides the entry through the Animator bool "Show", and
 * SetRank fills in the saved high score and rank for a difficulty. SetRank builds the same key
 * prefixes the result scene writes, but appends the number passed as charaSelected where the
 * result scene appends order.
 */
using UnityEngine;

public class MissionStageNode : MonoBehaviour {

	public GameObject TtfLabel;
	public GameObject DescLabel;
	public GameObject RightNode;
	public GameObject ScoreRankLabel;
	public GameObject HsNumLabel;

	public UI2DSprite BackGround;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SnowNode(){
		GetComponent<Animator>().SetBool("Show",true);
	}
	
	public void CloseNode(){
		GetComponent<Animator>().SetBool("Show",false);
	}

	/// <summary>
	/// The high score is shown padded to seven digits, for example 4567 as "0004567". The variable
	/// d is reused to hold it.
	/// </summary>
	public void SetRank(Prefix.Difficulty dif, int charaSelected){
		int partnerVal = charaSelected;

		string key = string.Empty;
		string rankKey = string.Empty;

		int d = (int)dif;
		switch (d) {
		case (int)Prefix.Difficulty.kDifficultyEasy:
			key = "dRt7F7Wff33" + partnerVal;
			rankKey = "j93us8gfdaG" + partnerVal;
			break;
		case (int)Prefix.Difficulty.kDifficultyNormal:
			key = "oogjge8osd9" + partnerVal;
			rankKey = "mvidUE8vd6G" + partnerVal;
			break;
		case (int)Prefix.Difficulty.kDifficultyHard:
			key = "9sdpyu93oes" + partnerVal;
			rankKey = "IUgvhY7Dgqe" + partnerVal;
			break;
		}

		// If no score key exists, both labels keep their current text.
		if (PlayerPrefs.HasKey(key)) {
			UILabel hsLabel = HsNumLabel.GetComponent<UILabel>();
			d = SaveDataManager.LoadIntValueWithKey(key);
			hsLabel.text = d.ToString("D7");
			ScoreRankLabel.GetComponent<UILabel>().text = SaveDataManager.LoadStringValueWithKey(rankKey);
		}
	}
}
