using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アップロード情報を表示するビュー
/// </summary>
public class AfurekoUplodadView : MonoBehaviour
{
	public void InitUpload (List<string> filePaths) { throw new NotImplementedException ("StoryWordsRecScene: issue 9"); }
}
