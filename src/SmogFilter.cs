using UnityEngine;

/// <summary>
/// スモッグフィルターのスクリプト
/// </summary>
public class SmogFilter : MonoBehaviour {

	//Animatorコンポーネント
	private Animator animator;

	public MissionPlaySceneManager mng;

	// Use this for initialization
	void Start () {

		animator = GetComponent<Animator> ();

	}

	

	/// <summary>
	/// 画面に見かけをかけるアクション
	/// </summary>
	/// <param name="equipItem">使うアイテム(0~)</param>
	public void runAction(int equipItem = 0){

		// ヘドロ状態付与用のスモッグフィルターは3になっているので
		if (equipItem != 3){
			// Every item except 3 falls back to 0, so the Animator's "runAction" parameter only
			// ever receives 0 or 3.
			equipItem = 0;
		}

		this.animator.SetInteger ("runAction", equipItem);
	}

	// ネガティブ効果終了
	public void EndAction(){
		mng.FinishNegativeEffect ();
	}
}
