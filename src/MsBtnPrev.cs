using UnityEngine;

public class MsBtnPrev : MonoBehaviour {

	public MainSceneManager Manager;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Tapping does nothing here; Manager is held but never called.
	/// </summary>
	void OnMouseDown(){
	}
}
