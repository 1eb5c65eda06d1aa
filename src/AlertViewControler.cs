/*
 * Shows a modal dialog with either one button or two, fading in a dark shade and the dialog panel,
 * and reports the tap back through a stored callback. The two Show methods store the callback, set
 * the texts, run ShowAlert to activate and animate the view, and only then enable the matching
 * button frame. Both tap handlers close the view before invoking the callback with true or false.
 */
using UnityEngine;


public class AlertViewControler : MonoBehaviour {
	
	/// <summary>
	/// Set on every show and replaced by the next one; when it is null, a tap only closes the view.
	/// </summary>
	OnComplete tmpCallBack;
	
	public GameObject SingleFrame;
	public UILabel SingleLabel;
	
	public GameObject MultiFrame;
	public UILabel MultiTrueLabel;
	public UILabel MultiFalseLabel;
	
	public UILabel BodyLabel;
	public UI2DSprite Shade;
	public GameObject Alert;
	
	
	public void OnTrueTap(){
		MusicManager.playOneShot( "Sounds/SE/SE_02" );
		CloseAlestView();
		if(tmpCallBack!=null)
		{
			tmpCallBack(true);	
		}
	}
	
	public void OnCloseTap(){
		MusicManager.playOneShot( "Sounds/SE/SE_03" );
		CloseAlestView();
		if(tmpCallBack!=null)
		{
			tmpCallBack(false);
		}
	}
	
	UITweener tw;
	public void CloseAlestView()
	{
		// Keeps the shade's fade-out tween in tw, which AlertAminComp later reads to unregister
		// itself.
		tw = TweenAlpha.Begin(Shade.gameObject, 0.15f,0f);
		TweenAlpha.Begin(Alert,0.01f,0f);
		SingleFrame.SetActive(false);
		MultiFrame.SetActive(false);
		
		gameObject.SetActive(false);
	}
	public void AlertAminComp()
	{
		tw.RemoveOnFinished(new EventDelegate(AlertAminComp));
		SingleFrame.SetActive(false);
		MultiFrame.SetActive(false);
		
		gameObject.SetActive(false);
	}
	
	public delegate void OnComplete(bool success);
	
	public void ShowSingleAlert(string bodyText,OnComplete callBack=null,string btnText="OK"){
		
		tmpCallBack = callBack;
		
		BodyLabel.text = bodyText;
		BodyLabel.AssumeNaturalSize();
		
		SingleLabel.text = btnText;
		
		// ShowAlert activates this object first, so the frame is enabled after the root is already
		// active.
		ShowAlert();
		SingleFrame.SetActive(true);
		
	}
	
	
	public void ShowMultiAlert(string bodyText,OnComplete callBack=null,string trueText="確認",string falseText="閉じる"){
		
		tmpCallBack = callBack;
		
		BodyLabel.text = bodyText;
		BodyLabel.AssumeNaturalSize();
		
		MultiTrueLabel.text = trueText;
		MultiFalseLabel.text = falseText;
		
		ShowAlert();
		MultiFrame.SetActive(true);
	}
	
	
	
	void ShowAlert()
	{
		gameObject.SetActive(true);
		
		// Start values are reset on each show so the 0.15 s fade-in and the shrink from 1.1 to 1.0
		// replay every time.
		Shade.alpha = 0.01f;
		Alert.GetComponent<UI2DSprite>().alpha=0;
		Alert.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
		
		TweenAlpha.Begin(Shade.gameObject, 0.15f,0.7f);
		TweenAlpha.Begin(Alert,0.15f,1f);
		TweenScale.Begin(Alert,0.15f,new Vector3(1.0f,1.0f,1.0f));
	}
	
}
