/*
 * Drives the phone scene through scripted taps and waits, then checks the screen dump, the live
 * components and the saved values that each call leaves behind. Each test starts from Phone or
 * SignUp and plays one path through a call. Because the server picks the character and the call,
 * Drawn reads them back from what the game prints. Clips samples the call's audio source in 0.1 s
 * steps to recover the order of the clips, and Rows gathers the replay list's rows by tag.
 * Environment variables set before a tap steer the server's draw and the network state.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Character calls: the phone server (stubs/Server) draws the character and the call, read here from the game's
/// log.</summary>
public class PhoneTests : GameTest
{
	[Fact]
	public void TheFirstCallIsFreeKeptAndPlayedThenTheNextNeedsAJewel()
	{
		Phone();
		// Phone() with no jewels or gold leaves the flag checked below unset, so this first call
		// offers itself as free.
		Do("tap PhoneManager.CallBtn");
		Assert.Contains("DescriptionLabel: 初回無料", Show());

		(string chara, int index) = Drawn(Printed("tap PhoneManager.Accept", "wait 1"));
		PhoneCallLayer call = Live<PhoneCallLayer>();
		Assert.Equal("着 信", call.StateLabel.text);
		// Accepting the free call already keeps it: the list under OGie8Ghbrr plus the character
		// holds just the drawn index, and the flag read next is set, so the next call is no longer
		// free.
		Assert.Equal(new List<int> { index }, SaveDataManager.LoadListValueWithKey<int>("OGie8Ghbrr" + chara));
		Assert.True(SaveDataManager.LoadBoolValueWithKey("HDGKS7sddf"));

		// Thirteen seconds of 0.1 s samples are taken after PlayPhone, so the clip order below is
		// what plays in that span.
		Do("tap PhoneManager.Call", "tap PhoneCallLayer.PlayPhone");
		// The opening clip's suffix comes from the call's "beginning" entry, and clip numbers are
		// 1-based: index 2 for take plays tel_take_begin_<beginning>, then tel_take_3-1 and
		// tel_take_3-2.
		string begin = (string)PlistParser.ParsTelPlayList()[chara][index]["beginning"];
		string tel = "tel_" + chara + "_" + (index + 1);
		Assert.Equal(new[] { "tel_" + chara + "_begin_" + begin, tel + "-1", tel + "-2" }, Clips(call, 13));
		Assert.Equal("終 了", call.StateLabel.text);
		// Two seconds after the end, the call layer hides and the phone button returns.
		Do("wait 2");
		Assert.False(call.gameObject.activeSelf);
		Assert.True(Live<PhoneManager>().phoneBtn.activeSelf);
		// The free call took nothing and the player has no jewels, so keeping the next call must
		// be refused.
		Assert.Equal(0, SaveDataManager.LoadIntValueWithKey("userJewel"));

		Do("tap PhoneManager.CallBtn");
		Assert.Contains("DescriptionLabel: この通話を録音しますか？", Show());
		Do("tap PhoneManager.Accept");
		// With no jewel to keep the call, Accept ends in an alert whose yes button leads to
		// ShopScene.
		Assert.EndsWith("alert: ジュエルが足りません\\nジュエルショップへ移動しますか？ [はい] [いいえ]", Show());
		Do("tap AlertViewControler.OnTrueTap", "wait 1");
		Assert.Equal("ShopScene", Application.loadedLevelName);
	}

	[Fact]
	public void ALaterCallCostsAJewelToKeepOr200GoldNotToKeepAndHangsUp()
	{
		// A seeded draw (PHONE_SERVER_SEED): the kept call and the gold call are the same call.
		Environment.SetEnvironmentVariable("PHONE_SERVER_SEED", "17");
		// One jewel pays for keeping the first call and 200 gold pays for the unkept one; both
		// counts end at 0, so the last gold call is refused.
		Phone(jewel: 1, gold: 200);
		(string chara, int index) = Drawn(Printed("tap PhoneManager.CallBtn", "tap PhoneManager.Accept", "wait 1"));
		// The call is still playing 4 s after PlayPhone, so the declines below hang up in the
		// middle of it.
		Do("tap PhoneManager.Call", "tap PhoneCallLayer.PlayPhone", "wait 4");
		PhoneCallLayer call = Live<PhoneCallLayer>();
		Assert.True(call.audio.isPlaying);
		Assert.Equal(0, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Assert.Equal(new List<int> { index }, SaveDataManager.LoadListValueWithKey<int>("OGie8Ghbrr" + chara));

		// Hangs up with the call layer's decline button and then the manager's; the audio stops
		// and the state label reads the end text.
		Do("tap PhoneCallLayer.CallDeclineBtn", "tap PhoneManager.CallDeclineBtn");
		Assert.False(call.audio.isPlaying);
		Assert.Equal("終 了", call.StateLabel.text);
		Do("wait 2");
		Assert.False(call.gameObject.activeSelf);

		// Decline pays gold instead of keeping: the index goes into the dxs98HIJ8f list, and
		// because the seed repeats the call, the OGie8Ghbrr list still holds that one index.
		Do("tap PhoneManager.CallBtn", "tap PhoneManager.Decline", "wait 1");
		Assert.Equal("着 信", call.StateLabel.text);
		Assert.Equal(0, SaveDataManager.LoadIntValueWithKey("userGold"));
		Assert.Equal(new List<int> { index }, SaveDataManager.LoadListValueWithKey<int>("dxs98HIJ8f" + chara));
		Assert.Equal(new List<int> { index }, SaveDataManager.LoadListValueWithKey<int>("OGie8Ghbrr" + chara));

		// A third call with 0 gold is refused with an alert pointing to missions; after it,
		// CancelBtn closes the call panel and brings back the phone button.
		Do("tap PhoneCallLayer.CallDeclineBtn", "tap PhoneManager.CallDeclineBtn", "wait 2", "tap PhoneManager.CallBtn",
			"tap PhoneManager.Decline");
		Assert.EndsWith("alert: ゴールドが足りません\\nミッションをプレイしてゴールドを貯めよう！ [確認]", Show());
		Do("tap AlertViewControler.OnTrueTap", "tap PhoneManager.CancelBtn", "wait 0.5");
		Assert.True(Live<PhoneManager>().phoneBtn.activeSelf);
		Assert.False(Live<PhoneManager>().callObj.activeSelf);
	}

	[Fact]
	public void AKeptCallReplaysFreeFromTheListAndAGoldOneOnlyShowsItsCaption()
	{
		SignUp();
		// Seeds take's lists: call index 2 in the OGie8Ghbrr list, and call index 0 only in the
		// dxs98HIJ8f list.
		SaveDataManager.SaveListValueWithKey("OGie8Ghbrrtake", new List<int> { 2 });
		SaveDataManager.SaveListValueWithKey("dxs98HIJ8ftake", new List<int> { 0 });
		// ShowPlayList[4] opens take's list, which the name label checked next confirms.
		Do("tap MainSceneManager.ToPhoneScene", "wait 1", "tap PhoneManager.PhoneListBtn", "tap ShowPlayList[4].Btn",
			"wait 1");
		Assert.Contains("listNamae: 竹ノ内 司", Show());
		List<PhoneListen> rows = Rows();
		Assert.Equal(20, rows.Count);
		// Row i shows call i+1: indices 0 and 2 have titles and their neighbours show ？？？？;
		// rows[2] carries the number No.03.
		Assert.Equal(new[] { "電話1", "？？？？", "電話3", "？？？？" }, rows.GetRange(0, 4).ConvertAll(r => r.textLabel.text));
		Assert.Equal("No.03", rows[2].listNum.text);

		// Index 0 sits only in the dxs98HIJ8f list, so its row has a title but replaying it
		// answers that No.01 was not recorded.
		rows[0].ReplayBtn();
		Assert.EndsWith("alert: No.01は録音されていません\\n通話を録音するといつでも聴くことができます [確認]", Show());
		Do("tap AlertViewControler.OnTrueTap");
		// The kept index 2 replays as No.03 after a confirmation and plays tel_take_begin_3,
		// tel_take_3-1 and tel_take_3-2.
		rows[2].ReplayBtn();
		Assert.EndsWith("alert: 録音No.03を再生しますか？ [はい] [いいえ]", Show());
		Do("tap AlertViewControler.OnTrueTap", "tap PhoneManager.Call", "tap PhoneCallLayer.PlayPhone");
		Assert.Equal(new[] { "tel_take_begin_3", "tel_take_3-1", "tel_take_3-2" }, Clips(Live<PhoneCallLayer>(), 13));

		// After the replay the list view is back with its 20 rows, and the jewel count is still 0,
		// so the replay cost nothing.
		Do("wait 2");
		Assert.True(Live<PhoneManager>().ScrollView.activeSelf);
		Assert.Equal(20, Rows().Count);
		Assert.Equal(0, SaveDataManager.LoadIntValueWithKey("userJewel"));
	}

	[Fact]
	public void WithoutNetworkNoCallIsMadeAndNothingIsPaidOrRefunded()
	{
		SignUp();
		SaveDataManager.SaveIntValueWithKey("userGold", 200);
		Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
		// With GAME_NETWORK set to none, both Accept and Decline stop at the offline alert.
		Do("tap MainSceneManager.ToPhoneScene", "wait 1", "tap PhoneManager.CallBtn", "tap PhoneManager.Accept", "wait 1");
		Assert.EndsWith("alert: 圏外またはインターネットに接続できないため通話できません [確認]", Show());
		Do("tap AlertViewControler.OnTrueTap", "tap PhoneManager.Decline", "wait 1");
		Assert.EndsWith("alert: 圏外またはインターネットに接続できないため通話できません [確認]", Show());

		// No call layer opened, the 200 gold is untouched and the free-call flag is still unset.
		Assert.False(Live<PhoneManager>().phoneCallLayer.activeSelf);
		Assert.Equal(200, SaveDataManager.LoadIntValueWithKey("userGold"));
		Assert.False(SaveDataManager.LoadBoolValueWithKey("HDGKS7sddf"));

		// The network goes in the moment before a free call connects: the call fails and, having charged nothing, refunds nothing.
		Do("tap AlertViewControler.OnTrueTap", "tap PhoneManager.CancelBtn", "wait 0.5");
		// Runs twice, so a second failed free call after the first also leaves the jewels alone.
		for (int i = 0; i < 2; i++)
		{
			// Clearing the variable lets the taps through; setting it to none before the wait cuts
			// the network while the call connects.
			Environment.SetEnvironmentVariable("GAME_NETWORK", null);
			Do("tap PhoneManager.CallBtn", "tap PhoneManager.Accept");
			Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
			Do("wait 1");
			Assert.EndsWith("alert: ネットワークに接続できません [確認]", Show());
			Do("tap AlertViewControler.OnTrueTap");
		}
		// The jewel count stays 0; a refund would have raised it.
		Assert.Equal(0, SaveDataManager.LoadIntValueWithKey("userJewel"));
	}

	/// <summary>A signed-up player on the phone screen; with jewels or gold, the free first call is used up.</summary>
	void Phone(int jewel = 0, int gold = 0)
	{
		SignUp();
		// Gold or jewels mean a paid call is wanted, so the flag that the free call would set is
		// set ahead of time.
		if (jewel + gold > 0) SaveDataManager.SaveBoolValueWithKey("HDGKS7sddf", true);
		SaveDataManager.SaveIntValueWithKey("userJewel", jewel);
		SaveDataManager.SaveIntValueWithKey("userGold", gold);
		Do("tap MainSceneManager.ToPhoneScene", "wait 1");
	}

	/// <summary>The character and the call index the phone server drew, as PhoneManager logs them.</summary>
	static (string, int) Drawn(string printed)
	{
		// If either pattern is missing, Groups[1].Value is empty and int.Parse throws a
		// FormatException, failing the test at this point.
		return (Regex.Match(printed, "getName: (\\w+)").Groups[1].Value, int.Parse(Regex.Match(printed, "result: (\\d+)").Groups[1].Value));
	}

	/// <summary>The clips the call plays, in order, over that much game time.</summary>
	List<string> Clips(PhoneCallLayer call, float seconds)
	{
		List<string> played = new List<string>();
		// Records a clip name only when it differs from the last one recorded, so a clip heard
		// across many samples appears once, a clip that returns after another appears again, and
		// silent gaps add nothing.
		for (float t = 0; t < seconds; t += 0.1f)
		{
			Do("wait 0.1");
			AudioSource a = call.audio;
			if (a.isPlaying && (played.Count == 0 || played[played.Count - 1] != a.clip.name)) played.Add(a.clip.name);
		}
		return played;
	}

	static List<PhoneListen> Rows()
	{
		List<PhoneListen> rows = new List<PhoneListen>();
		// Rows come back in FindGameObjectsWithTag order, and the tests index into them by call
		// number, e.g. rows[2] for No.03.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("PlayLabel")) rows.Add(go.GetComponent<PhoneListen>());
		return rows;
	}
}
