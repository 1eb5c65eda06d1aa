/*
 * Gallery menu screen: Start resets the shared menu-button mode and turns off the shop voice flag.
 * Each button goes through ChangeScene, which plays a sound, fires a background animation trigger
 * and loads the target scene once the white fade completes.
 */
using UnityEngine;

public class GallerySceneManager : MonoBehaviour {
	public UI2DSprite bg;

	public AlertViewControler alert;

	// Use this for initialization
	void Start () {
		MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;
		ShopSceneManager.IsPlayVoice = false;
	}

	void Update () {

	}
	
	public void ToBooklet(){
		ChangeScene ("ToBooklet", "BookletScene");
	}

	public void ToWallpaper(){
		ChangeScene ("ToWallpaper", "WallPaperScene");
	}
	
	public void ToSennyuDays(){
		ChangeScene ("ToSennyuDays", "SennyuDaysScene");
	}

	private void ChangeScene(string trigger, string SceneName) {
		MusicManager.playOneShot ("Sounds/SE/SE_02", 0.0f, 0.0f);
		bg.GetComponent<Animator> ().SetTrigger (trigger);
		CameraFade.StartAlphaFade (Color.white, false, 0.3f, 0.3f, () => { Application.LoadLevel(SceneName);});
	}
}
