using UnityEngine;

public class MsBtnGallary : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Scene name must match a scene in build settings; spelled differently from the class.
	/// </summary>
	void OnMouseDown(){
		Application.LoadLevel("GalleryScene");
	}
}
