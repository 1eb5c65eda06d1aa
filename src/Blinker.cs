/*
 * Hides and shows an object repeatedly in a coroutine, then calls back.
 */
using UnityEngine;
using System.Collections;

public class Blinker : MonoBehaviour {

	public delegate void OnComplete();

	public void Blink(GameObject go,int cnt,float duration,OnComplete callBack)
	{
		StartCoroutine(BlinkAnim(go,cnt,duration,callBack));
	}
	IEnumerator BlinkAnim(GameObject go,int Cnt,float Duration,OnComplete callBack){
		// Each blink is two steps of Duration each, first hidden and then shown; for cnt 3 and 0.1
		// s that gives six steps over 0.6 s, ending visible.
		for(int i=0;i<Cnt*2;i++){
			if(i%2==0){
				go.SetActive(false);
			}else{
				go.SetActive(true);
			}
			yield return new WaitForSeconds(Duration);
		}
		callBack();
	}
	
}
