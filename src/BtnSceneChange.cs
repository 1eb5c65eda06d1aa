/*
 * Button handler that plays a sound, fades to white and then loads the scene named in NextScene.
 */
using UnityEngine;
using System;

public class BtnSceneChange : MonoBehaviour {
	public string NextScene = String.Empty;
	
	public void SceneChange()
	{
		MusicManager.playOneShot( "Sounds/SE/SE_03" );

		// With an empty name, the tap only plays the sound.
		if(NextScene != String.Empty)
		{
			CameraFade.StartAlphaFade( Color.white, false, 0.3f, 0.3f, () => {
				Application.LoadLevel(NextScene);
			} );
		}
	}
}
