/*
 * Moves the given scroll view back to its starting position.
 */
using UnityEngine;

/// <summary>
/// スクロールビューの位置を初期位置に戻す
/// </summary>
public class ScrollViewUtil : MonoBehaviour
{
	public void ResetPosition (UIScrollView scrollView)
	{
		scrollView.ResetPosition ();
	}
}
