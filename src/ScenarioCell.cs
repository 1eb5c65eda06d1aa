using UnityEngine;
using System;
using LitJson;

/// <summary>
/// お気に入り台本・アフレコ一覧のセル
/// </summary>
public class ScenarioCell : MonoBehaviour
{
	public bool IsLastCell;

	public void SetData (JsonData item) { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
}
