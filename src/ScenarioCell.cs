/*
 * One row of a list: SetData fills the title and name from a JSON item and keeps its id, Tap hands
 * that id to the list view, and OnMoreTap asks the list view for the next page.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// お気に入り台本・アフレコ一覧のセル
/// </summary>
public class ScenarioCell : MonoBehaviour
{
	public bool IsLastCell;

	public UILabel TitleLabel;
	public UILabel NameLabel;

	/// <summary>
	/// 最後のセルにだけ出す『もっと見る』
	/// </summary>
	public UILabel MoreLabel;

	string uniqueCode;

	void Start ()
	{
		MoreLabel.text = "もっと見る";
		// Only the cell flagged as last shows the more label.
		MoreLabel.gameObject.SetActive (IsLastCell);
	}

	public void SetData (JsonData item)
	{
		uniqueCode = (string)item ["id"];
		// The title and nickname arrive URL-escaped and are unescaped for display.
		TitleLabel.text = WWW.UnEscapeURL ((string)item ["title"]);
		NameLabel.text = WWW.UnEscapeURL ((string)item ["nickname"]);
	}

	/// <summary>
	/// セルをタップ：このデータをダウンロードするか聞く
	/// </summary>
	public void Tap ()
	{
		FindObjectOfType<AfurekoListView> ().SendList (uniqueCode);
	}

	/// <summary>
	/// 『もっと見る』をタップ：次のページを読み込む
	/// </summary>
	public void OnMoreTap ()
	{
		// The cell stops counting as last and hides its label before the next page is requested.
		IsLastCell = false;
		MoreLabel.gameObject.SetActive (false);
		FindObjectOfType<AfurekoListView> ().AddListItem ();
	}
}
