using UnityEngine;

/// <summary>
/// Holds no behaviour; any tap handling lives elsewhere.
/// </summary>
public class MsBtnMessage : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
