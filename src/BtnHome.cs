/*
 * On tap, plays a sound effect, stops music, and loads MainScene after a 0.3-second white fade.
 */
using UnityEngine;

public class BtnHome : MonoBehaviour
{
	private static System.Action mm;
	
	public void Tap()
	{
		MusicManager.playOneShot("Sounds/SE/SE_03");
		MusicManager.stop (0);
			CameraFade.StartAlphaFade( Color.white, false, 0.3f,0,() => {
				Application.LoadLevel("MainScene");
			}	 );
	}
}
