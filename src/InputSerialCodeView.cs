/*
 * Redeems a serial code for jewels: SendSerial copies the label text and starts a coroutine that
 * sends the code in an authenticated GET, parses the reply as an integer, and then shows an error
 * alert or credits that many jewels. A flag blocks a second request until the coroutine clears it
 * on its way out. Redeemed codes are stored locally, so a code already in the saved list is
 * refused even when the server accepts it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class InputSerialCodeView : MonoBehaviour {

	
	private const string SERIAL_API = "http://serial.example/sennyu_api_to201411/ninsho.php?key=";
	private const string SERIAL_KEY = "YOUR_SERIAL_KEY";


	public UIPanel ThisPanel;
	public UILabel InputLabel;
	/// <summary>
	/// True while a request is in flight; SendSerial ignores taps while it is set.
	/// </summary>
	private bool isChekingInviteID = false;
	private string sendKey = string.Empty;

	public AlertViewControler alert;
	public HttpWrapper httpw;

	
	void Start () {
	
	}
	
	
	void Update () {
	
	}

	public void Show(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		ThisPanel.depth = 20;
	}

	public void Close(){
		MusicManager.playOneShot("Sounds/SE/SE_03", 0, 0);
	}

	public void SendSerial(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		if(InputLabel.text != string.Empty && !isChekingInviteID){
			sendKey = InputLabel.text;
			StartCoroutine(ChekingInviteID());
		}
	}

	
	IEnumerator ChekingInviteID(){
		isChekingInviteID = true;
		
		WWWForm form = new WWWForm();
		form.AddField("name", "value");
		Hashtable headers = form.headers;
		byte[] rawData = form.data;
		
		// The Basic header carries the Base64 of the ASCII user:password pair; WWW sends these
		// headers, and with null post data it issues a GET.
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("YOUR_API_USER:YOUR_API_PASSWORD"));
		
		string url = SERIAL_API + sendKey;
		WWW www = new WWW(url, null, headers);
		yield return www;
		if (www.error != null){
			alert.ShowSingleAlert("エラー\n\nネットワークに接続できません " + "\n" + www.error, delegate(bool success) {
				return;
			}, "確認");
			Debug.Log(www.error);
			isChekingInviteID = false;
			yield break;
		}
		int index =  int.Parse(www.text);
		Debug.Log("Index " + index);

		// Negative or zero replies map to alerts: -1 or 0 means a wrong code, -2 means no code was
		// entered, -3 means an invalid code. Any other value is the jewel count, so a reply of 10
		// credits 10 jewels.
		switch(index){
		case -1:
		case 0:
			alert.ShowSingleAlert("エラー\n\nコードが間違っています", delegate(bool success) {
				return;
			}, "確認");
			isChekingInviteID = false;
			yield break;
			
		case -2:
			alert.ShowSingleAlert("エラー\n\nコードが入力されていません", delegate(bool success) {
				return;
			}, "確認");
			isChekingInviteID = false;
			yield break;

		case -3:
			alert.ShowSingleAlert("エラー\n\nこのコードは無効です", delegate(bool success) {
				return;
			}, "確認");
			isChekingInviteID = false;
			yield break;
			
		default:
			List<string> list = SaveDataManager.LoadListValueWithKey<string>("serial_code_info");
			if(list.IndexOf(sendKey)>-1){
				alert.ShowSingleAlert("エラー\n\nこのコードは使用済みです", delegate(bool success) {
					return;
				}, "確認");
				isChekingInviteID = false;
				yield break;
			}
			UserStatusView usv = FindObjectOfType<UserStatusView>();
			usv.AddJewel(index);
			usv.SendUserData();
			list.Add(sendKey);
			SaveDataManager.SaveListValueWithKey<string>("serial_code_info", list);
			alert.ShowSingleAlert("ジュエル×" + index + "個受け取りました", delegate(bool success) {
				return;
			}, "確認");
			isChekingInviteID = false;
			yield break;
		}
	}

}
