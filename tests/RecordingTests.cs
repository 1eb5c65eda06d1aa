/*
 * Drives the recording scene through taps and waits and checks its labels, the WAV files it writes
 * under data/user_rec, and its exchanges with the dubbing site: login, script and recording
 * downloads, and upload. StartScene sets the static episode index before each scene start, and
 * Login types an account into the auth view. Until keeps stepping the game until a download's
 * alert appears. A lost network comes from the GAME_NETWORK variable, and a failed write from a
 * directory placed where a downloaded file should go.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The recording (afureko) scene: its lines, recording and playback, the dubbing site's login, downloads and
/// upload.</summary>
public class RecordingTests : GameTest
{
	[Fact]
	public void AHeardEpisodeOpensForRecordingWithACellForEachOfThePlayersLines()
	{
		SignUp();
		// Marks episode 1 heard and presets epIndex to 5; the tile tap has to overwrite it with 1,
		// which the check after the scene loads shows.
		List<bool> heard = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		heard[0] = true;
		SaveDataManager.SaveListValueWithKey("B9gG7he7gg", heard);
		StoryWordsRecSceneManager.epIndex = 5;
		Start("StorySelectScene");

		Do("wait 1", "tap PanelEpImg.ToStoryWordsRecScene", "tap AlertViewControler.OnTrueTap", "wait 2");

		Assert.Equal("StoryWordsRecScene", Application.loadedLevelName);
		Assert.Equal(1, StoryWordsRecSceneManager.epIndex);
		string shown = Show();
		Assert.Contains("VoiceNoLabel: Voice No.1-001", shown);
		Assert.Contains("VoiceNoLabel: Voice No.1-002", shown);
		// Each of the player's two lines shows the signed-up name テスト and reads 未収録 until it is
		// recorded.
		Assert.Equal(2, Count(shown, "Name: テスト"));
		Assert.Equal(2, Count(shown, "recText: 未収録"));
	}

	[Fact]
	public void ARecordedLineIsSavedWithItsTimeAndPlaysBack()
	{
		StartScene();
		StoryWordsRecSceneManager manager = Live<StoryWordsRecSceneManager>();
		// Before anything is recorded, the play button only raises an alert that there is no
		// recording.
		Do("tap StoryWordsRecSceneUserCell.OnPlayButton", "wait 0.1");
		Assert.Contains("alert: 録音データがありません", Show());
		Do("tap AlertViewControler.OnTrueTap");

		Do("tap StoryWordsRecSceneUserCell.Tap");
		Assert.True(manager.RecBtn.activeSelf);
		// The first OnRecButton starts recording and the second stops it after 2 s.
		Do("tap StoryWordsRecSceneManager.OnRecButton", "wait 2", "tap StoryWordsRecSceneManager.OnRecButton", "wait 0.1");

		// The take is saved as vc_<episode>-<line>.wav, and the label shows seconds:milliseconds,
		// so 2.017 s reads 02:017.
		Assert.True(File.Exists(Path.Combine(data, "user_rec", "vc_1-001.wav")));
		Assert.Contains("recText: 02:017", Show());
		Do("tap StoryWordsRecSceneUserCell.OnPlayButton", "wait 1");
		StoryWordsRecSceneUserCell cell = Live<StoryWordsRecSceneUserCell>();
		Assert.True(manager.audio.isPlaying);
		Assert.Equal(2.017f, manager.audio.clip.length, 3);
		// While the clip plays, the cell's button shows the stop sprite; after 2.5 s in all, the
		// 2.017 s clip has ended and the play sprite is back.
		Assert.Same(cell.RecStopBtnSprite, cell.Playbtn.sprite2D);
		Do("wait 1.5");
		Assert.False(manager.audio.isPlaying);
		Assert.Same(cell.RecPlayBtnSprite, cell.Playbtn.sprite2D);

		// 録音は最長10秒で止まる
		Do("tap StoryWordsRecSceneUserCell[2].Tap", "tap StoryWordsRecSceneManager.OnRecButton", "wait 12");
		// Recording for 12 s still stops at the cap, so the label starts with 10:0.
		Assert.Contains("recText: 10:0", Show());
	}

	[Fact]
	public void ACellTapIsIgnoredWhileTheScenePlays()
	{
		Packs();
		StartScene();
		StoryWordsRecSceneManager manager = Live<StoryWordsRecSceneManager>();

		// At 1 s the scene is still playing, so a cell tap leaves the record button hidden; 4 s
		// later the scene has ended and the same tap shows it.
		Do("tap StoryWordsRecSceneManager.OnScenePlay", "wait 1", "tap StoryWordsRecSceneUserCell.Tap");
		Assert.True(manager.isScenePlaying);
		Assert.False(manager.RecBtn.activeSelf);

		Do("wait 4", "tap StoryWordsRecSceneUserCell.Tap");
		Assert.False(manager.isScenePlaying);
		Assert.True(manager.RecBtn.activeSelf);
	}

	[Fact]
	public void TheDubbingSiteLogsInWithItsAccountOnlyAndLogsOut()
	{
		StartScene();
		AfurekoPanel panel = Live<AfurekoPanel>();
		// The footer stays hidden until a login.
		Assert.False(panel.FooterUI.activeSelf);

		// A wrong password gives the failure alert and stores no uid.
		Login("wrong");
		Assert.Contains("alert: ログイン失敗", Show());
		Assert.False(PlayerPrefs.HasKey("afureko_uid"));
		Do("tap AlertViewControler.OnTrueTap");

		Login("password1");
		// A good login names the account in the alert, saves its uid, shows the footer and hides
		// the login button.
		Assert.Contains("alert: ログイン完了\\n\\n『テスター』でログインしました", Show());
		Assert.Equal("u0001", SaveDataManager.LoadStringValueWithKey("afureko_uid"));
		Assert.True(panel.FooterUI.activeSelf);
		Assert.False(panel.LoginBtn.activeSelf);

		// A mail and a password with the characters a URL reserves are sent as typed.
		Do("tap AlertViewControler.OnTrueTap", "tap AfurekoPanel.MenuButtonLogout", "tap AlertViewControler.OnTrueTap", "tap AlertViewControler.OnTrueTap");
		Login("pass&word #2+", "second+tester@example.com");
		Assert.Contains("alert: ログイン完了\\n\\n『テスター2』でログインしました", Show());
		Assert.Equal("u0002", SaveDataManager.LoadStringValueWithKey("afureko_uid"));

		// A fresh scene start keeps the login, so the login button stays hidden.
		StartScene();
		Assert.False(Live<AfurekoPanel>().LoginBtn.activeSelf);

		Do("tap AfurekoPanel.MenuButtonLogout", "tap AlertViewControler.OnTrueTap");
		Assert.Contains("alert: ログアウトしました", Show());
		Assert.False(PlayerPrefs.HasKey("afureko_uid"));
		Assert.True(Live<AfurekoPanel>().LoginBtn.activeSelf);
	}

	[Fact]
	public void AFavouriteScriptFromTheListsSecondPageShowsItsLinesWhenRecording()
	{
		// Presetting the uid makes the panel act as logged in.
		SaveDataManager.SaveStringValueWithKey("afureko_uid", "u0001");
		StartScene();
		Do("tap AfurekoPanel.AppearMenuList");
		// Opening the menu list switches the menu button to the close sprite.
		Assert.Equal("btn_afurekoClose", Live<AfurekoPanel>().MenuBtn.sprite2D.name);

		Do("tap AfurekoPanel.MenuButtonScenarioDownload", "wait 0.5");
		Assert.Contains("TitleLabel: 台本その1", Show());
		ScenarioCell first = Live<ScenarioCell>();
		// The first page shows a "more" label; OnMoreTap adds page two (台本その2 by 作者B) and hides
		// the label.
		Assert.True(first.MoreLabel.gameObject.activeSelf);
		Do("tap ScenarioCell.OnMoreTap", "wait 0.5");
		Assert.Contains("TitleLabel: 台本その2", Show());
		Assert.Contains("NameLabel: 作者B", Show());
		Assert.False(first.MoreLabel.gameObject.activeSelf);

		// Favouriting the second script saves its lines, in order, at key 0 of afureko_serif.
		Do("tap ScenarioCell[2].Tap", "tap AlertViewControler.OnTrueTap", "wait 0.5");
		Assert.Contains("alert: 収録時にセリフが表示されるようになりました", Show());
		Assert.Equal(new List<string> { "こんにちは。", "準備はいいか？" },
			SaveDataManager.LoadDictionaryValueWithKey<int, List<string>>("afureko_serif")[0]);

		Do("tap AlertViewControler.OnTrueTap", "tap StoryWordsRecSceneUserCell[2].Tap");
		// The second cell then shows the script's second line as its description.
		Assert.Contains("SerifDescription: 「準備はいいか？」", Show());
	}

	[Fact]
	public void ADownloadedAfurekoIsSavedAndTheModeSwitchPlaysIt()
	{
		SaveDataManager.SaveStringValueWithKey("afureko_uid", "u0001");
		StartScene();
		// Without downloaded data, the mode switch only explains what is needed.
		Do("tap AfurekoPanel.MenuButtonChangeMode");
		Assert.Contains("alert: 音声を切り替えるにはアフレコデータを", Show());
		Do("tap AlertViewControler.OnTrueTap");

		// The second voice can't be written: the download says so and ends, and a second tap fetches it all.
		string dir = data + "-cache/dl_rec/";
		// A directory with the second voice's file name makes that file's write fail.
		Directory.CreateDirectory(dir + "vc_1-002.mp3");
		Do("tap AfurekoPanel.MenuButtonAfurekoDownload", "wait 0.5", "tap ScenarioCell.Tap", "tap AlertViewControler.OnTrueTap");
		// The error alert ends the download and hides the download mask again, so a second tap can
		// start it over.
		Until(() => Show().Contains("alert: エラー"));
		Assert.Contains("alert: エラー\\n\\nダウンロードできませんでした [確認]", Show());
		Assert.False(Live<AfurekoListView>().DownloadMask.activeSelf);
		Directory.Delete(dir + "vc_1-002.mp3");
		Do("tap AlertViewControler.OnTrueTap", "tap ScenarioCell.Tap", "tap AlertViewControler.OnTrueTap");
		Until(() => Show().Contains("alert: 『アフレコ再生モードへ切り替える』"));
		// A full download saves the voice's name text, both voices and the icon, each named with
		// the index 1.
		Assert.Equal("声の人A", File.ReadAllText(dir + "uNameText_1.txt"));
		Assert.True(File.Exists(dir + "vc_1-001.mp3") && File.Exists(dir + "vc_1-002.mp3") && File.Exists(dir + "uIconImage_1.png"));

		// Switching modes saves true at key 0 of afureko_change, and each line then shows the
		// voice's name and its 0.25 s length as 00:250.
		Do("tap AlertViewControler.OnTrueTap", "tap AfurekoPanel.MenuButtonChangeMode", "wait 0.5");
		Assert.True(SaveDataManager.LoadDictionaryValueWithKey<int, bool>("afureko_change")[0]);
		Assert.Equal(2, Count(Show(), "Name: 声の人A"));
		Assert.Equal(2, Count(Show(), "recText: 00:250"));

		// The mode survives a scene restart: IsFavPlay is set and scene play uses the 0.25 s
		// downloaded clip.
		StartScene();
		StoryWordsRecSceneManager manager = Live<StoryWordsRecSceneManager>();
		Assert.True(manager.IsFavPlay);
		Do("tap StoryWordsRecSceneManager.OnScenePlay", "wait 0.1");
		Assert.Equal(0.25f, manager.audio.clip.length, 3);
	}

	[Fact]
	public void TheUploadWaitsForEveryLineAndALoginAndIsKeptForAKnownAccountOnly()
	{
		StartScene();
		// With only the first line recorded, the upload refuses.
		Do("tap StoryWordsRecSceneUserCell.Tap", "tap StoryWordsRecSceneManager.OnRecButton", "wait 1",
			"tap StoryWordsRecSceneManager.OnRecButton", "tap AfurekoPanel.MenuButtonUpload");
		Assert.Contains("alert: アップロードするにはすべて収録する必要があります", Show());

		// With both lines recorded but no uid, the upload asks for a login.
		Do("tap AlertViewControler.OnTrueTap", "tap StoryWordsRecSceneUserCell[2].Tap", "tap StoryWordsRecSceneManager.OnRecButton",
			"wait 1", "tap StoryWordsRecSceneManager.OnRecButton", "tap AfurekoPanel.MenuButtonUpload");
		Assert.Contains("alert: アップロードするには\\nログインする必要があります", Show());

		// The dubbing site stand-in keeps an account's uploads beside its files and refuses an unknown account.
		string kept = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(kept, "stubs"))) kept = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(kept));
		kept = Path.Combine(kept, "stubs", "Server", "files", "www.dubbing-site.example", "sennyu", "afreco", "u0001");
		// Deletes the account's folder so that the checks below see only this upload.
		if (Directory.Exists(kept)) Directory.Delete(kept, true);
		SaveDataManager.SaveStringValueWithKey("afureko_uid", "u0001");
		Do("tap AlertViewControler.OnTrueTap", "tap AfurekoPanel.MenuButtonUpload", "wait 0.5");
		Assert.Contains("alert: アップロード完了", Show());
		Assert.Equal(File.ReadAllBytes(Path.Combine(data, "user_rec", "vc_1-002.wav")), File.ReadAllBytes(Path.Combine(kept, "2.wav")));
		Assert.True(File.Exists(Path.Combine(kept, "1.wav")));

		// An account the server doesn't know gets the upload error.
		SaveDataManager.SaveStringValueWithKey("afureko_uid", "nobody");
		Do("tap AlertViewControler.OnTrueTap", "tap AfurekoPanel.MenuButtonUpload", "wait 0.5");
		Assert.Contains("alert: エラー\\n\\nアップロードできませんでした", Show());
	}

	[Fact]
	public void WithoutNetworkTheDubbingSiteLoginSaysSo()
	{
		StartScene();
		// With GAME_NETWORK at none, the login gets the network error and saves no uid.
		Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
		Login("password1");
		Assert.Contains("alert: エラー\\n\\nネットワークに接続できません", Show());
		Assert.False(PlayerPrefs.HasKey("afureko_uid"));
	}

	[Fact]
	public void TheDubbingSiteOpensInTheBrowser()
	{
		StartScene();
		// Captures standard output and restores it in finally, so a failing tap doesn't leave
		// later tests writing into this StringWriter.
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try { Do("tap AfurekoPanel.MenuButtonAfurekoWebSite", "tap AlertViewControler.OnTrueTap"); }
		finally { Console.SetOut(console); }

		// The game prints the address it opens after an [OpenURL] tag.
		Assert.Contains("[OpenURL] http://dubbing-site.example/sennyu", printed.ToString());
	}

	void StartScene()
	{
		// epIndex is static and outlives scene starts, so each scene start sets it again.
		StoryWordsRecSceneManager.epIndex = 1;
		Start("StoryWordsRecScene");
	}

	void Login(string password, string mail = "tester@example.com")
	{
		// Types the mail and the password as given, including spaces and +, & or #, then taps
		// Authentication and waits 0.5 s for the reply.
		Do("input AccountAuthView.idTf " + mail, "input AccountAuthView.passTf " + password,
			"tap AccountAuthView.Authentication", "wait 0.5");
	}

	/// <summary>
	/// Counts non-overlapping occurrences: "a-a-a" split on "a" gives 4 pieces, so 3.
	/// </summary>
	static int Count(string text, string part) { return text.Split(part).Length - 1; }

	/// <summary>Runs the game until the condition holds, giving the downloads (WebClient threads) real time.</summary>
	void Until(Func<bool> done)
	{
		// Stops after at most 300 rounds, about 30 s of game time; if the condition never holds,
		// it returns and the next assertion fails.
		for (int i = 0; i < 300 && !done(); i++)
		{
			Do("wait 0.1");
			Thread.Sleep(10);
		}
	}
}
