/*
 * Shows the credit text in a scroll view and drifts two background clouds across the screen. Start
 * fills the label and resizes its box collider to fit the text, and Update moves each cloud every
 * frame.
 */
using UnityEngine;

public class CreditSceneManager : MonoBehaviour
{
		private const float ScreenRight = 715.0f;
		private const float ScreenLeft = -715.0f;
		public GameObject MoveCloud1;
		public GameObject MoveCloud2;
		public TextAsset Credit;
		public UILabel label;
		public UIScrollView ScrollView;

		void Start ()
		{
				MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_SUB_MENU;
				label.text = Credit.text;
				label.autoResizeBoxCollider = true;
				label.AssumeNaturalSize ();		
				BoxCollider boxCollider = this.label.GetComponent<BoxCollider> ();
				boxCollider.size = this.label.localSize;
				// Offsetting the center by half the height places the collider entirely below the
				// label's origin.
				boxCollider.center = new Vector3 (0.0f, -boxCollider.size.y / 2.0f, 0.0f);
				AndroidGoogleAnalytics.instance.SendView("クレジット");
		}

		void Update ()
		{
				// The clouds move right at 2 and 4 units per second. Once a cloud reaches 715 it
				// jumps back to -715, so the two clouds cross the 1430-unit span in about 715 and
				// 357 seconds.
				if (MoveCloud1.transform.localPosition.x < ScreenRight) {
						MoveCloud1.transform.localPosition = new Vector3 (
						MoveCloud1.transform.localPosition.x + Time.deltaTime * 2f,
						MoveCloud1.transform.localPosition.y,
						MoveCloud1.transform.localPosition.z);	
				} else {
						MoveCloud1.transform.localPosition = new Vector3(ScreenLeft,
			                                                 MoveCloud1.transform.localPosition.y,
			                                                 MoveCloud1.transform.localPosition.z);
				}
		
				if (MoveCloud2.transform.localPosition.x < ScreenRight) {
						MoveCloud2.transform.localPosition = new Vector3 (
						MoveCloud2.transform.localPosition.x + Time.deltaTime * 4f,
						MoveCloud2.transform.localPosition.y,
						MoveCloud2.transform.localPosition.z);	
				} else {
						MoveCloud2.transform.localPosition = new Vector3 (ScreenLeft,
				                                          MoveCloud2.transform.localPosition.y,
				                                          MoveCloud2.transform.localPosition.z);
				}
		}

}
