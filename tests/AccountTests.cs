/*
 * Drives the game through GameTest's command strings ("tap Type.Method args", "wait seconds",
 * "input", "pick", "scene") and checks account, ranking and mail results in three places: the live
 * scene objects, PlayerPrefs and the cloud. The cloud is read back through KiiObject refreshes,
 * bucket queries or its kii.json file in the data folder. One test can span several launches,
 * because Relaunch clears the game's statics, private ranking caches included, and starts
 * TitleScene again. Environment variables switch the device's data folder (GAME_DATA), the cloud's
 * folder (KII_DATA) and the network (GAME_NETWORK).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

/// <summary>The player's account in the cloud: sign-up and login at the title, the user data, the weekly ranking and
/// mail.</summary>
public class AccountTests : GameTest
{
	/// <summary>
	/// Command prefix for a MissionPreparationSceneManager method; the method name, and any
	/// argument after a space, is appended to it.
	/// </summary>
	const string mps = "tap MissionPreparationSceneManager.";

	[Fact]
	public void AFirstLaunchRegistersTheNamedPlayerWithLinkedUserData()
	{
		Packs();
		Start("TitleScene");
		Do("tap TitleSceneManager.LabelTouch", "wait 1");
		// With no saved user, the tap leads to the name panel rather than to a login.
		Assert.True(Live<TitleSceneManager>().AddUserPanel.activeSelf);

		// The text after the space is empty, and such a name must not raise the confirmation
		// alert.
		Do("input TitleSceneManager.NameLabel ", "tap TitleSceneManager.OnUserDataInput");
		Assert.DoesNotContain("alert:", Show());

		// With an icon picked, the icon goes up as the user data's body and the name as its field.
		File.WriteAllBytes(Path.Combine(data, "picked.png"), new Texture2D(40, 30).EncodeToPNG());
		// The pick command hands the game a file path as the gallery's choice; the wait of a
		// second lets the icon load.
		Do("tap AddUserPanelManager.IconChange", "pick " + data + "/picked.png", "wait 1");
		Do("input TitleSceneManager.NameLabel ミツキ", "tap TitleSceneManager.OnUserDataInput");
		Assert.Contains("alert: ユーザー名は『ミツキ』でよろしいですか？ [はい] [いいえ]", Show());
		// Yes on the alert starts the sign-up; three seconds cover it and the move to MainScene.
		Do("tap AlertViewControler.OnTrueTap", "wait 3");

		Assert.Equal("MainScene", Application.loadedLevelName);
		KiiUser user = ARMUserManager.user;
		// The saved ID must be this user's, and the user and its user data must point at each
		// other by URI; Stored reads the cloud's copy, not the game's object.
		Assert.Equal(user.ID, PlayerPrefs.GetString("ARMSaveUserID"));
		Assert.Equal(ARMUserManager.kiiUserData.Uri.ToString(), user["ARMUserDataURI"].ToString());
		KiiObject userdata = Stored(ARMUserManager.kiiUserData.Uri);
		Assert.Equal("ミツキ", userdata["ARMSaveKeyNickName"]);
		Assert.Equal(user.Uri.ToString(), userdata["ARMUserURI"]);
	}

	[Fact]
	public void ALaunchLeftAtTheNamePanelRegistersAfreshNextTime()
	{
		Packs();
		Start("TitleScene");
		Do("tap TitleSceneManager.LabelTouch", "wait 1");
		// The root key made at this first tap, before any name is given.
		string first = PlayerPrefs.GetString("ARMSaveRootKeyUUID");

		// Relaunched while still at the name panel, so registering now must give a new root key,
		// not the abandoned one.
		Relaunch();
		Do("tap TitleSceneManager.LabelTouch", "wait 1", "input TitleSceneManager.NameLabel ハル", "tap TitleSceneManager.OnUserDataInput",
			"tap AlertViewControler.OnTrueTap", "wait 3");

		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.NotEqual(first, PlayerPrefs.GetString("ARMSaveRootKeyUUID"));
		Assert.Equal("ハル", Stored(ARMUserManager.kiiUserData.Uri)["ARMSaveKeyNickName"]);
	}

	[Fact]
	public void AReturningLaunchLogsTheSamePlayerInAndAFailedLoginSaysSo()
	{
		SignUp();
		string id = ARMUserManager.user.ID;
		Uri userdata = ARMUserManager.kiiUserData.Uri;

		Relaunch();
		Do("tap TitleSceneManager.LabelTouch", "wait 3");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.Equal(id, ARMUserManager.user.ID);
		Assert.Equal(userdata, ARMUserManager.kiiUserData.Uri);
		// The cloud's data file still holds one user and one userdata object, so the login made no
		// second account.
		Assert.Single(Cloud().RootElement.GetProperty("users").EnumerateObject());
		Assert.Single(Cloud().RootElement.GetProperty("buckets").GetProperty("userdata").EnumerateObject());

		// Without the cloud's data file the saved account is gone from the cloud, so this launch's
		// login fails and the title stays up with the alert and the restart label.
		File.Delete(Path.Combine(data, "kii.json"));
		Relaunch();
		Do("tap TitleSceneManager.LabelTouch", "wait 3");
		Assert.Equal("TitleScene", Application.loadedLevelName);
		Assert.Contains("alert: ログインに失敗しました。アプリを再起動してください [確認]", Show());
		Assert.True(Live<TitleSceneManager>().ReStartLabel.activeSelf);
	}

	[Fact]
	public void SendUserDataStoresTheNewGoldJewelsAndExp()
	{
		SignUp();
		// The asserts expect exactly these amounts, so a new player starts with none of each.
		Do("tap UserStatusView.AddGold 120 False", "tap UserStatusView.AddJewel 7 False", "tap UserStatusView.AddExp 30", "wait 2",
			"tap UserStatusView.SendUserData");

		// Read back from the cloud, so these are the values SendUserData stored.
		KiiObject userdata = Stored(ARMUserManager.kiiUserData.Uri);
		Assert.Equal(120, userdata["userGold"]);
		Assert.Equal(7, userdata["userJewel"]);
		Assert.Equal(30, userdata["userExp"]);
	}

	[Fact]
	public void AClearedRoundSendsItsScoreToTheWeeklyRankingOnlyWhenItIsHigher()
	{
		SignUp("ミツキ");
		// 3000 and then 2000 leaves 3000, because a lower score doesn't replace the record.
		Round(4, 3000, 0);
		Round(4, 2000, 0);
		KiiObject record = Assert.Single(Ranking());
		Assert.Equal(3000, record["ARMSaveKeyRankingScore"]);
		// MyOrder gives rank 1, score 3000 and success for partner 4 at Easy.
		Assert.Equal((1, 3000, true), MyOrder());
		Assert.Equal("ミツキ", record["ARMSaveKeyNickName"]);
		// The record keeps the partner (4) and the difficulty (0) that Round was given.
		Assert.Equal(4, record["ARMSaveKeyRankingRankingID"]);
		Assert.Equal(0, record["ARMSaveKeyRankingRank"]);

		// 5000 beats 3000 and replaces it; 9000 ends in game over and is not ranked, so 5000
		// stays.
		Round(4, 5000, 0);
		Round(4, 9000, 0, true);
		record = Assert.Single(Ranking());
		Assert.Equal(5000, record["ARMSaveKeyRankingScore"]);
		Assert.Equal(5000, ARMRankingManager.GetMyScore(4, 0)["ARMSaveKeyRankingScore"]);
		Assert.Equal((1, 5000, true), MyOrder());

		// A Normal round ranks under Normal, and shows there with Normal selected.
		Round(4, 7000, 1);
		// 7000 at Normal leaves Easy's 5000 alone, and the config label pads it to seven digits.
		RankingLayer("Normal");
		Assert.Equal(new[] { "1位 ミツキ 7000" }, Rows());
		Assert.Equal("0007000", Live<MissionPreparationSceneManager>().MissionConfigLayer.RankingScoreLabel.text);

		// Easy again in the same visit shows Easy's ranking.
		Do(mps + "Ranking", mps + "SelectDifficulty", "tap MpsMissionConfigLayer.SetDifficultyEasy", mps + "Ranking", "wait 1");
		// The ranking's own score label is unpadded, unlike the config label.
		Assert.Equal(new[] { "1位 ミツキ 5000" }, Rows());
		Assert.Equal("5000", Live<MissionRanking>().UserScoreLabel.text);
	}

	[Fact]
	public void TwoPlayersRankByScoreAndTheRankingListsThem()
	{
		// The second device's folder; it and its -cache and -sdcard siblings are deleted at the
		// end.
		string second = data + "-2";
		// KII_DATA stays on the first folder while GAME_DATA switches, so both devices share one
		// cloud and the two scores meet in one ranking.
		Environment.SetEnvironmentVariable("KII_DATA", data);
		try
		{
			SignUp("ミツキ");
			Round(4, 3000, 0);
			Device(second);
			SignUp("ハル");
			Round(4, 5000, 0);
			Assert.Equal((1, 5000, true), MyOrder());
			Assert.Equal(5000, ARMRankingManager.GetMyScore(4, 0)["ARMSaveKeyRankingScore"]);

			Device(data);
			RankingLayer();
			MissionRanking layer = Live<MissionRanking>();
			// Back on the first device, ミツキ's 3000 ranks second under ハル's 5000.
			Assert.Equal("2位", layer.UserRankLabel.text);
			Assert.Equal("3000", layer.UserScoreLabel.text);
			Assert.Equal("0003000", Live<MissionPreparationSceneManager>().MissionConfigLayer.RankingScoreLabel.text);
			Assert.Equal(new[] { "1位 ハル 5000", "2位 ミツキ 3000" }, Rows());
		}
		finally
		{
			// Reset in finally, so a failing assert doesn't leave later tests on the second folder
			// or the shared cloud folder.
			Environment.SetEnvironmentVariable("KII_DATA", null);
			Environment.SetEnvironmentVariable("GAME_DATA", data);
			foreach (string dir in new[] { second, second + "-cache", second + "-sdcard" })
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void LastWeeksScoreLeavesTheRankingAndAnyScoreThisWeekReturns()
	{
		SignUp("ミツキ");
		Round(4, 3000, 0);
		KiiObject record = Assert.Single(Ranking());
		// The date field is a number of the form yyyyMMddHHmmss, here set seven days back.
		long lastWeek = long.Parse(DateTime.Now.AddDays(-7).ToString("yyyyMMddHHmmss"));
		record["ARMSaveKeyRankingDate"] = lastWeek;
		record.Save((o, e) => Assert.Null(e));
		// The device's own copy of the record is aged as well, so neither side holds a score from
		// this week.
		Dictionary<string, Hashtable> local = SaveDataManager.LoadDictionaryValueWithKey<string, Hashtable>("ARMSaveKeyUserCloudData");
		local["ARMRankingKey_0000400000"]["ARMSaveKeyRankingDate"] = lastWeek;
		SaveDataManager.SaveDictionaryValueWithKey("ARMSaveKeyUserCloudData", local);

		Relaunch();
		Do("tap TitleSceneManager.LabelTouch", "wait 3");
		RankingLayer();
		// With no score this week, the rank shows as a dash, the score as seven zeros, and the
		// list is empty.
		Assert.Equal(" - 位", Live<MissionRanking>().UserRankLabel.text);
		Assert.Equal("0000000", Live<MissionPreparationSceneManager>().MissionConfigLayer.RankingScoreLabel.text);
		Assert.Empty(Rows());

		// 1000, below last week's 3000, still becomes the single record, so the old score no
		// longer counts.
		Round(4, 1000, 0);
		Assert.Equal(1000, Assert.Single(Ranking())["ARMSaveKeyRankingScore"]);
	}

	[Fact]
	public void ARankingThatCantBeFetchedStopsItsIndicatorAndIsFetchedAtTheNextOpening()
	{
		SignUp("ミツキ");
		Round(4, 3000, 0);
		Relaunch();
		Do("tap TitleSceneManager.LabelTouch", "wait 3");
		// The network goes after the login, so only the ranking fetch fails.
		Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
		RankingLayer();
		// The failed fetch must still turn the loading indicator off.
		Assert.False(Live<MissionRanking>().Indicator.activeSelf);
		Assert.Empty(Rows());

		Environment.SetEnvironmentVariable("GAME_NETWORK", null);
		// With the network back, the ranking is opened again by two Ranking taps and now lists the
		// row.
		Do(mps + "Ranking", mps + "Ranking", "wait 1");
		Assert.Equal(new[] { "1位 ミツキ 3000" }, Rows());
	}

	[Fact]
	public void AMailToThisPlayerIsListedReadOnceAndItsGiftGivenOnce()
	{
		SignUp();
		// Mail for another user ID must not reach this player's list.
		Live<MailView>().SendMail("someone-else", 110, Mail("ほかの人へ", 0));
		Live<MailView>().SendMail(ARM.GetMyUserID(), 110, Mail("おわび", 3));
		Do("tap MailView.Show", "wait 1");
		infoCellItem cell = Assert.Single(Cells());
		Assert.Equal("おわび", cell.TitleLabel.text);
		Assert.True(cell.NewIcon.activeSelf);

		Do("tap infoCellItem.TapMailTitle");
		// The first reading hands over the 3-jewel gift.
		Assert.Contains("alert: ジュエル×3個受け取りました [確認]", Show());
		Do("tap AlertViewControler.OnTrueTap", "wait 2", "tap MailView.CloseDetailView", "tap MailView.Show", "wait 1");
		// Once read, the mail loses its new icon, and reading it again gives no alert and no
		// second gift.
		Assert.False(Assert.Single(Cells()).NewIcon.activeSelf);
		Do("tap infoCellItem.TapMailTitle", "wait 2");

		Assert.DoesNotContain("alert:", Show());
		// 3 jewels, not 6, in the view, in PlayerPrefs and in the cloud's user data.
		Assert.Equal(3, Live<UserStatusView>().jewel);
		Assert.Equal(3, PlayerPrefs.GetInt("userJewel"));
		Assert.Equal(3, Stored(ARMUserManager.kiiUserData.Uri)["userJewel"]);
	}

	[Fact]
	public void OnArrivalFromTheTitleOnlyThisPlayersUnreadMailIsCounted()
	{
		SignUp();
		MailView view = Live<MailView>();
		// Three mails to this player and one to another; reading 二通目 leaves two of them unread.
		foreach (string title in new[] { "一通目", "二通目", "三通目" }) view.SendMail(ARM.GetMyUserID(), 110, Mail(title, 0));
		view.SendMail("someone-else", 110, Mail("ほかの人へ", 0));
		Do("tap MailView.Show", "wait 1");
		Cells().First(c => c.TitleLabel.text == "二通目").TapMailTitle();

		Relaunch();
		// InformationView is closed first, and the unread-mail alert comes after it.
		Do("tap TitleSceneManager.LabelTouch", "wait 3", "tap InformationView.Close");
		Assert.Contains("alert: メールが2通届いています [確認]", Show());
		Assert.Equal("2", Live<MainSceneManager>().mailBadgeLabel.text);
	}

	// A mission round ends as MissionPlayScene ends it: the result statics, then the result scene.
	void Round(int chara, int score, int difficulty, bool gameOver = false)
	{
		MissionResultSceneManager.order = chara;
		MissionResultSceneManager.score = score;
		MissionResultSceneManager.difficulty = difficulty;
		MissionResultSceneManager.gameOver = gameOver;
		// Five seconds let the result scene handle the round, sending of the score included.
		Do("scene MissionResultScene", "wait 5");
	}

	// Partner Take's weekly ranking at that difficulty (chosen, then the partner picked again), from the mission preparation screen.
	void RankingLayer(string difficulty = "Easy")
	{
		Do("scene MissionPreparationScene", "wait 1", "tap AlertViewControler.OnCloseTap", mps + "CloseMissionConfigLayer", mps + "CharacterSelect BoxTake",
			"wait 1", mps + "SelectDifficulty", "tap MpsMissionConfigLayer.SetDifficulty" + difficulty, mps + "CloseMissionConfigLayer",
			mps + "CharacterSelect BoxTake", "wait 1", mps + "Ranking", "wait 1");
	}

	static (int, int, bool) MyOrder()
	{
		(int, int, bool) mine = (0, 0, false);
		// The tuple is read right after the call, so the callback must have run by then; if it
		// hasn't, (0, 0, false) comes back, which no assert here accepts.
		ARMRankingManager.GetMyOrder(4, 0, (order, score, ok) => mine = (order, score, ok));
		return mine;
	}

	static string[] Rows()
	{
		// The rows are sorted as text, so "1位 …" comes before "2位 …", which is rank order for
		// these single-digit ranks.
		return GameObject.FindGameObjectsWithTag("RankingNode").Select(o => o.GetComponent<RankingNode>())
			.Select(n => n.RankLabel.text + " " + n.NameLabel.text + " " + n.ScoreLabel.text).OrderBy(s => s).ToArray();
	}

	static List<infoCellItem> Cells()
	{
		// Keeps only visible cells carrying the date that Mail gives, which leaves out any other
		// mail in the list.
		return GameObject.FindGameObjectsWithTag("InfoCellItem").Select(o => o.GetComponent<infoCellItem>())
			.Where(c => c.gameObject.activeInHierarchy && c.DateLabel.text == "2024/05/01").ToList();
	}

	static Dictionary<string, string> Mail(string title, int jewel)
	{
		Dictionary<string, string> mail = new Dictionary<string, string> { { "ARMSaveKeyMailDataDicDate", "2024/05/01" },
			{ "ARMSaveKeyMailDataDicTitle", title }, { "ARMSaveKeyMailDataDicDescription", title + "の本文" } };
		// With a zero gift the jewel field is left out, so that mail carries no gift.
		if (jewel > 0) mail["ARMSaveKeyMailDataDicJewel"] = jewel.ToString();
		return mail;
	}

	static KiiObject Stored(Uri uri)
	{
		// CreateByUri gives an empty object that Refresh fills from the cloud; the callback fails
		// the test on any error.
		KiiObject obj = KiiObject.CreateByUri(uri);
		obj.Refresh((o, e) => Assert.Null(e));
		return obj;
	}

	static KiiQueryResult<KiiObject> Ranking()
	{
		KiiQueryResult<KiiObject> found = null;
		// As in MyOrder, the result is taken right after the call, and found stays null if the
		// callback hasn't run.
		Kii.Bucket("ranking").Query(new KiiQuery(), (result, e) => found = result);
		return found;
	}

	/// <summary>
	/// Parses the cloud's whole data file, for counting its users and bucket objects.
	/// </summary>
	System.Text.Json.JsonDocument Cloud() { return System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "kii.json"))); }

	// Another device (a GAME_DATA folder), started anew at the title.
	void Device(string folder)
	{
		Environment.SetEnvironmentVariable("GAME_DATA", folder);
		Relaunch();
	}

	// The app started again: the game's statics are those of a new process.
	void Relaunch()
	{
		// These statics hold the signed-in player, the mail badge and the cached ranking data, the
		// private caches reached by reflection, so the next launch must fetch them again.
		ARMUserManager.user = null;
		ARMUserManager.kiiUserData = null;
		MailView.BadgeNum = 0;
		foreach (FieldInfo f in new[] { typeof(ARMRankingManager).GetField("myOrderCacheDic", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(ARMRankingManager).GetField("kiiObjectCacheDic", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(MissionRanking).GetField("rankingCacheDic", BindingFlags.NonPublic | BindingFlags.Static) })
			f.SetValue(null, null);
		Start("TitleScene");
	}
}
