/*
 * Shows the top 30 scores for one ranking id and difficulty rank from the Kii Cloud "ranking"
 * bucket, along with the player's own score and position. Init ignores a repeat of the last pair,
 * swaps the character face, destroys the old rows tagged RankingNode, shows the indicator and
 * calls GetRanking. GetRanking uses a cached result from the static dictionary when one exists,
 * and otherwise queries the server. In both cases SetNode builds the rows and hides the indicator,
 * and GetMyOrder fills the player's labels.
 */
using UnityEngine;
using KiiCorp.Cloud.Storage;
using System.Collections.Generic;

public class MissionRanking : MonoBehaviour {
	
	
	/// <summary>
	/// Static, so it is shared by all instances and outlives this object.
	/// </summary>
	static Dictionary<string,KiiQueryResult<KiiObject>> rankingCacheDic;
	
	public UI2DSprite UserImage;
	public UILabel UserNameLabel;
	public UILabel UserRankLabel;
	public UILabel UserScoreLabel;
	public GameObject ScrollView;
	public GameObject RankingNode;
	public UserStatusView usv;
	public UI2DSprite CharaFaceSP;
	public Sprite[] CharaFaceSPAry;
	public GameObject Indicator;
	
	/// <summary>
	/// 99999 makes the first Init always fetch; the query failure path resets it so the same pair
	/// is fetched again next time.
	/// </summary>
	int beforeRankingid = 99999;
	int beforeRank = -1;
	
	
	// Use this for initialization
	void Start () {
		UserImage.sprite2D = UserStatusView.userIcon;
		UserNameLabel.text = usv.userName;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	
	/**
	 * ランキングの取得と表示
     * 
     * @param rankingid ランキング番号(miss_tableリストのID番号)
	 * @param rank ランク(0:簡単、1:普通、2:難しい)
	*/
	public void Init(int rankingid,int rank){
		//一回目はInitしても同じ画像がはいる
		if(beforeRankingid==rankingid && beforeRank==rank){
			return;
		}
		
		beforeRankingid = rankingid;
		beforeRank = rank;
		
		// rankingid starts at 1: id 1 uses element 0 of CharaFaceSPAry.
		CharaFaceSP.sprite2D =CharaFaceSPAry[rankingid-1];
		
		GameObject[] objects = GameObject.FindGameObjectsWithTag("RankingNode");
		foreach(GameObject _obj in objects){
			Destroy(_obj.gameObject);
		}
		Indicator.SetActive(true);
		
		GetRanking(rankingid,rank);
	}
	
	
	public void GetRanking(int rankingid,int rank){

		Debug.Log("GetRanking");
		// Both numbers are padded to five digits; rankingid 3 with rank 1 gives
		// "ARMRankingKey_0000300001".
		string bucketID = string.Format("ARMRankingKey_{0:D5}{1:D5}",rankingid,rank);
		
		
		if(rankingCacheDic==null){
			rankingCacheDic = new Dictionary<string, KiiQueryResult<KiiObject>>();
		}
		
		if(rankingCacheDic.ContainsKey(bucketID)){
			SetNode(rankingCacheDic[bucketID]);
			GetMyOrder(rankingid,rank);
			return;
		}
		
		
		KiiClause clause1 = KiiClause.Equals("ARMSaveKeyRankingRankingID", rankingid);		
		KiiClause clause2 = KiiClause.Equals("ARMSaveKeyRankingRank", rank);
		// Keeps only entries dated after the value from ARMRankingManager.SepareteDate, which must
		// parse as a long.
		KiiClause clause3 = KiiClause.GreaterThan("ARMSaveKeyRankingDate", long.Parse(ARMRankingManager.SepareteDate()));
		
		KiiQuery query = new KiiQuery(KiiClause.And(clause1,clause2,clause3));
		// Highest score comes first, and at most 30 entries are returned.
		query.SortByDesc ("ARMSaveKeyRankingScore");
		
		query.Limit = 30;

		KiiBucket rankBucket = Kii.Bucket("ranking");
		
		// The callback runs when the query finishes, so the rows and the player's rank appear
		// after Init returns.
		rankBucket.Query(query,(list, e) =>
					 {
			if (e != null)
			{
				Debug.Log("Failed to query " + e.ToString());
				// 次に開いた時にもう一度取得する
				Indicator.SetActive(false);
				beforeRankingid = 99999;
			}
			else
			{
				Debug.Log("Query succeeded");
				SetNode(list);
				GetMyOrder(rankingid,rank);
				
			}
			
		}
		);
		
	}
	
	void GetMyOrder(int rankingid,int rank){
		ARMRankingManager.GetMyOrder(rankingid,rank,(GP_QuestSortOrder, GPScore, status2) =>
		                             {
			Debug.Log("GP_QuestSortOrder " + GP_QuestSortOrder);
			Debug.Log("GPScore " + GPScore);
			
			UserScoreLabel.text = GPScore.ToString();
			
			// An order of 0 is shown as a dash instead of a position.
			if(GP_QuestSortOrder==0){
				UserRankLabel.text = " - 位";
			}else{
				UserRankLabel.text = "" + GP_QuestSortOrder + "位";
			}
		
		}
		);
	}
	
	
	
	/**
	 * ノードのセットアップ
	 * 
	*/
	void SetNode(KiiQueryResult<KiiObject> list){
		
		Indicator.SetActive(false);
		
		// Each entry's keys and values are logged before its row is created.
		for (int i = 0; i < list.Count; i++) {
			KiiObject obj = list[i];
			string objText = string.Empty;
			foreach (string key in obj.Keys())
			{
				objText = objText + key + " : ";
				objText = objText + obj[key] + "\n";
			}
			Debug.Log( objText );
			objText = string.Empty;
			
			GameObject nodeObj = NGUITools.AddChild(ScrollView,RankingNode);
			Vector3 localPos = nodeObj.transform.localPosition;
			// Rows are placed 120 units apart going down: i = 2 sits 240 below the prefab's own y,
			// and x is always -89.
			localPos.y+=i*-120;
			localPos.x = -89;
			nodeObj.transform.localPosition = localPos;
			RankingNode node = nodeObj.GetComponent<RankingNode>();
			// Positions shown start at 1, following the sorted query order.
			node.SetData(i+1,obj);
			
		}
		
	}
}
