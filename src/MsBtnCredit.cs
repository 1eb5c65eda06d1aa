using UnityEngine;

public class MsBtnCredit : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Unity calls this only when the object has a Collider; loading replaces the current scene.
	/// </summary>
	void OnMouseDown(){
		Application.LoadLevel("CreditScene");
	}
}
