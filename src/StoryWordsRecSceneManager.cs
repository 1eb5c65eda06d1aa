using UnityEngine;
using System;

/// <summary>
/// アフレコ（セリフ収録）シーンの管理
/// </summary>
public class StoryWordsRecSceneManager : MonoBehaviour
{
	public static int epIndex = 1;

	public AlertViewControler AlertView;
	public string FavUserName;
	public Sprite FavIcon;
	public bool isScenePlaying;

	public bool IsFavPlay { get; set; }

	public void RecMode (StoryWordsRecSceneUserCell cell) { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
	public void RecRecBtnActive (bool active) { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
	public void RecordingModeReleaseAllCell () { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
	public void SetList () { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
	public void SetFooter () { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
	public void OnPlayUserVoice (StoryWordsRecSceneUserCell cell, AudioClip voice) { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
}
