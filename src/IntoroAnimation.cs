/*
 * Tapping the object's collider fires the animator's Skip trigger until SkipCancel is called;
 * NextScene loads TitleScene.
 */
using UnityEngine;

public class IntoroAnimation : MonoBehaviour {

	public Animator animator;

	private bool isSkip = true;

	/// <summary>
	/// カットを飛ばすかどうかのSkipフラグが立っているか
	/// </summary>
	public void SkipCancel() {
		isSkip = false;
	}

	public void NextScene() {
		ChangeScene.Move ("TitleScene");
	}

	private void OnMouseDown() {
		if (isSkip) {
			animator.SetTrigger ("Skip");
		}
	}
}
