/*
 * Shows the unlock notices that a screen has queued, then returns to the scene that asked for
 * them. A caller first runs the static CheckNotification, which stores the transition tag and
 * notice keys in static fields and reports whether any key is still unconfirmed. Start reads those
 * same static fields when this scene loads, so CheckNotification must run before it. Confirmation
 * state is a saved string-to-bool dictionary; Start marks each notice it shows as true and saves
 * the dictionary back.
 */
using UnityEngine;
using System.Collections;
using Galritro.Serif.Data;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Galritro.Common;




public class ContentsUnlockedSceneManager : MonoBehaviour
{
		static public string TransitionTag;
		static public List<string> NoticeKeys;
		public GameObject IconTips;
		public UILabel LabelNotice; 
		static Dictionary<string, int> pn;

		void Start ()
		{
				// 解放したコンテンツの情報表示
				var contents = PlistParser.ParseUnlockedContents ();
				var dic = SaveDataManager.LoadDictionaryValueWithKey<string,bool> ("7787e73yg6");

				string strNotice = string.Empty;
				for (int i = 0; i < NoticeKeys.Count; i++) {
						// A key missing from the saved dictionary counts as unconfirmed, and so
						// does a key stored as false.
						var isConfirmed = dic.Count > 0 ? dic.ContainsKey (NoticeKeys [i]) : false;
						if (isConfirmed) {
								isConfirmed = dic [NoticeKeys [i]];
						}
						if (!isConfirmed) {
								Debug.Log (NoticeKeys [i]);
								if ((NoticeKeys [i] == string.Empty)) {
										continue;
								}
								string sentence = null;
								if (contents.ContainsKey (NoticeKeys [i])) {
										sentence = contents [NoticeKeys [i]];
								}
								// Keys with no sentence in the unlocked-contents list are skipped
								// without being marked, so CheckNotification keeps reporting them
								// as pending.
								if (sentence == string.Empty || sentence == null) {
										continue;
								}
								strNotice = strNotice + sentence + "\n\n";
								dic [NoticeKeys [i]] = true;
						
								
						}
				}

				// 表示したコンテンツをsavedataに記録する
				SaveDataManager.SaveDictionaryValueWithKey<string,bool> ("7787e73yg6", dic);

				// The tip icon and notice label fade in only when at least one sentence was
				// collected.
				if (strNotice != string.Empty) {
						this.IconTips.GetComponent<TweenAlpha> ().PlayForward ();
						LabelNotice.text = strNotice;
						this.LabelNotice.GetComponent<TweenAlpha> ().PlayForward ();
				}



		}

		public void TouchEnded ()
		{
				StartCoroutine (prepareSceneChange ());
		}

		private IEnumerator prepareSceneChange ()
		{
				TweenAlpha.Begin (IconTips, 0.15f, 0.0f);
				TweenAlpha.Begin (LabelNotice.gameObject, 0.15f, 0.0f);

				yield return new WaitForSeconds (0.15f);
				// Any tag other than the story-select and mission-preparation scenes, null
				// included, goes to the main scene with the main menu shown.
				switch (TransitionTag) {
				case "MainScene":
						MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;
						ChangeScene.Move ("MainScene");
						break;
				case "StorySelectScene":
						ChangeScene.Move ("StorySelectScene");
						break;
				case "MissionPreparationScene":
						ChangeScene.Move ("MissionPreparationScene");
						break;
				default:
						MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;
						ChangeScene.Move ("MainScene");
						break;
				}
			
		}
		public static bool CheckNotification (string transitionTag, List<string> noticeKeys)
		{
				ContentsUnlockedSceneManager.TransitionTag = transitionTag;
				ContentsUnlockedSceneManager.NoticeKeys = noticeKeys;

				var dic = SaveDataManager.LoadDictionaryValueWithKey<string,bool> ("7787e73yg6");
			

				for (int i = 0; i < NoticeKeys.Count; i++) {
						if (NoticeKeys [i] == string.Empty) {
								continue;
						}
						var isConfirmed = dic.Count > 0 ? dic.ContainsKey (NoticeKeys [i]) : false;
						if (isConfirmed) {
								isConfirmed = dic [NoticeKeys [i]];
						}
						if (!isConfirmed) {
								// 一つでも表示していないものがあったら再度表示する
								return true;
						}
				}

				return false;
		}
}
