/*
 * Loads the StoryWordsRecScene level whenever its Tap handler is called.
 */
using UnityEngine;

public class BtnRec : MonoBehaviour {

	public void Tap()
	{
		Application.LoadLevel ("StoryWordsRecScene");
	}
}
