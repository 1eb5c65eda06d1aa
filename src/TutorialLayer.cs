/*
 * Shows the tutorial lines for a key in a typewriter text box and slides a character in when the
 * tutorial starts. Each TboxTap first completes the current line; the next tap advances and calls
 * during with the new index. After the last line, the next tap calls ended and hides the layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialLayer : MonoBehaviour {

	private TutorialDuring during;
	private Ended ended;
	private UILabel textLabel;

	private List<string> textArr;
	private string key;

	private int maxText;
	private int curtText;
	private int curtChar;

	public GameObject take;
	public UILabel tBoxLabel;
	public GameObject TriangleIcon;

	void Start () {
	}
	
	void Update () {
		if(tBoxLabel.GetComponent<TypewriterEffect>().isFullText()){TriangleIcon.SetActive(true);}else{TriangleIcon.SetActive(false);}
	}

	public delegate void TutorialDuring(string key, int index);
	public delegate void Ended(string key);


	public void InitWithTutorialKey(string tutorialKey, TutorialDuring during, Ended ended){
		gameObject.SetActive(true);
		this.during = during;
		this.ended = ended;

		TweenPosition tp = take.GetComponent<TweenPosition>();
		// from, to and value are all reset to the off-screen start, so the slide begins again from
		// x 501 even if it has run before.
		tp.from = new Vector3(501, -188, 0);
		tp.to  = new Vector3(159, -188, 0);
		tp.value = new Vector3(501, -188, 0);
		UITweener utp = TweenPosition.Begin(take, 0.5f, new Vector3(159, -188, 0));
		utp.method = UITweener.Method.EaseOut;
		utp.PlayForward();

		Dictionary<string, List<string>> dic =  PlistParser.ParseTutorialText();
		textArr = dic[tutorialKey];
		maxText = textArr.Count;
		curtChar = 0;
		curtText = 0;
		key = tutorialKey;
		tBoxLabel.text = textArr[curtText];
	}

	public void TboxTap(){
		TypewriterEffect tw = tBoxLabel.GetComponent<TypewriterEffect>();
		// With three lines, taps on fully typed text move the index from 0 to 1 to 2, calling
		// during with 1 and then 2; the next such tap ends the tutorial.
		if(!tw.isFullText()){
			tw.ShowFullText();
		}
		else if(curtText<maxText-1){
			curtChar = 0;
			tBoxLabel.text = string.Empty;
			tw.Reset();
			curtText += 1;
			tBoxLabel.text = textArr[curtText];
			if(during != null){
				during(key, curtText);
			}
		}else{
			if(ended != null){
				ended(key);
			}
			gameObject.SetActive(false);
		}
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
	}

}
