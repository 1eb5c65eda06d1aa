/*
 * Holds a public episode number ep; its Tap handler does nothing.
 */
using UnityEngine;

public class BtnStory : MonoBehaviour {
	public int ep;

	public void Tap()
	{
	}
}
