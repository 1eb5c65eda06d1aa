/*
 * Runs a GET as a coroutine on this component and always calls the callback once, with status true
 * only when WWW reports no error.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// WWWでGETして結果をコールバックで返す
/// </summary>
public class HttpWrapper : MonoBehaviour
{
	public delegate void OnComplete (bool status, WWW www);

	public void GET (string url, OnComplete callback)
	{
		StartCoroutine (Request (url, callback));
	}

	IEnumerator Request (string url, OnComplete callback)
	{
		WWW www = new WWW (url);
		yield return www;
		callback (www.error == null, www);
	}
}
