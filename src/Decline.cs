using UnityEngine;

public class Decline : MonoBehaviour {
	public GameObject callBtn;
	public GameObject callObj;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only shows the call button again. callObj is left as it is.
	/// </summary>
	public void CancelBtn(){
		callBtn.SetActive (true);
	}


}
