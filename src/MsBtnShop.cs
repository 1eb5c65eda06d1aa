using UnityEngine;

public class MsBtnShop : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Scene name must match a scene in build settings or loading fails.
	/// </summary>
	void OnMouseDown(){
		Application.LoadLevel("ShopScene");
	}
}
