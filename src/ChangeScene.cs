/*
 * Loads the named scene after a 0.3-second wait on CameraFade, with no delay before it.
 */
using UnityEngine;

/// <summary>
/// フェードアウトしてからシーンを切り替える
/// </summary>
public static class ChangeScene
{
	public static void Move (string sceneName)
	{
		CameraFade.StartAlphaFade (Color.white, false, 0.3f, 0f, () => {
			Application.LoadLevel (sceneName);
		});
	}
}
