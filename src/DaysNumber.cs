/*
 * Fills one row of the volume list. The manager calls SetTitle with a zero-based position and a
 * title; SetTitle shows the one-based volume number, picks a title font size and requests the
 * thumbnail, and SetSprite sets the image when the request returns. Tapping hides a visible new
 * marker, records the volume as seen, and opens that volume's detail view in the manager.
 */
using UnityEngine;

public class DaysNumber : MonoBehaviour {

	public UILabel daysNumber;
	
	/// <summary>
	/// 季節
	/// </summary>
	public UILabel daysTitle;

	public UI2DSprite sprite;

	private int daysIndex;

	public GameObject NewIcon;

	/// <summary>
	/// page設定
	/// </summary>
	/// <param name="cnt">Cnt.</param>
	/// <param name="title">Title.</param>
	public void SetTitle(int cnt, string title){

		daysIndex = cnt + 1;

		// A cnt of 4 becomes daysIndex 5 and is shown as "vol.005".
		daysNumber.text = "vol." + daysIndex.ToString ("D3");

		// Titles longer than 14 characters get the smaller font so they fit the row.
		if (title.Length > 14) {
			daysTitle.fontSize = 26;
		} else {
			daysTitle.fontSize = 32;
		}

		daysTitle.text = title;

		// The URL uses the one-based number, so vol.005 loads thum_days_5.png.
		string url = Prefix.DAYS_URL + "thumbnail/thum_days_" +daysIndex+ ".png";
		var httpw = GetComponent<HttpWrapper>();
		httpw.GET(url,SetSprite);
	}

	public void SetSprite(bool status,  WWW www){
		if (status) {				
			Texture2D tex = www.texture;
			sprite.sprite2D = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		}
	}

	public void Tap() {
		if (NewIcon.activeSelf) {
			// Writes under the same key that SennyuDaysManager later compares with the server's
			// update text.
			SaveDataManager.SaveStringValueWithKey("mmmoiG8d88", "days" + daysIndex);
			NewIcon.SetActive(false);
		}

		SennyuDaysManager manager = FindObjectOfType<SennyuDaysManager>();
		manager.ShowDatail(daysIndex);
	}

	public void ShowNewIcon() {
		NewIcon.SetActive(true);
	}
}
